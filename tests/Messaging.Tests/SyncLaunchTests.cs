using System.Diagnostics;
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
    }
}
