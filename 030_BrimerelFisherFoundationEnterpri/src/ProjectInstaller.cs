using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace BrimerelFisher.Foundation.Enterprise.Service
{
    /// <summary>
    /// Installs the enterprise service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = "Brimerel.Foundation.EnterpriseService",
                DisplayName = "BrimerelFisher Foundation Enterprise Service",
                StartType = ServiceStartMode.Automatic
            });
        }
    }
}
