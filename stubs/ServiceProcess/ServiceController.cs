// Stands in for System.ServiceProcess.ServiceController (the Windows service control manager),
// which Mono does not implement. A service runs under mono-service with the lock file
// <temp folder>/<service name>.lock, which holds its process id; the installed services and their
// programs are listed in ServiceProcessStandIn.services beside this assembly.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace ServiceProcessStandIn
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    public class ServiceController : IDisposable
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; private set; }

        public void Dispose()
        {
        }

        private string LockFile
        {
            get { return Path.Combine(Path.GetTempPath(), ServiceName + ".lock"); }
        }

        /// <summary>
        /// The process of the running service, or null.
        /// </summary>
        private Process ServiceProcess
        {
            get
            {
                int pid;
                try
                {
                    if (File.Exists(LockFile) && int.TryParse(File.ReadAllText(LockFile).Trim(), out pid))
                    {
                        Process process = Process.GetProcessById(pid);
                        return process.HasExited ? null : process;
                    }
                }
                catch (ArgumentException)
                {
                }
                catch (IOException)
                {
                }
                return null;
            }
        }

        public ServiceControllerStatus Status
        {
            get { return ServiceProcess != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        /// <summary>
        /// Starts the service's program under mono-service.
        /// </summary>
        public void Start()
        {
            string program;
            if (!Installed().TryGetValue(ServiceName, out program))
            {
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
            }
            if (Status == ServiceControllerStatus.Running)
            {
                throw new InvalidOperationException("An instance of the service is already running.");
            }
            // A lock file that names no live process is stale (a program that ends its own process
            // leaves it behind), and mono-service starts no service over it.
            File.Delete(LockFile);
            string folder = Path.GetDirectoryName(typeof(ServiceController).Assembly.Location);
            Process.Start(new ProcessStartInfo("mono-service", "-l:\"" + LockFile + "\" -d:\"" + folder + "\" \"" + Path.Combine(folder, program) + "\"") { UseShellExecute = false });
        }

        /// <summary>
        /// Asks the service to stop (mono-service stops it on SIGTERM).
        /// </summary>
        public void Stop()
        {
            Signal("-TERM");
        }

        /// <summary>
        /// Asks a paused service to continue (mono-service continues it on SIGUSR2).
        /// </summary>
        public void Continue()
        {
            Signal("-USR2");
        }

        private void Signal(string signal)
        {
            Process process = ServiceProcess;
            if (process == null)
            {
                throw new InvalidOperationException("The service " + ServiceName + " has not been started.");
            }
            Process.Start(new ProcessStartInfo("kill", signal + " " + process.Id) { UseShellExecute = false }).WaitForExit();
        }

        /// <summary>
        /// The installed services.
        /// </summary>
        public static ServiceController[] GetServices()
        {
            return Installed().Keys.Select(name => new ServiceController(name)).ToArray();
        }

        private static Dictionary<string, string> Installed()
        {
            var services = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string list = Path.Combine(Path.GetDirectoryName(typeof(ServiceController).Assembly.Location), "ServiceProcessStandIn.services");
            foreach (string line in File.Exists(list) ? File.ReadAllLines(list) : new string[0])
            {
                int equals = line.IndexOf('=');
                if (equals > 0 && !line.StartsWith(";", StringComparison.Ordinal))
                {
                    services[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            return services;
        }
    }
}
