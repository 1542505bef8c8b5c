namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// This generic message will provide two generic string properties.
    /// </summary>
    [XmlRoot("VIExtensionRequestResponsePair")]
    public class VIExtensionRequestResponsePair {
        /// <summary>
        /// Assigned once in the static constructor, and MessageType depends on it.
        /// </summary>
        protected static System.Guid MessageTypeId;

        /// <summary>
        /// Method name that is being invoked
        /// </summary>
        [XmlElement("MethodName")]
        public string MethodName { get; set; }

        /// <summary>
        /// Request ID to get the associated response
        /// </summary>
        [XmlElement("RequestId")]
        public string RequestId { get; set; }

        /// <summary>
        /// Method parameters 
        /// </summary>
        [XmlElement("Parameters")]
        public string Parameters { get; set; }

        /// <summary>
        /// Response from request
        /// </summary>
        [XmlElement("Result")]
        public string Result { get; set; }

        /// <summary>
        /// Class-level getter for the message type. Clients can determine whether or not they want to
        /// process a given VIExtensionMessage, simply by comparing their MessageType with this value.
        /// Note that in order to be able to transport a VIExtensionRequestResponsePair, the MessageType 
        /// of this messages has to contain the value MessageType of this class.
        /// </summary>
        public static System.Guid MessageType { get { return VIExtensionRequestResponsePair.MessageTypeId; } }
        /// <summary>
        /// The fixed GUID identifies this message type on the wire; it must match what peers
        /// compare against.
        /// </summary>
        static VIExtensionRequestResponsePair() {
            VIExtensionRequestResponsePair.MessageTypeId = new System.Guid("0D1BF4CB-5FB5-4549-9EF4-79CA3B92EA2B");
        }

        /// <summary>
        /// Create a VIExtensionMessage containing a VIExtensionRequestResponsePair
        /// </summary>
        /// <param name="dateTime">A DateTime object that identifies when the message instance was dispatched.</param>
        /// <param name="originatorType">Originator peer type</param>
        /// <param name="viExtensionRequestResponsePair">VIExtensionRequestResponsePair</param>
        /// <returns>VIExtensionMessage</returns>
        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType, VIExtensionRequestResponsePair viExtensionRequestResponsePair) {
            // Always sent as a Notification, even though the type carries both a request and a
            // result.
            return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Notification, VIExtensionRequestResponsePair.MessageType,
                XmlSerializationHelper.ToXml(viExtensionRequestResponsePair, typeof(VIExtensionRequestResponsePair)));
        }

        /// <summary>
        /// Create a VIExtensionRequestResponsePair from a VIExtensionMessage
        /// </summary>
        /// <param name="viExtensionMessage">Original message</param>
        /// <returns>VIExtensionRequestResponsePair</returns>
        public static VIExtensionRequestResponsePair Create(VIExtensionMessage viExtensionMessage) {
            // The whole body sits inside try, so a null message or a failed parse is rethrown as a
            // generic Exception without its inner cause.
            try {
                // A type mismatch returns null instead of throwing, so callers can probe any
                // message safely.
                if (VIExtensionRequestResponsePair.MessageType != viExtensionMessage.MessageType)
                    return null;

                return (VIExtensionRequestResponsePair)XmlSerializationHelper.FromXml(viExtensionMessage.MessageBody, typeof(VIExtensionRequestResponsePair));
            } catch (Exception) {
                throw new Exception("VIExtensionMessage doesn't contain VIExtensionRequestResponsePair");
            }
        }
    }
}
