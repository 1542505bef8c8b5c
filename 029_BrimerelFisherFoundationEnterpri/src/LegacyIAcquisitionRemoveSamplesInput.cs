namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a request to remove a set of samples identified by a list of sample identifiers <see cref="SampleIds"/> from 
    /// the sequence with identifier <see cref="SequenceId"/>.
    /// </summary>
    [DataContract]
    internal class LegacyIAcquisitionRemoveSamplesInput {

        /// <summary>
        /// Gets the ordered list of samples to be removed from the sequence.
        /// </summary>
        [DataMember]
        public List<Guid> SampleIds { get; set; }

        /// <summary>
        /// Gets the identifier of the sequence from which the samples will be removed.
        /// </summary>
        [DataMember]
        public Guid SequenceId { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="LegacyIAcquisitionRemoveSamplesInput"/> class.
        /// </summary>
        /// <param name="sequenceId">Identifier of the sequence to process.</param>
        /// <param name="sampleIds">List of identifiers of the samples being removed.</param>
        public LegacyIAcquisitionRemoveSamplesInput(Guid sequenceId, List<Guid> sampleIds) {
            // The list is stored by reference, so later changes to the caller's list show up in
            // this request.
            this.SequenceId = sequenceId;
            this.SampleIds = sampleIds;
        }

        /// <summary>
        /// Attempts to creates an instance of type <see cref="LegacyIAcquisitionRemoveSamplesInput"/> from data contract serialized
        /// to Xml representation.
        /// </summary>
        /// <param name="serializedWcfDataContract">Serialized representation of <see cref="LegacyIAcquisitionRemoveSamplesInput"/>.</param>
        /// <returns>The newly created instance of the <see cref="LegacyIAcquisitionRemoveSamplesInput"/> class, or a null reference if 
        /// <paramref name="serializedWcfDataContract"/> does not represent a valid <see cref="LegacyIAcquisitionRemoveSamplesInput"/>.</returns>
        public static LegacyIAcquisitionRemoveSamplesInput Create(string serializedWcfDataContract) {
            // Null or empty input returns null before any deserialization is attempted.
            if (!String.IsNullOrEmpty(serializedWcfDataContract)) {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionRemoveSamplesInput>(serializedWcfDataContract);
            }
            return null;
        }

        /// <summary>
        /// Runs after the data contract serializer fills the members, which bypasses the
        /// constructor; this is the only point that normalizes deserialized data.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context) {
            Initialize();
        }

        /// <summary>
        /// Only deserialized instances pass through here, so an instance built by the constructor
        /// with a null list keeps SampleIds null.
        /// </summary>
        void Initialize() {
            // If no samples were passed to the service, SampleIds will be null. 
            // Replace with an empty list since that's semantically more meaningful.
            if (SampleIds == null) {
                SampleIds = new List<Guid>();
            }
        }
    }
}
