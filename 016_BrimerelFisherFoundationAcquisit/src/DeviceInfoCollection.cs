using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// The installed devices of the given names, looked up by name or description; a device that
    /// cannot be read is left out.
    /// </summary>
    internal class DeviceInfoCollection
    {
        private readonly List<DeviceInfo> _devices = new List<DeviceInfo>();

        public DeviceInfoCollection(string[] deviceNames)
        {
            foreach (string deviceName in deviceNames)
            {
                try
                {
                    _devices.Add(new DeviceInfo(deviceName));
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "DeviceInfoCollection.DeviceInfoCollection", exception.Message);
                }
            }
        }

        /// <summary>
        /// The device of this name, or null.
        /// </summary>
        public DeviceInfo this[string deviceName]
        {
            get
            {
                int index = IndexOf(deviceName);
                return index < 0 ? null : _devices[index];
            }
        }

        /// <summary>
        /// The position of the device of this name, or -1.
        /// </summary>
        public int IndexOf(string deviceName)
        {
            return _devices.FindIndex(device => device.Name == deviceName);
        }

        /// <summary>
        /// The device of this description, or null.
        /// </summary>
        public DeviceInfo GetFromDescription(string description)
        {
            return _devices.Find(device => device.Description == description);
        }
    }
}
