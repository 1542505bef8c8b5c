/*
 * Runs as a Windows service, or from the console, that hosts two WCF services and relays messages
 * between them. OnStart opens an MSMQ-bound host for IDataAcquisitionRequest and a named-pipe host
 * for IVIExtension. Both services share the entity-to-region map and the shutdown event, and a
 * faulted host is aborted and rebuilt in place. Items added to the outbox are drained by a
 * collection-changed handler and forwarded to the bridge, while Send commands from the bridge are
 * split between the bridge itself and applications. Events for applications pass through
 * per-thread dictionaries to a short-lived worker thread, which adds a ClientRequest to the inbox.
 */
using BrimerelFisher.Foundation.Enterprise.Client;
using BrimerelFisher.Foundation.VIExtension;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;

using BrimerelClientRequest = BrimerelFisher.Foundation.Acquisition.ClientRequest;
using BrimerelDataContractSerializationHelper = BrimerelFisher.Foundation.Acquisition.DataContractSerializationHelper;
using BrimerelDataContractJsonSerializationHelper = BrimerelFisher.Foundation.Acquisition.DataContractJsonSerializationHelper;
using BrimerelNetMsmqBindingHelper = BrimerelFisher.Foundation.Acquisition.NetMsmqBindingHelper;
using BrimerelNetNamedPipeBindingHelper = BrimerelFisher.Foundation.Acquisition.NetNamedPipeBindingHelper;
using BrimerelNetMsmqServiceHelper = BrimerelFisher.Foundation.Acquisition.NetMsmqServiceHelper;
using BrimerelPeerType = BrimerelFisher.Foundation.Acquisition.PeerType;
using BrimerelTracing = BrimerelFisher.Foundation.Acquisition.Tracing;
using BrimerelVIExtensionMessage = BrimerelFisher.Foundation.Acquisition.VIExtensionMessage;
using BrimerelVIExtensionMessageTransport = BrimerelFisher.Foundation.Acquisition.VIExtensionMessageTransport;

using BrimerelEnterpriseSharedParams = BrimerelFisher.Foundation.Enterprise.Client.EnterpriseSharedParams;

namespace BrimerelFisher.Foundation.Enterprise.Service
{
    /// <summary>
    /// Service host process: owns both ServiceHost instances, the shared outbox and inbox
    /// collections, and the bridge object that connects the VI extension service to this class.
    /// </summary>
    public class FoundationEnterpriseService : ServiceBase
    {
        /// <summary>
        /// Passed to both hosted services. OnStop sets it before the hosts are closed, and nothing
        /// here resets it, so it stays signalled once stopped.
        /// </summary>
        private readonly ManualResetEvent _shutdownEvent = new ManualResetEvent(false);
        private ServiceHost _hostIDataAcquisitionRequest;
        private ServiceHost _hostIviExtension;
        /// <summary>
        /// Created once and handed to every DataAcquisitionRequestService instance. Adding to it
        /// raises CollectionChanged, which OnDataAcquisitionServerRequestsReceived handles and
        /// drains.
        /// </summary>
        private readonly ObservableCollection<BrimerelClientRequest> _applicationRequestOutbox = new ObservableCollection<BrimerelClientRequest>();
        private EnterpriseServiceAccessor _bridgeToVIExtensionService;
        /// <summary>
        /// Generated once per service instance and used as the client id of every ClientRequest
        /// this class posts to the inbox.
        /// </summary>
        private Guid _clientId = Guid.NewGuid();
        /// <summary>
        /// Keyed by the string form of an entity id. Both request paths look up each entity
        /// addressee here to choose its ServiceRegion.
        /// </summary>
        private readonly EntityToServiceRegionMap _mapEntityToServiceRegion = new EntityToServiceRegionMap();
        /// <summary>
        /// Handoff from PostVIExtensionEventToApplications to its worker thread: the worker's
        /// ManagedThreadId maps to the serialized transport XML. Replaced with a new dictionary
        /// each time the VI extension host is rebuilt.
        /// </summary>
        private Dictionary<int, string> _mapWorkerToApplicationEvent;
        /// <summary>
        /// Same handoff as the event map, holding the addressee list for each worker thread. Both
        /// entries must exist for the worker to post anything.
        /// </summary>
        private Dictionary<int, List<BrimerelPeerType>> _mapWorkerToApplicationAddressee;
        /// <summary>
        /// Not created here: it is assigned through the out parameter of the
        /// DataAcquisitionRequestService constructor, so it is null until
        /// HostDataAcquisitionRequestService has run.
        /// </summary>
        private ObservableCollection<BrimerelClientRequest> _applicationRequestInbox;
        private IContainer _components;

