namespace BrimerelFisher.Foundation.Acquisition
{
    using System.ServiceModel;

    /// <summary>
    /// Response Service, the message is one way request and request is supposed to be immediately ack.
    /// </summary>
    [ServiceContract]
    public interface IAcquisitionServiceResponse
    {
        /// <summary>
        /// OnEvent to be accomplished
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="message"></param>
        [OperationContract(IsOneWay = true)]
        void OnEvent(string deviceName, string message);

        /// <summary>
        /// On request confirmed.
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="viExtensionMessage"></param>
        /// <param name="error"></param>
        [OperationContract(IsOneWay = true)]
        void OnRequestConfirmed(string requestId, string viExtensionMessage, ExceptionDetail error);
        /// <summary>
        /// To notify the requester XML message to a specific device in instrument
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="requestId"></param>
        /// <param name="message"></param>
        [OperationContract(IsOneWay = true)]
        void OnResponse(string deviceName, string requestId, string message);

        /// <summary>
        /// Response on Ping, need to be reviewed if device name is need. This method is going to be utilized to decide the service
        /// is still alive.
        /// </summary>
        /// <param name="deviceName"></param>
        [OperationContract(IsOneWay = true)]
        void OnPinged(string deviceName);
    }
}
