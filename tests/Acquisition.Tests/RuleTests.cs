using System;
using System.Collections.Generic;
using System.IO;
using BrimerelFisher.Foundation;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Acquisition.AcquisitionServer;
using BrimerelFisher.Foundation.CommonVIExtensionMessages;
using BrimerelFisher.Foundation.Configuration;
using Xunit;

namespace Acquisition.Tests
{
    public class RuleTests
    {
        [Fact]
        public void PeerTypesAreEqualByThePartyTheyStandForAndParseFromTheirText()
        {
            Guid entityId = Guid.NewGuid();
            var entity = new PeerType(entityId);

            Assert.True(PeerType.AcquisitionService == PeerType.GetPeerType(new Guid(PeerType.AcquisitionService.StringRepresentation)));
            Assert.Equal(PeerType.AllDevices, PeerType.GetPeerType(PeerType.AllDevices.FriendlyName));
            Assert.Equal(entity, PeerType.GetPeerType(entityId));
            Assert.Equal(entity, PeerType.GetPeerType(entity.FriendlyName));
            Assert.True(PeerType.GetPeerType(entityId).IsEntity);
            Assert.Equal(entityId, entity.EntityId);
            Assert.Equal(Guid.Empty, PeerType.Applications.EntityId);
            Assert.NotEqual(PeerType.Applications, PeerType.All);
            Assert.Equal(PeerType.NotDefined, PeerType.GetPeerType("no such peer"));
            Assert.Contains(new PeerType(entityId), new List<PeerType> { PeerType.All, entity });
            Assert.True(PeerType.IsValidStringRepresentationOfDefaultType(PeerType.ControlsContainer.StringRepresentation));
            Assert.False(PeerType.IsValidStringRepresentationOfDefaultType(entity.StringRepresentation));
            Assert.False(PeerType.IsValidStringRepresentationOfDefaultType("not a guid"));
            Assert.True(PeerType.ContainDevice(new List<PeerType> { PeerType.Applications, PeerType.AllDevices }));
            Assert.False(PeerType.ContainDevice(new List<PeerType> { PeerType.Applications, PeerType.All, entity }));
            Assert.False(PeerType.ContainDevice(null));

            var message = new VIExtensionMessage(new VIExtensionMessage(entity, ExchangeType.Request, Guid.NewGuid(), string.Empty).XmlMessage);
            Assert.Equal(entity, message.OriginatorType);
            Assert.Equal(string.Empty, message.MessageBody);
        }

        [Fact]
        public void AnErrorCategoryIsDescribedUnderEachOfItsNames()
        {
            AutoSamplerFault fault = AutoSamplerFault.Construct(AutoSamplerErrorCategory.ValidateVial, new InvalidOperationException("no tray"));

            Assert.Equal(8, fault.ErrorCode);
            Assert.Equal("Exception upon validating autosampler vial", fault.Message);
            Assert.StartsWith("error: no tray", fault.Details);
            Assert.Equal("Unexpected exception in the autosampler accessor service",
                CustomizedDescriptionAttribute.GetDescription(AutoSamplerErrorCategory.Uknown));
            Assert.Equal("InvalidTray", CustomizedDescriptionAttribute.GetDescription(ValidationResult.InvalidTray));
        }

        [Fact]
        public void StatusesMapToErrorDetachedRowAndSeverityStates()
        {
            TestEnvironment.InstallDevice("MS1", "Mass spectrometer", "MS");
            var device = new DeviceInfo("MS1");
            foreach (DeviceStatus status in Enum.GetValues(typeof(DeviceStatus)))
            {
                var info = new DeviceStatusInfo(device, status);
                Assert.Equal(status == DeviceStatus.Error || status == DeviceStatus.ServerFailed, info.IsError);
                Assert.Equal(status == DeviceStatus.Detaching || status == DeviceStatus.Detached || status == DeviceStatus.PhysicallyDetached, info.IsDetached);
            }
            DeviceInfo fromStatus = new DeviceStatusInfo(device, DeviceStatus.Ready);
            Assert.Same(device, fromStatus);
            DeviceInfo none = (DeviceStatusInfo)null;
            Assert.Null(none);

            SequenceRowStatus row = SequenceRowStatus.OkayNotToRun | SequenceRowStatus.StartUpMethodRun;
            Assert.Equal(SequenceRowStatus.OkayNotToRun, row & SequenceRowStatus.StateBits);
            Assert.Equal(SequenceRowStatus.StartupMethod, row & SequenceRowStatus.MethodTypeBits);
            Assert.Equal(SequenceRowStatus.InProgress, SequenceRowStatus.ReRunning & SequenceRowStatus.InProgress);
            Assert.Equal(SequenceRowStatus.NotEligible, SequenceRowStatus.RemovedByUI & SequenceRowStatus.AttribBits);
            Assert.Equal(SequenceRowStatus.Skip, SequenceRowStatus.Skipped);

            // A message sent with no severity keeps "none" on its way through the data contract.
            var sent = VIExtensionInstrumentSentMessage.Create(new VIExtensionMessage(VIExtensionInstrumentSentMessage.Create(DateTime.Now, PeerType.AllDevices,
                new VIExtensionInstrumentSentMessage("MS1", 0, 7, "door open", 0, 1)).XmlMessage));
            Assert.Equal(InstrumentMessageSeverityLevel.NotSpecified, sent.Severity);
        }

        [Fact]
        public void SamplesAreFoundByIdAndCheckTheirValuesAndCopiesStandApart()
        {
            var first = new AcquisitionSample("a.meth") { RawFileName = "A.RAW", Path = "data" };
            var second = new AcquisitionSample("b.meth");
            var samples = new AcquisitionSampleCollection { first, second };

            Assert.Equal(1, samples.IndexOf(second.Id));
            Assert.Same(second, samples[second.Id]);
            Assert.Null(samples[Guid.NewGuid()]);
            Assert.False(samples.Remove(Guid.NewGuid()));
            Assert.True(samples.Remove(first.Id));
            Assert.False(samples.Contains(first.Id));
            Assert.Equal(Path.Combine("data", "A.RAW"), first.RawFileNameFull);
            Assert.Equal(string.Empty, second.RawFileNameFull);
            Assert.False(second.RequiresAcquisition);
            Assert.Throws<ArgumentOutOfRangeException>(() => second.Status = (SampleStatus)99);

            var parameters = new AcquisitionParameters("operator", true, DeviceOperatingMode.On, new[] { "MS1" });
            Assert.Throws<ArgumentOutOfRangeException>(() => parameters.StartDeviceIndex = 1);
            Assert.Throws<ArgumentNullException>(() => parameters.UserName = null);
            var tooMany = Assert.Throws<ArgumentException>(() => new AcquisitionParameters("operator", true, DeviceOperatingMode.On,
                new[] { "MS1" }, -1, string.Empty, new string[21]));
            Assert.Equal("At most 20 user labels are allowed.", tooMany.Message);

            var sequence = new AcquisitionSequence("Batch", new AcquisitionSampleCollection { second }, parameters, BracketType.None);
            var copy = (AcquisitionSequence)sequence.Clone();
            copy.AcquisitionSamples[0].UserText[0] = "changed";
            copy.AcquisitionParameters.UserLabels[0] = "changed";
            Assert.Equal(sequence.Id, copy.Id);
            Assert.Null(second.UserText[0]);
            Assert.Equal(string.Empty, parameters.UserLabels[0]);
        }
    }
}
