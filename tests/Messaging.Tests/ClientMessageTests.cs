using System;
using System.Collections.Generic;
using System.Linq;
using System.Messaging;
using System.Threading;
using BrimerelFisher.Foundation.QueueManager;
using Xunit;

namespace Messaging.Tests
{
    public class ClientMessageTests
    {
        [Fact]
        public void SentMessagesArePeekedAndReceivedByHeadIdentifierLabelAndLookupId()
        {
            using (TestEnvironment.FreshQueues())
            {
                string queue = MsmqWrapper.GetPrivatePath("TEST_READS");
                Guid first = Send(queue, MsgType.Ascii, "first label", "first text");
                Guid second = Send(queue, MsgType.Ascii, "second label", "second text");
                Guid third = Send(queue, MsgType.Ascii, null, "third text");
                Guid numbers = Send(queue, MsgType.Binary, "numbers", new List<int> { 1, 2, 3 });

                long lookupId;
                Assert.Equal("first text", ClientMessage.Peek(out lookupId, MsgType.Ascii, queue));
                // The identifier that Send returned selects its message whatever label the sender gave it.
                Assert.Equal("second text", ClientMessage.Peek(out lookupId, MsgType.Ascii, queue, second));
                Assert.Equal("third text", ClientMessage.Peek(out lookupId, MsgType.Ascii, queue, third));
                long thirdId = lookupId;
                Assert.Equal("second text", ClientMessage.Peek(out lookupId, MsgType.Ascii, queue, "second label"));
                Assert.Equal(new List<int> { 1, 2, 3 }, ClientMessage.Peek(out lookupId, MsgType.Binary, queue, numbers));

                Dictionary<Guid, long> identifierIds;
                Dictionary<string, long> labelIds;
                Assert.Equal(new Dictionary<Guid, string> { { first, "first text" }, { third, "third text" } },
                    ClientMessage.Peek(out identifierIds, MsgType.Ascii, queue, new List<Guid> { first, third, Guid.NewGuid() }));
                Assert.Equal(thirdId, identifierIds[third]);
                Assert.Equal(new Dictionary<string, string> { { "first label", "first text" } },
                    ClientMessage.Peek(out labelIds, MsgType.Ascii, queue, new List<string> { "first label", "no such label" }));
                Assert.Equal("third text", ClientMessage.Peek(MsgType.Ascii, queue, thirdId));
                Assert.Equal(new Dictionary<long, string> { { thirdId, "third text" } }, ClientMessage.Peek(MsgType.Ascii, queue, new List<long> { thirdId }));

                Assert.Equal(new Dictionary<string, string> { { "first label", "first text" }, { "second label", "second text" } },
                    ClientMessage.Receive(MsgType.Ascii, queue, new List<string> { "first label", "second label" }));
                Assert.Equal(new Dictionary<Guid, string> { { third, "third text" } }, ClientMessage.Receive(MsgType.Ascii, queue, new List<Guid> { third }));
                Assert.Null(ClientMessage.Peek(MsgType.Ascii, queue, thirdId));
                Assert.Equal(new List<int> { 1, 2, 3 }, ClientMessage.Receive(MsgType.Binary, queue));
                Assert.Null(ClientMessage.Peek(out lookupId, MsgType.Ascii, queue));
                Assert.Equal(Definitions.NullMSMQLookupId, lookupId);

                // An empty selection is a mistake that the caller is told of.
                Assert.Throws<ArgumentOutOfRangeException>(() => ClientMessage.Receive(MsgType.Ascii, queue, new List<Guid>()));
            }
        }

        [Fact]
        public void SubscribersGetEachNewMessageUntilTheyUnsubscribe()
        {
            using (TestEnvironment.FreshQueues())
            {
                List<string> texts = new List<string>();
                List<object> objects = new List<object>();
                Guid textSession = ClientMessage.Subscribe("TEST_SUBSCRIBE", (ClientMessage.MessageEventHandler)((source, e) => { lock (texts) texts.Add(e.MessageBody); }));
                Guid objectSession = ClientMessage.Subscribe("TEST_SUBSCRIBE_OBJECTS", (ClientMessage.SerializationEventHandler)((source, e) => { lock (objects) objects.Add(e.ClientObject); }));

                ClientMessage.Send(MsgType.Ascii, "TEST_SUBSCRIBE", null, "first");
                ClientMessage.Send(MsgType.Ascii, "TEST_SUBSCRIBE", null, "second");
                ClientMessage.Send(MsgType.Binary, "TEST_SUBSCRIBE_OBJECTS", null, 42);
                TestEnvironment.Poll(() => texts.Count == 2 && objects.Count == 1 ? "" : null);
                ClientMessage.Unsubscribe(textSession);
                ClientMessage.Unsubscribe(objectSession);
                ClientMessage.Send(MsgType.Ascii, "TEST_SUBSCRIBE", null, "after");

                Assert.Equal("after", TestEnvironment.Poll(() => ClientMessage.Receive(MsgType.Ascii, MsmqWrapper.GetPrivatePath("TEST_SUBSCRIBE"))));
                texts.Sort();
                Assert.Equal(new[] { "first", "second" }, texts);
                Assert.Equal(new object[] { 42 }, objects);
                Assert.Throws<ArgumentOutOfRangeException>(() => ClientMessage.Unsubscribe(new Guid(Definitions.NullSession)));
            }
        }

