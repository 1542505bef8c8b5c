/*
 * Describes a data contract that acknowledges a received message. It says whether reception
 * succeeded and, through Reason, why it did not.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

namespace CommonVIExtensionMessageContracts {
    [Guid("52903971-8036-49C2-98C5-8E255BD211F9")]
    [DataContract]
    public class MessageAcknowledge {

        [DataContract]
        public enum Reasons {
            [EnumMember]
            OK,

            [EnumMember]
            ErrorDeserializing,

            [EnumMember]
            ErrorReading,

            [EnumMember]
            NotSupported,

            [EnumMember]
            ObsoleteContract
        }
        /// <summary>
        /// Names the contract being acknowledged, apparently matched against the Guid attributes on
        /// the contract classes.
        /// </summary>
        [DataMember]
        public Guid DataContractID { get; set; }
        [DataMember]
        public bool ReceivedOK { get; set; }
        [DataMember]
        public Reasons Reason { get; set; }

    }
}
