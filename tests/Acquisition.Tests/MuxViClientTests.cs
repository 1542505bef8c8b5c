using System;
using System.ServiceModel;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Multiplexing;
using Xunit;

namespace Acquisition.Tests
{
    public class MuxViClientTests
    {
        /// <summary>
        /// A mux service host of 039's own contract, at the address the acquisition service uses: it
        /// answers each request by telling its caller, as the service tells every client.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        private sealed class TestMuxService : IMux
        {
            private static IMuxCallback Caller
            {
                get { return OperationContext.Current.GetCallbackChannel<IMuxCallback>(); }
            }

            public void SubmitSample(Guid sequenceId, Guid sampleId)
            {
                Caller.OnNotifiedSampleComplete(sampleId);
            }

            public bool DeleteSamples(Guid sequenceId, Guid[] sampleIds)
            {
                Caller.OnNotifiedUserDeleteSamplesAttempt(sequenceId, sampleIds);
                return true;
            }

            public bool DeleteSamplesBySpecifier(string specifierPath)
            {
                return false;
            }

            public bool DeleteSequences(Guid[] sequenceIds)
            {
                return false;
            }

            public bool StopSampleRun(Guid sampleId)
            {
                return false;
            }

            public bool StopRun()
            {
                return false;
            }

            public bool StartRun()
            {
                Caller.OnNotifiedRunMangerStateChange(RunState.DevicesRunning);
                return true;
            }

            public bool Pause()
            {
                Caller.OnNotifiedUserPauseAttempt();
                return true;
            }

            public bool Resume()
            {
                return false;
            }

            public bool IsStillAlive()
            {
                return true;
            }
        }

        [Fact]
        public void AMuxClientsRequestsReachTheServiceAndItsCallbacksArriveAsEvents()
        {
            var host = new ServiceHost(new TestMuxService(), new Uri(MuxClient.Uri));
            host.AddServiceEndpoint(typeof(IMux), NetNamedPipeBindingHelper.DefaultBinding, MuxClient.PipeName);
            host.Open();
            try
            {
                var client = new MuxViClient();
                var completed = new ManualResetEvent(false);
                var paused = new ManualResetEvent(false);
                var running = new ManualResetEvent(false);
                var deleted = new ManualResetEvent(false);
                Guid completedSample = Guid.Empty;
                Guid[] deletedSamples = null;
                RunState state = RunState.Unknown;
                client.OnSampleCompletionEventHandler += (s, e) => { completedSample = e.SampleId; completed.Set(); };
                client.OnUserPauseAttemptEventHandler += (s, e) => paused.Set();
                client.OnRunManagerStateChangeEventHandler += (s, e) => { state = e.RunManagerState; running.Set(); };
                client.OnUserDeleteSamplesEventHandler += (s, e) => { deletedSamples = e.SampleIds; deleted.Set(); };

                var sampleId = Guid.NewGuid();
                client.SubmitSample(Guid.NewGuid(), sampleId);
                Assert.True(client.Pause());
                Assert.True(client.StartRun());
                Assert.True(client.DeleteSamples(Guid.NewGuid(), new[] { sampleId }));
                Assert.False(client.Resume());

                Assert.True(WaitHandle.WaitAll(new WaitHandle[] { completed, paused, running, deleted }, 10000));
                Assert.Equal(sampleId, completedSample);
                Assert.Equal(RunState.DevicesRunning, state);
                Assert.Equal(new[] { sampleId }, deletedSamples);
                client.Close();
            }
            finally
            {
                host.Close();
            }
        }
    }
}
