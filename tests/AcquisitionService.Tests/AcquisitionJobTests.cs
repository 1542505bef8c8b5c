using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Acquisition.AcquisitionServer;
using BrimerelFisher.Foundation.AdapterMonitorMessages;
using BrimerelFisher.Foundation.Data;
using OleDbStandIn;
using Xunit;
using static AcquisitionService.Tests.TestEnvironment;

namespace AcquisitionService.Tests
{
    public class AcquisitionJobTests
    {
        /// <summary>
        /// What a client's AcquisitionMonitor hears, one line per callback.
        /// </summary>
        internal sealed class Heard : IDisposable
        {
            private readonly AcquisitionMonitor _monitor = new AcquisitionMonitor();
            private readonly List<string> _lines = new List<string>();

            public Heard()
            {
                _monitor.RunStateChanged += (s, e) => Add("state " + e.RunState.RunState);
                _monitor.RunEventNotify += (s, e) => Add("event " + e.RunEvent.RunEvent + (e.RunEvent.InstrumentMessage != null ? " " + e.RunEvent.InstrumentMessage.Message : ""));
                _monitor.DeviceStatusChanged += (s, e) => Add("device " + e.DeviceStatus.DeviceInfo.Name + " " + e.DeviceStatus.Status);
                _monitor.Paused += (s, e) => Add("paused");
                _monitor.Resumed += (s, e) => Add("resumed");
                Assert.True(_monitor.Connect(Acquisition, true));
            }

            public string[] Lines
            {
                get { lock (_lines) { return _lines.ToArray(); } }
            }

            public bool Has(string line)
            {
                return Lines.Any(l => l.StartsWith(line, StringComparison.Ordinal));
            }

            public int Count(string line)
            {
                return Lines.Count(l => l == line);
            }

            private void Add(string line)
            {
                lock (_lines) { _lines.Add(line); }
            }

            public void Dispose()
            {
                _monitor.Disconnect();
            }
        }

        internal static AcquisitionSample Sample(string method, string folder, int vial, double volume = 5)
        {
            return new AcquisitionSample(method, "Tray1:" + vial, volume) { RawFileName = "s" + vial, Path = folder, SampleName = "S" + vial };
        }

        internal static AcquisitionSequence Sequence(string folder, string finalFolder, bool startWhenReady, params AcquisitionSample[] samples)
        {
            var collection = new AcquisitionSampleCollection();
            foreach (AcquisitionSample sample in samples)
            {
                collection.Add(sample);
            }
            var parameters = new AcquisitionParameters("analyst", startWhenReady, DeviceOperatingMode.On, Devices, 1, "Tray1", null, null, null, finalFolder);
            return new AcquisitionSequence("Batch", collection, parameters, BracketType.None);
        }

        internal static bool Done(AcquisitionSequence sequence)
        {
            return WaitFor(() => !Acquisition.GetSequenceQueue(Instrument).Contains(sequence.Id) &&
                                 Acquisition.GetRunStateInfo(Instrument).RunState == RunState.Ready, 90);
        }

        [Fact]
        public void ASequenceOfThreeSamplesIsAcquiredRelocatedAndAudited()
        {
            Run(() =>
            {
                string folder = NewFolder(), final = NewFolder();
                string method = Method(folder, "run", "0.02");
                var sequence = Sequence(folder, final, true, Sample(method, folder, 1), Sample(method, folder, 2), Sample(method, folder, 3));
                using (var heard = new Heard())
                {
                    Assert.True(Acquisition.SubmitSequence(Instrument, sequence, false, false,
                        new CfrAuditData("analyst", "Ann Analyst", Environment.MachineName, "AcquisitionService.Tests", string.Empty, "job 1")));
                    Assert.True(Done(sequence));

                    Assert.Equal(new[] { "s1.raw", "s2.raw", "s3.raw" }, Directory.GetFiles(final).Select(Path.GetFileName).OrderBy(f => f));
                    Assert.Empty(Directory.GetFiles(folder, "*.raw"));
                    Assert.Equal(3, heard.Count("state Acquire"));
                    Assert.Equal(3, heard.Count("event RunCompleted"));
                    Assert.True(heard.Has("event SequenceComplete"));
                    Assert.True(heard.Has("device " + Devices[0] + " Running"));
                }
                Assert.True(WaitFor(() => AuditedFiles().Contains(Path.Combine(folder, "s3.raw"))));
                Assert.Contains(Path.Combine(folder, "Batch.sld"), AuditedFiles());
            });
        }

