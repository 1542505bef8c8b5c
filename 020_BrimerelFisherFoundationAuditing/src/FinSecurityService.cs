/*
 * Runs as a Windows service that exposes FinssImplementationClass to local clients through .NET
 * Remoting over an IPC channel, and bundles the installer that registers it. Main hands the
 * service to the service control manager. On start, the service builds a named-pipe server channel
 * with a binary formatter, registers that channel, and publishes the type at
 * "SecurityService.rem". On stop, it unregisters the channel. The installer registers the service
 * under the same service name, running as LocalSystem and starting automatically.
 */
using System.Collections.Generic;
using System.Configuration.Install;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.ServiceProcess;
using System.Security.Principal;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BrimerelFisher.Foundation.Auditing.CommonUtil;

namespace BrimerelFisher.Foundation.Auditing.FinSecurityService
{
    /// <summary>
    /// This is the Master Application MassSpec Security Service Windows Service.
    /// </summary>
    public class FinSecurityService : ServiceBase
    {
               
        /// <summary>
        /// Ipc Server Channel
        /// </summary>
        private IpcServerChannel m_channel;
        
        private System.ComponentModel.IContainer components = null;                      

        public FinSecurityService()
        {
            InitializeComponent();
        }  
              
        /// <summary>
        /// OnStart Service Handler
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                // Low limits the binary formatter to deserializing only the basic types that
                // remoting calls need.
                serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
                Dictionary<string, string> channelProperties = new Dictionary<string, string>();
                channelProperties["portName"] = "Daltelix";
                channelProperties["exclusiveAddressUse"] = "false";
                m_channel = new IpcServerChannel(channelProperties, serverProvider);
                // Whether the channel requires security is decided by CommonUtils.IsChannelSecure.
                ChannelServices.RegisterChannel(m_channel, CommonUtils.IsChannelSecure);
                // SingleCall creates a fresh FinssImplementationClass for each client call, so no
                // instance state survives between calls.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(FinssImplementationClass), "SecurityService.rem", WellKnownObjectMode.SingleCall);
                CommonUtils.WriteToLogFile("OnStart", "RemoteServer Hosted Sucessfully.");
            }
            catch (RemotingException ex)
            {
                // Only RemotingException is logged here; other exceptions leave OnStart without a
                // log entry.
                CommonUtils.WriteToLogFile("OnStart", ex.Message);
                // Rethrowing makes the start fail, so the service control manager reports the
                // service as not started.
                throw;
            }
        }

        /// <summary>
        /// OnStop Service Handler
        /// </summary>
        protected override void OnStop()
        {
            // Skips unregistering when OnStart failed before the channel was created.
            if (m_channel != null)
            {
                // Unregister the service
                ChannelServices.UnregisterChannel(m_channel);
                // Clearing the field means a later stop does not unregister the same channel
                // again.
                m_channel = null;

            }
        }
        
        private static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] { new FinSecurityService() };
            // Run blocks until the service control manager stops every service in the array.
            ServiceBase.Run(ServicesToRun);
        }      
      
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Managed components are released only on an explicit Dispose, not when called
                // from a finalizer.
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally  
            {
                base.Dispose(disposing);
            }
        }       

        /// <summary>
        /// Initializes the components.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "DaltelixSecurityService";
        }
    }
        
    /// <summary>
    /// This Installer is for Master App MassSpec Security Service
    /// </summary>
    [RunInstaller(true)]
    public class FinSecurityServiceInstaller : Installer
    {
        /// <summary>
        /// The ServiceName set on this installer must equal the one in
        /// FinSecurityService.InitializeComponent, or the installed entry will not match the
        /// running service.
        /// </summary>
        private System.ServiceProcess.ServiceInstaller serviceInstaller1 =null;
        /// <summary>
        /// Process Installer Component of Service
        /// </summary>
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1 = null;     

        /// <summary>
        /// Needed to clean up object resources after the initialize call.
        /// </summary>
        private System.ComponentModel.IContainer components = null;                       
       
        public FinSecurityServiceInstaller()
        {       
            InitializeComponent();
        }                

        /// <summary>
        /// Delete the process and service installer when done.
        /// </summary>
        protected override void Dispose(bool disposing)
        {            
            try
            {
                if (disposing)                
                {
                    if (components != null && serviceProcessInstaller1 != null && serviceInstaller1 != null)
                    {
                        components.Dispose();
                        serviceProcessInstaller1.Dispose();
                        serviceInstaller1.Dispose();
                    }
                }
            }
            finally  
            {
                // Placing this in finally means the base cleanup still runs if disposing one of
                // the installers throws.
                base.Dispose(disposing);
            }
        }       
        #region Component Designer generated code

        /// <summary>
        /// The Initialize component
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

            // Service will run as Local System
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;

            // Service Name
            // 
            this.serviceInstaller1.Description = "Manages and implements security configuration and related operations";
            this.serviceInstaller1.DisplayName = "Brimerel Foundation Security Service";
            this.serviceInstaller1.ServiceName = "DaltelixSecurityService";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            // Add installers to collection. Order is not important.    
            Installers.AddRange(new System.Configuration.Install.Installer[] {
                                                                              this.serviceProcessInstaller1,
                                                                              this.serviceInstaller1});

        }
        #endregion
    }
}
