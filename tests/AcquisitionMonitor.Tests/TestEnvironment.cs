using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using Microsoft.Win32;
using Service = BrimerelFisher.Foundation.Acquisition.AcquisitionService;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace AcquisitionMonitor.Tests
{
    /// <summary>
    /// A registry, temp folder and queues of the test run's own, shared with the services and
    /// programs it starts; the acquisition service and its clients started from here on a free
    /// port (their setting AcquisitionServicePort). Two configured devices have an AppID, a third
    /// has none.
    /// </summary>
    internal static class TestEnvironment
    {
        internal const string AcquisitionService = "BrimerelFisher.Foundation.AcquisitionService";

        internal const string Monitor = "Brimerel.Fisher.Acquisition.Service.Monitor";

        internal const string MsAppId = "{6B6E1A10-0001-4C7A-9A61-4D5AC7E2A001}";

        internal const string AsAppId = "{6B6E1A10-0002-4C7A-9A61-4D5AC7E2A002}";

        internal static string Folder { get; private set; }

        internal static int Port { get; private set; }

        /// <summary>
        /// The acquisition service as a client reaches it through 014 (GetServer registers the
        /// client channel), on the port the service was given.
        /// </summary>
        internal static IAcquisition Server
        {
            get
            {
                Service.GetServer();
                return (IAcquisition)Activator.GetObject(typeof(IAcquisition),
                    "tcp://localhost:" + Port + "/" + Service.ApplicationName + "/" + Service.ServerObjectUri);
            }
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Folder = Path.Combine(Path.GetTempPath(), "bf-acquisitionmonitor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("TMPDIR", Folder);
            Environment.SetEnvironmentVariable("MSMQ_ROOT", Path.Combine(Folder, "msmq"));
            AppDomain.CurrentDomain.DomainUnload += (sender, args) => Directory.Delete(Folder, true);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            foreach (string program in new[] { AcquisitionService + ".exe", "RegisterConfiguredDevicesApp.exe" })
            {
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program + ".config"),
                    "<configuration><appSettings><add key=\"AcquisitionServicePort\" value=\"" + Port + "\" /></appSettings></configuration>");
            }
            foreach (string[] device in new[] { new[] { "StandInMS", "MS", MsAppId }, new[] { "StandInAS", "Autosampler", AsAppId }, new[] { "StandInUV", "UV", null } })
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + device[0]))
                {
                    key.SetValue("DeviceType", device[1]);
                    if (device[2] != null)
                    {
                        key.SetValue("AppID", device[2]);
                    }
                }
                Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\CurrentConfig\" + device[0]).Close();
            }
        }

        /// <summary>
        /// The AppIDs the RegAppID stand-in was asked for since the last call, sorted.
        /// </summary>
        internal static string[] TakeRegisteredAppIds()
        {
            string log = Path.Combine(Folder, "RegAppID.log");
            string[] lines = File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            File.Delete(log);
            string[] appIds = Array.ConvertAll(lines, line => line.Substring(line.IndexOf(' ') + 1));
            Array.Sort(appIds);
            return appIds;
        }

        /// <summary>
        /// The live process that a service's mono-service lock file names, or null.
        /// </summary>
        internal static Process ServiceProcess(string service)
        {
            try
            {
                Process process = Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(Folder, service + ".lock")).Trim()));
                return process.HasExited ? null : process;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Starts a service's program under mono-service, as its user does (this process keeps
        /// the temp folder it had before TMPDIR was set, so the services are started here).
        /// </summary>
        internal static void Start(string service, string program)
        {
            Process.Start(new ProcessStartInfo("mono-service", "-l:\"" + Path.Combine(Folder, service + ".lock") + "\" -d:\"" + AppDomain.CurrentDomain.BaseDirectory + "\" " + program)
            {
                UseShellExecute = false,
            }).WaitForExit();
        }

        internal static void Kill(string service)
        {
            Process process = ServiceProcess(service);
            if (process != null)
            {
                process.Kill();
                process.WaitForExit();
            }
            File.Delete(Path.Combine(Folder, service + ".lock"));
        }

        internal static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(200);
            }
            return true;
        }
    }
}
