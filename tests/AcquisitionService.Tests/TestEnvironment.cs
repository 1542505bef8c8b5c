using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Foundation.Acquisition;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace AcquisitionService.Tests
{
    /// <summary>
    /// A registry, temp folder and queues of the test run's own, with the stand-in instrument
    /// (StandInMS) and autosampler (StandInAS) installed and configured as the README describes;
    /// the audit service and the acquisition service started once from this folder as their
    /// user starts them (mono-service, under the test run's X server), and ended with the run.
    /// The services' ports are fixed (the audit sink's, the mux's...), so they and the tests'
    /// calls run in a network namespace of their own: a thread of this process that left the
    /// machine's (Linux keeps the namespace per thread, and its child processes inherit it).
    /// </summary>
    internal static class TestEnvironment
    {
        private static readonly List<Process> Services = new List<Process>();

        private static readonly System.Collections.Concurrent.BlockingCollection<Action> Work =
            new System.Collections.Concurrent.BlockingCollection<Action>();

        [DllImport("libc", SetLastError = true)]
        private static extern int unshare(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int socket(int domain, int type, int protocol);

        [DllImport("libc", SetLastError = true)]
        private static extern int ioctl(int fd, ulong request, byte[] interfaceRequest);

        [DllImport("libc")]
        private static extern int close(int fd);

        private static readonly Lazy<IAcquisition> Server = new Lazy<IAcquisition>(StartServices);

        internal static string Folder { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Folder = Path.Combine(Path.GetTempPath(), "bf-acquisitionservice-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("TMPDIR", Folder);
            Environment.SetEnvironmentVariable("MSMQ_ROOT", Path.Combine(Folder, "msmq"));
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
            // The service these tests start listens on this assembly's port (App.config), apart from a running service's.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrimerelFisher.Foundation.AcquisitionService.exe.config"),
                "<configuration><appSettings><add key=\"AcquisitionServicePort\" value=\"" +
                BrimerelFisher.Foundation.Acquisition.AcquisitionService.Port + "\" /></appSettings></configuration>");
            new Thread(NamespaceThread) { IsBackground = true }.Start();
            AppDomain.CurrentDomain.DomainUnload += (sender, args) =>
            {
                foreach (Process service in Services)
                {
                    service.Kill();
                    service.WaitForExit();
                }
                Directory.Delete(Folder, true);
            };
            foreach (string[] device in new[] { new[] { "StandInMS", "MS", "StandIn.Instrument" }, new[] { "StandInAS", "Autosampler", "StandIn.Autosampler" } })
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + device[0]))
                {
                    key.SetValue("Description", "Stand-in " + device[1]);
                    key.SetValue("DeviceType", device[1]);
                    key.SetValue("VirtualDeviceProgId", device[2]);
                }
                Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\CurrentConfig\" + device[0]).Close();
            }
            using (RegistryKey settings = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\StandInAS\Settings"))
            {
                settings.SetValue("Trays", "Tray1");
                settings.SetValue("VialsX", 10);
                settings.SetValue("VialsY", 5);
                settings.SetValue("InjectionVolumeMin", "0.5");
                settings.SetValue("InjectionVolumeMax", "50");
                settings.SetValue("InjectionVolumeDefault", "5");
            }
        }

        /// <summary>
        /// Runs a test's calls on the thread in the tests' network namespace.
        /// </summary>
        internal static void Run(Action body)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try { body(); }
                    catch (Exception e) { failure = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (failure != null)
            {
                failure.Throw();
            }
        }

        private static void NamespaceThread()
        {
            const int CloneNewNet = 0x40000000, GetFlags = 0x8913, SetFlags = 0x8914, Up = 1;
            Assert.Equal(0, unshare(CloneNewNet));
            // The new namespace's loopback interface starts down.
            var request = new byte[40];
            request[0] = (byte)'l';
            request[1] = (byte)'o';
            int fd = socket(2, 2, 0);
            ioctl(fd, GetFlags, request);
            request[16] |= Up;
            ioctl(fd, SetFlags, request);
            close(fd);
            foreach (Action action in Work.GetConsumingEnumerable())
            {
                action();
            }
        }

        /// <summary>
        /// The acquisition service as a client reaches it, once its instrument is ready.
        /// </summary>
        internal static IAcquisition Acquisition
        {
            get { return Server.Value; }
        }

        internal static string Instrument
        {
            get { return Acquisition.DefaultInstrumentName; }
        }

        /// <summary>
        /// The configured devices' names as the service knows them (lower-case on Mono): the
        /// instrument, then the autosampler.
        /// </summary>
        internal static string[] Devices
        {
            get
            {
                string[] names = Acquisition.GetInstrumentInfo(Instrument).DeviceInfo.Select(d => d.Name).ToArray();
                return new[] { names.First(n => n.EndsWith("ms")), names.First(n => n.EndsWith("as")) };
            }
        }

        /// <summary>
        /// Called on the namespace thread (a test's first use of Acquisition, inside Run).
        /// </summary>
        private static IAcquisition StartServices()
        {
            Start("DaltelixDatabaseService", "CFRDBService.exe");
            Assert.True(WaitFor(() => File.Exists(Path.Combine(Folder, "DaltelixDatabaseService.lock"))));
            Start("BrimerelFisher.Foundation.AcquisitionService", "BrimerelFisher.Foundation.AcquisitionService.exe");
            IAcquisition server = BrimerelFisher.Foundation.Acquisition.AcquisitionService.GetServer();
            Assert.True(WaitFor(() => IsReady(server), 180));
            return server;
        }

        /// <summary>
        /// The service has loaded its instrument and both devices are ready.
        /// </summary>
        internal static bool IsReady(IAcquisition server)
        {
            try
            {
                DeviceStatusInfo[] statuses = server.GetDeviceStatus(server.DefaultInstrumentName);
                return statuses.Length == 2 && statuses.All(s => s.Status == DeviceStatus.Ready) &&
                       server.GetRunStateInfo(server.DefaultInstrumentName).RunState == RunState.PrepForRun;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Start(string service, string program)
        {
            string arguments = string.Format("--no-daemon -l:{0} -d:{1} {2}", Path.Combine(Folder, service + ".lock"), AppDomain.CurrentDomain.BaseDirectory, program);
            Services.Add(Process.Start(new ProcessStartInfo("mono-service", arguments) { UseShellExecute = false }));
        }

        /// <summary>
        /// A method file with the instrument's and the autosampler's sections (the instrument's
        /// left out when its run time is null).
        /// </summary>
        internal static string Method(string folder, string name, string instrumentRunTime)
        {
            string method = Path.Combine(folder, name + ".meth");
            var writer = BrimerelFisher.CommonCore.Data.Business.InstrumentMethodWriterFactory.CreateInstrumentMethodWriter(method);
            if (instrumentRunTime != null)
            {
                writer.WriteSection(new byte[0], "RunTime=" + instrumentRunTime, Devices[0]);
            }
            writer.WriteSection(new byte[0], "RunTime=0.01", Devices[1]);
            writer.Save();
            return method;
        }

        internal static string NewFolder()
        {
            string path = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        internal static bool WaitFor(Func<bool> condition, int seconds = 60)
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
