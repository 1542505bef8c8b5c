using System;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.CommonVIExtensionMessages;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Multiplexing;
using Xunit;

namespace Acquisition.Tests
{
    public class MessageTests
    {
        [Fact]
        public void DeviceStatusAndInstrumentMessagesGoOutAndComeBackAsTheirOwnKind()
        {
            var time = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
            VIExtensionMessage status = VIExtensionDeviceStatus.Create(time, PeerType.AllDevices,
                new VIExtensionDeviceStatus("LC1", DeviceStatus.ReadyToDownload, "{\"pressure\":120}"));
            VIExtensionMessage sent = VIExtensionInstrumentSentMessage.Create(time, PeerType.AllDevices,
                new VIExtensionInstrumentSentMessage("MS1", InstrumentMessageSeverityLevel.Warning, 42, "vacuum low"));

            // Both travel as message XML text, as the acquisition service's request service gets them.
            status = new VIExtensionMessage(status.XmlMessage);
            sent = new VIExtensionMessage(sent.XmlMessage);

            Assert.True(VIExtensionDeviceStatus.IsKindOfThisClass(status));
            Assert.False(VIExtensionInstrumentSentMessage.IsKindOfThisClass(status));
            Assert.True(VIExtensionInstrumentSentMessage.IsKindOfThisClass(sent));
            Assert.Equal(ExchangeType.BroadCast, status.ExchangePattern);
            Assert.Equal(PeerType.AllDevices, status.OriginatorType);
            Assert.Equal(time, status.DateTime);
            VIExtensionDeviceStatus deviceStatus = VIExtensionDeviceStatus.Create(status);
            Assert.Equal("LC1", deviceStatus.DeviceName);
            Assert.Equal(DeviceStatus.ReadyToDownload, deviceStatus.Status);
            Assert.Equal("{\"pressure\":120}", deviceStatus.AdditionalInformationInJson);
            Assert.Null(VIExtensionDeviceStatus.Create(sent));
            VIExtensionInstrumentSentMessage instrumentMessage = VIExtensionInstrumentSentMessage.Create(sent);
            Assert.Equal(42, instrumentMessage.ErrorCode);
            Assert.Equal("vacuum low", instrumentMessage.ErrorMessage);
            Assert.Equal(InstrumentMessageSeverityLevel.Warning, instrumentMessage.Severity);
        }

        [Theory]
        [InlineData("fi-FI")]
        [InlineData("th-TH")]
        public void AMessageBuiltInTheUsersCultureGivesBackItsTime(string culture)
        {
            var time = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
            System.Globalization.CultureInfo saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            VIExtensionMessage message;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
                message = new VIExtensionMessage(time, PeerType.AllDevices, ExchangeType.Event, Guid.NewGuid(), "door open");
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }

            Assert.Equal(time, new VIExtensionMessage(message.XmlMessage).DateTime);
        }

