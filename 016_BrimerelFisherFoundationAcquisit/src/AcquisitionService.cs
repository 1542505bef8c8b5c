/*
 * Hosts the acquisition components as a service or as a console process. The constructor builds a
 * RunManager, an AcquisitionServer over it and _acqserver over both, and registers a TCP remoting
 * channel on the given port. OnStart subscribes to a message queue through DicClient, starts the
 * manager and _acqserver, publishes both servers as remoting endpoints and resets status values in
 * ConfigInfo; OnStop reverses these steps. Queue messages pass through an observable collection
 * into ProcessDicMessage, which turns JSON device statuses into manager updates. An
 * AssemblyResolve hook loads assemblies from the executable's directory or from configured
 * folders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.ServiceProcess;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.AcquisitionService.Properties;
using BrimerelFisher.Foundation.AcquisitionService.XCaliburAcqServer;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.CommonVIExtensionMessages;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// This service provides all acquisition functions.
    /// </summary>
    internal class AcquisitionService : ServiceBase
    {
        /// <summary>
        /// Buffer of raw message bodies. Adding to it raises CollectionChanged, whose handler
        /// processes the new items and then removes them, so it normally holds only bodies still
        /// being processed. Its SyncRoot is the lock shared by the three message methods.
        /// </summary>
        private readonly ObservableCollection<string> _dicMessagesCollection = new ObservableCollection<string>();
        private readonly RunManager _manager;
        private readonly AcquisitionServer _server;
        private readonly XCaliburAcqServerEmulator _acqserver;
        private readonly TcpChannel _channel;
        private EventLog _eventLog;

        /// <summary>
        /// This is the container for components.
        /// </summary>
        private readonly System.ComponentModel.IContainer _components;

        /// <summary>
        /// Status saved by OnPause and written back by OnContinue; it stays null until the first
        /// pause.
        /// </summary>
        private string _regAcqSvcOperationStatusBeforePause;

        /// <summary>
        /// Id returned by DicClient.Subscribe in OnStart and passed to DicClient.Unsubscribe in
        /// OnStop.
        /// </summary>
        private Guid _dicConnectionId;

        /// <summary>
        /// Initializes a new instance of the AcquisitionService class.
        /// </summary>
        public AcquisitionService(int nPort)
        {
            // Any exception here is only traced, so the instance is still created; fields after
            // the failing step remain null, and Dispose checks each one for null.
            try
            {
                // Runs first because _eventLog, created there, is handed to RunManager below.
                InitializeComponent();

                // Hooks assembly resolution before the manager and servers are constructed, so
                // loads they trigger can go through OnAssemblyResolve.
                AssemblyResolve();

                _dicMessagesCollection.CollectionChanged += OnDicMessagesReceivedInCollection;

                _manager = new RunManager(_eventLog);
                _server = new AcquisitionServer(_manager);
                // _acqserver takes both the manager and _server, so it is built after them and
                // disposed before the manager.
                _acqserver = new XCaliburAcqServerEmulator(_manager, _server);

                RemotingConfiguration.ApplicationName = "BrimerelFisher.Foundation.AcquisitionService";
                // The channel is named "tcp" and listens on nPort; for example, 8000 gives a
                // listener on TCP port 8000.
                var channelSettings = new System.Collections.Hashtable() { { "name", "tcp" }, { "port", nPort } };
                // Unless impersonation is turned off in configuration, the channel is secured and
                // calls run under the caller's identity; the same flag drives the ensureSecurity
                // argument of RegisterChannel.
                if (!ConfigInfo.TurnoffImpersonation)
                {
                    channelSettings.Add("secure", true);
                    channelSettings.Add("impersonate", true);
                }

                // Full type filtering lets the binary formatter deserialize any serializable type
                // that clients send, including object references passed as arguments.
                var formatter = new BinaryServerFormatterSinkProvider() { TypeFilterLevel = TypeFilterLevel.Full };
                _channel = new TcpChannel(channelSettings, null, formatter);
                ChannelServices.RegisterChannel(_channel, !ConfigInfo.TurnoffImpersonation);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionService.AcquisitionService", ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Managed members are released only on explicit disposal; the finalizer path goes
                // straight to the base call.
                if (disposing)
                {
                    if (_acqserver != null)
                    {
                        _acqserver.Dispose();
                    }

                    if (_manager != null)
                    {
                        _manager.Dispose();
                    }

                    if (_eventLog != null)
                    {
                        _eventLog.Dispose();
                    }

                    if (_channel != null)
                    {
                        // Unregistering releases the TCP port so that another channel can register
                        // on it.
                        ChannelServices.UnregisterChannel(_channel);
                    }

                    if (_components != null)
                    {
                        _components.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionService.Dispose", ex.Message);
            }
            finally
            {
                // The base call is in finally so ServiceBase cleanup runs even if one of the
                // disposals throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// This method is used by the designer to configure acquisition service.
        /// You would modify this code by editing it in the designer.
        /// </summary>
        private void InitializeComponent()
        {
            this._eventLog = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this._eventLog)).BeginInit();
            // 
            // _eventLog
            // 
            this._eventLog.Log = "BrimerelFisher Foundation Acquisition";
            this._eventLog.Source = "Acquisition Service";
            try
            {
                this._eventLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 0);
            }
            catch (NotSupportedException)
            {
                // Mono's event logs keep no overflow policy.
            }

            // 
            // AcquisitionService
            // 
            this.AutoLog = false;
            this.CanPauseAndContinue = true;
            this.ServiceName = "BrimerelFisher.Foundation.AcquisitionService";
            ((System.ComponentModel.ISupportInitialize)(this._eventLog)).EndInit();
        }

        /// <summary>
        /// Console entry point that drives the same OnStart and OnStop sequence the service
        /// controller would call.
        /// </summary>
        public void RunAsNonService()
        {
            var methodName = MethodBase.GetCurrentMethod().ToString();
            Tracing.WriteLine(Tracing.Severity.Info, methodName, " - ENTERING");
            // OnStart does not read its arguments, so an empty array is enough.
            OnStart(new string[] { });
            Console.WriteLine("Press 'q' or 'Q' key to quit the console application");
            // ToUpper makes 'q' and 'Q' both end the loop; any other key prints the prompt again.
            while (Console.ReadKey().KeyChar.ToString().ToUpper() != "Q")
            {
                Console.WriteLine("\tPress 'q' or 'Q' key to quit the console application");
            }

            // ReadKey echoes the pressed key without a newline; this finishes that console line.
            Console.WriteLine("");
            OnStop();
            Tracing.WriteLine(Tracing.Severity.Info, methodName, " - EXITING");
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void OnStart(string[] args)
        {
            // A failure at any step is traced and rethrown, so the service controller sees the
            // start as failed.
            try
            {
                // Subscribing before the manager starts means messages that arrive during startup
                // are already forwarded to it.
                _dicConnectionId =
                    DicClient.Subscribe(DicClient.AcquisitionServiceDicQueueName, OnDicMessageReceived);
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionService.OnStart", "DIC connection id: " + _dicConnectionId);

                _manager.Start();
                _acqserver.Start();
                // Servers are published only after the manager and _acqserver have started, so
                // remote clients cannot reach components that are not running yet;
                // "AcquisitionServer" and "AcqServer" are the URIs clients use on this channel.
                RemotingServices.Marshal(_server, "AcquisitionServer", typeof(IAcquisition));
                RemotingServices.Marshal(_acqserver, "AcqServer", typeof(BrimerelFisher.Foundation.Acquisition.AcquisitionServer.IAcquisitionServer));
                _eventLog.WriteEntry(Resources.LogServiceStarted);

                // Records the started status and zeroes the client and queue counters; OnStop
                // resets the same four values.
                ConfigInfo.RegAcqSvcOperationStatus = ServiceOperation.AcqSvcStarted.ToString();
                ConfigInfo.XCaliburClientsCount = 0;
                ConfigInfo.OthersClientsCount = 0;
                ConfigInfo.AcqSvcAcquisitionQueueSize = 0;
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionService.OnStart", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Queue callback: empty bodies are dropped, and the others are added under the collection
        /// lock, which raises CollectionChanged synchronously on this thread.
        /// </summary>
        private void OnDicMessageReceived(object source, DicEventArgs e)
        {
            var methodName = MethodBase.GetCurrentMethod().ToString();
            Tracing.WriteLine(Tracing.Severity.Info, methodName, " - ENTERING");

            try
            {
                if (string.IsNullOrEmpty(e.MessageBody))
                {
                    return;
                }

                // Monitor locks are reentrant, so the handler triggered by Add can take the same
                // lock again on this thread without blocking.
                lock (((ICollection)_dicMessagesCollection).SyncRoot)
                {
                    _dicMessagesCollection.Add(e.MessageBody);
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Info, methodName, "error: " + ex.Message);
            }
        }

        private void OnDicMessagesReceivedInCollection(object sender, NotifyCollectionChangedEventArgs e)
        {
            var methodName = MethodBase.GetCurrentMethod().ToString();
            Tracing.WriteLine(Tracing.Severity.Info, methodName, " - ENTERING");

            try
            {
                // Removals made by ProcessDicMessage raise this event too; returning on anything
                // but Add keeps those removals from being processed again.
                if (e.Action != NotifyCollectionChangedAction.Add)
                {
                    return;
                }

                var dicMessages = new List<string>();
                lock (((ICollection)_dicMessagesCollection).SyncRoot)
                {
                    // Copies only the items of this Add, which for the single Add in
                    // OnDicMessageReceived is one message body.
                    dicMessages.AddRange(from string message in e.NewItems
                                         where !string.IsNullOrEmpty(message)
                                         select message);
                }

                ProcessDicMessage(dicMessages);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Info, methodName, " - EXITING");
            }
        }

        /// <summary>
        /// Deserializes each body as a VIExtensionDeviceStatus and, for non-null results, updates
        /// the named device's status in the manager; the processed bodies are then removed from the
        /// buffer.
        /// </summary>
        private void ProcessDicMessage(List<string> jsonMessages)
        {
            var methodName = MethodBase.GetCurrentMethod().ToString();
            Tracing.WriteLine(Tracing.Severity.Info, methodName, " - ENTERING");

            try
            {
                foreach (var json in jsonMessages)
                {
                    // An exception from any message jumps to the catch, so the remaining messages
                    // and the removal step below are skipped for this batch.
                    var deviceStatus = DataContractJsonSerializationHelper.FromJson<VIExtensionDeviceStatus>(json);
                    if (deviceStatus != null)
                    {
                        _manager.UpdateDeviceStatus(deviceStatus.DeviceName, deviceStatus.Status);
                    }
                }

                lock (((ICollection)_dicMessagesCollection).SyncRoot)
                {
                    foreach (var message in jsonMessages)
                    {
                        // Remove deletes the first equal string, so identical bodies queued more
                        // than once are removed one per processed copy.
                        _dicMessagesCollection.Remove(message);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Info, methodName, "error: " + ex.Message);
            }
            finally
            {
                Tracing.WriteLine(Tracing.Severity.Info, methodName, " - EXITING");
            }
        }

        private static void AssemblyResolve()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        /// <summary>
        /// Returns null, not an empty list, when no paths are configured, so callers must check for
        /// null.
        /// </summary>
        private static IEnumerable<string> GetAssemblyResolvePaths()
        {
            List<string> paths = null;

            string pathsString = ConfigInfo.AcqSvcAssemblyResolvePaths;
            if (string.IsNullOrEmpty(pathsString))
            {
                return paths;
            }

            // The setting is semicolon-separated; for example, "libA;libB" yields two folders.
            // Split always returns at least one element, so a list is created whenever the string
            // is non-empty.
            var pathsSplitted = pathsString.Split(';');
            if (0 < pathsSplitted.Length)
            {
                paths = pathsSplitted.ToList();
            }

            return paths;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly assembly = null;

            try
            {
                // The raw file writer assembly is looked up only in the executable's own
                // directory; if the file is absent, null is returned without trying the configured
                // paths.
                if (args.Name.Contains("BrimerelFisher.CommonCore.RawFileWriter"))
                {
                    var location = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                        "BrimerelFisher.CommonCore.RawFileWriter.dll");

                    if (File.Exists(location))
                    {
                        return Assembly.LoadFrom(location);
                    }

                    return null;
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionService.OnAssemblyResolve", ex.Message);
                return null;
            }

            try
            {
                IEnumerable<string> paths = GetAssemblyResolvePaths();

                // Keeps the simple name before the first comma, so "Foo, Version=...,
                // Culture=neutral" becomes "Foo.dll"; a name with no comma makes Substring throw,
                // and the catch traces it before null is returned.
                var name = args.Name.Substring(0, args.Name.IndexOf(",", StringComparison.OrdinalIgnoreCase)) + ".dll";
                if (string.IsNullOrEmpty(name) || paths == null)
                {
                    return assembly;
                }

                // Folders are tried in configured order, and the first existing file is loaded.
                foreach (var path in paths)
                {
                    var location = Path.Combine(path, name);
                    if (File.Exists(location))
                    {
                        assembly = Assembly.LoadFrom(location);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionService.OnAssemblyResolve", ex.Message);
            }

            return assembly;
        }

        [HandleProcessCorruptedStateExceptions]
        /// <summary>
        /// Stop this service.
        /// </summary>
        protected override void OnStop()
        {
            Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionService.OnStop", "OnStop() - enter");
            try
            {
                // Endpoints are disconnected before stopping, so no new remote call reaches
                // _acqserver or _server while they shut down.
                RemotingServices.Disconnect(_acqserver);
                RemotingServices.Disconnect(_server);
                _acqserver.Stop();
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionService.OnStop", "_acqserver.Stop()");
                _manager.Stop();
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionService.OnStop", "_manager.Stop()");
                // Unsubscribe runs after the manager stops; a failure in an earlier step skips it
                // and the log entry, but finally still resets ConfigInfo.
                DicClient.Unsubscribe(_dicConnectionId, false);
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionService.OnStop", "DicClient Unsubscribed");
                _eventLog.WriteEntry(Resources.LogServiceStopped);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionService.OnStop", ex.Message);
            }
            finally
            {
                // Status becomes Undefined, and the counters are zeroed even when a stop step
                // failed.
                ConfigInfo.RegAcqSvcOperationStatus = ServiceOperation.Undefined.ToString();
                ConfigInfo.XCaliburClientsCount = 0;
                ConfigInfo.OthersClientsCount = 0;
                ConfigInfo.AcqSvcAcquisitionQueueSize = 0;
                Tracing.WriteLine(Tracing.Severity.Info, "AcquisitionService.OnStop", "OnStop() - exit");
            }
        }

        /// <summary>
        /// Pause this service.
        /// </summary>
        protected override void OnPause()
        {
            // Pause is outside the try, so its exceptions reach the service controller and the
            // status is not saved.
            _manager.Pause();
            try
            {
                // The status itself is not changed here; it is only remembered for OnContinue.
                _regAcqSvcOperationStatusBeforePause = ConfigInfo.RegAcqSvcOperationStatus;
                _eventLog.WriteEntry(Resources.LogServicePaused);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionService.OnPause", ex.Message);
            }
        }

        /// <summary>
        /// Resume this service from pause.
        /// </summary>
        protected override void OnContinue()
        {
            _manager.Resume();
            try
            {
                // Restores only when a status was saved; a continue with no saved status leaves it
                // unchanged.
                if (!string.IsNullOrEmpty(_regAcqSvcOperationStatusBeforePause))
                {
                    ConfigInfo.RegAcqSvcOperationStatus = _regAcqSvcOperationStatusBeforePause;
                }

                _eventLog.WriteEntry(Resources.LogServiceResumed);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionService.OnContinue", ex.Message);
            }
        }
    }
}
