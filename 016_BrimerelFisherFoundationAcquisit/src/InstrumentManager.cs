/*
 * Drives one instrument inside the acquisition service, keeping its run state, device statuses,
 * submission queue and an on-disk archive of sequences. At construction it opens two WCF hosts: a
 * named-pipe Mux service, whose requests reach ProcessMuxRequest through an accessor, and an MSMQ
 * request service, whose incoming messages land in an observable collection. Adding to that
 * collection makes OnRequestsFromServiceContractReceived turn device messages into status updates
 * or instrument messages, and status updates go through _statuses to HandleDeviceStatusChanges and
 * the RunManager. Run-state changes go through SetRunState, which notifies the local handler, the
 * RunManager and, when one is connected, the Mux side. A background thread pings the Mux VI about
 * once a minute while a Mux device is connected. Sequences are binary-serialized to files named by
 * their Guid, and the list of archived ids is rebuilt from those file names when the manager is
 * built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Threading;

using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.CommonVIExtensionMessages;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.Multiplexing;

using Device = BrimerelFisher.CommonCore.Data.Business.Device;
using Application = System.Windows.Forms.Application;
using BrimerelFisher.Foundation.Devices;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.Foundation.Acquisition.Entities;
using BrimerelFisher.Foundation.AcquisitionUtilities.Configuration;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// This class will control an instrument.
    /// </summary>
    internal partial class InstrumentManager : IDisposable
    {
        #region Variables
        private const string MethodFileExtension = ".meth";
        private const string SequenceFileExtension = ".sld";
        private const int InitializeRetryWaitTime = 30000;  //in milliseconds
        private const int MaxInitializationTime = 60000;    //in milliseconds
        private const int TimeOutInMinutes = 60;
        private const int DeviceErrorWaitTime = 30 * 1000;  // 30 Seconds errorRecovery Timer
        /// <summary>
        /// PingMuxVi waits this long between pings, but in 10 ms slices, so clearing _pingMuxVi
        /// ends the wait within about 10 ms instead of up to a minute.
        /// </summary>
        private const int MuxViPingIntervalInMs = 60000;    //in milliseconds

        private readonly RunManager _manager;
        private readonly FileRelocator _fileRelocator;
        private readonly Instrument _instrument;
        private readonly SubmissionQueue _queue;
        private int _lastQueueSize;
        private int _currentSubmissionId = -1;
        /// <summary>
        /// Ids of the sequences that have an archive file; filled from file names in the
        /// constructor and by SaveArchiveSequence, and checked by GetArchiveSequence before it
        /// touches the disk.
        /// </summary>
        private readonly List<Guid> _idSequenceArchive = new List<Guid>();
        /// <summary>
        /// Per-instrument folder "Sequence Archive\&lt;instrument name&gt;" beside the executing
        /// assembly, created by the constructor when missing.
        /// </summary>
        private readonly string _sequenceArchiveDirectory;
        /// <summary>
        /// SetRunState changes this and sends notifications only when the value differs; the
        /// constructor assigns it directly, so that first Off sends no notification.
        /// </summary>
        private volatile RunState _runState = RunState.Off;
        private volatile bool _isReloadAfterPreviousLoad;
        private volatile string _runStateAlias;
        /// <summary>
        /// UpdateDeviceStatus locks on this collection object itself while updating one device's
        /// entry.
        /// </summary>
        private volatile DeviceStatusInfoCollection _statuses;
        private volatile bool _isPaused;
        private volatile bool _isStartRun;
        private volatile bool _isAbortRun;
        private readonly Queue _changeOperatingModeQueue;
        private volatile Submission _currentSubmission;
        private volatile int _sampleIndex = -1;
        private readonly FileCheck _fileCheck = new FileCheck();
        private Process _processAcquisitionProgram;
        private bool[] _isDeviceRunning;
        private IRawFileWriter _rawFileWriter;
        private InstrumentBarcode _instrumentSuppliedBarcode;
        private readonly object _instrumentSuppliedBarcodeLock = new object();
        private DateTime _lastInitializeTime = DateTime.MinValue;
        private DateTime _lastDeviceErrorNotificationTime = DateTime.MinValue;
        private RunState _stateBeforeAbort = RunState.Ready;
        private int _remapViewOfFileCount;
        private DateTime _remapViewOfFileDateTime = DateTime.Now;
        // initial condition -- no devices are connected!
        private Device[] _lastConnectedDevicesList = new Device[] { };

        private volatile bool _shouldPauseAfterSequenceComplete;
        private volatile bool _areSamplesDepletedInCurrentSequence;

        private volatile bool _areSequencesDepleted;


        private readonly SampleFailedValidations _sampleHasFailedValidations = new SampleFailedValidations();

        // This is not a cache of ALL device status'
        private readonly Dictionary<string, DeviceStatus> _lastStateCache = new Dictionary<string, DeviceStatus>();

        #region Multiplexing

        /// <summary>
        /// Maps a sample id to the sequence it belongs to; entries are added when a Mux
        /// SubmitSample request names a sequence in the queue and a sample in that sequence.
        /// </summary>
        private readonly SampleIdToActiveMuxSequenceMapping _acquisitionQueue;

        /// <summary>
        /// Named-pipe host for the Mux service, opened in the constructor.
        /// </summary>
        private readonly ServiceHost _muxServiceHost;

        /// <summary>
        /// Two-way bridge to the Mux service: requests come out of its OnMuxRequestHandler into
        /// ProcessMuxRequest, and replies raised on OnMuxResponseHandler go into its
        /// ProcessResponse.
        /// </summary>
        private readonly InstrumentManagerAccessor _instrumentManagerAccessor;
        internal delegate void MuxResponseHandler(object sender, MuxResponseArgs e);
        /// <summary>
        /// Backing multicast delegate for OnMuxResponseHandler; ProcessMuxRequest reads and invokes
        /// it directly.
        /// </summary>
        private MuxResponseHandler _muxResponseHandlers;

        /// <summary>
        /// Custom accessors update the backing delegate without a lock, by retrying a
        /// compare-exchange until no other thread has changed it in between.
        /// </summary>
        public event MuxResponseHandler OnMuxResponseHandler
        {
            add
            {
                MuxResponseHandler afOld;
                MuxResponseHandler afNew;
                MuxResponseHandler expectedOld;

                do
                {
                    // Snapshot the current list; expectedOld keeps the snapshot to detect a
                    // concurrent change.
                    afOld = _muxResponseHandlers;
                    expectedOld = afOld;

                    // Delegate.Combine builds a new list and leaves the snapshot unchanged, so a
                    // failed exchange loses nothing.
                    afNew = (MuxResponseHandler)Delegate.Combine(afOld, value);

                    // Stores afNew only if the field still holds expectedOld and returns what the
                    // field held either way.
                    afOld = Interlocked.CompareExchange(
                      ref _muxResponseHandlers, afNew, expectedOld
                    );
                }

                while ((object)afOld != (object)expectedOld);
            }

            remove
            {
                MuxResponseHandler afOld;
                MuxResponseHandler afNew;
                MuxResponseHandler expectedOld;

                do
                {
                    afOld = _muxResponseHandlers;
                    expectedOld = afOld;

                    // Delegate.Remove returns the list unchanged when value is not in it, and null
                    // when value was the only handler.
                    afNew = (MuxResponseHandler)Delegate.Remove(afOld, value);

                    afOld = Interlocked.CompareExchange(
                      ref _muxResponseHandlers, afNew, expectedOld
                    );
                }

                while ((object)afOld != (object)expectedOld);
            }
        }

        /// <summary>
        /// Started at the end of construction setup to run PingMuxVi until _pingMuxVi is cleared.
        /// </summary>
        private readonly Thread _pingThread;
        /// <summary>
        /// Loop flag for both PingMuxVi and ThreadSleep; clearing it stops the ping thread after at
        /// most one 10 ms slice.
        /// </summary>
        private bool _pingMuxVi;
        /// <summary>
        /// Set by a Mux StopRun request before StopCurrentRun is called, so it is already true
        /// while that stop runs.
        /// </summary>
        private bool _isMuxRequestedStopRun;
        private Guid _lastMuxAbortedSampleId;

        #endregion Multiplexing

        private bool _needAbortRunAfterDetectingAllDevicesNowNormal;

        #region IAcquisitionServiceRequestService Variables

        private ServiceHost _hostIAcquisitionServiceRequest;
        private ObservableCollection<ClientRequest> _requestsForAcquisitionService;
        private ObservableCollection<ClientRequest> _responsesBackToDevice;

        #endregion IAcquisitionServiceRequestService Variables

        #region new fields for refactoring
        private readonly SampleRunTracking _sampleTracking;
        private readonly SequencePostRunModePolicy _sequencePostRunModePolicy;
        private enum ImmediateLastDoAbortReason
        {
            NotAborting,
            LocalUserAbort,
            MuxStopSingleSample,
            MuxStopWholeSequence,
            OtherAsCatchAll,
            DoAbortCausedByErrorResolution,
            AllDevicedNowNormalResetAfterDoAbortCausedByErrorResolution,
            RecoverFromDeviceError,
            Expired
        }
        private ImmediateLastDoAbortReason _immediateLastDoAbortReason;
        private bool _issueStartCommandForMuxUponUserSubmitionAfterRecoveringFromDeviceError;
        #endregion
        #endregion Variables

        #region Constructor

        public InstrumentManager(string instrumentName, RunManager manager, FileRelocator fileRelocator)
        {
            // Sample tracking and the archive root are set outside the try, so they exist even
            // when later setup throws.
            this._sampleTracking = new SampleRunTracking();
            // Must be set before the archive path is built from it further down.
            this.SequenceArchiveRoot = "Sequence Archive";
            // Any exception below is only traced, so a failure partway leaves the readonly fields
            // after the failing step unassigned, and the object is still returned.
            try
            {
                _sequencePostRunModePolicy = new SequencePostRunModePolicy(this);
                // The accessor gets the folder of the executing assembly as its platform
                // directory.
                _instrumentManagerAccessor = new InstrumentManagerAccessor
                                             {
                                                 PlatformInstalledDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location)
                                             };

                // Both directions are wired before the host opens, so a request arriving as soon
                // as Open returns already reaches ProcessMuxRequest, and its reply reaches the
                // accessor.
                OnMuxResponseHandler += _instrumentManagerAccessor.ProcessResponse;
                _instrumentManagerAccessor.OnMuxRequestHandler += ProcessMuxRequest;

                // Host MuxService
                _muxServiceHost = new ServiceHost(new MuxService(_instrumentManagerAccessor),
                                                    new Uri(MuxService.Uri));

                // Adds the IMux endpoint on the default named-pipe binding at the pipe name
                // relative to MuxService.Uri.
                _muxServiceHost.AddServiceEndpoint(typeof(IMux), NetNamedPipeBindingHelper.DefaultBinding, MuxService.PipeName);
                _muxServiceHost.Open();

                // create _acquisitionQueue
                _acquisitionQueue = new SampleIdToActiveMuxSequenceMapping();

                // The flag is set before Start so the thread's while loop does not exit at once.
                _pingThread = new Thread(PingMuxVi);
                _pingMuxVi = true;

                _pingThread.Start();

                // Opens the MSMQ request host; a failure in it is traced inside that method and
                // does not stop the rest of this constructor.
                this.HostAcquisitionServiceRequestService();

                // The instrument is given this manager, and its Name names the archive subfolder
                // below.
                _instrument = new Instrument(instrumentName, this);
                _manager = manager;
                _fileRelocator = fileRelocator;
                _queue = new SubmissionQueue();
                _changeOperatingModeQueue = new Queue();
                // Assigned directly instead of through SetRunState, so no notification goes out
                // during construction.
                _runState = RunState.Off;

                string sequenceArchiveDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                sequenceArchiveDirectory = Path.Combine(sequenceArchiveDirectory, SequenceArchiveRoot);
                // Each folder is created only when missing, so an existing archive from earlier
                // runs is kept.
                if (!Directory.Exists(sequenceArchiveDirectory))
                {
                    Directory.CreateDirectory(sequenceArchiveDirectory);
                }
                _sequenceArchiveDirectory = Path.Combine(sequenceArchiveDirectory, _instrument.Name);
                if (!Directory.Exists(_sequenceArchiveDirectory))
                {
                    Directory.CreateDirectory(_sequenceArchiveDirectory);
                }
                // The loop variable Path shadows System.IO.Path, which is why the next line spells
                // out the namespace.
                foreach (string Path in Directory.GetFiles(_sequenceArchiveDirectory))
                {
                    // SaveArchiveSequence writes files named by the sequence id with no extension,
                    // so the name without extension is the whole Guid text.
                    string name = System.IO.Path.GetFileNameWithoutExtension(Path);
                    try
                    {
                        // A file whose name is not a Guid throws here; the error is traced and
                        // only that file is skipped, so the other ids still load.
                        Guid id = new Guid(name);
                        _idSequenceArchive.Add(id);
                    }
                    catch (Exception exception)
                    {
                        Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.InstrumentManager(string, RunManager, FileRelocator)", exception.Message);
                    }
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.InstrumentManager(string, RunManager, FileRelocator)", exception.Message);
            }
        }

        #endregion Constructor

        #region Destructor
        ~InstrumentManager()
        {
            // The finalizer path passes false to Dispose(bool).
            Dispose(false);
        }
        #endregion Destructor

        #region Communication with Services
        //hosts IAcquisitionServiceRequest contract on MSMQ binding on the local acquisition service queue
        //which receives request from Client like FixedCycleService etc
        private void HostAcquisitionServiceRequestService()
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.HostAcquisitionServiceRequestService", "ENTERING");
                // On re-hosting after a fault the old host is aborted, not closed, because Close
                // on a faulted WCF communication object throws.
                if (null != _hostIAcquisitionServiceRequest)
                {
                    _hostIAcquisitionServiceRequest.Abort();
                }

                //Request and Responeses lists are instantiated inside service whose object is provided to host
                var acquisitionServiceRequestServiceObj = new AcquisitionServiceRequestService();
                // Both collections belong to the new service instance, so each re-host replaces
                // these references with fresh, empty collections.
                _requestsForAcquisitionService = acquisitionServiceRequestServiceObj.RequestsToAcquisitionService;
                _responsesBackToDevice = acquisitionServiceRequestServiceObj.ResponsesToDevices;
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.HostAcquisitionServiceRequestService: check null", (null != _requestsForAcquisitionService && null != _responsesBackToDevice).ToString(CultureInfo.InvariantCulture));
                //iAcquisitionServiceRequest is hosted on the local acquisition service URI
                _hostIAcquisitionServiceRequest = new ServiceHost(acquisitionServiceRequestServiceObj, NetMsmqBindingHelper.AcquisitionServiceWCFContractLocalUri);

                // An empty address puts the endpoint at the host's base MSMQ address.
                _hostIAcquisitionServiceRequest.AddServiceEndpoint(typeof(IAcquisitionServiceRequest), NetMsmqBindingHelper.DefaultBinding, string.Empty);
                //check for MSMQs and create if not present
                foreach (ServiceEndpoint serviceEndpoint in _hostIAcquisitionServiceRequest.Description.Endpoints)
                {
                    // Each endpoint's queue is checked, and created when missing, before the host
                    // opens.
                    NetMsmqServiceHelper.VerifyQueue(serviceEndpoint);
                }
                //register notification when a client request comes
                if (_requestsForAcquisitionService != null)
                {
                    // Only the new request collection is subscribed; the previous one leaves with
                    // its service instance.
                    _requestsForAcquisitionService.CollectionChanged +=
                        OnRequestsFromServiceContractReceived;
                }
                // A fault re-enters this method, which builds a new service, collections and host
                // and subscribes this handler again.
                _hostIAcquisitionServiceRequest.Faulted += OnAcquisitionServiceRequestHostFaulted;
                _hostIAcquisitionServiceRequest.Open();

                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.HostAcquisitionServiceRequestService", "HOSTED");
            }
            catch (Exception exception)
            {
                // Errors are only traced, so after a failure no MSMQ requests are received until
                // this method runs again.
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.HostAcquisitionServiceRequestService", exception.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.HostAcquisitionServiceRequestService", "EXIT");
            }
        }

        private void OnAcquisitionServiceRequestHostFaulted(object sender, EventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.OnAcquisitionServiceRequestHostFaulted", "CALLED");
            // Rebuilds the whole MSMQ host; see HostAcquisitionServiceRequestService.
            HostAcquisitionServiceRequestService();
        }

        private void OnRequestsFromServiceContractReceived(Object sender, NotifyCollectionChangedEventArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.OnRequestsFromServiceContractReceived", "ENTER");

            try
            {
                //do something only if the new message is added
                if (e.Action != NotifyCollectionChangedAction.Add)
                {
                    return;
                }
                //request always come only one at a time
                List<ClientRequest> list = e.NewItems.Cast<ClientRequest>().ToList();
                // Processing runs on the thread that raised the event, so the adding thread waits
                // until the request is handled and removed.
                ProcessIncomingRequestFromServiceContract(list);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.OnRequestsFromServiceContractReceived", "EXIT");
            }
        }

        //Process incoming request in background
        private void ProcessIncomingRequestFromServiceContract(List<ClientRequest> requests)
        {
            Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessIncomingRequestFromServiceContract", "ENTER");

            // Nothing to do for a null or empty batch, and then nothing is removed.
            if (null == requests || 0 == requests.Count)
            {
                return;
            }
            // Only two message kinds from device originators are acted on; every other request is
            // dropped but still removed from the collection below.
            foreach (ClientRequest request in requests)
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessIncomingRequestFromServiceContract",
                                                   "ORIGINATOR: " + request.RequestMessage.OriginatorType.FriendlyName);
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessIncomingRequestFromServiceContract",
                                                   "MESSAGETYPE: " + request.RequestMessage.MessageType);
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessIncomingRequestFromServiceContract",
                                                   "MESSAGE BODY: " + request.RequestMessage.MessageBody);
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessIncomingRequestFromServiceContract",
                                                   "IsKindOfThisClass? " + VIExtensionDeviceStatus.IsKindOfThisClass(request.RequestMessage));
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessIncomingRequestFromServiceContract",
                                                   "ContainDevice? " + PeerType.ContainDevice(new List<PeerType> { request.RequestMessage.OriginatorType }));

                // A device status message becomes a status update, which also notifies the
                // RunManager.
                if (VIExtensionDeviceStatus.IsKindOfThisClass(request.RequestMessage) &&
                    PeerType.ContainDevice(new List<PeerType> { request.RequestMessage.OriginatorType }))
                {
                    VIExtensionDeviceStatus deviceStatus = VIExtensionDeviceStatus.Create(request.RequestMessage);
                    UpdateDeviceStatus(deviceStatus.DeviceName, deviceStatus.Status);
                }
                else if (VIExtensionInstrumentSentMessage.IsKindOfThisClass(request.RequestMessage) &&
                    PeerType.ContainDevice(new List<PeerType> { request.RequestMessage.OriginatorType }))
                {
                    // An instrument message forwards its error code, text, flags, sequence number,
                    // tick count, severity and JSON extra data unchanged.
                    var instrumentMessage = VIExtensionInstrumentSentMessage.Create(request.RequestMessage);

                    SendMessageFromInstrument(instrumentMessage.DeviceName, instrumentMessage.ErrorCode, instrumentMessage.ErrorMessage,
                        instrumentMessage.Flags, instrumentMessage.SequenceNumber,
                        instrumentMessage.EnvironmentTickCount, instrumentMessage.Severity, instrumentMessage.AdditionalInformationInJson);

                    //this is just for trace..
                    Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessIncomingRequestFromServiceContract",
                                                       string.Format("Received InstrumentSentMessage: {0}", instrumentMessage.ErrorMessage));
                }
            }

            // no need to process this request further
            //remove processed request from the collection
            lock (((ICollection)_requestsForAcquisitionService).SyncRoot)
            {
                //The request may not be there because after recover this method is called but we're still in the loop
                foreach (var element in requests)
                {
                    // Remove returns false without throwing when the item is already gone, so a
                    // second pass over the same batch is harmless.
                    _requestsForAcquisitionService.Remove(element);
                }
            }
        }

        //UpdateDeviceStatus has been separated from InstrumentManager.cs since VI
        //implementation need to found out devices and device status via LCSetup to InstrumentManager
        public void UpdateDeviceStatus(string deviceName, DeviceStatus status)
        {
            string strTemp = string.Format("device name = {0}, status = {1}",
                                               deviceName,
                                               status);
            Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.UpdateDeviceStatus", "(1/2) INPUT with: " + strTemp);
            // The lock covers only the update; status handling and RunManager notification run
            // after it is released.
            lock (_statuses)
            {
                _statuses.Update(deviceName, status);
            }

            Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.UpdateDeviceStatus",
                       string.Format("(2/2) Status of {0} UPDATED to {1}", deviceName, status));

            // Status changes are handled before the RunManager is notified, so the RunState passed
            // next reflects any change this handling made.
            HandleDeviceStatusChanges();
            // Passes true as the second argument, where SetRunState passes false.
            _manager.OnNotifiedRunStateChanged(RunState, true);
        }



        #endregion Communication with Services

        #region Multiplexing

        /// <summary>
        /// Runs on _pingThread; pings only while a Mux device is connected, but keeps looping and
        /// checking either way until _pingMuxVi is cleared.
        /// </summary>
        internal void PingMuxVi()
        {
            while (_pingMuxVi)
            {
                if (IsMuxDeviceConnected)
                {
                    _instrumentManagerAccessor.OnPing();
                }
                ThreadSleep(MuxViPingIntervalInMs);
            }
        }

        /// <summary>
        /// Sleeps in 10 ms steps: 60000 ms gives 6000 steps, each checking _pingMuxVi first, so a
        /// stop request is seen within about 10 ms.
        /// </summary>
        private void ThreadSleep(int sleepTime)
        {
            for (var i = 0; _pingMuxVi && i < sleepTime; i += 10)
            {
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Dispatches one Mux request by method name; returnValue stays false except for a
        /// successful SubmitSample or the result of a delete, so run-control requests always answer
        /// false when an answer is required.
        /// </summary>
        private void ProcessMuxRequest(object sender, MuxRequestArgs e)
        {
            Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessMuxRequest",
                String.Format(CultureInfo.InvariantCulture,
                "Receive request method {0} (require a return value ? {1}) from session {2}",
                    e.Request.MethodName, e.Request.RequireReturnValue, e.SessionId));

            try
            {
                bool returnValue = false;

                switch (e.Request.MethodName)
                {
                    case MuxMethod.SubmitSample:
                        {
                            // With any other parameter count nothing is done and the reply, if
                            // required, is false.
                            if (e.Request.Parameters != null && e.Request.Parameters.Count == 2)
                            {
                                // Wrong parameter types throw here; the catch below traces the
                                // error and no reply is sent at all.
                                var seqId = (Guid)e.Request.Parameters[0];
                                var sampleId = (Guid)e.Request.Parameters[1];

                                // The sequence must already be in the submission queue; the sample
                                // must then belong to it.
                                var sequence = _queue.Peek(seqId);

                                if (sequence == null)
                                {
                                    Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessMuxRequest", String.Format(CultureInfo.InvariantCulture, "Submitted sequence {0} doesn't exist", seqId));
                                }
                                else
                                {
                                    if (sequence.GetSample(sampleId) == null)
                                    {
                                        Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessMuxRequest",
                                            String.Format(CultureInfo.InvariantCulture, "Submitted sample {0} of sequence {1} doesn't exist", sampleId, seqId));
                                    }
                                    else
                                    {
                                        // Only a sample found in a queued sequence is mapped, and
                                        // only then is true returned.
                                        _acquisitionQueue.Add(sampleId, new ActiveMuxSequence(seqId, sequence));
                                        returnValue = true;

                                        Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessMuxRequest",
                                            String.Format(CultureInfo.InvariantCulture, "Add to acquisition queue sequence {0} / sample {1}", seqId, sampleId));
                                    }
                                }
                            }
                            break;
                        }
                    case MuxMethod.DeleteSamples:
                        {
                            if (e.Request.Parameters != null && e.Request.Parameters.Count == 2)
                            {
                                var sequenceId = (Guid)e.Request.Parameters[0];
                                var samples = (Guid[])e.Request.Parameters[1];

                                // The reply is whatever DeleteSamples returns for this sequence id
                                // and sample ids.
                                returnValue = DeleteSamples(sequenceId, samples);
                            }

                            break;
                        }
                    case MuxMethod.DeleteSequences:
                        {
                            if (e.Request.Parameters != null && e.Request.Parameters.Count == 1)
                            {
                                var sequences = (Guid[])e.Request.Parameters[0];
                                // The reply is whatever DeleteSequences returns for the given ids.
                                returnValue = DeleteSequences(sequences);
                            }
                            break;
                        }
                    case MuxMethod.StartRun:
                        {
                            StartSampleRun();
                            break;
                        }

                    case MuxMethod.StopRun:
                        {
                            _isMuxRequestedStopRun = true;
                            StopCurrentRun();
                            break;
                        }

                    case MuxMethod.PauseRun:
                        {
                            PauseIt();
                            break;
                        }

                    case MuxMethod.ResumeRun:
                        {
                            ResumeIt();
                            break;
                        }
                    default:
                        break;
                }

                // A reply is sent only when some handler is subscribed and the caller asked for a
                // return value; one-way requests get no reply.
                if (_muxResponseHandlers != null && e.Request.RequireReturnValue)
                {
                    // The reply carries the current time, the caller's session id and the boolean
                    // result.
                    _muxResponseHandlers(this, new MuxResponseArgs(DateTime.Now, e.SessionId, returnValue));

                    Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessMuxRequest",
                                String.Format(CultureInfo.InvariantCulture, "Respond to session {0} of method {1} with response: {2}", e.SessionId, e.Request.MethodName, returnValue));
                }
            }
            catch (Exception exception)
            {
                // Exceptions from any handler are traced and swallowed, and skip the reply.
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.ProcessMuxRequest", exception.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Verbose, "InstrumentManager.ProcessMuxRequest",
                                String.Format(CultureInfo.InvariantCulture, "Exit request method {0} from session {1}", e.Request.MethodName, e.SessionId));
            }
        }
        #endregion Multiplexing

        public string SequenceArchiveRoot { get; private set; }
        public bool IsIdle
        {
            get
            {
                // && binds tighter than ||, so Ready (and PrepForRun and Done, which the run
                // manager handles as Ready) and Complete count as idle only with an empty
                // queue, while Loading, Initializing, Off, Unknown and Disposed are idle whatever
                // the queue holds; every other state is busy.
                return
                    (_runState == RunState.Ready || _runState == RunState.PrepForRun || _runState == RunState.Done) && _queue.Count == 0 ||
                    _runState == RunState.Complete && _queue.Count == 0 ||
                    _runState == RunState.Loading ||
                    _runState == RunState.Initializing ||
                    _runState == RunState.Off ||
                    _runState == RunState.Unknown ||
                    _runState == RunState.Disposed;
            }
        }

        #region helpers
        private void SetRunState(RunState runState)
        {

            // Setting the same state again does nothing, so listeners see only real changes.
            if (_runState != runState)
            {
                // Entering Backlog marks the sample as having been in acquisition before any
                // listener is told of the change.
                if (RunState.Backlog == runState)
                {
                    _sampleTracking.WasInAcquiring = true;
                }
                // Order: store the state, raise the local change, tell the RunManager, then the
                // Mux side only when a Mux device is connected.
                _runState = runState;
                OnRunStateChanged();
                _manager.OnNotifiedRunStateChanged(runState, false);
                if (IsMuxDeviceConnected)
                {
                    _instrumentManagerAccessor.OnNotifiedRunMangerStateChange(runState);
                }
            }
        }


        private void SaveArchiveSequence(AcquisitionSequence sequence)
        {
            // The file is named by the Guid text with no extension, which is what the constructor
            // parses back on the next start.
            string path = Path.Combine(_sequenceArchiveDirectory, sequence.Id.ToString());
            IFormatter formatter = new BinaryFormatter();
            try
            {
                // FileMode.Create overwrites an existing archive of the same sequence;
                // FileShare.None blocks other readers during the write.
                using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // BinaryFormatter requires AcquisitionSequence and everything it references to
                    // be serializable; otherwise the exception is traced and nothing is recorded.
                    formatter.Serialize(stream, sequence);
                }
                // The id is recorded only after the write succeeds; saving the same id again adds
                // it a second time, which Contains in GetArchiveSequence does not mind.
                _idSequenceArchive.Add(sequence.Id);
            }
            catch (Exception e)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.SaveArchiveSequence(AcquisitionSequence)", e.Message);
            }
        }

        private AcquisitionSequence GetArchiveSequence(Guid sequenceId)
        {
            // Unknown ids return null at once without touching the disk.
            if (!_idSequenceArchive.Contains(sequenceId))
            {
                return null;
            }

            string path = Path.Combine(_sequenceArchiveDirectory, sequenceId.ToString());

            AcquisitionSequence sequence = null;
            IFormatter formatter = new BinaryFormatter();
            try
            {
                using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // A missing, locked or unreadable file is traced and null is returned, the
                    // same result as an unknown id.
                    sequence = (AcquisitionSequence)formatter.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "InstrumentManager.GetArchiveSequence(Guid)", e.Message);
            }
            return sequence;
        }
        #endregion helpers

        /// <summary>
        ///     Shortcut for "IsMuxDeviceExist && IsMuxDeviceInUsed"
        ///     1) May not be used, because a Mux stated device may not be used
        /// </summary>
        private bool IsMuxDeviceConnected
        {
            // Reads the accessor's value each time, so it follows Mux connect and disconnect
            // without any state here.
            get { return _instrumentManagerAccessor.IsMuxDeviceConnected; }
        }

    }
}
