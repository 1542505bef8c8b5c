/*
 * Hosts a single-instance WCF service, whose static Uri and PipeName name a local named-pipe
 * endpoint, that relays messages between registered extension clients and the enterprise service
 * accessor. Register stores each client in _viExtensionCallbacks, keyed by the hash code of its
 * callback. Dead entries are removed when the client's channel raises Faulted or Closed, and by a
 * background thread that pings every client each minute. Host events from the accessor are handed
 * through _events to a fresh thread, which forwards received messages to each live, addressed
 * client except the originator. In the other direction, RaiseEvent packs a caller's message into a
 * CommandSignature and hands it through _sendRequestThreadInfo to a fresh thread that calls
 * SendRequest. Each change to the client set recomputes the accessor's AnyExtensionDeviceConnected
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Single instance means one object, and so one set of dictionaries, serves every client.
    /// Reentrant allows calls into the service while it is calling out to a client, so the shared
    /// dictionaries are guarded with explicit Monitor locks.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public sealed class VIExtensionService : IVIExtension
    {
        private const int CallbackPingIntervalInMs = 1 * 60 * 1000; // 1 minutes in ms
        /// <summary>
        /// Owned by the caller. Once it is signaled, the current wait in ThreadSleep ends early.
        /// </summary>
        private readonly ManualResetEvent _shutdownEvent;

        private readonly EnterpriseServiceAccessor _enterpriseServiceAccessor;

        private readonly Thread _callbackCheckLoop;
        /// <summary>
        /// Read by the ping loop and by ThreadSleep on every pass. Clearing it, as the finalizer
        /// does, ends both.
        /// </summary>
        private bool _checkClientConnection;
        /// <summary>
        /// Handoff from OnHostEventReceived to the thread that will process the event, keyed by
        /// that thread's ManagedThreadId. The reading thread removes its own entry.
        /// </summary>
        private readonly Dictionary<int, EnterpriseServiceEventArgs> _events;
        /// <summary>
        /// Registered clients, keyed by the hash code of their callback proxy, with one entry per
        /// distinct callback. The lock is the dictionary itself, and when
        /// _enterpriseServiceAccessor is also locked, this lock is taken first.
        /// </summary>
        private readonly Dictionary<int, VIExtensionInfo> _viExtensionCallbacks;
        /// <summary>
        /// The same thread-id handoff as _events, carrying RaiseEvent requests to
        /// SendRequestThreadProc.
        /// </summary>
        private readonly Dictionary<int, CommandSignature> _sendRequestThreadInfo;

        /// <summary>
        /// Shared with the caller. Register marks entity-mode participants in it, and
        /// GetEntityModeExtensionList reads them back.
        /// </summary>
        private readonly EntityToServiceRegionMap _mapEntityIdToServiceRegion;

        static VIExtensionService()
        {
            PipeName = "PIPE_ACQUISITION_VIEXTENSION";
            Uri = "net.pipe://localhost/VIExtension";
        }

        [CLSCompliant(false)]
        public VIExtensionService(EntityToServiceRegionMap mapEntityIdToServiceRegion, EnterpriseServiceAccessor enterpriseServiceAccessor, ManualResetEvent shutdownEvent)
        {
            // Any failure during setup, including starting the thread, is rethrown as a
            // FaultException with the constructor error category.
            try
            {
                _mapEntityIdToServiceRegion = mapEntityIdToServiceRegion;
                _shutdownEvent = shutdownEvent;
                _sendRequestThreadInfo = new Dictionary<int, CommandSignature>();
                _viExtensionCallbacks = new Dictionary<int, VIExtensionInfo>();
                _events = new Dictionary<int, EnterpriseServiceEventArgs>();

                _enterpriseServiceAccessor = enterpriseServiceAccessor;
                // Without an accessor no host events are subscribed, so
                // PlatformEnterpriseServiceEventThreadProc never runs.
                if (null != _enterpriseServiceAccessor)
                {
                    _enterpriseServiceAccessor.OnHostEventHandler += OnHostEventReceived;
                }

                // A background thread does not keep the process alive. The flag is set before
                // Start so the loop sees true on its first check.
                _callbackCheckLoop = new Thread(CheckClientConnection) { Name = "Check Client Connection", IsBackground = true };
                _checkClientConnection = true;
                _callbackCheckLoop.Start();
            }
            catch (Exception ex)
            {
                throw new FaultException<VIExtensionFault>(VIExtensionFault.Construct(VIExtensionErrorCategory.VIExtensionServiceConstructor, ex));
            }
        }

        /// <summary>
        /// Clearing the flag ends the ping loop after its current sleep and cuts ThreadSleep short.
        /// </summary>
        ~VIExtensionService()
        {
            _checkClientConnection = false;
        }


        /// <summary>
        /// Runs on the accessor's event thread and delivers nothing itself. It stores the args
        /// under the id of a new, unstarted thread and starts that thread, so the accessor gets
        /// control back at once. With no registered clients the event is dropped.
        /// </summary>
        private void OnHostEventReceived(object sender, EnterpriseServiceEventArgs e)
        {
            string sMethodName = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0} - ENTERED", sMethodName);
            try
            {
                if (_viExtensionCallbacks.Count == 0)
                    return;

                // A Thread's ManagedThreadId is assigned when the object is created, so it can key
                // the handoff before Start.
                Thread hostEventThreadProc = new Thread(PlatformEnterpriseServiceEventThreadProc);

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_events, ref lockTaken);

                    // A thread id can be reused by a later thread, so an existing entry is
                    // overwritten; adding the key a second time would throw.
                    if (_events.ContainsKey(hostEventThreadProc.ManagedThreadId))
                    {
                        _events[hostEventThreadProc.ManagedThreadId] = e;
                    }
                    else
                    {
                        _events.Add(hostEventThreadProc.ManagedThreadId, e);
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_events);
                }

                // Started only after the entry is stored and the lock released, so the new thread
                // finds its args.
                hostEventThreadProc.Start();
            }
            catch (Exception exp)
            {
                // Failures are traced rather than thrown, so they do not propagate back into the
                // accessor's event raising.
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.OnHostEventReceived", exp.Message);
            }
        }

        /// <summary>
        /// Taken inside the _viExtensionCallbacks lock around each OnMessageReceived call.
        /// </summary>
        private readonly object _callbackLock = new object();

        /// <summary>
        /// Takes and removes the args stored under its own thread id. It then forwards a
        /// ReceivedMessage event to matching clients while holding the client-dictionary lock, so
        /// Register and RemoveClient wait until delivery ends.
        /// </summary>
        private void PlatformEnterpriseServiceEventThreadProc()
        {
            string sMethodName = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0} - ENTERED", sMethodName);

            Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.PlatformEnterpriseServiceEventThreadProc", " ENTERED");
            try
            {
                if (_viExtensionCallbacks.Count == 0)
                    return;
 
                EnterpriseServiceEventArgs enterpriseServiceEventArgs = null;

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_events, ref lockTaken);
                    if (_events.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    {
                        enterpriseServiceEventArgs = _events[Thread.CurrentThread.ManagedThreadId];
                        _events.Remove(Thread.CurrentThread.ManagedThreadId);
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_events);
                }
                
                // Events without args, or with an empty Addressees list, go to no one.
                if (null != enterpriseServiceEventArgs && 0 < enterpriseServiceEventArgs.Addressees.Count)
                {
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(_viExtensionCallbacks, ref lockTaken);

                        // A deferred query, evaluated inside the lock when the foreach runs.
                        // Channels in the Faulted or Closed state are skipped here; the ping loop
                        // and the channel events are what remove them.
                        IEnumerable<KeyValuePair<int, VIExtensionInfo>> clients = from value in _viExtensionCallbacks
                                                                                      where
                                                                                         CommunicationState.Faulted != ((ICommunicationObject)value.Value.Callback).State &&
                                                                                         !(CommunicationState.Closed == ((ICommunicationObject)value.Value.Callback).State)
                                                                                      select value;

                        // A client qualifies when Addressees contains PeerType.All,
                        // PeerType.AllDevices or the client's own PeerType. Example: Addressees
                        // {AllDevices} reaches every live client, while Addressees {X} reaches
                        // only clients registered as X.
                        foreach (KeyValuePair<int, VIExtensionInfo> client in clients.Where(value => enterpriseServiceEventArgs.Addressees.Contains(PeerType.All) || enterpriseServiceEventArgs.Addressees.Contains(PeerType.AllDevices) || enterpriseServiceEventArgs.Addressees.Contains(value.Value.PeerType)))
						{
							// The originating client is left out unless OriginatorCallbackHashCode
							// is -1, which turns the exclusion off. Example: an event carrying 42
							// skips the client keyed 42, while one carrying -1 skips nobody.
							if (client.Value.CallbackHashCode != enterpriseServiceEventArgs.OriginatorCallbackHashCode || -1 == enterpriseServiceEventArgs.OriginatorCallbackHashCode)
							{
                                EnterpriseServiceEvent enterpriseServiceEventType = enterpriseServiceEventArgs.EnterpriseServiceEventType;

                                // Only ReceivedMessage events are forwarded; any other event type
                                // reaches no client.
                                if (EnterpriseServiceEvent.ReceivedMessage == enterpriseServiceEventType)
                                {
                                    // Parameters[0] must be the message string. Any other type
                                    // throws InvalidCastException, which the outer catch traces,
                                    // and delivery to the remaining clients stops.
                                    VIExtensionMessageTransport messageTransport = new VIExtensionMessageTransport(enterpriseServiceEventArgs.RequestId, ((string)enterpriseServiceEventArgs.Parameters[0]));
                                    lock (_callbackLock)
									{
                                        try
                                        {
                                            // An entity originator is named by its entity id and
                                            // any other originator by its peer type string. The
                                            // transport is sent as XML.
                                            client.Value.Callback.OnMessageReceived(enterpriseServiceEventArgs.Originator.IsEntity ? enterpriseServiceEventArgs.Originator.EntityId.ToString() : enterpriseServiceEventArgs.Originator.StringRepresentation, DataContractSerializationHelper.ToXml(messageTransport));
                                        }
                                        catch (Exception callbackExp)
                                        {
                                            // A failing client call is traced, and delivery
                                            // continues with the next client.
                                            Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.PlatformEnterpriseServiceEventThreadProc", callbackExp.Message);
                                        }
									}
                                }
							}
						}
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(_viExtensionCallbacks);
                    }
                }
            }
            catch (Exception exp)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.PlatformEnterpriseServiceEventThreadProc", exp.Message);
            }
            Console.WriteLine("{0} - EXITING", sMethodName);
        }

        /// <summary>
        /// Set once in the static constructor; the private setter keeps them read-only to other
        /// code.
        /// </summary>
        public static string Uri { get; private set; }
        public static string PipeName { get; private set; }

        /// <summary>
        /// Recomputes AnyExtensionDeviceConnected from the current client count and returns true in
        /// every case.
        /// </summary>
        public bool IsAlive()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_enterpriseServiceAccessor, ref lockTaken);
                _enterpriseServiceAccessor.AnyExtensionDeviceConnected = 0 < _viExtensionCallbacks.Count;
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_enterpriseServiceAccessor);
            }
            return true;
        }

        /// <summary>
        /// Returns one peer type string per registered client, so two clients of the same type
        /// produce two equal strings. With no clients the array is empty.
        /// </summary>
        public string[] GetExtensionList()
        {
            List<string> extensionList = new List<string>();

            try
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_viExtensionCallbacks, ref lockTaken);
                    extensionList.AddRange(from value in _viExtensionCallbacks
                                           select value.Value.PeerType.StringRepresentation);
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_viExtensionCallbacks);
                }
            }
            catch (Exception exp)
            {
                throw new FaultException<VIExtensionFault>(VIExtensionFault.Construct(VIExtensionErrorCategory.VIExtensionServiceGetExtensionList, exp));
            }
            return extensionList.ToArray();
        }

        public bool DeviceExists(string peerType)
        {
            // A string that is not a valid default peer type gives false without looking at the
            // clients.
            if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType))
                return false;

            bool isDeviceExist;
            try
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_viExtensionCallbacks, ref lockTaken);
                    // String.CompareTo compares by the current culture, not ordinally, so equality
                    // here follows culture rules.
                    isDeviceExist = _viExtensionCallbacks.Any(value => 0 == value.Value.PeerType.StringRepresentation.CompareTo(peerType));
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_viExtensionCallbacks);
                }
            }
            catch (Exception exp)
            {
                throw new FaultException<VIExtensionFault>(VIExtensionFault.Construct(VIExtensionErrorCategory.VIExtensionServiceDeviceExits, exp));
            }
            return isDeviceExist;
        }

        /// <summary>
        /// Returns the keys mapped to ServiceRegion.Entity, which are the ids registered in entity
        /// mode.
        /// </summary>
        public string[] GetEntityModeExtensionList()
        {
            return _mapEntityIdToServiceRegion.Where(item => item.Value == ServiceRegion.Entity).Select(item => item.Key).ToArray();
        }

        /// <summary>
        /// Fire-and-forget: the caller gets no result, failures are only traced, and the request is
        /// sent on a separate thread.
        /// </summary>
        public void RaiseEvent(string[] addressees, string viExtensionMessageTransport)
        {
            string sMethodName = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0}", sMethodName);
            try
            {
                // An empty addressee array or an empty transport string is ignored.
                if (0 == addressees.Length || string.IsNullOrEmpty(viExtensionMessageTransport))
                    return;

                IVIExtensionCallback callback = WcfLoopback.CallbackChannels.Get<IVIExtensionCallback>(OperationContext.Current);
                // Only a caller stored by Register can raise events; any other caller is ignored
                // without an error.
                if (!_viExtensionCallbacks.ContainsKey(callback.GetHashCode()))
                    return;

                Thread requestThreadProc = new Thread(SendRequestThreadProc);
                // Deserializing the XML supplies the RequestId and the message. A malformed string
                // throws, and the catch below traces it.
                VIExtensionMessageTransport messagetransport = DataContractSerializationHelper.FromXml<VIExtensionMessageTransport>(viExtensionMessageTransport);
                // Parameters holds the addressee strings first and the message second, and
                // OriginatorCallbackHashCode records the sender's key in _viExtensionCallbacks.
                CommandSignature commandsignature = new CommandSignature
                {
                    Originator = _viExtensionCallbacks[callback.GetHashCode()].PeerType,
                    OriginatorCallbackHashCode = callback.GetHashCode(),
                    MethodName = VIExtensionMethod.RaiseEvent,
                    RequestId = messagetransport.RequestId,
                    Parameters = new List<object> { addressees, messagetransport.VIExtensionMessage },
                    RequireReturnValue = false
                };

                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_sendRequestThreadInfo, ref lockTaken);

                    // The same overwrite-or-add handoff as in OnHostEventReceived.
                    if (_sendRequestThreadInfo.ContainsKey(requestThreadProc.ManagedThreadId))
                    {
                        _sendRequestThreadInfo[requestThreadProc.ManagedThreadId] = commandsignature;
                    }
                    else
                    {
                        _sendRequestThreadInfo.Add(requestThreadProc.ManagedThreadId, commandsignature);
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_sendRequestThreadInfo);
                }

                requestThreadProc.Start();
            }
            catch (Exception exp)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.RaiseEvent", exp.Message);
            }
        }

        /// <summary>
        /// Takes and removes its own entry, then calls the accessor outside the lock so a slow
        /// SendRequest does not block other handoffs. With no entry it returns, and the finally
        /// still releases the lock.
        /// </summary>
        private void SendRequestThreadProc()
        {
            CommandSignature commandsignature;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(_sendRequestThreadInfo, ref lockTaken);

                if (!_sendRequestThreadInfo.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                    return;

                commandsignature = _sendRequestThreadInfo[Thread.CurrentThread.ManagedThreadId];
                _sendRequestThreadInfo.Remove(Thread.CurrentThread.ManagedThreadId);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(_sendRequestThreadInfo);
            }

            _enterpriseServiceAccessor.SendRequest(commandsignature);
        }

        /// <summary>
        /// Returns false only when peerType is neither a valid default type nor an entity-mode id.
        /// A caller without a callback channel gets true but is not stored.
        /// </summary>
        public bool Register(string peerType, bool isEntityModeParticipant)
        {
            if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType) && !isEntityModeParticipant)
                return false;

            IVIExtensionCallback callback = WcfLoopback.CallbackChannels.Get<IVIExtensionCallback>(OperationContext.Current);
            if (null == callback) 
                return true;

            try
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_viExtensionCallbacks, ref lockTaken);
                    if (!_viExtensionCallbacks.ContainsKey(callback.GetHashCode()))
                    {
                        // new Guid throws FormatException for a non-Guid string, which is reported
                        // as a Register fault. Entity participants get a PeerType built from the
                        // id, and all others go through GetPeerType. A callback that is already
                        // present is left untouched.
                        _viExtensionCallbacks.Add(callback.GetHashCode(), new VIExtensionInfo(callback, isEntityModeParticipant ? new PeerType(new Guid(peerType)) : PeerType.GetPeerType(new Guid(peerType)), callback.GetHashCode()));

                        // The 30-minute timeout applies to calls on this client's channel. The
                        // Faulted and Closed handlers remove the entry as soon as the channel
                        // dies, without waiting for the ping loop.
                        OperationContext.Current.Channel.OperationTimeout = new TimeSpan(0, 30, 0);
                        OperationContext.Current.Channel.Faulted += OnClientFaulted;
                        OperationContext.Current.Channel.Closed += OnClientClosed;

                        bool lockTaken1 = false;
                        try
                        {
                            Monitor.Enter(_enterpriseServiceAccessor, ref lockTaken1);
                            // The nested lock is taken after the client lock, the same order used
                            // in RemoveClient and CheckClientConnection.
                            _enterpriseServiceAccessor.AnyExtensionDeviceConnected = 0 < _viExtensionCallbacks.Count;
                        }
                        finally
                        {
                            if (lockTaken1) Monitor.Exit(_enterpriseServiceAccessor);
                        }
                    }
                    // Runs for already registered callbacks too, so every entity-mode call writes
                    // the map entry.
                    if (isEntityModeParticipant)
                    {
                        // Registering the same entity id again, as a client does after it
                        // reconnects, keeps its one entry.
                        _mapEntityIdToServiceRegion[peerType] = ServiceRegion.Entity;
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(_viExtensionCallbacks);
                }
            }
            catch (Exception exp)
            {
                throw new FaultException<VIExtensionFault>(VIExtensionFault.Construct(VIExtensionErrorCategory.VIExtensionServiceRegister, exp));
            }
            return true;
        }

        public void WriteLog(Acquisition.Severity severity, string xmlMessage)
        {
        }

        /// <summary>
        /// Both channel handlers log the call and pass the channel to RemoveClient.
        /// </summary>
        private void OnClientFaulted(object sender, EventArgs e)
        {
            string sMethodName = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0}", sMethodName);
            Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.OnClientFaulted", "called");
            RemoveClient(sender);
        }

        private void OnClientClosed(object sender, EventArgs e)
        {
            string sMethodName = MethodBase.GetCurrentMethod().ToString();
            Console.WriteLine("{0}", sMethodName);
            Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.OnClientClosed", "called");
            RemoveClient(sender);
        }

        private void RemoveClient(object sender)
        {
            try
            {
               
                // sender is the channel that raised Faulted or Closed. ProxyOf maps it to the
                // callback object whose hash code is looked up below; anything that is not an
                // IVIExtensionCallback is ignored.
                sender = WcfLoopback.CallbackChannels.ProxyOf(sender);
                if (sender is IVIExtensionCallback)
                {
                    IVIExtensionCallback callback = sender as IVIExtensionCallback;
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(_viExtensionCallbacks, ref lockTaken);
                        if (_viExtensionCallbacks.ContainsKey(callback.GetHashCode()))
                        {
                            Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.RemoveClient", callback.GetHashCode().ToString(CultureInfo.InvariantCulture));
                            // After the removal the connected flag is recomputed, so it becomes
                            // false when the last client goes.
                            _viExtensionCallbacks.Remove(callback.GetHashCode());

                            bool lockTaken1 = false;
                            try
                            {
                                Monitor.Enter(_enterpriseServiceAccessor, ref lockTaken1);
                                _enterpriseServiceAccessor.AnyExtensionDeviceConnected = 0 < _viExtensionCallbacks.Count;
                            }
                            finally
                            {
                                if (lockTaken1) Monitor.Exit(_enterpriseServiceAccessor);
                            }
                        }
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(_viExtensionCallbacks);
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors are traced rather than thrown, because this runs from a channel event.
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.RemoveClient", exp.Message);
            }
        }

        /// <summary>
        /// Each round, under the client lock, drops Faulted or Closed callbacks, pings the rest,
        /// recomputes the connected flag and then sleeps. The do-while runs at least one round and
        /// repeats until _checkClientConnection is cleared.
        /// </summary>
        private void CheckClientConnection()
        {
            List<int> faultedCallbackHashCode;

            do
            {
                try
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(_viExtensionCallbacks, ref lockTaken);

                        // ToList collects the keys before any removal, because removing from a
                        // dictionary while enumerating it throws.
                        faultedCallbackHashCode = (from value in _viExtensionCallbacks
                                                   where CommunicationState.Faulted == ((ICommunicationObject)value.Value.Callback).State || CommunicationState.Closed == ((ICommunicationObject)value.Value.Callback).State
                                                   select value.Key).ToList();

                        if (0 < faultedCallbackHashCode.Count)
                        {
                            foreach (int hashCode in from hashCode in faultedCallbackHashCode
                                                     where _viExtensionCallbacks.ContainsKey(hashCode)
                                                     select hashCode)
                            {
                                _viExtensionCallbacks.Remove(hashCode);
                            }
                        }

                        // Holds the key of the client being pinged, so the catch can remove the
                        // one that threw. If it is still -1, Remove finds nothing.
                        int callbackHashCode = -1;
                        try
                        {
                            // The first ping that throws ends this round's pass: only that client
                            // is removed, and the clients after it are pinged next round. The
                            // removal happens after the foreach has exited, so the dictionary is
                            // not changed during its enumeration.
                            foreach (var value in _viExtensionCallbacks)
                            {
                                callbackHashCode = value.Key;
                                value.Value.Callback.OnPinged(PeerType.PlatformEnterpriseService.StringRepresentation);
                            }
                        }
                        catch (Exception)
                        {
                            _viExtensionCallbacks.Remove(callbackHashCode);
                            Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.CheckClientConnection", "Remove bad callback: " + callbackHashCode.ToString(CultureInfo.InvariantCulture));
                        }
                        Tracing.WriteLine(Tracing.Severity.Verbose, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.CheckClientConnection", "After OnPinged");

                        bool lockTaken1 = false;
                        try
                        {
                            Monitor.Enter(_enterpriseServiceAccessor, ref lockTaken1);
                            _enterpriseServiceAccessor.AnyExtensionDeviceConnected = 0 < _viExtensionCallbacks.Count;
                        }
                        finally
                        {
                            if (lockTaken1) Monitor.Exit(_enterpriseServiceAccessor);
                        }
                    }
                    finally
                    {
                        if (lockTaken) Monitor.Exit(_viExtensionCallbacks);
                    }
                }
                catch (Exception exp)
                {
                    // Errors are traced and the loop keeps running.
                    Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "VIExtensionService.CheckClientConnection", exp.Message);
                }
                ThreadSleep(CallbackPingIntervalInMs);
            } while (_checkClientConnection);
        }

        /// <summary>
        /// Waits up to sleepTime ms in 10 ms slices and returns early when the shutdown event is
        /// signaled or the flag is cleared. Example: 60,000 ms allows at most 6,000 waits of 10 ms
        /// each.
        /// </summary>
        private void ThreadSleep(int sleepTime)
        {
            for (int i = 0; _checkClientConnection && (i < sleepTime); i += 10)
            {
                if (_shutdownEvent.WaitOne(10))
                    return;
            }
        }
    }

    /// <summary>
    /// Request data passed to EnterpriseServiceAccessor.SendRequest. RaiseEvent fills it with the
    /// sender's PeerType and key, the request id and the RaiseEvent method, with the addressees and
    /// message as parameters and no return value required.
    /// </summary>
    public class CommandSignature
    {
        public PeerType Originator { get; set; }
        public int OriginatorCallbackHashCode { get; set; }
        public Guid RequestId { get; set; }
        public VIExtensionMethod MethodName { get; set; }
        public List<Object> Parameters { get; set; }
        public bool RequireReturnValue { get; set; }
    }
}
