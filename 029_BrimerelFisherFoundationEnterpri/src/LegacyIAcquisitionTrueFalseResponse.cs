namespace BrimerelFisher.Foundation.Enterprise.Client {
    using System.Runtime.Serialization;

    /// <summary>
    /// Returns a true/false quality of a given service.
    /// </summary>
    [DataContract]
    internal class LegacyIAcquisitionTrueFalseResponse {

        /// <summary>
        /// Gets whether or not the quality is true
        /// </summary>
        [DataMember]
        public bool IsTrue { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="LegacyIAcquisitionTrueFalseResponse"/> class.
        /// </summary>
        /// <param name="isTrue">True/false value depending if quality is true.</param>
        public LegacyIAcquisitionTrueFalseResponse(bool isTrue) {
            // This type has no Create method, so it is only built through this constructor and
            // read back by the serializer.
            this.IsTrue = isTrue;
        }
    }
}
