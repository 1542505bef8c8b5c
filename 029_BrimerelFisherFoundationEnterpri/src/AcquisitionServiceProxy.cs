/*
 * Connects to a local acquisition service and relays between it and enterprise messaging
 * collections. Events raised by an AcquisitionMonitor become DataAcquisitionSystemEvent messages
 * in the event outbox. Legacy method requests added to the request inbox are run against
 * IAcquisition, and replies go to the response outbox. The constructor hands the new inbox back
 * through an out parameter and starts a thread that makes one connection attempt, then starts a
 * monitor thread that tears the connection down or sets it up again until the shutdown event is
 * set. _acqService, IsConnected and the cached ActiveRunInfo are shared by those threads and the
 * event handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using ServiceProcessStandIn;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects;

namespace BrimerelFisher.Foundation.Enterprise.Client
{
    /// <summary>
    /// A class that monitors the Acquisition Service.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is wired in to more client libs.")]
    internal class AcquisitionServiceProxy
    {
        /// <summary>
        /// Names the cause passed to TearDownAcquisition: the service stopped, or an InstConfig
        /// process was found while connected.
        /// </summary>
        private enum AcquisitionTearDownReason
        {
            AcquisitionServiceStopped,
            InstrConfigRunning,
        }

        /// <summary>
        /// Service name passed to ServiceController when checking whether the acquisition service
        /// is installed and running.
        /// </summary>
        private const string AcquisitionServiceName = "BrimerelFisher.Foundation.AcquisitionService";
        /// <summary>
        /// Host name given to AcquisitionService.Disconnect when a connection is dropped.
        /// </summary>
        private const string LocalHost = "localhost" ;

        /// <summary>
        /// Owned by the caller; once set, the monitor thread leaves its loops. A ManualResetEvent
        /// stays set, so every later WaitOne on it returns true at once.
        /// </summary>
        private readonly ManualResetEvent _shutdownEvent;

        /// <summary>
        /// The connected service, or null when there is none. IsAcquisitionServiceConnected tests
        /// only this field, and OnExternalRequestsReceived leaves new requests alone while it is
        /// null.
        /// </summary>
        private IAcquisition _acqService;
        /// <summary>
        /// Replaced with a new instance each time SetupAcquisitionServiceEventMonitoring finds a
        /// service; DisconnectFromAcquisitionService disconnects whichever instance is current.
        /// </summary>
        private AcquisitionMonitor _acquisitionMonitor;

        /// <summary>
        /// Runs MonitorInstConfig. The initialization thread creates it only if nothing threw
        /// before that point.
        /// </summary>
        private Thread _threadMonitorInstConfig;

        /// <summary>
        /// Supplied by the caller; every monitor event handler adds to it while holding a lock on
        /// the collection itself.
        /// </summary>
        private readonly ObservableCollection<ClientRequest> _eventOutbox;
        /// <summary>
        /// Supplied by the caller; replies to requests that set RequireAnswer are added here.
        /// </summary>
        private readonly ObservableCollection<ClientRequest> _responseOutbox;
        /// <summary>
        /// Created here and handed out through the constructor's out parameter. An Add on an
        /// ObservableCollection raises CollectionChanged synchronously, so
        /// OnExternalRequestsReceived runs on the thread of whoever adds to it.
        /// </summary>
        private readonly ObservableCollection<ClientRequest> _requestInbox;

        /// <summary>
        /// Process name given to Process.GetProcessesByName, which matches names without the file
        /// extension. Finding one makes initialization skip connecting and makes MonitorInstConfig
        /// tear down a connection whose status is Running.
        /// </summary>
        private const string InstrConfigProcessName = "InstConfig";

        /// <summary>
        /// Event fired when a Enterprise Service availability changes.  
        /// By default, messaging support is turned on so that the client
        /// IPC classes can initialize.  Enterprise startup validates
        /// supported services and sends a message to turn off messaging
        /// if no supported services are available.  So this event fires
        /// AFTER we have already sent the initial service state message.
        /// Clients who will be sending the service state event (on our behalf) 
        /// need to report on the availability for this service.
        /// </summary>
        public static event EventHandlerTemplate<EnterpriseSupportedService, bool> EnterpriseSupportedServiceAvailabilityChanged = delegate { };

        /// <summary>
        /// Run state and active sequence and sample ids cached from service events and stamped onto
        /// outgoing events. RunStateChanged sets the state and RunEventNotify sets the ids.
        /// </summary>
        private readonly ActiveRunInfo _activeRunInfo = new ActiveRunInfo();

        /// <summary>
        /// Returns as soon as the initializer thread is started, so the proxy is usually not
        /// connected yet. Requests added before a connection exists stay in the inbox with a
        /// warning. An exception in the body is only traced, and it leaves requestInbox null if it
        /// came before the inbox was handed out.
        /// </summary>
        public AcquisitionServiceProxy(out ObservableCollection<ClientRequest> requestInbox, ObservableCollection<ClientRequest> responseOutbox, ObservableCollection<ClientRequest> eventOutbox, ManualResetEvent shutdownEvent)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "AcquisitionServiceProxy.AcquisitionServiceProxy", "enter");

            // An out parameter must be assigned on every path that returns, including the catch
            // path, so it starts as null.
            requestInbox = null;

            try
            {
                _requestInbox = new ObservableCollection<ClientRequest>();
                // Subscribed before the inbox is handed out, so every Add made by a caller reaches
                // the handler.
                _requestInbox.CollectionChanged += OnExternalRequestsReceived;

                requestInbox = _requestInbox;

                _eventOutbox = eventOutbox;
                _responseOutbox = responseOutbox;

                _shutdownEvent = shutdownEvent;

                // Runs last, after the outboxes and the shutdown event are stored, because the
                // threads it starts use them.
                InitializeAcquisitionService();
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "AcquisitionServiceProxy.AcquisitionServiceProxy", exception.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "AcquisitionServiceProxy.AcquisitionServiceProxy", "initialized");
            }
        }

        /// <summary>
        /// Moves the process and service checks and the one-second pause in SetUpAcquisition onto a
        /// new thread so they do not block construction. A failure to start that thread is only
        /// traced.
        /// </summary>
        private void InitializeAcquisitionService()
        {
            try
            {
                // A Thread created this way is a foreground thread by default. This one ends after
                // its single connection attempt and the start of the monitor thread.
                var acqServiceInitializer = new Thread(InitializeAcquisitionServiceThreadProc);

                acqServiceInitializer.Start();
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, exception.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "exit");
            }
        }

        /// <summary>
        /// Makes one connection attempt at startup and then starts MonitorInstConfig, which handles
        /// every later connect and disconnect. An exception before the monitor thread starts, such
        /// as one from the status checks, is traced and leaves the proxy without a monitor thread.
        /// </summary>
        private void InitializeAcquisitionServiceThreadProc()
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "enter");

                var processes = Process.GetProcessesByName(InstrConfigProcessName);

                // Example: with no InstConfig process and the service running, the status checks
                // below decide. With one InstConfig process, or with the service stopped or not
                // installed, no attempt is made and IsConnected keeps its default false.
                if (processes.Length == 0 && IsAcquisitionServiceInstalledAndRunning())
                {
                    // String.CompareTo is a culture-sensitive comparison that returns 0 when the
                    // strings compare equal. Running, Failed and Terminating are accepted, and any
                    // other status skips the attempt. A null RegAcqSvcOperationStatus would throw
                    // here and be traced by the catch below.
                    if (ConfigInfo.RegAcqSvcOperationStatus.CompareTo(ServiceOperation.Running.ToString()) == 0 ||
                        ConfigInfo.RegAcqSvcOperationStatus.CompareTo(ServiceOperation.Failed.ToString()) == 0 ||
                        ConfigInfo.RegAcqSvcOperationStatus.CompareTo(ServiceOperation.Terminating.ToString()) == 0)
                    {
                        // IsConnected takes SetUpAcquisition's result, so a failed connect or
                        // event hookup leaves it false for MonitorInstConfig to retry.
                        IsConnected = SetUpAcquisition();
                    }
                }

                // Named so the thread can be told apart while debugging. As a foreground thread it
                // keeps the process alive until the shutdown event ends its loop.
                _threadMonitorInstConfig = new Thread(MonitorInstConfig) { Name = "Monitor InstConfig" };

                _threadMonitorInstConfig.Start();
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, exception.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "exit");
            }
        }

        /// <summary>
        /// Set to true when SetUpAcquisition succeeds. It is cleared by
        /// DisconnectFromAcquisitionService and by storing the negated TearDownAcquisition result.
        /// It is written from the initialization and monitor threads, and
        /// DisconnectFromAcquisitionService acts only while it is true.
        /// </summary>
        protected bool IsConnected { get; private set; }

        #region Private Methods

        // ReSharper disable InconsistentNaming

        private void SetupAcquisitionServiceEventMonitoring()
        {
            // Without a service there is nothing to monitor, so no monitor is created and the
            // previous monitor field stays as it was.
            if (null == _acqService)
            {
                return;
            }

            if (_acquisitionMonitor != null)
            {
                _acquisitionMonitor = null;
            }

            // A fresh monitor is built on each call, so the handlers below are attached to this
            // instance only.
            _acquisitionMonitor = new AcquisitionMonitor();

            // All ten handlers are attached before Connect, so any event raised during or after
            // the connect reaches them.
            _acquisitionMonitor.Resumed += Resumed;
            _acquisitionMonitor.Paused += Paused;
            _acquisitionMonitor.ConfigurationChanged += ConfigurationChanged;
            _acquisitionMonitor.DeviceStatusChanged += DeviceStatusChanged;
            _acquisitionMonitor.RunStateChanged += RunStateChanged;
            _acquisitionMonitor.SequenceListChanged += SequenceListChanged;
            _acquisitionMonitor.RunEventNotify += RunEventNotify;
            _acquisitionMonitor.ServiceStateChanged += ServiceStateChanged;
            _acquisitionMonitor.SequenceChanged += SequenceChanged;
            _acquisitionMonitor.DeviceEventRaised += OnDeviceEventRaised;

            _acquisitionMonitor.Connect(_acqService, true);
        }

        /// <summary>
        /// Puts the cached run state back to Unknown and both ids back to Guid.Empty through
        /// ActiveRunInfo.Reset.
        /// </summary>
        private void ResetRunInfo()
        {
            _activeRunInfo.Reset();
        }

        /// <summary>
        /// Forwards a device event. The event args are serialized with
        /// DeviceEventArgsTransferObject, stamped with the local time and the cached run state and
        /// ids, and queued for applications. The monitor handlers below follow the same build, wrap
        /// and enqueue steps and differ in context and payload.
        /// </summary>
        private void OnDeviceEventRaised(object sender, DeviceEventArgs deviceEventInfo)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            // DateTime.Now is local time, taken when the handler runs rather than when the service
            // raised the event.
            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                SerializedTransferInfo = DeviceEventArgsTransferObject.CreateTransferInfo(deviceEventInfo),
                EventContext = DataAcquisitionSystemEventContext.DeviceEventRaised,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = _activeRunInfo.ActiveSequenceId,
                ActiveSampleId = _activeRunInfo.ActiveSampleId
            };

            // Uses an empty client id with Applications as the only recipient type; Originator
            // marks the acquisition service as the source.
            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            // The lock is taken on the outbox itself, so adds from concurrent handlers are
            // serialized with any other code that locks the same collection.
            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Sends only the notice that the sequence list changed. No event args are serialized, so
        /// the payload is an empty string.
        /// </summary>
        private void SequenceListChanged(object sender, InstrumentEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                SerializedTransferInfo = string.Empty,
                EventContext = DataAcquisitionSystemEventContext.SequenceListChanged,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = _activeRunInfo.ActiveSequenceId,
                ActiveSampleId = _activeRunInfo.ActiveSampleId
            };

            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Forwards a run state change after first caching the new state.
        /// </summary>
        private void RunStateChanged(object sender, RunStateEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            // Updated before the event is built, so ActiveRunState in this event and in later
            // events reports the new state.
            _activeRunInfo.CurrentRunState = e.RunState.RunState;

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                SerializedTransferInfo = RunStateEventArgsTransferObject.CreateTransferInfo(e),
                EventTime = DateTime.Now,
                EventContext = DataAcquisitionSystemEventContext.RunStateChanged,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = _activeRunInfo.ActiveSequenceId,
                ActiveSampleId = _activeRunInfo.ActiveSampleId
            };

            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Forwards a sequence change with its args serialized by SequenceEventArgsTransferObject.
        /// The cached state is read here, not changed.
        /// </summary>
        private void SequenceChanged(object sender, SequenceEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                SerializedTransferInfo = SequenceEventArgsTransferObject.CreateTransferInfo(e),
                EventContext = DataAcquisitionSystemEventContext.SequenceChanged,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = _activeRunInfo.ActiveSequenceId,
                ActiveSampleId = _activeRunInfo.ActiveSampleId
            };

            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Forwards a service state change. EventArgs carries no data, so SerializedTransferInfo is
        /// not assigned and keeps whatever value a new DataAcquisitionSystemEvent has.
        /// </summary>
        private void ServiceStateChanged(object sender, EventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                EventContext = DataAcquisitionSystemEventContext.ServiceStateChanged,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = _activeRunInfo.ActiveSequenceId,
                ActiveSampleId = _activeRunInfo.ActiveSampleId
            };

            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Forwards a configuration change the same way as ServiceStateChanged, with no serialized
        /// payload.
        /// </summary>
        private void ConfigurationChanged(object sender, EventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                EventContext = DataAcquisitionSystemEventContext.ConfigurationChanged,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = _activeRunInfo.ActiveSequenceId,
                ActiveSampleId = _activeRunInfo.ActiveSampleId
            };

            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Forwards a device status change with its args serialized by
        /// DeviceStatusEventArgsTransferObject.
        /// </summary>
        private void DeviceStatusChanged(object sender, DeviceStatusEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                SerializedTransferInfo = DeviceStatusEventArgsTransferObject.CreateTransferInfo(e),
                EventContext = DataAcquisitionSystemEventContext.DeviceStatusChanged,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = _activeRunInfo.ActiveSequenceId,
                ActiveSampleId = _activeRunInfo.ActiveSampleId
            };

            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Forwards a resume notice with the cached state and no serialized payload.
        /// </summary>
        private void Resumed(object sender, InstrumentEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                EventContext = DataAcquisitionSystemEventContext.Resumed,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = _activeRunInfo.ActiveSequenceId,
                ActiveSampleId = _activeRunInfo.ActiveSampleId
            };

            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Forwards a run event and updates the cached ids. Unlike the other handlers, the outgoing
        /// event carries the sequence and sample ids from the run event itself, not from the cache.
        /// The switch then copies them into the cache for later events.
        /// </summary>
        private void RunEventNotify(object sender, RunEventEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                SerializedTransferInfo = RunEventArgsTransferObject.CreateTransferInfo(e),
                EventContext = DataAcquisitionSystemEventContext.RunEventNotify,
                ActiveRunState = _activeRunInfo.CurrentRunState,
                ActiveSequenceId = e.RunEvent.SequenceId,
                ActiveSampleId = e.RunEvent.SampleId
            };

            {
                // Example: Starting clears the cached sequence id, Started with sequence S caches
                // S, Start with sample A caches A, and RequestsFinished clears A. A
                // DeviceStatusChanged event raised between Start and RequestsFinished therefore
                // reports S and A. Any other run event leaves the cache untouched.
                switch (e.RunEvent.RunEvent)
                {
                    case RunEvent.RequestsFinished:
                        // The sample id is cached at its Start, and cleared again when its
                        // requests have finished.
                        _activeRunInfo.ActiveSampleId = Guid.Empty;
                        break;
                    case RunEvent.Start:
                        _activeRunInfo.ActiveSampleId = dataAcquisitionSystemEvent.ActiveSampleId;
                        break;
                    case RunEvent.Starting:
                        // The sequence id is cleared at Starting and cached at Started. Events
                        // raised after Started report the sequence as active.
                        _activeRunInfo.ActiveSequenceId = Guid.Empty;
                        break;
                    case RunEvent.Started:
                        _activeRunInfo.ActiveSequenceId = dataAcquisitionSystemEvent.ActiveSequenceId;
                        break;
                }

                // Queued after the cache update, but this event's own ids were fixed when it was
                // built above.
                ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                    DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
                { Originator = PeerType.AcquisitionService };

                lock (_eventOutbox)
                {
                    _eventOutbox.Add(clientRequest);
                }

                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "event logged and exit");
            }
        }

        /// <summary>
        /// Forwards a pause notice. Only the time and context are set, so ActiveRunState and the
        /// ids keep the values a new DataAcquisitionSystemEvent has rather than the cached ones.
        /// </summary>
        private void Paused(object sender, InstrumentEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "start");

            DataAcquisitionSystemEvent dataAcquisitionSystemEvent = new DataAcquisitionSystemEvent()
            {
                EventTime = DateTime.Now,
                EventContext = DataAcquisitionSystemEventContext.Paused,
            };

            ClientRequest clientRequest = new ClientRequest(string.Empty, new List<PeerType> { PeerType.Applications },
                DataAcquisitionSystemEvent.Create(PeerType.AcquisitionService, dataAcquisitionSystemEvent))
            { Originator = PeerType.AcquisitionService };

            lock (_eventOutbox)
            {
                _eventOutbox.Add(clientRequest);
            }

            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + ".Event." + MethodBase.GetCurrentMethod().Name, "exit");
        }

        /// <summary>
        /// Connects if needed, pauses one second, hooks up event monitoring and reports the service
        /// as available. Returns false when the connect fails or anything throws before monitoring
        /// is set up, and true otherwise. An exception from an availability handler is traced but
        /// still returns true. It is called only from the initialization and monitor threads, which
        /// it blocks while it sleeps.
        /// </summary>
        private bool SetUpAcquisition()
        {
            Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "enter");

            bool result = false;

            try
            {
                // A reference that is already held is reused, skipping ConnectToAcquistionService.
                if (!IsAcquisitionServiceConnected())
                {
                    if (!ConnectToAcquistionService())
                    {
                        // Early return, so the exit trace below is skipped.
                        return false;
                    }
                }

                if (IsAcquisitionServiceConnected())
                {
                    // Blocks the calling thread for one second before the monitor is created.
                    Thread.Sleep(1000);

                    SetupAcquisitionServiceEventMonitoring();

                    result = true;

                    var start = DateTime.Now;

                    // Waits in 100 ms steps, for at most 10 seconds, while the event field is
                    // null.
                    while (EnterpriseSupportedServiceAvailabilityChanged == null && DateTime.Now - start < new TimeSpan(0, 0, 10))
                    {
                        Thread.Sleep(100);
                    }

                    if (EnterpriseSupportedServiceAvailabilityChanged != null)
                    {
                        // Reports the acquisition service as available; TearDownAcquisition raises
                        // the same event with false.
                        EnterpriseSupportedServiceAvailabilityChanged(EnterpriseSupportedService.AcquisitionService, true);
                    }

                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "exit");
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, exception.Message);
            }

            // Stays false unless the connected branch reached the assignment above.
            return result;
        }

        /// <summary>
        /// Disconnects from the service, drops its reference and reports the acquisition service as
        /// unavailable. It returns true unless the availability handler throws, and callers store the
        /// negation of that result in IsConnected.
        /// </summary>
        private bool TearDownAcquisition(AcquisitionTearDownReason reason)
        {
            // Starts false and becomes true before the availability event is raised. As a result,
            // an exception thrown by an availability handler is swallowed by the empty catch and
            // true is still returned.
            var result = false;

            try
            {
                // Disconnects only when a reference is held. The availability event below is
                // raised with false either way.
                if (IsAcquisitionServiceConnected())
                {
                    // The monitor and the remote connection are disconnected before the
                    // reference is cleared.
                    DisconnectFromAcquisitionService();
                    // Cleared after the disconnect, so IsAcquisitionServiceConnected reports false
                    // and OnExternalRequestsReceived leaves later requests in the inbox.
                    _acqService = null;
                }

                result = true;

                if (EnterpriseSupportedServiceAvailabilityChanged != null)
                {
                    EnterpriseSupportedServiceAvailabilityChanged(EnterpriseSupportedService.AcquisitionService, false);
                }
            }
            catch (Exception) { /* ignored */ }

            return result;
        }

        /// <summary>
        /// Returns a ServiceController for the named service, or null when creating it or reading
        /// its status throws. The caller owns a non-null result and must dispose it.
        /// </summary>
        private static ServiceController GetServiceController(string serviceName)
        {
            ServiceController sc = null;

            try
            {
                sc = new ServiceController(serviceName);

                // Reading Status here means any exception from the lookup is caught by this
                // method, which then disposes the controller and returns null. The value itself is
                // discarded.
                var status = sc.Status;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                if (null != sc)
                {
                    sc.Dispose();
                }
                sc = null;

                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, invalidOperationException.Message);
            }
            catch (Exception exception)
            {
                // Any other exception gets the same cleanup, so both catch paths return null.
                if (sc != null)
                {
                    sc.Dispose();
                }
                sc = null;

                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, exception.Message);
            }

            return sc;
        }

        /// <summary>
        /// Controller for AcquisitionServiceName; disposing it is the caller's job.
        /// </summary>
        private static ServiceController GetAcquisitionService()
        {
            return GetServiceController(AcquisitionServiceName);
        }

        /// <summary>
        /// True only when a controller was obtained and its status is Running. A missing service,
        /// any other status such as StartPending or Stopped, or any exception gives false. Each
        /// call creates and disposes its own controller, so the status is read fresh every time.
        /// </summary>
        private static bool IsAcquisitionServiceInstalledAndRunning()
        {
            // A using statement accepts a null resource and skips Dispose for it, so a null
            // controller reaches the check below.
            using (var serviceController = GetAcquisitionService())
            {
                try
                {
                    if (serviceController == null)
                    {
                        // Thrown only to reach the catch, which traces the message and falls
                        // through to return false.
                        throw new NullReferenceException("Bad Service Controller.");
                    }

                    return ServiceControllerStatus.Running == serviceController.Status;
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, exception.Message);
                }

                return false;
            }
        }

        /// <summary>
        /// The observable collection changed event handler.  Called when new client requests
        /// are ready for processing.
        /// </summary>
        /// <param name="sender">The Observable Collection:  _requestInbox</param>
        /// <param name="arg">The change event details, e.g., adds/deletes/updates</param>
        private void OnExternalRequestsReceived(object sender, NotifyCollectionChangedEventArgs arg)
        {
            // Runs synchronously on the thread that added to the inbox. Once a service is
            // connected, all new items are removed from the inbox. Those from
            // PlatformEnterpriseService or Applications are then run against the service one by
            // one and, when RequireAnswer is set, answered in the response outbox.
            try
            {
                // Only adds are handled. The Remove calls below raise this event again on the same
                // thread, and those calls return here at once.
                if (arg.Action != NotifyCollectionChangedAction.Add) return;

                // With no service reference, the new items are left in the inbox. This handler
                // never returns to them, because later calls see only the items in their own
                // NewItems.
                if (null == _acqService)
                {
                    Tracing.WriteLine(Tracing.Severity.Warning, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "null == _acqService");
                    return;
                }

                // newRequests collects every added item for removal, while requestsToProcess keeps
                // only those with an accepted originator.
                var newRequests = new List<ClientRequest>();
                var requestsToProcess = new List<ClientRequest>();

                // Locking the inbox serializes this scan and removal with other code that locks
                // the same collection. Monitor locks are re-entrant, so the nested notifications
                // raised by Remove on this thread cannot block on it.
                lock (_requestInbox)
                {
                    foreach (ClientRequest newRequest in arg.NewItems.Cast<ClientRequest>())
                    {
                        // Requests from any other originator, including the acquisition service
                        // itself, are removed without being run or answered.
                        if (newRequest.Originator == PeerType.PlatformEnterpriseService ||
                            newRequest.Originator == PeerType.Applications)
                        {
                            requestsToProcess.Add(newRequest);
                        }

                        newRequests.Add(newRequest);
                    }

                    // Removal happens in a second loop, after NewItems has been read. Example: of
                    // two added requests, one from Applications and one from another peer, both
                    // are removed and only the first is run.
                    foreach (ClientRequest newRequest in newRequests)
                    {
                        _requestInbox.Remove(newRequest);
                    }
                }

                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "requestsToProcess count: " + requestsToProcess.Count);

                // Requests are handled in turn on the adding thread, so a slow service call delays
                // later requests in the batch and the caller's Add.
                foreach (var clientRequest in requestsToProcess)
                {
                    var messageBody = clientRequest.RequestMessage.MessageBody;

                    // An empty body is skipped without any reply.
                    if (string.IsNullOrEmpty(messageBody))
                    {
                        Tracing.WriteLine(Tracing.Severity.Warning, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "IsNullOrEmpty(messageBody)");
                        continue;
                    }

                    // If deserializing throws, the outer catch ends the whole batch. The remaining
                    // requests, already removed from the inbox, are then never run.
                    var request =
                        DataContractSerializationHelper.FromXml<LegacyIAcquisitionMethodProxy>(clientRequest.RequestMessage.MessageBody);
                    // A null result or the None method is skipped without a reply.
                    if (null == request || LegacyIAcquisitionMethod.None == request.ResponseModule.MethodName)
                    {
                        Tracing.WriteLine(Tracing.Severity.Warning, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.None");
                        continue;
                    }

                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "request: " + request.ResponseModule.MethodName);

                    try
                    {
                        // Inside this switch, continue moves to the next request of the foreach.
                        // Cases that continue therefore send no reply even when RequireAnswer is
                        // set, while break falls through to the reply step below.
                        switch (request.ResponseModule.MethodName)
                        {
                            // The query cases share one pattern: SetUnknown first, then the
                            // service result is stored, or SetNoResult is called when the service
                            // returns null. Every _acqService call in this switch passes null as
                            // its first argument.
                            case LegacyIAcquisitionMethod.GetDeviceStatus:
                                request.ResponseModule.SetUnknown();
                                var deviceStatusList = _acqService.GetDeviceStatus(null);
                                if (null != deviceStatusList)
                                {
                                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "GetDeviceStatus has valid result");

                                    request.ResponseModule.GetDeviceStatus(deviceStatusList);
                                }
                                else
                                {
                                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "GetDeviceStatus bad result");
                                    request.ResponseModule.SetNoResult();
                                }
                                break;

                           case LegacyIAcquisitionMethod.GetRunStateInfo:
                                request.ResponseModule.SetUnknown();
                                var runStateInfo = _acqService.GetRunStateInfo(null);
                                if (null != runStateInfo)
                                {
                                  Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "GetRunStateInfo has valid result");

                                  request.ResponseModule.GetRunStateInfo(runStateInfo);
                                }
                                else
                                {
                                  Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "GetRunStateInfo bad result");
                                  request.ResponseModule.SetNoResult();
                                }
                                break;

                            // Cases that take input need a non-empty Argument holding an XML input
                            // object, and an empty one skips the request with no reply. Here the
                            // response is marked only if the input deserializes to non-null.
                            // Otherwise break still sends a reply without SetUnknown having been
                            // called.
                            case LegacyIAcquisitionMethod.GetSample:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.GetSample: " + request.ResponseModule.Argument);
                                var getSampleInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionGetSampleInput>(request.ResponseModule.Argument);
                                if (null != getSampleInput)
                                {
                                    request.ResponseModule.SetUnknown();
                                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.GetSample id: " + getSampleInput.SampleId);
                                    // The sample is looked up by both the sequence id and the
                                    // sample id from the input; a null sample gives SetNoResult.
                                    var sample = _acqService.GetSample(null, getSampleInput.SequenceId, getSampleInput.SampleId);
                                    if (null != sample)
                                    {
                                        request.ResponseModule.GetSample(sample);
                                    }
                                    else
                                    {
                                        request.ResponseModule.SetNoResult();
                                    }
                                }
                                break;

                            case LegacyIAcquisitionMethod.GetSequence:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.GetSequence: " + request.ResponseModule.Argument);
                                var getSequenceInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionGetSequenceInput>(request.ResponseModule.Argument);
                                if (null != getSequenceInput)
                                {
                                    request.ResponseModule.SetUnknown();
                                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.GetSequence id: " + getSequenceInput.SequenceId);
                                    var sequence = _acqService.GetSequence(null, getSequenceInput.SequenceId);
                                    if (null != sequence)
                                    {
                                        request.ResponseModule.GetSequence(sequence);
                                    }
                                    else
                                    {
                                        request.ResponseModule.SetNoResult();
                                    }
                                }
                                break;

                            case LegacyIAcquisitionMethod.GetSequenceStatus:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.GetSequenceStatus: " + request.ResponseModule.Argument);
                                var getSequenceStatusInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionGetSequenceStatusInput>(request.ResponseModule.Argument);
                                if (null != getSequenceStatusInput)
                                {
                                    request.ResponseModule.SetUnknown();
                                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.GetSequenceStatus id: " + getSequenceStatusInput.SequenceId);
                                    // The status returned by the service is passed on as it is,
                                    // with no null check and no SetNoResult branch.
                                    request.ResponseModule.GetSequenceStatus(_acqService.GetSequenceStatus(null, getSequenceStatusInput.SequenceId));
                                }
                                break;

                            // Needs no argument; a null queue gives SetNoResult.
                            case LegacyIAcquisitionMethod.GetSequenceQueue:
                                request.ResponseModule.SetUnknown();
                                var sequenceIds = _acqService.GetSequenceQueue(null);
                                if (null != sequenceIds)
                                {
                                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "GetSequenceQueue has valid result");
                                    request.ResponseModule.GetSequenceQueue(sequenceIds);
                                }
                                else
                                {
                                    Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "GetSequenceQueue bad result");
                                    request.ResponseModule.SetNoResult();
                                }
                                break;

                            case LegacyIAcquisitionMethod.InsertSample:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                request.ResponseModule.SetUnknown();
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.InsertSample: " + request.ResponseModule.Argument);
                                var insertSampleInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionInsertSampleInput>(request.ResponseModule.Argument);
                                // The deserialized input is used without a null check, so a null
                                // input throws here and the catch below records it in the
                                // response. The boolean result of the service call is stored with
                                // SetTrueFalse.
                                var insertSampleResult = _acqService.InsertSample(null, insertSampleInput.SequenceId, insertSampleInput.SampleIndex, AcquisitionSample.Create(insertSampleInput.AcquisitionSample));
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.InsertSample result: " + insertSampleResult);
                                request.ResponseModule.SetTrueFalse(insertSampleResult);
                                break;

                            // Answers with the service's paused flag as a true or false result.
                            case LegacyIAcquisitionMethod.IsPaused:
                                request.ResponseModule.SetUnknown();
                                var pausedResult = _acqService.IsPaused(null);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.IsPaused result: " + pausedResult);
                                request.ResponseModule.SetTrueFalse(pausedResult);
                                break;

                            // Pause and Resume call no Set method on the response. A reply is
                            // still sent, with the response as deserialized, when RequireAnswer is
                            // set.
                            case LegacyIAcquisitionMethod.Pause:
                                _acqService.Pause(null);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.Pause sent");
                                break;

                            case LegacyIAcquisitionMethod.RemoveSample:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                request.ResponseModule.SetUnknown();
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.RemoveSample: " + request.ResponseModule.Argument);
                                var removeSampleInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionRemoveSampleInput>(request.ResponseModule.Argument);
                                // Removes one sample chosen by sequence id and sample id. As with
                                // InsertSample, the input is used without a null check.
                                var removeSampleResult = _acqService.RemoveSample(null, removeSampleInput.SequenceId,removeSampleInput.SampleId);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.RemoveSample result: " + removeSampleResult);
                                request.ResponseModule.SetTrueFalse(removeSampleResult);
                                break;

                            case LegacyIAcquisitionMethod.RemoveSamples:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                request.ResponseModule.SetUnknown();
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.RemoveSamples: " + request.ResponseModule.Argument);
                                var removeSamplesInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionRemoveSamplesInput>(request.ResponseModule.Argument);
                                // SampleIds is converted with ToArray before the call, so a null
                                // SampleIds would throw and be recorded by the catch below.
                                var removeSamplesResult = _acqService.RemoveSamples(null, removeSamplesInput.SequenceId, removeSamplesInput.SampleIds.ToArray());
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.RemoveSamples result: " + removeSamplesResult);
                                request.ResponseModule.SetTrueFalse(removeSamplesResult);
                                break;

                            case LegacyIAcquisitionMethod.RemoveSequence:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                request.ResponseModule.SetUnknown();
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.RemoveSequence: " + request.ResponseModule.Argument);
                                var removeSequenceInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionRemoveSequenceInput>(request.ResponseModule.Argument);
                                // Removes a whole sequence by id and answers with the boolean
                                // result.
                                var removeSequenceResult = _acqService.RemoveSequence(null, removeSequenceInput.SequenceId);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.RemoveSequence result: " + removeSequenceResult);
                                request.ResponseModule.SetTrueFalse(removeSequenceResult);
                                break;

                            // Mirrors Pause: the call is made, nothing is set on the response, and
                            // the call is traced.
                            case LegacyIAcquisitionMethod.Resume:
                                _acqService.Resume(null);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.Resume sent");
                                break;

                            // Each of the three SetDeviceOperatingMode cases calls SetUnknown,
                            // then the service, and sets no result afterwards. They differ in the
                            // overload used: mode only, device name and mode, or device type and
                            // mode.
                            case LegacyIAcquisitionMethod.SetDeviceOperatingModeAll:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                request.ResponseModule.SetUnknown();
                                var allOpModeInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionSetDeviceOperatingModeInput>(request.ResponseModule.Argument);
                                _acqService.SetDeviceOperatingMode(null, allOpModeInput.OperatingMode);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.SetDeviceOperatingModeAll sent");
                                break;

                            case LegacyIAcquisitionMethod.SetDeviceOperatingModeByDeviceName:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                request.ResponseModule.SetUnknown();
                                var deviceOpModeInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionSetDeviceOperatingModeByNameInput>(request.ResponseModule.Argument);
                                _acqService.SetDeviceOperatingMode(null, deviceOpModeInput.DeviceName, deviceOpModeInput.OperatingMode);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.SetDeviceOperatingModeByDeviceName sent");
                                break;

                            case LegacyIAcquisitionMethod.SetDeviceOperatingModeByDeviceType:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                request.ResponseModule.SetUnknown();
                                var deviceOpModeByTypeInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionSetDeviceOperatingModeByTypeInput>(request.ResponseModule.Argument);
                                _acqService.SetDeviceOperatingMode(null, deviceOpModeByTypeInput.DeviceType, deviceOpModeByTypeInput.OperatingMode);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.SetDeviceOperatingModeByDeviceType sent");
                                break;

                            // StartRun and StopRun need no argument. The service's boolean result
                            // is stored before it is traced.
                            case LegacyIAcquisitionMethod.StartRun:
                                request.ResponseModule.SetUnknown();
                                var startRunResult = _acqService.StartRun(null);
                                request.ResponseModule.SetTrueFalse(startRunResult);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.StartRun result: " + startRunResult);
                                break;

                            case LegacyIAcquisitionMethod.StopRun:
                                request.ResponseModule.SetUnknown();
                                var stopRunResult = _acqService.StopRun(null);
                                request.ResponseModule.SetTrueFalse(stopRunResult);
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.StopRun result: " + stopRunResult);
                                break;

                            case LegacyIAcquisitionMethod.SubmitSequence:
                                if (string.IsNullOrEmpty(request.ResponseModule.Argument)) continue;
                                request.ResponseModule.SetUnknown();
                                var submitSequenceInput = DataContractSerializationHelper.FromXml<LegacyIAcquisitionSubmitSequenceInput>(request.ResponseModule.Argument);
                                // The input carries a serialized sequence and serialized
                                // CfrAuditData, each rebuilt with its Create method before the
                                // call, along with the IsHighPriority and EnforceUser flags.
                                var submitSequenceResult = _acqService.SubmitSequence(null, AcquisitionSequence.Create(submitSequenceInput.SerializedSequenceDataContract), submitSequenceInput.IsHighPriority,
                                                                                    submitSequenceInput.EnforceUser, CfrAuditData.Create(submitSequenceInput.SerializedCfrAuditData));
                                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.SubmitSequence result: " + submitSequenceResult);
                                request.ResponseModule.SetTrueFalse(submitSequenceResult);
                                break;

                            // An unrecognised method is traced and skipped, with no reply.
                            default:
                                Tracing.WriteLine(Tracing.Severity.Warning, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "LegacyIAcquisitionMethod.Unknown method request");
                                continue;
                        }
                    }
                    catch (Exception exception)
                    {
                        // request is non-null here, because null requests were skipped before the
                        // try.
                        Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "request: " + request.ResponseModule.MethodName + " Caught error: " + exception.Message);
                        // The exception's source, message and stack trace go into the response.
                        // That response is then sent like any other when RequireAnswer is set, and
                        // processing continues with the next request.
                        request.ResponseModule.SetExceptionMessage(exception.Source, exception.Message, exception.StackTrace);
                    }

                    // A request that does not ask for an answer produces nothing further after its
                    // call.
                    if (request.RequireAnswer)
                    {
                        // The response proxy is built once for this trace and again for the reply
                        // below.
                        Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "_responseOutbox.Add: " + LegacyIAcquisitionMethodProxy.Create(PeerType.AcquisitionService, ExchangeType.Response, request).XmlMessage);

                        // The reply reuses the request's ClientId and RequestId so the requester
                        // can match it. It is addressed to Applications, with the acquisition
                        // service as originator.
                        _responseOutbox.Add(new ClientRequest(clientRequest.ClientId, new List<PeerType> { PeerType.Applications },
                                                              LegacyIAcquisitionMethodProxy.Create(PeerType.AcquisitionService, ExchangeType.Response, request))
                        {
                            Originator = PeerType.AcquisitionService,
                            RequestId = clientRequest.RequestId
                        });
                    }
                }

                Tracing.WriteLine(Tracing.Severity.Information, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, "exit");
            }
            catch (Exception exception)
            {
                // Catches failures outside the per-request try; the rest of the batch is dropped.
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, exception.Message);
            }
        }

        #endregion Private Methods

        #region Acquisition Service

        /// <summary>
        /// Polls until the shutdown event is set. While an InstConfig process runs, it tears down a
        /// connection whose status is Running. When no InstConfig process exists, it tears down a
        /// connection to a stopped service and, whenever disconnected, waits up to 30 seconds for
        /// the service to run with an accepted status before setting the connection up. Each pass
        /// ends with a 100 ms wait on the shutdown event.
        /// </summary>
        private void MonitorInstConfig()
        {
            // Taken once, so every trace line from the loop uses this method's signature text.
            string currentFunction = MethodBase.GetCurrentMethod().ToString();

            // The first pass runs without waiting. The loop condition then waits up to 100 ms, so
            // a pass with nothing to do repeats about ten times a second.
            do
            {
                try
                {
                    var processes = Process.GetProcessesByName(InstrConfigProcessName);

                    // Example: InstConfig running while connected with status Running leads to a
                    // teardown and a wait. InstConfig running while already disconnected, or with
                    // another status, does nothing this pass.
                    if (0 < processes.Length)
                    {
                        if (IsConnected && ConfigInfo.RegAcqSvcOperationStatus.CompareTo(ServiceOperation.Running.ToString()) == 0)
                        {
                            // DisconnectFromAcquisitionService inside the teardown already clears
                            // IsConnected, and storing the negated result keeps it false when the
                            // teardown returns true.
                            IsConnected = !TearDownAcquisition(AcquisitionTearDownReason.InstrConfigRunning);

                            DateTime start = DateTime.Now;

                            // Waits up to 30 seconds in steps of about 100 ms. It stops early when
                            // the service is no longer running or shutdown is requested, and each
                            // step creates a new ServiceController.
                            while (new TimeSpan(0, 0, 30) > DateTime.Now - start)
                            {
                                if (!IsAcquisitionServiceInstalledAndRunning() ||
                                    _shutdownEvent.WaitOne(100))
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no InstConfig process, the service check is retried once after 100
                        // ms before the service is treated as not running.
                        var processFound = IsAcquisitionServiceInstalledAndRunning();

                        if (!processFound)
                        {
                            Thread.Sleep(100);

                            processFound = IsAcquisitionServiceInstalledAndRunning();
                        }

                        // Entered when disconnected, or when connected while the service is not
                        // running. A connected proxy with a running service does nothing this
                        // pass.
                        if (!IsConnected || !processFound)
                        {
                            if (IsConnected)
                            {
                                // Only a live connection is torn down; the loop below then waits
                                // for the service to come back.
                                IsConnected = !TearDownAcquisition(AcquisitionTearDownReason.AcquisitionServiceStopped);
                            }

                            var start = DateTime.Now;

                            // Each step, for up to 30 seconds, checks the service. If it runs with
                            // status Running, Failed or Terminating, one setup attempt is made and
                            // the loop is left. Otherwise the step waits 100 ms on the shutdown
                            // event. A failed setup is retried on a later pass of the outer loop.
                            while (new TimeSpan(0, 0, 30) > DateTime.Now - start)
                            {
                                if (IsAcquisitionServiceInstalledAndRunning())
                                {
                                    if (ConfigInfo.RegAcqSvcOperationStatus.CompareTo(ServiceOperation.Running.ToString()) == 0 ||
                                    ConfigInfo.RegAcqSvcOperationStatus.CompareTo(ServiceOperation.Failed.ToString()) == 0 ||
                                    ConfigInfo.RegAcqSvcOperationStatus.CompareTo(ServiceOperation.Terminating.ToString()) == 0)
                                    {
                                        // A shutdown requested within this last 100 ms prevents
                                        // the setup attempt.
                                        if (_shutdownEvent.WaitOne(100))
                                        {
                                            break;
                                        }

                                        IsConnected = SetUpAcquisition();

                                        break;
                                    }
                                }

                                // The shutdown event stays set once signalled, so after this break
                                // the outer loop's own WaitOne also returns true and the thread
                                // ends.
                                if (_shutdownEvent.WaitOne(100))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (ThreadAbortException threadAbortException)
                {
                    // The runtime raises ThreadAbortException again at the end of this catch
                    // block, so the break only makes the exit explicit.
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentFunction, threadAbortException.Message);
                    break;
                }
                catch (Exception exception)
                {
                    // Any other exception is traced, and the loop goes on to its next pass.
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, currentFunction, exception.Message);
                }
            } while (!_shutdownEvent.WaitOne(100));
        }

        /// <summary>
        /// Drops any existing reference, asks AcquisitionService.GetServer for a new one and
        /// reports whether it is non-null. Exceptions are traced and give false.
        /// </summary>
        private bool ConnectToAcquistionService()
        {
            bool result = false;

            try
            {
                // The disconnect acts only while IsConnected is true; the reference is overwritten
                // below either way.
                if (IsAcquisitionServiceConnected())
                {
                    DisconnectFromAcquisitionService();
                }

                _acqService = AcquisitionService.GetServer();

                // A null from GetServer leaves _acqService null and the result false.
                result = IsAcquisitionServiceConnected();
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, exception.Message);
            }

            return result;
        }

        /// <summary>
        /// Tests only whether a reference is held; it does not contact the service.
        /// </summary>
        private bool IsAcquisitionServiceConnected()
        {
            return (null != _acqService);
        }

        /// <summary>
        /// Does nothing unless IsConnected is true: it takes effect at teardown, and when a
        /// connection is replaced while still marked connected.
        /// </summary>
        private void DisconnectFromAcquisitionService()
        {
            try
            {
                if (IsConnected)
                {
                    if (_acquisitionMonitor != null)
                    {
                        // The monitor is disconnected before the service connection is closed.
                        _acquisitionMonitor.Disconnect();
                    }

                    // Closes the connection by host name. The _acqService field is left for the
                    // caller to clear.
                    AcquisitionService.Disconnect(LocalHost);

                    IsConnected = false;
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, MethodInfo.GetCurrentMethod().DeclaringType.Name + '.' + MethodBase.GetCurrentMethod().Name, exception.Message);
            }
        }

        #endregion Acquisition Service

        /// <summary>
        /// Cache of the active run state and ids. The constructor calls Reset, so a new instance
        /// starts in the same state as a reset one.
        /// </summary>
        private class ActiveRunInfo
        {
            public RunState CurrentRunState { get; set; }
            public Guid ActiveSequenceId { get; set; }
            public Guid ActiveSampleId { get; set; }

            public ActiveRunInfo()
            {
                Reset();
            }

            /// <summary>
            /// Example: after Reset, an event reports RunState.Unknown and Guid.Empty for both ids
            /// until RunStateChanged or RunEventNotify updates them.
            /// </summary>
            public void Reset()
            {
                CurrentRunState = RunState.Unknown;
                ActiveSequenceId = Guid.Empty;
                ActiveSampleId = Guid.Empty;
            }
        }
    }
}
