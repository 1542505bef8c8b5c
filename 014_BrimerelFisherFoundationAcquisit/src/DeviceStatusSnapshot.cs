using System;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// This is marked [Serializable] only, with no DataContract attributes. It has the same fields
    /// as DataContractDeviceStatusInfo.
    /// </summary>
    [Serializable]
    public class DeviceStatusSnapshot
    {
        /// <summary>
        /// Name of the device
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// DeviceType - this is the primary way to categorize the device by capabilitity/functional function type
        /// The actual values are defined in DeviceType class
        /// </summary>
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Description for human's eyes
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Status ID for human's eyes
        /// </summary>
        public DeviceStatus Status { get; set; }

        /// <summary>
        /// It the device is in an error status
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// It the device is detached  (disconnected, not added into the instrument configuration)
        /// </summary>
        public bool IsDetached { get; set; }

        public DeviceStatusSnapshot(string name, DeviceType deviceType, string description, DeviceStatus status, bool isError, bool isDetached)
        {
            Name = name;
            DeviceType = deviceType;
            Description = description;
            Status = status;
            IsError = isError;
            IsDetached = isDetached;
        }
    }
}
