using System;
using System.IO;
using System.Threading;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Messaging.Tests
{
    /// <summary>
    /// Points Mono's registry and the file-backed queues at fresh temporary folders before anything in
    /// the test process opens them.
    /// </summary>
    internal static class TestEnvironment
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string path = Path.Combine(Path.GetTempPath(), "bf-messaging-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(path, "registry"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(path, "registry"));
            Environment.SetEnvironmentVariable("MSMQ_ROOT", Path.Combine(path, "queues"));
        }

        /// <summary>
        /// ClientMessage sends on a thread of its own: waits up to ten seconds for a read to find the message.
        /// </summary>
        internal static object Poll(Func<object> read)
        {
            for (int i = 0; i < 200; i++)
            {
                object result = read();
                if (result != null)
                    return result;
                Thread.Sleep(50);
            }
            return null;
        }
    }
}
