using System;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Extensions;
using BrimerelFisher.Foundation.IntamsExtensions;
using Xunit;

namespace Enterprise.Tests
{
    public class SequenceExtensionTests
    {
        private static void Complete(IExtension extension, TestServer server, string sampleName)
        {
            AcquisitionSample sample = server.Sequence.AcquisitionSamples.First(s => s.SampleName == sampleName);
            extension.SampleComplete("Instrument1", server.Sequence.Id, sample.Id);
        }

        private static IExtension Intams(TestServer server, string rules)
        {
            IExtension extension = new IntamsExtension("Batch", rules, "StandIn.IntamsProcessor", new[] { "MS" });
            extension.Initialize(null, server);
            extension.SequenceStart("Instrument1", server.Sequence.Id);
            return extension;
        }

        [Fact]
        public void TheProcessorsOperationsEditTheRunningSequenceAfterEachSample()
        {
            var server = new TestServer("S1", "S2", "S3", "S4", "S5");
            IExtension extension = Intams(server, "1: DUPROW 3 1\n1: MODIFY 4 Vial=1:9 Comment=moved\n3: DELETE 6\n3: INSERT 2 Name=Blank Vial=1:10");

            Complete(extension, server, "S1");
            Assert.Equal(new[] { "S1", "S3", "S2", "S3", "S4", "S5" }, server.Names);
            Assert.Equal("1:9", server.Sequence.AcquisitionSamples[3].Vial);
            Assert.NotEqual(server.Sequence.AcquisitionSamples[1].Id, server.Sequence.AcquisitionSamples[3].Id);

            Complete(extension, server, "S2");
            Assert.Equal(new[] { "S1", "Blank", "S3", "S2", "S3", "S4" }, server.Names);
            Assert.Equal("1:10", server.Sequence.AcquisitionSamples[1].Vial);
        }

        [Fact]
        public void OnlyExactCommandsAndRowsInsideTheSequenceAreApplied()
        {
            var server = new TestServer("S1", "S2", "S3", "S4");
            Complete(Intams(server, "1: delete 2\n1: MODIFY 9 Vial=1:9\n1: DELETE 3"), server, "S1");
            Assert.Equal(new[] { "S1", "S2", "S4" }, server.Names);
        }

        [Fact]
        public void TheLastRowCanBeModifiedAndARowInsertedAfterIt()
        {
            var server = new TestServer("S1", "S2", "S3");
            Complete(Intams(server, "1: MODIFY 3 Vial=1:9\n1: INSERT 4 Name=Blank"), server, "S1");
            Assert.Equal(new[] { "S1", "S2", "S3", "Blank" }, server.Names);
            Assert.Equal("1:9", server.Sequence.AcquisitionSamples[2].Vial);
        }

        [Fact]
        public void ThePlugInHandedToSubmitSequenceDuplicatesAndDeletesRowsAfterTheFirstSample()
        {
            var server = new TestServer("S1", "S2", "S3", "S4");
            Guid[] original = server.Sequence.AcquisitionSamples.Select(sample => sample.Id).ToArray();
            IExtension extension = new IntamsProcessorExtension();
            extension.Initialize(null, server);

            Complete(extension, server, "S1");
            Assert.Equal(new[] { "S1", "S3", "S2", "S4" }, server.Names);
            Assert.Equal(new[] { original[0], original[3] }, server.Sequence.AcquisitionSamples.Select(sample => sample.Id).Intersect(original));

            Complete(extension, server, "S2");
            Assert.Equal(new[] { "S1", "S3", "S2", "S4" }, server.Names);
        }
    }
}
