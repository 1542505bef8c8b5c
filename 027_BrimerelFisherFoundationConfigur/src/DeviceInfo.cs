using System;
using System.Globalization;
using Microsoft.Win32;
using BrimerelFisher.Foundation.Configuration.Properties;

namespace BrimerelFisher.Foundation.Configuration
{
    /// <summary>
    /// An installed device: its name (the key under the Xcalibur Devices key), description and
    /// type.
    /// </summary>
    [Serializable]
    public class DeviceInfo : IComparable
    {
        private readonly string m_name;
        private string m_description;
        private DeviceType m_deviceType;

        /// <summary>
        /// Reads the device from the registry; throws when the device is not installed.
        /// </summary>
        public DeviceInfo(string name)
        {
            m_name = name;
            using (RegistryKey key = AcquisitionDeviceRegistry.OpenDeviceKey(name))
            {
                if (key == null)
                {
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.NoSuchDeviceException, name), "name");
                }
                Read(key);
            }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Description
        {
            get { return m_description; }
        }

        public DeviceType DeviceType
        {
            get { return m_deviceType; }
        }

        /// <summary>
        /// Whether the device checks the method of every sequence row, not only each method once
        /// (the value ValidateMethodForAllRows, non-zero).
        /// </summary>
        public bool ShouldValidateMethodForAllRows { get; private set; }

        /// <summary>
        /// Reads the device's values from its key.
        /// </summary>
        protected virtual void Read(RegistryKey key)
        {
            m_description = ReadString(key, "Description");
            string allRows = ReadString(key, "ValidateMethodForAllRows");
            ShouldValidateMethodForAllRows = allRows.Length != 0 && allRows != "0";
            object type = key.GetValue("DeviceType");
            DeviceType deviceType;
            if (type is int)
            {
                m_deviceType = (DeviceType)(int)type;
            }
            else if (type != null && Enum.TryParse(type.ToString(), true, out deviceType))
            {
                m_deviceType = deviceType;
            }
            else
            {
                m_deviceType = DeviceType.Other;
            }
        }

        protected static string ReadString(RegistryKey key, string name)
        {
            object value = key.GetValue(name);
            return value == null ? string.Empty : value.ToString();
        }

        public int CompareTo(object obj)
        {
            var other = obj as DeviceInfo;
            return other == null ? 1 : string.Compare(m_name, other.m_name, StringComparison.CurrentCulture);
        }

        public override string ToString()
        {
            return m_name;
        }
    }
}
