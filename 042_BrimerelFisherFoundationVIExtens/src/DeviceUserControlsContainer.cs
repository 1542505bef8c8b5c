using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Windows.Controls;
using BrimerelFisher.Foundation.Acquisition;
using System.IO;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Provides device user control container functions.
    /// </summary>
    public class DeviceUserControlsContainer : IDisposable
    {
        private readonly ServiceHost _hostIDeviceControlEvent;
        private readonly DeviceUserControlRequestServiceProxy _deviceUserControlRequestServiceProxy;
        private readonly string _containerId = Guid.NewGuid().ToString();
        private readonly Dictionary<string, string> _requests = new Dictionary<string, string>();
        private DeviceUserControlPlugins _userControlPlugins;
        private readonly string _eventUriString;
        private bool _disposed;

        #region Events
        /// <summary>
        /// Occurs when the device user controls are downloaded from server completely.
        /// </summary>
        public static event EventHandlerTemplate OnDownloadCompleted = delegate { };
        #endregion

        #region Properties

        /// <summary>
        /// Gets the user controls mapping.
        /// </summary>
        /// <value>
        /// The user controls mapping.
        /// </value>
        public Dictionary<string, UserControl> UserControlsMapping
        {
            get { return _userControlPlugins.UserControlsMapping; }
        }

        /// <summary>
        /// Gets the count of user controls.
        /// </summary>
        /// <value>
        /// The count of user controls.
        /// </value>
        public int ControlCount
        {
            get { return _userControlPlugins == null ? 0 : _userControlPlugins.Count; }
        }

        #endregion

        #region Public Functions
        /// <summary>
        /// Clears all user control plugins caches.
        /// </summary>
        public void Clear()
        {
            if (_userControlPlugins == null)
            {
                return;
            }
            _userControlPlugins.Clear();
        }
        /// <summary>
        /// Selects the specified user control.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public UserControl SelectControl(string name)
        {
            if (_userControlPlugins == null || string.IsNullOrEmpty(name))
                return null;
            // Returns null for an empty name or when no plugins exist.
            return _userControlPlugins.SelectControl(name);
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            DeviceUserControlResponseService.ServerUserControlSignaturListSent -= OnUserControlSignaturListReceivedByServer;
            DeviceUserControlResponseService.DownloadDeviceUserControlsCompleted -= OnDeviceUserControlsDownloadCompleted;
            DeviceUserControlResponseService.ResponseRaised -= OnResponseRaised;
            DeviceUserControlResponseService.EventRaised -= OnEventRaised;
            if (_hostIDeviceControlEvent != null)
            {
                _hostIDeviceControlEvent.Close();
            }
            if (_deviceUserControlRequestServiceProxy != null)
            {
                // Uses the same _containerId that was passed to Register in the constructor.
                _deviceUserControlRequestServiceProxy.Unregister(_containerId);
            }
            if (!string.IsNullOrEmpty(_eventUriString))
            {
                // Removes the private queue created in the constructor.
                NetMsmqServiceHelper.DeleteQueue(new Uri(_eventUriString));
            }
        }
        

        /// <summary>
        /// Gets device user control request service proxy.
        /// </summary>
        /// <value>
        /// Device user control request service proxy.
        /// </value>
        public DeviceUserControlRequestServiceProxy Proxy { get { return _deviceUserControlRequestServiceProxy; } }

        /// <summary>
        /// Gets the ip address by on this machine.
        /// </summary>
        /// <value>
        /// The ip address by on this machine.
        /// </value>
        public string IpAddressOnThisMachine { get { return SystemIdentityUtility.IpAddressOnThisMachine; } }
        #endregion

        #region Callback Functions

        #region Response Functions
        /// <summary>
        /// Called when a response generated form the server side has raised.
        /// </summary>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="userControlIdentifier">The user control identifier.</param>
        /// <param name="responseMessage">The response message.</param>
        public void OnResponseRaised(string requestId, string userControlIdentifier, string responseMessage)
        {
            // This check runs before the request id is looked up, so a reply that arrives while no
            // plugins are loaded leaves its id recorded.
            if (_userControlPlugins.Count == 0)
            {
                return;
            }

            // Only replies to requests sent from OnDeviceUserControlCommitValueChanged are
            // applied. The entry is removed on first use, so a repeated reply with the same id is
            // ignored.
            lock (this)
            {
                if (!_requests.ContainsKey(requestId))
                {
                    return;
                }
                _requests.Remove(requestId);
            }

            DeviceUserControlDataBinding userControlPluginData = _userControlPlugins.SelectPluginData(userControlIdentifier);
            var helper = new XmlDeviceUserControlEventHelper(responseMessage);
            // An empty reply applies nothing, but its request id has already been consumed.
            if (helper.EventProperties == null || helper.EventProperties.Count <= 0)
                return;
            foreach (KeyValuePair<string, string> keyValuePair in helper.EventProperties)
            {
                userControlPluginData.SetPropertyValue(keyValuePair.Key, keyValuePair.Value);
            }
        }

        /// <summary>
        /// Called when a series of device user controls are downloaded completely.
        /// </summary>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="userControlIdentifiers">The user control identifiers.</param>
        public void OnDeviceUserControlsDownloadCompleted(string requestId, string[] userControlIdentifiers)
        {
            // An empty list keeps the current plugins and does not raise OnDownloadCompleted.
            if (userControlIdentifiers == null || userControlIdentifiers.Length == 0)
            {
                return;
            }
            if (_userControlPlugins == null)
            {
                _userControlPlugins = new DeviceUserControlPlugins();
            }
            else
            {
                // Each completed download replaces the whole previously loaded set.
                _userControlPlugins.Clear();
            }
            foreach (var userControlIdentifier in userControlIdentifiers)
            {
                string storage = NetMsmqBindingHelper.DefaultDeviceUserControlClientStorage;
                string pluginPath = Path.Combine(storage, userControlIdentifier);
                // Identifiers come from the server's reply. Any that resolve outside the client
                // storage folder are skipped without error, and the remaining ones still load.
                if (!IsPathInsideFolder(storage, pluginPath))
                {
                    continue;
                }
                _userControlPlugins.LoadPlugin(userControlIdentifier, pluginPath);
            }
            _userControlPlugins.NotifyCommitValueChanged -= OnDeviceUserControlCommitValueChanged;
            _userControlPlugins.NotifyCommitValueChanged += OnDeviceUserControlCommitValueChanged;
            // OnDownloadCompleted is static, so handlers hear completions from every container.
            OnDownloadCompleted();
        }

        /// <summary>
        /// Both paths are made absolute before comparing, so ".." segments and rooted identifiers
        /// are resolved first. A separator is added to the folder so "C:\store" does not match
        /// "C:\storeX\a.dll". For example, folder "C:\store" with identifier "..\x\a.dll" resolves
        /// to "C:\x\a.dll" and is rejected. An empty folder falls back to the current directory,
        /// and case is ignored.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Event Functions
        /// <summary>
        /// Called when an event generated form the server side has raised.
        /// </summary>
        /// <param name="userControlIdentifier">The user control identifier.</param>
        /// <param name="eventMessage">The event message.</param>
        public void OnEventRaised(string userControlIdentifier, string eventMessage)
        {
            // Unlike responses, events are not matched to a request id. Any event for a loaded
            // plugin is applied.
            if (_userControlPlugins.Count == 0)
            {
                return;
            }

            DeviceUserControlDataBinding userControlPluginData = _userControlPlugins.SelectPluginData(userControlIdentifier);
            var helper = new XmlDeviceUserControlEventHelper(eventMessage);
            if (helper.EventProperties == null || helper.EventProperties.Count <= 0)
                return;
            foreach (KeyValuePair<string, string> keyValuePair in helper.EventProperties)
            {
                userControlPluginData.SetPropertyValue(keyValuePair.Key, keyValuePair.Value);
            }
        }
        #endregion

        #region RequestServerUserControlSignatureList

        /// <summary>
        /// Called when the list of user control signatures was sent to the server.
        /// Here will send a request to the server in order to download the user controls.
        /// </summary>
        /// <param name="requestId">The request identifier.</param>
        /// <param name="userControlAssemblySignatures">The user control assembly signatures.</param>
        public void OnUserControlSignaturListReceivedByServer(string requestId, UserControlAssemblySignature[] userControlAssemblySignatures)
        {
            if (userControlAssemblySignatures == null || 0 >= userControlAssemblySignatures.Length)
            {
                return;
            }
            if (_deviceUserControlRequestServiceProxy == null)
            {
                return;
            }
            // Every panel the server lists is requested; only the identifiers are sent back.
            var list = userControlAssemblySignatures.Select(item => item.Identifier).ToList();
            _deviceUserControlRequestServiceProxy.RequestDeviceUserControlsDownload(list.ToArray());
        }
        #endregion

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUserControlsContainer" /> class.
        /// </summary>
        /// <param name="remoteServerIpAddress">The remote server ip address.</param>
        public DeviceUserControlsContainer(string remoteServerIpAddress)
        {
            // An empty address yields a container with no host, proxy or queue. ControlCount is
            // then 0 and Close does nothing.
            if (string.IsNullOrEmpty(remoteServerIpAddress))
            {
                return;
            }
            _userControlPlugins = new DeviceUserControlPlugins();
            _hostIDeviceControlEvent = new ServiceHost(typeof(DeviceUserControlResponseService));
            Guid guid = Guid.NewGuid();
            // Each container gets its own private queue named by a fresh GUID, separate from
            // _containerId. This address is handed to the proxy as the response address.
            _eventUriString = string.Format("net.msmq://{0}/private/{1}", SystemIdentityUtility.IpAddressOnThisMachine, guid);
            _hostIDeviceControlEvent.AddServiceEndpoint(typeof(IDeviceUserControlResponse), NetMsmqBindingHelper.DefaultBinding, new Uri(_eventUriString));
            foreach (ServiceEndpoint endpoint in _hostIDeviceControlEvent.Description.Endpoints)
            {
                NetMsmqServiceHelper.VerifyQueue(endpoint);
            }
            // These are static events, so every container built with a server address receives
            // every message the service type dispatches. They are attached before Open so messages
            // arriving right after opening reach a handler.
            DeviceUserControlResponseService.ServerUserControlSignaturListSent += OnUserControlSignaturListReceivedByServer;
            DeviceUserControlResponseService.DownloadDeviceUserControlsCompleted += OnDeviceUserControlsDownloadCompleted;
            DeviceUserControlResponseService.ResponseRaised += OnResponseRaised;
            DeviceUserControlResponseService.EventRaised += OnEventRaised;
            _hostIDeviceControlEvent.Open();

            // The host is already open here, so replies to Register and to the signature list
            // request land in a listening queue.
            _deviceUserControlRequestServiceProxy = new DeviceUserControlRequestServiceProxy(_eventUriString, 
                NetMsmqBindingHelper.DefaultBinding, 
                new EndpointAddress(NetMsmqBindingHelper.GetDeviceUserControlRemoteServerUriString(remoteServerIpAddress)));

            _deviceUserControlRequestServiceProxy.Register(_containerId);

            // This starts the chain: signature list, then
            // OnUserControlSignaturListReceivedByServer, then a download request, then
            // OnDeviceUserControlsDownloadCompleted.
            _deviceUserControlRequestServiceProxy.RequestServerUserControlSignatureList();
        }
        #endregion

        #region CommitValueChanged
        private void OnDeviceUserControlCommitValueChanged(string userControlIdentifier, string commitValue)
        {
            lock (this)
            {
                if (_deviceUserControlRequestServiceProxy == null)
                {
                    return;
                }
                string requestId = _deviceUserControlRequestServiceProxy.Request(userControlIdentifier, commitValue);
                // Add throws on a duplicate key. Ids come from GenerateRequestId, so each must be
                // new. The lock keeps the send and the record together.
                _requests.Add(requestId, userControlIdentifier);
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Finalizes an instance of the <see cref="DeviceUserControlsContainer" /> class.
        /// </summary>
        ~DeviceUserControlsContainer()
        {
            Dispose(false);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }        

        /// <summary>
        /// Releases managed resources when disposing.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release managed resources; <c>false</c> to do nothing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path does nothing. Dispose detaches the service events and closes the
            // host; unregistering and deleting the queue happen only in Close.
            if (_disposed || !disposing)
            {
                return;
            }
            DeviceUserControlResponseService.ServerUserControlSignaturListSent -= OnUserControlSignaturListReceivedByServer;
            DeviceUserControlResponseService.DownloadDeviceUserControlsCompleted -= OnDeviceUserControlsDownloadCompleted;
            DeviceUserControlResponseService.ResponseRaised -= OnResponseRaised;
            DeviceUserControlResponseService.EventRaised -= OnEventRaised;
            if (_hostIDeviceControlEvent != null)
            {
                _hostIDeviceControlEvent.Close();
            }
            _disposed = true;
        }
        #endregion
    }
}
