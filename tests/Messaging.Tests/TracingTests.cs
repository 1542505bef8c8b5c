using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.QueueManager;
using Microsoft.Win32;
using Xunit;

namespace Messaging.Tests
{
    public class TracingTests
    {
        private const string EnableTracing = @"Software\Brimerel Scientific\Foundation\AcqServer\EnableTracing";

        [Fact]
        public void TraceIsSentOnlyWhileTheRegistryTracingFlagIsSet()
        {
            using (TestEnvironment.FreshQueues())
            {
                // With no listener configuration queued, traces go to the local temporary queue.
                string queue = MsmqWrapper.GetPrivatePath(Definitions.ListenerWellKnownQueues[3]);

                Tracing.WriteLine(Tracing.Severity.Error, "TracingTests.Off", "not sent");
                Registry.LocalMachine.CreateSubKey(EnableTracing).Close();
                Tracing.WriteLine(Tracing.Severity.Verbose, System.Guid.NewGuid(), "TracingTests.On", "sent");
                Registry.LocalMachine.DeleteSubKey(EnableTracing);

                Assert.Equal("sent", TestEnvironment.Poll(() => ClientMessage.Receive(MsgType.Ascii, queue)));
                long lookupId;
                Assert.Null(ClientMessage.Peek(out lookupId, MsgType.Ascii, queue));
            }
        }
    }
}
