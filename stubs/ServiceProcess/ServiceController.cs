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

        /// <summary>
        /// When this controller last started the service; until its lock file names a live process, for up to
        /// 30 seconds, the service counts as start-pending.
        /// </summary>
        private DateTime started = DateTime.MinValue;

        public ServiceControllerStatus Status
        {
            get
            {
                Process process = ServiceProcess;
                if (process != null)
                {
                    return Started(process) ? ServiceControllerStatus.Running : ServiceControllerStatus.StartPending;
                }
                return DateTime.UtcNow - started < TimeSpan.FromSeconds(30) ? ServiceControllerStatus.StartPending : ServiceControllerStatus.Stopped;
            }
        }

        /// <summary>
        /// Whether the service's OnStart has returned, as the service control manager reports Running only then.
        /// mono-service writes the lock file before it calls OnStart and catches SIGTERM only after it; a process
        /// that is not run by mono-service (one that hosts the service object itself) counts as started.
        /// </summary>
        private static bool Started(Process process)
        {
            try
            {
                string folder = "/proc/" + process.Id + "/";
                if (!File.ReadAllText(folder + "cmdline").Contains("mono-service"))
                {
                    return true;
                }
                foreach (string line in File.ReadAllLines(folder + "status"))
                {
                    if (line.StartsWith("SigCgt:", StringComparison.Ordinal))
                    {
                        return (Convert.ToUInt64(line.Substring(7).Trim(), 16) & (1UL << 14)) != 0;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return true;
        }

        /// <summary>
        /// The status is read afresh on each call, so there is nothing to refresh.
        /// </summary>
        public void Refresh()
        {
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
            if (ServiceProcess != null)
            {
                throw new InvalidOperationException("An instance of the service is already running.");
            }
            // A lock file that names no live process is stale (a program that ends its own process
            // leaves it behind), and mono-service starts no service over it.
            File.Delete(LockFile);
            started = DateTime.UtcNow;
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
