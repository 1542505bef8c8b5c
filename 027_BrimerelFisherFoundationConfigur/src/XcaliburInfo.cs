using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Configuration
{
    public static class XcaliburInfo
    {
        public const string ConfigRoot = @"Software\Finnigan\Xcalibur\CurrentConfig";
        public const string DevicesRoot = @"Software\Finnigan\Xcalibur\Devices";
        public static readonly DeviceConfigInfo[] m_devices;
        public static readonly DeviceConfigInfo[] m_configuredDevice;

        static XcaliburInfo()
        {
            string[] allDeviceNames = ConfigInfo.GetAllDeviceNames();
            List<DeviceConfigInfo> installedDevicesSorted = new List<DeviceConfigInfo>(allDeviceNames.Length);
            foreach (string deviceName in allDeviceNames)
            {
                try
                {
                    // An installed device that fails to open is left out of the installed list.
                    installedDevicesSorted.Add(new DeviceConfigInfo(deviceName));
                }
                catch (Exception)
                {
                    // Ignore devices that cannot be opened
                }
            }
            
            // Sort devices by name
            installedDevicesSorted = SortDevicesByName(installedDevicesSorted);

            // Stored sorted so indices follow name order.
            m_devices = new DeviceConfigInfo[installedDevicesSorted.Count];
            installedDevicesSorted.CopyTo(m_devices);

            string[] configuredDeviceNames = ConfigInfo.GetConfiguredDeviceNames();
            {
                // Added the order logic, because both lists (clones) M_devices and M_configuredDevice
                // must have identical indices for each (specific) device name!
                List<DeviceConfigInfo> configuredDevOrdered = new List<DeviceConfigInfo>(configuredDeviceNames.Length);

                foreach (string deviceName in configuredDeviceNames)
                {
                    try
                    {
                        // Unlike the installed list, a configured device that fails to open is
                        // dropped, so this array can be shorter than the configured name list.
                        configuredDevOrdered.Add(new DeviceConfigInfo(deviceName));
                    }
                    catch (Exception)
                    {
                        // Ignore devices that cannot be opened
                    }
                }

                // Sort devices by name
                configuredDevOrdered = SortDevicesByName(configuredDevOrdered);

                m_configuredDevice = new DeviceConfigInfo[configuredDevOrdered.Count];
                configuredDevOrdered.CopyTo( m_configuredDevice );
            }
            }

        // Sort the specified list of DeviceInfo objects alphabetically (case-sensitive) by name
        private static List<DeviceConfigInfo> SortDevicesByName(List<DeviceConfigInfo> devices)
        {
            List<DeviceConfigInfo> sortedList = new List<DeviceConfigInfo>(devices.Count);

            // Create a string representation of each name
            string[] devicesName = new string[devices.Count];
            bool[] validName = new bool[devices.Count];
            for (int i = 0; i < devicesName.Length; i++)
            {
                string name = devices[i].Name;
                if (name != null)
                {
                    // A device with a null name gets an empty placeholder for sorting but is never
                    // matched below, so it is left out of the result.
                    devicesName[i] = name;
                    validName[i] = true;
                }
                else
                {
                    devicesName[i] = string.Empty;
                    validName[i] = false;
                }
            }
            
            // Sort these string representations
            Array.Sort(devicesName);

            // Create a map to keep track of what names have been added
            bool[] nameAdded = new bool[devices.Count];

            // Mark all names as unused
            for (int i = 0; i < nameAdded.Length; i++)
            {
                nameAdded[i] = false;
            }

            // Loop through the sorted list of device names
            foreach (string currName in devicesName)
            {
                // Loop over each device and get it's corresponding name
                for (int i = 0; i < devices.Count; i++)
                {
                    // If the name hasn't been used and matches the current name, then
                    //  copy the device in the position associated with this name over to
                    //  the sorted list, mark the name as used and break out of the loop
                    //  to get the next name to sort with
                    if (validName[i] && !nameAdded[i] && devices[i].Name == currName)
                    {
                        // Set nameAdded[i] = true first so we don't add the same device twice
                        nameAdded[i] = true;
                        sortedList.Add(devices[i]);
                        break;
                    }
                }
            }

            return sortedList;
        }

        public static DeviceConfigInfo[] InstalledDevices
        {
            // Get a copy of all installed devices
            get { return (DeviceConfigInfo[])m_devices.Clone();}
        }
        public static DeviceConfigInfo[] ConfiguredDevices
        {
            // Get a copy of all configured devices
            // Added the order logic, because both lists (clones) M_devices and M_configuredDevice
            // must have identical indices for each (specific) device name!
            get { return (DeviceConfigInfo[]) m_configuredDevice.Clone();}
        }
        // Return the index into the XcaliburInfo::m_devices static array for the
        //  specific DeviceInfo object associated with the specified name
        public static int IndexOf(string name)
        {
            // Returns the first match by exact name comparison, or -1 when no installed device has
            // that name.
            for (int i = 0; i < m_devices.Length; i++)
            {
                if (m_devices[i].Name == name)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
