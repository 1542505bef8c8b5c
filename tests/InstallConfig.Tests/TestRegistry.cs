using System;
using System.IO;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace InstallConfig.Tests
{
    /// <summary>
    /// Points Mono's registry at a fresh temporary folder before anything in the test process
    /// opens it, and finds the repository's root.
    /// </summary>
    internal static class TestRegistry
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string path = Path.Combine(Path.GetTempPath(), "bf-registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", path);
        }

        internal static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "BrimerelFisher.sln")))
                {
                    dir = dir.Parent;
                }
                return dir.FullName;
            }
        }
    }
}
