using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.CommonCore.RawFileReader;
using BrimerelFisher.CommonCore.RawFileWriter;
using Xunit;

namespace Devices.Tests
{
    public class RawFileTests
    {
        private const string FullScan = "FTMS + p ESI Full ms";

        /// <summary>
        /// A raw file as an instrument writes it: four scans (the third of another event) with
        /// status entries, tune data, an error and trailer extra values.
        /// </summary>
        private static string Source(params double[][] profiles)
        {
            string file = Path.Combine(TestEnvironment.Folder, Guid.NewGuid().ToString("N") + ".raw");
            using (IRawFileWriter writer = RawFileWriterFactory.GetRawFileWriter(file))
            {
                writer.UpdateUserLabels(new[] { "Study" });
                Assert.True(writer.SaveRawFile(true));
                using (IMassSpecDeviceWriter ms = DeviceWriterFactory.CreateMassSpecWriter(writer.RawFileName))
                {
                    var headers = new MassSpecGenericHeaders
                    {
                        StatusLogHeader = new IHeaderItem[] { new HeaderItem("Spray voltage") },
                        TrailerExtraHeader = new IHeaderItem[] { new HeaderItem("Ion time") },
                        TuneHeader = new IHeaderItem[] { new HeaderItem("Capillary") }
                    };
                    var runHeader = new MassSpecRunHeaderInfo { MassResolution = 0.5, Precision = 2 };
                    Assert.True(ms.PrepareForRun(new InstrumentData { Name = "Stand-in MS" }, headers, runHeader, new IScanEvent[] { new ScanEvent(FullScan) }));
                    ms.WriteTuneData(new object[] { 275.0 });
                    ms.WriteErrorLog(0.25f, "Vacuum low");
                    for (int i = 0; i < profiles.Length; i++)
                    {
                        double time = 0.1 * (i + 1);
                        ms.WriteStatusLog(time, new object[] { 3.5 + i });
                        ms.WriteTrailerExtraData(new object[] { 10.0 * (i + 1) });
                        ms.WriteInstData(new MsInstrumentData
                        {
                            EventData = new ScanEvent(i == 2 ? "FTMS + p ESI Full ms2 500@cid" : FullScan),
                            StatisticsData = new ScanStatistics { StartTime = time, TIC = profiles[i].Sum() },
                            ScanData = new SegmentedScan { Positions = new[] { 100.0, 200.0, 300.0 }, Intensities = profiles[i] }
                        });
                    }
                }
                Assert.True(writer.SaveRawFile());
            }
            return file;
        }

        private static string Output()
        {
            return Path.Combine(TestEnvironment.Folder, Guid.NewGuid().ToString("N") + ".raw");
        }

        private static IRawDataPlus Open(string file)
        {
            IRawDataPlus raw = RawFileReaderAdapter.FileFactory(file);
            raw.SelectInstrument(Device.MS, 1);
            return raw;
        }

        private static readonly double[][] Profiles =
        {
            new[] { 10.0, 20.0, 30.0 }, new[] { 30.0, 40.0, 50.0 }, new[] { 1.0, 1.0, 1.0 }, new[] { 50.0, 60.0, 70.0 }
        };

        [Fact]
        public void ExportsChosenScansWithTheirLogsToANewRawFile()
        {
            string output = Output();
            using (IRawDataPlus source = Open(Source(Profiles)))
            {
                Assert.True(source.ExportToRawFile(output, new[] { 2, 4 }));
            }
            using (IRawDataPlus exported = Open(output))
            {
                // Every status entry is copied, not only those of the chosen scans.
                Assert.Equal(new[] { 1, 2, 4, 1, 1 }, new[] { exported.RunHeaderEx.FirstSpectrum, exported.RunHeaderEx.LastSpectrum,
                    exported.RunHeaderEx.StatusLogCount, exported.RunHeaderEx.TuneDataCount, exported.RunHeaderEx.ErrorLogCount });
                Assert.Equal(Profiles[1], exported.GetSegmentedScanFromScanNumber(1, null).Intensities);
                Assert.Equal(Profiles[3], exported.GetSegmentedScanFromScanNumber(2, null).Intensities);
                Assert.Equal(0.4, exported.GetScanStatsForScanNumber(2).StartTime);
                Assert.Equal(FullScan, exported.GetScanEventForScanNumber(2).Filter);
                Assert.Equal(new object[] { 40.0 }, exported.GetTrailerExtraValues(2));
                Assert.Equal(new object[] { 6.5 }, exported.GetStatusLogEntry(3).Values);
                Assert.Equal("Vacuum low", exported.GetErrorLogItem(0).Message);
                Assert.Equal("Study", exported.UserLabel[0]);
                Assert.Equal("Stand-in MS", exported.GetInstrumentData().Name);
            }
        }

        [Fact]
        public void ExportsTheAverageOfTheScans()
        {
            string output = Output();
            using (IRawDataPlus source = Open(Source(Profiles)))
            {
                Assert.True(source.ExportAveragedScansToRawFile(output, new List<int> { 1, 2, 4 }));
            }
            using (IRawDataPlus exported = Open(output))
            {
                Assert.Equal(1, exported.RunHeaderEx.LastSpectrum);
                Assert.Equal(new[] { 30.0, 40.0, 50.0 }, exported.GetSegmentedScanFromScanNumber(1, null).Intensities);
                Assert.Equal(120.0, exported.GetScanStatsForScanNumber(1).TIC);
                // Only the averaged scan's own status entry is written.
                Assert.Equal(1, exported.RunHeaderEx.StatusLogCount);
                Assert.Equal(new object[] { 3.5 }, exported.GetStatusLogEntry(0).Values);
            }
        }

