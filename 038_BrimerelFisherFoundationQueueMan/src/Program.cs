using System.ServiceProcess;

namespace BrimerelFisher.Foundation.QueueManager
{
    internal static class Program
    {
        #region Methods

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            ServiceBase[] servicesToRun;
            servicesToRun = new ServiceBase[] { new MessageListenerService() };
            // Blocks until the service stops, and only works when the service control manager
            // launches the process.
            ServiceBase.Run(servicesToRun);
        }

        #endregion
    }
}
