using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using Microsoft.Win32;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace AcqSupportTray.Tests
{
    /// <summary>
    /// A registry, temp folder and queues of the test run's own, shared with the tray programs it
    /// starts; the stand-in instrument (StandInMS) and autosampler (StandInAS) installed and
    /// configured as the README describes.
    /// </summary>
    internal static class TestEnvironment
    {
        internal const string ConfiguredAutosampler = @"Software\Finnigan\Xcalibur\CurrentConfig\StandInAS";

        internal static string Folder { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Folder = Path.Combine(Path.GetTempPath(), "bf-acqsupporttray-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("TMPDIR", Folder);
            Environment.SetEnvironmentVariable("MSMQ_ROOT", Path.Combine(Folder, "msmq"));
            AppDomain.CurrentDomain.DomainUnload += (sender, args) => Directory.Delete(Folder, true);
            foreach (string[] device in new[] { new[] { "StandInMS", "MS", "StandIn.Instrument" }, new[] { "StandInAS", "Autosampler", "StandIn.Autosampler" } })
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + device[0]))
                {
                    key.SetValue("DeviceType", device[1]);
                    key.SetValue("VirtualDeviceProgId", device[2]);
                }
                Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\CurrentConfig\" + device[0]).Close();
            }
            using (RegistryKey settings = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\StandInAS\Settings"))
            {
                settings.SetValue("Trays", "Tray1;Tray2");
                settings.SetValue("VialsX", 10);
                settings.SetValue("VialsY", 5);
                settings.SetValue("InjectionVolumeMin", "0.5");
                settings.SetValue("InjectionVolumeMax", "50");
                settings.SetValue("InjectionVolumeDefault", "5");
            }
        }

        /// <summary>
        /// The acquisition service as the ServiceController stand-in sees it: running while its
        /// lock file names a live process (this one).
        /// </summary>
        internal static void SetServiceRunning(bool running)
        {
            string lockFile = Path.Combine(Folder, "BrimerelFisher.Foundation.AcquisitionService.lock");
            if (running)
            {
                File.WriteAllText(lockFile, Process.GetCurrentProcess().Id.ToString());
            }
            else
            {
                File.Delete(lockFile);
            }
        }

        /// <summary>
        /// The tray program, started as its user starts it.
        /// </summary>
        internal static Process StartTray()
        {
            return Process.Start(new ProcessStartInfo("mono", "BrimerelFisher.Foundation.AcqSupportTray.exe")
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            });
        }

        /// <summary>
        /// Asks the tray's autosampler accessor through a client of its own; null while the tray
        /// does not answer.
        /// </summary>
        internal static T Ask<T>(Func<AutoSamplerAccessorClient, T> question) where T : class
        {
            try
            {
                var client = new AutoSamplerAccessorClient();
                try
                {
                    return question(client);
                }
                finally
                {
                    client.Close();
                }
            }
            catch (Exception)
            {
                return null;
            }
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
