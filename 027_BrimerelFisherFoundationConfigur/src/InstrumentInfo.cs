using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;
using BrimerelFisher.Foundation.Configuration.Properties;

namespace BrimerelFisher.Foundation.Configuration
{
    /// <summary>
    /// An instrument and its devices: a named instrument under the Instruments key, or, with no
    /// name, the Xcalibur current configuration.
    /// </summary>
    [Serializable]
    public class InstrumentInfo
    {
        private readonly List<DeviceInfo> m_deviceInfo = new List<DeviceInfo>();

        /// <summary>
        /// Reads the instrument and its installed devices; throws when the named instrument does
        /// not exist.
        /// </summary>
        public InstrumentInfo(string name)
        {
            using (RegistryKey key = AcquisitionDeviceRegistry.OpenInstrumentKey(name))
            {
                if (key == null && !string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.NoSuchInstrumentException, name), "name");
                }
                Name = string.IsNullOrEmpty(name) ? Resources.XcalInstName : name;
                Description = key == null || string.IsNullOrEmpty(name) ? string.Empty : (key.GetValue(string.Empty, string.Empty) as string);
                string[] deviceNames = key == null ? new string[0] : key.GetSubKeyNames();
                foreach (string deviceName in deviceNames)
                {
                    try
                    {
                        m_deviceInfo.Add(new DeviceInfo(deviceName));
                    }
                    catch (ArgumentException)
                    {
                        // A configured device that is no longer installed is left out.
                    }
                }
            }
        }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public List<DeviceInfo> DeviceInfo
        {
            get { return m_deviceInfo; }
        }

        public string[] GetDeviceNames()
        {
            return m_deviceInfo.Select(device => device.Name).ToArray();
        }

        public string[] GetDeviceDescriptions()
        {
            return m_deviceInfo.Select(device => device.Description).ToArray();
        }
    }
}
