/*
 * Resolves registry locations for the data system and reads simple values and subkey lists from
 * them. Hive picks the base key and CorporateRoot picks the vendor prefix, and both follow
 * Compatibility, which returns Legacy. Xcalibur paths therefore resolve under Software\Finnigan,
 * while Foundation paths always use Software\Brimerel Scientific. Path properties are plain
 * concatenations of these roots with the backslash-led constants. The helpers GetRegistryString
 * and GetRegistrySubKeys catch every exception and fall back to an empty string or an empty array.
 * Derived classes such as AcquisitionSubmissionRegistry build their own key paths on the same
 * protected roots and Hive.
 */
#region Using Directives
using System;
using System.Globalization;
using Microsoft.Win32;
#endregion

namespace BrimerelFisher.Foundation.Configuration
{
    /// <summary>
    /// Every property and method is static and the constructor is protected, so the class is used
    /// by name or as a base class.
    /// </summary>
    internal class CommonRegistry
    {
        #region Constants

        //Registry Keys
        private const string Xcalibur = "\\Xcalibur";
        private const string Global = "\\Global";
        private const string IntelligenShutDown = "\\Intelligen ShutDown";
        private const string CurrentConfig = "\\CurrentConfig";
        private const string Devices = "\\Devices";
        private const string MultiUser = "\\Multi-User";
        private const string CorporateRootLegacy = "Software\\Finnigan";
        private const string CorporateRootVista = @"Software\Brimerel Scientific";

        #endregion Constants

        #region Properties

        /// <summary>
        /// Legacy maps to the LocalMachine hive and the Software\Finnigan prefix; Vista maps to the
        /// Users hive and the Software\Brimerel Scientific prefix.
        /// </summary>
        protected enum BuildFor
        {
            Legacy = 0, // Default, XP, 32 bit client on 64 bit server
            Vista  = 1  // Native build
        };

        //Registry Keys
        protected static BuildFor Compatibility
        { 
            // The return value is fixed at Legacy, so Hive yields LocalMachine and CorporateRoot
            // yields Software\Finnigan.
            get
            {
                // Use this to test the 64Bit / 32Bit compatibility mode settings
                // If developing running on a 64 bit system try setting to false (default) 
                // and true to see if all works...
                return BuildFor.Legacy;
            }
        }

        protected static RegistryKey Hive
        {
            get
            {
                // Depends on the system and compatibility to get the correct hive
                // Note: Setting the key to binary 32 bit will also do this for Legacy but
                //       without the need for the additional user hive
                if (Environment.Is64BitProcess)
                {
                    // On a 64-bit process the 32-bit registry view is opened explicitly, so the
                    // keys seen are the same ones a 32-bit process sees by default.
                    return (!Compatibility.Equals(BuildFor.Legacy))
                               ? RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Registry32)
                               : RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                }
                
                // A 32-bit process already works in the 32-bit view, so the static Registry roots
                // are enough.
                return !Compatibility.Equals(BuildFor.Legacy) 
                           ? Registry.Users 
                           : Registry.LocalMachine;
            }
        }

        protected static string CorporateRoot
        {
            get
            {
                // Only the Xcalibur paths are built on this prefix; the Foundation paths use
                // FoundationCorporateRoot.
                return (!Compatibility.Equals(BuildFor.Legacy))
                           ? CorporateRootVista
                           : CorporateRootLegacy;
            }
        }
        
        //Registry Keys
        protected static string FoundationCorporateRoot
        {
            // Always the Brimerel Scientific prefix, whatever Compatibility says, so Foundation
            // keys and Xcalibur keys can sit under different vendor prefixes in the same hive.
            get { return CorporateRootVista; } 
        }

        //Registry Keys
        protected static string XcaliburRoot
        {
            // Build on corporate key
            get { return CorporateRoot + Xcalibur; }
        }

        //Registry Keys
        protected static string XcaliburGlobalRoot
        {
            // With Legacy this is Software\Finnigan\Xcalibur\Global, the key holding the version,
            // build version and install path values.
            get { return XcaliburRoot + Global; } 
        }

        //Registry Keys
        protected static string PlatformGlobalRoot
        {
            // A literal path rather than one built from CorporateRoot, so it stays under Brimerel
            // Scientific even in Legacy mode.
            get { return @"Software\Brimerel Scientific\Global"; }
        }

        //Registry Keys
        protected static string XCaliburIntelligentShutDownRoot
        {
            // Resolves to Software\Finnigan\Xcalibur\Global\Intelligen ShutDown, with the spelling
            // taken from the IntelligenShutDown constant.
            get { return XcaliburGlobalRoot + IntelligenShutDown; }
        }

