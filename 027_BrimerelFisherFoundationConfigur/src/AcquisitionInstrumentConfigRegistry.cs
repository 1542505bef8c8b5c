using System;
using Microsoft.Win32;
using System.Globalization;
using System.Collections.Generic;
using BrimerelFisher.Foundation.Win32;


namespace BrimerelFisher.Foundation.Configuration
{
    #region class AcquisitionInstrumentConfigRegistry
    /// <summary>
    /// Summary description for AcquisitionInstrumentConfigRegistry.
    /// Handles the Registry calls for the Instrument Configuration on the Acquisition side.
    /// </summary>
    internal class AcquisitionInstrumentConfigRegistry : CommonRegistry
    {
        #region Private Constructors and Attributes and Properties
        // Activation members.
        //
        private AcquisitionInstrumentConfigRegistry(){}

        /// <summary>
        /// Scratch key that holds a device's Settings while a saved instrument's settings are
        /// loaded into the live device key. It is created by BackupDefaultDeviceSettings and
        /// deleted by SaveUIDeviceSettings.
        /// </summary>
        private const string InstConfigTempSettings = @"\InstConfig\TempSettings";
        private static string TempSettingsRoot
        {
            get
            {
                return FoundationRoot + InstConfigTempSettings;
            }
        }
        #endregion Private Constructors and Attributes and Properties

        #region Internal Public Methods
        /* Here we check if there's at least one instrument installed so we can
        *  enable the Instrument Configuration UI and backwards compatibility.
        */
        internal static bool HasInstrumentInstalledInInstrumentsRoot
        {
            get
            {
                // OpenSubKey returns null rather than throwing when the key is absent, so the mere
                // existence of InstrumentsRoot counts as installed, even when it has no instrument
                // subkeys.
                using (RegistryKey key = Hive.OpenSubKey(InstrumentsRoot))
                {
                    return key != null;
                }
            }
        }

        /* Functions to be called from the configuration property pages,
         * These functions doesn't check for device names and assumes that the user knows what he's
         * doing.
         */

