using System;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// Helpers shared by the auditing programs: the log file, the installation folder, the
    /// audit database's registry key and the IPC channel settings.
    /// </summary>
    public static partial class CommonUtils
    {
        private const string DataBaseKeyPath = @"Software\Daltelix\Xcalibur\CFR_Database";
        private static readonly object logLock = new object();

        /// <summary>
        /// Appends a time-stamped line "where: text" to Auditing.log in the temp folder.
        /// </summary>
        public static void WriteToLogFile(string where, string text)
        {
            try
            {
                lock (logLock)
                {
                    File.AppendAllText(Path.Combine(Path.GetTempPath(), "Auditing.log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + where + ": " + text + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// A descriptor whose access list lets the given well-known account use the channel.
        /// </summary>
        public static CommonSecurityDescriptor GetSecurityDescriptor(WellKnownSidType sidType)
        {
            var sid = new SecurityIdentifier(sidType, null);
            var dacl = new DiscretionaryAcl(false, false, 1);
            dacl.AddAccess(AccessControlType.Allow, sid, -1, InheritanceFlags.None, PropagationFlags.None);
            return new CommonSecurityDescriptor(false, false, ControlFlags.DiscretionaryAclPresent, sid, null, null, dacl);
        }

        /// <summary>
        /// Mono's IPC channel is a unix socket that cannot be secured, so channels register
        /// unsecured.
        /// </summary>
        public static bool IsChannelSecure
        {
            get { return false; }
        }

        /// <summary>
        /// Unregisters the client channels registered before, so a new client channel named
        /// channelName can be registered. Server channels (a service's own) stay.
        /// </summary>
        public static void CleanUpChannels(string channelName)
        {
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
            {
                if (!(channel is IChannelReceiver) || channel.ChannelName == channelName)
                {
                    ChannelServices.UnregisterChannel(channel);
                }
            }
        }

        /// <summary>
        /// The installation folder of the programs, ending in a separator.
        /// </summary>
        public static string GetPlatformPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// The audit database's configuration key, or null when no database is configured.
        /// </summary>
        public static RegistryKey OpenDataBaseKey
        {
            get { return Registry.LocalMachine.OpenSubKey(DataBaseKeyPath); }
        }
    }
}
