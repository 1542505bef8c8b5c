using System.ServiceProcess;

namespace PelmeDor
{
    /// <summary>
    /// The dispatcher as a Windows service: starts and stops what the console mode runs.
    /// </summary>
    class DispatcherService : ServiceBase
    {
        public DispatcherService()
        {
            ServiceName = "PelmeDor";
        }

        protected override void OnStart(string[] args)
        {
            DispatcherMain.Init();
        }

        protected override void OnStop()
        {
            DispatcherMain.Shutdown();
        }
    }
}
