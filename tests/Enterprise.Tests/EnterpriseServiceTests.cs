using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.ServiceModel;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Enterprise.Client;
using BrimerelFisher.Foundation.Enterprise.Service;
using BrimerelFisher.Foundation.VIExtension;
using Xunit;

namespace Enterprise.Tests
{
    public partial class EnterpriseServiceTests : IClassFixture<EnterpriseServiceTests.Services>
    {
        /// <summary>
        /// The enterprise service as its service host starts it, and the acquisition service it
        /// reaches: the server object on the clients' port, running for the ServiceController
        /// stand-in (its lock file names this process), its status Running as the monitor service
        /// writes it while clients are counted.
        /// </summary>
        public sealed class Services : IDisposable
        {
            private sealed class Host : FoundationEnterpriseService
            {
                public void Start() { OnStart(new string[0]); }
                public void Stop() { OnStop(); }
            }

            private readonly Host _host = new Host();
            private readonly TcpServerChannel _channel;
            public readonly TestServer Acquisition = new TestServer();

            public Services()
            {
                _channel = new TcpServerChannel(new Hashtable { { "name", "tcp-test-service" }, { "port", AcquisitionService.Port } },
                    new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
                ChannelServices.RegisterChannel(_channel, false);
                RemotingConfiguration.ApplicationName = AcquisitionService.ApplicationName;
                RemotingServices.Marshal(Acquisition, AcquisitionService.ServerObjectUri, typeof(IAcquisition));
                File.WriteAllText(Path.Combine(Path.GetTempPath(), "BrimerelFisher.Foundation.AcquisitionService.lock"), Process.GetCurrentProcess().Id.ToString());
                ConfigInfo.RegAcqSvcOperationStatus = ServiceOperation.Running.ToString();
                _host.Start();
            }

            public void Dispose()
            {
                _host.Stop();
                RemotingServices.Disconnect(Acquisition);
                ChannelServices.UnregisterChannel(_channel);
            }
        }

        /// <summary>
        /// A device's VI extension: answers each request it receives.
        /// </summary>
        private sealed class Extension : VIExtensionCallbackImp
        {
            public IVIExtension Channel;

            public override void OnMessageReceived(string originator, string xmlMessage)
            {
                var request = DataContractSerializationHelper.FromXml<VIExtensionMessageTransport>(xmlMessage);
                var reply = new VIExtensionMessage(PeerType.AllDevices, ExchangeType.Response, Guid.NewGuid(), "reply to " + new VIExtensionMessage(request.VIExtensionMessage).MessageBody);
                ThreadPool.QueueUserWorkItem(state => Raise(Channel, request.RequestId, reply));
            }
        }

        private static void Raise(IVIExtension channel, Guid requestId, VIExtensionMessage message)
        {
            channel.RaiseEvent(new[] { new DataContractPeerType(PeerType.Applications).JSon }, DataContractSerializationHelper.ToXml(new VIExtensionMessageTransport(requestId, message.XmlMessage)));
        }

        private static IVIExtension Open(VIExtensionCallbackImp callback)
        {
            return new DuplexChannelFactory<IVIExtension>(new InstanceContext(callback), NetNamedPipeBindingHelper.DefaultBinding,
                new EndpointAddress(VIExtensionService.Uri + "/" + VIExtensionService.PipeName)).CreateChannel();
        }

        private readonly Services _services;

        public EnterpriseServiceTests(Services services)
        {
            _services = services;
        }

        [Fact]
        public void AVIExtensionRegistersAnswersAnApplicationsRequestAndRaisesEventsToIt()
        {
            var extension = new Extension();
            IVIExtension channel = extension.Channel = Open(extension);
            Assert.True(channel.Register(PeerType.AllDevices.StringRepresentation, false));
            Assert.Equal(new[] { PeerType.AllDevices.StringRepresentation }, channel.GetExtensionList());
            Assert.True(channel.DeviceExists(PeerType.AllDevices.StringRepresentation));
            Assert.False(channel.DeviceExists(PeerType.ControlsContainer.StringRepresentation));
            Assert.True(channel.IsAlive());

            var heard = new BlockingCollection<string>();
            EventHandlerTemplate<string, Guid, VIExtensionMessage> onResponse = (peer, id, message) => heard.Add(id + " " + message.MessageBody);
            EventHandlerTemplate<string, VIExtensionMessage> onEvent = (peer, message) => heard.Add(message.MessageBody);
            EventHandlerTemplate<Guid, string, string> onError = (id, message, error) => heard.Add(id + " " + error);
            DataAquisitionClient.ResponseRaised += onResponse;
            DataAquisitionClient.EventRaised += onEvent;
            DataAquisitionResponseService.RequestError += onError;
            try
            {
                using (var client = new DataAquisitionClient("127.0.0.1"))
                {
                    Assert.True(client.IsRegistered());
                    Guid id = client.Request(new List<PeerType> { PeerType.AllDevices }, new VIExtensionMessage(ExchangeType.Request, Guid.NewGuid(), "status?"));
                    string answer;
                    Assert.True(heard.TryTake(out answer, 10000));
                    Assert.Equal(id + " reply to status?", answer);

                    Raise(channel, Guid.Empty, new VIExtensionMessage(PeerType.AllDevices, ExchangeType.Event, Guid.NewGuid(), "door open"));
                    Assert.True(heard.TryTake(out answer, 10000));
                    Assert.Equal("door open", answer);

                    // A peer nobody registered: the service confirms the request with its error.
                    Guid unknown = Guid.NewGuid();
                    id = client.Request(new List<PeerType> { new PeerType(unknown) }, new VIExtensionMessage(ExchangeType.Request, Guid.NewGuid(), "anyone?"));
                    Assert.True(heard.TryTake(out answer, 10000));
                    Assert.StartsWith(id + " ", answer);
                    Assert.Contains(unknown.ToString(), answer);
                }

                // An entity-mode extension that reconnects registers again on its new channel.
                string entity = Guid.NewGuid().ToString();
                IVIExtension first = Open(new VIExtensionCallbackImp());
                Assert.True(first.Register(entity, true));
                ((ICommunicationObject)first).Abort();
                IVIExtension again = Open(new VIExtensionCallbackImp());
                Assert.True(again.Register(entity, true));
                Assert.Contains(entity, again.GetEntityModeExtensionList());
                ((ICommunicationObject)again).Abort();
            }
            finally
            {
                DataAquisitionClient.ResponseRaised -= onResponse;
                DataAquisitionClient.EventRaised -= onEvent;
                DataAquisitionResponseService.RequestError -= onError;
                ((ICommunicationObject)channel).Abort();
            }
        }

