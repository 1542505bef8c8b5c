using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using BrimerelFisher.Foundation.Auditing.CFRDBService;

namespace Brimerel.Cougar.Auditing.CFRDBService
{
	/// <summary>
	/// Summary description for ProjectInstaller.
	/// </summary>
    [RunInstaller(true)]
	public class ProjectInstaller : Installer
	{
		/// <summary>
		/// The service name set below must match CFRDBServiceClass.ServiceName and
		/// AuditingCFRSink.AuditingServiceName. LocalSystem runs the service under the built-in
		/// account, so no username or password is needed.
		/// </summary>
		private ServiceProcessInstaller dbServiceProcessInstaller;
		private ServiceInstaller dbServiceInstaller;

		public ProjectInstaller()
		{
			// This call is required by the Component Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if (dbServiceProcessInstaller != null)
					{
						dbServiceProcessInstaller.Dispose();
					}

					if (dbServiceInstaller != null)
					{
						dbServiceInstaller.Dispose();
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				// This runs even if disposing a child installer throws, so the base installer is
				// always released.
				base.Dispose( disposing );
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.dbServiceProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
			this.dbServiceInstaller = new System.ServiceProcess.ServiceInstaller();
			// 
			// dbServiceProcessInstaller
			// 
			this.dbServiceProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.dbServiceProcessInstaller.Password = null;
            this.dbServiceProcessInstaller.Username = null;
			// 
			// dbServiceInstaller
			// 
			this.dbServiceInstaller.Description = "Manages and implements database configuration and related operations";
			this.dbServiceInstaller.DisplayName = "Brimerel Foundation Database Service";
			this.dbServiceInstaller.ServiceName = "DaltelixDatabaseService";
			this.dbServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
			// 
			// ProjectInstaller
			// 
			this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.dbServiceProcessInstaller,
            this.dbServiceInstaller});
		}
		#endregion
	}
}
