/*
 * Carries a device's name, status and free-form JSON details inside a VIExtensionMessage, always
 * as a JSON body. The static constructor fixes the type Guid. Create(dateTime, ...) serializes an
 * instance and wraps it as a broadcast message, and Create(message) reverses that after checking
 * the Guid. IsKindOfThisClass lets callers test the Guid before unwrapping.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.CommonVIExtensionMessages
{
    [DataContract]
    public class VIExtensionDeviceStatus
    {
        protected static Guid MessageTypeId;

        public VIExtensionDeviceStatus(string deviceName, DeviceStatus status, string additionalInformationInJson)
        {
            this.DeviceName = deviceName;
            this.Status = status;
            this.AdditionalInformationInJson = additionalInformationInJson;
        }

        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public DeviceStatus Status { get; set; }

        [DataMember]
        public string AdditionalInformationInJson { get; set; }

        public static Guid MessageType
        {
            get { return MessageTypeId; }
        }

        static VIExtensionDeviceStatus()
        {
            MessageTypeId = CommonVIExtensionMessageTyeId.DeviceStatusMessage;
        }

        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType, VIExtensionDeviceStatus viExtensionDeviceStatus)
        {
            return new VIExtensionMessage(dateTime, originatorType, ExchangeType.BroadCast, MessageType,
                                          DataContractJsonSerializationHelper.ToJson(viExtensionDeviceStatus));
        }

        /// <summary>
        /// Returns null when the Guid differs. Any failure, such as a null message or a body that
        /// is not valid JSON, is rethrown as a plain Exception, and the inner exception is dropped.
        /// </summary>
        public static VIExtensionDeviceStatus Create(VIExtensionMessage viExtensionMessage)
        {
            try
            {
                if (MessageType != viExtensionMessage.MessageType)
                    return null;

                return DataContractJsonSerializationHelper.FromJson<VIExtensionDeviceStatus>(viExtensionMessage.MessageBody);
            }
            catch (Exception)
            {
                throw new Exception("VIExtensionMessage doesn't contain VIExtensionDeviceStatus");
            }
        }


        /// <summary>
        /// Only the Guid is compared, not the body, so a true result does not guarantee that Create
        /// will parse the body.
        /// </summary>
        public static bool IsKindOfThisClass(VIExtensionMessage viExtensionMessage)
        {
            return viExtensionMessage.MessageType == MessageType;
        }
    }
}
