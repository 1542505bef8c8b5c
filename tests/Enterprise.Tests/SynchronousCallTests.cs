using System;
using System.Threading;
using System.Threading.Tasks;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;
using Xunit;

namespace Enterprise.Tests
{
    public partial class EnterpriseServiceTests
    {
        [Fact]
        public void ThirtySynchronousCallsInARowAreAnsweredWhileASequenceRunsAndItsEventsKeepComing()
        {
            using (var client = new DataAquisitionClient("127.0.0.1"))
            {
                DataAquisitionClient.PlatformIAcquisitionSupport acquisition = client.IAcquisition;
                Assert.NotNull(acquisition);
                int heard = 0;
                acquisition.RunStateChanged += (sender, e) => Interlocked.Increment(ref heard);
                acquisition.SequenceChanged += (sender, e) => Interlocked.Increment(ref heard);
                var running = new CancellationTokenSource();
                // The running sequence: two events at once, about six a second, each sent to the
                // application on its own connection as the answers are.
                Task sequence = Task.Run(() =>
                {
                    while (!running.Token.WaitHandle.WaitOne(300))
                    {
                        lock (_services.Acquisition.Monitors)
                        {
                            _services.Acquisition.Monitors.ForEach(monitor => monitor.RunStateChanged("Instrument1", new RunStateInfo(RunState.Acquire, "Acquire")));
                            _services.Acquisition.Monitors.ForEach(monitor => monitor.SequenceChanged("Instrument1", _services.Acquisition.Sequence.Id));
                        }
                    }
                });
                try
                {
                    Task calls = Task.Run(() =>
                    {
                        for (int call = 0; call < 10; call++)
                        {
                            Assert.Equal(new[] { _services.Acquisition.Sequence.Id }, acquisition.GetSequenceQueue());
                            Assert.Equal(RunState.Idle, acquisition.GetRunStateInfo().RunState);
                            Assert.Empty(acquisition.GetDeviceStatus());
                        }
                    });
                    Assert.True(calls.Wait(TimeSpan.FromMinutes(2)), "a call was not answered");
                    int before = heard;
                    Assert.True(SpinWait.SpinUntil(() => heard > before, 10000), "the events stopped");
                }
                finally
                {
                    running.Cancel();
                    sequence.Wait();
                }
            }
        }
    }
}
