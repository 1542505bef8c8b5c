using System.ServiceModel;
using System.ServiceModel.Channels;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Class to wrap the endpoint selected in the DeviceUserControlRequest service client
    /// </summary>
    public class DeviceUserControlRequestClientBase : ClientBase<IDeviceUserControlRequest>, IDeviceUserControlRequest
    {
        /// <summary>
        /// Virtual instrument's address from which this client is being used
        /// </summary>
        public readonly string ResponseAddress;

        /// <summary>
        /// Leaves endpoint selection to ClientBase, which reads the single client endpoint for
        /// IDeviceUserControlRequest from the application configuration.
        /// </summary>
        protected DeviceUserControlRequestClientBase(string responseAddress)
        {
            // ResponseAddress is readonly, so each constructor must set it; it is stored as given,
            // with no null or format check.
            ResponseAddress = responseAddress;
        }

        protected DeviceUserControlRequestClientBase(string responseAddress, string endpointName)
            : base(endpointName)
        {
            ResponseAddress = responseAddress;
        }

        protected DeviceUserControlRequestClientBase(string responseAddress, string endpointName, string remoteAddress)
            : base(endpointName, remoteAddress)
        {
            ResponseAddress = responseAddress;
        }

        /// <summary>
        /// The remote address given here replaces the address of the named configured endpoint,
        /// while its binding and behaviors still come from configuration.
        /// </summary>
        protected DeviceUserControlRequestClientBase(string responseAddress, string endpointName, EndpointAddress remoteAddress)
            : base(endpointName, remoteAddress)
        {
            ResponseAddress = responseAddress;
        }

        /// <summary>
        /// This constructor uses no configuration file, so the binding and address must be complete
        /// in code.
        /// </summary>
        protected DeviceUserControlRequestClientBase(string responseAddress, Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
            ResponseAddress = responseAddress;
        }
        
        /// <summary>
        /// Request the execution of processing on the managed side of device specific user controls.
        /// </summary>
        /// <param name="userControlIdentifier"> Identifier of the device specific user control config collection upon which request will execute. </param>
        /// <param name="requestMessage">Request string. Format arbitrary left to the user control designer XML, JSON, etc.</param>
        public void Request(string userControlIdentifier, string requestMessage)
        {
            // Every method forwards to Channel without catching anything, so communication faults
            // and a closed or faulted channel surface to the caller.
            Channel.Request(userControlIdentifier, requestMessage);
        }
        
        public void ValidateUserControls(UserControlAssemblySignature[] userControlAssemblySignature)
        {
            // The signature array passes to the service as given; an empty or null array is not
            // rejected here.
            Channel.ValidateUserControls(userControlAssemblySignature);
        }

        public void RequestServerUserControlSignatureList()
        {
            Channel.RequestServerUserControlSignatureList();
        }

        public void PublishEvent(string userControlIdentifier, string eventMessage)
        {
            Channel.PublishEvent(userControlIdentifier, eventMessage);
        }

        public void RequestDeviceUserControlsDownload(string[] userControlIdentifiers)
        {
            Channel.RequestDeviceUserControlsDownload(userControlIdentifiers);
        }

        public void Register(string userControlsContainerIdentifier)
        {
            Channel.Register(userControlsContainerIdentifier);
        }

        public void Unregister(string userControlsContainerIdentifier)
        {
            Channel.Unregister(userControlsContainerIdentifier);
        }
    }
}
