/*
 * Carries a VIExtension envelope as plain XML text, paired with a request Guid, as a WCF data
 * contract. Create rebuilds one from its serialized form.
 */
#region Using Directives

using System;
using System.Runtime.Serialization;

#endregion

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// WCF Data Contract for VIExtension Message
    /// </summary>
    [DataContract]
    public class VIExtensionMessageTransport
    {
        /// <summary>
        /// Get and set request ID for Acquisition Service
        /// </summary>
        [DataMember]
        public Guid RequestId { get; set; }

        /// <summary>
        /// Get and set xml message.
        /// </summary>
        [DataMember]
        public string VIExtensionMessage { get; set; }


        public VIExtensionMessageTransport(Guid requestId, VIExtensionMessage vIExtensionMessage)
        {
            RequestId = requestId;
            // Copies only the XML text. A null message throws NullReferenceException here.
            this.VIExtensionMessage = vIExtensionMessage.XmlMessage;
        }

        public VIExtensionMessageTransport(Guid requestId, string vIExtensionMessageXml)
        {
            RequestId = requestId;
            // Null becomes empty, so the member is never null after this constructor.
            this.VIExtensionMessage = vIExtensionMessageXml ?? string.Empty;
        }

        public static VIExtensionMessageTransport Create(string serializedWcfDataContract)
        {
            // Null or empty input returns null rather than throwing.
            if (!string.IsNullOrEmpty(serializedWcfDataContract))
            {
                return DataContractSerializationHelper.FromXml<VIExtensionMessageTransport>(serializedWcfDataContract);
            }

            return null;
        }
    }

}
