using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceProcess;
using Brimerel.LSMS.DevVI.DeviceMsgUtil;
using Xunit;

namespace Messaging.Tests
{
    public class DispatcherTests
    {
        [Fact]
        public void DispatcherRegistersClientsAndRoutesTheirMessagesToOneQueueOrToAll()
        {
            using (TestEnvironment.FreshQueues())
            {
                ServiceBase service = StartDispatcher();
                Client a = new Client("TEST_CLIENT_A"), b = new Client("TEST_CLIENT_B"), c = new Client("TEST_CLIENT_C");
                try
                {
                    foreach (Client client in new[] { a, b, c })
                        Assert.Equal("ACK True", client.WaitFor("ACK True"));

                    a.Interface.Send("TEST_CLIENT_B", "MEASURE", "1", "REQUEST", "", "30", "first");
                    // No such client: the dispatcher goes on with the next message.
                    a.Interface.Send("NO_SUCH_CLIENT", "MEASURE", "2", "REQUEST", "", "30", "lost");
                    a.Interface.Send("TEST_CLIENT_B", "MEASURE", "3", "REQUEST", "", "30", "second");
                    b.Interface.Send("ANY", "STATUS", "4", "EVENT", "READY", "", "to all");
                    Assert.Equal("TEST_CLIENT_A MEASURE 1 REQUEST  30 first", b.WaitFor("TEST_CLIENT_A MEASURE 1 REQUEST  30 first"));
                    b.WaitFor("TEST_CLIENT_A MEASURE 3 REQUEST  30 second");
                    a.WaitFor("TEST_CLIENT_B STATUS 4 EVENT READY  to all");
                    c.WaitFor("TEST_CLIENT_B STATUS 4 EVENT READY  to all");

                    c.Interface.Register(false);
                    b.Interface.Send("ANY", "STATUS", "5", "EVENT", "DONE", "", "after");
                    a.WaitFor("TEST_CLIENT_B STATUS 5 EVENT DONE  after");
                    Assert.Equal(new[] { "ACK True", "TEST_CLIENT_A MEASURE 1 REQUEST  30 first", "TEST_CLIENT_A MEASURE 3 REQUEST  30 second" }, b.Received);
                    Assert.Equal(new[] { "ACK True", "TEST_CLIENT_B STATUS 4 EVENT READY  to all" }, c.Received);
                }
                finally
                {
                    foreach (Client client in new[] { a, b, c })
                        client.Interface.Shutdown();
                    StopDispatcher(service);
                }
            }
        }

        [Fact]
        public void ABroadcastStillReachesTheClientsAfterOneWhoseQueueIsGone()
        {
            using (TestEnvironment.FreshQueues())
            {
                ServiceBase service = StartDispatcher();
                Client gone = new Client("TEST_CLIENT_GONE"), a = null, b = null;
                try
                {
                    gone.WaitFor("ACK True");
                    // Its program ended without unregistering: the queue is deleted, the registration stays.
                    gone.Interface.Shutdown();
                    a = new Client("TEST_CLIENT_A");
                    b = new Client("TEST_CLIENT_B");
                    a.WaitFor("ACK True");
                    b.WaitFor("ACK True");

                    a.Interface.Send("ANY", "STATUS", "1", "EVENT", "READY", "", "to all");
                    Assert.Equal("TEST_CLIENT_A STATUS 1 EVENT READY  to all", b.WaitFor("TEST_CLIENT_A STATUS 1 EVENT READY  to all"));
                }
                finally
                {
                    a?.Interface.Shutdown();
                    b?.Interface.Shutdown();
                    StopDispatcher(service);
                }
            }
        }

        /// <summary>
        /// The dispatcher service, started and stopped as mono-service does it.
        /// </summary>
        private static ServiceBase StartDispatcher()
        {
            Type type = Type.GetType("PelmeDor.DispatcherService, PelmeDor", true);
            ServiceBase service = (ServiceBase)Activator.CreateInstance(type, true);
            type.GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { new string[0] });
            return service;
        }

        private static void StopDispatcher(ServiceBase service)
        {
            service.GetType().GetMethod("OnStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, null);
        }

        /// <summary>
        /// A dispatcher client as its programs use it: its own queue, registered, keeping what its events bring.
        /// </summary>
        private sealed class Client
        {
            internal readonly MessageInterfaceImpl Interface = new MessageInterfaceImpl();
            private readonly List<string> _received = new List<string>();

            internal Client(string queue)
            {
                Interface.OnReceive += (from, topic, id, type, status, timeout, reason) => Add(string.Join(" ", from, topic, id, type, status, timeout, reason));
                Interface.OnRegisterAck += registered => Add("ACK " + registered);
                Interface.Initialize(queue);
                Interface.Register(true);
            }

            internal string[] Received
            {
                get { lock (_received) return _received.ToArray(); }
            }

            internal string WaitFor(string text)
            {
                return (string)TestEnvironment.Poll(() => Array.IndexOf(Received, text) >= 0 ? text : null);
            }

            private void Add(string text)
            {
                lock (_received) _received.Add(text);
            }
        }
    }
}
