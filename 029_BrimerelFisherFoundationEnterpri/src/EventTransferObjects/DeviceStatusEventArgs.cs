using System;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    /// <summary>
    /// Device status event enriched with the active run context for the enterprise side.
    /// </summary>
    public class DeviceStatusEventEnterpriseArgs : GeneralActiveStateArgs
    {
        public DeviceStatusEventMasqueradeArgs DeviceStatus { get; private set; }
        /// <summary>
        /// Public ctor.
        /// </summary>
        /// <param name="eventTime">the device has been occured.</param>
        /// <param name="activeRunState"> The active acquisition run state.</param>
        /// <param name="activeSequenceId">The active sequence ID.</param>
        /// <param name="activeSampleId">The active sample ID</param>
        /// <param name="deviceStatus">The device status information.</param>
        public DeviceStatusEventEnterpriseArgs(DateTime eventTime,
            RunState activeRunState,
            Guid activeSequenceId,
            Guid activeSampleId,
            DeviceStatusEventMasqueradeArgs deviceStatus)
            : base(eventTime, activeRunState, activeSequenceId, activeSampleId)
        {
            DeviceStatus = deviceStatus;
        }
    }

    /// <summary>
    /// Plain holder for a device status rebuilt from its transfer XML; its values are fixed at
    /// construction.
    /// </summary>
    public class DeviceStatusEventMasqueradeArgs
    {
        public DeviceStatus Status { get; private set; }
        public string Description { get; private set; }
        public Configuration.DeviceType DeviceType { get; private set; }
        public string Name { get; private set; }

        public DeviceStatusEventMasqueradeArgs(DeviceStatus status, string description, Configuration.DeviceType deviceType, string name)
        {
            Status = status;
            Description = description;
            DeviceType = deviceType;
            Name = name;
        }
    }
}
