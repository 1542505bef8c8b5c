namespace BrimerelFisher.Foundation.Enterprise.Client {
    using BrimerelFisher.Foundation.Acquisition;
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Service callback operations for WcfDataAcquisitionResponse client.
    /// </summary>
    [ServiceContract]
    public interface IDataAcquisitionResponse {

        /// <summary>
        /// Receive a notification from the data system.
        /// </summary>
        /// <param name="peerType">Type of the peer that sent the notification.</param>
        /// <param name="compressedVIExtensionMessage">Source message sent by the peer</param>
        /// <param name="error">Error to be sent to the client</param>
        [OperationContract(IsOneWay = true)]
        void OnEvent(string peerType, string compressedVIExtensionMessage, System.ServiceModel.ExceptionDetail error);

        /// <summary>
        /// A confirmation has been received of the identification assigned to a request.
        /// This identification must be used to associate the peer's responses to the
        /// original request.
        /// </summary>
        /// <param name="requestId">The identification assigned to the request.</param>
        /// <param name="viExtensionMessage">A messaging object that provides information
        /// relative to an exchange between two parties (peers).</param>
        /// <param name="error">An exception thrown by the service.</param>

        [OperationContract(IsOneWay = true)]
        void OnRequestConfirmed(string requestId, string viExtensionMessage, System.ServiceModel.ExceptionDetail error);

        /// <summary>
        /// Represents a response to the request made by this service.
        /// </summary>
        /// <param name="peerType">Type of the peer that sent the response.</param>
        /// <param name="requestId">The identification assigned to the request.</param>
        /// <param name="compressedVIExtensionMessage">Source message sent by the peer</param>
        /// <param name="error">An exception thrown by the service.</param>
        [OperationContract(IsOneWay = true)]
        void OnResponseReceived(string peerType, string requestId, string compressedVIExtensionMessage, System.ServiceModel.ExceptionDetail error);

        /// <summary>
        /// Notifies the client code that a the communication channel has become inoperable due to
        /// a communication channel, or service exception.
        /// </summary>
        /// <param name="clientId">The previously assigned (<see cref="DataAcquisitionRequestOperation.Register"/>)
        /// identifier of the client used to register itself.</param>
        /// <param name="error">An exception thrown by the WCF service.</param>
        [OperationContract(IsOneWay = true)]
        void OnUnregisetered(string clientId, System.ServiceModel.ExceptionDetail error);

        /// <summary>
        /// Notifies the client code that a communication channel has been successfully established with a service.
        /// </summary>
        /// <param name="clientId">The previously assigned (<see cref="DataAcquisitionRequestOperation.Register"/>)
        /// identifier of the client used to register itself.</param>
        /// <param name="error"> the error occurs while communicate.</param>
        [OperationContract(IsOneWay = true)]
        void OnRegisetered(string clientId, System.ServiceModel.ExceptionDetail error);


        /// <summary>
        /// Notifies the client code that a communication channel has been successfully established with a service.
        /// </summary>
        /// <param name="clientId">The previously assigned (<see cref="DataAcquisitionRequestOperation.Register"/>)
        /// identifier of the client used to register itself.</param>
        [OperationContract(IsOneWay = true)]
        void OnPinged(string clientId);


        /// <summary>
        /// Notifies the client code that a Enterprise Supported Service has been changed.
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="availability">Whether or not the Enterprise Supported Service is available in the iLink3 non-X</param>
        [OperationContract(IsOneWay = true)]
        void OnEnterpriseSupportedServiceAvailabilityChanged(EnterpriseSupportedService service, bool availability);
    }
}
