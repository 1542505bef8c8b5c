namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System.ServiceModel;

    /// <summary>
    /// Service operations for the WcfDataAcquisitionRequest client.
    /// </summary>
    [ServiceContract]
    public interface IDataAcquisitionRequest {

        /// <summary>
        /// Requests that the spectrometer computer send its status information
        /// to a receiver computer or terminal.
        /// </summary>
        /// <param name="applicationId">The identification that was
        /// assigned to the sending client during the Register operation.
        /// This identifies the source originator of the request.</param>
        /// <param name="addressees">Target entities to receive the request.</param>
        /// <param name="requestMessage">Context of the request, represented as a VIExtensionMessage.</param>
        [OperationContract(IsOneWay = true)]
        void Request(string applicationId, string[] addressees, string requestMessage);


        /// <summary>
        /// Registers the service with a unique identification. 
        /// </summary>
        /// <param name="entityId">An identification that must remain unique while the service
        /// is executing. This can be used to obtain information from the service.</param>
        /// <param name="isEntityModeParticipant">True if the client being registered is a NET (iLink3.5x) client, false otherwise.</param>
        [OperationContract(IsOneWay = true)]
        void Register(string entityId, bool isEntityModeParticipant);


        /// <summary>
        /// Closes the communication channel and removes the communication resource
        /// of a previously registered client.
        /// </summary>
        /// <param name="applicationId">The identification to unregister.</param>
        [OperationContract(IsOneWay = true)]
        void Unregister(string applicationId);

        /// <summary>
        /// Send a log item to the log service
        /// </summary>
        /// <param name="xmlMessage">VIExtensionMessage for LogServer in xml string</param>
        /// <param name="severity">An enumeration representing the severity of the log item.</param>
        [OperationContract(IsOneWay = true)]
        void WriteLog(Severity severity, string xmlMessage);

        /// <summary>
        /// Pings the service that was called.  Will call back with OnPinged.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Ping();
    }
}
