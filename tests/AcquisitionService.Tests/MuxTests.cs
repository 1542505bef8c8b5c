using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Multiplexing;
using Xunit;
using static AcquisitionService.Tests.AcquisitionJobTests;
using static AcquisitionService.Tests.TestEnvironment;

namespace AcquisitionService.Tests
{
    public class MuxTests
    {
        [Fact]
        public void AMuxClientSubmitsTwoSamplesStartsEachAndHearsTheirCallbacks()
        {
            Run(() =>
            {
                string folder = NewFolder();
                string method = Method(folder, "run", "0.02");
                AcquisitionSample[] samples = { Sample(method, folder, 1), Sample(method, folder, 2) };
                var sequence = Sequence(folder, string.Empty, false, samples);
                var lines = new List<string>();
                var vi = new MuxViClient();
                vi.OnUserSubmissionEventHandler += (s, e) => { lock (lines) { lines.Add("submitted " + e.Sequence.Contains(sequence.Id.ToString())); } };
                vi.OnRunManagerStateChangeEventHandler += (s, e) => { lock (lines) { lines.Add("state " + e.RunManagerState); } };
                vi.OnSampleCompletionEventHandler += (s, e) => { lock (lines) { lines.Add("complete " + e.SampleId); } };
                Func<string, bool> heardMux = line => { lock (lines) { return lines.Contains(line); } };
                try
                {
                    using (var heard = new Heard())
                    {
                        // The service knows the mux client by its calls.
                        Assert.True(vi.Resume());
                        Assert.True(Acquisition.SubmitSequence(Instrument, sequence, false, false, null));
                        Assert.True(WaitFor(() => heardMux("submitted True")));
                        vi.SubmitSample(sequence.Id, samples[0].Id);
                        Assert.True(WaitFor(() => heardMux("state WaitForStartRun")));
                        Assert.True(vi.StartRun());
                        Assert.True(WaitFor(() => heardMux("complete " + samples[0].Id)));
                        vi.SubmitSample(sequence.Id, samples[1].Id);
                        Assert.True(vi.StartRun());
                        Assert.True(WaitFor(() => heardMux("complete " + samples[1].Id)));

                        Assert.Equal(new[] { "s1.raw", "s2.raw" }, Directory.GetFiles(folder, "*.raw").Select(Path.GetFileName).OrderBy(f => f));
                        lock (lines) { Assert.Equal(2, lines.Count(l => l == "state Acquire")); }
                        Assert.True(WaitFor(() => heard.Has("event SequenceComplete")));
                        // The last sample takes the sequence off the queue; that starts no new sequence.
                        Assert.Equal(1, heard.Count("event SequenceStart"));
                        Assert.True(vi.Resume());
                    }
                }
                finally
                {
                    vi.Close();
                }
            });
        }
    }
}
