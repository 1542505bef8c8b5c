namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

  
    /// <summary>
    /// This message indicates that the specified data has to get passed to the specified user control.
    /// This is the most generic notification the container can expect: NameValuePairs everywhere...
    /// This will be part of the VIExtension layer, being used by the common iLink3 clients. The only purpose
    /// of this layer will be to transparently pass messages from one container to the other (and of course
    /// the user controls of those containers...)
    /// </summary>
    [XmlRoot("VIExtensionContainerMessage")]
    public class VIExtensionContainerMessage {
        /// <summary>
        /// Set only by the static constructor; MessageType reads it, and the routing of container
        /// messages depends on it.
        /// </summary>
        protected static System.Guid MessageTypeId;

        /// <summary>
        /// The only ID this client has: where to (physically) send this message...
        /// </summary>
        [XmlElement("ContainerId")]
        public string ContainerId { get; set; }

        /// <summary>
        /// Target addressee UserControlId
        /// </summary>
        [XmlElement("UserControlId")]
        public string UserControlId { get; set; }

        /// <summary>
        /// Collection of the transported NameValuePairs
        /// </summary>
        [XmlArrayItem(ElementName = "NameValuePair", IsNullable = false, Type = typeof(NameValuePair))]
        [XmlArray("Parameters")]
        public NameValuePair[] Parameters { get; set; }

        /// <summary>
        /// Class-level getter for the message type. Clients can determine whether or not they want to
        /// process a given VIExtensionMessage, simply by comparing their MessageType with this value.
        /// Note that in order to be able to transport a VIExtensionContainerMessage, the MessageType 
        /// of this messages has to contain the value MessageType of this class.
        /// </summary>
        public static System.Guid MessageType { get { return VIExtensionContainerMessage.MessageTypeId; } }
        /// <summary>
        /// The fixed GUID is the wire identifier for this message type; changing it breaks matching
        /// with peers that use the old value.
        /// </summary>
        static VIExtensionContainerMessage() {
            VIExtensionContainerMessage.MessageTypeId = new System.Guid("3932cb90-ae2e-4b81-92e1-cefbcb438230");
        }

        /// <summary>
        /// Parameters must not be null: Select throws ArgumentNullException. Dictionary order is
        /// not guaranteed, so the array order is not meaningful.
        /// </summary>
        private VIExtensionContainerMessage(string containerId, string userControlId, Dictionary<string, string> parameters) {
            this.ContainerId = containerId;
            this.UserControlId = userControlId;
            // The dictionary is flattened into an array because XmlSerializer cannot serialize
            // Dictionary.
            this.Parameters =
                parameters.Select(parameter => new NameValuePair(parameter.Key, parameter.Value))
                .ToArray();
        }

        /// <summary>
        /// For serialization purposes only.
        /// </summary>
        internal VIExtensionContainerMessage() {
        }

        /// <summary>
        /// Create a message from container -> containers
        /// </summary>
        /// <param name="dateTime">A DateTime object that identifies when the message instance was dispatched.</param>
        /// <param name="originatorType">Originator peer type</param>
        /// <param name="containerId">The container this message is for.</param>
        /// <param name="userControlId">The user control this message is for.</param>
        /// <param name="parameters">The parameters to send.</param>
        /// <returns>VIExtensionMessage</returns>
        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType, string containerId, string userControlId, Dictionary<string, string> parameters) {
            // The message is serialized to XML and wrapped as a Notification tagged with this
            // class's MessageType.
            var viExtensionContainerMessage = new VIExtensionContainerMessage(containerId, userControlId, parameters);

            return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Notification, VIExtensionContainerMessage.MessageType,
                XmlSerializationHelper.ToXml(viExtensionContainerMessage, typeof(VIExtensionContainerMessage)));
        }

        /// <summary>
        /// Create a message from container -> containers
        /// </summary>
        /// <param name="originatorType">Originator peer type</param>
        /// <param name="containerId">The container this message is for.</param>
        /// <param name="userControlId">The user control this message is for.</param>
        /// <param name="parameters">The parameters to send.</param>
        /// <returns>VIExtensionMessage</returns>
        public static VIExtensionMessage Create(PeerType originatorType, string containerId, string userControlId, Dictionary<string, string> parameters) {
            // Stamps the local time via DateTime.Now, not UTC.
            return Create(System.DateTime.Now, originatorType, containerId, userControlId, parameters);
        }

        /// <summary>
        /// Create a VIExtensionContainerMessage from a VIExtensionMessage
        /// </summary>
        /// <param name="viExtensionMessage">Original message</param>
        /// <returns>VIExtensionContainerMessage</returns>
        public static VIExtensionContainerMessage Create(VIExtensionMessage viExtensionMessage) {
            // Unlike VIExtensionRequestResponsePair.Create, MessageType is not checked here; any
            // body that deserializes is accepted.
            try {
                return (VIExtensionContainerMessage)XmlSerializationHelper.FromXml(viExtensionMessage.MessageBody, typeof(VIExtensionContainerMessage));
            } catch (Exception) {
                // The original exception is discarded, and a null viExtensionMessage also ends up
                // here as this same generic exception.
                throw new Exception("VIExtensionMessage doesn't contain VIExtensionContainerMessage");
            }
        }

        /// <summary>
        /// Internal helper class, just to create a key/value pair, that can be de/serialized with Xml serialization.
        /// </summary>
        public class NameValuePair {

            /// <summary>
            /// Parameter name that identifies the parameter
            /// </summary>
            [XmlElement(ElementName = "Name")]
            public string Name { get; set; }

            /// <summary>
            /// Parameter value
            /// </summary>
            [XmlElement(ElementName = "Value")]
            public string Value { get; set; }


            /// <summary>
            /// For serialization only
            /// </summary>
            public NameValuePair() {
            }

            /// <summary>
            /// Create a name-value pair
            /// </summary>
            /// <param name="name">Parameter name</param>
            /// <param name="value">Parameter value</param>
            public NameValuePair(string name, string value) {
                // Public setters and the parameterless constructor are kept because XmlSerializer
                // needs them.
                this.Name = name;
                this.Value = value;
            }
        }
    }
}
