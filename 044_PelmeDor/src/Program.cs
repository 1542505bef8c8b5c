/*
 * Entry point that either hosts the dispatcher as a service or runs it from the console. In
 * console mode it turns on console logging and calls DispatcherMain.Init. It then waits for Esc
 * and calls DispatcherMain.Shutdown whether or not Init succeeded.
 */
using System;
using System.ServiceProcess;

namespace PelmeDor
{
    static class Program
    {
        static void Main()
        {
            //  Mono reports every process as not interactive: a service is one that mono-service hosts
            if (Environment.UserInteractive == false && Environment.CommandLine.Contains("mono-service"))
            {
                //  running as a service
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
			    { 
				    new DispatcherService() 
			    };
                // ServiceBase.Run blocks until the service stops, and the return then skips the
                // console path.
                ServiceBase.Run(ServicesToRun);
                return;
            }

            //  running on the command line
            DebugUtil.ConsoleOutput = true;
            DebugUtil.WriteLine("Init system...");
            // If Init returns false, the key loop is skipped and shutdown runs at once.
            if (DispatcherMain.Init() == true)
            {
                DebugUtil.WriteLine("System running.");
                ConsoleKeyInfo key;
                do
                {
                    DebugUtil.WriteLine("Press <Esc> to end the process.");
                    key = Console.ReadKey();
                } while (key.Key != ConsoleKey.Escape);
            }
            DebugUtil.WriteLine("Shutdown system...");
            DispatcherMain.Shutdown();
            DebugUtil.WriteLine("System shutdown.");

        }
    }
}