        [Fact]
        public void AveragesTheScansOfATimeRangeAndFilterAndSubtractsTheBackground()
        {
            string source = Source(Profiles);
            string averaged = Output(), subtracted = Output();
            using (IRawDataPlus raw = Open(source))
            {
                // Scan 3 lies in the range but is of another event.
                Assert.True(raw.ExportAveragedScansToRawFile(averaged, 0.15, 0.45, new ScanEvent(FullScan)));
                Assert.True(raw.ExportAveragedAndSubtractedScansToRawFile(subtracted, new List<int> { 4 }, new List<int> { 1, 2 }));
                Assert.False(raw.ExportAveragedScansToRawFile(Output(), 5, 6, null));
            }
            using (IRawDataPlus exported = Open(averaged))
            {
                Assert.Equal(new[] { 40.0, 50.0, 60.0 }, exported.GetSegmentedScanFromScanNumber(1, null).Intensities);
            }
            using (IRawDataPlus exported = Open(subtracted))
            {
                Assert.Equal(new[] { 30.0, 30.0, 30.0 }, exported.GetSegmentedScanFromScanNumber(1, null).Intensities);
            }
        }

        [Fact]
        public void AveragingJoinsMassesWithinTheToleranceAndSubtractionStopsAtZero()
        {
            string file = Path.Combine(TestEnvironment.Folder, Guid.NewGuid().ToString("N") + ".raw");
            using (IRawFileWriter writer = RawFileWriterFactory.GetRawFileWriter(file))
            {
                writer.SaveRawFile(true);
                using (IMassSpecDeviceWriter ms = DeviceWriterFactory.CreateMassSpecWriter(writer.RawFileName))
                {
                    ms.PrepareForRun(new InstrumentData(), new MassSpecGenericHeaders(), new MassSpecRunHeaderInfo { MassResolution = 0.3, Precision = 1 }, null);
                    ms.WriteInstData(new MsInstrumentData { ScanData = new SegmentedScan { Positions = new[] { 100.0, 150.0 }, Intensities = new[] { 10.0, 5.0 } } });
                    ms.WriteInstData(new MsInstrumentData { ScanData = new SegmentedScan { Positions = new[] { 100.2, 150.5 }, Intensities = new[] { 30.0, 40.0 } } });
                }
                writer.SaveRawFile();
            }
            string averaged = Output(), subtracted = Output();
            using (IRawDataPlus raw = Open(file))
            {
                Assert.True(raw.ExportAveragedScansToRawFile(averaged, new List<int> { 1, 2 }));
                Assert.True(raw.ExportAveragedAndSubtractedScansToRawFile(subtracted, new List<int> { 1 }, new List<int> { 2 }));
            }
            using (IRawDataPlus exported = Open(averaged))
            {
                SegmentedScan scan = exported.GetSegmentedScanFromScanNumber(1, null);
                Assert.Equal(new[] { 100.1, 150.0, 150.5 }, scan.Positions);
                Assert.Equal(new[] { 20.0, 2.5, 20.0 }, scan.Intensities);
            }
            using (IRawDataPlus exported = Open(subtracted))
            {
                Assert.Equal(new[] { 0.0, 5.0 }, exported.GetSegmentedScanFromScanNumber(1, null).Intensities);
            }
        }

        [Fact]
        public void ExtraStatusItemsGoInFrontOfEveryStatusEntryAndMustMatchTheirValues()
        {
            string output = Output();
            var extra = new KeyValuePair<IHeaderItem[], object[]>(new IHeaderItem[] { new HeaderItem("Operator") }, new object[] { "ann" });
            using (IRawDataPlus source = Open(Source(Profiles)))
            {
                Assert.True(source.ExportToRawFile(output, new[] { 1, 2 }, null, extra));
                Assert.Throws<ArgumentOutOfRangeException>(() => source.ExportToRawFile(Output(), new[] { 1 }, null,
                    new KeyValuePair<IHeaderItem[], object[]>(extra.Key, new object[] { "ann", "bob" })));
                Assert.Throws<ArgumentNullException>(() => source.ExportToRawFile(Output(), new[] { 1 }, null,
                    new KeyValuePair<IHeaderItem[], object[]>(extra.Key, null)));
            }
            using (IRawDataPlus exported = Open(output))
            {
                Assert.Equal(new[] { "Operator", "Spray voltage" }, exported.GetStatusLogHeaderInformation().Select(item => item.Label));
                Assert.Equal(new object[] { "ann", 4.5 }, exported.GetStatusLogEntry(1).Values);
            }
        }

        [Fact]
        public void AScanOutsideTheFileOrAnUnwritableFileFailsTheExport()
        {
            using (IRawDataPlus source = Open(Source(Profiles)))
            {
                Assert.Throws<ArgumentOutOfRangeException>(() => source.ExportToRawFile(Output(), new[] { 2, 5 }));
                Assert.False(source.ExportToRawFile(Path.Combine(TestEnvironment.Folder, "missing", "out.raw"), new[] { 1 }));
            }
            Assert.Throws<InvalidDataException>(() => RawFileReaderAdapter.FileFactory(Output()).ExportToRawFile(Output(), new[] { 1 }));
        }
    }
}
