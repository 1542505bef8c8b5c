using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Principal;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Client access to the acquisition service on this machine: a .NET remoting proxy of the
    /// IAcquisition object it publishes as AcquisitionServer.
    /// </summary>
    public static class AcquisitionService
    {
        /// <summary>
        /// The remoting application name the service publishes its objects under.
        /// </summary>
        public const string ApplicationName = "BrimerelFisher.Foundation.AcquisitionService";

        public const string ServerObjectUri = "AcquisitionServer";

        private const string ClientChannelName = "tcp-AcquisitionServiceClient";

        private const int DefaultPort = 9920;

        private static readonly object Sync = new object();

        private static IChannel _clientChannel;

        /// <summary>
        /// The service's remoting port: the application setting AcquisitionServicePort, else 9920.
        /// </summary>
        public static int Port
        {
            get
            {
                int port;
                string setting = ConfigurationManager.AppSettings["AcquisitionServicePort"];
                return int.TryParse(setting, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : DefaultPort;
            }
        }

        /// <summary>
        /// The URL of one of the service's objects on the host.
        /// </summary>
        public static string GetUrl(string host, string objectUri)
        {
            return string.Format(CultureInfo.InvariantCulture, "tcp://{0}:{1}/{2}/{3}", host, Port, ApplicationName, objectUri);
        }

        /// <summary>
        /// A proxy of the service's IAcquisition on this machine. Calls through it fail while the
        /// service is not running.
        /// </summary>
        public static IAcquisition GetServer()
        {
            lock (Sync)
            {
                if (_clientChannel == null)
                {
                    IDictionary properties = new Hashtable { { "name", ClientChannelName } };
                    if (!ConfigInfo.TurnoffImpersonation)
                    {
                        properties.Add("secure", true);
                        properties.Add("tokenImpersonationLevel", TokenImpersonationLevel.Impersonation.ToString());
                    }
                    _clientChannel = new TcpClientChannel(properties, null);
                    ChannelServices.RegisterChannel(_clientChannel, !ConfigInfo.TurnoffImpersonation);
                }
            }
            return (IAcquisition)Activator.GetObject(typeof(IAcquisition), GetUrl("localhost", ServerObjectUri));
        }

        /// <summary>
        /// Unregisters the client channel GetServer registered for the host's service.
        /// </summary>
        public static void Disconnect(string host)
        {
            lock (Sync)
            {
                if (_clientChannel != null && string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
                {
                    ChannelServices.UnregisterChannel(_clientChannel);
                    _clientChannel = null;
                }
            }
        }
    }
}