        //Registry Keys
        protected static string XcaliburCurrentConfigRoot
        {
            //Build
            get { return XcaliburRoot + CurrentConfig; }
        }

        //Registry Keys & SubKeys
        protected static string XcaliburDevicesRoot
        {
            //Build
            get { return XcaliburRoot + Devices; }
        }

        //Registry Keys
        protected static string XcaliburMultiUserRoot
        {
            get { return XcaliburRoot + MultiUser; } 
        }
        
        protected CommonRegistry()
        {
        }
        #endregion Constants
        
        #region Properties
        #region Constants       
        private const string Foundation = "\\Foundation";
        private const string Instruments = "\\Instruments";
        private const string InstConfig = "\\InstConfig";
        /// <summary>
        /// DataSystemRunning is a value name under InstConfig. FoundationConfigured and the empty
        /// NoneConfigured are the two texts that the FoundationDataSystemConfigured setter writes
        /// into it.
        /// </summary>
        private const string DataSystemRunning = "DataSystemRunning";
        private const string FoundationConfigured = "Foundation Configured";
        private const string NoneConfigured = "";
        #endregion Constants
        #region Properties
        /// <summary>
        /// Software\Brimerel Scientific\Foundation, the parent of the Instruments and InstConfig
        /// keys.
        /// </summary>
        protected static string FoundationRoot
        {
            get { return FoundationCorporateRoot + Foundation; }
        }

        protected static string InstrumentsRoot
        {
            get { return FoundationRoot + Instruments; }
        }

        protected static string InstConfigRoot
        {
            get { return FoundationRoot + InstConfig; }
        }
        #endregion Properties
        #endregion Properties
        #region Methods
        //Registry Keys & SubKeys
        internal static string[] GetAllDeviceNames(bool useXcalConfig, string instrumentName, 
                                                   ref string instrumentDescription)
        {
            // Null, not an empty array, is returned when the key is missing or any step throws;
            // GetRegistrySubKeys returns an empty array in those cases.
            string[] allDeviceNames = null;
            try
            {
                // With useXcalConfig false and instrument "LC1", the key is Software\Brimerel
                // Scientific\Foundation\Instruments\LC1. With it true, the instrument name is
                // ignored and Xcalibur CurrentConfig is listed.
                var key = (!useXcalConfig)
                              ? string.Format(CultureInfo.InvariantCulture, @"{0}\{1}", InstrumentsRoot, instrumentName)
                              : XcaliburCurrentConfigRoot;

                using (var regKey = Hive.OpenSubKey(key))
                {
                    if (regKey == null) return allDeviceNames;
                    if (!useXcalConfig)
                    {
                        // The description is the key's unnamed default value, or empty if that is
                        // absent. When useXcalConfig is true, the ref argument keeps whatever the
                        // caller passed in.
                        instrumentDescription = (string)regKey.GetValue(string.Empty, string.Empty);
                    }
                    // The device names are the subkey names of the chosen key.
                    allDeviceNames = regKey.GetSubKeyNames();
                }
            }
            catch (Exception)
            {
            }

            return allDeviceNames;
        }

        //Registry Keys & SubKeys
        internal static bool ExternalDataSystemConfigured
        {
            get
            {
                // A missing InstConfig key or DataSystemRunning value comes back from
                // GetRegistryString as an empty string.
                var dataSystemRunning = GetRegistryString(InstConfigRoot, DataSystemRunning);
                if (string.IsNullOrEmpty(dataSystemRunning))
                {
                    return false;
                }

                // Only a non-empty value other than "Foundation Configured" counts as external.
                // The comparison is case-sensitive, so "foundation configured" would count as
                // external.
                return String.Compare(dataSystemRunning, FoundationConfigured) != 0;

                    //No  - Native plus configured device option
                    //Yes - Xcalibur until Xcalibur client code is replaced
            }
        }

        //Registry Keys & SubKeys
        internal static bool FoundationDataSystemConfigured
        {
            set
            {
                // Both branches leave ExternalDataSystemConfigured reading false. InstConfig is
                // opened with write access but is not created, so it must already exist.
                if (value) //Native plus configured device option
                {
                    using (var regKey = Hive.OpenSubKey(InstConfigRoot, true))
                    {
                        regKey.SetValue(DataSystemRunning, FoundationConfigured);
                    }
                }
                else //Xcalibur until Xcalibur client code is replaced
                {
                    using (var regKey = Hive.OpenSubKey(InstConfigRoot, true))
                    {
                        regKey.SetValue(DataSystemRunning, NoneConfigured);
                    }
                }
            }
        }