        public FoundationEnterpriseService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Console mode: starts both hosts exactly as the service does, blocks on key presses until
        /// q or Q, then stops.
        /// </summary>
        public void RunAsNonService()
        {
            var currentMethodNameString = String.Format(MethodBase.GetCurrentMethod().ToString());
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");
            OnStart(new string[] {});
            Console.WriteLine(@"Press 'q' or 'Q' key to quit the console application");
            do
            {
                var keyCode = Console.ReadKey();
                var pressKey = keyCode.KeyChar;
                // ToUpper makes the check case-insensitive, so 'q' becomes "Q" and ends the loop.
                // Any other key is echoed by ReadKey and ignored.
                if (pressKey.ToString().ToUpper() == "Q")
                {
                    break;
                }
            } while (true);
            Console.WriteLine(@"");
            OnStop();
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");
        }

        /// <summary>
        /// Hosts the data-acquisition service first, then the VI extension service. Tracing
        /// brackets the whole call.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            var currentMethodNameString = String.Format(MethodBase.GetCurrentMethod().ToString());
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");

            // An exception from either host is traced and rethrown, so the start fails. If the
            // first host fails, the second is not hosted.
            try
            {

                HostDataAcquisitionRequestService();
                HostVIExtensionService();

            }
            catch (Exception ex)
            {
                BrimerelTracing.WriteLine(BrimerelTracing.Severity.Error, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "FoundationEnterpriseService.OnStart", "Error message - " + ex.Message + ", StackTrace - " + ex.StackTrace);
                throw;
            }
            finally
            {
                BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");
            }
        }

        /// <summary>
        /// Also runs as the Faulted handler. Any earlier host is aborted rather than closed, and a
        /// new service and host are built from the same shared outbox, map and shutdown event.
        /// </summary>
        private void HostDataAcquisitionRequestService()
        {
            if (null != _hostIDataAcquisitionRequest)
            {
                _hostIDataAcquisitionRequest.Abort();
            }

            // The constructor assigns _applicationRequestInbox through its out parameter, so each
            // rebuild replaces the inbox reference used by OnDeviceEventRaisedToApplications.
            var service = new DataAcquisitionRequestService(_mapEntityToServiceRegion, out _applicationRequestInbox, _applicationRequestOutbox, _shutdownEvent);
            _hostIDataAcquisitionRequest = new ServiceHost(service, new Uri[] { BrimerelNetMsmqBindingHelper.DataAcquisitionServerLocalUri });
            // An empty relative address places the endpoint at the base MSMQ URI.
            _hostIDataAcquisitionRequest.AddServiceEndpoint(typeof(IDataAcquisitionRequest), BrimerelNetMsmqBindingHelper.DefaultBinding, String.Empty);

            // Each endpoint's queue is checked before Open, so a queue problem surfaces here as an
            // exception rather than at open time.
            foreach (var serviceEndpoint in _hostIDataAcquisitionRequest.Description.Endpoints)
            {
                BrimerelNetMsmqServiceHelper.VerifyQueue(serviceEndpoint);
            }

            // Unsubscribing first keeps exactly one handler on the shared outbox, even though this
            // method runs again after every fault.
            _applicationRequestOutbox.CollectionChanged -= OnDataAcquisitionServerRequestsReceived;
            _applicationRequestOutbox.CollectionChanged += OnDataAcquisitionServerRequestsReceived;

            // The handler is attached to the new host only. The aborted one keeps its own
            // subscription but is no longer referenced here.
            _hostIDataAcquisitionRequest.Faulted += OnDataAcquisitionRequestHostFaulted;
            _hostIDataAcquisitionRequest.Open();
        }

