namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a request to remove a sequence with identifier <see cref="SequenceId"/>.
    /// </summary>
    [DataContract]
    internal class LegacyIAcquisitionRemoveSequenceInput {

        /// <summary>
        /// Gets the identifier of the sequence that will be removed.
        /// </summary>
        [DataMember]
        public Guid SequenceId { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="LegacyIAcquisitionRemoveSequenceInput"/> class.
        /// </summary>
        /// <param name="sequenceId">Identifier of the sequences that will be removed.</param>
        public LegacyIAcquisitionRemoveSequenceInput(Guid sequenceId) {
            // Skipped on deserialization, where SequenceId comes from the XML or stays Guid.Empty
            // if the element is absent.
            this.SequenceId = sequenceId;
        }

        /// <summary>
        /// Attempts to creates an instance of type <see cref="LegacyIAcquisitionRemoveSequenceInput"/> from data contract serialized
        /// to Xml representation.
        /// </summary>
        /// <param name="serializedWcfDataContract">Serialized representation of <see cref="LegacyIAcquisitionRemoveSequenceInput"/>.</param>
        /// <returns>The newly created instance of the <see cref="LegacyIAcquisitionRemoveSequenceInput"/> class, or a null reference if 
        /// <paramref name="serializedWcfDataContract"/> does not represent a valid <see cref="LegacyIAcquisitionRemoveSequenceInput"/>.</returns>
        public static LegacyIAcquisitionRemoveSequenceInput Create(string serializedWcfDataContract) {
            // Null and empty strings both give null, with no exception.
            if (!String.IsNullOrEmpty(serializedWcfDataContract)) {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionRemoveSequenceInput>(serializedWcfDataContract);
            }
            return null;
        }
    }
}
