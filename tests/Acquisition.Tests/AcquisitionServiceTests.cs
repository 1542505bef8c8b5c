using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using Xunit;

namespace Acquisition.Tests
{
    public class AcquisitionServiceTests
    {
        /// <summary>
        /// Stands in for the acquisition service's AcquisitionServer object: it knows one
        /// instrument and tells a monitor its run state as soon as the monitor registers.
        /// </summary>
        private sealed class TestServer : MarshalByRefObject, IAcquisition
        {
            public override object InitializeLifetimeService() { return null; }
            public string ServerName { get { return "test"; } }
            public string[] GetInstrumentNames() { return new[] { "Instrument1" }; }
            public string DefaultInstrumentName { get { return "Instrument1"; } }
            public void RegisterMonitor(IMonitor monitor) { monitor.RunStateChanged("Instrument1", new RunStateInfo(RunState.ReadyToDownload, null)); }
            public void UnregisterMonitor(IMonitor monitor) { }
            public void ReloadInstruments() { }
            public InstrumentInfo GetInstrumentInfo(string instrumentName) { throw new NotSupportedException(); }
            public Guid[] GetSequenceQueue(string instrumentName) { return new Guid[0]; }
            public SequenceStatus GetSequenceStatus(string instrumentName, Guid sequenceId) { return SequenceStatus.NotFound; }
            public AcquisitionSequence GetSequence(string instrumentName, Guid sequenceId) { return null; }
            public AcquisitionSample GetSample(string instrumentName, Guid sequenceId, Guid sampleId) { return null; }
            public RunStateInfo GetRunStateInfo(string instrumentName) { return new RunStateInfo(RunState.Idle, "Idle"); }
            public DeviceStatusInfo[] GetDeviceStatus(string instrumentName) { return new DeviceStatusInfo[0]; }
            public void SetDeviceOperatingMode(string instrumentName, DeviceOperatingMode operatingMode) { }
            public void SetDeviceOperatingMode(string instrumentName, DeviceType deviceType, DeviceOperatingMode operatingMode) { }
            public void SetDeviceOperatingMode(string instrumentName, string deviceName, DeviceOperatingMode operatingMode) { }
            public bool IsPaused(string instrumentName) { return false; }
            public void Pause(string instrumentName) { }
            public void Resume(string instrumentName) { }
            public bool StartRun(string instrumentName) { return true; }
            public bool StopRun(string instrumentName) { return true; }
            public bool SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData) { return sequence != null; }
            public bool SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData, IExtension extension) { return false; }
            public bool RemoveSequence(string instrumentName, Guid sequenceId) { return false; }
            public bool InsertSample(string instrumentName, Guid sequenceId, int index, AcquisitionSample acquisitionSample) { return false; }
            public bool RemoveSample(string instrumentName, Guid sequenceId, Guid sampleId) { return false; }
            public bool RemoveSamples(string instrumentName, Guid sequenceId, Guid[] sampleIds) { return false; }
            public void ExecuteRegAppID(string appID) { }
            public void AddAssemblyResolvePaths(string[] paths) { }
            public void RemoveAssemblyResolvePaths(string[] paths) { }
            public void Request(VIExtensionMessage message) { }
        }

        [Fact]
        public void AClientReachesTheServiceObjectAndItsMonitorHearsTheRunState()
        {
            IDictionary properties = new Hashtable { { "name", "tcp-test-service" }, { "port", AcquisitionService.Port } };
            var channel = new TcpServerChannel(properties, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(channel, false);
            RemotingConfiguration.ApplicationName = AcquisitionService.ApplicationName;
            var server = new TestServer();
            RemotingServices.Marshal(server, AcquisitionService.ServerObjectUri, typeof(IAcquisition));
            try
            {
                IAcquisition acquisition = AcquisitionService.GetServer();
                Assert.Equal(new[] { "Instrument1" }, acquisition.GetInstrumentNames());
                Assert.Equal(RunState.Idle, acquisition.GetRunStateInfo("Instrument1").RunState);
                var sequence = new AcquisitionSequence("Batch1", new AcquisitionSampleCollection { new AcquisitionSample("m.meth") },
                    new AcquisitionParameters("operator", true, DeviceOperatingMode.On, new[] { "MS1" }), BracketType.None);
                Assert.True(acquisition.SubmitSequence("Instrument1", sequence, false, false, null));

                var heard = new ManualResetEvent(false);
                RunState state = RunState.Unknown;
                var monitor = new AcquisitionMonitor();
                monitor.RunStateChanged += (sender, e) => { state = e.RunState.RunState; heard.Set(); };
                Assert.True(monitor.Connect(acquisition, true));
                Assert.True(heard.WaitOne(10000));
                Assert.Equal(RunState.ReadyToDownload, state);
                monitor.Disconnect();

                AcquisitionService.Disconnect("localhost");
            }
            finally
            {
                RemotingServices.Disconnect(server);
                ChannelServices.UnregisterChannel(channel);
            }
        }
    }
}
