using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;

namespace Enterprise.Tests
{
    /// <summary>
    /// Stands in for the acquisition service's server object: one instrument, one sequence whose
    /// samples are inserted and removed, and the monitors registered with it.
    /// </summary>
    public sealed class TestServer : MarshalByRefObject, IAcquisition
    {
        public readonly List<IMonitor> Monitors = new List<IMonitor>();
        public AcquisitionSequence Sequence;

        public TestServer(params string[] sampleNames)
        {
            var samples = new AcquisitionSampleCollection();
            foreach (string name in sampleNames)
            {
                samples.Add(new AcquisitionSample("m.meth", "1:" + name.Substring(1), 5) { SampleName = name });
            }
            Sequence = new AcquisitionSequence("Batch", samples, new AcquisitionParameters("analyst", true, DeviceOperatingMode.On, new[] { "MS" }), BracketType.None);
        }

        public string[] Names { get { return Sequence.AcquisitionSamples.Cast<AcquisitionSample>().Select(sample => sample.SampleName).ToArray(); } }

        public override object InitializeLifetimeService() { return null; }
        public string ServerName { get { return "test"; } }
        public string[] GetInstrumentNames() { return new[] { "Instrument1" }; }
        public string DefaultInstrumentName { get { return "Instrument1"; } }
        public void RegisterMonitor(IMonitor monitor) { lock (Monitors) Monitors.Add(monitor); }
        public void UnregisterMonitor(IMonitor monitor) { lock (Monitors) Monitors.Remove(monitor); }
        public void ReloadInstruments() { }
        public InstrumentInfo GetInstrumentInfo(string instrumentName) { throw new NotSupportedException(); }
        public Guid[] GetSequenceQueue(string instrumentName) { return new[] { Sequence.Id }; }
        public SequenceStatus GetSequenceStatus(string instrumentName, Guid sequenceId) { return SequenceStatus.NotFound; }
        public AcquisitionSequence GetSequence(string instrumentName, Guid sequenceId) { return AcquisitionSequence.Create(Sequence.SerializedWcfDataContract); }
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
        public bool SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData) { return false; }
        public bool SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData, IExtension extension) { return false; }
        public bool RemoveSequence(string instrumentName, Guid sequenceId) { return false; }
        public bool InsertSample(string instrumentName, Guid sequenceId, int index, AcquisitionSample acquisitionSample) { Sequence.AcquisitionSamples.Insert(index, acquisitionSample); return true; }
        public bool RemoveSample(string instrumentName, Guid sequenceId, Guid sampleId) { Sequence.AcquisitionSamples.RemoveAt(Sequence.AcquisitionSamples.IndexOf(sampleId)); return true; }
        public bool RemoveSamples(string instrumentName, Guid sequenceId, Guid[] sampleIds) { return false; }
        public void ExecuteRegAppID(string appID) { }
        public void AddAssemblyResolvePaths(string[] paths) { }
        public void RemoveAssemblyResolvePaths(string[] paths) { }
        public void Request(VIExtensionMessage message) { }
    }
}