        internal static void UpdateInstrumentNameInInstrumentsRoot(string originalName, string newName)
        {
            try
            {
                string instKeyOriginalLoc = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", InstrumentsRoot, originalName);
                string instKeyNewLoc = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", InstrumentsRoot, newName);
                if (string.Equals(originalName, newName, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                // The original key is deleted only after the copy reports success, so a failed
                // copy leaves the instrument under its old name instead of losing it.
                if (RegistryUtility.CopySubKeyTree(Hive, instKeyOriginalLoc, Hive, instKeyNewLoc, false))
                {
                    using (RegistryKey key = Hive.OpenSubKey(InstrumentsRoot, true))
                    {
                        // newName differs from originalName here, so this line deletes only the
                        // old key.
                        key.DeleteSubKeyTree(originalName);
                    }
                }
            }
            catch (Exception)
            {
                //we do nothing here
            }
        }

        internal static void UpdateInstrumentDescriptionInInstrumentsRoot(string instrumentName, string description)
        {
            try
            {
                // OpenSubKey returns null for an unknown instrument; SetValue then throws and the
                // catch swallows it, so nothing is written.
                using (RegistryKey key = Hive.OpenSubKey(
                    string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", InstrumentsRoot, instrumentName), true))
                {
                    // The empty value name writes the key's default value, which
                    // GetAllDeviceNamesFromInstrumentsRoot reads back as the description.
                    key.SetValue("", description);
                }
            }
            catch (Exception)
            {
                //we do nothing here
            }
        }
        /// <summary>
        /// Add a new instrument to the config
        /// </summary>
        /// <param name="instrumentName"></param>
        /// <param name="instrumentDescription"></param>
        internal static void AddInstrument2InstrumentsRoot(string instrumentName, string instrumentDescription)
        {
            try
            {
                // CreateSubKey opens InstrumentsRoot if it already exists and creates it
                // otherwise, so the first instrument added also creates the root.
                using (RegistryKey instRootKey = Hive.CreateSubKey(InstrumentsRoot))
                {
                    if (instRootKey != null)
                    {
                        using (RegistryKey instKey = instRootKey.CreateSubKey(instrumentName))
                        {
                            instKey.SetValue("", instrumentDescription);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do nothing for now as the config UI will fail later to deliver all the necessary 
                //information to the Acquisition side.
            }
        }

        internal static void AddDevice2XcaliburCurrentConfigRoot(string deviceName)
        {
            try
            {
                // If XcaliburCurrentConfigRoot is missing, root is null and the call ends in the
                // catch with no device added.
                using (RegistryKey root = Hive.OpenSubKey(XcaliburCurrentConfigRoot, true))
                {
                    // Only the empty device key is wanted; its Settings are filled by
                    // CopyDevice2XcaliburConfigRoot or CopyInstrument2XcaliburDevicesRoot.
                    using (RegistryKey dev = root.CreateSubKey(deviceName))
                    {
                        //Nothing else to do...
                    }
                }
            }
            catch (Exception)
            {
                //do nothing so the config UI will have the chance to handle the problem later
            }
        }

        /* This function copies ONLY the "Settings" key of the provided device from
         * XcaliburDevicesRoot to InstrumentsRoot
         */
        internal static void CopyDevice2InstrumentsRoot(string instrumentName, string deviceName)
        {
            try
            {
                string devSrc = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\Settings", XcaliburDevicesRoot, deviceName);
                string devDst = string.Format(CultureInfo.InvariantCulture,
                    @"{0}\{1}\{2}", InstrumentsRoot, instrumentName, deviceName) + @"\Settings";
                // The copy's result is ignored, so a missing source Settings key goes unreported.
                RegistryUtility.CopySubKeyTree(Hive, devSrc, Hive, devDst, true);
            }
            catch (Exception)
            {
                //Do nothing for now as the config UI will fail later to deliver all the necessary 
                //information to the Acquisition side.
            }
        }

        /* This function copies ONLY the "Settings" key of the provided device from
         * InstrumentsRoot to XcaliburDevicesRoot
         */
        internal static void CopyDevice2XcaliburConfigRoot(string instrumentName, string deviceName)
        {
            try
            {
                string devSrc = string.Format(CultureInfo.InvariantCulture,
                    @"{0}\{1}\{2}\Settings", InstrumentsRoot, instrumentName, deviceName);
                string devDst = string.Format(CultureInfo.InvariantCulture,
                    @"{0}\{1}\Settings", XcaliburDevicesRoot, deviceName);

                RegistryUtility.CopySubKeyTree(Hive, devSrc, Hive, devDst, true);
            }
            catch (Exception)
            {
                //Do nothing for now as the config UI will fail later to deliver all the necessary 
                //information to the Acquisition side.
            }
        }

        /* This function adds the provided devices to XcaliburCurrentConfigRoot and copies
         * ONLY their "Settings" keys from InstrumentsRoot to XcaliburDevicesRoot
         */
        internal static void CopyInstrument2XcaliburDevicesRoot(string instrumentName, string[] deviceNames)
        {
            try
            {
                using (RegistryKey instkey = Hive.OpenSubKey(XcaliburCurrentConfigRoot, true))
                {
                    // An exception on any device ends the loop, so devices after it are neither
                    // listed nor copied, while those before it stay.
                    for (int i = 0; i < deviceNames.Length; i++)
                    {
                        // The device is listed in the current configuration before its settings
                        // are copied; a failed copy still leaves the device listed.
                        instkey.CreateSubKey(deviceNames[i]);
                        string devSrc = string.Format(CultureInfo.InvariantCulture,
                            @"{0}\{1}\{2}\Settings", InstrumentsRoot, instrumentName, deviceNames[i]);
                        string devDst = string.Format(CultureInfo.InvariantCulture,
                            @"{0}\{1}\Settings", XcaliburDevicesRoot, deviceNames[i]);

                        RegistryUtility.CopySubKeyTree(Hive, devSrc, Hive, devDst, true);
                    }
                }
            }
            catch (Exception)
            {
                //Do nothing for now as the config UI will fail later to deliver all the necessary 
                //information to the Acquisition side.
            }
        }
       
        /// <summary>
        /// Remove an instrument from the InstrumentsRoot
        /// </summary>
        /// <param name="instrumentName"></param>
        internal static void RemoveInstrumentFromInstrumentsRoot(string instrumentName)
        {
            try
            {
                using (RegistryKey key = Hive.OpenSubKey(InstrumentsRoot, true))
                {
                    // An unknown instrument name makes DeleteSubKeyTree throw, and the catch turns
                    // that into a no-op.
                    key.DeleteSubKeyTree(instrumentName);
                }
            }
            catch (Exception)
            {
                //Do nothing
            }
        }

        /// <summary>
        /// Remove an device from the InstrumentConfigRoot under InstrumentsRoot
        /// </summary>
        /// <param name="instrumentName"></param>
        /// <param name="deviceName"></param>
        internal static void RemoveDeviceFromInstrumentsRoot(string instrumentName, string deviceName)
        {
            RemoveDevice(string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", InstrumentsRoot, instrumentName), deviceName);
        }

        /// <summary>
        /// Remove an device from the XcaliburConfigRoot
        /// </summary>
        /// <param name="deviceName"></param>
        internal static void RemoveDeviceFromXcaliburConfigRoot(string deviceName)
        {
            RemoveDevice(XcaliburCurrentConfigRoot, deviceName);
        }

        private static void RemoveDevice(string root, string deviceName)
        {
            try
            {
                using (RegistryKey key = Hive.OpenSubKey(root, true))
                {
                    key.DeleteSubKeyTree(deviceName);
                }
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        internal static void RemoveAllDevicesFromXcaliburConfigRoot()
        {
            try
            {
                using (RegistryKey key = Hive.OpenSubKey(XcaliburCurrentConfigRoot, true))
                {
                    // The names are read into an array first, so deleting subkeys does not disturb
                    // the enumeration.
                    string[] deviceNames = key.GetSubKeyNames();
                    foreach (string deviceName in deviceNames)
                    {
                        key.DeleteSubKeyTree(deviceName);
                    }
                }
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        /// <summary>
        /// Backup the default device settings for the provided instrument/device names using the following strategy:
        /// the device's Settings key under XcaliburDevicesRoot is copied to the temporary settings key,
        /// then the device's Settings key of the instrument under InstrumentsRoot is copied over it.
        /// </summary>
        /// <param name="instrumentName"></param>
        /// <param name="deviceName"></param>
        /// <returns>true if the instrument's device settings were copied</returns>
        internal static bool BackupDefaultDeviceSettings(string instrumentName, string deviceName)
        {
            bool ret = false;
            try
            {
                string devSrc = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\Settings", XcaliburDevicesRoot, deviceName);
                string devDst = string.Format(CultureInfo.InvariantCulture,
                    @"{0}\{1}\{2}", InstrumentsRoot, instrumentName, deviceName) + @"\Settings";

                // Order matters: the live settings go to the temp key first, and only when that
                // succeeds are they overwritten with the instrument's saved ones. If the first
                // copy fails, the live settings are left untouched and false is returned.
                using (RegistryKey src = Hive.OpenSubKey(devSrc, true))
                {
                    using (RegistryKey temp = Hive.CreateSubKey(TempSettingsRoot))
                    {
                        // The temp key is not cleared first, so values left in it from an earlier
                        // backup that was never saved may remain next to the new ones.
                        if (!RegistryUtility.CopyTree(src, temp, true))
                        {
                            //Backup can't fail here, in that case we have
                            //to rethink what we are doing, keeping original device settings
                            //is the only way to make this work by now
                            return ret;
                        }

                        using (RegistryKey dst = Hive.OpenSubKey(devDst, true))
                        {
                            // The result is true only when the instrument's saved settings reach
                            // the live device key. A missing devDst key leaves dst null, and what
                            // happens then depends on CopyTree.
                            ret = RegistryUtility.CopyTree(dst, src, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing so code can eventually fail a little later with the missing information.
            }
            return ret;
        }
        /// <summary>
        /// Save the device settings of the Ui to the provided location using the following strategy:
        /// the device's Settings key under XcaliburDevicesRoot is copied to the instrument's device Settings key
        /// under InstrumentsRoot, then the backed up settings are restored from the temporary settings key,
        /// which is deleted afterwards.
        /// </summary>
        /// <param name="instrumentName"></param>
        /// <param name="deviceName"></param>
        internal static void SaveUIDeviceSettings(string instrumentName, string deviceName)
        {
            try
            {
                string devSrc = string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\Settings", XcaliburDevicesRoot, deviceName);
                string devDst = string.Format(CultureInfo.InvariantCulture,
                    @"{0}\{1}\{2}", InstrumentsRoot, instrumentName, deviceName) + @"\Settings";

                // This reverses the backup. The edited live settings are stored under the
                // instrument, then the backed-up live settings are copied back from temp. Swapping
                // the two copies would save the old settings over the edits.
                using (RegistryKey src = Hive.OpenSubKey(devSrc, true))
                {
                    using (RegistryKey temp = Hive.CreateSubKey(TempSettingsRoot))
                    {
                        using (RegistryKey dst = Hive.OpenSubKey(devDst, true))
                        {
                            RegistryUtility.CopyTree(src, dst, true);
                        }
                        //Nobody will test the return value here, so we explicitly ignore it...
                        RegistryUtility.CopyTree(temp, src, true);
                    }
                }
                // This runs after the using blocks have closed temp, so the scratch key is deleted
                // only once both copies have run. An exception before it leaves the key in place.
                Hive.DeleteSubKeyTree(TempSettingsRoot);
            }
            catch (Exception)
            {
                //Do nothing for now as the config UI will fail later to deliver all the necessary 
                //information to the Acquisition side.
            }
        }

        /// <summary>
        /// Queries the InstrumentsRoot in the registry. 
        /// 1. The method doesn’t expose to outside if there’s no instrument installed.
        /// 2. If there’s at least one instrument the method list all the device names in the registry below the InstrumentsRoot key.
        /// </summary>
        /// <returns>
        ///  1. Returns an Dictionary stores instrument description and instrument device names.
        ///  2. null if no instrument is installed
        /// </returns>
        internal static Dictionary<string, InstrumentDesciption> GetAllDeviceNamesFromInstrumentsRoot()
        {
            // The result stays null, not empty, when the root is missing or has no instruments, so
            // callers must check for null.
            Dictionary<string, InstrumentDesciption> dictionary = null;
            try
            {
                using (RegistryKey key = Hive.OpenSubKey(InstrumentsRoot))
                {
                    if (key != null)
                    {
                        string[] instNames = key.GetSubKeyNames();
                        foreach (string instName in instNames)
                        {
                            using (RegistryKey inst = key.OpenSubKey(instName))
                            {
                                // A missing default value yields "", so a description is never
                                // null.
                                string instDescription = inst.GetValue("", "") as string;
                                if(dictionary == null)
                                {
                                    dictionary = new Dictionary<string,InstrumentDesciption>();
                                }
                                // Every subkey of the instrument counts as a device name. Add
                                // would throw on a duplicate name, but registry subkey names are
                                // unique.
                                dictionary.Add(instName,new InstrumentDesciption(instDescription,inst.GetSubKeyNames()));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return dictionary;
        }
        #endregion Internal Public Methods
    }
    #endregion class AcquisitionInstrumentConfigRegistry
}
