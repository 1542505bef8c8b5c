/*
 * Describes a wait notice for device data, with a reason, its identifier and an estimated delay in
 * seconds.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace CommonVIExtensionMessageContracts {
    [Guid("6210748C-EA2F-4BEF-970B-D242457AF09D")]
    [DataContract]
    public class WaitDeviceData {
        /// <summary>
        /// This constant has no DataMember attribute, so it is not part of the serialized contract.
        /// </summary>
        public const int NoError = 0;
        [DataMember]
        public string Reason { get; set; }
        [DataMember]
        public string ReasonID { get; set; }
        [DataMember]
        public int TimeInSecondsEstimate { get; set; }
    }
}