        [Fact]
        public void ARunIsPausedResumedStoppedAndAbortedItsSamplesChangedAndADeviceSetToStandby()
        {
            Run(() =>
            {
                string folder = NewFolder();
                string method = Method(folder, "long", "0.1");
                AcquisitionSample[] samples = { Sample(method, folder, 1), Sample(method, folder, 2), Sample(method, folder, 3) };
                var sequence = Sequence(folder, string.Empty, true, samples);
                using (var heard = new Heard())
                {
                    Assert.True(Acquisition.SubmitSequence(Instrument, sequence, false, false, null));
                    Assert.Equal(new[] { sequence.Id }, Acquisition.GetSequenceQueue(Instrument));
                    Assert.True(WaitFor(() => heard.Count("state Acquire") == 1));
                    Acquisition.Pause(Instrument);
                    Assert.True(Acquisition.IsPaused(Instrument));
                    Acquisition.Resume(Instrument);
                    Assert.False(Acquisition.IsPaused(Instrument));
                    Assert.True(WaitFor(() => heard.Has("paused") && heard.Has("resumed")));

                    Assert.True(Acquisition.InsertSample(Instrument, sequence.Id, 1, Sample(method, folder, 9)));
                    Assert.True(Acquisition.RemoveSample(Instrument, sequence.Id, samples[2].Id));
                    Assert.Equal(new[] { "S1", "S9", "S2" }, Acquisition.GetSequence(Instrument, sequence.Id).AcquisitionSamples.Cast<AcquisitionSample>().Select(x => x.SampleName));
                    Assert.Contains(Acquisition.GetDeviceStatus(Instrument), d => d.DeviceInfo.Name == Devices[0] && d.Status == DeviceStatus.Running);

                    // Stop ends the sample's run and holds the sequence; Resume goes on with the next.
                    Assert.True(WaitFor(() => heard.Count("state Acquire") == 2));
                    Assert.True(Acquisition.StopRun(Instrument));
                    Assert.True(WaitFor(() => Acquisition.IsPaused(Instrument) && heard.Has("state Abort")));
                    Assert.Equal(SequenceStatus.Running, Acquisition.GetSequenceStatus(Instrument, sequence.Id));
                    Acquisition.Resume(Instrument);
                    Assert.True(WaitFor(() => heard.Count("state Acquire") == 3));
                    // Removing the running sequence aborts it.
                    Assert.True(Acquisition.RemoveSequence(Instrument, sequence.Id));
                    Assert.True(Done(sequence));
                    Assert.Equal(2, heard.Count("state Abort"));
                    Assert.Equal(new[] { "s1.raw", "s2.raw", "s9.raw" }, Directory.GetFiles(folder, "*.raw").Select(Path.GetFileName).OrderBy(f => f));
                }
                Acquisition.SetDeviceOperatingMode(Instrument, Devices[0], DeviceOperatingMode.Standby);
                Assert.True(WaitFor(() => Acquisition.GetDeviceStatus(Instrument).Any(d => d.DeviceInfo.Name == Devices[0] && d.Status == DeviceStatus.Standby)));
                Assert.True(WaitFor(() => Acquisition.GetRunStateInfo(Instrument).RunState == RunState.PrepForRun));
            });
        }

        private sealed class LegacyMonitor : MarshalByRefObject, IAcquisitionServerMonitor
        {
            public readonly List<string> Lines = new List<string>();
            public override object InitializeLifetimeService() { return null; }
            public string Id { get; set; }
            public string ExitNotificationPath { get; set; }
            public void DisplayMessage(AdapterMonitorDisplayMessage message) { lock (Lines) Lines.Add("display " + message.MessageText); }
            public void Event(AdapterMonitorEventMessage message) { lock (Lines) Lines.Add("event " + message.Code + " " + message.SampleName); }
            public void MethodCheckFail(AdapterMonitorCheckFailMessage message) { lock (Lines) Lines.Add("check " + message.ErrorMessage); }
            public bool Has(string line) { lock (Lines) return Lines.Any(l => l.StartsWith(line, StringComparison.Ordinal)); }
        }

