using System;
using System.IO;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Enterprise.Tests
{
    /// <summary>
    /// Gives the test process a registry and temporary folder of its own (service lock files,
    /// queues) and its own loopback ports, before anything reads them.
    /// </summary>
    internal static class TestEnvironment
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string path = Path.Combine(Path.GetTempPath(), "bf-enterprise-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(path, "tmp"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", path);
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(path, "tmp"));
            Environment.SetEnvironmentVariable("WCF_LOOPBACK_SEED", path);
        }
    }
}
