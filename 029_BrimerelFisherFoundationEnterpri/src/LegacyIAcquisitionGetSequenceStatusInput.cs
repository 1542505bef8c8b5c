/*
 * Data contract carrying the sequence id whose status is requested, with a Create method that
 * deserializes it from XML.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    [DataContract]
    internal class LegacyIAcquisitionGetSequenceStatusInput
    {
        [DataMember]
        public Guid SequenceId { get; set; }

        public LegacyIAcquisitionGetSequenceStatusInput(Guid sequenceId)
        {
            this.SequenceId = sequenceId;
        }
        public static LegacyIAcquisitionGetSequenceStatusInput Create(string serializedWcfDataContract)
        {
            // Empty or null input produces null rather than an exception.
            if (!string.IsNullOrEmpty(serializedWcfDataContract))
            {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionGetSequenceStatusInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
