using System;
using System.ServiceProcess;

namespace BrimerelFisher.Foundation.Enterprise.Service
{
    internal static class Program
    {
        /// <summary>
        /// Runs the enterprise service under the service host (mono-service), else in its console
        /// mode until q is pressed.
        /// </summary>
        private static void Main()
        {
            var service = new FoundationEnterpriseService();
            if (!Environment.UserInteractive && Environment.CommandLine.Contains("mono-service"))
            {
                ServiceBase.Run(service);
                return;
            }
            service.RunAsNonService();
        }
    }
}
