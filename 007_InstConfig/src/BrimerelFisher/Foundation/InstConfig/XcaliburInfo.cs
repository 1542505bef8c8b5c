/*
 * Builds two name-sorted snapshots once, in the static constructor: one from every installed
 * device name and one from the configured device names, each wrapped in DeviceConfigInfo. Names
 * whose DeviceConfigInfo constructor throws are silently dropped. Both results go through
 * SortDevicesByName before being stored in readonly arrays. The properties hand out shallow copies
 * of those arrays, and IndexOf searches the installed one.
 */
using System;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.InstConfig
{
    internal static class XcaliburInfo
    {
        public const string ConfigRoot = @"Software\Daltelix\Xcalibur\CurrentConfig";
        public const string DevicesRoot = @"Software\Daltelix\Xcalibur\Devices";
        public static readonly DeviceConfigInfo[] m_devices;
        public static readonly DeviceConfigInfo[] m_configuredDevice;
        

        static XcaliburInfo()
        {
            string[] allDevices       = ConfigInfo.GetAllDeviceNames();
            List<DeviceConfigInfo> listOfDevices = new List<DeviceConfigInfo>(allDevices.Length);
            foreach (string name in allDevices)
            {
                try
                {
                    // An installed device that fails to open is left out of the installed list.
                    listOfDevices.Add(new DeviceConfigInfo(name));
                }
                catch (Exception)
                {
                }
            }

            listOfDevices = SortDevicesByName(listOfDevices);

            m_devices = new DeviceConfigInfo[listOfDevices.Count];
            listOfDevices.CopyTo(m_devices);


            string[] configuredDeviceNames = ConfigInfo.GetConfiguredDeviceNames();
            List<DeviceConfigInfo> configuredListOfDevices = new List<DeviceConfigInfo>(configuredDeviceNames.Length);
            foreach (string name in configuredDeviceNames)
            {
                try
                {
                    // A configured device that fails to open is likewise left out, so this array
                    // can be shorter than the configured name list.
                    configuredListOfDevices.Add(new DeviceConfigInfo(name));
                }
                catch (Exception)
                {

                }
            }

            configuredListOfDevices = SortDevicesByName(configuredListOfDevices);

            m_configuredDevice = new DeviceConfigInfo[configuredListOfDevices.Count];
            configuredListOfDevices.CopyTo(m_configuredDevice);

        }

        /// <summary>
        /// Returns a new list ordered by name; devices with a null Name are left out of it.
        /// </summary>
        private static List<DeviceConfigInfo> SortDevicesByName(List<DeviceConfigInfo> devices)
        {
            List<DeviceConfigInfo> result = new List<DeviceConfigInfo>(devices.Count);

            string[] names  = new string[devices.Count];
            bool[]   isName = new bool[devices.Count];
            for (int i = 0; i < names.Length; i++)
            {
                string name = devices[i].Name;
                if (name != null)
                {
                    names[i]  = name;
                    isName[i] = true;
                }
                else
                {
                    // The empty string keeps Array.Sort free of nulls, while isName false stops
                    // the matching loop from ever picking this device.
                    names[i]  = String.Empty;
                    isName[i] = false;
                }
            }

            Array.Sort(names);

            bool[] found = new bool[devices.Count];
            for (int i = 0; i < found.Length; i++)
            {
                found[i] = false;
            }

            // For each sorted name, takes the first unused device with that name, so duplicate
            // names each keep one entry. Example: names B, null, A sort to "", A, B; "" matches
            // nothing, A takes index 2, B takes index 0, giving [A, B].
            foreach (string name in names)
            {
                for (int i = 0; i < devices.Count; i++)
                {
                    if (isName[i] && !found[i] && devices[i].Name == name)
                    {
                        found[i] = true;
                        result.Add(devices[i]);
                        break;
                    }
                }
            }

            return result;
        }



        public static DeviceConfigInfo[] InstalledDevices
        {
            get
            {
                // The clone keeps callers from replacing entries in the shared array, but the
                // DeviceConfigInfo objects themselves are shared.
                return ((DeviceConfigInfo[])m_devices.Clone());
            }
        }


        public static DeviceConfigInfo[] ConfiguredDevices
        {
            get
            {
                return ((DeviceConfigInfo[])m_configuredDevice.Clone());
            }
        }

        /// <summary>
        /// Returns the first match's position in the sorted installed order, the same order
        /// InstalledDevices returns, or -1 if none matches.
        /// </summary>
        public static int IndexOf(string name)
        {
            for (int i=0; i < m_devices.Length; ++i)
                if (m_devices[i].Name == name)
                    return i;

            return -1;
        }
    }
}
