/*
 * Exposes the registry settings as public static members, mostly by forwarding to CommonRegistry,
 * AcquisitionSubmissionRegistry, AcquisitionDeviceRegistry and
 * AcquisitionInstrumentConfigRegistry. Version, BuildVersion and InstallPath read the registry
 * once and keep the result in static fields. The data, methods, programs and templates folders are
 * derived from InstallPath. Device and instrument counts are the lengths of the subkey lists, and
 * the shutdown mode is parsed from registry text into IntelligentShutDownMode with a fallback. The
 * acquisition service members pass values and key paths through unchanged.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.IO;

#endregion
namespace BrimerelFisher.Foundation.Configuration
{
    /// <summary>
    /// Public facade over the registry classes. The constants here name Finnigan and BrimerelFisher
    /// paths that the shown members do not use.
    /// </summary>
    public static class ConfigInfo
    {
        
        #region Constants

        //Registry Keys
        internal const string XcaliburRoot = @"Software\Finnigan\Xcalibur";
        internal const string XcaliburGlobalRoot = @"Software\Finnigan\Xcalibur\Global";
        internal const string XCaliburIntelligentShutDownRoot = @"Software\Finnigan\Xcalibur\Global\Intelligen ShutDown";
        internal const string XcaliburCurrentConfigRoot = @"Software\Finnigan\Xcalibur\CurrentConfig";
        internal const string XcaliburDevicesRoot = @"Software\Finnigan\Xcalibur\Devices";
        internal const string XcaliburMultiUserRoot = @"Software\Finnigan\Xcalibur\Multi-User";

        //Registry Keys
        internal const string InstrumentsRoot = @"Software\BrimerelFisher\Foundation\Instruments";

        #endregion Constants

        #region Properties
        /// <summary>
        /// Cache for Version, filled on first read and kept for the life of the process.
        /// GetRegistryString returns an empty string rather than null on failure, so an empty
        /// result is cached as well and the registry is not read again.
        /// </summary>
        private static string m_xcalVersion;
        /// <summary>
        /// True when the Xcalibur root key exists in the hive chosen by CommonRegistry.
        /// </summary>
        public static bool IsInstalled 
        { 
            get { return CommonRegistry.IsXcaliburInstalled; }
        }

        //Used by acqsvc.exe
        public static bool ExternalDataSystemConfigured
        {
            get { return CommonRegistry.ExternalDataSystemConfigured; }
        }

        //Used by acqsvc.exe
        public static bool FoundationDataSystemConfigured
        {
            // Write-only: true stores "Foundation Configured" under InstConfig, and false stores
            // an empty string.
            set { CommonRegistry.FoundationDataSystemConfigured = value; }
        }

        public static bool HasXcaliburCurrentConfigKey
        {
            get { return CommonRegistry.HasXcaliburCurrentConfigRoot; }
        }

        public static bool HasXcaliburDevicesKey
        {
            get { return CommonRegistry.HasXcaliburDevicesRoot; }
        }

        public static string Version
        {
            get
            {
                if (m_xcalVersion == null)
                {
                    m_xcalVersion = CommonRegistry.XcaliburVersion;
                }
                return m_xcalVersion;
            }
        }

        /// <summary>
        /// Not cached, so the registry is read on every access.
        /// </summary>
        public static string PlatformVersion
        {
            get
            {
                return CommonRegistry.PlatformVersion;
            }
        }

        /// <summary>
        /// Same read-once caching as Version.
        /// </summary>
        private static string m_xcalBuildVersion;
        public static string BuildVersion
        {
            get
            {
                if (m_xcalBuildVersion == null)
                {
                    m_xcalBuildVersion = CommonRegistry.XcaliburBuildVersion;
                }
                return m_xcalBuildVersion;
            }
        }

        /// <summary>
        /// Same read-once caching; every derived folder path below reads through this field.
        /// </summary>
        private static string m_xcalPath;
        public static string InstallPath
        {
            get
            {
                if (m_xcalPath == null)
                {
                    m_xcalPath = CommonRegistry.XcaliburInstallPath;
                }

                return m_xcalPath;
            }
        }

        public static string DataPath
        {
            get
            {
                // With InstallPath C:\App this gives C:\App\data. If InstallPath is empty,
                // Path.Combine returns the relative path "data".
                return Path.Combine(InstallPath, "data");
            }
        }

        public static string MethodsPath
        {
            get
            {
                return Path.Combine(InstallPath, "methods");
            }
        }

        public static string ProgramsPath
        {
            get
            {
                // Two nested Combine calls append system and then programs, giving for example
                // C:\App\system\programs.
                return Path.Combine(Path.Combine(InstallPath, "system"), "programs");
            }
        }

        public static string TemplatesPath
        {
            get
            {
                return Path.Combine(InstallPath, "templates");
            }
        }

        public static IntelligentShutDownMode IntelligentShutdownMode
        {
            // Intelligent Shutdown AKA: IntelliShot
            get
            {
                // Starts from StopDevicesPauseSequence, which is returned unless the registry text
                // parses as an integer naming a defined member.
                var result = IntelligentShutDownMode.StopDevicesPauseSequence;
                var registryValue = CommonRegistry.ShutDownMode;
                var resultInt32 = (int)result;

                // Text such as "abc" or an empty string fails parsing, and a number with no
                // matching member fails IsDefined; both keep the default.
                if (int.TryParse(registryValue, out resultInt32) &&
                    Enum.IsDefined(typeof(IntelligentShutDownMode), resultInt32))
                {
                    result = (IntelligentShutDownMode) resultInt32;
                }
                return result;
            }
        }

        public static int AllDevicesCount
        {
            get
            {
                // The lookup returns an empty array on failure, so these counts read 0 rather than
                // throwing when a key is missing.
                string[] deviceNames = GetAllDeviceNames();
                return deviceNames.Length;
            }
        }

        public static int ConfiguredDevicesCount
        {
            get
            {
                string[] deviceNames = GetConfiguredDeviceNames();
                return deviceNames.Length;
            }
        }

        public static int InstrumentsCount
        {
            get
            {
                string[] instrumentNames = GetInstrumentNames();
                return instrumentNames.Length;
            }
        }
        #endregion Constants

        #region Properties
        public static string[] GetAllDeviceNames()
        {
            return CommonRegistry.AllDeviceNames;
        }

        public static string[] GetConfiguredDeviceNames()
        {
            return CommonRegistry.ConfiguredDeviceNames;
        }

        public static string[] GetInstrumentNames()
        {
            return CommonRegistry.InstrumentNames;
        }

        public static string DefaultInstrumentName
        {
            get
            {
                // Reads the DefaultInstrument value under Foundation Instruments; the setter
                // requires that key to exist.
                return CommonRegistry.DefaultInstrumentName;
            }
            set
            {
                CommonRegistry.DefaultInstrumentName = value;
            }
        }

        public static bool IsMultiUserEnabled
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a DeviceInfo for each name under Xcalibur Devices, in the order the registry
        /// lists them, and returns the first whose Description equals the argument. The result is
        /// null when nothing matches or the list is empty.
        /// </summary>
        public static DeviceInfo GetDeviceInfoFromDescription(string description)
        {
            string[] deviceNames = GetAllDeviceNames();
            foreach (string deviceName in deviceNames)
            {
                var deviceInfo = new DeviceInfo(deviceName);
                if (deviceInfo.Description == description)
                {
                    return deviceInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the parameterless overload, this one can return null, namely when the instrument
        /// or CurrentConfig key is missing or reading fails.
        /// </summary>
        public static string[] GetAllDeviceNames(bool useXcalConfig, string instrumentName,
                                                 ref string instrumentDescription)
        {
            return CommonRegistry.GetAllDeviceNames(useXcalConfig, instrumentName, ref instrumentDescription);
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Device copy, backup and restore calls forward unchanged to AcquisitionDeviceRegistry;
        /// the instrument and configuration edits below forward to
        /// AcquisitionInstrumentConfigRegistry.
        /// </summary>
        public static bool CopyDeviceSettings2XcaliburDevicesRoot(bool useXcal, string instrumentName, string deviceName)
        {
            return AcquisitionDeviceRegistry.CopyDeviceSettings2XcaliburDevicesRoot(useXcal, instrumentName, deviceName);
        }

        public static bool CopyDeviceSettings2TempLocation(string deviceName)
        {
            return AcquisitionDeviceRegistry.CopyDeviceSettings2TempLocation(deviceName);
        }

        public static void RestoreDefaultSettings(string deviceName)
        {
            AcquisitionDeviceRegistry.RestoreDefaultSettings(deviceName);
        }

        public static bool HasInstrumentInstalledInInstrumentsRoot
        {
            get
            {
                return AcquisitionInstrumentConfigRegistry.HasInstrumentInstalledInInstrumentsRoot;
            }
        }

        public static void UpdateInstrumentNameInInstrumentsRoot(string originalName, string newName)
        {
            AcquisitionInstrumentConfigRegistry.UpdateInstrumentNameInInstrumentsRoot(originalName, newName);
        }

        public static void UpdateInstrumentDescriptionInInstrumentsRoot(string instrumentName, string description)
        {
            AcquisitionInstrumentConfigRegistry.UpdateInstrumentDescriptionInInstrumentsRoot(instrumentName, description);
        }

        public static void AddInstrument2InstrumentsRoot(string instrumentName, string instrumentDescription)
        {
            AcquisitionInstrumentConfigRegistry.AddInstrument2InstrumentsRoot(instrumentName, instrumentDescription);
        }

        public static void AddDevice2XcaliburCurrentConfigRoot(string deviceName)
        {
            AcquisitionInstrumentConfigRegistry.AddDevice2XcaliburCurrentConfigRoot(deviceName);
        }

        public static void CopyDevice2InstrumentsRoot(string instrumentName, string deviceName)
        {
            AcquisitionInstrumentConfigRegistry.CopyDevice2InstrumentsRoot(instrumentName, deviceName);
        }

        public static void CopyDevice2XcaliburConfigRoot(string instrumentName, string deviceName)
        {
            AcquisitionInstrumentConfigRegistry.CopyDevice2XcaliburConfigRoot(instrumentName, deviceName);
        }

        public static void CopyInstrument2XcaliburDevicesRoot(string instrumentName, string[] deviceNames)
        {
            AcquisitionInstrumentConfigRegistry.CopyInstrument2XcaliburDevicesRoot(instrumentName, deviceNames);
        }

        public static void RemoveInstrumentFromInstrumentsRoot(string instrumentName)
        {
            AcquisitionInstrumentConfigRegistry.RemoveInstrumentFromInstrumentsRoot(instrumentName);
        }

        public static void RemoveDeviceFromInstrumentsRoot(string instrumentName, string deviceName)
        {
            AcquisitionInstrumentConfigRegistry.RemoveDeviceFromInstrumentsRoot(instrumentName, deviceName);
        }

        public static void RemoveDeviceFromXcaliburConfigRoot(string deviceName)
        {
            AcquisitionInstrumentConfigRegistry.RemoveDeviceFromXcaliburConfigRoot(deviceName);
        }

        public static void RemoveAllDevicesFromXcaliburConfigRoot()
        {
            AcquisitionInstrumentConfigRegistry.RemoveAllDevicesFromXcaliburConfigRoot();
        }

        public static bool BackupDefaultDeviceSettings(string instrumentName, string deviceName)
        {
            return AcquisitionInstrumentConfigRegistry.BackupDefaultDeviceSettings(instrumentName, deviceName);
        }

        public static void SaveUIDeviceSettings(string instrumentName, string deviceName)
        {
            AcquisitionInstrumentConfigRegistry.SaveUIDeviceSettings(instrumentName, deviceName);
        }

        public static Dictionary<string, InstrumentDesciption> GetAllDeviceNamesFromInstrumentsRoot()
        {
            return AcquisitionInstrumentConfigRegistry.GetAllDeviceNamesFromInstrumentsRoot();
        }

        /// <summary>
        /// EnableDoEvents, EnableAcqSvcTracing and AcqSvcNoDeviceReload are true when their key
        /// exists; TurnoffImpersonation is true when its key is absent.
        /// </summary>
        public static bool EnableDoEvents
        {
            get { return AcquisitionSubmissionRegistry.EnableDoEvents; }
        }

        public static bool EnableAcqSvcTracing
        {
            get { return AcquisitionSubmissionRegistry.EnableAcqSvcTracing; }
        }

        public static bool TurnoffImpersonation
        {
            get { return AcquisitionSubmissionRegistry.TurnoffImpersonation; }
        }

        public static bool AcqSvcNoDeviceReload
        {
            get { return AcquisitionSubmissionRegistry.NoDeviceReload; }
        }

        /// <summary>
        /// These return full key paths, not values, for callers that open the keys themselves, for
        /// example Software\Brimerel Scientific\Foundation\AcqServer\Clients\XCalibur.
        /// </summary>
        public static string AcqSvcClientsXCalibur
        {
            get { return AcquisitionSubmissionRegistry.AcqSvcClientsXCalibur; }
        }

        public static string AcqSvcClientsOthers
        {
            get { return AcquisitionSubmissionRegistry.AcqSvcClientsOthers; }
        }

        public static string AcqSvcClients
        {
            get { return AcquisitionSubmissionRegistry.AcqSvcClients; }
        }

        public static string AcqSvcRequest
        {
            get { return AcquisitionSubmissionRegistry.AcqSvcRequest; }
        }

        public static string AcqSvcAcquisitionQueue
        {
            get { return AcquisitionSubmissionRegistry.AcqSvcAcquisitionQueue; }
        }

        /// <summary>
        /// Counters are stored as text. Reading one creates its key if it is missing, and a missing
        /// value reads as 0.
        /// </summary>
        public static int AcqSvcAcquisitionQueueSize
        {
            get { return AcquisitionSubmissionRegistry.AcqSvcAcquisitionQueueSize; }
            set { AcquisitionSubmissionRegistry.AcqSvcAcquisitionQueueSize = value; }
        }

        public static int XCaliburClientsCount
        {
            get { return AcquisitionSubmissionRegistry.XCaliburClientsCount; }
            set { AcquisitionSubmissionRegistry.XCaliburClientsCount = value; }
        }

        public static int OthersClientsCount
        {
            get { return AcquisitionSubmissionRegistry.OthersClientsCount; }
            set { AcquisitionSubmissionRegistry.OthersClientsCount = value; }
        }

        /// <summary>
        /// Status and request share the value name Operation but live under the Status and Request
        /// keys. Until written, they read as "Stopped" and "Acknowledged".
        /// </summary>
        public static string RegAcqSvcOperationStatus
        {
            get { return AcquisitionSubmissionRegistry.AcquisitionServiceStatus; }
            set { AcquisitionSubmissionRegistry.AcquisitionServiceStatus = value; }
        }

        public static string RequestOperationToAcquisitionService
        {
            get { return AcquisitionSubmissionRegistry.RequestOperationToAcquisitionService; }
            set { AcquisitionSubmissionRegistry.RequestOperationToAcquisitionService = value; }
        }

        /// <summary>
        /// Null when no Path value is stored; assigning null throws.
        /// </summary>
        public static string AcqSvcAssemblyResolvePaths
        {
            get { return AcquisitionSubmissionRegistry.AcqSvcAssemblyResolvePaths; }
            set { AcquisitionSubmissionRegistry.AcqSvcAssemblyResolvePaths = value; }
        }

        /// <summary>
        /// The getter needs the Xcalibur ClientInfo key to exist already, whereas the setter
        /// creates it.
        /// </summary>
        public static string SubmissionId
        {
            get { return AcquisitionSubmissionRegistry.SubmissionId; }
            set { AcquisitionSubmissionRegistry.SubmissionId = value; }
        }

        /// <summary>
        /// Non-positive arguments are replaced by 2000 before the stored Polling value is
        /// consulted.
        /// </summary>
        public static int GetPollingInterval(int defaultPollingInterval)
        {
            return AcquisitionSubmissionRegistry.GetPollingInterval(defaultPollingInterval);
        }

        /// <summary>
        /// Lives under the Xcalibur ClientInfo key beside SubmissionId, not under the Foundation
        /// Clients key used by XCaliburClientsCount and OthersClientsCount.
        /// </summary>
        public static int ClientCount
        {
            get { return AcquisitionSubmissionRegistry.ClientCount; }
            set { AcquisitionSubmissionRegistry.ClientCount = value; }
        }

        #endregion Methods
    }
}
