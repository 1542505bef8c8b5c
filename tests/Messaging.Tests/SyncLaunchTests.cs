using System.Diagnostics;
using System.Linq;
using System.Threading;
using BrimerelFisher.Foundation.SyncLaunch;
using Xunit;

namespace Messaging.Tests
{
    public class SyncLaunchTests
    {
        [Fact]
        public void LaunchRequestHasLaunchResponseStartTheProcessAndGetsItBack()
        {
            using (TestEnvironment.FreshQueues())
            {
                LaunchResponse response = new LaunchResponse();
                Process first = null, second = null;
                try
                {
                    first = LaunchRequest.Start("sleep", "30");
                    second = LaunchRequest.Start("sleep", "31");

                    // The process found by the id that came back (its name changes once it has left the fork).
                    Assert.Equal("sleep", TestEnvironment.Poll(() => { first.Refresh(); return first.ProcessName == "sleep" ? "sleep" : null; }));
                    Assert.False(first.HasExited);
                    Assert.NotEqual(first.Id, second.Id);
                    // No file to start: refused at once.
                    Assert.Null(LaunchRequest.Start("", "30"));
                }
                finally
                {
                    response.Unsubscribe();
                    first?.Kill();
                    second?.Kill();
                }
            }
        }

        [Fact]
        public void ClientsRequestingAtTheSameTimeEachGetTheirOwnProcess()
        {
            using (TestEnvironment.FreshQueues())
            {
                LaunchResponse response = new LaunchResponse();
                Process[] processes = new Process[4];
                Thread[] clients = Enumerable.Range(0, processes.Length).Select(i => new Thread(() => processes[i] = LaunchRequest.Start("sleep", (40 + i).ToString()))).ToArray();
                try
                {
                    foreach (Thread client in clients)
                        client.Start();
                    foreach (Thread client in clients)
                        client.Join();

                    Assert.All(processes, Assert.NotNull);
                    Assert.Equal(processes.Length, processes.Select(process => process.Id).Distinct().Count());
                }
                finally
                {
                    response.Unsubscribe();
                    foreach (Process process in processes)
                        process?.Kill();
                }
            }
        }
    }
}
