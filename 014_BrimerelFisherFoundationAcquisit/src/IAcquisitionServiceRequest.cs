namespace BrimerelFisher.Foundation.Acquisition
{
    using System.ServiceModel;

    /// <summary>
    /// Requested Service, the message is one way request and request is supposed to be immediately ack.
    /// </summary>
    [ServiceContract]
    public interface IAcquisitionServiceRequest
    {
        /// <summary>
        /// XML formatted messge to a specific device in instrument
        /// </summary>
        /// <returns></returns>
        [OperationContract(IsOneWay = true)]
        void Request(string deviceName, string requestMessage);

        /// <summary>
        /// Check if server connection is alive
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Ping();
    }
}
