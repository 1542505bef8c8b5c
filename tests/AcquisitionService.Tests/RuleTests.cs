using System.IO;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;
using Xunit;
using static AcquisitionService.Tests.AcquisitionJobTests;
using static AcquisitionService.Tests.TestEnvironment;

namespace AcquisitionService.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ASequenceNotStartedWhenReadyWaitsForAStartAndAPrioritySequenceQueuesAheadOfTheOthers()
        {
            Run(() =>
            {
                string folder = NewFolder();
                string method = Method(folder, "run", "0.02");
                var waiting = Sequence(folder, string.Empty, false, Sample(method, folder, 1));
                var normal = Sequence(folder, string.Empty, true, Sample(method, folder, 2));
                var priority = Sequence(folder, string.Empty, true, Sample(method, folder, 3));
                using (var heard = new Heard())
                {
                    Assert.True(Acquisition.SubmitSequence(Instrument, waiting, false, false, null));
                    Assert.True(WaitFor(() => heard.Has("state WaitForStartRun")));
                    Assert.True(Acquisition.SubmitSequence(Instrument, normal, false, false, null));
                    Assert.True(Acquisition.SubmitSequence(Instrument, priority, true, false, null));
                    Assert.Equal(new[] { waiting.Id, priority.Id, normal.Id }, Acquisition.GetSequenceQueue(Instrument));
                    Assert.False(heard.Has("state Acquire"));

                    Assert.True(Acquisition.RemoveSequence(Instrument, normal.Id));
                    Assert.True(Acquisition.RemoveSequence(Instrument, priority.Id));
                    Assert.True(Acquisition.StartRun(Instrument));
                    Assert.True(Done(waiting));
                    Assert.Equal(1, heard.Count("state Acquire"));
                    Assert.Equal(new[] { "s1.raw" }, Directory.GetFiles(folder, "*.raw").Select(Path.GetFileName));
                }
            });
        }

        [Fact]
        public void AVialOffTheTrayOrAVolumeOutsideTheAutosamplersLimitsIsRefused()
        {
            Run(() =>
            {
                string folder = NewFolder();
                string method = Method(folder, "run", "0.02");
                using (var heard = new Heard())
                {
                    Assert.False(Acquisition.SubmitSequence(Instrument, Sequence(folder, string.Empty, true, Sample(method, folder, 51)), false, false, null));
                    Assert.False(Acquisition.SubmitSequence(Instrument, Sequence(folder, string.Empty, true, Sample(method, folder, 1, 80)), false, false, null));
                    Assert.True(WaitFor(() => heard.Has("event InvalidVial") && heard.Has("event InvalidInjectionVolume")));
                    Assert.Empty(Acquisition.GetSequenceQueue(Instrument));
                }
            });
        }

        [Fact]
        public void ARawFileWhoseNameIsTakenInTheFinalFolderGetsAnotherName()
        {
            Run(() =>
            {
                string folder = NewFolder(), final = NewFolder();
                File.WriteAllText(Path.Combine(final, "s1.raw"), "earlier");
                var sequence = Sequence(folder, final, true, Sample(Method(folder, "run", "0.02"), folder, 1));
                Assert.True(Acquisition.SubmitSequence(Instrument, sequence, false, false, null));
                Assert.True(Done(sequence));
                Assert.True(WaitFor(() => Directory.GetFiles(final, "s1*.raw").Length == 2));
                Assert.Equal("earlier", File.ReadAllText(Path.Combine(final, "s1.raw")));
                Assert.Empty(Directory.GetFiles(folder, "*.raw"));
            });
        }
    }
}
