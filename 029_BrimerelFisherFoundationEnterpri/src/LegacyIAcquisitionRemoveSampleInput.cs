namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a request to remove a sample with identifier <see cref="SampleId"/> from
    /// the sequence with identifier <see cref="SequenceId"/>.
    /// </summary>
    [DataContract]
    internal class LegacyIAcquisitionRemoveSampleInput {

        /// <summary>
        /// Gets the identifier of the sequence from which the sample will be removed.
        /// </summary>
        [DataMember]
        public Guid SequenceId { get; set; }

        /// <summary>
        /// Gets the identifier of the sample that will be removed from a sequence.
        /// </summary>
        [DataMember]
        public Guid SampleId { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="LegacyIAcquisitionRemoveSampleInput"/> class.
        /// </summary>
        /// <param name="sequenceId">Identifier of the sequence to process.</param>
        /// <param name="sampleId">Identifier of the sample that will be removed from the sequence.</param>
        public LegacyIAcquisitionRemoveSampleInput(Guid sequenceId, Guid sampleId) {
            // The data contract serializer never runs this constructor, so anything set only here
            // is absent on objects built by Create.
            this.SequenceId = sequenceId;
            this.SampleId = sampleId;
        }

        /// <summary>
        /// Attempts to creates an instance of type <see cref="LegacyIAcquisitionRemoveSampleInput"/> from data contract serialized
        /// to Xml representation.
        /// </summary>
        /// <param name="serializedWcfDataContract">Serialized representation of <see cref="LegacyIAcquisitionRemoveSampleInput"/>.</param>
        /// <returns>The newly created instance of the <see cref="LegacyIAcquisitionRemoveSampleInput"/> class, or a null reference if 
        /// <paramref name="serializedWcfDataContract"/> does not represent a valid <see cref="LegacyIAcquisitionRemoveSampleInput"/>.</returns>
        public static LegacyIAcquisitionRemoveSampleInput Create(string serializedWcfDataContract) {
            // Both null and empty input return null without calling the serializer, so callers
            // must check for null either way.
            if (!String.IsNullOrEmpty(serializedWcfDataContract)) {
                // Any failure inside FromXml on non-empty input is not caught here and reaches the
                // caller.
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionRemoveSampleInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
