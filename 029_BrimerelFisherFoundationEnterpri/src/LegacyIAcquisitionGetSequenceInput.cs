/*
 * Data contract carrying one sequence id for a get-sequence request; Create deserializes it from
 * XML.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    [DataContract]
    internal class LegacyIAcquisitionGetSequenceInput
    {
        [DataMember]
        public Guid SequenceId { get; set; }

        public LegacyIAcquisitionGetSequenceInput(Guid sequenceId)
        {
            this.SequenceId = sequenceId;
        }
        public static LegacyIAcquisitionGetSequenceInput Create(string serializedWcfDataContract)
        {
            // A null or empty string returns null without attempting deserialization; any other
            // string goes to FromXml as it is.
            if (!string.IsNullOrEmpty(serializedWcfDataContract))
            {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionGetSequenceInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
