using System;
using System.IO;
using Microsoft.Win32;

// Mono's configuration system is not safe for two first reads at once (seen as "Item has already been
// added" from DataContractSerializer's section lookup), so the test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Acquisition.Tests
{
    /// <summary>
    /// Points Mono's registry at a fresh temporary folder before anything in the test process opens
    /// it, and gives each test a folder of its own.
    /// </summary>
    internal static class TestEnvironment
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string path = Path.Combine(Path.GetTempPath(), "bf-acquisition-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", path);
        }

        internal static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "bf-acquisition-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Installs a device the way the configuration program does.
        /// </summary>
        internal static void InstallDevice(string name, string description, string deviceType)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + name))
            {
                key.SetValue("Description", description);
                key.SetValue("DeviceType", deviceType);
            }
        }
    }
}
