/*
 * Data contract for inserting a sample: the target sequence id, the index to insert at and the
 * sample itself as a string, rebuilt from XML by Create.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    [DataContract]
    internal class LegacyIAcquisitionInsertSampleInput
    {
        [DataMember]
        public Guid SequenceId { get; set; }

        [DataMember]
        public int SampleIndex { get; set; }

        [DataMember]
        public string AcquisitionSample { get; set; }

        public LegacyIAcquisitionInsertSampleInput(Guid sequenceId, int sampleIndex,string acquisitionSample)
        {
            this.SequenceId = sequenceId;
            // The index is stored as given; no range check happens here.
            this.SampleIndex = sampleIndex;
            this.AcquisitionSample = acquisitionSample;
        }
        public static LegacyIAcquisitionInsertSampleInput Create(string serializedWcfDataContract)
        {
            if (!string.IsNullOrEmpty(serializedWcfDataContract))
            {
                // Only non-empty strings reach FromXml; others return null.
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionInsertSampleInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
