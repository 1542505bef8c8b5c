using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrimerelFisher.CommonCore.Data.Business;
using Microsoft.Win32;

// Mono's registry does not always find a key that another thread reads at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Devices.Tests
{
    /// <summary>
    /// A fresh registry and temp folder for the test process, with the stand-in instrument
    /// (StandInMS) and autosampler (StandInAS) installed as the README describes.
    /// </summary>
    internal static class TestEnvironment
    {
        internal const string Instrument = "StandInMS";

        internal const string Autosampler = "StandInAS";

        internal static string Folder { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Folder = Path.Combine(Path.GetTempPath(), "bf-devices-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("TMPDIR", Folder);
            AppDomain.CurrentDomain.DomainUnload += (sender, args) => Directory.Delete(Folder, true);
            Install(Instrument, "MS", "StandIn.Instrument");
            Install(Autosampler, "Autosampler", "StandIn.Autosampler");
            Install("Missing", "LC", "No.Such.Driver");
            using (RegistryKey settings = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + Autosampler + @"\Settings"))
            {
                settings.SetValue("Trays", "Tray1;Tray2");
                settings.SetValue("VialsX", 10);
                settings.SetValue("VialsY", 5);
                settings.SetValue("InjectionVolumeMin", "0.5");
                settings.SetValue("InjectionVolumeMax", "50");
                settings.SetValue("InjectionVolumeDefault", "5");
                settings.CreateSubKey("Barcodes").SetValue("Tray1:3", "BC-0003");
            }
        }

        private static void Install(string name, string type, string progId)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + name))
            {
                key.SetValue("Description", "Stand-in " + type);
                key.SetValue("DeviceType", type);
                key.SetValue("VirtualDeviceProgId", progId);
            }
        }

        /// <summary>
        /// A method file with a section for each device: its run time in minutes.
        /// </summary>
        internal static string MethodFile(double instrumentMinutes, double autosamplerMinutes)
        {
            string file = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".meth");
            var writer = InstrumentMethodWriterFactory.CreateInstrumentMethodWriter(file);
            writer.WriteSection(new byte[0], "RunTime=" + instrumentMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture), Instrument);
            if (autosamplerMinutes > 0)
            {
                writer.WriteSection(new byte[0], "RunTime=" + autosamplerMinutes.ToString(System.Globalization.CultureInfo.InvariantCulture), Autosampler);
            }
            writer.Save();
            return file;
        }

        internal static bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
