/*
 * Runs a single-instance WCF service over an MSMQ binding that user-control containers call to
 * register a reply address, list or download the DLL files kept in a server storage folder, and
 * receive device updates. Two threads started by the constructor wake every 5 seconds and push a
 * time-stamped event to each address in MapResponseAddresses. Requests added to the inbox
 * collection are parsed as container messages, forwarded to the address registered for their
 * container, and then removed. Both static maps are shared by every instance and guarded by
 * locking the dictionary object itself. The threads stop when the shutdown event is set, or after
 * a pass once the loop flag is cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Windows.Controls;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// With InstanceContextMode.Single, WCF routes every call to one service object, so both update
    /// threads and all operations share these fields.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DeviceUserControlRequestService : NetMsmqBindingHelper, IDeviceUserControlRequest, IDisposable
    {
        private readonly Thread _msSimulatorUpdateThread;
        private readonly Thread _autoSamplerUpdateThread;
        /// <summary>
        /// Checked only at the end of each loop pass, so clearing it lets the threads finish their
        /// current wait and send pass before they exit.
        /// </summary>
        private bool _runEventLoop;
        /// <summary>
        /// Maps container identifier to the reply address captured in Register; both update loops
        /// and inbox forwarding send to these addresses.
        /// </summary>
        private static readonly Dictionary<string, string> MapResponseAddresses = new Dictionary<string, string>();
        /// <summary>
        /// Maps container identifier to the DLL file names last listed for it; filled by
        /// RequestServerUserControlSignatureList and dropped by Unregister.
        /// </summary>
        private static readonly Dictionary<string, List<string>> MapUserControlIdentifiers = new Dictionary<string, List<string>>();
        /// <summary>
        /// Created here and handed to the caller through the constructor's out parameter; every Add
        /// on it runs OnContainerRequestsReceived.
        /// </summary>
        private readonly ObservableCollection<ClientRequest> _requestInbox;
        private readonly ObservableCollection<ClientRequest> _requestOutbox;
        /// <summary>
        /// When set, WaitForShutdown returns true and both update threads return at once instead of
        /// finishing another pass.
        /// </summary>
        private readonly ManualResetEvent _shutdownEvent;

        static DeviceUserControlRequestService()
        {
        }

        /// <summary>
        /// Replaces any earlier list for the container with the caller's list object itself; calls
        /// with an empty identifier or an empty or null list change nothing.
        /// </summary>
        private static void RegisterUserControls(string userControlsContainerIdentifier, List<string> userControlIdentifiers)
        {
            if (string.IsNullOrEmpty(userControlsContainerIdentifier) || userControlIdentifiers == null || userControlIdentifiers.Count == 0)
                return;

            lock (MapUserControlIdentifiers)
            {
                if (!MapUserControlIdentifiers.ContainsKey(userControlsContainerIdentifier))
                {
                    MapUserControlIdentifiers.Add(userControlsContainerIdentifier, userControlIdentifiers);
                }
                else
                {
                    MapUserControlIdentifiers[userControlsContainerIdentifier] = userControlIdentifiers;
                }
            }
        }

        /// <summary>
        /// Locks so a lookup never overlaps Register or Unregister; returns false when the
        /// container has not registered.
        /// </summary>
        private static bool TryGetResponseAddress(string containerId, out string responseAddress)
        {
            lock (MapResponseAddresses)
            {
                return MapResponseAddresses.TryGetValue(containerId, out responseAddress);
            }
        }

        /// <summary>
        /// Does nothing for an empty identifier or one that was never registered.
        /// </summary>
        private static void UnregisterUserControls(string userControlsContainerIdentifier)
        {
            if (string.IsNullOrEmpty(userControlsContainerIdentifier))
                return;

            lock (MapUserControlIdentifiers)
            {
                if (!MapUserControlIdentifiers.ContainsKey(userControlsContainerIdentifier))
                    return;

                MapUserControlIdentifiers.Remove(userControlsContainerIdentifier);
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor, so both update threads are already running when
        /// the inbox, outbox and shutdown event are assigned.
        /// </summary>
        public DeviceUserControlRequestService(out ObservableCollection<ClientRequest> requestInbox, ObservableCollection<ClientRequest> requestOutbox, ManualResetEvent shutdownEvent)
            : this()
        {
            _requestInbox = new ObservableCollection<ClientRequest>();
            // Subscribing before the collection is handed out ensures every request the caller
            // adds is processed.
            _requestInbox.CollectionChanged += OnContainerRequestsReceived;
            requestInbox = _requestInbox;

            _requestOutbox = requestOutbox;

            _shutdownEvent = shutdownEvent;
        }

        /// <summary>
        /// Threads created this way are foreground threads, so they keep the process alive until
        /// their loops return.
        /// </summary>
        public DeviceUserControlRequestService()
        {
            _msSimulatorUpdateThread = new Thread(UpdateMsSimulatorDeviceUserControl)
            {
                Name = "Update MS Simulator Device UserControl"
            };

            _autoSamplerUpdateThread = new Thread(UpdateAutoSamplerDeviceUserControl)
            {
                Name = "Update AutoSampler Device UserControl"
            };

            _runEventLoop = true;
            _msSimulatorUpdateThread.Start();
            _autoSamplerUpdateThread.Start();
        }

        /// <summary>
        /// The finalizer only clears the loop flag through Dispose(false).
        /// </summary>
        ~DeviceUserControlRequestService()
        {
            Dispose(false);
        }

        /// <summary>
        /// Waits out the 5-second send interval; true when the shutdown event is set meanwhile. Without a
        /// shutdown event the interval is slept out.
        /// </summary>
        private bool WaitForShutdown()
        {
            if (_shutdownEvent == null)
            {
                // With no event to wait on, shutdown can only come from the loop flag.
                Thread.Sleep((5) * 1000);
                return false;
            }
            // WaitOne returns true if the event is signalled within the 5000 ms, false when the
            // interval runs out.
            return _shutdownEvent.WaitOne((5) * 1000);
        }

        /// <summary>
        /// Sends one update to a container. A send that fails aborts the factory, so the loop goes on with
        /// the next container.
        /// </summary>
        private static void SendEvent(ChannelFactory<IDeviceUserControlResponse> channelFactory, DeviceUserControlEvent deviceUserControlEvent)
        {
            try
            {
                // Close is reached only after OnEvent returns; any exception from creating the
                // channel, calling or closing lands in the catch.
                channelFactory.CreateChannel().OnEvent(deviceUserControlEvent.DeviceUserControlId, XmlDeviceUserControlEventHelper.CreateDeviceUserControlEvent(deviceUserControlEvent), null);
                channelFactory.Close();
            }
            catch (Exception)
            {
                channelFactory.Abort();
            }
        }

        private void UpdateAutoSamplerDeviceUserControl()
        {
            System.Reflection.MethodBase.GetCurrentMethod().ToString();

            // A do-while, so the first send happens after the first 5-second wait, not at thread
            // start.
            do
            {
                // Process Sleep Delay (5-Seconds)
                if (WaitForShutdown())
                    return;

                // Send device events
                lock (MapResponseAddresses)
                {
                    foreach (var pair in MapResponseAddresses)
                    {
                        // A new factory is built per address per pass and is closed or aborted by
                        // SendEvent.
                        var channelFactory = new ChannelFactory<IDeviceUserControlResponse>(NetMsmqBindingHelper.DefaultBinding, new EndpointAddress(pair.Value));

                        var deviceUserControlEvent = new DeviceUserControlEvent("WpfDeviceAutoSampler.dll");
                        // One timestamp is taken per container, so all four channel values carry
                        // the same 24-hour time with tenths of a second.
                        System.DateTime now = System.DateTime.Now;
                        deviceUserControlEvent.Add("Channel1Value", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("Channel2Value", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("Channel3Value", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("Channel4Value", now.ToString("HH:mm:ss.f"));

                        SendEvent(channelFactory, deviceUserControlEvent);
                    }
                }
            }
            while (_runEventLoop);
        }

        private void UpdateMsSimulatorDeviceUserControl()
        {
            System.Reflection.MethodBase.GetCurrentMethod().ToString();

            do
            {
                // Process Sleep Delay (5-Seconds)
                if (WaitForShutdown())
                    return;

                // Send device events
                lock (MapResponseAddresses)
                {
                    foreach (var pair in MapResponseAddresses)
                    {
                        var channelFactory = new ChannelFactory<IDeviceUserControlResponse>(NetMsmqBindingHelper.DefaultBinding, new EndpointAddress(pair.Value));

                        // The same timestamp fills all eight status fields of this event.
                        var deviceUserControlEvent = new DeviceUserControlEvent("WpfDeviceStatus.dll");
                        System.DateTime now = System.DateTime.Now;
                        deviceUserControlEvent.Add("StatusValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("ScanSpeedValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("FirstScanValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("LastScanValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("ScanValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("StartTimeValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("RealtimeElapsedValue", now.ToString("HH:mm:ss.f"));
                        deviceUserControlEvent.Add("RepeatCountValue", now.ToString("HH:mm:ss.f"));

                        SendEvent(channelFactory, deviceUserControlEvent);
                    }
                }
            }
            while (_runEventLoop);
        }

        /// <summary>
        /// TransactionScopeRequired = false means WCF does not wrap the operation in a transaction
        /// scope.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void ValidateUserControls(UserControlAssemblySignature[] userControlAssemblySignatures)
        {
            ExceptionDetail exceptionDetail = null;

            try
            {
            }
            finally
            {
                // exceptionDetail is never set here, so the reply is always sent, with both
                // arguments null.
                if (exceptionDetail == null)
                {
                    using (var scope = new ResponseScope<IDeviceUserControlResponse>(NetMsmqBindingHelper.DefaultBinding))
                    {
                        scope.Response.OnUserControlAssembliesValidated(null, null);
                    }
                }
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void Register(string userControlsContainerIdentifier)
        {
            // Without a response context the call returns and nothing is recorded for the
            // container.
            var responseContext = ResponseContext.Current;
            if (responseContext == null)
                return;

            lock (MapResponseAddresses)
            {
                // Registering the same container again replaces its stored address with the
                // caller's current one.
                if (MapResponseAddresses.ContainsKey(userControlsContainerIdentifier))
                {
                    MapResponseAddresses[userControlsContainerIdentifier] = responseContext.ResponseAddress;
                }
                else
                {
                    MapResponseAddresses.Add(userControlsContainerIdentifier, responseContext.ResponseAddress);
                }
            }
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void Unregister(string userControlsContainerIdentifier)
        {
            // Removing the address here stops the update threads and inbox forwarding from sending
            // to this container.
            lock (MapResponseAddresses)
            {
                if (MapResponseAddresses.ContainsKey(userControlsContainerIdentifier))
                {
                    MapResponseAddresses.Remove(userControlsContainerIdentifier);
                }
            }

            // Called after the first lock is released, so the two dictionary locks are taken one
            // after the other, not nested.
            UnregisterUserControls(userControlsContainerIdentifier);
        }

        [OperationBehavior(TransactionScopeRequired = false)]
        public void RequestServerUserControlSignatureList()
        {
            // Replies with a signature for each top-level DLL in the storage folder; if the folder
            // is missing, an empty array is sent, and if anything throws, no reply is sent.
            ExceptionDetail exceptionDetail = null;
            List<UserControlAssemblySignature> userControlAssemblySignatures = new List<UserControlAssemblySignature>();

            try
            {
                if (Directory.Exists(DefaultDeviceUserControlServerStorage))
                {
                    string[] filePaths = Directory.GetFiles(DefaultDeviceUserControlServerStorage, "*.dll", SearchOption.TopDirectoryOnly);
                    var responseContext = ResponseContext.Current;
                    string identifier = string.Empty;

                    // Get response context identifier
                    foreach (var pair in MapResponseAddresses)
                    {
                        if (pair.Value.CompareTo(responseContext.ResponseAddress) == 0)
                        {
                            identifier = pair.Key;
                            break;
                        }
                    }

                    // Update UserControl directory with file list
                    var deviceUserControlIdentifiers = new List<string>();
                    foreach (string filePath in filePaths)
                    {
                        // Files without a file-name part are left out of the recorded list, though
                        // they still get a signature below.
                        if ((string.IsNullOrEmpty(Path.GetFileName(filePath)) == false))
                            deviceUserControlIdentifiers.Add(Path.GetFileName(filePath));
                    }

                    // Both a known caller and at least one DLL are needed; otherwise the earlier
                    // list for that container is kept.
                    if (string.IsNullOrEmpty(identifier) == false && (0 < deviceUserControlIdentifiers.Count))
                        RegisterUserControls(identifier, deviceUserControlIdentifiers);

                    // Update device user control md5-hash source
                    userControlAssemblySignatures.AddRange(filePaths.Select(filePath => new UserControlAssemblySignature
                    {
                        Identifier = Path.GetFileName(filePath),
                        CreationDate = File.GetCreationTime(filePath),
                        Md5Hash = SystemIdentityUtility.GetMd5Hash(FileSerializer.ToStream(filePath))
                    }));
                }
            }
            catch (Exception ex)
            {
                exceptionDetail = new ExceptionDetail(ex);
            }
            finally
            {
                // A caught exception suppresses the reply, so the caller receives nothing rather
                // than an error message.
                if (exceptionDetail == null)
                {
                    using (var scope = new ResponseScope<IDeviceUserControlResponse>(NetMsmqBindingHelper.DefaultBinding))
                    {
                        scope.Response.OnSendServerUserControlSignaturList(userControlAssemblySignatures.ToArray(), null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the bytes of the storage-folder DLLs whose file names appear in the request;
        /// names that match no file are skipped.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void RequestDeviceUserControlsDownload(string[] userControlIdentifiers)
        {
            ExceptionDetail exceptionDetail = null;
            List<UserControlAssembly> deviceUserControlAssemblies = new List<UserControlAssembly>();

            try
            {
                if (Directory.Exists(DefaultDeviceUserControlServerStorage))
                {
                    // Get device user control management assembly
                    string[] filePaths = Directory.GetFiles(DefaultDeviceUserControlServerStorage, "*.dll", SearchOption.TopDirectoryOnly);

                    // Get device user control assembly with concrete identifier
                    deviceUserControlAssemblies.AddRange(filePaths.Where(filePath => userControlIdentifiers.Contains(Path.GetFileName(filePath))).Select(filePath => new UserControlAssembly
                    {
                        Identifier = Path.GetFileName(filePath),
                        AssemblyName = Path.GetFileName(filePath),
                        CreationDate = File.GetCreationTime(filePath),
                        Stream = FileSerializer.ToStream(filePath)
                    }));
                }
            }
            catch (Exception e)
            {
                exceptionDetail = new ExceptionDetail(e);
            }
            finally
            {
                // As with the signature list, a failure means no reply is sent at all.
                if (exceptionDetail == null)
                {
                    using (var scope = new ResponseScope<IDeviceUserControlResponse>(NetMsmqBindingHelper.DefaultBinding))
                    {
                        scope.Response.OnDownloadDeviceUserControls(deviceUserControlAssemblies.ToArray(), null);
                    }
                }
            }
        }

        public void PublishEvent(string userControlIdentifier, string eventMessage)
        {
        }

        /// <summary>
        /// Replies to the caller with the same control identifier and message it sent.
        /// </summary>
        [OperationBehavior(TransactionScopeRequired = false)]
        public void Request(string userControlIdentifier, string requestMessage)
        {
            ExceptionDetail exceptionDetail = null;

            try
            {
            }
            finally
            {
                if (exceptionDetail == null)
                {
                    using (var scope = new ResponseScope<IDeviceUserControlResponse>(NetMsmqBindingHelper.DefaultBinding))
                    {
                        scope.Response.OnResponseReceived(userControlIdentifier, requestMessage, null);
                    }
                }
            }
        }

        /// <summary>
        /// Dispose only clears the loop flag and does not wait; EndThreads is the call that blocks
        /// until the threads have finished.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            _runEventLoop = false;
        }

        /// <summary>
        /// Join can block for up to one 5-second wait plus a full send pass, unless the shutdown
        /// event is set, in which case the threads return straight from their wait.
        /// </summary>
        public void EndThreads()
        {
            _runEventLoop = false;
            _msSimulatorUpdateThread.Join();
            _autoSamplerUpdateThread.Join();
        }

        /// <summary>
        /// Forwards each new inbox request addressed to a controls container to that container's
        /// registered address, then removes it from the inbox.
        /// </summary>
        private void OnContainerRequestsReceived(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The Remove calls at the end of this handler raise CollectionChanged again; this
            // check makes those events return at once.
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            var outboxCache = new List<ClientRequest>();

            // Empty inbox requests
            lock (_requestInbox)
            {
                // Only the items from this Add are handled; items left in the inbox earlier are
                // not revisited.
                foreach (var request in e.NewItems.Cast<ClientRequest>())
                {
                    // Requests without a message skip the removal step below and stay in the
                    // inbox.
                    if (request.RequestMessage == null)
                        continue;

                    VIExtensionContainerMessage message = null;
                    try
                    {
                        // A body that does not deserialize leaves message null, so the request is
                        // dropped without being forwarded.
                        message = (VIExtensionContainerMessage)XmlSerializationHelper.FromXml(request.RequestMessage.MessageBody, typeof(VIExtensionContainerMessage));
                    }
                    catch (Exception)
                    {
                        // Incorrect client API version
                    }

                    string responseAddress = null;
                    // Forwarding needs a parsed message with a container id, ControlsContainer
                    // among the receiver types, and an address registered for that container.
                    if (message != null && !string.IsNullOrEmpty(message.ContainerId) &&
                        request.ReceiverTypes.Contains(PeerType.ControlsContainer) &&
                        TryGetResponseAddress(message.ContainerId, out responseAddress))
                    {
                        // Create channel factory
                        var channelFactory = new ChannelFactory<IDeviceUserControlResponse>(NetMsmqBindingHelper.DefaultBinding, new EndpointAddress(responseAddress));

                        // Send to host user control container
                        var deviceUserControlEvent = new DeviceUserControlEvent(message.UserControlId);
                        // Each message parameter becomes one name/value entry of the event, in the
                        // order given.
                        foreach (var pairValue in message.Parameters)
                        {
                            deviceUserControlEvent.Add(pairValue.Name, pairValue.Value);
                        }
                        // This send has no try/catch of its own, so an exception propagates to the
                        // code that added the request, and the rest of that batch is neither
                        // forwarded nor removed.
                        channelFactory.CreateChannel().OnEvent(deviceUserControlEvent.DeviceUserControlId, XmlDeviceUserControlEventHelper.CreateDeviceUserControlEvent(deviceUserControlEvent), null);
                        channelFactory.Close();
                    }

                    // Prepare request for removal from the inbox
                    outboxCache.Add(request);
                }

                // Clear all received messagr
                foreach (var request in outboxCache)
                    if (_requestInbox != null) _requestInbox.Remove(request);
            }
        }
    }
}