        [Fact]
        public void TheLegacyServerRunsARowRangeOfASequenceFileAndTellsItsMonitors()
        {
            Run(() =>
            {
                string folder = NewFolder();
                string good = Method(folder, "good", "0.02"), bad = Method(folder, "bad", null);
                Func<string, string, int, string> sequenceFile = (name, method, rows) =>
                {
                    string path = Path.Combine(folder, name + ".sld");
                    var writer = SequenceFileWriterFactory.CreateSequenceFileWriter(path, false);
                    for (int row = 1; row <= rows; row++)
                    {
                        writer.Samples.Add(new SampleInformation { RowNumber = row, SampleName = "L" + row, RawFileName = "l" + row, Path = folder,
                            InstrumentMethodFile = method, Vial = "Tray1:" + row, InjectionVolume = 5 });
                    }
                    Assert.True(writer.Save());
                    return path;
                };

                var channel = new TcpChannel(new System.Collections.Hashtable { { "name", "legacy-monitor" }, { "port", 0 }, { "machineName", "localhost" } },
                    null, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
                ChannelServices.RegisterChannel(channel, false);
                try
                {
                    var server = (IAcquisitionServer)Activator.GetObject(typeof(IAcquisitionServer),
                        BrimerelFisher.Foundation.Acquisition.AcquisitionService.GetUrl("localhost", "AcqServer"));
                    int client = server.GenerateNewClientId();
                    var monitor = new LegacyMonitor();
                    server.RegisterMonitor(monitor);
                    string[] devices;
                    server.GetDeviceNames(out devices);
                    Assert.Equal(new[] { "Stand-in MS", "Stand-in Autosampler" }, devices);

                    Assert.True(server.SubmitSequence(client, "Tests", "legacy", "analyst", sequenceFile("legacy", good, 4), 2, 3, false, true, "", "", "", "", false, false,
                        devices, devices[1], DeviceOperatingMode.On, null) > 0);
                    Assert.True(WaitFor(() => monitor.Has("event RunSampleFinished L3")));
                    Assert.Equal(new[] { "l2.raw", "l3.raw" }, Directory.GetFiles(folder, "*.raw").Select(Path.GetFileName).OrderBy(f => f));
                    Assert.True(monitor.Has("event RunSampleFinished L2"));

                    Assert.Equal(-3, server.SubmitSequence(client, "Tests", "legacy", "analyst", sequenceFile("bad", bad, 1), 1, 1, false, true, "", "", "", "", false, false,
                        devices, devices[1], DeviceOperatingMode.On, null));
                    Assert.True(WaitFor(() => monitor.Has("check Sequence Row #1") && monitor.Has("display Sequence Row #1")));
                    Assert.True(server.IsMonitorRegistered(monitor.Id));
                }
                finally
                {
                    ChannelServices.UnregisterChannel(channel);
                }
            });
        }

        [Fact]
        public void ASampleWhoseMethodFailsTheDevicesCheckIsRefused()
        {
            Run(() =>
            {
                string folder = NewFolder();
                var sequence = Sequence(folder, string.Empty, true, Sample(Method(folder, "bad", null), folder, 1));
                using (var heard = new Heard())
                {
                    Assert.False(Acquisition.SubmitSequence(Instrument, sequence, false, false, null));
                    Assert.True(WaitFor(() => heard.Lines.Any(l => l.StartsWith("event ProcessingMethodNotFound Sequence Row #1") &&
                                                                  l.Contains("Method is missing for the following device:" + Environment.NewLine + Devices[0]))));
                    Assert.Empty(Acquisition.GetSequenceQueue(Instrument));
                }
            });
        }

        private static string[] AuditedFiles()
        {
            var table = new DataTable();
            using (var connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CFRAudit.mdb")))
            using (var adapter = new OleDbDataAdapter("SELECT f.Path, f.File_name FROM File_tracking_log AS l INNER JOIN Xcalibur_files AS f ON l.File_id = f.File_id", connection))
            {
                connection.Open();
                adapter.Fill(table);
            }
            return table.Rows.Cast<DataRow>().Select(r => Path.Combine(Convert.ToString(r[0]), Convert.ToString(r[1]))).ToArray();
        }
    }
}
