using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Management;
using System.Threading;
using System.ServiceModel;
using System.Reflection;


namespace BrimerelFisher.Foundation.Acquisition
{
    using System.ServiceModel.Channels;

    /// <summary>
    /// One instance serves every call, so the maps and collections are shared by concurrent
    /// callers, the ping thread and the confirmation threads. That is why each access below takes a
    /// lock.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AcquisitionServiceRequestService : NetMsmqBindingHelper, IAcquisitionServiceRequest, IDisposable
    {
        /*
         * Thread Used for Pinging CallbackParameters Proxy:
         * 
         * We needed a way to ping the callback proxy on the device that created the call to 
         * this service, so that we would know if that device has gone offline so that
         * we could clean up the pending requests in this service.
         * 
         * We spin up a separate loop and ping the callback of every device that has a pending request in
         * this service every 60 seconds.  If the ping fails, we remove that device and it's associated
         * responses from this service.
         *
         */
        private Dictionary<string, string> _mapResponseAddresses = new Dictionary<string, string>();
        private const Int32 CallbackPingIntervalInMs = 60000; //60 seconds
        private bool _runCallbackPingLoop = true;


        /*
         * Thread Used for Async Call to send response to client
         */
        private readonly Dictionary<Int32, CallbackParameters> _confirmationThreadInfo = new Dictionary<Int32, CallbackParameters>();

        private readonly Thread _pingThread;

        public ObservableCollection<ClientRequest> RequestsToAcquisitionService { get; set; }

        public ObservableCollection<ClientRequest> ResponsesToDevices { get; set; }

        public AcquisitionServiceRequestService()
        {
            //Initialize Collections
            //--------------
            this.RequestsToAcquisitionService = new ObservableCollection<ClientRequest>();
            this.ResponsesToDevices = new ObservableCollection<ClientRequest>();
            this.ResponsesToDevices.CollectionChanged += OnResponsesToDevicesReceived;
            //--------------

            //Initialize pinging loop
            //---------------------
            if (_pingThread != null)
            {
                _pingThread.Abort();
            }
            _pingThread = new Thread(PingCallback) { IsBackground = true };
            _pingThread.Start();
        }

        /// <summary>
        /// The finalizer passes false, which leaves the ping flag untouched.
        /// </summary>
        ~AcquisitionServiceRequestService()
        {
            Dispose(false);
        }

        private void PingCallback()
        {
            do
            {
                try
                {
                    lock (_mapResponseAddresses)
                    {


                        //if there are callbacks that have been deactivated (i.e. this service is being pinged)
                        //the remove them from our collection of devices associated with labmates
                        //because these are no longer contactable

                        List<string> removeMe = new List<string>();
                        //cycle though the devices and ping their callbacks
                        //if they are active, try again in 60 seconds.  If no
                        //longer active, remove their messages associated with that callback.
                        foreach (KeyValuePair<string, string> ep in _mapResponseAddresses)
                        {
                            try
                            {
                                ChannelFactory<IAcquisitionServiceResponse> channelFactory = new ChannelFactory<IAcquisitionServiceResponse>(DefaultBinding, new EndpointAddress(ep.Value));
                                // The device name key is passed so the receiving side can tell
                                // which of its registrations is being pinged.
                                channelFactory.CreateChannel().OnPinged(ep.Key);
                                channelFactory.Close();
                            }
                            catch (Exception)
                            {
                                // Any failure counts as unreachable, including a malformed address
                                // rejected by EndpointAddress, and the device's address is
                                // dropped.
                                removeMe.Add(ep.Key);
                            }
                        }

                        // Removal happens after the foreach because changing a Dictionary while
                        // enumerating it throws InvalidOperationException.
                        foreach (string response in removeMe)
                        {
                            _mapResponseAddresses.Remove(response);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure outside the per-endpoint try is only traced. The loop still sleeps
                    // and continues under the same condition.
                    Tracing.WriteLine(Tracing.Severity.Error, MethodInfo.GetCurrentMethod().ToString(), ex.Message);
                }

                // The body runs at least once. Further passes happen only while
                // _runCallbackPingLoop is true, and Dispose(true) clears it.
                ThreadSleep(CallbackPingIntervalInMs);

                //don't shutdown until we check to make sure the ping loop isn't shutting down,
                //that way the ping thread can be shutdown with the connection
            } while (_runCallbackPingLoop);
        }

        private void ThreadSleep(Int32 sleepTime)
        {
            // Sleeping in 10 ms ticks lets a cleared flag end the wait within about one tick. For
            // example, 60000 ms is at most 6000 ticks.
            const Int32 sleepTick = 10; // 10 ms at a time

            // keep resting until this thread has been told to stop
            for (Int32 ii = 0; _runCallbackPingLoop && ii < sleepTime; ii += sleepTick)
            {
                Thread.Sleep(sleepTick);
            }
        }

        private void OnResponsesToDevicesReceived(object sender, NotifyCollectionChangedEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Info, MethodInfo.GetCurrentMethod().ToString(), " - ENTERING");
            try
            {
                if (e.Action != NotifyCollectionChangedAction.Add)
                {
                    return;
                }

                List<ClientRequest> itemsRemoved = new List<ClientRequest>();
                lock (ResponsesToDevices)
                {
                    foreach (ClientRequest request in e.NewItems.Cast<ClientRequest>())
                    {
                        DispatchResponse(request);
                        itemsRemoved.Add(request);
                    }

                    foreach (ClientRequest request in itemsRemoved)
                    {
                        ResponsesToDevices.Remove(request);
                    }
                }
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Info, MethodInfo.GetCurrentMethod().ToString(), " - EXITING");
            }
        }

        private void DispatchResponse(ClientRequest request)
        {
        }

        /// <summary>
        /// Test for connection with service
        /// </summary>
        public void Ping()
        {
            //Only used to test that client can talk to service
            //This will fire when the connection has been created.
        }

        /// <summary>
        /// All Clients send request message to service
        /// </summary>
        /// <param name="deviceName"></param>
        /// <param name="requestMessage"></param>
        public void Request(string deviceName, string requestMessage)
        {

            Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.Request", " - ENTERING");


            // Null or empty input is dropped silently. Nothing is queued and no confirmation is
            // sent.
            if (String.IsNullOrEmpty(deviceName) || String.IsNullOrEmpty(requestMessage))
            {
                return;
            }

            ResponseContext responseContext = ResponseContext.Current;
            // A confirmation is possible only when the incoming message carried a ResponseContext
            // with a non-empty ResponseAddress.
            Boolean hasCallback = responseContext != null && !String.IsNullOrEmpty(responseContext.ResponseAddress);
            if (hasCallback)
            {
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.Request", "ResponseAddress: " + responseContext.ResponseAddress);
            }

            CallbackParameters threadParameters = null;
            try
            {
                // Should we be registering callbacks when the caller passes a response address?
                // Answer: yes, the service keeps track of the caller endpoints so that they
                // can be pinged.
                if (hasCallback)
                {
                    lock (_mapResponseAddresses)
                    {
                        // Each device keeps one address. A later request from the same device
                        // replaces the earlier one.
                        if (_mapResponseAddresses.ContainsKey(deviceName))
                        {
                            _mapResponseAddresses[deviceName] = responseContext.ResponseAddress;
                        }
                        else
                        {
                            _mapResponseAddresses.Add(deviceName, responseContext.ResponseAddress);
                        }

                        Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.Request", "MapResponseAddresses");

                    }
                }

                ClientRequest clientRequest = new ClientRequest(
                    deviceName,
                    new List<PeerType>() { PeerType.AcquisitionServiceWCFInterface },
                    new VIExtensionMessage(requestMessage)
                    );
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.Request", "clientRequest");


                // Other code that changes this collection must lock the same SyncRoot to be
                // serialised with this Add.
                lock (((ICollection)RequestsToAcquisitionService).SyncRoot)
                {
                    // Actually send the message forward
                    RequestsToAcquisitionService.Add(clientRequest);
                }

                // Exceptions from Add, including any thrown by CollectionChanged handlers, reach
                // the outer catch, which sends a failure confirmation. Only a successful Add
                // reaches this point and the success confirmation.
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.Request", "record added");

                // The return should be inmediate to the caller by doing the error handling
                // and thread for starting a device in a different one.

                if(hasCallback)
                {
                    // On success the three-argument constructor sends an empty RequestId and
                    // Message with a null exception.
                    threadParameters = new CallbackParameters(deviceName, responseContext.ResponseAddress, (ExceptionDetail)null);

                    Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.Request", "threadParameters for confirmation thread");
                }


            }
            catch (Exception ee)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionServiceRequestService.Request", ee.Message);

                if (hasCallback)
                {
                    // On failure the confirmation carries the caller's RequestId, the original
                    // message text and the exception detail.
                    threadParameters = new CallbackParameters(deviceName, responseContext.ResponseAddress, responseContext.RequestId, requestMessage, new ExceptionDetail(ee)); 

                }

            }

            try
            {
                //
                // There is no need to spin up a separate thread to send the Request Confirmed Response message.
                // If the deviceDriver has also requested a Device Started Response message then the AcquisitionService will send that message MOMENTARILY
                // after the RequestConfirmed Response message is sent.  So, the Request Confirmed Response is essentially from the device driver
                //
                VIExtensionMessage viExtensionMessage = new VIExtensionMessage(requestMessage);
                // Instrument-sent messages never get a confirmation, even when a response address
                // was given.
                if (CommonVIExtensionMessageTyeId.InstrumentSentMessage == viExtensionMessage.MessageType)
                {
                    return;
                }

                // Send back result of the callback code above.
                // Now we need to make the callback so that we can return some results to the client.
                // do this on a seperate thread so that the thread returns quickly
                // so that when the messaging portion attempts to put messages in the ResponsesToDevice
                // queue, the caller thinks it has returned already.
                // The thread it spins up is passed a variety of parameters (ip address, queue to insert
                // the response messages etc. that is uses to return results
                if (!hasCallback || threadParameters == null)
                {
                    // Without a response address there is nowhere to send a confirmation.
                    return;
                }

                Thread thread = new Thread(RunRequestConfirmationThreadProc);
                lock (_confirmationThreadInfo)
                {
                    // Thread ids can be reused after a thread ends. A leftover entry under the
                    // same id is overwritten here rather than letting Add throw.
                    if (_confirmationThreadInfo.ContainsKey(thread.ManagedThreadId))
                    {
                        _confirmationThreadInfo[thread.ManagedThreadId] = threadParameters;
                    }
                    else
                    {
                        _confirmationThreadInfo.Add(thread.ManagedThreadId, threadParameters);
                    }
                }
                // The entry is stored under the new thread's ManagedThreadId before Start, so it
                // already exists when RunRequestConfirmationThreadProc looks up its own id.
                thread.Start();
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.Request", "RunRequestConfirmationThreadProc started");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Procedure Called when Request Thread is spun up
        /// </summary>
        private void RunRequestConfirmationThreadProc()
        {
            Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.RunRequestConfirmationThreadProc", " - ENTERING");

            // Get information for this thread
            CallbackParameters parameters;
            lock (_confirmationThreadInfo)
            {
                // With no entry for this thread there is nothing to send, and the thread ends.
                if (!_confirmationThreadInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                {
                    return;
                }

                parameters = _confirmationThreadInfo[Thread.CurrentThread.ManagedThreadId];
                // Each entry is removed as soon as it is read, so the map holds only confirmations
                // that have not started yet.
                _confirmationThreadInfo.Remove(Thread.CurrentThread.ManagedThreadId);
            }
            if (parameters == null || String.IsNullOrEmpty(parameters.ResponseEndPointAddress) || String.IsNullOrEmpty(parameters.DeviceName))
            {
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionServiceRequestService.RunRequestConfirmationThreadProc", "invalid thread parameters");
                return;
            }

            try
            {

                ChannelFactory<IAcquisitionServiceResponse> channelFactory =
                        new ChannelFactory<IAcquisitionServiceResponse>(DefaultBinding, new EndpointAddress(parameters.ResponseEndPointAddress));

                // Setup the parameters to send back the request confirmed response message
                // Callback to the caller with the results
                // Check to see if the caller set a reponse address
                using(channelFactory)
                {
                    // Leaving the using block disposes the factory, which closes it.
                    channelFactory.CreateChannel().OnRequestConfirmed(parameters.RequestId, parameters.Message, parameters.Exception);
                }
            }
            catch (Exception)
            {
                // This is likely a pingable callback that got deactivated and is missing the ping.
                // If the callback couldn't be contacted, it is unneccesary to keep track of the
                // returned results because no one can pick them up anyway.
                lock (_mapResponseAddresses)
                {
                    // A failed confirmation drops the device's address, so the ping loop stops
                    // targeting it. The next request that carries an address registers it again.
                    if (_mapResponseAddresses.ContainsKey(parameters.DeviceName))
                    {
                        _mapResponseAddresses.Remove(parameters.DeviceName);
                    }
                }
            }
        }

        /// <summary>
        /// This is a fixed snapshot of what one confirmation thread needs. Its properties are set
        /// only in the constructors.
        /// </summary>
        private class CallbackParameters
        {
            public CallbackParameters(string deviceName, string endPointAddress, ExceptionDetail exception)
                : this(deviceName, endPointAddress, String.Empty, String.Empty, exception)
            {
            }

            public CallbackParameters(string deviceName, string endPointAddress, string requestId, string message, ExceptionDetail exception)
            {
                this.DeviceName = deviceName;
                this.ResponseEndPointAddress = endPointAddress;
                this.RequestId = requestId;
                this.Message = message;
                this.Exception = exception;
            }

            public string DeviceName { get; private set; }

            public string ResponseEndPointAddress { get; private set; }

            public string RequestId { get; private set; }

            public ExceptionDetail Exception { get; private set; }

            public string Message { get; private set; }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the AcquisitionServiceRequestService and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Clearing the flag ends the ping loop after its current pass. ThreadSleep also
            // notices it within one tick.
            if (disposing)
            {
                // get rid of managed resources
                _runCallbackPingLoop = false;
            }

            // get rid of unmanaged resources  (there are none)
        }

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by the AcquisitionServiceRequestService
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed first, so Dispose(false) cannot run again after an
            // explicit Dispose.
            GC.SuppressFinalize(this);
            Dispose(true);
        }
        #endregion
    }
}
