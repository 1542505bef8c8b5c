using System;
using System.ServiceProcess;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    internal static class AcquisitionServiceProgram
    {
        /// <summary>
        /// Runs the acquisition service on the port its clients use (their setting
        /// AcquisitionServicePort): as a service under the service host (mono-service), else in
        /// this console until 'q' is pressed.
        /// </summary>
        private static void Main()
        {
            var service = new AcquisitionService(BrimerelFisher.Foundation.Acquisition.AcquisitionService.Port);
            if (Environment.CommandLine.Contains("mono-service"))
            {
                ServiceBase.Run(service);
            }
            else
            {
                service.RunAsNonService();
            }
            // As the service control manager ends a stopped service's process: threads still
            // waiting (the audit client's listener) would keep it alive.
            Environment.Exit(0);
        }
    }
}
