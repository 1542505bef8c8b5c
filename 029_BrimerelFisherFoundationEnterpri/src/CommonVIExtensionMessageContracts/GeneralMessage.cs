/*
 * Describes a general error or status report as a WCF data contract, with a code, a text and a
 * severity. The fixed Guid gives the class a stable COM identity.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace CommonVIExtensionMessageContracts {
    [Guid("026171D9-2008-4E8C-9B15-1DC7845BF3EA")]
    [DataContract]
    public class GeneralMessage {
        /// <summary>
        /// Each member carries EnumMember, so all four severities serialize by name across the
        /// contract.
        /// </summary>
        [DataContract]
        public enum SeverityLevels {
            [EnumMember]
            Information,
            [EnumMember]
            Warning,
            [EnumMember]
            Error,
            [EnumMember]
            Fatal
        }
        [DataMember]
        public string ErrorCode { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public SeverityLevels Severity { get; set; }

    }
}
