using System;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// A device of the instrument with its current status; the serialized form is
    /// DataContractDeviceStatusInfo.
    /// </summary>
    [Serializable]
    public class DeviceStatusInfo
    {
        public DeviceStatusInfo(DeviceInfo deviceInfo, DeviceStatus status)
        {
            DeviceInfo = deviceInfo;
            Status = status;
        }

        public DeviceInfo DeviceInfo { get; private set; }

        public DeviceStatus Status { get; private set; }

        public string Name
        {
            get { return DeviceInfo.Name; }
        }

        public string Description
        {
            get { return DeviceInfo.Description; }
        }

        public DeviceType DeviceType
        {
            get { return DeviceInfo.DeviceType; }
        }

        public bool IsError
        {
            get { return DeviceStatus.Error == Status || DeviceStatus.ServerFailed == Status; }
        }

        public bool IsDetached
        {
            get { return DeviceStatus.Detaching == Status || DeviceStatus.Detached == Status || DeviceStatus.PhysicallyDetached == Status; }
        }

        /// <summary>
        /// The device whose status this is; null for null.
        /// </summary>
        public static implicit operator DeviceInfo(DeviceStatusInfo deviceStatusInfo)
        {
            return deviceStatusInfo == null ? null : deviceStatusInfo.DeviceInfo;
        }

        public string SerializedWcfDataContract
        {
            get
            {
                return DataContractSerializationHelper.ToXml(new DataContractDeviceStatusInfo
                {
                    Name = Name,
                    DeviceType = DeviceType,
                    Description = Description,
                    Status = Status,
                    IsError = IsError,
                    IsDetached = IsDetached
                });
            }
        }
    }

    /// <summary>
    /// An event a device raised: a typed message body from a peer, stamped with time and instance.
    /// </summary>
    [Serializable]
    public class DeviceEventInfo
    {
        public DeviceEventInfo(DateTime timeStamp, Guid instanceId, PeerType originatorType, Guid messageType, string messageBody)
        {
            TimeStamp = timeStamp;
            InstanceId = instanceId;
            OriginatorType = originatorType;
            MessageType = messageType;
            MessageBody = messageBody;
        }

        public DateTime TimeStamp { get; private set; }

        /// <summary>
        /// Identifies the event; the same event delivered twice has the same id.
        /// </summary>
        public Guid InstanceId { get; private set; }

        public PeerType OriginatorType { get; private set; }

        public Guid MessageType { get; private set; }

        public string MessageBody { get; private set; }

        /// <summary>
        /// Whether the event was raised while a run was going on.
        /// </summary>
        public bool IsDuringRun { get; set; }
    }
}
