using System.ServiceProcess;

namespace BrimerelFisher.Foundation.AcquisitionMonitor
{
    internal static class AcquisitionMonitorProgram
    {
        /// <summary>
        /// Runs the acquisition monitor service (under the service host, mono-service).
        /// </summary>
        private static void Main()
        {
            ServiceBase.Run(new AcquisitionMonitorService());
        }
    }
}
