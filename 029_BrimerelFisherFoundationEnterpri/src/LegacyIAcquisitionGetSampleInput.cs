/*
 * Data contract carrying a sequence id and a sample id for a get-sample request, rebuilt from its
 * XML form by Create.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    [DataContract]
    internal class LegacyIAcquisitionGetSampleInput
    {
        [DataMember]
        public Guid SequenceId { get; set; }

        [DataMember]
        public Guid SampleId { get; set; }

        public LegacyIAcquisitionGetSampleInput(Guid sequenceId, Guid sampleId)
        {
            this.SequenceId = sequenceId;
            this.SampleId = sampleId;
        }
        public static LegacyIAcquisitionGetSampleInput Create(string serializedWcfDataContract)
        {
            // Null or empty input yields null instead of calling FromXml, so callers must handle a
            // null result.
            if (!string.IsNullOrEmpty(serializedWcfDataContract))
            {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionGetSampleInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
