/*
 * Runs the request side of a WCF service: external applications register a response address, send
 * requests, and get confirmations, responses and events back through callbacks on
 * IDataAcquisitionResponse. Register, Unregister and Request read the caller's response context.
 * They record or drop the address in the static MapResponseAddresses map, route requests into the
 * acquisition-service inbox, the device outbox or the application inbox, and then confirm on a new
 * thread. Each callback thread gets its CallbackParameters from a dictionary keyed by its managed
 * thread id; the entry is written before Start and removed by the thread itself.
 * Collection-changed handlers on the application inbox and the two acquisition-service outboxes
 * turn added items into one dispatch thread per matching application. A background loop pings
 * every address about once a minute, and any failed callback or ping removes that application's
 * address.
 */
namespace BrimerelFisher.Foundation.Enterprise.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading;
    using BrimerelFisher.Foundation.Acquisition;

    /// <summary>
    /// This class implements the IDataAcquisitionRequest service contract.
    /// The IDataAcquisitionResponse is implemented by 3rd party external applications and is registered thru this service contract.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DataAcquisitionRequestService : NetMsmqBindingHelper, IDataAcquisitionRequest, IDisposable
    {
        /// <summary>
        /// Pause between ping sweeps: 60000 ms, or about one minute. ThreadSleep waits it out in 10
        /// ms steps, so that is 6000 steps, and it stops early once the ping loop flag is cleared.
        /// </summary>
        private const int CallbackPingIntervalInMs = 60000;

        #region Data Members
        /// <summary>
        /// Passed on to the acquisition-service proxy when Register first creates it. This class
        /// never waits on it itself.
        /// </summary>
        private readonly ManualResetEvent shutdownEvent;
        /// <summary>
        /// Created lazily by the first Register call rather than in the constructor. While it is
        /// null, AcquisitionServiceRequestInbox is null too.
        /// </summary>
        private AcquisitionServiceProxy acquisitionServiceProxy;

        /// <summary>
        /// Requests addressed to applications. It is handed to the creator through the
        /// constructor's out parameter, and every Add is dispatched at once by
        /// OnVIExtensionEventsReceived, which then empties it.
        /// </summary>
        private readonly ObservableCollection<ClientRequest> requestToApplicationInBox;
        /// <summary>
        /// Supplied by the creator. This class only adds device-bound requests to it, under a lock
        /// on the collection.
        /// </summary>
        private readonly ObservableCollection<ClientRequest> requestToDeviceOutbox;
        /// <summary>
        /// Responses from the acquisition service. The proxy adds to it, and
        /// OnAcquisitionServiceResponsesReceived dispatches and drains each added item.
        /// </summary>
        private readonly ObservableCollection<ClientRequest> acquisitionServiceResponseOutbox;
        /// <summary>
        /// Events from the acquisition service, handled and drained the same way by
        /// OnAcquisitionServiceEventsReceived.
        /// </summary>
        private readonly ObservableCollection<ClientRequest> acquisitionServiceEventOutbox;
        /// <summary>
        /// Set through the out parameter of the AcquisitionServiceProxy constructor. Request checks
        /// it for null because it stays unset until the first Register.
        /// </summary>
        private ObservableCollection<ClientRequest> AcquisitionServiceRequestInbox;
        /// <summary>
        /// Application id to callback address. It is static, so every instance shares it. Its own
        /// lock guards every read and write, and a failed callback or ping removes the entry.
        /// </summary>
        private static readonly Dictionary<string, string> MapResponseAddresses = new Dictionary<string, string>();
        /// <summary>
        /// Supplied by the creator. Register marks entity-mode applications here, and Request looks
        /// up each addressed entity here to pick the application path or the device path.
        /// </summary>
        private readonly EntityToServiceRegionMap mapEntityToServiceRegion;

        /// <summary>
        /// Loop condition for PingCallback and ThreadSleep. The constructor sets it to true and
        /// Dispose(true) clears it.
        /// </summary>
        private bool runCallbackPingLoop;
        /// <summary>
        /// Background thread running PingCallback. Only the full constructor creates and starts it.
        /// </summary>
        private readonly Thread pingThread;
        /// <summary>
        /// Hands CallbackParameters to the three confirmation thread procs. Each entry is keyed by
        /// the new thread's ManagedThreadId before the thread starts, and the thread removes it
        /// after reading it. An existing key is overwritten, not duplicated.
        /// </summary>
        private readonly Dictionary<int, CallbackParameters> confirmationThreadInfo;
        /// <summary>
        /// Same handoff as the confirmation map, for the threads that deliver acquisition responses
        /// and events to applications.
        /// </summary>
        private readonly Dictionary<int, CallbackParameters> acquisitionResponseOrEventDispatchThreadInfo;
        /// <summary>
        /// Same handoff, for the threads that tell applications a supported service became
        /// available or unavailable.
        /// </summary>
        private readonly Dictionary<int, CallbackParameters> supportedServiceAvailabilityNotificationThreadInfo;
        /// <summary>
        /// Latest availability reported for each enterprise-supported service. Register replays it
        /// to applications that register after the proxy already exists.
        /// </summary>
        private readonly Dictionary<EnterpriseSupportedService, bool> enterpriseSupportedServices;

        /// <summary>
        /// Immutable argument bundle for one callback thread. Each constructor fills only the
        /// fields its thread proc reads and leaves the others null.
        /// </summary>
        private class CallbackParameters
        {
            /// <summary>
            /// Used for register and unregister confirmations. It chains with empty RequestId and
            /// Message and leaves OriginatorPeerType and AdditionalParameters null.
            /// </summary>
            public CallbackParameters(string applicationId, string endPointAddress, ExceptionDetail exception)
                : this(applicationId, endPointAddress, string.Empty, string.Empty, exception)
            {
            }

            /// <summary>
            /// Used for request confirmations, where RequestId and Message echo the original
            /// request back to the caller.
            /// </summary>
            public CallbackParameters(string applicationId, string endPointAddress, string requestId, string message, ExceptionDetail exception)
            {
                ApplicationId = applicationId;
                ResponseEndPointAddress = endPointAddress;
                RequestId = requestId;
                Message = message;
                Exception = exception;
            }

            /// <summary>
            /// Used for response and event dispatch. A null requestId makes the dispatch thread
            /// call OnEvent instead of OnResponseReceived. Exception stays null.
            /// </summary>
            public CallbackParameters(string applicationId, string endPointAddress, string originatorPeerType, string requestId, string message,
                List<object> additionalParameters)
            {
                ApplicationId = applicationId;
                OriginatorPeerType = originatorPeerType;
                ResponseEndPointAddress = endPointAddress;
                RequestId = requestId;
                Message = message;
                AdditionalParameters = additionalParameters;
            }

            /// <summary>
            /// Used for availability notifications. AdditionalParameters must hold the
            /// EnterpriseSupportedService at index 0 and the bool availability at index 1, because
            /// the thread proc casts them by position.
            /// </summary>
            public CallbackParameters(List<object> additionalParameters, string applicationId,
                string endPointAddress)
            {
                ApplicationId = applicationId;
                ResponseEndPointAddress = endPointAddress;
                AdditionalParameters = additionalParameters;
            }

            public string ApplicationId { get; private set; }

            public string ResponseEndPointAddress { get; private set; }

            public string OriginatorPeerType { get; private set; }

            public ExceptionDetail Exception { get; private set; }

            public string RequestId { get; private set; }

            public string Message { get; private set; }

            public List<object> AdditionalParameters { get; private set; }
        }
        #endregion

        #region Constructor, Destructor and Dispose
        /// <summary>
        /// Leaves every readonly field null and starts no ping thread. Only the full constructor
        /// prepares the instance for the operations below.
        /// </summary>
        public DataAcquisitionRequestService()
        {
        }

        /// <summary>
        /// Builds the empty bookkeeping maps and outboxes and wires the application inbox to its
        /// dispatcher. It returns that inbox through requestInbox, then starts the ping loop. No
        /// acquisition-service proxy exists until the first Register.
        /// </summary>
        public DataAcquisitionRequestService(EntityToServiceRegionMap mapEntityToServiceRegion, out ObservableCollection<ClientRequest> requestInbox, ObservableCollection<ClientRequest> requestToDeviceOutbox, ManualResetEvent shutdownEvent)
            : this()
        {
            this.enterpriseSupportedServices = new Dictionary<EnterpriseSupportedService, bool>();
            this.confirmationThreadInfo = new Dictionary<int, CallbackParameters>();
            this.acquisitionResponseOrEventDispatchThreadInfo = new Dictionary<int, CallbackParameters>();
            this.supportedServiceAvailabilityNotificationThreadInfo = new Dictionary<int, CallbackParameters>();
            this.mapEntityToServiceRegion = mapEntityToServiceRegion;

            this.requestToApplicationInBox = new ObservableCollection<ClientRequest>();
            // Subscribed before the inbox is returned, so the very first item anyone adds is
            // dispatched.
            this.requestToApplicationInBox.CollectionChanged += this.OnVIExtensionEventsReceived;
            // The caller and this class share the same collection instance, so an Add from outside
            // triggers the same callback dispatch as an Add from Request.
            requestInbox = this.requestToApplicationInBox;

            this.acquisitionServiceResponseOutbox = new ObservableCollection<ClientRequest>();
            this.acquisitionServiceEventOutbox = new ObservableCollection<ClientRequest>();

            this.requestToDeviceOutbox = requestToDeviceOutbox;
            this.shutdownEvent = shutdownEvent;

            if (this.pingThread != null)
            {
                this.pingThread.Abort();
            }

            // Set before the thread starts so the do-while in PingCallback keeps looping after its
            // first sweep.
            this.runCallbackPingLoop = true;
            // IsBackground lets the process exit without waiting for the ping loop.
            this.pingThread = new Thread(this.PingCallback) { IsBackground = true };
            this.pingThread.Start();
        }

        /// <summary>
        /// The finalizer path passes false, so it does not touch the ping flag.
        /// </summary>
        ~DataAcquisitionRequestService()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            // Finalization is suppressed before Dispose(true) runs, so the object is not finalized
            // again later.
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops the ping loop: ThreadSleep sees the flag within one 10 ms step and
                // returns, and the do-while then exits. No other resource is released here.
                this.runCallbackPingLoop = false;
            }
        }
        #endregion

        #region IDataAcquisitionRequest Members
        /// <summary>
        /// Records the caller's response address and, on first use, connects to the acquisition
        /// service. It then confirms on a separate thread and, if the proxy already existed,
        /// replays the known service availabilities to the caller. A failure inside the setup step
        /// is sent back in the confirmation as an ExceptionDetail, not thrown.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Register(string applicationId, bool isEntityModeParticipant)
        {
            Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.Register", "enter: " + applicationId);
            // Callbacks go to the address in the caller's response context. If it is missing there
            // is nowhere to reply, so the call is dropped without any confirmation.
            var responseContext = ResponseContext.Current;
            if (responseContext == null || string.IsNullOrEmpty(responseContext.ResponseAddress))
            {
                return;
            }

            CallbackParameters callbackParameters;
            // Stays true unless this call creates the proxy. It decides below whether the
            // availability replay runs.
            bool acquisitionServiceProxyExisted = true;
            try
            {
                if (this.acquisitionServiceProxy == null)
                {
                    // The proxy fills AcquisitionServiceRequestInbox through its out parameter and
                    // takes the two outboxes, which it later adds responses and events to.
                    this.acquisitionServiceProxy = new AcquisitionServiceProxy(out this.AcquisitionServiceRequestInbox, this.acquisitionServiceResponseOutbox, this.acquisitionServiceEventOutbox, this.shutdownEvent);
                    // The event is static on AcquisitionServiceProxy. It is subscribed once, when
                    // this instance first creates its proxy.
                    AcquisitionServiceProxy.EnterpriseSupportedServiceAvailabilityChanged += this.OnEnterpriseSupportedServiceAvailabilityChanged;
                    if (this.acquisitionServiceResponseOutbox != null)
                    {
                        this.acquisitionServiceResponseOutbox.CollectionChanged += this.OnAcquisitionServiceResponsesReceived;
                    }
                    if (this.acquisitionServiceEventOutbox != null)
                    {
                        this.acquisitionServiceEventOutbox.CollectionChanged += this.OnAcquisitionServiceEventsReceived;
                    }
                    acquisitionServiceProxyExisted = false;
                }

                // Registering again with the same id replaces the old address, so only the latest
                // response address receives callbacks.
                lock (MapResponseAddresses)
                {
                    if (MapResponseAddresses.ContainsKey(applicationId))
                    {
                        MapResponseAddresses[applicationId] = responseContext.ResponseAddress;
                    }
                    else
                    {
                        MapResponseAddresses.Add(applicationId, responseContext.ResponseAddress);
                    }
                }

                if (isEntityModeParticipant)
                {
                    // Marks the application as an entity participant. Request then routes messages
                    // addressed to this id into requestToApplicationInBox and uses the id's GUID
                    // as the originator.
                    this.mapEntityToServiceRegion[applicationId] = ServiceRegion.IDataAcquisitionRequest;
                }

                callbackParameters = new CallbackParameters(applicationId, responseContext.ResponseAddress, null);
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.Register", "exit: " + applicationId);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.Register", ex.Message);
                // Caught failures become part of the confirmation, so the caller learns about them
                // through OnRegisetered rather than as a fault.
                callbackParameters = new CallbackParameters(applicationId, responseContext.ResponseAddress, new ExceptionDetail(ex));
            }

            try
            {
                // The confirmation runs on its own thread, so the service operation returns
                // without waiting for the callback to the application.
                var confirmationThread = new Thread(this.RunRegistrationConfirmationThreadProc);
                lock (this.confirmationThreadInfo)
                {
                    // The id is read from the unstarted thread. The entry is in place before
                    // Start, so RunRegistrationConfirmationThreadProc finds its parameters under
                    // its own id.
                    if (this.confirmationThreadInfo.ContainsKey(confirmationThread.ManagedThreadId))
                    {
                        this.confirmationThreadInfo[confirmationThread.ManagedThreadId] = callbackParameters;
                    }
                    else
                    {
                        this.confirmationThreadInfo.Add(confirmationThread.ManagedThreadId, callbackParameters);
                    }
                }
                confirmationThread.Start();
            }
            catch (Exception)
            {
            }

            // When this call has just created the proxy, the availability replay is skipped.
            if (!acquisitionServiceProxyExisted)
            {
                return;
            }

            try
            {
                // One notification thread per known service. Each one sends this application that
                // service's last reported availability.
                foreach (var supportedService in this.enterpriseSupportedServices)
                {
                    var notificationThread = new Thread(this.RunServiceAvailabilityNotificationThreadProc);
                    var notificationParameters = new CallbackParameters(new List<object>() { supportedService.Key, supportedService.Value }, applicationId, responseContext.ResponseAddress);
                    lock (this.supportedServiceAvailabilityNotificationThreadInfo)
                    {
                        if (this.supportedServiceAvailabilityNotificationThreadInfo.ContainsKey(notificationThread.ManagedThreadId))
                        {
                            this.supportedServiceAvailabilityNotificationThreadInfo[notificationThread.ManagedThreadId] = notificationParameters;
                        }
                        else
                        {
                            this.supportedServiceAvailabilityNotificationThreadInfo.Add(notificationThread.ManagedThreadId, notificationParameters);
                        }
                    }
                    notificationThread.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the caller's response address and confirms on a separate thread. The
        /// confirmation still reaches the caller, because the thread uses the context's address
        /// rather than the removed map entry. The entity region mapping is left as it is.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Unregister(string applicationId)
        {
            var responseContext = ResponseContext.Current;
            if (responseContext == null || string.IsNullOrEmpty(responseContext.ResponseAddress))
            {
                return;
            }

            CallbackParameters callbackParameters;
            try
            {
                lock (MapResponseAddresses)
                {
                    if (MapResponseAddresses.ContainsKey(applicationId))
                    {
                        MapResponseAddresses.Remove(applicationId);
                    }
                }

                callbackParameters = new CallbackParameters(applicationId, responseContext.ResponseAddress, null);
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.Unregister", "exit: " + applicationId);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.Unregister", ex.Message);
                callbackParameters = new CallbackParameters(applicationId, responseContext.ResponseAddress, new ExceptionDetail(ex));
            }

            try
            {
                var confirmationThread = new Thread(this.RunUnregistrationConfirmationThreadProc);
                lock (this.confirmationThreadInfo)
                {
                    if (this.confirmationThreadInfo.ContainsKey(confirmationThread.ManagedThreadId))
                    {
                        this.confirmationThreadInfo[confirmationThread.ManagedThreadId] = callbackParameters;
                    }
                    else
                    {
                        this.confirmationThreadInfo.Add(confirmationThread.ManagedThreadId, callbackParameters);
                    }
                }
                confirmationThread.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Splits one request among the acquisition service, the devices and entity-mode
        /// applications, then confirms it to the caller. Example: addressees [AcquisitionService,
        /// E1 (region IDataAcquisitionRequest), E2 (region IVIExtension)]. The acquisition inbox
        /// gets a copy, E1 gets an application request, and the device outbox gets a request for
        /// [E2].
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Request(string applicationId, string[] addressees, string requestMessage)
        {
            var responseContext = ResponseContext.Current;
            // With no addressees, an invalid message or no response address, the call returns
            // without any confirmation.
            if (addressees == null || addressees.Length == 0 || !VIExtensionMessage.IsValidVIExtensionMessage(requestMessage) ||
                responseContext == null || string.IsNullOrEmpty(responseContext.ResponseAddress))
            {
                return;
            }

            CallbackParameters callbackParameters;
            try
            {
                // Each addressee is a JSON DataContractPeerType. Empty strings are skipped.
                // Entities become entity peer types, and anything else is looked up by its type
                // GUID. A parse failure throws into the catch below and is confirmed as an
                // exception.
                var receiverTypes = addressees
                    .Where(addressee => !string.IsNullOrEmpty(addressee))
                    .Select(addressee => DataContractJsonSerializationHelper.FromJson<DataContractPeerType>(addressee))
                    .Select(dataContractPeerType => dataContractPeerType.IsEntityType
                        ? new PeerType(dataContractPeerType.EntityId)
                        : PeerType.GetPeerType(new Guid(dataContractPeerType.TypeStringRepresentation)))
                    .ToList();
                // Returns without confirmation when every addressee was empty.
                if (receiverTypes.Count == 0)
                {
                    return;
                }

                // The acquisition service gets its own copy, tagged with the caller's request id
                // and Applications as originator. It is then taken out of receiverTypes so it does
                // not reach the device outbox too.
                if (receiverTypes.Contains(PeerType.AcquisitionService) && this.AcquisitionServiceRequestInbox != null)
                {
                    var acquisitionServiceRequest = new ClientRequest(applicationId, new List<PeerType>() { PeerType.AcquisitionService }, new VIExtensionMessage(requestMessage));
                    // The request id in the response context must be in GUID format; otherwise the
                    // Guid constructor throws and the caller receives an error confirmation.
                    acquisitionServiceRequest.RequestId = new Guid(ResponseContext.Current.RequestId);
                    acquisitionServiceRequest.Originator = PeerType.Applications;
                    lock (this.AcquisitionServiceRequestInbox)
                    {
                        this.AcquisitionServiceRequestInbox.Add(acquisitionServiceRequest);
                    }
                    receiverTypes.Remove(PeerType.AcquisitionService);
                }

                var applicationEntities = new List<PeerType>();
                var viExtensionEntities = new List<PeerType>();
                foreach (var entity in receiverTypes.Where(item => item.IsEntity))
                {
                    // Entities are looked up by their GUID string. An entity whose region is
                    // neither case goes into neither list and stays in receiverTypes.
                    switch (this.mapEntityToServiceRegion[entity.EntityId.ToString()])
                    {
                        case ServiceRegion.IDataAcquisitionRequest:
                            applicationEntities.Add(entity);
                            break;
                        case ServiceRegion.IVIExtension:
                            viExtensionEntities.Add(entity);
                            break;
                    }
                }

                if (0 < applicationEntities.Count)
                {
                    // Application entities leave receiverTypes, so only device and VI-extension
                    // targets remain for the device request.
                    receiverTypes.RemoveAll(applicationEntities.Contains);
                }

                // A device request is only built when something device-side is still addressed.
                // VI-extension entities were left in receiverTypes, so they travel with it.
                if (PeerType.ContainDevice(receiverTypes) || receiverTypes.Contains(PeerType.All) || 0 < viExtensionEntities.Count)
                {
                    // The originator is the caller's own GUID if the caller registered as an
                    // entity participant, and Applications otherwise. Parsing that GUID throws for
                    // an id that is not in GUID format.
                    var deviceRequest = new ClientRequest(applicationId, receiverTypes, new VIExtensionMessage(requestMessage))
                    {
                        RequestId = new Guid(ResponseContext.Current.RequestId),
                        Originator = this.mapEntityToServiceRegion.ContainsKey(applicationId) ? new PeerType(new Guid(applicationId)) : PeerType.Applications
                    };
                    // All is narrowed to AllDevices, because the device outbox only serves
                    // device-side peers. AllDevices is added only if it is not already present.
                    if (deviceRequest.ReceiverTypes.Contains(PeerType.All))
                    {
                        deviceRequest.ReceiverTypes.Remove(PeerType.All);
                        if (!deviceRequest.ReceiverTypes.Contains(PeerType.AllDevices))
                        {
                            deviceRequest.ReceiverTypes.Add(PeerType.AllDevices);
                        }
                    }
                    // Applications as a receiver is dropped from the device request; the device
                    // side does not deliver to applications.
                    if (deviceRequest.ReceiverTypes.Contains(PeerType.Applications))
                    {
                        deviceRequest.ReceiverTypes.Remove(PeerType.Applications);
                    }
                    lock (this.requestToDeviceOutbox)
                    {
                        this.requestToDeviceOutbox.Add(deviceRequest);
                    }
                }

                if (0 < applicationEntities.Count)
                {
                    var applicationRequest = new ClientRequest(applicationId, applicationEntities, new VIExtensionMessage(requestMessage))
                    {
                        RequestId = new Guid(ResponseContext.Current.RequestId),
                        Originator = this.mapEntityToServiceRegion.ContainsKey(applicationId) ? new PeerType(new Guid(applicationId)) : PeerType.Applications
                    };
                    // Adding raises CollectionChanged synchronously, so
                    // OnVIExtensionEventsReceived dispatches and removes this request on this same
                    // thread. Its lock on the same collection re-enters the lock already held
                    // here.
                    lock (this.requestToApplicationInBox)
                    {
                        this.requestToApplicationInBox.Add(applicationRequest);
                    }
                }

                // On success the confirmation echoes the request id and original message with no
                // exception.
                callbackParameters = new CallbackParameters(applicationId, responseContext.ResponseAddress, ResponseContext.Current.RequestId, requestMessage, null);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.Request", ex.Message);
                // ResponseContext.Current is read again here, and it supplies the request id
                // echoed in the error confirmation.
                callbackParameters = new CallbackParameters(applicationId, responseContext.ResponseAddress, ResponseContext.Current.RequestId, requestMessage, new ExceptionDetail(ex));
            }

            try
            {
                var confirmationThread = new Thread(this.RunRequestConfirmationThreadProc);
                lock (this.confirmationThreadInfo)
                {
                    if (this.confirmationThreadInfo.ContainsKey(confirmationThread.ManagedThreadId))
                    {
                        this.confirmationThreadInfo[confirmationThread.ManagedThreadId] = callbackParameters;
                    }
                    else
                    {
                        this.confirmationThreadInfo.Add(confirmationThread.ManagedThreadId, callbackParameters);
                    }
                }
                confirmationThread.Start();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Contract members with empty bodies: calls to them return at once and have no effect.
        /// </summary>
        public void WriteLog(Severity severity, string xmlMessage)
        {
        }

        public void Ping()
        {
        }
        #endregion

        #region Callback Ping
        /// <summary>
        /// Every address in MapResponseAddresses is pinged, faulting ones are removed, and then the
        /// loop sleeps. The first sweep runs as soon as the thread starts. The whole sweep holds
        /// the map's lock, so Register, Unregister and dispatch failures that touch the map wait
        /// until it ends.
        /// </summary>
        private void PingCallback()
        {
            do
            {
                try
                {
                    lock (MapResponseAddresses)
                    {
                        // Faulting ids are collected and removed only after the enumeration ends,
                        // because removing from a Dictionary while enumerating it throws
                        // InvalidOperationException.
                        var applicationIdsWithCallbackFaults = new List<string>();
                        foreach (var application in MapResponseAddresses)
                        {
                            try
                            {
                                var channelFactory = new ChannelFactory<IDataAcquisitionResponse>(
                                    DefaultBinding, new EndpointAddress(application.Value));
                                // Any exception from creating the channel or from the ping marks
                                // the application as faulted. In that case Close is skipped.
                                channelFactory.CreateChannel().OnPinged(PeerType.PlatformEnterpriseService.StringRepresentation);
                                channelFactory.Close();
                            }
                            catch (Exception)
                            {
                                applicationIdsWithCallbackFaults.Add(application.Key);
                            }
                        }
                        foreach (var applicationIdWithCallbackFault in applicationIdsWithCallbackFaults)
                        {
                            // A removed application gets no further callbacks until it calls
                            // Register again.
                            MapResponseAddresses.Remove(applicationIdWithCallbackFault);
                        }
                    }
                }
                catch (Exception e)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.PingCallback", e.Message);
                }
                // The sleep stays outside the try, so an error still waits out the interval before
                // the next sweep.
                this.ThreadSleep(CallbackPingIntervalInMs);
            }
            while (this.runCallbackPingLoop);
        }

        /// <summary>
        /// Sleeps in 10 ms slices while the flag holds. For sleepTime 60000 that is at most 6000
        /// slices, and shutdown is noticed within one slice.
        /// </summary>
        private void ThreadSleep(int sleepTime)
        {
            for (int i = 0 ; this.runCallbackPingLoop && i < sleepTime ; i += 10)
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Raised by the acquisition-service proxy. The new availability is stored for later replay
        /// in Register, then sent to every registered application, each on its own notification
        /// thread.
        /// </summary>
        private void OnEnterpriseSupportedServiceAvailabilityChanged(EnterpriseSupportedService service, bool availability)
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnEnterpriseSupportedServiceAvailabilityChanged", string.Format("{0} availability is {1}", service, availability));

                //Maintains List of EnterpirseSupportedservices
                lock (this.enterpriseSupportedServices)
                {
                    // The first report adds the service and later reports overwrite it, so only
                    // the latest availability is kept.
                    if (!this.enterpriseSupportedServices.ContainsKey(service))
                    {
                        this.enterpriseSupportedServices.Add(service, availability);
                    }
                    else
                    {
                        this.enterpriseSupportedServices[service] = availability;
                    }
                }

                //Creates a new thread for all the registered applications activated it.
                lock (MapResponseAddresses)
                {
                    // This loop holds the map's lock while starting threads. Notification threads
                    // that fail block on the same lock until the loop ends, and only then remove
                    // their application.
                    foreach (var application in MapResponseAddresses)
                    {
                        try
                        {
                            // a thread to callback registered application for their availability.
                            var notificationThread = new Thread(this.RunServiceAvailabilityNotificationThreadProc);

                            //CAllbackParameters contains all the input parameters which playing role in callback creation.
                            var callbackParameters = new CallbackParameters(new List<object>() { service, availability }, application.Key, application.Value);
                            // The entry is written before Start, so
                            // RunServiceAvailabilityNotificationThreadProc finds it under its own
                            // thread id.
                            lock (this.supportedServiceAvailabilityNotificationThreadInfo)
                            {
                                if (this.supportedServiceAvailabilityNotificationThreadInfo.ContainsKey(notificationThread.ManagedThreadId))
                                {
                                    this.supportedServiceAvailabilityNotificationThreadInfo[notificationThread.ManagedThreadId] = callbackParameters;
                                }
                                else
                                {
                                    this.supportedServiceAvailabilityNotificationThreadInfo.Add(notificationThread.ManagedThreadId, callbackParameters);
                                }
                            }
                            notificationThread.Start();
                        }
                        catch (Exception exception)
                        {
                            // this may be because the external application  dies, we ignore that.
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnEnterpriseSupportedServiceAvailabilityChanged", e.Message);
            }
        }
        #endregion

        #region DataAcquisitionRequestService Event Handlers

        /// <summary>
        /// This method is called when any event to 3rd party external application is added to requestToApplicationInbox. 
        /// This event is raised.
        /// Cllback to applications which are subscribed with this event
        /// </summary>
        private void OnVIExtensionEventsReceived(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnVIExtensionEventsReceived", "Enter");
                // Only additions are dispatched. The removals this handler makes below raise
                // Remove notifications, which end here.
                if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    return;
                }
                var itemsToRemove = new List<ClientRequest>();
                lock (this.requestToApplicationInBox) // avoid simutaneous remove and insert
                {
                    // Each new request is handed to every matching application, then removed, so
                    // the inbox drains back to empty after each addition.
                    foreach (ClientRequest request in e.NewItems.Cast<ClientRequest>())
                    {
                        Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnVIExtensionEventsReceived", "ClientId: " + request.ClientId);
                        Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnVIExtensionEventsReceived", "Originator: " + request.Originator.StringRepresentation);
                        this.CallbackToDataAcquisitionResponseService(request);
                        itemsToRemove.Add(request);
                    }
                    foreach (ClientRequest itemToRemove in itemsToRemove)
                    {
                        this.requestToApplicationInBox.Remove(itemToRemove);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnVIExtensionEventsReceived", ex.Message);
            }
        }

        /// <summary>
        /// This method callbacks for each application which are subscribed to the event.
        /// </summary>
        private void CallbackToDataAcquisitionResponseService(ClientRequest clientRequest)
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.CallbackToDataAcquisitionResponseService", "Enter");
                lock (MapResponseAddresses)
                {
                    foreach (var keyValuePair in MapResponseAddresses)
                    {
                        try
                        {
                            // When Applications is present the GUID is never parsed. Otherwise an
                            // id that is not in GUID format throws, the middle catch logs it, and
                            // that application is skipped.
                            if (!clientRequest.ReceiverTypes.Contains(PeerType.Applications) &&
                                !clientRequest.ReceiverTypes.Contains(new PeerType(new Guid(keyValuePair.Key))))
                            {
                                // this request is not for me, skip.
                                continue;
                            }

                            // Example: applications A and B are registered, and a response arrives
                            // with ClientId A and a non-empty request id. B is skipped here and
                            // only A receives OnResponseReceived.
                            if (clientRequest.Originator == PeerType.AcquisitionService &&
                                clientRequest.RequestId != Guid.Empty)
                            {
                                if (string.CompareOrdinal(clientRequest.ClientId, keyValuePair.Key) != 0)
                                {
                                    // this is a response sent from acquisitionService to specfic application
                                    // so not from acquisitionService to me, skip
                                    continue;
                                }
                            }

                            try
                            {
                                var callbackThread = new Thread(this.RunDataAcquisitionResponseOrEventDispatchThreadProc);
                                // An empty request id is passed as null. That null is what makes
                                // the dispatch thread call OnEvent instead of OnResponseReceived.
                                var callbackParameters = new CallbackParameters(keyValuePair.Key,
                                    keyValuePair.Value, clientRequest.Originator.StringRepresentation, (clientRequest.RequestId == Guid.Empty) ? null : clientRequest.RequestId.ToString(),
                                    clientRequest.RequestMessage.XmlMessage, null);
                                lock (this.acquisitionResponseOrEventDispatchThreadInfo)
                                {
                                    if (this.acquisitionResponseOrEventDispatchThreadInfo.ContainsKey(callbackThread.ManagedThreadId))
                                    {
                                        this.acquisitionResponseOrEventDispatchThreadInfo[callbackThread.ManagedThreadId] = callbackParameters;
                                    }
                                    else
                                    {
                                        this.acquisitionResponseOrEventDispatchThreadInfo.Add(callbackThread.ManagedThreadId, callbackParameters);
                                    }
                                }

                                callbackThread.Start();
                            }
                            catch (Exception ex)
                            {
                                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.CallbackToDataAcquisitionResponseService", "Inner Try");
                                // this may because the external application dies, ignore it.
                            }
                        }
                        catch (Exception ex)
                        {
                            Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.CallbackToDataAcquisitionResponseService", "Middle Try");
                            // this may because the external application dies, ignore it.
                        }
                    }
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.CallbackToDataAcquisitionResponseService", "Exit");
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.CallbackToDataAcquisitionResponseService", ex.Message);
            }
        }

        /// <summary>
        /// Dispatches additions to the response outbox and then removes them. Only items whose
        /// originator is the acquisition service are delivered; any other item is removed without
        /// being sent.
        /// </summary>
        private void OnAcquisitionServiceResponsesReceived(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    return;
                }
                var itemsToRemove = new List<ClientRequest>();
                lock (this.acquisitionServiceResponseOutbox) // avoid simutaneous remove and insert
                {
                    foreach (ClientRequest response in e.NewItems.Cast<ClientRequest>())
                    {
                        if (response.Originator == PeerType.AcquisitionService)
                        {
                            this.CallbackToDataAcquisitionResponseService(response);
                        }
                        itemsToRemove.Add(response);
                    }

                    foreach (ClientRequest itemToRemove in itemsToRemove)
                    {
                        this.acquisitionServiceResponseOutbox.Remove(itemToRemove);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnAcquisitionServiceResponsesReceived", ex.Message);
            }
        }

        /// <summary>
        /// Same drain-and-dispatch pattern as the response handler, for the acquisition-service
        /// event outbox.
        /// </summary>
        private void OnAcquisitionServiceEventsReceived(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnAcquisitionServiceEventsReceived", "Enter");
                if (e.Action != System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                {
                    return;
                }
                var itemsToRemove = new List<ClientRequest>();
                lock (this.acquisitionServiceEventOutbox) // avoid simutaneous remove and insert
                {
                    foreach (ClientRequest eventRequest in e.NewItems.Cast<ClientRequest>())
                    {
                        if (eventRequest.Originator == PeerType.AcquisitionService)
                        {
                            this.CallbackToDataAcquisitionResponseService(eventRequest);
                        }
                        itemsToRemove.Add(eventRequest);
                    }

                    foreach (ClientRequest itemToRemove in itemsToRemove)
                    {
                        this.acquisitionServiceEventOutbox.Remove(itemToRemove);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnAcquisitionServiceEventsReceived", ex.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.OnAcquisitionServiceEventsReceived", "exit");
            }
        }

        /// <summary>
        /// this is a thread proc for send the enterprise supported service available or not
        /// to data acquisition response service specfied in the callbackparameters
        /// </summary>
        private void RunServiceAvailabilityNotificationThreadProc()
        {
            Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunServiceAvailabilityNotificationThreadProc", "Enter");
            CallbackParameters callbackParameters;
            lock (this.supportedServiceAvailabilityNotificationThreadInfo)
            {
                // With no entry for this thread, the method returns without sending anything.
                if (!this.supportedServiceAvailabilityNotificationThreadInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    return;
                callbackParameters = this.supportedServiceAvailabilityNotificationThreadInfo[Thread.CurrentThread.ManagedThreadId];
                this.supportedServiceAvailabilityNotificationThreadInfo.Remove(Thread.CurrentThread.ManagedThreadId);
            }

            if (callbackParameters == null || string.IsNullOrEmpty(callbackParameters.ResponseEndPointAddress) ||
    string.IsNullOrEmpty(callbackParameters.ApplicationId))
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunServiceAvailabilityNotificationThreadProc", "invalid thread parameters");
                return;
            }

            try
            {
                // create application response proxy
                var responseProxy = new ChannelFactory<IDataAcquisitionResponse>(DefaultBinding, new EndpointAddress(callbackParameters.ResponseEndPointAddress));
                using (responseProxy)
                {
                    // The casts rely on the positional layout set by the AdditionalParameters
                    // constructor: the service at index 0, the bool at index 1.
                    responseProxy.CreateChannel().OnEnterpriseSupportedServiceAvailabilityChanged((EnterpriseSupportedService)callbackParameters.AdditionalParameters[0], (bool)callbackParameters.AdditionalParameters[1]);
                }
            }
            catch (Exception)
            {
                // this may be because the external application dies, we ignore that.
                lock (MapResponseAddresses)
                {
                    if (MapResponseAddresses.ContainsKey(callbackParameters.ApplicationId))
                    {
                        MapResponseAddresses.Remove(callbackParameters.ApplicationId);
                    }
                }
            }
        }

        /// <summary>
        /// this is a thread proc for a callback thread for data acquisition response or data acquisition event
        /// </summary>
        private void RunDataAcquisitionResponseOrEventDispatchThreadProc()
        {
            Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunDataAcquisitionResponseOrEventDispatchThreadProc", "Begin");

            CallbackParameters callbackParameters;
            lock (this.acquisitionResponseOrEventDispatchThreadInfo)
            {
                if (!this.acquisitionResponseOrEventDispatchThreadInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    return;
                callbackParameters = this.acquisitionResponseOrEventDispatchThreadInfo[Thread.CurrentThread.ManagedThreadId];
                this.acquisitionResponseOrEventDispatchThreadInfo.Remove(Thread.CurrentThread.ManagedThreadId);
            }

            // Unlike the other thread procs, ApplicationId is not checked here.
            if (callbackParameters == null || string.IsNullOrEmpty(callbackParameters.ResponseEndPointAddress))
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunDataAcquisitionResponseOrEventDispatchThreadProc", "invalid thread parameters");
                return;
            }

            try
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunDataAcquisitionResponseOrEventDispatchThreadProc", "Setting up factory");

                // create application response proxy
                var responseProxy = new ChannelFactory<IDataAcquisitionResponse>(DefaultBinding, new EndpointAddress(callbackParameters.ResponseEndPointAddress));
                using (responseProxy)
                {
                    Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunDataAcquisitionResponseOrEventDispatchThreadProc", "Successfully set up factory");
                    if (string.IsNullOrEmpty(callbackParameters.RequestId))
                    {
                        // data acquisition event
                        responseProxy.CreateChannel().OnEvent(callbackParameters.OriginatorPeerType, callbackParameters.Message, null);
                    }
                    else
                    {
                        // data acqusition response
                        responseProxy.CreateChannel().OnResponseReceived(callbackParameters.OriginatorPeerType, callbackParameters.RequestId, callbackParameters.Message, null);
                    }
                }
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunDataAcquisitionResponseOrEventDispatchThreadProc", "End normally");
            }
            catch (Exception ex)
            {
                // this may be because the external application dies, we ignore that.
                lock (MapResponseAddresses)
                {
                    if (MapResponseAddresses.ContainsKey(callbackParameters.ApplicationId))
                    {
                        MapResponseAddresses.Remove(callbackParameters.ApplicationId);
                    }
                }
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunDataAcquisitionResponseOrEventDispatchThreadProc", "Factory threw exception");
            }
        }

        /// <summary>
        /// this is a method for a thread proc for confirmation thread for the registration request.
        /// </summary>
        private void RunRegistrationConfirmationThreadProc()
        {
            CallbackParameters callbackParameters;
            lock (this.confirmationThreadInfo)
            {
                if (!this.confirmationThreadInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    return;
                callbackParameters = this.confirmationThreadInfo[Thread.CurrentThread.ManagedThreadId];
                this.confirmationThreadInfo.Remove(Thread.CurrentThread.ManagedThreadId);
            }

            if (callbackParameters == null || string.IsNullOrEmpty(callbackParameters.ResponseEndPointAddress) ||
                string.IsNullOrEmpty(callbackParameters.ApplicationId))
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunRegistrationConfirmationThreadProc", "invalid thread parameters");
                return;
            }

            try
            {
                // create application response proxy
                var responseProxy = new ChannelFactory<IDataAcquisitionResponse>(DefaultBinding, new EndpointAddress(callbackParameters.ResponseEndPointAddress));
                using (responseProxy)
                {
                    responseProxy.CreateChannel().OnRegisetered(callbackParameters.ApplicationId, callbackParameters.Exception);
                }
            }
            catch (Exception)
            {
                // this may be because the external application dies, we ignore that.
                lock (MapResponseAddresses)
                {
                    if (MapResponseAddresses.ContainsKey(callbackParameters.ApplicationId))
                    {
                        MapResponseAddresses.Remove(callbackParameters.ApplicationId);
                    }
                }
            }
        }

        /// <summary>
        /// this is a method for a thread proc for confirmation thread for the unregistration request.
        /// </summary>
        private void RunUnregistrationConfirmationThreadProc()
        {
            CallbackParameters callbackParameters;
            lock (this.confirmationThreadInfo)
            {
                if (!this.confirmationThreadInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    return;
                callbackParameters = this.confirmationThreadInfo[Thread.CurrentThread.ManagedThreadId];
                this.confirmationThreadInfo.Remove(Thread.CurrentThread.ManagedThreadId);
            }

            if (callbackParameters == null || string.IsNullOrEmpty(callbackParameters.ResponseEndPointAddress) ||
                string.IsNullOrEmpty(callbackParameters.ApplicationId))
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunUnregistrationConfirmationThreadProc", "invalid thread parameters");
                return;
            }

            try
            {
                // create application response proxy
                var responseProxy = new ChannelFactory<IDataAcquisitionResponse>(DefaultBinding, new EndpointAddress(callbackParameters.ResponseEndPointAddress));
                using (responseProxy)
                {
                    // A failure here also tries to remove the application from the map. After a
                    // normal Unregister the entry is already gone, so the ContainsKey check simply
                    // finds nothing.
                    responseProxy.CreateChannel().OnUnregisetered(callbackParameters.ApplicationId, callbackParameters.Exception);
                }
            }
            catch (Exception)
            {
                // this may be because the external application dies, we ignore that.
                lock (MapResponseAddresses)
                {
                    if (MapResponseAddresses.ContainsKey(callbackParameters.ApplicationId))
                    {
                        MapResponseAddresses.Remove(callbackParameters.ApplicationId);
                    }
                }
            }
        }

        /// <summary>
        /// this is a method for a thread proc for confirmation thread for the regular request.
        /// </summary>
        private void RunRequestConfirmationThreadProc()
        {
            CallbackParameters callbackParameters;
            lock (this.confirmationThreadInfo)
            {
                if (!this.confirmationThreadInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    return;
                callbackParameters = this.confirmationThreadInfo[Thread.CurrentThread.ManagedThreadId];
                this.confirmationThreadInfo.Remove(Thread.CurrentThread.ManagedThreadId);
            }

            if (callbackParameters == null || string.IsNullOrEmpty(callbackParameters.ResponseEndPointAddress) ||
                string.IsNullOrEmpty(callbackParameters.ApplicationId))
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAcquisitionRequestService.RunRequestConfirmationThreadProc", "invalid thread parameters");
                return;
            }

            try
            {
                // create application response proxy
                var responseProxy = new ChannelFactory<IDataAcquisitionResponse>(DefaultBinding, new EndpointAddress(callbackParameters.ResponseEndPointAddress));
                using (responseProxy)
                {
                    responseProxy.CreateChannel().OnRequestConfirmed(callbackParameters.RequestId, callbackParameters.Message, callbackParameters.Exception);
                }
            }
            catch (Exception)
            {
                // this may be because the external application dies, we ignore that.
                lock (MapResponseAddresses)
                {
                    if (MapResponseAddresses.ContainsKey(callbackParameters.ApplicationId))
                    {
                        MapResponseAddresses.Remove(callbackParameters.ApplicationId);
                    }
                }
            }
        }
        #endregion
    }
}