        [Fact]
        public void AnApplicationAsksTheAcquisitionServiceAndHearsTheRunStateOfItsAcquisition()
        {
            using (var client = new DataAquisitionClient("127.0.0.1"))
            {
                DataAquisitionClient.PlatformIAcquisitionSupport acquisition = client.IAcquisition;
                Assert.NotNull(acquisition);
                Assert.Equal(RunState.Idle, acquisition.GetRunStateInfo().RunState);

                var heard = new BlockingCollection<RunState>();
                acquisition.RunStateChanged += (sender, e) => heard.Add(e.RunStateInfo.RunState);
                lock (_services.Acquisition.Monitors)
                {
                    _services.Acquisition.Monitors.ForEach(monitor => monitor.RunStateChanged("Instrument1", new RunStateInfo(RunState.Acquire, "Acquire")));
                }
                RunState state;
                Assert.True(heard.TryTake(out state, 10000));
                Assert.Equal(RunState.Acquire, state);
            }
        }
    

        [Fact]
        public void TheAcquisitionMonitorLeavesWhenTheServiceStopsAndOneComesBackWhenItRunsAgain()
        {
            string lockFile = Path.Combine(Path.GetTempPath(), "BrimerelFisher.Foundation.AcquisitionService.lock");
            Func<int> monitors = () => { lock (_services.Acquisition.Monitors) return _services.Acquisition.Monitors.Count; };
            Assert.True(SpinWait.SpinUntil(() => monitors() == 1, 20000));
            File.Delete(lockFile);
            try
            {
                Assert.True(SpinWait.SpinUntil(() => monitors() == 0, 20000));
            }
            finally
            {
                File.WriteAllText(lockFile, Process.GetCurrentProcess().Id.ToString());
            }
            Assert.True(SpinWait.SpinUntil(() => monitors() == 1, 20000));
        }

        [Fact]
        public void AnEventToAnEntityReachesTheApplicationRegisteredAsItAndNoOtherAddresseeDoes()
        {
            IVIExtension channel = Open(new VIExtensionCallbackImp());
            Assert.True(channel.Register(PeerType.AllDevices.StringRepresentation, false));
            var heard = new BlockingCollection<string>();
            EventHandlerTemplate<string, VIExtensionMessage> onEvent = (peer, message) => heard.Add(message.MessageBody);
            DataAquisitionClient.EventRaised += onEvent;
            try
            {
                using (var client = new DataAquisitionClient("balance-7", "127.0.0.1"))
                {
                    Assert.True(client.IsRegistered());
                    var entity = new DataContractPeerType(client.MyPeerType).JSon;
                    var container = new DataContractPeerType(PeerType.ControlsContainer).JSon;
                    var message = new VIExtensionMessage(PeerType.AllDevices, ExchangeType.Event, Guid.NewGuid(), "to the controls");
                    channel.RaiseEvent(new[] { container }, DataContractSerializationHelper.ToXml(new VIExtensionMessageTransport(Guid.Empty, message.XmlMessage)));
                    message = new VIExtensionMessage(PeerType.AllDevices, ExchangeType.Event, Guid.NewGuid(), "to the balance");
                    channel.RaiseEvent(new[] { entity }, DataContractSerializationHelper.ToXml(new VIExtensionMessageTransport(Guid.Empty, message.XmlMessage)));
                    string answer;
                    Assert.True(heard.TryTake(out answer, 10000));
                    Assert.Equal("to the balance", answer);
                    Assert.False(heard.TryTake(out answer, 1000));
                }
            }
            finally
            {
                DataAquisitionClient.EventRaised -= onEvent;
                ((ICommunicationObject)channel).Abort();
            }
        }
    }
}