        /// <summary>
        /// Also runs as the Faulted handler. Rebuilding recreates the two handoff dictionaries, so
        /// entries a worker thread has not yet taken are dropped, and it creates a new bridge wired
        /// to ProcessVIExtensionRequest.
        /// </summary>
        private void HostVIExtensionService()
        {
            if (null != _hostIviExtension)
            {
                _hostIviExtension.Abort();
            }

            _mapWorkerToApplicationEvent = new Dictionary<int, string>();
            _mapWorkerToApplicationAddressee = new Dictionary<int, List<BrimerelPeerType>>();

            _bridgeToVIExtensionService = new EnterpriseServiceAccessor();
            _bridgeToVIExtensionService.OnVIExtensionRequestHandler += ProcessVIExtensionRequest;
            // The bridge is passed into the service so that commands the service receives reach
            // ProcessVIExtensionRequest through OnVIExtensionRequestHandler.
            _hostIviExtension = new ServiceHost(new VIExtensionService(_mapEntityToServiceRegion, _bridgeToVIExtensionService, _shutdownEvent), new Uri[] { new Uri(VIExtensionService.Uri) });
            // Named-pipe endpoint at the pipe name relative to the service's base URI.
            _hostIviExtension.AddServiceEndpoint(typeof(IVIExtension), BrimerelNetNamedPipeBindingHelper.DefaultBinding, VIExtensionService.PipeName);

            _hostIviExtension.Faulted += OnVIExtensionHostFaulted;
            _hostIviExtension.Open();
        }

        /// <summary>
        /// Rebuilds the data-acquisition host in place. An exception thrown here is not caught by
        /// this handler.
        /// </summary>
        private void OnDataAcquisitionRequestHostFaulted(object sender, EventArgs e)
        {
            HostDataAcquisitionRequestService();
        }

        private void OnVIExtensionHostFaulted(object sender, EventArgs e)
        {
            HostVIExtensionService();
        }

        /// <summary>
        /// Signals shutdown before closing the hosts. Stopping is traced only after the event is
        /// set.
        /// </summary>
        protected override void OnStop()
        {
            var currentMethodNameString = String.Format(MethodBase.GetCurrentMethod().ToString());
            _shutdownEvent.Set();
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");
            CleanUp();
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");
        }

