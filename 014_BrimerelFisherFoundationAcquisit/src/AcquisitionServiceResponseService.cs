using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// This is the response service that the AM will invoke to notify the client of events, requests confirmed from 
    /// AM, or response from other clients. This is a singleton service instance.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AcquisitionServiceResponseService : NetMsmqBindingHelper, IAcquisitionServiceResponse
    {
        /// <summary>
        /// Fires when the AM publishes a message that a request is received by the AM
        /// </summary>
        public static event EventHandlerTemplate<Guid> RequestConfirmed = delegate { };

        /// <summary>
        /// Fires when the AM publishes a message that a request is received erroneously by the AM
        /// </summary>
        public static event EventHandlerTemplate<Guid, string, string> RequestError = delegate { };

        /// <summary>
        /// Fires when the AM publishes an event.
        /// </summary>
        public static event EventHandlerTemplate<string, string> EventRaised = delegate { };

        /// <summary>
        /// Fires when when the AM publishes response from any responder
        /// </summary>
        public static event EventHandlerTemplate<string, Guid, string> ResponseRaised = delegate { };

        /// <summary>
        /// AM invokes this method every time it publishes an event.
        /// This method will spawn a thread to invoke th events assigned to kickoff the scripts.
        /// This is because there are some scripts which may take long to execute, which may cause
        /// the AM to block.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="message"></param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnEvent(string deviceName, string message)
        {
            // Events with an empty device name or message are dropped before any handler runs.
            if (string.IsNullOrEmpty(deviceName) || string.IsNullOrEmpty(message))
                return;

            // Spawn a new thread so that client's response
            // to the event will not block AM
            if (EventRaised != null)
                ThreadPool.QueueUserWorkItem(OnEventThread, new OnEventToThreadTransferObject(deviceName, message));
        }

        /// <summary>
        /// AM invokes this method every time it publishes a request confirmation
        /// </summary>
        /// <param name="requestId"></param>
        /// <param name="viExtensionMessage"></param>
        /// <param name="error"></param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnRequestConfirmed(string requestId, string viExtensionMessage, ExceptionDetail error)
        {
            // Entry, error and exit are traced. A normal run logs the exit twice, once inside the
            // try and once in the finally.
            string callingMethod = MethodBase.GetCurrentMethod().ToString();
            Tracing.WriteLine(Tracing.Severity.Info, callingMethod, " - ENTERING");
            try
            {
                // A null or empty id returns quietly. The finally still traces the exit.
                if (string.IsNullOrEmpty(requestId))
                    return;

                // A malformed id makes the Guid constructor throw, and the catch below only logs
                // it. The empty Guid is ignored here rather than raised.
                if (Guid.Empty == new Guid(requestId))
                    return;

                // A null error means the request was confirmed. Otherwise subscribers get the
                // request id, the extension message and the error text.
                if (error == null)
                {
                    if (RequestConfirmed != null)
                        RequestConfirmed(new Guid(requestId));
                }
                else
                {
                    if (RequestError != null)
                        RequestError(new Guid(requestId), viExtensionMessage, error.Message);
                }

                Tracing.WriteLine(Tracing.Severity.Info, callingMethod, "- EXIT");
            }
            catch (Exception e)
            {
                Tracing.WriteLine(Tracing.Severity.Error, callingMethod, e.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Info, callingMethod, " - EXIT");
            }
        }

        /// <summary>
        /// This method is invoked by AM when AM publishes any other responses from other clients
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="requestId"></param>
        /// <param name="message"></param>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void OnResponse(string deviceName, string requestId, string message)
        {
            string callingMethod = MethodBase.GetCurrentMethod().ToString();
            Tracing.WriteLine(Tracing.Severity.Info, callingMethod, " - CALLED");
            // Unlike the other handlers, this one has no guard or catch. A null or malformed
            // requestId throws back into the service call, and subscribers run on the calling
            // thread.
            if (ResponseRaised != null)
                ResponseRaised(deviceName, new Guid(requestId), message);
        }

        /// <summary>
        /// AM the invokes this every time it publishes a ping
        /// </summary>
        /// <param name="deviceName"></param>
        public void OnPinged(string deviceName)
        {
        }

        /// <summary>
        /// Thread function from OnEvent
        /// </summary>
        /// <param name="forTransfer"></param>
        public void OnEventThread(Object forTransfer)
        {
            // This is the work item queued by OnEvent. Exceptions are logged, not rethrown,
            // because nothing on a pool thread would catch them.
            string callingMethod = MethodBase.GetCurrentMethod().ToString();
            Tracing.WriteLine(Tracing.Severity.Info, callingMethod, " - ENTERING");
            try
            {
                // The state object must be an OnEventToThreadTransferObject. Anything else is
                // reported through the catch as bad data.
                OnEventToThreadTransferObject eventToThread = forTransfer as OnEventToThreadTransferObject;
                if (eventToThread != null)
                    EventRaised(eventToThread.DeviceName, eventToThread.Message);
                else
                    throw new ApplicationException("Bad data object transferred.");
            }
            catch (Exception e)
            {
                Tracing.WriteLine(Tracing.Severity.Error, callingMethod, e.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Info, callingMethod, " - EXIT");
            }
        }

        /// <summary>
        /// The class defines the parameters used when an event/raised is published by the AM
        /// </summary>
        private class OnEventToThreadTransferObject
        {
            public string DeviceName { get; private set; }

            public string Message { get; private set; }

            /// <summary>
            /// This carries OnEvent's two arguments in the single object parameter that
            /// QueueUserWorkItem accepts.
            /// </summary>
            public OnEventToThreadTransferObject(string deviceName, string message)
            {
                Message = message;
                DeviceName = deviceName;
            }
        }
    }
}
