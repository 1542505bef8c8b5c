using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace BrimerelFisher.Foundation.AcquisitionMonitor
{
    /// <summary>
    /// Installs the acquisition monitor service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = "Brimerel.Fisher.Acquisition.Service.Monitor",
                DisplayName = "BrimerelFisher Foundation Acquisition Monitor",
                StartType = ServiceStartMode.Automatic
            });
        }
    }
}