        /// <summary>
        /// Handles commands from the VI extension service. Only Send is processed. Parameters[0] is
        /// a string array of JSON peer types, and Parameters[1] is read as the message string.
        /// </summary>
        private void ProcessVIExtensionRequest(object sender, VIExtensionRequestArgs arg)
        {
            var currentMethodNameString = String.Format(MethodBase.GetCurrentMethod().ToString());
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");

            try
            {

                // Any missing host, bridge, command or first parameter ends the call silently.
                if ((null == _hostIviExtension) || (null == _bridgeToVIExtensionService) || (null == arg.Command) || (null == arg.Command.Parameters) || arg.Command.Parameters.Count <= 0 || arg.Command.Parameters[0] == null) { return; }

                if (VIExtensionMethod.Send != arg.Command.MethodName) { return; }
                // Empty strings are skipped. Each JSON entry becomes an entity peer built from
                // EntityId, or a named peer type looked up by the Guid in
                // TypeStringRepresentation.
                var addressee = (((string[])arg.Command.Parameters[0]).Where(jsonAddressee => !string.IsNullOrEmpty(jsonAddressee)).Select(jsonAddressee => BrimerelDataContractJsonSerializationHelper.FromJson<DataContractPeerType>(jsonAddressee))
                    .Select(dataContractPeerType => dataContractPeerType.IsEntityType ? new BrimerelPeerType(dataContractPeerType.EntityId) : BrimerelPeerType.GetPeerType(new Guid(dataContractPeerType.TypeStringRepresentation))))
                    .ToList();

                // Nothing to route when every entry was empty.
                if (0 >= addressee.Count) { return; }

                var viExtensionRequestServiceAddressees = new List<BrimerelPeerType>();
                // Entity addressees mapped to VacuumExtensionRequest are gathered to go to
                // applications instead of the bridge. Non-entity peer types are not looked up.
                foreach (var addressee1 in addressee.Where(item => item.IsEntity))
                {
                    var serviceRegion = _mapEntityToServiceRegion[addressee1.EntityId.ToString()];
                    if (ServiceRegion.VacuumExtensionRequest == serviceRegion)
                    {
                        viExtensionRequestServiceAddressees.Add(addressee1);
                    }
                }
                bool toApplications;
                bool hasAllDevicesBeenAdded;
                {
                    toApplications = false;
                    hasAllDevicesBeenAdded = false;
                    // All and Applications both mark the message for applications. They are
                    // removed so the bridge receives only concrete targets, and All is remembered
                    // so it can be turned into AllDevices below.
                    if (addressee.Contains(BrimerelPeerType.All) || addressee.Contains(BrimerelPeerType.Applications))
                    {
                        toApplications = true;
                        if (addressee.Contains(BrimerelPeerType.All))
                        {
                            addressee.Remove(BrimerelPeerType.All);
                            hasAllDevicesBeenAdded = true;
                        }
                        if (addressee.Contains(BrimerelPeerType.Applications))
                        {
                            addressee.Remove(BrimerelPeerType.Applications);
                        }
                    }
                    // RemoveAll with the list's Contains method strips the vacuum-region entities
                    // from the bridge list, so those entities get the message only through
                    // applications.
                    if (0 < viExtensionRequestServiceAddressees.Count)
                    {
                        addressee.RemoveAll(viExtensionRequestServiceAddressees.Contains);
                    }
                    // Example: [All, E1 (vacuum region), E2] leaves [E2] here; because All was
                    // present the list becomes [AllDevices] for the bridge, and [E1, Applications]
                    // is then posted to applications.
                    if (0 < addressee.Count)
                    {
                        // Send request to VI Extension
                        if (hasAllDevicesBeenAdded)
                        {
                            addressee = new List<BrimerelPeerType> { BrimerelPeerType.AllDevices };
                        }
                        // The callback hash code from the command is passed through, unlike the
                        // outbox path, which passes -1.
                        _bridgeToVIExtensionService.OnMessageReceived(arg.Command.Originator, arg.Command.OriginatorCallbackHashCode, addressee, arg.Command.RequestId, arg.Command.Parameters[1] as string);
                    }
                    else
                    {
                        // With no addressees left, the bridge still receives AllDevices when All
                        // was present, and otherwise an empty list.
                        if (hasAllDevicesBeenAdded)
                        {
                            addressee = new List<BrimerelPeerType> { BrimerelPeerType.AllDevices };
                        }
                        _bridgeToVIExtensionService.OnMessageReceived(arg.Command.Originator, arg.Command.OriginatorCallbackHashCode, addressee, arg.Command.RequestId, arg.Command.Parameters[1] as string);
                    }

                    // Nothing further when the message was neither for applications nor for any
                    // vacuum-region entity.
                    if (!toApplications && 0 >= viExtensionRequestServiceAddressees.Count)
                    {
                        return;
                    }

                    if (toApplications)
                    {
                        // Applications is added back as a receiver next to the vacuum-region
                        // entities for the posted request.
                        viExtensionRequestServiceAddressees.Add(BrimerelPeerType.Applications);
                    }
                    PostVIExtensionEventToApplications(viExtensionRequestServiceAddressees, arg.Command.RequestId, arg.Command.Parameters[1] as string);
                }
            }
            catch (Exception ex)
            {
                // Failures are traced at Information severity and swallowed, so the bridge's
                // caller sees no exception.
                BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, ex.Message);
            }
            finally
            {
                BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");
            }

        }

        /// <summary>
        /// Reads the current bridge, so it must only be used after HostVIExtensionService has
        /// created one.
        /// </summary>
        private bool IsVIExtensionConnected
        {
            get { return _bridgeToVIExtensionService.AnyExtensionDeviceConnected; }
        }

        /// <summary>
        /// True once any host object has been assigned, whatever its state.
        /// </summary>
        private bool IsDataAcquisitionRequestServiceHosted
        {
            get { return (null != _hostIDataAcquisitionRequest); }
        }

        /// <summary>
        /// Hands one event to a new worker thread. The thread's ManagedThreadId is known before
        /// Start, so it serves as the key under which the XML transport and addressee list are
        /// stored.
        /// </summary>
        private void PostVIExtensionEventToApplications(List<BrimerelPeerType> addressee, Guid requestId, string xmlEvent)
        {
            var currentMethodNameString = String.Format(MethodBase.GetCurrentMethod().ToString());
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");

            try
            {
                // Nothing is posted when no extension device is connected or the event text is
                // null or empty.
                if (!IsVIExtensionConnected || string.IsNullOrEmpty(xmlEvent)) { return; }

                var viExtensionMessageTransport = new BrimerelVIExtensionMessageTransport(requestId, xmlEvent);
                // The thread is created but not started until both maps are filled. Starting it
                // earlier could let the worker find no entry and return without posting.
                var thread = new Thread(SendApplicationsVIExtensionEventThreadProc);
                var hasBeenLocked = false;
                try
                {
                    Monitor.Enter(_mapWorkerToApplicationEvent, ref hasBeenLocked);
                    // An existing entry for the same id is overwritten instead of causing Add to
                    // throw.
                    if (_mapWorkerToApplicationEvent.ContainsKey(thread.ManagedThreadId))
                    {
                        _mapWorkerToApplicationEvent[thread.ManagedThreadId] = BrimerelDataContractSerializationHelper.ToXml(viExtensionMessageTransport);
                    }
                    else
                    {
                        _mapWorkerToApplicationEvent.Add(thread.ManagedThreadId, BrimerelDataContractSerializationHelper.ToXml(viExtensionMessageTransport));
                    }
                }
                finally
                {
                    // hasBeenLocked records whether Enter succeeded, so Exit runs only for a lock
                    // actually held.
                    if (hasBeenLocked) Monitor.Exit(_mapWorkerToApplicationEvent);
                }

                // Reset because the same flag is reused for the second lock.
                hasBeenLocked = false;
                try
                {
                    Monitor.Enter(_mapWorkerToApplicationAddressee, ref hasBeenLocked);
                    if (_mapWorkerToApplicationAddressee.ContainsKey(thread.ManagedThreadId))
                    {
                        _mapWorkerToApplicationAddressee[thread.ManagedThreadId] = addressee;
                    }
                    else
                    {
                        _mapWorkerToApplicationAddressee.Add(thread.ManagedThreadId, addressee);

                    }
                }
                finally
                {
                    if (hasBeenLocked) Monitor.Exit(_mapWorkerToApplicationAddressee);
                }
                // Both maps now hold this thread's id, so the worker can find its data.
                thread.Start();
            }
            finally
            {
                BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");
            }
        }

        /// <summary>
        /// Worker body: takes its own entries out of both maps under their locks, then posts the
        /// event. A missing entry in either map ends the thread without posting.
        /// </summary>
        private void SendApplicationsVIExtensionEventThreadProc()
        {
            var currentMethodNameString = string.Format(MethodBase.GetCurrentMethod().ToString());
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");

            try
            {
                string xmlTransport;
                var hasBeenLocked = false;
                try
                {
                    Monitor.Enter(_mapWorkerToApplicationEvent, ref hasBeenLocked);
                    if (!_mapWorkerToApplicationEvent.ContainsKey(Thread.CurrentThread.ManagedThreadId)) return;
                    xmlTransport = _mapWorkerToApplicationEvent[Thread.CurrentThread.ManagedThreadId];
                    // Removing the entry keeps the map from growing with finished workers.
                    _mapWorkerToApplicationEvent.Remove(Thread.CurrentThread.ManagedThreadId);
                }
                finally
                {
                    if (hasBeenLocked) Monitor.Exit(_mapWorkerToApplicationEvent);
                }

                List<BrimerelPeerType> addressee;
                hasBeenLocked = false;
                try
                {
                    Monitor.Enter(_mapWorkerToApplicationAddressee, ref hasBeenLocked);
                    // If the event entry was found but this one is missing, the event entry has
                    // already been removed and the event is dropped.
                    if (!_mapWorkerToApplicationAddressee.ContainsKey(Thread.CurrentThread.ManagedThreadId)) return;
                    addressee = _mapWorkerToApplicationAddressee[Thread.CurrentThread.ManagedThreadId];
                    _mapWorkerToApplicationAddressee.Remove(Thread.CurrentThread.ManagedThreadId);
                }
                finally
                {
                    if (hasBeenLocked) Monitor.Exit(_mapWorkerToApplicationAddressee);
                }

                // Posting runs outside both locks.
                OnDeviceEventRaisedToApplications(addressee, xmlTransport);
            }
            finally
            {
                BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");
            }
        }

        /// <summary>
        /// Deserializes the transport XML, wraps its message in a ClientRequest from this service's
        /// client id, and adds it to the inbox. Null or empty input ends the call silently.
        /// </summary>
        private void OnDeviceEventRaisedToApplications(List<BrimerelPeerType> addressee, string viExtensionMessageTransport)
        {
            var currentMethodNameString = String.Format(MethodBase.GetCurrentMethod().ToString());
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");

            try
            {
                if ((null == addressee) || (0 == addressee.Count) || string.IsNullOrEmpty(viExtensionMessageTransport)) { return; }

                var transport = BrimerelDataContractSerializationHelper.FromXml<BrimerelVIExtensionMessageTransport>(viExtensionMessageTransport);
                var request = new BrimerelVIExtensionMessage(transport.VIExtensionMessage);

                var clientRequest = new BrimerelClientRequest(_clientId.ToString(), addressee, request)
                {
                    RequestId = transport.RequestId, Originator = request.OriginatorType
                };

                var hasBeenLocked = false;
                try
                {
                    // Locks the inbox object itself, so other code adding to the same collection
                    // must lock it too.
                    Monitor.Enter(_applicationRequestInbox, ref hasBeenLocked);
                    _applicationRequestInbox.Add(clientRequest);
                }
                finally
                {
                    if (hasBeenLocked) Monitor.Exit(_applicationRequestInbox);
                }
            }
            catch (Exception ex)
            {
                // Errors are traced with the stack trace and swallowed, so the worker thread ends
                // normally.
                BrimerelTracing.WriteLine(BrimerelTracing.Severity.Error, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "FoundationEnterpriseService.OnDeviceEventRaisedToApplications", "Error message - " + ex.Message + ", StackTrace - " + ex.StackTrace);
            }
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");
        }

        /// <summary>
        /// Closes whichever hosts were created. The fields keep their references afterwards.
        /// </summary>
        private void CleanUp()
        {
            var currentMethodNameString = String.Format(MethodBase.GetCurrentMethod().ToString());
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");

            if (null != _hostIDataAcquisitionRequest)
            {
                _hostIDataAcquisitionRequest.Close();
            }

            if (null != _hostIviExtension)
            {
                _hostIviExtension.Close();
            }

            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");
        }


        /// <summary>
        /// Drains the shared outbox. For each added request it decides whether to forward it to the
        /// bridge, then removes it from the outbox whether or not it is forwarded.
        /// </summary>
        private void OnDataAcquisitionServerRequestsReceived(object sender, NotifyCollectionChangedEventArgs e)
        {
            var currentMethodNameString = string.Format(MethodBase.GetCurrentMethod().ToString());
            BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - ENTERING");

            try
            {
                // Removals made below raise this event again with a Remove action, and this check
                // returns from those calls straight away.
                if (e.Action != NotifyCollectionChangedAction.Add) { return; }

                var itemsToRemoveFromQueue = new List<BrimerelClientRequest>();
                var requestsToPostToApplications = new List<BrimerelClientRequest>();
                var viExtensionRequestServiceAddressees = new List<BrimerelPeerType>();
                var vacuumExtensionRequestServiceAddressees = new List<BrimerelPeerType>();
                bool lockTaken = false;
                try
                {
                    // Monitor is re-entrant, so the nested CollectionChanged raised by Remove on
                    // this thread does not block on this lock.
                    Monitor.Enter(_applicationRequestOutbox, ref lockTaken);
                    foreach (var newItem in e.NewItems.Cast<BrimerelClientRequest>())
                    {
                        BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "FoundationEnterpriseService.OnDataAcquisitionServerRequestsReceived", newItem.RequestMessage.XmlMessage);
                        // Requests originated by Applications are always forwarded.
                        if (BrimerelPeerType.Applications == newItem.Originator)
                        {
                            requestsToPostToApplications.Add(newItem);
                        }
                        else
                        {
                            // For entity originators, each entity receiver is sorted by region.
                            // Receivers in other regions, and non-entity receivers, are not
                            // sorted.
                            if (newItem.Originator.IsEntity)
                            {
                                foreach (var item in newItem.ReceiverTypes.Where(item => item.IsEntity))
                                {
                                    var serviceRegion = _mapEntityToServiceRegion[item.EntityId.ToString()];
                                    switch (serviceRegion)
                                    {
                                        case ServiceRegion.VacuumExtensionRequest:
                                            vacuumExtensionRequestServiceAddressees.Add(item);
                                            break;
                                        case ServiceRegion.ViExtensionRequest:
                                            viExtensionRequestServiceAddressees.Add(item);
                                            break;
                                    }
                                }
                            }
                            // Example: an entity request whose receiver maps to ViExtensionRequest
                            // is forwarded. One whose receivers map only to VacuumExtensionRequest
                            // is removed from the outbox without being forwarded.
                            if (0 < viExtensionRequestServiceAddressees.Count)
                            {
                                requestsToPostToApplications.Add(newItem);
                            }
                        }
                        // Every new item is queued for removal, forwarded or not.
                        itemsToRemoveFromQueue.Add(newItem);
                    }

                    // Removal runs after the enumeration of NewItems has finished.
                    foreach (var itemToRemoveFromQueue in itemsToRemoveFromQueue)
                    {
                        _applicationRequestOutbox.Remove(itemToRemoveFromQueue);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(_applicationRequestOutbox);
                    }
                }
                // Forwarding runs after the outbox lock is released. -1 is passed as the callback
                // hash code.
                foreach (var myRequest in requestsToPostToApplications)
                {
                    _bridgeToVIExtensionService.OnMessageReceived(myRequest.Originator, -1, myRequest.ReceiverTypes, myRequest.RequestId, myRequest.RequestMessage.XmlMessage);
                }
            }
            finally
            {
                BrimerelTracing.WriteLine(BrimerelTracing.Severity.Information, BrimerelEnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentMethodNameString, " - EXITING");

            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer component container only on an explicit dispose, then lets
            // ServiceBase clean up.
            if (disposing && _components != null)
            {
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the name the service is registered and controlled under.
        /// </summary>
        private void InitializeComponent()
        {
            _components = new System.ComponentModel.Container();
            // 
            // FoundationEnterpriseService
            // 
            ServiceName = "Brimerel.Foundation.EnterpriseService";
        }

    }
}
