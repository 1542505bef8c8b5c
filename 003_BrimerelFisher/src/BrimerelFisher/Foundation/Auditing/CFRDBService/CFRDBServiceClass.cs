/*
 * Hosts the CFR audit database server as a Windows service. On start it writes COM registry
 * entries, exposes a ServiceManagerClass singleton over an IPC remoting channel, starts the remote
 * service manager's loop and run, and finally creates the AuditingCFRSink that receives audit
 * messages. On stop it stops the manager thread, disposes the sink and unregisters the channel.
 * The ServiceName set here is the name the sink waits to see Running before it opens its socket.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.ServiceProcess;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;
using System.Security.Principal;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using System.Security.AccessControl;
using Microsoft.Win32;
using System.Text;
using System.Threading;

namespace BrimerelFisher.Foundation.Auditing.CFRDBService
{
	/// <summary>
	/// Service for processing recurrent tasks for the system.
    /// This will start the CFR Audit database server, which maintains a connection 
    /// </summary>
	public class CFRDBServiceClass : ServiceBase
	{
        /// <summary>
        /// Kept so OnStop can unregister the IPC channel created in HostServiceManager.
        /// </summary>
        private IChannelReceiver m_channel;
        private IServiceManager manager;
        /// <summary>
        /// Assigned as the manager's Owner; it differs from the ServiceName set in
        /// InitializeComponent.
        /// </summary>
        private string m_szServiceName = "Daltelix Database Service";
        private AuditingCFRSink _auditingCFRSink;
       
		public CFRDBServiceClass()
		{
			InitializeComponent();
		}


		/// <summary>
		/// Called when the service starts.
		/// </summary>
		/// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            #region

            // Steps run in order, and an exception at any step is logged and skips the rest. For
            // example, a failure in Register means no channel, no manager and no sink.
            try
            {

                if (Thread.CurrentThread.GetApartmentState() != ApartmentState.MTA)
                    Thread.CurrentThread.SetApartmentState(ApartmentState.MTA);

                //Register any information pertaining to the service
                Register();
                HostServiceManager();

                manager = RemoteObjectLayer.CCFRRecords.GetServiceManager();
                manager.ExecuteMessageLoop();

                manager.Owner = m_szServiceName;
                manager.StartRun();
                // The sink is created last. Its waiting thread sees this service as Running only
                // after OnStart returns, because that is when the service controller reports it as
                // running.
                _auditingCFRSink = new AuditingCFRSink();
        }
            catch (Exception ex)
            {
                CommonUtils.WriteToLogFile("OnStart", ex.Message);
            }


            #endregion
        }

        /// <summary>
        /// Starting the CFR Service by using the IpcChannel that is along the lines of a Named Pipe
        /// </summary>
        private void HostServiceManager()
        {
            // Start the remoting server to handle the remote request messages
            try
            {
                BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
                // Low filter level limits which types the binary formatter deserializes from
                // remote calls.
                provider.TypeFilterLevel = TypeFilterLevel.Low;

                Hashtable ipcProperties = new Hashtable();
                ipcProperties.Add("portName", "ServiceManager");
                ipcProperties.Add("exclusiveAddressUse", "false");

                m_channel = new IpcServerChannel(ipcProperties, provider);

                ChannelServices.RegisterChannel(m_channel, CommonUtils.IsChannelSecure);

                // Singleton mode makes every remote call share one ServiceManagerClass instance.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServiceManagerClass), "Instance.rem",
                                                                   WellKnownObjectMode.Singleton);

                CommonUtils.WriteToLogFile("HostServiceManager", "ServiceManager class hosted as a RemoteServer successfully.");


            }
            catch
            {
                // Rethrows so OnStart's catch logs the failure and skips the remaining start-up
                // steps.
                throw;
            }
        }

		/// <summary>
        /// Register the location of the CFR Service application.
		/// </summary>
        private void Register()
        {
            // Writes an AppID entry naming the local service and a LocalServer32 path to
            // CFRDBService.exe under the CLSID key, then logs what was added. Returns early if
            // AppID cannot be opened. If the CLSID key is absent, the open returns null and
            // CreateSubKey throws, which OnStart logs.
            string subkey = null;
            StringBuilder sb = new StringBuilder();
            RegistryKey appID;
            RegistryKey localServer;

            appID = Registry.ClassesRoot.OpenSubKey("AppID", true);
            if (appID == null) return; // no COM class registry on this host
            appID.CreateSubKey("{CDE271DF-06DA-451b-81CD-35EC876502E2}");

            // Have write access to add key entries
            subkey = "AppID\\{CDE271DF-06DA-451b-81CD-35EC876502E2}";
            appID = Registry.ClassesRoot.OpenSubKey(subkey, RegistryKeyPermissionCheck.ReadWriteSubTree,
                                                    RegistryRights.SetValue | RegistryRights.QueryValues | RegistryRights.CreateSubKey);


            appID.SetValue("LocalService", "CFRDBService");
            sb.Append("Added value  'LocalService'  to HKEY_CLASSES_ROOT\\AppID\\{CDE271DF-06DA-451b-81CD-35EC876502E2}");

            sb.Append("\r\n");
            // GetPlatformPath is joined directly to the file name, so it must end with a
            // separator.
            var appPath = CommonUtils.GetPlatformPath + "CFRDBService.exe";

            // Have write access in the CLSID tree to add the LocalServer32 subkey
            appID = null;
            subkey = "CLSID\\{AC2A4BF1-E8B5-4919-8820-19D255A8D3A6}";
            appID = Registry.ClassesRoot.OpenSubKey(subkey, RegistryKeyPermissionCheck.ReadWriteSubTree,
                                                    RegistryRights.SetValue | RegistryRights.QueryValues | RegistryRights.CreateSubKey);
            localServer = appID.CreateSubKey("LocalServer32");

            // An empty value name sets the key's default value.
            localServer.SetValue("", appPath);
            sb.Append("Added Subkey  ' LocalServer32 ' to HKEY_CLASSES_ROOT\\CLSID\\{AC2A4BF1-E8B5-4919-8820-19D255A8D3A6}");

            CommonUtils.WriteToLogFile("Register", sb.ToString());
        }


		/// <summary>
		/// Called if the service stops.
		/// </summary>
        protected override void OnStop()
        {
            #region

            // The manager is stopped before the sink is disposed. A throw from either is logged,
            // and the channel is still unregistered below because that step is outside the try.
            try
            {
                if (manager != null)
                {
                     manager.StopServiceThread();
                }
                
                if (_auditingCFRSink != null)
                {
                    _auditingCFRSink.Dispose();
                }
            }

            catch (Exception exception)
            {
                CommonUtils.WriteToLogFile("In OnStop while StopServiceThread.", exception.Message);
            }
            if (m_channel != null)
            {
                ChannelServices.UnregisterChannel(m_channel);
                CommonUtils.WriteToLogFile("OnStop", "Unregistered the Channel..");
            }

            #endregion
        }

		/// <summary>
		/// The main entry point for the process
		/// </summary>
		public static void Main()
		{
			System.ServiceProcess.ServiceBase[] ServicesToRun;

			ServicesToRun = new System.ServiceProcess.ServiceBase[] { new CFRDBServiceClass() };

			// Blocks while the service runs, passing start and stop requests to the instance.
			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Nothing is released here beyond the base cleanup, which the finally always runs.
			try
			{
				if (disposing)
				{
			
				}
			}
			catch
			{  
				throw;
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		#region Service initialize

		/// <summary>
		/// Must stay equal to AuditingCFRSink.AuditingServiceName, which the sink polls for.
		/// </summary>
		private void InitializeComponent()
		{
			this.ServiceName = "DaltelixDatabaseService";
		}

		#endregion
       
	}
}