        public static bool HasXcaliburCurrentConfigRoot
        {
            get
            {
                // Presence checks like this one open the key read-only and dispose it immediately;
                // no values are read.
                using (var regKey = Hive.OpenSubKey(XcaliburCurrentConfigRoot))
                {
                    return regKey != null;
                }
            }
        }

        public static bool HasXcaliburDevicesRoot
        {
            get
            {
                using (var regKey = Hive.OpenSubKey(XcaliburDevicesRoot))
                {
                    return regKey != null;
                }
            }
        }

        public static bool IsXcaliburInstalled
        {
            get
            {
                using (var regKey = Hive.OpenSubKey(XcaliburRoot))
                {
                    return regKey != null;
                }
            }
        }

        //Registry Keys & Specific Value
        internal static string XcaliburVersion
        {
            get
            {
                // Read from the Xcalibur Global key; a missing key or a non-string value yields an
                // empty string.
                return GetRegistryString(XcaliburGlobalRoot, "Version");
            }
        }

        internal static string PlatformVersion
        {
            get
            {
                // Read from the literal Brimerel Scientific Global path, independent of the
                // Xcalibur prefix.
                return GetRegistryString(PlatformGlobalRoot, "Version");
            }
        }

        //Registry Keys & Specific Value
        internal static string XcaliburBuildVersion
        {
            get
            {
                return GetRegistryString(XcaliburGlobalRoot, "Build Version");
            }
        }

        //Registry Keys & Specific Value
        internal static string XcaliburInstallPath
        {
            get
            {
                return GetRegistryString(XcaliburGlobalRoot, "Xcalibur Path");
            }
        }

        //Registry Keys & Specific Value
        internal static string ShutDownMode
        {
            get
            {
                return GetRegistryString(XCaliburIntelligentShutDownRoot, "ShutDownMode");
            }
        }

        //Registry Keys & SubKeys
        internal static string[] AllDeviceNames
        {
            get
            {
                // Subkey names under Xcalibur Devices, or an empty array if the key is missing or
                // cannot be read.
                return GetRegistrySubKeys(XcaliburDevicesRoot);
            }
        }

        //Registry Keys & SubKeys
        internal static string[] ConfiguredDeviceNames
        {
            get
            {
                return GetRegistrySubKeys(XcaliburCurrentConfigRoot);
            }
        }

        //Registry Keys & SubKeys
        internal static string[] InstrumentNames
        {
            get
            {
                return GetRegistrySubKeys(InstrumentsRoot);
            }
        }

        //Registry Keys & SubKeys
        internal static string DefaultInstrumentName
        {
            get
            {
                // The getter returns an empty string when nothing is stored.
                return GetRegistryString(InstrumentsRoot, "DefaultInstrument");
            }
            set
            {
                // Unlike the getter, the setter needs the Instruments key to exist already and
                // stores the name as a string value; a null name makes SetValue throw.
                using (var regKey = Hive.OpenSubKey(InstrumentsRoot, true))
                {
                    regKey.SetValue("DefaultInstrument", value);
                }
            }
        }

        //Registry Keys & Specific Value
        internal static string MultiUserEnabled
        {
            get
            {
                // The raw MultiUserChecked text is returned without conversion, so callers
                // interpret it themselves.
                return GetRegistryString(XcaliburMultiUserRoot, "MultiUserChecked");
            }
        }

        /// <summary>
        /// The key is opened read-only. A missing key leaves regKey null, and the call on it throws
        /// into the catch like any access error, so every failure becomes an empty array.
        /// </summary>
        private static string[] GetRegistrySubKeys(string key)
        {
            try
            {
                using (var regKey = Hive.OpenSubKey(key))
                {
                    return regKey.GetSubKeyNames();
                }
            }
            catch (Exception)
            {
            }
            return new string[0];
        }

        private static string GetRegistryString(string key, string name)
        {
            try
            {
                using (var regKey = Hive.OpenSubKey(key))
                {
                    // An absent value yields the empty default directly. A non-string value fails
                    // the cast and, like a missing key, ends in the catch, which also gives an
                    // empty string.
                    return (string)regKey.GetValue(name, string.Empty);
                }
            }
            catch (Exception)
            {
                
            }
            return string.Empty;
        }
        #endregion Methods
    }
}
