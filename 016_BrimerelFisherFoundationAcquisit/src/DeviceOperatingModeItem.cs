/*
 * Pairs a device name with an operating mode; both values are fixed once the constructor has run,
 * since the setters are private.
 */
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class DeviceOperatingModeItem
    {
        public DeviceOperatingModeItem(string deviceName, DeviceOperatingMode operatingMode)
        {
            DeviceName = deviceName;
            OperatingMode = operatingMode;
        }

        public string DeviceName { get; private set; }
        public DeviceOperatingMode OperatingMode { get; private set; }
    }
}
