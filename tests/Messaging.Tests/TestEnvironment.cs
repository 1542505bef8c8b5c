using System;
using System.IO;
using System.Threading;
using Xunit;

// The tests share the process's environment (queue root, registry) and the programs' static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
        /// Points the queues at a new empty root until disposed, then deletes it: what a test's programs leave
        /// waiting on its queues ends with them.
        /// </summary>
        internal static IDisposable FreshQueues()
        {
            string previous = Environment.GetEnvironmentVariable("MSMQ_ROOT");
            string root = Path.Combine(Path.GetTempPath(), "bf-queues-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MSMQ_ROOT", root);
            return new Cleanup(() =>
            {
                Thread.Sleep(500);
                Environment.SetEnvironmentVariable("MSMQ_ROOT", previous);
                try { Directory.Delete(root, true); } catch (IOException) { }
            });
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

        private sealed class Cleanup : IDisposable
        {
            private readonly Action _action;

            internal Cleanup(Action action) { _action = action; }

            public void Dispose() { _action(); }
        }
    }
}
