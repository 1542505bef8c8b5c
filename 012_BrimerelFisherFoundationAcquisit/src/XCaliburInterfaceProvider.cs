/*
 * Bridges a COM client to an acquisition server reached over .NET Remoting TCP on localhost, and
 * relays the server's callbacks back to the client as COM events. The constructor registers a
 * client channel, obtains a server proxy and a client id, and creates an AcqServerEvents monitor.
 * That monitor opens its own listening channel, registers itself with the server, and receives
 * display, event and method-check callbacks. Each IXAcqServer method checks that the server proxy
 * exists and refreshes the monitor if its registration has lapsed. It then forwards the call with
 * the client id, the names from ClientNameInfo and the compliance database from
 * SetLocalComplianceDatabase. Server events can arrive out of order; the monitor re-chains them by
 * PreviousEventId before raising them, and results come back as S_OK, S_FALSE or NOT_INITIALIZED.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Security.Permissions;
using System.Collections.Specialized;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.AdapterMonitorMessages;
using BrimerelFisher.Foundation.Acquisition.AcquisitionServer.Adapter.Properties;

namespace BrimerelFisher.Foundation.Acquisition.AcquisitionServer.Adapter
{
    /// <summary>
    /// COM interop connects client sinks to the private events DisplayMessage, Event and
    /// MethodCheckFail by matching their names to methods of IXAcqServerEvents, so renaming those
    /// events changes what the COM client receives.
    /// </summary>
    [Guid("22793499-4D1F-11D4-91AF-00E029350429"),
     ProgId("AcqServer.AcqInterfaceSupport1"),
     ComVisible(true),
     ClassInterface(ClassInterfaceType.None),
     ComSourceInterfaces(typeof(IXAcqServerEvents))]
    public class XCaliburInterfaceProvider : IXAcqServer
    {
        // ReSharper disable once InconsistentNaming
        private const int S_OK = 0; // HRESULT defines this
        // ReSharper disable once InconsistentNaming
        private const int S_FALSE = 1; // HRESULT defines this
        /// <summary>
        /// Returned by the int-result interface methods when _server is null, meaning the
        /// constructor could not reach the server; it is kept distinct from S_OK (0) and S_FALSE
        /// (1).
        /// </summary>
        private const int NOT_INITIALIZED = -1;

        /// <summary>
        /// Registered in the constructor and unregistered only by the finalizer; it carries the
        /// outgoing calls to the server.
        /// </summary>
        private readonly TcpClientChannel _clientChannel = null;
        /// <summary>
        /// Null whenever the constructor failed at any step; every forwarding method tests it
        /// first, and being readonly it never becomes non-null later. Whenever it is non-null,
        /// _monitor was also created.
        /// </summary>
        private readonly IAcquisitionServer _server = null;
        /// <summary>
        /// Replaced with a fresh instance by CheckAcquisitionMonitorConnection when the server no
        /// longer knows the current one.
        /// </summary>
        private AcqServerEvents _monitor = null;

        /// <summary>
        /// The message type travels as int because the COM event signature cannot carry the
        /// MessageType enum; OnDisplayMessage performs the cast.
        /// </summary>
        private delegate int DisplayMessageDelegate(bool isInstrumentError, int flags, int errorCode, int virtualDeviceId, int messageType, int messageId, int messageTime, string message, string title);

        /// <summary>
        /// Issued by the server in the constructor and sent with every submission; it stays 0 if
        /// the connection failed.
        /// </summary>
        private int _clientId = 0;
        /// <summary>
        /// Together with _specificName, set only by ClientNameInfo and sent unchanged with every
        /// submission, so submissions made before that call carry empty names.
        /// </summary>
        private string _genericName = string.Empty;
        private string _specificName = string.Empty;

        /// <summary>
        /// Appended to the compliance submission calls; it stays empty until
        /// SetLocalComplianceDatabase is called.
        /// </summary>
        private string _complianceDbFileName = string.Empty;

        private event DisplayMessageDelegate _displayMessageHandler;
        /// <summary>
        /// Custom accessors let a new subscriber learn at once that the service is unavailable.
        /// </summary>
        private event DisplayMessageDelegate DisplayMessage
        {
            add
            {
                _displayMessageHandler += value;
                // This check runs after the handler is attached, so the ServiceNotAvailable
                // message reaches the new subscriber as well as any earlier ones.
                if (_server == null)
                {
                    OnDisplayMessage(false, 0, 0, 0, MessageType.Error, 0, 0, Resources.ServiceNotAvailable, Resources.DisplayMessageTitle);
                }
            }
            remove
            {
                _displayMessageHandler -= value;
            }
        }

        /// <summary>
        /// Holds the text being delivered right now; OnDisplayMessage drops a nested request for
        /// the same text while it is on screen, and resets this to empty after each delivery.
        /// </summary>
        private string _nowDisplayingMessage = string.Empty;

        private delegate int EventDelegate(short eventCode, string clientGenericName, string clientSpecificName, int clientId, int submissionId,
                                           bool isSequenceEnding, int rowIndex, string sampleName, string sequenceName, string rawFileName, 
                                           object variantProcessingData);
        private event EventDelegate _eventHandler;
        /// <summary>
        /// Each subscription immediately raises SequenceQueueChange and then SequenceQueueStart
        /// with empty payloads, to every current subscriber including the new one.
        /// </summary>
        private event EventDelegate Event
        {
            add
            {
                _eventHandler += value;
                OnEvent(
                    EventCode.SequenceQueueChange,
                    null,  
                    null,  
                    0,  
                    0,  
                    false,  
                    0,  
                    null,  
                    null,  
                    null,  
                    null);

                OnEvent(
                    EventCode.SequenceQueueStart,
                    null,  
                    null,  
                    0,  
                    0,  
                    false,  
                    0,  
                    null,  
                    null,  
                    null,
                    null);
            }
            remove
            {
                _eventHandler -= value;
            }
        }

        private delegate int MethodCheckFailDelegate(short wParam, string error, string clientGenericName, string clientSpecificName, int clientId, int submissionId, 
                                                     bool isSequenceEnding, int rowIndex, string sampleName, string sequenceName, string rawFileName,
                                                     object variantProcessingData);
        private event MethodCheckFailDelegate _methodCheckFailHandler;
        /// <summary>
        /// Unlike the other two events, subscribing here raises nothing.
        /// </summary>
        private event MethodCheckFailDelegate MethodCheckFail
        {
            add
            {
                _methodCheckFailHandler += value;
            }
            remove
            {
                _methodCheckFailHandler -= value;
            }
        }

        /// <summary>
        /// Never throws: any failure leaves _server and _monitor null, and the object still gets
        /// built, so COM creation succeeds and later calls return the fallback values.
        /// </summary>
        public XCaliburInterfaceProvider()
        {
            try
            {
                // Without impersonation disabled, the channel is made secure and asks the server
                // to impersonate the caller; the same flag is passed as ensureSecurity at
                // registration.
                Hashtable channelProperties = new Hashtable() {{"name" , "tcp"}};
                if (!ConfigInfo.TurnoffImpersonation)
                {
                    channelProperties.Add("secure", true);
                    channelProperties.Add("tokenImpersonationLevel", TokenImpersonationLevel.Impersonation.ToString());
                }
                _clientChannel = new TcpClientChannel(channelProperties, null);

                try
                {
                    // Registering a channel whose name is already registered in the process throws
                    // RemotingException. The catch below removes the channel currently registered
                    // as "tcp" and registers this one in its place, trying only once.
                    ChannelServices.RegisterChannel(_clientChannel, !ConfigInfo.TurnoffImpersonation);
                }
                catch (RemotingException)
                {
                    ChannelServices.UnregisterChannel(ChannelServices.GetChannel(_clientChannel.ChannelName));
                    ChannelServices.RegisterChannel(_clientChannel, !ConfigInfo.TurnoffImpersonation);
                }

                // The port comes from AcquisitionService.Port; the URI ends in
                // BrimerelFisher.Foundation.AcquisitionService/AcqServer on the local machine.
                string serverAddress = string.Format(CultureInfo.InvariantCulture, "tcp://localhost:{0}/{1}/{2}", AcquisitionService.Port,
                                                 "BrimerelFisher.Foundation.AcquisitionService", "AcqServer");
                // Activator.GetObject only builds a proxy without contacting the server, so an
                // unreachable server first shows up as an exception from GenerateNewClientId,
                // which the outer catch handles.
                _server = Activator.GetObject(typeof(IAcquisitionServer), serverAddress) as IAcquisitionServer;
                if (_server != null)
                {
                    _clientId = _server.GenerateNewClientId();
                    // The monitor is created only once a client id exists, so callbacks never
                    // arrive before _clientId is set.
                    _monitor = new AcqServerEvents(this, _server);
                }
            }
            catch (Exception)
            {
                _server = null;
                _monitor = null;
            }
        }

        /// <summary>
        /// Unregistration errors are swallowed because a finalizer must not throw.
        /// </summary>
        ~XCaliburInterfaceProvider()
        {
            try
            {
                if (_clientChannel != null)
                {
                    ChannelServices.UnregisterChannel(_clientChannel);
                }
            }
            catch (Exception)
            {
                // just ignore this here...
            }
        }

        //Event Handling Functions

        private void OnDisplayMessage(bool isInstrumentError, int flags, int errorCode, int virtualDeviceId, MessageType messageType, int messageId, int messageTime, string message, string title)
        {
            // Nothing is delivered when no COM client has subscribed.
            if (_displayMessageHandler != null)
            {
                // Example: while "Door open" is being shown, another "Door open" raised from
                // inside the handler is skipped, but "Pump fault" is delivered nested; afterwards
                // the field is empty, so the next identical message shows again.
                if (message.CompareTo(_nowDisplayingMessage) != 0)
                {   
                    // The lock is taken on the delegate instance current at the time; the Monitor
                    // is reentrant, so a nested call on the same thread still gets in, which is
                    // why the text comparison above is needed.
                    lock (_displayMessageHandler)
                    {
                        _nowDisplayingMessage = message;
                        _displayMessageHandler(isInstrumentError, flags, errorCode, virtualDeviceId, (int)messageType, messageId, messageTime, message, title);
                        _nowDisplayingMessage = string.Empty;
                    }
                }
            }
        }

        private void OnEvent(EventCode code, string clientGenericName, string clientSpecificName, int clientId, int submissionId, 
                             bool isSequenceEnding, int rowIndex, string sampleName, string sequenceName, string rawFileName, 
                             object variantProcessingData)
        {
            if (_eventHandler != null)
            {
                lock (_eventHandler)
                {
                    // EventCode is narrowed to short to match the COM event signature.
                    _eventHandler((short)code, clientGenericName, clientSpecificName, clientId, submissionId, 
                                  isSequenceEnding, rowIndex, sampleName, sequenceName, rawFileName, 
                                  variantProcessingData);
                }
            }
        }

        /// <summary>
        /// Passed through unchanged; unlike OnEvent, there is no enum conversion here.
        /// </summary>
        private void OnMethodCheckFail(short wParam, string error, string clientGenericName, string clientSpecificName, int clientId, int submissionId,
                                       bool isSequenceEnding, int rowIndex, string sampleName, string sequenceName, string rawFileName,
                                       object variantProcessingData)
        {
            if (_methodCheckFailHandler != null)
            {
                lock (_methodCheckFailHandler)
                {
                    _methodCheckFailHandler(wParam, error, clientGenericName, clientSpecificName, clientId, submissionId, 
                                            isSequenceEnding, rowIndex, sampleName, sequenceName, rawFileName,
                                            variantProcessingData);
                }
            }
        }

        /// <summary>
        /// Called at the start of every forwarding method, and only after _server was found
        /// non-null, so _monitor is set. A monitor that fails the check is disposed, which writes
        /// its exit notification, and a new one registers itself with the server.
        /// </summary>
        private void CheckAcquisitionMonitorConnection()
        {
            if (!_monitor.IsConnectionOk())
            {
                _monitor.Dispose();
                _monitor = new AcqServerEvents(this, _server);
            }
        }

        /// <summary>
        /// A MarshalByRefObject, so the server receives a proxy and its callbacks run in this
        /// process on remoting threads; it translates the message objects into calls on the owning
        /// provider.
        /// </summary>
        private sealed class AcqServerEvents : MarshalByRefObject, IAcquisitionServerMonitor
        {
            /// <summary>
            /// 30000 ms, so the server is asked about registration at most once every 30 seconds.
            /// </summary>
            private const int ConnectionCheckWaitTime = 30000;

            private XCaliburInterfaceProvider _xAcqServer = null;
            private IAcquisitionServer _acquisitionServer = null;
            /// <summary>
            /// Events that arrived before their predecessor, keyed by the PreviousEventId of each
            /// buffered event so the chain can be walked forward from _lastSentEventId.
            /// </summary>
            private readonly Dictionary<Guid, AdapterMonitorEventMessage> _previousEvents = new Dictionary<Guid, AdapterMonitorEventMessage>();
            /// <summary>
            /// Id of the last event forwarded to the provider; the next event in order is the one
            /// whose PreviousEventId equals this.
            /// </summary>
            private Guid _lastSentEventId = Guid.Empty;
            /// <summary>
            /// Empty until set through the IAcquisitionServerMonitor.Id setter and cleared again by
            /// Dispose; IsConnectionOk counts an empty id as a lost connection.
            /// </summary>
            private string _id = string.Empty;
            /// <summary>
            /// MinValue makes the first IsConnectionOk call always perform a real check.
            /// </summary>
            private DateTime _lastConnectionCheckTime = DateTime.MinValue;
            private string _exitNotificationPath;
            /// <summary>
            /// Listening channel on which the server calls back; null after Dispose or when
            /// creation failed.
            /// </summary>
            private TcpChannel _channel = null;
            
            public AcqServerEvents(XCaliburInterfaceProvider xAcqServer, IAcquisitionServer acquisitionServer)
            {
                Initialize(xAcqServer, acquisitionServer);
            }

            ~AcqServerEvents()
            {
                Dispose();
            }

            /// <summary>
            /// Dispose runs first so a re-initialized instance releases any channel and writes any
            /// exit notification it still holds.
            /// </summary>
            private void Initialize(XCaliburInterfaceProvider xAcqServer, IAcquisitionServer acquisitionServer)
            {
                Dispose();

                _xAcqServer = xAcqServer;
                _acquisitionServer = acquisitionServer;

                // The name differs from the provider's "tcp" client channel, so both can be
                // registered side by side; machineName sets the host the server is given for
                // calling back.
                ListDictionary properties = new ListDictionary()
                {
                    {"name" , "TCP-AcqServerEvent"},
                    {"port" , 0},
                    {"machineName", "localhost"}
                };
                if (!ConfigInfo.TurnoffImpersonation)
                {
                    properties.Add("secure", true);
                    properties.Add("tokenImpersonationLevel", TokenImpersonationLevel.Impersonation.ToString());
                }

                BinaryServerFormatterSinkProvider serverFormatterProvider = new BinaryServerFormatterSinkProvider();
                // Low filter level limits which types incoming callback arguments may deserialize
                // into.
                serverFormatterProvider.TypeFilterLevel = TypeFilterLevel.Low;

                // the TCPChannel automatically gets an ephemeral port number since we set the value to 0 above
                try
                {
                    // All channel errors are swallowed, so the monitor still registers with the
                    // server even if it has no listening channel of its own.
                    _channel = new TcpChannel(properties, null, serverFormatterProvider);

                    try
                    {
                        ChannelServices.RegisterChannel(_channel, !ConfigInfo.TurnoffImpersonation);
                    }
                    catch (RemotingException)
                    {
                        ChannelServices.UnregisterChannel(_channel);
                        ChannelServices.RegisterChannel(_channel, !ConfigInfo.TurnoffImpersonation);
                    }
                }
                catch (Exception) {}

                if (_acquisitionServer != null)
                {
                    // Passes this object by reference, which is what makes the callback interface
                    // methods below reachable from the server.
                    _acquisitionServer.RegisterMonitor(this);
                }
            }

            /// <summary>
            /// Safe to call repeatedly, and it is called from Initialize, the finalizer and
            /// CheckAcquisitionMonitorConnection. Only while an id is set does it write a file
            /// named by the id, holding the id, into the exit notification folder, creating the
            /// folder if needed. It then clears the id so the file is written once, unregisters the
            /// channel ignoring errors, and drops both references.
            /// </summary>
            public void Dispose()
            {
                if (!string.IsNullOrEmpty(_id))
                {
                    if (!Directory.Exists(_exitNotificationPath))
                    {
                        Directory.CreateDirectory(_exitNotificationPath);
                    }

                    StreamWriter writer = new StreamWriter(Path.Combine(_exitNotificationPath, _id), false);
                    writer.WriteLine(_id);
                    writer.Flush();
                    writer.Close();

                    _id = string.Empty;
                    _exitNotificationPath = string.Empty;
                }

                try
                {
                    try
                    {
                        if (_channel != null)
                        {
                            ChannelServices.UnregisterChannel(_channel);
                        }
                    }
                    catch (Exception) {}
                }

                finally
                {
                    _channel = null;
                }

                _xAcqServer = null;
                _acquisitionServer = null;
            }

            /// <summary>
            /// Between checks it returns true without contacting the server. Example: 12 s after
            /// the last check it returns true at once; at 30 s or more it asks IsMonitorRegistered.
            /// An empty id, a false answer or any exception gives false. With no server reference
            /// the result stays true, and the timestamp is refreshed whatever the outcome.
            /// </summary>
            public bool IsConnectionOk()
            {
                bool connectionOk = true;

                if (TimeHasPassed(_lastConnectionCheckTime, ConnectionCheckWaitTime))
                {
                    if (_acquisitionServer != null)
                    {
                        if (!string.IsNullOrEmpty(_id))
                        {
                            try
                            {
                                if (!_acquisitionServer.IsMonitorRegistered(_id))
                                {
                                    connectionOk = false;
                                }
                            }
                            catch
                            {
                                connectionOk = false;
                            }
                        }
                        else
                        {
                            connectionOk = false;
                        }
                    }
                    _lastConnectionCheckTime = DateTime.Now;
                }

                return connectionOk;
            }

            /// <summary>
            /// Example: with time at t and an interval of 30000, it returns true from t + 30 s
            /// onward, including exactly at that instant because of the &gt;= comparison.
            /// </summary>
            private static bool TimeHasPassed(DateTime time, int millisecondInterval)
            {
                DateTime currentTime = DateTime.Now;
                DateTime nextCheckTime = time.AddMilliseconds(millisecondInterval);
                return currentTime.CompareTo(nextCheckTime) >= 0;
            }

            /// <summary>
            /// Example: with last sent A, event C (previous B) is stored under B; B is not A, so
            /// nothing is returned. When B (previous A) arrives it is stored under A; the walk
            /// returns B then C, leaves _lastSentEventId at C, and removes keys A and B. A second
            /// buffered event with the same PreviousEventId makes Dictionary.Add throw
            /// ArgumentException.
            /// </summary>
            private List<AdapterMonitorEventMessage> GetBacklogMessagesToSent(AdapterMonitorEventMessage incomingEvent)
            {
                List<AdapterMonitorEventMessage> backlogMessages = new List<AdapterMonitorEventMessage>();

                _previousEvents.Add(incomingEvent.PreviousEventId, incomingEvent);

                while (_previousEvents.ContainsKey(_lastSentEventId))
                {
                    backlogMessages.Add(_previousEvents[_lastSentEventId]);
                    _lastSentEventId = _previousEvents[_lastSentEventId].EventId;
                }

                foreach (AdapterMonitorEventMessage message in backlogMessages)
                {
                    _previousEvents.Remove(message.PreviousEventId);
                }

                return backlogMessages;
            }

            #region IAcquisitionServerMonitor Members

            string IAcquisitionServerMonitor.Id
            {
                get
                {
                    return _id;
                }
                set
                {
                    _id = value;
                }
            }

            string IAcquisitionServerMonitor.ExitNotificationPath
            {
                get
                {
                    return _exitNotificationPath;
                }
                set
                {
                    _exitNotificationPath = value;
                }
            }

            void IAcquisitionServerMonitor.DisplayMessage(AdapterMonitorDisplayMessage message)
            {
                _xAcqServer.OnDisplayMessage(message.IsInstrumentError, message.Flags, message.ErrorCode, message.VirtualDeviceId, 
                                             message.MessageType, message.MessageId, message.MessageTime, message.MessageText, 
                                             message.Title);
            }

            /// <summary>
            /// The lock serializes remoting threads so the buffer and _lastSentEventId change
            /// together. An empty PreviousEventId starts a new chain: the event is forwarded at
            /// once and becomes the anchor, and anything still buffered waits for a successor of
            /// that anchor.
            /// </summary>
            void IAcquisitionServerMonitor.Event(AdapterMonitorEventMessage message)
            {
                lock (_previousEvents)
                {
                    if (message.PreviousEventId == Guid.Empty)
                    {
                        _lastSentEventId = message.EventId;
                        _xAcqServer.OnEvent(message.Code, message.ClientGenericName, message.ClientSpecificName, message.ClientId, message.SubmissionId, 
                                            message.IsSequenceEnding, message.RowIndex, message.SampleName, message.SequenceName, message.RawFileName, 
                                            message.DataProcessing);
                    }
                    else
                    {
                        List<AdapterMonitorEventMessage> messagesToSend = GetBacklogMessagesToSent(message);
                        foreach (AdapterMonitorEventMessage eventMessage in messagesToSend)
                        {
                            _xAcqServer.OnEvent(eventMessage.Code, eventMessage.ClientGenericName, eventMessage.ClientSpecificName, eventMessage.ClientId, eventMessage.SubmissionId,
                                                eventMessage.IsSequenceEnding, eventMessage.RowIndex, eventMessage.SampleName, eventMessage.SequenceName, eventMessage.RawFileName,
                                                eventMessage.DataProcessing);
                        }
                    }
                }
            }

            /// <summary>
            /// Forwarded at once with no ordering, unlike Event.
            /// </summary>
            void IAcquisitionServerMonitor.MethodCheckFail(AdapterMonitorCheckFailMessage message)
            {
               _xAcqServer.OnMethodCheckFail(message.Parameter, message.ErrorMessage, message.ClientGenericName, message.ClientSpecificName, message.ClientId, message.SubmissionId,
                                             message.IsSequenceEnding, message.RowIndex, message.SampleName, message.SequenceName, message.RawFileName, 
                                             message.DataProcessing);
            }

            [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
            public override object InitializeLifetimeService()
            {
                // Returning null here causes the remoted object to live forever.
                return null;
            }

            #endregion IAcquisitionServerMonitor Members
        }

        #region IXAcqServer Members

        /// <summary>
        /// The device-name cast runs before the server check, so a value that is not a string[]
        /// throws InvalidCastException even when not connected, while null passes through as null.
        /// The server's int result is returned unchanged; the short operating state is cast to
        /// DeviceOperatingMode without range checking.
        /// </summary>
        int IXAcqServer.SubmitSequence(string userName, string sequenceName, short startRow, short stopRow, bool isPriority, 
                                       bool shouldStartWhenReady, string startUpInstrumentMethod, string shutDownInstrumentMethod, string preAcquisitionProgram, string postAcquisitionProgram,
                                       bool shouldSynchronouslyRunPre, bool shouldSynchronouslyRunPost, ref object variantDeviceNamesArray, 
                                       string startDevice, short postSequenceOperatingState, object variantProcessingData)
        {
            string[] deviceNames = (string[])variantDeviceNamesArray;
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();               
                return _server.SubmitSequence(_clientId, _genericName, _specificName, userName, sequenceName, startRow, stopRow, 
                                              isPriority, shouldStartWhenReady, startUpInstrumentMethod, shutDownInstrumentMethod, preAcquisitionProgram, postAcquisitionProgram,
                                              shouldSynchronouslyRunPre, shouldSynchronouslyRunPost, deviceNames, 
                                              startDevice, (DeviceOperatingMode)postSequenceOperatingState, variantProcessingData);
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// Like the other bool-returning calls, server success maps to S_OK (0), failure to S_FALSE
        /// (1), and no connection to NOT_INITIALIZED (-1).
        /// </summary>
        int IXAcqServer.SendAnalysisCommand(short command)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();                
                bool success = _server.SendAnalysisCommand((Command)command);
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        int IXAcqServer.ChangeDevicesOperatingMode(short mode)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                bool success = _server.ChangeDevicesOperatingMode((DeviceOperatingMode)mode);
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        int IXAcqServer.ChangeOperatingModeByName(short mode, string deviceName)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                bool success = _server.ChangeOperatingModeByName((DeviceOperatingMode)mode, deviceName);
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        int IXAcqServer.ChangeOperatingModeByType(short mode, short deviceType)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                bool success = _server.ChangeOperatingModeByType((DeviceOperatingMode)mode, (DeviceType)deviceType);
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// The out table is copied to the caller's variant even when the server reports failure, so
        /// the caller receives whatever the server filled in.
        /// </summary>
        int IXAcqServer.GetSetupStructData(ref object variantSetupStructData)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                object[,] setupArrayTable;
                bool success = _server.GetSetupStructData(out setupArrayTable);
                variantSetupStructData = setupArrayTable;
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// Here the cast happens only once connected; a variant that is not a two-dimensional
        /// object array throws InvalidCastException.
        /// </summary>
        int IXAcqServer.SetSetupStructData(ref object variantSetupStructData)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                object[,] setupArrayTable = (object[,])variantSetupStructData;
                bool success = _server.SetSetupStructData(setupArrayTable);
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        string IXAcqServer.GetMangledRawFileName()
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.MangledRawFileName;
            }
            // Not connected returns an empty string rather than an error code.
            return "";
        }

        string IXAcqServer.GetRunManagerStatusFromCom()
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.RunManagerStatusFromCom;
            }
            // When not connected, the literal "Error" is returned as the status text.
            return "Error";
        }

        bool IXAcqServer.GetSeqQueuePaused()
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.IsSequenceQueuePaused;
            }
            // Not connected reads as not paused.
            return false;
        }

        /// <summary>
        /// Returns the count of names as a short; 0 means either no devices or no connection, and
        /// in that second case the variant is left untouched.
        /// </summary>
        short IXAcqServer.GetDeviceNames(ref object variantDeviceNamesArray)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                string[] deviceNames;
                _server.GetDeviceNames(out deviceNames);
                variantDeviceNamesArray = deviceNames;
                return (short)deviceNames.Length;
            }
            return 0;
        }

        int IXAcqServer.GetDeviceStatuses(ref object variantDeviceStatusArray)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                object[,] deviceStatuses;
                bool success = _server.GetDeviceStatuses(out deviceStatuses);
                variantDeviceStatusArray = deviceStatuses;
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// The returned count is the length of the table's first dimension, one entry per device
        /// row; the variant receives the whole table.
        /// </summary>
        short IXAcqServer.GetDeviceInfoArray(ref object variantDeviceInfoArray)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                object[,] deviceInfo;
                _server.GetDeviceInfoArray(out deviceInfo);
                variantDeviceInfoArray = deviceInfo;
                return (short)deviceInfo.GetLength(0);
            }
            return 0;
        }

        int IXAcqServer.GetThisDeviceInfo(ref object variantDeviceInfo, string deviceShortName)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                object[] deviceInfo;
                bool success = _server.GetThisDeviceInfo(out deviceInfo, deviceShortName);
                variantDeviceInfo = deviceInfo;
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// The type is cast to DeviceType and the count of matching names is returned, with 0 also
        /// meaning no connection.
        /// </summary>
        short IXAcqServer.GetDevicesByType(short type, ref object variantConfiguredDevicesArray)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                string[] deviceNames;
                _server.GetDevicesByType((DeviceType)type, out deviceNames);
                variantConfiguredDevicesArray = deviceNames;
                return (short)deviceNames.Length;
            }
            return 0;
        }

        /// <summary>
        /// When not connected, all ref arguments keep the values the caller passed in; otherwise
        /// the server overwrites all four.
        /// </summary>
        void IXAcqServer.GetStatusSnapShot(ref string sequenceName, ref short sequenceRow, bool isOriginalNumber, ref string instrumentMethodName, ref string rawFileName)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                _server.GetStatusSnapshot(out sequenceName, out sequenceRow, isOriginalNumber, out instrumentMethodName, out rawFileName);
            }
        }

        /// <summary>
        /// Needs no connection; it only stores names that later submissions send, so it must come
        /// before them to take effect.
        /// </summary>
        void IXAcqServer.ClientNameInfo(string genericName, string specificName)
        {
            _genericName = genericName;
            _specificName = specificName;
        }

        /// <summary>
        /// Sends _complianceDbFileName after the compliance fields, so SetLocalComplianceDatabase
        /// has to precede this call or the name goes out empty.
        /// </summary>
        int IXAcqServer.SubmitSequenceWithComplianceData(string userName, string sequenceName, short startRow, short stopRow, bool isPriority,
                                                         bool shouldStartWhenReady, string startUpInstrumentMethod, string shutDownInstrumentMethod, 
                                                         string preAcquisitionProgram, string postAcquisitionProgram, bool shouldSynchronouslyRunPre, 
                                                         bool shouldSynchronouslyRunPost, ref object variantDeviceNamesArray, string startDevice,
                                                         short postSequenceOperatingState, object variantProcessingData, string userFullName,
                                                         string computerName, string applicationName, string datasetName, string comment, string logonName)
        {
            string[] deviceNames = (string[])variantDeviceNamesArray;
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.SubmitSequenceWithComplianceData(_clientId, _genericName, _specificName, userName, sequenceName, startRow, stopRow,
                                                                isPriority, shouldStartWhenReady, startUpInstrumentMethod, shutDownInstrumentMethod, 
                                                                preAcquisitionProgram, postAcquisitionProgram, shouldSynchronouslyRunPre, shouldSynchronouslyRunPost, 
                                                                deviceNames, startDevice, (DeviceOperatingMode)postSequenceOperatingState, variantProcessingData, 
                                                                userFullName, computerName, applicationName, datasetName, comment, logonName, _complianceDbFileName);
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// Combines the compliance fields and the stored database name with a final destination
        /// folder and process id; the device-name cast again runs before the server check.
        /// </summary>
        int IXAcqServer.SubmitSequenceWithComplianceDataWithFinalDestFolder(string userName, string sequenceName, short startRow, short stopRow, 
                                                                            bool isPriority, bool shouldStartWhenReady, string startUpInstrumentMethod, 
                                                                            string shutDownInstrumentMethod, string preAcquisitionProgram, string postAcquisitionProgram, 
                                                                            bool shouldSynchronouslyRunPre, bool shouldSynchronouslyRunPost, 
                                                                            ref object variantDeviceNamesArray, string startDevice, short postSequenceOperatingState, 
                                                                            object variantProcessingData, string userFullName, string computerName, 
                                                                            string applicationName, string datasetName, string comment, string logonName, 
                                                                            string finalDestinationFolder, int processId)
        {
            string[] deviceNames = (string[])variantDeviceNamesArray;
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.SubmitSequenceWithComplianceDataWithFinalDestinationFolder(_clientId, _genericName, _specificName, userName, sequenceName, startRow, stopRow,
                                                                                          isPriority, shouldStartWhenReady, startUpInstrumentMethod, shutDownInstrumentMethod, 
                                                                                          preAcquisitionProgram, postAcquisitionProgram, shouldSynchronouslyRunPre, shouldSynchronouslyRunPost, 
                                                                                          deviceNames, startDevice, (DeviceOperatingMode)postSequenceOperatingState, variantProcessingData, 
                                                                                          userFullName, computerName, applicationName, datasetName, comment, logonName, _complianceDbFileName,
                                                                                          finalDestinationFolder, processId);
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// Same as SubmitSequence plus the destination folder and process id, with no compliance
        /// data.
        /// </summary>
        int IXAcqServer.SubmitSequenceWithFinalDestFolder(string userName, string sequenceName, short startRow, short stopRow,
                                                          bool isPriority, bool shouldStartWhenReady, string startUpInstrumentMethod,
                                                          string shutDownInstrumentMethod, string preAcquisitionProgram, string postAcquisitionProgram,
                                                          bool shouldSynchronouslyRunPre, bool shouldSynchronouslyRunPost,
                                                          ref object variantDeviceNamesArray, string startDevice, short postSequenceOperatingState,
                                                          object variantProcessingData, string finalDestinationFolder, int processId)
        {
            string[] deviceNames = (string[])variantDeviceNamesArray;
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.SubmitSequenceWithFinalDestinationFolder(_clientId, _genericName, _specificName, userName, sequenceName, startRow, stopRow,
                                                                        isPriority, shouldStartWhenReady, startUpInstrumentMethod, shutDownInstrumentMethod,
                                                                        preAcquisitionProgram, postAcquisitionProgram, shouldSynchronouslyRunPre, shouldSynchronouslyRunPost,
                                                                        deviceNames, startDevice, (DeviceOperatingMode)postSequenceOperatingState, variantProcessingData,
                                                                        finalDestinationFolder, processId);
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// -1 when not connected; the caller must tell this apart from a real id.
        /// </summary>
        int IXAcqServer.GetNextSubmissionID()
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.NextSubmissionId;
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// Takes the table already typed, so no cast is needed, unlike SetSetupStructData.
        /// </summary>
        int IXAcqServer.SetSetupStructData2(ref object[,] variantSetupArrayTable)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                object[,] setupArrayTable = variantSetupArrayTable;
                bool success = _server.SetSetupStructData2(setupArrayTable);
                if (!success) return S_FALSE;
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// Stored only, with no server call; it applies to every later compliance submission.
        /// </summary>
        void IXAcqServer.SetLocalComplianceDatabase(string databaseFileName)
        {
            _complianceDbFileName = databaseFileName;
        }

        /// <summary>
        /// The caller's array reference is handed straight to the server, which may replace it in
        /// place.
        /// </summary>
        int IXAcqServer.GetSetupDatabyID(int submissionId, ref object[,] variantSetupStructData)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                if (!_server.GetSetupDatabyID(submissionId, ref variantSetupStructData))
                {
                    return S_FALSE;
                }
                return S_OK;
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// The device-name cast happens inside the connected branch here, so when not connected a
        /// bad variant does not throw.
        /// </summary>
        int IXAcqServer.SubmitSequenceWithPModel(string strUserName, string strSequenceName, short nStartRow, short nStopRow, bool bPriority,
                                                 bool bStartWhenReady, string strStartUpIm, string strShutDownIm, string strPreAcquisitionP,
                                                 string strPostAcquisitionP, bool bSynchronouslyRunPre, bool bSynchronouslyRunPost,
                                                 ref object variantDeviceNames, string strStartDevice, short nPostSequenceOperatingState,
                                                 object variantProcessingData, string strProcessingModelPgID)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.SubmitSequenceWithPModel(_clientId, _genericName, _specificName, strUserName, strSequenceName, nStartRow, nStopRow,
                                                        bPriority, bStartWhenReady, strStartUpIm, strShutDownIm, strPreAcquisitionP, strPostAcquisitionP,
                                                        bSynchronouslyRunPre, bSynchronouslyRunPost, (string[])variantDeviceNames, strStartDevice,
                                                        (DeviceOperatingMode)nPostSequenceOperatingState, variantProcessingData, strProcessingModelPgID);
            }
            return NOT_INITIALIZED;
        }

        /// <summary>
        /// Sends the stored compliance database name before the processing-model ProgID, following
        /// the same order rules as the other compliance submissions.
        /// </summary>
        int IXAcqServer.SubmitSequenceWithPModelAndComplianceData(string strUserName, string strSequenceName, short nStartRow, short nStopRow, bool bPriority,
                                                                  bool bStartWhenReady, string strStartUpIm, string strShutDownIm, string strPreAcquisitionP,
                                                                  string strPostAcquisitionP, bool bSynchronouslyRunPre, bool bSynchronouslyRunPost,
                                                                  ref object variantDeviceNames, string strStartDevice, short nPostSequenceOperatingState,
                                                                  object variantProcessingData, string strUserFullName, string strComputerName, 
                                                                  string strApplicationName, string strDatasetName, string strComment, string strLogonName,
                                                                  string strProcessingModelPgID)
        {
            if (_server != null)
            {
                CheckAcquisitionMonitorConnection();
                return _server.SubmitSequenceWithPModelAndComplianceData(_clientId, _genericName, _specificName, strUserName, strSequenceName, nStartRow, nStopRow,
                                                                        bPriority, bStartWhenReady, strStartUpIm, strShutDownIm, strPreAcquisitionP, strPostAcquisitionP,
                                                                        bSynchronouslyRunPre, bSynchronouslyRunPost, (string[])variantDeviceNames, strStartDevice,
                                                                        (DeviceOperatingMode)nPostSequenceOperatingState, variantProcessingData, strUserFullName,
                                                                        strComputerName, strApplicationName, strDatasetName, strComment, strLogonName, _complianceDbFileName,
                                                                        strProcessingModelPgID);
            }
            return NOT_INITIALIZED;
        }

        #endregion IXAcqServer Members
    }
}
