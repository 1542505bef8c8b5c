using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// Installs the acquisition service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = "BrimerelFisher.Foundation.AcquisitionService",
                DisplayName = "BrimerelFisher Foundation Acquisition Service",
                StartType = ServiceStartMode.Automatic
            });
        }
    }
}
