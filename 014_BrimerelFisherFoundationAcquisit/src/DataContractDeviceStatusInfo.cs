using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    ///     the DataContract class is used by the Device Plugins to publish device statuses
    /// </summary>
    [DataContract]
    public class DataContractDeviceStatusInfo
    {
        /// <summary>
        ///     The human type of this
        /// </summary>
        protected static Guid MessageTypeId;

        /// <summary>
        ///     Name of the device
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        ///     DeviceType - this is the primary way to categorize the device by capabilitity/functional function type The actual
        ///     values are defined in DeviceType class
        /// </summary>
        [DataMember]
        public DeviceType DeviceType { get; set; }

        /// <summary>
        ///     Description for human's eyes
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        ///     Status ID for human's eyes
        /// </summary>
        [DataMember]
        public DeviceStatus Status { get; set; }

        /// <summary>
        ///     It the device is in an error status
        /// </summary>
        [DataMember]
        public bool IsError { get; set; }

        /// <summary>
        ///     It the device is detached (disconnected, not added into the instrument configuration)
        /// </summary>
        [DataMember]
        public bool IsDetached { get; set; }

        /// <summary>
        ///     Message Type - VIExtensionMessage data to know which data contract class to serialize
        /// </summary>
        public static Guid MessageType
        {
            get { return MessageTypeId; }
        }

        /// <summary>
        ///     Initialize the MessageTypeId
        /// </summary>
        static DataContractDeviceStatusInfo()
        {
            // Incoming messages are matched on this type id, so it must not change independently
            // of the senders.
            MessageTypeId = new Guid("86396FBB-D1EB-4344-92C0-3FF97687E80B");
        }

        /// <summary>
        ///     Method to serialize this data contract into an XML string.
        /// </summary>
        /// <returns></returns>
        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType,
                                                DataContractDeviceStatusInfo viExtensionDeviceStatusInfo)
        {
            var message = new VIExtensionMessage(dateTime,
                                                 originatorType,
                                                 ExchangeType.Event,
                                                 MessageType,
                                                 DataContractSerializationHelper.ToXml
                                                     (viExtensionDeviceStatusInfo));
            return message;
        }

        /// <summary>
        ///     Method the extract the data from the VIExtensionMessage data contract.
        /// </summary>
        /// <param name="viExtensionMessage"></param>
        /// <returns></returns>
        public static DataContractDeviceStatusInfo Create(VIExtensionMessage viExtensionMessage)
        {
            // A null message or a bad body is rethrown as a generic Exception, while a different
            // message type gives null.
            DataContractDeviceStatusInfo dataContractDeviceStatusInfo;
            try
            {
                // Extension message may contain multiple messages
                if (MessageType != viExtensionMessage.MessageType)
                    return null;
                dataContractDeviceStatusInfo =
                    DataContractSerializationHelper.FromXml<DataContractDeviceStatusInfo>
                        (viExtensionMessage.MessageBody);
            }
            catch (Exception)
            {
                throw new Exception("VIExtensionMessage doesn't contain DataContractDeviceStatusInfo");
            }
            return dataContractDeviceStatusInfo;
        }

        /// <summary>
        ///     Method the extract the data from an XML serialized DataContractDeviceStatusInfo.
        ///     This is used by the AcquisitionSever.Isolated.DeviceDataLogService
        /// </summary>
        /// <param name="serializedWcfDataContract"></param>
        /// <returns></returns>
        public static DataContractDeviceStatusInfo Create(string serializedWcfDataContract)
        {
            DataContractDeviceStatusInfo dataContractDeviceStatusInfo;
            try
            {
                // Empty input gives null. Only a body that fails to parse throws.
                if (string.IsNullOrEmpty(serializedWcfDataContract)) return null;
                
                dataContractDeviceStatusInfo =
                    DataContractSerializationHelper.FromXml<DataContractDeviceStatusInfo>
                        (serializedWcfDataContract);
            }
            catch (Exception)
            {
                throw new Exception("String is not a valid serialized DataContractDeviceStatusInfo");

            }
            return dataContractDeviceStatusInfo;
        }
    }
}
