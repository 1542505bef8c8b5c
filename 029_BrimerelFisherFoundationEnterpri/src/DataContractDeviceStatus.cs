/*
 * Wraps a device name and status as a data contract and carries it as the XML body of a
 * VIExtensionMessage. The Create overloads that take a name and status build the contract,
 * serialize it with DataContractSerializationHelper.ToXml and wrap it in an Event message stamped
 * with the static MessageType id. The overload that takes a message reverses this: it checks the
 * id first, then deserializes the body.
 */
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class DataContractDeviceStatus
    {
        #region Variable Declarations

        /// <summary>
        /// Written into every message built here and compared on read; a message with any other
        /// MessageType is treated as not carrying this contract.
        /// </summary>
        protected static Guid MessageTypeId = new Guid("4232DB90-AE2E-4B81-82E1-CEFBCB438230");

        #endregion Variable Declarations

        #region Constructors

        // Constructor dedicated for the create method
        private DataContractDeviceStatus(string deviceName, DeviceStatus status)
        {
            this.DeviceName = deviceName;
            this.Status = status;
        }
        //Constructor dedicated to deserialization
        internal DataContractDeviceStatus() { }

        #endregion Constructors

        #region Properties

        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public DeviceStatus Status { get; set; }

        public static Guid MessageType
        {
            get { return MessageTypeId; }
        }

        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType, string deviceName, DeviceStatus status)
        {
            var dataTrans = new DataContractDeviceStatus(deviceName, status);
            return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Event, MessageType, DataContractSerializationHelper.ToXml(dataTrans));
        }

        public static VIExtensionMessage Create(PeerType originatorType, string deviceName, DeviceStatus status)
        {
            if (string.IsNullOrEmpty(deviceName))
                throw new Exception("empty or null device name");
            // Stamps local time from DateTime.Now; the explicit-time overload does not check the
            // name.
            return Create(DateTime.Now, originatorType, deviceName, status);
        }

        public static DataContractDeviceStatus Create(VIExtensionMessage viExtensionMessage)
        {
            try
            {
                // A different type id yields null rather than an exception; any exception raised
                // by the check or by FromXml is replaced by a plain Exception with a fixed
                // message.
                if (MessageType != viExtensionMessage.MessageType)
                {
                    return null;
                }
                return DataContractSerializationHelper.FromXml<DataContractDeviceStatus>(viExtensionMessage.MessageBody);
            }
            catch (Exception)
            {
                throw new Exception("VIExtensionMessage doesn't contain VIExtensionDeviceStatus");
            }
        }

        #endregion Properties
    }
}