        [Fact]
        public void MonitorsHearEachMessageAndLeaveItOnTheQueue()
        {
            using (TestEnvironment.FreshQueues())
            {
                string queue = MsmqWrapper.GetPrivatePath("TEST_MONITOR");
                List<string> texts = new List<string>();
                // The monitor takes each message it hears by its lookup id, so that the next one comes up.
                Guid textSession = ClientMessage.Monitor("TEST_MONITOR", (ClientMessage.MessageEventHandler)((source, e) =>
                {
                    lock (texts) texts.Add(e.MessageBody);
                    ClientMessage.Receive(MsgType.Ascii, queue, e.MSMQLookupId);
                }));
                ClientMessage.Send(MsgType.Ascii, "TEST_MONITOR", null, "first");
                ClientMessage.Send(MsgType.Ascii, "TEST_MONITOR", null, "second");
                Assert.NotNull(TestEnvironment.Poll(() => texts.Count == 2 ? "" : null));
                ClientMessage.UnMonitor(textSession);

                long heardId = 0;
                Guid objectSession = Guid.Empty;
                objectSession = ClientMessage.Monitor("TEST_MONITOR_OBJECTS", (ClientMessage.SerializationEventHandler)((source, e) =>
                {
                    ClientMessage.UnMonitor(objectSession);
                    heardId = e.MSMQLookupId;
                }));
                ClientMessage.Send(MsgType.Binary, "TEST_MONITOR_OBJECTS", null, 42);
                Assert.NotNull(TestEnvironment.Poll(() => heardId != 0 ? "" : null));
                Assert.Equal(42, ClientMessage.Peek(MsgType.Binary, MsmqWrapper.GetPrivatePath("TEST_MONITOR_OBJECTS"), heardId));
            }
        }

        [Fact]
        public void SecuredBodiesAreEncryptedOnTheQueue()
        {
            using (TestEnvironment.FreshQueues())
            {
                // With no listener settings queued, ClientMessage sends to the local temporary queue.
                string path = MsmqWrapper.GetPrivatePath(Definitions.ListenerWellKnownQueues[(int)PPQ.TEMPORARYDATA]);
                long lookupId;
                foreach (Guid sent in new[] { new Guid(ClientMessage.Send(5, "secret text", true)), new Guid(ClientMessage.Send(5, "plain text", false)) })
                    TestEnvironment.Poll(() => ClientMessage.Peek(out lookupId, MsgType.Ascii, path, sent));

                MessageQueue queue = new MessageQueue(path) { Formatter = new XmlMessageFormatter(new[] { typeof(string) }) };

                List<string> bodies = new List<string> { (string)queue.Receive().Body, (string)queue.Receive().Body };
                string secured = bodies.Find(body => !ClientMessage.IsDecrypted(body));
                Assert.DoesNotContain("secret text", secured);
                Assert.Contains("<BODY>secret text</BODY>", RijndaelCipher.GetString(RijndaelCipher.Action.Decrypt, secured));
                Assert.Contains(bodies, body => body.Contains("<BODY>plain text</BODY>"));
            }
        }

        [Fact]
        public void TracesOfThreadsThatStartAtOnceOnAFreshMachineAllArrive()
        {
            using (TestEnvironment.FreshQueues())
            {
                // No queue exists yet: each trace's thread makes the listener's queues, and the program lives.
                Barrier start = new Barrier(10);
                Thread[] threads = Enumerable.Range(0, 10).Select(i => new Thread(() =>
                {
                    start.SignalAndWait();
                    ClientMessage.Trace(TraceLevel.Error, "trace " + i, false);
                })).ToArray();
                Array.ForEach(threads, thread => thread.Start());
                Array.ForEach(threads, thread => thread.Join());

                // With no listener settings queued yet, they wait in the local temporary queue.
                string path = MsmqWrapper.GetPrivatePath(Definitions.ListenerWellKnownQueues[(int)PPQ.TEMPORARYDATA]);
                List<string> traces = new List<string>();
                for (string trace; traces.Count < 10 && (trace = TestEnvironment.Poll(() => ClientMessage.Receive(MsgType.Ascii, path)) as string) != null; )
                    traces.Add(trace);
                traces.Sort(StringComparer.Ordinal);
                Assert.Equal(Enumerable.Range(0, 10).Select(i => "trace " + i), traces);
            }
        }

        /// <summary>
        /// Sends as a client does and waits until the message is on the queue, so that messages keep their order.
        /// </summary>
        private static Guid Send(string queue, MsgType type, string label, object message)
        {
            Guid identifier = new Guid(ClientMessage.Send(type, queue.Substring(queue.LastIndexOf('\\') + 1), label, message));
            long lookupId;
            TestEnvironment.Poll(() => ClientMessage.Peek(out lookupId, type, queue, identifier));
            return identifier;
        }
    }
}
