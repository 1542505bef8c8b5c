using System;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using BrimerelFisher.Foundation.Auditing.FinSecurityService;
using ServiceProcessStandIn;

namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibForm
{
    /// <summary>
    /// The client of the security service (DaltelixSecurityService, ipc://Daltelix/SecurityService.rem).
    /// </summary>
    public class FinSSClient
    {
        private const string ServiceName = "DaltelixSecurityService";
        private const string ServiceUrl = "ipc://Daltelix/SecurityService.rem";
        private static readonly object channelLock = new object();
        private static string lastError = string.Empty;

        /// <summary>
        /// Why the last AuthenticateUser answered false.
        /// </summary>
        public string GetErrorText
        {
            get { return lastError; }
        }

        /// <summary>
        /// Asks the security service whether the password is the account's.
        /// </summary>
        public static bool AuthenticateUser(string domain, string userName, string password)
        {
            try
            {
                lock (channelLock)
                {
                    // Another client (e.g. the audit service's) may have registered, or cleaned up,
                    // the process's IPC client channel.
                    if (!ChannelServices.RegisteredChannels.OfType<IpcClientChannel>().Any())
                    {
                        ChannelServices.RegisterChannel(new IpcClientChannel("FinSSClient", new BinaryClientFormatterSinkProvider()), false);
                    }
                }
                var service = (FinssImplementationClass)Activator.GetObject(typeof(FinssImplementationClass), ServiceUrl);
                string errorText;
                bool result = service.AuthenticateUser(domain, userName, password, out errorText);
                lastError = errorText;
                return result;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// True while the security service runs.
        /// </summary>
        public static bool IsServiceRunning()
        {
            return new ServiceController(ServiceName).Status == ServiceControllerStatus.Running;
        }
    }
}
