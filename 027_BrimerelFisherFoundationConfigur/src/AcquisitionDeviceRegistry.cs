using System;
using System.Globalization;
using Microsoft.Win32;
using BrimerelFisher.Foundation.Win32;

namespace BrimerelFisher.Foundation.Configuration
{
    /// <summary>
    /// Handles the registry calls for a single device: its values under the Xcalibur Devices key
    /// and the copies of its Settings tree.
    /// </summary>
    internal class AcquisitionDeviceRegistry : CommonRegistry
    {
        private const string Settings = "Settings";

        private AcquisitionDeviceRegistry() { }

        private static string TempSettingsRoot
        {
            get { return InstConfigRoot + @"\TempSettings"; }
        }

        private static string DeviceSettingsKey(string deviceName)
        {
            return string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\{2}", XcaliburDevicesRoot, deviceName, Settings);
        }

        /// <summary>
        /// Opens the device's key under the Xcalibur Devices key for reading, null when the device
        /// is not installed.
        /// </summary>
        internal static RegistryKey OpenDeviceKey(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                return null;
            }
            return Hive.OpenSubKey(string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", XcaliburDevicesRoot, deviceName));
        }

        /// <summary>
        /// Opens the instrument's key under the Instruments key (the Xcalibur current configuration
        /// when no instrument is named) for reading, null when it is missing.
        /// </summary>
        internal static RegistryKey OpenInstrumentKey(string instrumentName)
        {
            return Hive.OpenSubKey(string.IsNullOrEmpty(instrumentName)
                ? XcaliburCurrentConfigRoot
                : string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", InstrumentsRoot, instrumentName));
        }

        /// <summary>
        /// Copies the device's Settings saved with the instrument over its live Settings under the
        /// Xcalibur Devices key. With useXcal the live Settings already are the ones to use.
        /// </summary>
        internal static bool CopyDeviceSettings2XcaliburDevicesRoot(bool useXcal, string instrumentName, string deviceName)
        {
            if (useXcal)
            {
                return true;
            }
            string source = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\{2}\{3}", InstrumentsRoot, instrumentName, deviceName, Settings);
            return RegistryUtility.CopySubKeyTree(Hive, source, Hive, DeviceSettingsKey(deviceName), true);
        }

        /// <summary>
        /// Keeps a copy of the device's live Settings in the temporary settings key.
        /// </summary>
        internal static bool CopyDeviceSettings2TempLocation(string deviceName)
        {
            return RegistryUtility.CopySubKeyTree(Hive, DeviceSettingsKey(deviceName), Hive, TempSettingsRoot, true);
        }

        /// <summary>
        /// Puts the Settings kept by CopyDeviceSettings2TempLocation back under the device and
        /// deletes the temporary settings key.
        /// </summary>
        internal static void RestoreDefaultSettings(string deviceName)
        {
            try
            {
                if (RegistryUtility.CopySubKeyTree(Hive, TempSettingsRoot, Hive, DeviceSettingsKey(deviceName), true))
                {
                    Hive.DeleteSubKeyTree(TempSettingsRoot);
                }
            }
            catch (Exception)
            {
                //Nothing kept to restore.
            }
        }
    }
}
