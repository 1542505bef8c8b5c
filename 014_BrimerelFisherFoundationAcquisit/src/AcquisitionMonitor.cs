/*
 * Listens for acquisition server notifications over .NET Remoting and re-raises them as ordinary
 * events on the client side. The constructors register one TCP server channel that all instances
 * share, so the server can call back into a marshal-by-reference Monitor object. Connect hands
 * that Monitor to the server, and each IMonitor callback is forwarded to a matching On… method.
 * Most of those methods post the event to SynchronizingObject when it needs marshaling and
 * otherwise call the handlers directly. Device events take their own route: repeats are dropped,
 * and each event is raised on a new thread. A static list of session ids decides when the
 * finalizer of the last instance unregisters the shared channel.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using BrimerelFisher.Foundation.Configuration;

namespace BrimerelFisher.Foundation.Acquisition
{
    #region AcquisitionMonitor

    /// <summary>
    /// The AcquisitionMonitor class can listen to Acquisition events.
    /// <para>Each caller should create a different instance and
    /// use that instance to interact with the Acquisition server.</para>
    /// </summary>
    /// <example>
    /// The monitor instance can be created without a server and connected later
    /// with <see cref="Connect"/>, or connected to a server at its creation time.
    /// <para><code>
    /// 	AcquisitionMonitor monitor0 = new AcquisitionMonitor();
    /// 	AcquisitionMonitor monitor1 = new AcquisitionMonitor(useLocalHost);
    /// 	AcquisitionMonitor monitor2 = new AcquisitionMonitor(
    /// 		server, shouldThrowExceptionOnError);
    /// 	AcquisitionMonitor monitor3 = new AcquisitionMonitor(
    /// 		server, shouldThrowExceptionOnError, useLocalHost);
    /// </code></para>
    /// </example>
    public class AcquisitionMonitor
    {
        #region private fields
        /// <summary>
        /// The server this instance is registered with. Non-null means connected, and IsConnected
        /// reads exactly this. It is set only after RegisterMonitor has succeeded and is cleared by
        /// Disconnect.
        /// </summary>
        private IAcquisition _server;
        /// <summary>
        /// The callback object handed to the server. It is kept so that Disconnect can pass the
        /// same reference to UnregisterMonitor.
        /// </summary>
        private IMonitor _monitor;
        /// <summary>
        /// Identifies this instance in SessionIds. It is added at the end of construction and
        /// removed in the finalizer.
        /// </summary>
        private readonly Guid _sessionId;
        /// <summary>
        /// Shared by every instance. When true, the TCP channel is registered and later
        /// constructors skip creating another one.
        /// </summary>
        private static bool _isPortInitialized;
        /// <summary>
        /// Holds one id per constructed, not yet finalized instance. The finalizer unregisters the
        /// shared channel when the count drops to zero.
        /// </summary>
        private static readonly List<Guid> SessionIds;
        /// <summary>
        /// The single channel created by the first successful InitializeTcpPort call.
        /// UnInitializePort unregisters this same object.
        /// </summary>
        private static TcpChannel _channel;
        /// <summary>
        /// Decides which channel properties are used. It only has an effect for the instance whose
        /// constructor actually creates the channel.
        /// </summary>
        private readonly bool _useLocalHost;
        /// <summary>
        /// Numbers the lines written to the connection failure log. The first failure is logged as
        /// 1, because it is pre-incremented.
        /// </summary>
        private static int LogCount;
        #endregion private fields
        #region constructor/destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionMonitor"/> class. 
        /// </summary>
        public AcquisitionMonitor() : this(false) { }

        /// <summary>
        /// Remembers the InstanceId of the last device event accepted. Starting from a fresh Guid
        /// means the first event received is not treated as a repeat.
        /// </summary>
        private Guid _lastDeviceEventInstance = Guid.NewGuid();

        /// <summary>
        /// Hands each device event's arguments to the worker thread that raises it. Entries are
        /// keyed by that thread's ManagedThreadId and are removed by the thread itself.
        /// </summary>
        private readonly Dictionary<int, DeviceEventArgs> _deviceEvents =
            new Dictionary<int, DeviceEventArgs>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionMonitor"/> class. 
        /// Connects to a given local host. 
        /// </summary>
        /// <param name="useLocalHost">
        /// If true, a local host is used for the connection.
        /// </param>
        public AcquisitionMonitor(bool useLocalHost)
        {
            // Has to be assigned before InitializeTcpPort, which reads it to pick the channel
            // properties.
            _useLocalHost = useLocalHost;
            InitializeTcpPort();
            // The session is recorded only after the port step. InitializeTcpPort swallows its own
            // failures, so construction still completes even when the channel could not be
            // registered.
            _sessionId = Guid.NewGuid();
            SessionIds.Add(_sessionId);
        }

        /// <summary>
        /// Runs once, before any instance or static member is used. That guarantees SessionIds
        /// exists before a constructor adds to it.
        /// </summary>
        static AcquisitionMonitor()
        {
            // Static ctor
            LogCount = 0;

            // SessionIds is static readonly, so this is the only place it can be assigned.
            if (SessionIds == null)
                SessionIds = new List<Guid>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionMonitor"/> 
        /// class with the specified acquisition server
        /// server.
        /// </summary>
        /// <param name="server">
        /// </param>
        /// <param name="shouldThrowExceptionOnError">
        /// If true, an exception is thrown if an error occurs during initialization; 
        /// otherwise false.
        /// </param>
        /// <param name="useLocalHost">
        /// If true, a local host is used for the connection.
        /// </param>
        public AcquisitionMonitor(IAcquisition server, bool shouldThrowExceptionOnError,
                                  bool useLocalHost)
        {
            _useLocalHost = useLocalHost;
            // The channel has to be registered before Connect. The server can only call back into
            // the Monitor object passed by reference through a registered channel.
            InitializeTcpPort();
            // If Connect throws because shouldThrowExceptionOnError is true, the constructor ends
            // here, and the session id is never created or added to SessionIds.
            Connect(server, shouldThrowExceptionOnError);
            _sessionId = Guid.NewGuid();
            SessionIds.Add(_sessionId);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionMonitor"/> 
        /// class with the specified acquisition server.
        /// </summary>
        /// <param name="server">
        /// </param>
        /// <param name="shouldThrowExceptionOnError">
        /// If true, an exception is thrown if an error occurs during initialization; 
        /// otherwise false.
        /// </param>
        public AcquisitionMonitor(IAcquisition server, bool shouldThrowExceptionOnError) :
            this(server, shouldThrowExceptionOnError, false)
        {
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AcquisitionMonitor"/> class. 
        /// </summary>
        ~AcquisitionMonitor()
        {
            // Releases the server registration before the shared channel can be torn down below.
            Disconnect();
            // The last instance to be finalized, with the count falling to zero, unregisters the
            // shared channel. A later constructor will then register a fresh one.
            SessionIds.Remove(_sessionId);
            if (SessionIds.Count == 0)
                UnInitializePort();
        }
        #endregion constructor/destructor
        #region public methods

        /// <summary>
        /// Gets a value indicating whether the monitor is connected with service.
        /// </summary>
        /// <value>
        /// <c>true</c> if connected; otherwise <c>false</c>.
        /// </value>
        public bool IsConnected
        {
            // Becomes true only after a successful Connect and false again after Disconnect. A
            // failed Connect also leaves it false, because Connect disconnects first.
            get { return _server != null; }
        }

        /// <summary>
        /// Gets or sets the synchronizing object that the monitor uses for 
        /// marshaling event-handling method calls. Normally this is the form that contains
        /// this monitor as a member.
        /// </summary>
        /// <value>
        /// The synchronizing object.
        /// </value>
        public ISynchronizeInvoke SynchronizingObject { get; set; }

        /// <summary>
        /// Initializes the channel port
        /// </summary>
        public static void InitializePort()
        {
            // do nothing for now
        }

        #endregion public methods
        #region private methods

        /// <summary>
        /// Initializes TCP port 
        /// </summary>
        private void InitializeTcpPort()
        {
            // Guard so that only one channel is ever registered while the flag is set. Once
            // registration succeeds, later calls do nothing.
            if (!_isPortInitialized)
            {
                // Port 0 lets the system choose a free port for callbacks. With useLocalHost,
                // machineName makes the object references sent to the server point at localhost.
                // The two branches also use different channel names.
                IDictionary properties = _useLocalHost
                                             ? (IDictionary)new ListDictionary
                                                              {
                                                                  {
                                                                      "name",
                                                                      "TCP-AcqServerEvent"
                                                                  },
                                                                  {
                                                                      "port",
                                                                      0
                                                                  },
                                                                  {
                                                                      "machineName",
                                                                      "localhost"
                                                                  }
                                                              }
                                             : new ListDictionary
                                               {
                                                   {
                                                       "name",
                                                       "TCP-AcqMonitor"
                                                   },
                                                   {
                                                       "port",
                                                       0
                                                   }
                                               };
                // Unless impersonation is turned off in configuration, the channel is made secure
                // with an impersonation token level. The same setting is passed as the
                // ensureSecurity argument when the channel is registered.
                if (!ConfigInfo.TurnoffImpersonation)
                {
                    properties.Add("secure",
                                   true);
                    properties.Add("tokenImpersonationLevel",
                                   "Impersonation");
                }

                // Incoming callbacks are deserialized with the binary formatter.
                // TypeFilterLevel.Low restricts which types may be deserialized from them.
                BinaryServerFormatterSinkProvider serverChannelSinkProvider =
                    new BinaryServerFormatterSinkProvider
                    {
                        TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low
                    };
                // The null argument leaves the client sink chain at its default. Only the
                // server-side formatter is customized.
                _channel = new TcpChannel(properties, null, serverChannelSinkProvider);

                try
                {
                    // A RemotingException on the first registration leads to one unregister
                    // followed by one more attempt. Any failure there falls through to the outer
                    // catch.
                    try
                    {
                        ChannelServices.RegisterChannel(_channel, !ConfigInfo.TurnoffImpersonation);
                    }
                    catch (System.Runtime.Remoting.RemotingException)
                    {
                        ChannelServices.UnregisterChannel(_channel);
                        ChannelServices.RegisterChannel(_channel, !ConfigInfo.TurnoffImpersonation);
                    }
                    // Set only after registration succeeded. If any step failed, the flag stays
                    // false and the next constructor tries again with a new channel.
                    _isPortInitialized = true;
                }
                catch (Exception)
                {
                    // the channel could not be registered; the port stays uninitialized
                }
            }

        }

        /// <summary>
        /// UnInitializes TCP port 
        /// </summary>
        private static void UnInitializePort()
        {
            // Nothing to undo if the port was never registered.
            if (_isPortInitialized)
            {
                try
                {
                    ChannelServices.UnregisterChannel(_channel);
                    // Cleared only when unregistering succeeded. If it throws, the flag stays true
                    // and no new channel will be registered.
                    _isPortInitialized = false;
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion private methods
        #region public methods

        /// <summary>
        /// Connects the specified acquisition server.
        /// </summary>
        /// <param name="server">A server.</param>
        /// <param name="shouldThrowExceptionOnError">
        /// If true, exceptions are thrown from this method when error happened during connection.
        /// </param>
        /// <returns>
        /// <c>true</c> if connected successfully; otherwise, <c>false</c>.
        /// </returns>
        public bool Connect(IAcquisition server, bool shouldThrowExceptionOnError)
        {
            // A null server returns false before Disconnect, so any existing connection is left as
            // it is.
            if (server == null)
                return false;

            // Any earlier registration is released first. If the new registration then fails, the
            // instance is left disconnected, not still attached to the old server.
            Disconnect();

            try
            {
                // register monitor
                Monitor monitor = new Monitor(this);
                // Monitor is a MarshalByRefObject, so the server receives a proxy to it and calls
                // its IMonitor methods back over the channel. Those calls arrive on remoting
                // threads.
                server.RegisterMonitor(monitor);

                // Both fields are assigned only after RegisterMonitor returned. A throwing server
                // therefore never leaves a half-connected state.
                _server = server;
                _monitor = monitor;
            }
            catch (Exception ex)
            {
                // Failures are logged only if a fixed log folder already exists. The file is
                // opened in append mode and closed right after each line.
                if (Directory.Exists(@"C:\T"))
                {
                    using (StreamWriter sw =
                            new StreamWriter(@"C:\T\AcquisitionMonitor.log", true,
                                             Encoding.ASCII))
                    {
                        DateTime now = DateTime.Now;
                        // Each line holds the local time, the running LogCount and the exception
                        // message. The stack trace is not included.
                        String logLine = String.Format(
                            "{0} Error registering acquisition monitor: Count = {1}, Exception Message: {2}",
                            now.ToString(), ++LogCount, ex.Message);
                        sw.WriteLine(logLine);
                    }
                }
                // A bare throw rethrows the original exception with its stack intact. Otherwise
                // the method reports the failure by returning false.
                if (shouldThrowExceptionOnError)
                    throw;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Disconnects from acquisition.
        /// </summary>
        public void Disconnect()
        {
            // Without a server there is nothing to unregister, so calling Disconnect twice is
            // harmless.
            if (_server == null)
                return;

            if (_monitor != null)
            {
                try
                {
                    // Any failure here is swallowed. The local fields are still cleared below, so
                    // the instance always ends up disconnected.
                    _server.UnregisterMonitor(_monitor);

                }
                catch (Exception)
                {
                    // ignore, because we want to reset our connection state
                }
            }

            // now reset our state
            _server = null;
            _monitor = null;
        }

        #endregion public methods
        #region public events

        /// <summary>
        /// Occurs when configuration has changed.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Occurs when real-time sequence list of a device has changed.
        /// </summary>
        public event EventHandler<InstrumentEventArgs> SequenceListChanged;

        /// <summary>
        /// Occurs when real-time sequence of a device has changed.
        /// </summary>
        public event EventHandler<SequenceEventArgs> SequenceChanged;

        /// <summary>
        /// Occurs when acquisition found something that may be helpful for the client to
        /// understand the current state of a run.
        /// </summary>
        public event EventHandler<RunEventEventArgs> RunEventNotify;

        /// <summary>
        /// Occurs when real-time run state has changed.
        /// </summary>
        public event EventHandler<RunStateEventArgs> RunStateChanged;

        /// <summary>
        /// Occurs when real-time device status has changed.
        /// </summary>
        public event EventHandler<DeviceStatusEventArgs> DeviceStatusChanged;

        /// <summary>
        /// Occurs when a device is paused.
        /// </summary>
        public event EventHandler<InstrumentEventArgs> Paused;

        /// <summary>
        /// Occurs when a device is resumed.
        /// </summary>
        public event EventHandler<InstrumentEventArgs> Resumed;

        /// <summary>
        /// Occurs when a run has completed.
        /// </summary>
        public event EventHandler<ServiceStateEventArgs> ServiceStateChanged;

        /// <summary>
        /// Occurs when device event is raised from acquisition. Essentially the same
        /// as any vendor messages.
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceEventRaised;
        #endregion public events
        #region private event invokers
        /// <summary>
        /// Occurs when configuration has changed.
        /// </summary>
        protected void OnConfigurationChanged()
        {
            // All the event invokers follow the same pattern. If SynchronizingObject is set and
            // reports InvokeRequired, BeginInvoke queues the handler on that object's thread and
            // returns without waiting. Otherwise the handlers run synchronously on the remoting
            // thread that delivered the callback, and any exception they throw goes back to the
            // caller.
            if (ConfigurationChanged != null)
            {
                EventArgs info = EventArgs.Empty;
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(ConfigurationChanged,
                                                    new object[] {this, info});
                }
                else
                {
                    ConfigurationChanged(this, info);
                }
            }
        }

        /// <summary>
        /// Occurs when real-time sequence list of a device has changed.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        protected void OnSequenceListChanged(string instrumentName)
        {
            // Same dispatch as OnConfigurationChanged. The arguments carry only the instrument
            // name.
            if (SequenceListChanged != null)
            {
                InstrumentEventArgs info = new InstrumentEventArgs(instrumentName);
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(SequenceListChanged,
                                                    new object[] {this, info});
                }
                else
                {
                    SequenceListChanged(this, info);
                }
            }
        }

        /// <summary>
        /// Occurs when real-time sequence of a device has changed.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        /// <param name="sequenceId">The sequenceId</param>
        protected void OnSequenceChanged(string instrumentName, Guid sequenceId)
        {
            // Same dispatch pattern, carrying the instrument name and the sequence id.
            if (SequenceChanged != null)
            {
                SequenceEventArgs info = new SequenceEventArgs(instrumentName,
                                                               sequenceId);
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(SequenceChanged,
                                                    new object[] {this, info});
                }
                else
                {
                    SequenceChanged(this, info);
                }
            }
        }

        /// <summary>
        /// Occurs when acquisition has found something that may be helpful for the client to
        /// understand the current state of a run.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        /// <param name="runEvent">The run event.</param>
        protected void OnRunEventNotify(string instrumentName,
                                        RunEventInfo runEvent)
        {
            if (RunEventNotify != null)
            {
                // The marker is stripped only for these two run event kinds. Messages of other
                // kinds are passed on unchanged.
                if (RunEvent.MethodValidationFail == runEvent.RunEvent ||
                    RunEvent.MissingInstrumentMethod == runEvent.RunEvent)
                {
                    // Relocalize. "$$$123" was inserted into instrument comm and EventsMessage table to control the
                    // message rendering. It needs to be removed before a message is displayed to the end users.
                    if (runEvent.InstrumentMessage.Message.Contains("$$$123"))
                    {
                        // Replace removes every occurrence, so a message that holds the marker
                        // twice loses both.
                        string message = runEvent.InstrumentMessage.Message.Replace("$$$123",
                                            string.Empty);
                        // The message is changed on the RunEventInfo object itself, so the
                        // handlers see the cleaned text.
                        runEvent.InstrumentMessage.Message = message;
                    }
                }

                RunEventEventArgs info = new RunEventEventArgs(instrumentName, runEvent);
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(RunEventNotify, new object[] { this, info });
                }
                else
                {
                    RunEventNotify(this, info);
                }
            }
        }

        /// <summary>
        /// Occurs when real-time run state has changed.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        /// <param name="runState">State of the run.</param>
        protected void OnRunStateChanged(string instrumentName, RunStateInfo runState)
        {
            // Same dispatch pattern for run state changes.
            if (RunStateChanged != null)
            {
                RunStateEventArgs info = new RunStateEventArgs(instrumentName, runState);
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(RunStateChanged,
                                                    new object[] {this, info});
                }
                else
                {
                    RunStateChanged(this, info);
                }
            }
        }

        /// <summary>
        /// Occurs when device event has been raised from acquisition.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        /// <param name="deviceEventInfo">Name of device that changed.</param>
        protected void OnDeviceEventRaised(string instrumentName,
                                           DeviceEventInfo deviceEventInfo)
        {
            // With no subscribers, the method returns before the repeat check, so
            // _lastDeviceEventInstance is not updated for events nobody receives.
            if (DeviceEventRaised == null)
            {
                return;
            }
            lock (this)
            {
                // Only the immediately previous InstanceId is compared. For a sequence A, A, B, A,
                // the second A is dropped but the last A is raised again.
                if (_lastDeviceEventInstance == deviceEventInfo.InstanceId)
                {
                    return;
                }
                _lastDeviceEventInstance = deviceEventInfo.InstanceId;
            }

            // Device events bypass SynchronizingObject. Each accepted event gets its own new
            // thread, so handlers run off the UI thread and may overlap with each other.
            var thread = new Thread(DeviceEventRaisedThreadProc);
            // The arguments are stored under the new thread's id before Start, so the thread
            // procedure can find its own entry. An entry already present under that id is
            // overwritten.
            lock (_deviceEvents)
            {
                var info = new DeviceEventArgs(instrumentName, deviceEventInfo);
                if (_deviceEvents.ContainsKey(thread.ManagedThreadId))
                    _deviceEvents[thread.ManagedThreadId] = info;
                else
                    _deviceEvents.Add(thread.ManagedThreadId, info);
            }
            // Starting the thread is the last step. It only happens once the entry is safely in
            // the dictionary.
            thread.Start();
        }

        /// <summary>
        /// Runs on the thread started by OnDeviceEventRaised. It takes its arguments out of
        /// _deviceEvents and removes them, so every entry is used once.
        /// </summary>
        private void DeviceEventRaisedThreadProc()
        {
            DeviceEventArgs info = null;
            lock (_deviceEvents)
            {
                if (_deviceEvents.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                {
                    info = _deviceEvents[Thread.CurrentThread.ManagedThreadId];
                    _deviceEvents.Remove(Thread.CurrentThread.ManagedThreadId);
                }
            }
            // The delegate is copied into a local, so a subscriber removed after the check cannot
            // cause a null call.
            EventHandler<DeviceEventArgs> handler = DeviceEventRaised;
            if (info != null && handler != null)
            {
                // A throwing subscriber must not end the process from this raw thread.
                try
                {
                    handler(this, info); 
                }
                catch (Exception ex)
                {
                    // Only the exception message is traced. The exception goes no further, because
                    // the thread has no caller to receive it.
                    Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionMonitor.DeviceEventRaisedThreadProc", ex.Message);
                }
            } 
        }

        /// <summary>
        /// Occurs when real-time device status has changed.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        /// <param name="deviceStatus">Status of the device.</param>
        protected void OnDeviceStatusChanged(string instrumentName,
                                             DeviceStatusInfo deviceStatus)
        {
            // Same dispatch pattern for device status changes.
            if (DeviceStatusChanged != null)
            {
                DeviceStatusEventArgs info = new DeviceStatusEventArgs(instrumentName,
                                                                       deviceStatus);
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(DeviceStatusChanged,
                                                    new object[] {this, info});
                }
                else
                {
                    DeviceStatusChanged(this, info);
                }
            }
        }

        /// <summary>
        /// Occurs when a device is paused.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        protected void OnPaused(string instrumentName)
        {
            // Same dispatch pattern. The arguments carry only the instrument name.
            if (Paused != null)
            {
                InstrumentEventArgs info = new InstrumentEventArgs(instrumentName);
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(Paused, new object[] {this, info});
                }
                else
                {
                    Paused(this, info);
                }
            }
        }

        /// <summary>
        /// Occurs when a device is resumed.
        /// </summary>
        /// <param name="instrumentName">Name of the instrument.</param>
        protected void OnResumed(string instrumentName)
        {
            // Mirrors OnPaused for resumed devices.
            if (Resumed != null)
            {
                InstrumentEventArgs info = new InstrumentEventArgs(instrumentName);
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(Resumed, new object[] {this, info});
                }
                else
                {
                    Resumed(this, info);
                }
            }
        }

        /// <summary>
        /// Occurs when a run is completed.
        /// </summary>
        /// <param name="serviceStateEvent">Run completed event.</param>
        protected void OnServiceStateChanged(ServiceStateEvent serviceStateEvent)
        {
            // Same dispatch pattern. The arguments wrap the ServiceStateEvent received from the
            // server.
            if (ServiceStateChanged != null)
            {
                ServiceStateEventArgs info = new ServiceStateEventArgs(serviceStateEvent);
                // get synchronized
                if (SynchronizingObject != null && SynchronizingObject.InvokeRequired)
                {
                    // get system to make this call for us
                    SynchronizingObject.BeginInvoke(ServiceStateChanged,
                                                    new object[] {this, info});
                }
                else
                {
                    ServiceStateChanged(this, info);
                }
            }
        }
        #endregion private event invokers
        #region nested class
        /// <summary>
        /// Monitor is an informing service.
        /// </summary>
        private class Monitor : MarshalByRefObject, IMonitor
        {
            /// <summary>
            /// Back-reference to the owning monitor. Every IMonitor call the server makes is
            /// forwarded to it on the calling remoting thread.
            /// </summary>
            private readonly AcquisitionMonitor _monitor;

            /// <summary>
            /// Initializes a new instance of the <see cref="AcquisitionMonitor.Monitor"/> class. 
            /// </summary>
            /// <param name="monitor">The monitor.</param>
            public Monitor(AcquisitionMonitor monitor)
            {
                _monitor = monitor;
            }

            /// <summary>
            /// Occurs when configuration has changed.
            /// </summary>
            void IMonitor.ConfigurationChanged()
            {
                // Each explicit IMonitor member only forwards to the matching protected invoker,
                // which does the filtering and dispatching.
                _monitor.OnConfigurationChanged();
            }

            /// <summary>
            /// Occurs when sequence list of a device has changed.
            /// </summary>
            /// <param name="instrumentName">Name of the instrument.</param>
            void IMonitor.SequenceListChanged(string instrumentName)
            {
                _monitor.OnSequenceListChanged(instrumentName);
            }

            /// <summary>
            /// Occurs when real-time sequence of a device has changed.
            /// </summary>
            /// <param name="instrumentName">Name of the instrument.</param>
            /// <param name="sequenceId">Id of the sequence row.</param>
            void IMonitor.SequenceChanged(string instrumentName, Guid sequenceId)
            {
                _monitor.OnSequenceChanged(instrumentName, sequenceId);
            }

            /// <summary>
            /// Occurs when acquisition has found something that may be helpful
            /// for the client to understand current state of a run.
            /// </summary>
            /// <param name="instrumentName">Name of the instrument.</param>
            /// <param name="runEvent">The run event.</param>
            void IMonitor.RunEventNotify(string instrumentName, RunEventInfo runEvent)
            {
                // The RunEventInfo goes on to OnRunEventNotify, which may rewrite its message
                // before raising the event.
                _monitor.OnRunEventNotify(instrumentName, runEvent);
            }

            /// <summary>
            /// Occurs when real-time run state of a device has changed.
            /// </summary>
            /// <param name="instrumentName">Name of the instrument.</param>
            /// <param name="runState">State of the run.</param>
            void IMonitor.RunStateChanged(string instrumentName, RunStateInfo runState)
            {
                _monitor.OnRunStateChanged(instrumentName, runState);
            }

            /// <summary>
            /// Occurs when real-time device status of a device has changed.
            /// </summary>
            /// <param name="instrumentName">Name of the instrument.</param>
            /// <param name="deviceStatus">Status of the device.</param>
            void IMonitor.DeviceStatusChanged(string instrumentName,
                                              DeviceStatusInfo deviceStatus)
            {
                _monitor.OnDeviceStatusChanged(instrumentName, deviceStatus);
            }

            /// <summary>
            /// Occurs when a device is paused.
            /// </summary>
            /// <param name="instrumentName">Name of the instrument.</param>
            void IMonitor.Paused(string instrumentName)
            {
                _monitor.OnPaused(instrumentName);
            }

            /// <summary>
            /// Occurs when a device is resumed.
            /// </summary>
            /// <param name="instrumentName">Name of the device.</param>
            void IMonitor.Resumed(string instrumentName)
            {
                _monitor.OnResumed(instrumentName);
            }

            /// <summary>
            /// Occurs when a run is completed.
            /// </summary>
            /// <param name="serviceStateEvent">The run completed event.</param>
            void IMonitor.ServiceStateChanged(ServiceStateEvent serviceStateEvent)
            {
                _monitor.OnServiceStateChanged(serviceStateEvent);
            }

            /// <summary>
            /// Occurs when device event of a device has changed.
            /// </summary>
            /// <param name="instrumentName">Name of the device.</param>
            void IMonitor.DeviceEventRaised(string instrumentName,
                                            DeviceEventInfo deviceEventInfo)
            {
                // Repeat filtering and thread creation for device events happen in
                // OnDeviceEventRaised, not here.
                _monitor.OnDeviceEventRaised(instrumentName, deviceEventInfo);
            }

            /// <summary>
            /// Obtains a lifetime service object to control the lifetime policy for this instance.
            /// </summary>
            /// <returns>
            /// An object of type <see cref="T:System.Runtime.Remoting.Lifetime.ILease"/> used to control the lifetime policy for this instance. This is the current lifetime service object for this instance if one exists; otherwise, a new lifetime service object initialized to the value of the <see cref="P:System.Runtime.Remoting.Lifetime.LifetimeServices.LeaseManagerPollTime"/> property.
            /// </returns>
            /// <exception cref="T:System.Security.SecurityException">The immediate caller does not have infrastructure permission.
            ///                 </exception><filterpriority>2</filterpriority>
            /// <PermissionSet><IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="Infrastructure" /></PermissionSet>
            [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
            public override object InitializeLifetimeService()
            {
                // Returning null gives this remoted object an infinite lease, so it lives
                // as long as the monitor that owns it.
                return null;
            }
        }
        #endregion nested class
    }

    #endregion
}
