/*
 * Reads and writes the acquisition service's settings and counters in the registry. Each static
 * member opens its key, touches one value and then disposes the key. Key paths are built by
 * appending the AcqServer constants to FoundationRoot, or to XcaliburRoot for ClientInfo; both
 * roots come from the CommonRegistry base and are resolved against its Hive. Switches such as
 * tracing are signalled by whether a key exists at all, while counters and operation names are
 * stored as text and read back with fallbacks. Value getters other than SubmissionId call
 * CreateSubKey, so reading creates a missing key and needs write access; the presence checks use
 * read-only OpenSubKey.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

#endregion

namespace BrimerelFisher.Foundation.Configuration
{
    /// <summary>
    /// Has only a private constructor and static members, so it is used through the type name;
    /// ConfigInfo forwards its public acquisition members here.
    /// </summary>
    class AcquisitionSubmissionRegistry : CommonRegistry
    {
  
        #region Constants

        //Registry Keys
        private const string AcqServerClientInfo = @"\AcqServer\ClientInfo";
        private const string AcqServerImpersonation = @"\AcqServer\Impersonation";
        private const string AcqServerEnableDoEvents = @"\AcqServer\EnableDoEvents";
        private const string AcqServerEnableTracing = @"\AcqServer\EnableTracing";
        private const string AcqServerRequest = @"\AcqServer\Request";
        private const string AcqServerStatus = @"\AcqServer\Status";
        private const string AcqServerClients = @"\AcqServer\Clients";
        private const string AcqServerRoot = @"\AcqServer";
        /// <summary>
        /// These two are suffixes appended to AcqSvcClients rather than to FoundationRoot, giving
        /// for example Software\Brimerel Scientific\Foundation\AcqServer\Clients\XCalibur.
        /// </summary>
        private const string AcqServerClientsXCalibur = @"\XCalibur";
        private const string AcqServerClientsOthers = @"\Others";
        private const string AcqServerAcquisitionQueue = @"\AcqServer\Acquisition\Queue";

        /// <summary>
        /// Value names used inside the keys above. Count is shared by both client-list keys and the
        /// acquisition queue key, and Operation by the Request and Status keys.
        /// </summary>
        private const string RegistryPollingInterval = "Polling";
        private const string RegistryCount = "Count";
        private const string RegistryAcqSvcOperation = "Operation";
        private const string RegistryClientCount = "ClientCount";
        private const string RegistrySubmission = "Submission";
        private const string AcqServerAssemblyResolve = @"\AcqServer\AssemblyResolve";
        private const string RegistryPath = "Path";
        private const string AcqServerNoDeviceReload = @"\AcqServer\NoDeviceReload";

        #endregion Constants

        /// <summary>
        /// True whenever the EnableDoEvents key exists; none of its values are read, so creating an
        /// empty key turns the switch on.
        /// </summary>
        internal static bool EnableDoEvents
        {
            get
            {
                using(var regKey = Hive.OpenSubKey(AcqSvcEnableDoEvents))
                {
                    return regKey != null;
                }
            }
        }

        internal static int GetPollingInterval(int defaultPollingInterval)
        {
            // A zero or negative default is replaced by 2000 first. GetPollingInterval(0) with no
            // Polling value returns 2000, while GetPollingInterval(500) with Polling stored as
            // 1000 returns 1000.
            if (0 >= defaultPollingInterval)
                defaultPollingInterval = 2000; // Default value

            // CreateSubKey opens the Foundation AcqServer key and creates it if missing, so this
            // read needs write access.
            using(var regKey = Hive.CreateSubKey(AcqSvcRoot))
            {
                // The stored value is unboxed straight to int, so Polling is expected to be a
                // DWORD value; the default applies only when the value is absent.
                return (int)regKey.GetValue(RegistryPollingInterval, defaultPollingInterval);
            }
        }

        /// <summary>
        /// Presence check like EnableDoEvents: tracing is on while the EnableTracing key exists.
        /// </summary>
        internal static bool EnableAcqSvcTracing
        {
            get
            {
                using (var regKey = Hive.OpenSubKey(AcqSvcTracingEnabling))
                {
                    return regKey != null;
                }
            }
        }

        /// <summary>
        /// Inverted sense: impersonation stays on while the Impersonation key exists, and this
        /// returns true only once the key is absent.
        /// </summary>
        internal static bool TurnoffImpersonation
        {
            get
            {
                using (var regKey = Hive.OpenSubKey(AcqSvcImpersonation))
                {
                    return regKey == null;
                }
            }
        }

        /// <summary>
        /// True while the NoDeviceReload key exists, whatever it contains.
        /// </summary>
        internal static bool NoDeviceReload
        {
            get
            {
                using (var regKey = Hive.OpenSubKey(AcqSvcNoDeviceReload))
                {
                    return regKey != null;
                }
            }
        }

        internal static string SubmissionId
        {
            get 
            {
                // Opens ClientInfo for writing without creating it, so the key must already exist,
                // for example from an earlier SubmissionId or ClientCount write. The "0" default
                // is returned only when the Submission value is missing; a non-string value comes
                // back as null through the as cast.
                return Hive.OpenSubKey(XCaliburClientInfo, true).GetValue(RegistrySubmission, "0") as string;
            }
            set
            {
                using (var regKey = Hive.CreateSubKey(XCaliburClientInfo))
                {
                    // ToString on a string returns the same text, so the id is stored as given; a
                    // null value throws before anything is written.
                    regKey.SetValue(RegistrySubmission, value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        internal static int ClientCount
        {
            get
            {
                using (var regKey = Hive.CreateSubKey(XCaliburClientInfo))
                {
                    // Counts are kept as text. A missing value falls back to "0", and a non-string
                    // value becomes null through the as cast, which Convert.ToInt32 also turns
                    // into 0. A stored "12" reads back as 12, while non-numeric text throws
                    // FormatException.
                    return Convert.ToInt32(regKey.GetValue(RegistryClientCount, "0") as string, CultureInfo.InvariantCulture);
                }
            }
            set
            {
                using (var regKey = Hive.CreateSubKey(XCaliburClientInfo))
                {
                    // Written as invariant-culture text, the form the getter parses; 12 is stored
                    // as "12".
                    regKey.SetValue(RegistryClientCount, value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        internal static int XCaliburClientsCount
        {
            get
            {
                // Same text-count scheme as ClientCount, but under the Foundation Clients\XCalibur
                // key instead of the Xcalibur ClientInfo key.
                using (var regKey = Hive.CreateSubKey(AcqSvcClientsXCalibur))
                {
                    return Convert.ToInt32(regKey.GetValue(RegistryCount, "0") as string, CultureInfo.InvariantCulture);
                }
            }
            set
            {
                using (var regKey = Hive.CreateSubKey(AcqSvcClientsXCalibur))
                {
                    regKey.SetValue(RegistryCount, value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        internal static int OthersClientsCount
        {
            get
            {
                // Same scheme under Clients\Others, kept separately from the XCalibur count.
                using (var regKey = Hive.CreateSubKey(AcqSvcClientsOthers))
                {
                    return Convert.ToInt32(regKey.GetValue(RegistryCount, "0") as string, CultureInfo.InvariantCulture);
                }                
            }
            set
            {
                using (var regKey = Hive.CreateSubKey(AcqSvcClientsOthers))
                {
                    regKey.SetValue(RegistryCount, value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// The Request and Status keys each hold a value named Operation. This one is the requested
        /// operation and reads as "Acknowledged" until something is written.
        /// </summary>
        internal static string RequestOperationToAcquisitionService
        {
            get
            {
                using(var regKey = Hive.CreateSubKey(AcqSvcRequest))
                {
                    return regKey.GetValue(RegistryAcqSvcOperation, "Acknowledged") as string;
                }
            }
            set
            {
                using(var regKey = Hive.CreateSubKey(AcqSvcRequest))
                {
                    regKey.SetValue(RegistryAcqSvcOperation, value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        internal static string AcquisitionServiceStatus
        {
            get
            {
                using(var regKey = Hive.CreateSubKey(AcqSvcStatus))
                {
                    // Reads as "Stopped" when no status has been written; the setter stores the
                    // text as given.
                    return regKey.GetValue(RegistryAcqSvcOperation, "Stopped") as string;                    
                }
            }
            set
            {
                using(var regKey = Hive.CreateSubKey(AcqSvcStatus))
                {
                    regKey.SetValue(RegistryAcqSvcOperation, value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
        
        /// <summary>
        /// Queue length, stored as text in the Count value of AcqServer\Acquisition\Queue and
        /// parsed like the client counts.
        /// </summary>
        internal static int AcqSvcAcquisitionQueueSize
        {
            get
            {
                using (var regKey = Hive.CreateSubKey(AcqSvcAcquisitionQueue))
                {
                    return Convert.ToInt32(regKey.GetValue(RegistryCount, "0") as string, CultureInfo.InvariantCulture);
                }
            }
            set
            {
                using (var regKey = Hive.CreateSubKey(AcqSvcAcquisitionQueue))
                {
                    regKey.SetValue(RegistryCount, value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Private, so the class is never instantiated and serves only as a holder of static
        /// members.
        /// </summary>
        private AcquisitionSubmissionRegistry()
        {
        }

        /// <summary>
        /// ClientInfo hangs off XcaliburRoot, not FoundationRoot. With the Legacy setting this
        /// resolves to Software\Finnigan\Xcalibur\AcqServer\ClientInfo.
        /// </summary>
        private static string XCaliburClientInfo
        { 
            get { return XcaliburRoot + AcqServerClientInfo; } 
        }

        /// <summary>
        /// FoundationRoot does not depend on the compatibility setting, so this is always
        /// Software\Brimerel Scientific\Foundation\AcqServer in whichever hive Hive returns.
        /// </summary>
        internal static string AcqSvcRoot
        {
            get { return FoundationRoot + AcqServerRoot; }
        }

        private static string AcqSvcEnableDoEvents
        {
            get { return FoundationRoot + AcqServerEnableDoEvents; }
        }

        private static string AcqSvcTracingEnabling
        {
            get { return FoundationRoot + AcqServerEnableTracing; }
        }

        private static string AcqSvcImpersonation
        {
            get { return FoundationRoot + AcqServerImpersonation; }
        }
        
        /// <summary>
        /// AcqSvcClients, its XCalibur and Others sub paths, AcqSvcRequest and
        /// AcqSvcAcquisitionQueue are handed out by ConfigInfo as path strings for callers that
        /// open the keys themselves.
        /// </summary>
        internal static string AcqSvcClients
        {
            get { return FoundationRoot + AcqServerClients; }
        }

        internal static string AcqSvcAcquisitionQueue
        {
            get { return FoundationRoot + AcqServerAcquisitionQueue; }
        }

        internal static string AcqSvcClientsXCalibur
        {
            get { return AcqSvcClients + AcqServerClientsXCalibur; }
        }

        internal static string AcqSvcClientsOthers
        {
            get { return AcqSvcClients + AcqServerClientsOthers; }
        }

        internal static string AcqSvcRequest
        {
            get { return FoundationRoot + AcqServerRequest; }
        }

        private static string AcqSvcStatus
        {
            get { return FoundationRoot + AcqServerStatus; }
        }

        private static string AcqSvcAssemblyResolve
        {
            get { return FoundationRoot + AcqServerAssemblyResolve; }
        }

        private static string AcqSvcNoDeviceReload
        {
            get { return FoundationRoot + AcqServerNoDeviceReload; }
        }

        internal static string AcqSvcAssemblyResolvePaths
        {
            get
            {
                using (var regKey = Hive.CreateSubKey(AcqSvcAssemblyResolve))
                {
                    // No default is given, so a missing Path value, or one that is not a string,
                    // yields null.
                    return regKey.GetValue(RegistryPath) as string;
                }
            }
            set
            {
                using (var regKey = Hive.CreateSubKey(AcqSvcAssemblyResolve))
                {
                    // A null value throws here, so clearing the paths requires a non-null string
                    // such as an empty one.
                    regKey.SetValue(RegistryPath, value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
