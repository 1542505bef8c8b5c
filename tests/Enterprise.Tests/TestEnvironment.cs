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
    /// Gives the test process a registry and its own loopback ports, before anything reads them
    /// (its temporary folder, for service lock files and queues, is the project's own: see the project file).
    /// </summary>
    internal static class TestEnvironment
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string path = Path.Combine(Path.GetTempPath(), "bf-enterprise-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", path);
            Environment.SetEnvironmentVariable("WCF_LOOPBACK_SEED", path);
        }
    }
}
