namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents a request to submit a sequence.
    /// </summary>
    [DataContract]
    internal class LegacyIAcquisitionSubmitSequenceInput {

        /// <summary>
        /// Gets an XML serialized sequence with discrete (<see cref="BrimerelFisher.Foundation.Acquisition.IConfigurationSequence"/>) or
        /// continuous (<see cref="BrimerelFisher.Foundation.Acquisition.IContinuousSequence"/>) responsibilities.
        /// </summary>
        [DataMember]
        public string SerializedSequenceDataContract { get; set; }

        /// <summary>
        /// Gets an XML serialized Compliance Audit data (<see cref="BrimerelFisher.Foundation.Acquisition.CfrAuditData"/>).
        /// </summary>
        [DataMember]
        public string SerializedCfrAuditData { get; set; }

        /// <summary>
        /// Determines whether the sequence has a high priority.
        /// </summary>
        [DataMember]
        public bool IsHighPriority { get; set; }

        /// <summary>
        /// Determines whether the currently logged in user must be the same as the user assigned to the sequence.
        /// </summary>
        [DataMember]
        public bool EnforceUser { get; set; }


        /// <summary>
        /// Creates a new instance of the  <see cref="LegacyIAcquisitionSubmitSequenceInput"/> class.
        /// </summary>
        /// <param name="serializedSequenceDataContract">Serialized sequence data (<see cref="BrimerelFisher.Foundation.Acquisition.IConfigurationSequence"/> 
        /// or <see cref="BrimerelFisher.Foundation.Acquisition.IContinuousSequence"/>.</param>
        /// <param name="serializedCfrAuditData">Serialized Compliance Audit data (<see cref="BrimerelFisher.Foundation.Acquisition.CfrAuditData"/>).</param>
        /// <param name="isHighPriority">Determines whether the sequence will be placed in the device specific priority queue.</param>
        /// <param name="enforceUser">Determines whether the sequence can be enforced if it is a Device Specific 
        /// sequence and that the calling user differs from the assigned user.</param>
        public LegacyIAcquisitionSubmitSequenceInput(string serializedSequenceDataContract, string serializedCfrAuditData, bool isHighPriority, bool enforceUser) {
            // Both strings are kept as already-serialized XML and are not parsed or checked here,
            // so a malformed sequence is only detected by the receiver.
            this.SerializedSequenceDataContract = serializedSequenceDataContract;
            this.SerializedCfrAuditData = serializedCfrAuditData;
            // The two flags go out exactly as given; nothing here ties them to the sequence
            // content.
            this.IsHighPriority = isHighPriority;
            this.EnforceUser = enforceUser;
        }

        /// <summary>
        /// Attempts to creates an instance of type <see cref="LegacyIAcquisitionSubmitSequenceInput"/> from data contract serialized
        /// to Xml representation.
        /// </summary>
        /// <param name="serializedWcfDataContract">Serialized representation of <see cref="LegacyIAcquisitionSubmitSequenceInput"/>.</param>
        /// <returns>The newly created instance of the <see cref="LegacyIAcquisitionSubmitSequenceInput"/> class, or a null reference if 
        /// <paramref name="serializedWcfDataContract"/> does not represent a valid <see cref="LegacyIAcquisitionSubmitSequenceInput"/>.</returns>
        public static LegacyIAcquisitionSubmitSequenceInput Create(string serializedWcfDataContract) {
            // Null or empty input returns null, so a missing payload cannot be told apart from a
            // failed parse by the return value.
            if (!String.IsNullOrEmpty(serializedWcfDataContract)) {
                return DataContractSerializationHelper.FromXml<LegacyIAcquisitionSubmitSequenceInput>(serializedWcfDataContract);
            }
            return null;
        }


    }
}