        [Fact]
        public void ASequenceARunStateAndADeviceStatusComeBackFromTheirWireForms()
        {
            TestEnvironment.InstallDevice("LC1", "Pump and oven", "LC");
            var samples = new AcquisitionSampleCollection
            {
                new AcquisitionSample("start.meth") { IsStartUpMethod = true },
                new AcquisitionSample("method.meth", "1:A,1", 2.5) { SampleName = "S1", RawFileName = "raw1", Status = SampleStatus.Waiting, Comment = "diluted", DilutionFactor = 4 }
            };
            samples[1].UserText[3] = "note";
            var parameters = new AcquisitionParameters("operator", false, DeviceOperatingMode.Standby, new[] { "LC1", "MS1" }, 0, "tray",
                new[] { "label" }, new Program("pre.exe", true), null, "final");
            var sequence = new AcquisitionSequence("Batch1", samples, parameters, BracketType.Open);

            AcquisitionSequence copy = AcquisitionSequence.Create(sequence.SerializedWcfDataContract);

            Assert.Equal(sequence.Id, copy.Id);
            Assert.Equal("Batch1", copy.Name);
            Assert.Equal(BracketType.Open, copy.BracketType);
            Assert.Equal(samples.Select(s => s.Id), copy.AcquisitionSamples.Select(s => s.Id));
            AcquisitionSample sample = copy.AcquisitionSamples[samples[1].Id];
            Assert.Equal("1:A,1", sample.Vial);
            Assert.Equal(2.5, sample.InjectionVolume);
            Assert.Equal(SampleStatus.Waiting, sample.Status);
            Assert.Equal("note", sample.UserText[0]);
            Assert.Equal(("diluted", 4.0), (sample.Comment, sample.DilutionFactor));
            Assert.True(copy.AcquisitionSamples[0].IsStartUpMethod);
            Assert.Equal("LC1", copy.AcquisitionParameters.StartDeviceName);
            Assert.Equal("pre.exe", copy.AcquisitionParameters.PreAcquisitionProgram.CommandLine);
            Assert.Equal("label", copy.AcquisitionParameters.UserLabels[0]);
            Assert.Equal("final", copy.AcquisitionParameters.FinalDestinationFolder);

            var runState = new RunStateInfo(RunState.DevicesRunning, "Acquiring", sequence.Id, samples[1].Id);
            RunStateInfo runStateCopy = RunStateInfo.Create(runState.SerializedWcfDataContract);
            Assert.Equal(RunState.DevicesRunning, runStateCopy.RunState);
            Assert.Equal("Acquiring", runStateCopy.RunStateAlias);
            Assert.Equal(samples[1].Id, runStateCopy.SampleId);
            DataContractRunStateInfo broadcast = DataContractRunStateInfo.Create(new VIExtensionMessage(
                DataContractRunStateInfo.Create(DateTime.Now, PeerType.AcquisitionService, new DataContractRunStateInfo { RunState = RunState.PostRun }).XmlMessage));
            Assert.Equal(RunState.PostRun, broadcast.RunState);

            var deviceStatus = new DeviceStatusInfo(new DeviceInfo("LC1"), DeviceStatus.Error);
            DataContractDeviceStatusInfo wire = DataContractDeviceStatusInfo.Create(deviceStatus.SerializedWcfDataContract);
            Assert.Equal("LC1", wire.Name);
            Assert.Equal("Pump and oven", wire.Description);
            Assert.Equal(DeviceType.LC, wire.DeviceType);
            Assert.Equal(DeviceStatus.Error, wire.Status);
            Assert.True(wire.IsError);
            Assert.False(wire.IsDetached);
        }

        [Fact]
        public void TheMuxSequenceXmlOfASequenceGivesBackItsIdMethodsAndRawFiles()
        {
            var samples = new AcquisitionSampleCollection
            {
                new AcquisitionSample("start.meth") { IsStartUpMethod = true },
                new AcquisitionSample("method.meth") { RawFileName = "Sample1", Path = "data" },
                new AcquisitionSample("stop.meth") { IsShutDownMethod = true }
            };
            var parameters = new AcquisitionParameters("operator", true, DeviceOperatingMode.Off, new[] { "MS1" })
            {
                WorkingSequenceFileName = "work.sld"
            };
            var sequence = new AcquisitionSequence("Batch1", samples, parameters, BracketType.None);

            var helper = new XmlSequenceHelper(XmlSequenceHelper.CreateXmlSequence(sequence));

            Assert.Equal(sequence.Id, helper.SequenceId);
            Assert.Equal("work.sld", helper.SequenceFilePath);
            Assert.Equal("start.meth", helper.StartupMethod);
            Assert.Equal("stop.meth", helper.ShutdownMethod);
            Assert.True(helper.StartWhenReady);
            Assert.Equal(System.IO.Path.Combine("data", "Sample1.raw"), helper.SampleInfos[samples[1].Id]);
            Assert.Equal(3, helper.SampleInfos.Count);
        }
    }
}
