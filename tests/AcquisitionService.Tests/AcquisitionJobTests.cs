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
        private sealed class Heard : IDisposable
        {
            private readonly AcquisitionMonitor _monitor = new AcquisitionMonitor();
            private readonly List<string> _lines = new List<string>();

            public Heard()
            {
                _monitor.RunStateChanged += (s, e) => Add("state " + e.RunState.RunState);
                _monitor.RunEventNotify += (s, e) => Add("event " + e.RunEvent.RunEvent + (e.RunEvent.InstrumentMessage != null ? " " + e.RunEvent.InstrumentMessage.Message : ""));
                _monitor.DeviceStatusChanged += (s, e) => Add("device " + e.DeviceStatus.DeviceInfo.Name + " " + e.DeviceStatus.Status);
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

        private static AcquisitionSample Sample(string method, string folder, int vial, double volume = 5)
        {
            return new AcquisitionSample(method, "Tray1:" + vial, volume) { RawFileName = "s" + vial, Path = folder, SampleName = "S" + vial };
        }

        private static AcquisitionSequence Sequence(string folder, string finalFolder, bool startWhenReady, params AcquisitionSample[] samples)
        {
            var collection = new AcquisitionSampleCollection();
            foreach (AcquisitionSample sample in samples)
            {
                collection.Add(sample);
            }
            var parameters = new AcquisitionParameters("analyst", startWhenReady, DeviceOperatingMode.On, Devices, 1, "Tray1", null, null, null, finalFolder);
            return new AcquisitionSequence("Batch", collection, parameters, BracketType.None);
        }

        private static bool Done(AcquisitionSequence sequence)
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
