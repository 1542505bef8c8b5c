using System.ComponentModel;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// RunInstaller(true) lets InstallUtil find this installer; without it the service is never
    /// registered.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectInstaller" /> class.
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the AfterInstall event of the messageListenerServiceProcessInstaller control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Configuration.Install.InstallEventArgs" /> instance containing the event data.</param>
        private void MessageListenerServiceProcessInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
        }

        /// <summary>
        /// Handles the AfterInstall event of the messageListenerServiceInstaller control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Configuration.Install.InstallEventArgs" /> instance containing the event data.</param>
        private void MessageListenerServiceInstaller_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Configuration.Install.Installer" /> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            finally
            {
                // Runs in finally so the base installer is released even if disposing the
                // container throws.
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Components

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Runs under LocalSystem, so Username and Password stay null and no credential prompt
        /// appears.
        /// </summary>
        private System.ServiceProcess.ServiceProcessInstaller MessageListenerServiceProcessInstaller;
        /// <summary>
        /// ServiceName is the key the control manager registers and must match the service class's
        /// name. Listing MSMQ makes the control manager start the queue service first.
        /// </summary>
        private System.ServiceProcess.ServiceInstaller MessageListenerServiceInstaller;

        #region InitializeComponent - not matching normal indentation structure

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.MessageListenerServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.MessageListenerServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            this.MessageListenerServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.MessageListenerServiceProcessInstaller.Password = null;
            this.MessageListenerServiceProcessInstaller.Username = null;
            this.MessageListenerServiceProcessInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.MessageListenerServiceProcessInstaller_AfterInstall);
            this.MessageListenerServiceInstaller.Description = "Manages centralized trace logging and dispatch";
            this.MessageListenerServiceInstaller.DisplayName = "Northwind Foundation Message Listener Service";
            this.MessageListenerServiceInstaller.ServiceName = "Northwind Labs Foundation Message Listener Service";
            this.MessageListenerServiceInstaller.ServicesDependedOn = new string[] {
        "MSMQ"};
            this.MessageListenerServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.MessageListenerServiceInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.MessageListenerServiceInstaller_AfterInstall);
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
        this.MessageListenerServiceProcessInstaller,
        this.MessageListenerServiceInstaller});

        }

        #endregion

        #endregion
    }
}
