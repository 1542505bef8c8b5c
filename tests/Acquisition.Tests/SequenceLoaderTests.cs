using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.AcquisitionUtilities;
using BrimerelFisher.Foundation.Data;
using Xunit;

namespace Acquisition.Tests
{
    public class SequenceLoaderTests
    {
        private static AcquisitionSequence Load(string fileName, int startRow, int stopRow)
        {
            return SequenceLoader.LoadSequenceFromSld(fileName, startRow, stopRow, "operator", true, "startup.meth", "shutdown.meth",
                "pre.exe", string.Empty, true, false, new[] { "LC1", "MS1" }, 1, DeviceOperatingMode.Standby, string.Empty);
        }

        [Fact]
        public void ARowRangeOfASequenceFileLoadsBetweenItsStartupAndShutdownMethods()
        {
            string fileName = Path.Combine(TestEnvironment.NewFolder(), "Batch1.sld");
            var writer = SequenceFileWriterFactory.CreateSequenceFileWriter(fileName, false);
            writer.Bracket = BracketType.NonOverlapped;
            writer.TrayConfiguration = "54 vial tray";
            writer.SetUserColumnLabel(0, "Study");
            for (int row = 1; row <= 3; row++)
            {
                var sample = new SampleInformation
                {
                    RowNumber = row, SampleName = "Sample" + row, RawFileName = "raw" + row, Path = @"C:\Data",
                    InstrumentMethodFile = "method.meth", Vial = "1:A," + row, InjectionVolume = 2.5 * row,
                    SampleType = SampleType.QC, BarcodeStatus = BarcodeStatus.Ok
                };
                sample.UserText[0] = "study " + row;
                writer.Samples.Add(sample);
            }
            Assert.True(writer.Save());

            AcquisitionSequence sequence = Load(fileName, 1, 7);

            Assert.Equal("Batch1", sequence.Name);
            Assert.Equal(BracketType.NonOverlapped, sequence.BracketType);
            Assert.Equal(new[] { "startup.meth", "method.meth", "method.meth", "shutdown.meth" },
                sequence.AcquisitionSamples.Select(s => s.InstrumentMethodFileName));
            Assert.True(sequence.AcquisitionSamples[0].IsStartUpMethod);
            Assert.True(sequence.AcquisitionSamples[3].IsShutDownMethod);
            AcquisitionSample second = sequence.AcquisitionSamples[1];
            Assert.Equal("Sample2", second.SampleName);
            Assert.Equal(5.0, second.InjectionVolume);
            Assert.Equal("1:A,2", second.Vial);
            Assert.Equal(SampleType.QC, second.SampleType);
            Assert.Equal("study 2", second.UserText[0]);
            Assert.Equal(Path.Combine(@"C:\Data", "raw2.raw"), second.RawFileNameFull);
            AcquisitionParameters parameters = sequence.AcquisitionParameters;
            Assert.Equal("54 vial tray", parameters.TrayName);
            Assert.Equal("Study", parameters.UserLabels[0]);
            Assert.Equal(fileName, parameters.OriginalSequenceFileName);
            Assert.Equal("MS1", parameters.StartDeviceName);
            Assert.True(sequence.HasPreAcquisitionProgram);
            Assert.True(parameters.PreAcquisitionProgram.RunSynchronously);
            Assert.False(sequence.HasPostAcquisitionProgram);
        }

        [Fact]
        public void AMissingSequenceFileIsReportedAndAFileOfAnotherKindGivesNoRows()
        {
            string folder = TestEnvironment.NewFolder();
            Assert.Throws<FileNotFoundException>(() => Load(Path.Combine(folder, "none.sld"), 0, 2));

            string other = Path.Combine(folder, "other.sld");
            File.WriteAllText(other, "not a sequence");
            AcquisitionSequence sequence = Load(other, 0, 2);
            Assert.Equal(new[] { "shutdown.meth" }, sequence.AcquisitionSamples.Select(s => s.InstrumentMethodFileName));
        }

        [Fact]
        public void ASamplesExternalMethodSectionsAreStoredInItsMethodFileBesideTheOthers()
        {
            string methodFile = Path.Combine(TestEnvironment.NewFolder(), "method.meth");
            var sample = new AcquisitionSample("method.meth");
            sample.AddExternalInstrumentMethodInformation(new ExternalInstrumentMethodInformation("Pump", "flow 1 ml/min", new byte[] { 1, 2, 3 }));
            var transfer = new TransferInstrumentInformationToMethodFile(methodFile);

            Assert.True(transfer.StoreToMethod(sample));
            sample.AddExternalInstrumentMethodInformation(new ExternalInstrumentMethodInformation("Oven", "40 C", new byte[] { 4 }));
            Assert.True(transfer.StoreToMethod(sample));

            using (ZipArchive archive = ZipFile.OpenRead(methodFile))
            {
                Assert.Equal(new[] { "Oven/Data", "Oven/Text", "Pump/Data", "Pump/Text" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n));
                using (var text = new StreamReader(archive.GetEntry("Pump/Text").Open()))
                {
                    Assert.Equal("flow 1 ml/min", text.ReadToEnd());
                }
            }
            transfer.GetDeviceNameAndDescriptions(new[] { "MS1" }, new[] { "Mass spectrometer" }, sample, true, out string[] names, out string[] descriptions);
            Assert.Equal(new[] { "MS1", "Pump", "Oven" }, names);
            Assert.Equal(new[] { "Mass spectrometer", "Pump", "Oven" }, descriptions);
        }

        [Fact]
        public void AMethodFileOfAnotherKindIsLeftAloneAndANullSampleIsRejected()
        {
            string methodFile = Path.Combine(TestEnvironment.NewFolder(), "method.meth");
            File.WriteAllText(methodFile, "not a method file");
            var sample = new AcquisitionSample("method.meth");
            sample.AddExternalInstrumentMethodInformation(new ExternalInstrumentMethodInformation("Pump", "flow", new byte[0]));
            var transfer = new TransferInstrumentInformationToMethodFile(methodFile);

            Assert.False(transfer.StoreToMethod(sample));
            Assert.Equal("not a method file", File.ReadAllText(methodFile));
            var error = Assert.Throws<ArgumentNullException>(() => transfer.StoreToMethod(null));
            Assert.Equal("sample", error.ParamName);
        }
    }
}
