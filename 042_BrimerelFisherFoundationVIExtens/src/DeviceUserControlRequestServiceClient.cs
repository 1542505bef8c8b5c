using System;
using System.ServiceModel;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{

    /// <summary>
    /// Represents a client class for <see cref="IDeviceUserControlRequest"/>.
    /// </summary>
    public class DeviceUserControlRequestServiceProxy : DeviceUserControlRequestClientBase
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUserControlRequestServiceProxy"/> class.
        /// </summary>
        /// <param name="responseAddress">The response address.</param>
        public DeviceUserControlRequestServiceProxy(string responseAddress)
            : base(responseAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUserControlRequestServiceProxy"/> class.
        /// </summary>
        /// <param name="responseAddress">The response address.</param>
        /// <param name="endpointName">Name of the endpoint.</param>
        public DeviceUserControlRequestServiceProxy(string responseAddress, string endpointName)
            : base(responseAddress, endpointName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUserControlRequestServiceProxy"/> class.
        /// </summary>
        /// <param name="responseAddress">The response address.</param>
        /// <param name="endpointName">Name of the endpoint.</param>
        /// <param name="remoteAddress">Remote address.</param>
        public DeviceUserControlRequestServiceProxy(string responseAddress, string endpointName, string remoteAddress)
            : base(responseAddress, endpointName, remoteAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUserControlRequestServiceProxy"/> class.
        /// </summary>
        /// <param name="responseAddress">The response address.</param>
        /// <param name="endpointName">Name of the endpoint.</param>
        /// <param name="remoteAddress">Remote address.</param>
        public DeviceUserControlRequestServiceProxy(string responseAddress, string endpointName, EndpointAddress remoteAddress)
            : base(responseAddress, endpointName, remoteAddress)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUserControlRequestServiceProxy"/> class.
        /// </summary>
        /// <param name="responseAddress">The response address.</param>
        /// <param name="binding">The binding.</param>
        /// <param name="remoteAddress">The remote address.</param>
        public DeviceUserControlRequestServiceProxy(string responseAddress, System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(responseAddress, binding, remoteAddress)
        {
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Generates the request id.
        /// </summary>
        /// <returns>Request id.</returns>
        protected virtual string GenerateRequestId()
        {
            // Callers key pending requests by this value, so an override must return a distinct id
            // for every call; a repeat makes the container's dictionary Add throw.
            return Guid.NewGuid().ToString();
        }
        #endregion

        #region Services Functions
        /// <summary>
        /// Registers the specified user controls container identifier.
        /// </summary>
        /// <param name="userControlsContainerIdentifier">The user controls container identifier.</param>
        /// <returns></returns>
        public string Register(string userControlsContainerIdentifier)
        {
            // A fresh OperationContextScope on the inner channel ties the ResponseContext set
            // below to this call's operation context. The scope is disposed once the send returns.
            // Every service function repeats this pattern.
            using (new OperationContextScope(InnerChannel))
            {
                string requestId = GenerateRequestId();
                // Pairs the reply queue address with a new request id. Replies carry this id back,
                // and the container matches them against the value returned here, so the caller
                // must keep it to recognise the reply.
                var responseContext = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = responseContext;
                base.Register(userControlsContainerIdentifier);
                // This is the same id generated above, read back from the context that travelled
                // with the call.
                return responseContext.RequestId;
            }
        }

        /// <summary>
        /// Unregisters the specified user controls container identifier.
        /// </summary>
        /// <param name="userControlsContainerIdentifier">The user controls container identifier.</param>
        /// <returns></returns>
        public string Unregister(string userControlsContainerIdentifier)
        {
            // A new request id is generated even for unregistering, so each call gets its own
            // response context.
            using (new OperationContextScope(InnerChannel))
            {
                string requestId = GenerateRequestId();
                var responseContext = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = responseContext;
                base.Unregister(userControlsContainerIdentifier);
                return responseContext.RequestId;
            }
        }

        /// <summary>
        /// Validates the user controls.
        /// </summary>
        /// <param name="userControlAssemblySignature">The user interface assembly signature.</param>
        /// <returns></returns>
        public string ValidateUserControls(UserControlAssemblySignature[] userControlAssemblySignature)
        {
            using (new OperationContextScope(InnerChannel))
            {
                string requestId = GenerateRequestId();
                var responseContext = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = responseContext;
                base.ValidateUserControls(userControlAssemblySignature);
                return responseContext.RequestId;
            }
        }

        /// <summary>
        /// Requests the server user control signature list.
        /// </summary>
        /// <returns></returns>
        public string RequestServerUserControlSignatureList()
        {
            // Called once by the container after registration to learn which panels the server
            // offers.
            using (new OperationContextScope(InnerChannel))
            {
                string requestId = GenerateRequestId();
                var responseContext = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = responseContext;
                base.RequestServerUserControlSignatureList();
                return responseContext.RequestId;
            }
        }

        /// <summary>
        /// Requests the device user controls.
        /// </summary>
        /// <param name="userControlIdentifiers">The user control identifiers.</param>
        /// <returns></returns>
        public string RequestDeviceUserControlsDownload(string[] userControlIdentifiers)
        {
            using (new OperationContextScope(InnerChannel))
            {
                string requestId = GenerateRequestId();
                var responseContext = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = responseContext;
                // The id returned here is not what the download-completed callback is matched
                // against; the container accepts any completed download without checking it.
                base.RequestDeviceUserControlsDownload(userControlIdentifiers);
                return responseContext.RequestId;
            }
        }

        /// <summary>
        /// Requests the specified user control identifier.
        /// </summary>
        /// <param name="userControlIdentifier">The user control identifier.</param>
        /// <param name="eventMessage">The event message.</param>
        /// <returns></returns>
        public string Request(string userControlIdentifier, string eventMessage)
        {
            // For committed panel values, eventMessage is the value the user committed. The
            // container records the returned id under the panel's identifier.
            using (new OperationContextScope(InnerChannel))
            {
                string requestId = GenerateRequestId();
                var responseContext = new ResponseContext(ResponseAddress, requestId);
                ResponseContext.Current = responseContext;
                base.Request(userControlIdentifier, eventMessage);
                return responseContext.RequestId;
            }
        }
        #endregion
    }
}
