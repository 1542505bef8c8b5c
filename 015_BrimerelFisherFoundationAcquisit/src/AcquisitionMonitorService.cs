/*
 * Runs as a service that mirrors the state of a separate acquisition service into the registry and
 * carries out start and stop requests that clients write to the registry. OnStart resets the
 * request value, publishes an initial status, starts four registry watchers and a 60-second timer,
 * and launches a foreground thread that keeps the process alive. The watchers and the timer all
 * lead into UpdateStatusReg, which combines the controller status with the cached client count and
 * queue size into one operation string. A change to the request value runs OnRequestRegChanged,
 * which issues the command through CommandService and then polls WaitOnStatusChange for up to 50
 * seconds. OnStop and OnShutdown remove the watchers, and Dispose releases any watchers still
 * held.
 */
namespace BrimerelFisher.Foundation.AcquisitionMonitor
{
    using System;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Remoting.Messaging;
    using System.ServiceProcess;
    using System.Threading;
    using System.Timers;
    using System.Windows.Forms;
    using BrimerelFisher.Foundation.Acquisition;
    using BrimerelFisher.Foundation.Configuration;
    using Microsoft.Win32;
    using ServiceController = ServiceProcessStandIn.ServiceController;
    using ServiceControllerStatus = ServiceProcessStandIn.ServiceControllerStatus;

    /// <summary>
    /// _activeClients and _queueSize are cached copies of registry values. They are written and
    /// read by the watcher callbacks, the timer callback and the request handler without any
    /// locking.
    /// </summary>
    public class AcquisitionMonitorService : ServiceBase
    {
        /// <summary>
        /// Limit used by WaitOnStatusChange, measured from the moment OnRequestRegChanged chose a
        /// command.
        /// </summary>
        private readonly TimeSpan _commandWindow = new TimeSpan(0, 0, 50);
        /// <summary>
        /// Timer period. Each tick calls UpdateStatusReg(false), so changes in the service's own
        /// state, which no registry watcher reports, reach the registry within about a minute.
        /// </summary>
        private const int MonitorCycleInMs = 60000;
        /// <summary>
        /// CommandService compares this against every installed service's ServiceName and acts on
        /// the entry for which CompareTo returns 0.
        /// </summary>
        private const string AcquisitionServiceName = "BrimerelFisher.Foundation.AcquisitionService";
        private const int ValidWindowInSeconds = 50;
        /// <summary>
        /// Created disabled. OnStart attaches the Elapsed handler and then enables it.
        /// </summary>
        private readonly System.Timers.Timer _timerMonitoring = new System.Timers.Timer(MonitorCycleInMs);

        /// <summary>
        /// Watches the request key. Its changes are handled by OnRequestRegChanged.
        /// </summary>
        private RegistryMonitor _registryMonitorRequest;
        /// <summary>
        /// Watches the queue key. Its changes refresh _queueSize.
        /// </summary>
        private RegistryMonitor _registryMonitorQueueSize;
        /// <summary>
        /// This watcher and _registryMonitorOthersClients share OnClientsRegChanged, which re-reads
        /// the sum of both counts whichever one fired.
        /// </summary>
        private RegistryMonitor _registryMonitorXCaliburClients;
        private RegistryMonitor _registryMonitorOthersClients;
        
        /// <summary>
        /// Sum of both client counts. Any value above 0 makes the published status Running and
        /// blocks stop requests.
        /// </summary>
        private int _activeClients;
        /// <summary>
        /// Cached queue size. A value above 0 with no clients gives Queued, and it also blocks stop
        /// requests.
        /// </summary>
        private int _queueSize;
        private Thread _thread;
        /// <summary>
        /// Set in OnStart. ExecuteRegAppID combines it with the helper's file name, so OnStart must
        /// run before that method.
        /// </summary>
        private string _installedMonitorDirectory;
        private IContainer components;

        public AcquisitionMonitorService()
        {
            // Sets ServiceName, which must be in place before the service is run.
            this.InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // save the installed location of the Acquisition Monitor
                _installedMonitorDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Clears any stale request before the watchers start a few steps later, so this
                // write raises no request notification.
                ConfigInfo.RequestOperationToAcquisitionService = ServiceOperationRequest.Invalid.ToString();

                // true reloads both counts from the registry first, because no watcher has filled
                // the cached fields yet.
                this.UpdateStatusReg(true);
                this.InitializeRegistryNotifications();
                _timerMonitoring.Elapsed += this.OnCheckAcquisitionService;
                _timerMonitoring.Enabled = true;

                // At most one keep-alive thread is ever created. IsBackground = false keeps the
                // process running while that thread sleeps.
                if (_thread == null)
                {
                    _thread = new Thread(RunMessagePump) {IsBackground = false, Priority = ThreadPriority.Normal};
                    _thread.Start();
                } 
            }
            catch (Exception)
            {
            }
        }

        private static void RunMessagePump()
        {
            // Mono's message loop needs an X display, which a service has not; nothing here
            // uses the loop, it only keeps the process alive until OnStop aborts the thread.
            Thread.Sleep(Timeout.Infinite);
        }

        private void OnCheckAcquisitionService(object source, System.EventArgs e)
        {
            this.UpdateStatusReg(false);
        }

        protected override void OnStop()
        {
            try
            {
                // The watchers are removed before the thread is aborted. Any exception in either
                // step is swallowed so that OnStop returns.
                this.UninitializeRegistryNotifications();

                if (_thread != null)
                {
                    _thread.Abort();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each watcher is created only while its field is null, so a second call adds no
        /// duplicates. If one constructor or Start throws, the watchers after it are not created
        /// and the exception is swallowed.
        /// </summary>
        private void InitializeRegistryNotifications()
        {
            try
            {
                if (_registryMonitorRequest == null)
                {
                    _registryMonitorRequest = new RegistryMonitor(RegistryHive.LocalMachine, ConfigInfo.AcqSvcRequest);
                    _registryMonitorRequest.RegistryChanged += this.OnRequestRegChanged;
                    _registryMonitorRequest.Error += OnError;
                    _registryMonitorRequest.Start();
                }

                if (_registryMonitorQueueSize == null)
                {
                    _registryMonitorQueueSize = new RegistryMonitor(
                        RegistryHive.LocalMachine,
                        ConfigInfo.AcqSvcAcquisitionQueue);
                    _registryMonitorQueueSize.RegistryChanged += this.OnQueueSizeRegChanged;
                    _registryMonitorQueueSize.Error += OnError;
                    _registryMonitorQueueSize.Start();
                }

                if (_registryMonitorXCaliburClients == null)
                {
                    _registryMonitorXCaliburClients = new RegistryMonitor(RegistryHive.LocalMachine, ConfigInfo.AcqSvcClientsXCalibur);
                    _registryMonitorXCaliburClients.RegistryChanged += this.OnClientsRegChanged;
                    _registryMonitorXCaliburClients.Error += OnError;
                    _registryMonitorXCaliburClients.Start();
                }

                if (_registryMonitorOthersClients == null)
                {
                    _registryMonitorOthersClients = new RegistryMonitor(RegistryHive.LocalMachine, ConfigInfo.AcqSvcClientsOthers);
                    _registryMonitorOthersClients.RegistryChanged += this.OnClientsRegChanged;
                    _registryMonitorOthersClients.Error += OnError;
                    _registryMonitorOthersClients.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each watcher is stopped before its handlers are detached, and its field is set to null
        /// so InitializeRegistryNotifications can create it again.
        /// </summary>
        private void UninitializeRegistryNotifications()
        {
            try
            {
                if (_registryMonitorRequest != null)
                {
                    _registryMonitorRequest.Stop();
                    _registryMonitorRequest.RegistryChanged -= this.OnRequestRegChanged;
                    _registryMonitorRequest.Error -= OnError;
                    _registryMonitorRequest = null;
                }

                if (_registryMonitorQueueSize != null)
                {
                    _registryMonitorQueueSize.Stop();
                    _registryMonitorQueueSize.RegistryChanged -= this.OnQueueSizeRegChanged;
                    _registryMonitorQueueSize.Error -= OnError;
                    _registryMonitorQueueSize = null;
                }

                if (_registryMonitorXCaliburClients != null)
                {
                    _registryMonitorXCaliburClients.Stop();
                    _registryMonitorXCaliburClients.RegistryChanged -= this.OnClientsRegChanged;
                    _registryMonitorXCaliburClients.Error -= OnError;
                    _registryMonitorXCaliburClients = null;
                }

                if (_registryMonitorOthersClients != null)
                {
                    _registryMonitorOthersClients.Stop();
                    _registryMonitorOthersClients.RegistryChanged -= this.OnClientsRegChanged;
                    _registryMonitorOthersClients.Error -= OnError;
                    _registryMonitorOthersClients = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike OnStop, this removes only the watchers and leaves the keep-alive thread running.
        /// </summary>
        protected override void OnShutdown()
        {
            this.UninitializeRegistryNotifications();
        }

        /// <summary>
        /// Publishes the operation status from the controller status. Stopped gives Closed, Paused
        /// gives Paused, and StartPending or Running give Running, Queued or Open depending on the
        /// cached counts. Any other status leaves the registry value as it was. If the service is
        /// not found, CommandService returns Stopped, so the value becomes Closed.
        /// </summary>
        private void UpdateStatusReg(bool shouldRecheck)
        {
            try
            {
                if (shouldRecheck)
                {
                    // Passing true refreshes the counts from the registry instead of trusting the
                    // cache.
                    _activeClients = ConfigInfo.OthersClientsCount + ConfigInfo.XCaliburClientsCount;
                    _queueSize = ConfigInfo.AcqSvcAcquisitionQueueSize;
                }

                switch (CommandService(ScmCommand.Status))
                {
                    case ServiceControllerStatus.Stopped:
                        ConfigInfo.RegAcqSvcOperationStatus = ServiceOperation.Closed.ToString();
                        break;

                    case ServiceControllerStatus.Paused:
                        ConfigInfo.RegAcqSvcOperationStatus = ServiceOperation.Paused.ToString();
                        break;

                    case ServiceControllerStatus.StartPending:
                    case ServiceControllerStatus.Running:
                        // Clients take precedence over the queue. Example: 0 clients and a queue
                        // of 3 gives Queued, while 1 client and a queue of 3 gives Running.
                        if (0 < _activeClients)
                        {
                            ConfigInfo.RegAcqSvcOperationStatus = ServiceOperation.Running.ToString();
                        }
                        else if (0 < _queueSize)
                        {
                            ConfigInfo.RegAcqSvcOperationStatus = ServiceOperation.Queued.ToString();
                        }
                        else
                        {
                            ConfigInfo.RegAcqSvcOperationStatus = ServiceOperation.Open.ToString();
                        }

                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnClientsRegChanged(object sender, EventArgs e)
        {
            // Both client keys are summed regardless of which watcher raised the event.
            this._activeClients = ConfigInfo.OthersClientsCount + ConfigInfo.XCaliburClientsCount;
            this.UpdateStatusReg(false);
        }

        private void OnQueueSizeRegChanged(object sender, EventArgs e)
        {
            // Only the cached queue size is refreshed. The client count keeps its last cached
            // value.
            this._queueSize = ConfigInfo.AcqSvcAcquisitionQueueSize;
            this.UpdateStatusReg(false);
        }

        //To speed up startup, the AppIDs for configured devices will be set instead of
        //doing it explicitly for every network device supported.
        public void ExecuteRegAppID(string appID)
        {
            try
            {
                // The helper is looked up in the monitor's install directory. If the file is
                // absent, nothing runs and nothing is reported.
                string exePath = Path.Combine(_installedMonitorDirectory, "RegAppID.exe");
                if (File.Exists(exePath))
                {
                    var process = new Process();
                    process.StartInfo.FileName = exePath;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.Arguments = appID;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    // Returns after at most 5 seconds whether or not the helper has finished.
                    // Close releases the process handle without ending the process.
                    process.WaitForExit(5 * 1000); // wait for a maximum of 5 seconds
                    process.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Registers app IDs only for devices that are both configured and installed. Example:
        /// configured {A, B} and installed {B, C} means only B is examined. Each helper run may
        /// take up to 5 seconds.
        /// </summary>
        private void ExecuteRegAppIdForConfiguredDevices()
        {
            try
            {
                string[] configuredDevices = ConfigInfo.GetConfiguredDeviceNames();
                string[] installedDevices = ConfigInfo.GetAllDeviceNames();
                if (installedDevices != null && configuredDevices != null)
                {
                    for (int i = 0; i < configuredDevices.Length; i++)
                    {
                        if (installedDevices.Contains(configuredDevices[i]))
                        {
                            // This inner catch confines a failure to one device, so the remaining
                            // devices are still processed.
                            try
                            {
                                var devConfigInfo = new DeviceConfigInfo(configuredDevices[i]);
                                // Only IDs that begin with "{" and end with "}" are passed on.
                                // Empty IDs and IDs without braces are skipped.
                                if (null != devConfigInfo && !string.IsNullOrEmpty(devConfigInfo.AppID) && 
                                    devConfigInfo.AppID.StartsWith("{", StringComparison.OrdinalIgnoreCase) &&
                                    devConfigInfo.AppID.EndsWith("}", StringComparison.OrdinalIgnoreCase))
                                {
                                    this.ExecuteRegAppID(devConfigInfo.AppID);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the request and immediately clears it to Invalid. If that write raises another
        /// notification, the re-entered call finds Invalid and returns without acting.
        /// </summary>
        private void OnRequestRegChanged(object sender, EventArgs e)
        {
            try
            {
                // Status is read before the request, so the branch chosen below uses the state as
                // it was when the notification arrived.
                ServiceControllerStatus statusWindowsService = CommandService(ScmCommand.Status);

                ScmCommand scmCommand;
                // Trim and upper-casing, together with the case-insensitive comparisons below,
                // make " start " match Start. Any other text is ignored after the value is
                // cleared.
                string requestedOperation = ConfigInfo.RequestOperationToAcquisitionService.Trim().ToUpper(CultureInfo.InvariantCulture);
                
                ConfigInfo.RequestOperationToAcquisitionService = ServiceOperationRequest.Invalid.ToString();

                if (0 == string.Compare(requestedOperation, ServiceOperationRequest.Invalid.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                else if (0 == string.Compare(requestedOperation, ServiceOperationRequest.Start.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    scmCommand = ScmCommand.Start;
                }
                else if (0 == string.Compare(requestedOperation, ServiceOperationRequest.Stop.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    scmCommand = ScmCommand.Stop;
                }
                else
                {
                    return;
                }

                // The timer starts before the app-ID registration at the Start branch. Example:
                // four helpers that each wait the full 5 seconds use 20 of the 50 seconds, leaving
                // 30 for the service to reach Running.
                DateTime timeStart = DateTime.Now;

                switch (scmCommand)
                {
                    case ScmCommand.Start:

                        // A start request while the service is Running or StartPending falls
                        // through every branch and leaves the published status unchanged.
                        if (ServiceControllerStatus.Stopped == statusWindowsService || ServiceControllerStatus.StopPending == statusWindowsService)
                        {
                            this.ExecuteRegAppIdForConfiguredDevices();
                            CommandService(ScmCommand.Start);
                            // The result is Open if the service reached Running within the limit,
                            // and Error otherwise.
                            ConfigInfo.RegAcqSvcOperationStatus =
                                this.WaitOnStatusChange(timeStart, ServiceControllerStatus.Running)
                                    ? ServiceOperation.Open.ToString()
                                    : ServiceOperation.Error.ToString();
                        }
                        else if (ServiceControllerStatus.Paused == statusWindowsService || ServiceControllerStatus.PausePending == statusWindowsService)
                        {
                            CommandService(ScmCommand.Resume);
                            ConfigInfo.RegAcqSvcOperationStatus =
                                this.WaitOnStatusChange(timeStart, ServiceControllerStatus.Running)
                                    ? ServiceOperation.Open.ToString()
                                    : ServiceOperation.Error.ToString();
                        }

                        break;

                    case ScmCommand.Stop:

                        if (ServiceControllerStatus.Running == statusWindowsService || ServiceControllerStatus.StartPending == statusWindowsService)
                        {
                            // A stop request is dropped without any status change while a client
                            // is active or the queue is non-empty.
                            if (0 == _activeClients && (0 == _queueSize))
                            {
                                CommandService(ScmCommand.Stop);
                                ConfigInfo.RegAcqSvcOperationStatus =
                                    this.WaitOnStatusChange(timeStart, ServiceControllerStatus.Stopped)
                                        ? ServiceOperation.Closed.ToString()
                                        : ServiceOperation.Error.ToString();
                            }
                        }

                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sleeps 1 second before each status check, so it takes at least 1 second and stops
        /// checking once 50 seconds have passed. It returns true on the first check that matches,
        /// and false if none matches.
        /// </summary>
        private bool WaitOnStatusChange(DateTime timeStart, ServiceControllerStatus expectedStatus)
        {
            bool isStatusOk = false;

            while (this._commandWindow > (DateTime.Now - timeStart))
            {
                System.Threading.Thread.Sleep(1000);
                if (expectedStatus == CommandService(ScmCommand.Status))
                {
                    isStatusOk = true;
                    break;
                }
            }

            return isStatusOk;
        }

        /// <summary>
        /// Watcher errors are handled here with no action.
        /// </summary>
        private static void OnError(object sender, ErrorEventArgs e)
        {
        }

        /// <summary>
        /// Scans every installed service for the acquisition service. If no match is found, every
        /// operation returns Stopped. For Start, Stop and Resume the return value is the target
        /// state rather than the observed one, so callers confirm the result with
        /// WaitOnStatusChange.
        /// </summary>
        private static ServiceControllerStatus CommandService(ScmCommand operation)
        {
            // Get status of windows service
            ServiceControllerStatus statusWindowsService = ServiceControllerStatus.Stopped;
            var sc = ServiceController.GetServices();
            if (0 < sc.Length)
            {
                foreach (ServiceController controller in sc)
                {
                    if (0 == controller.ServiceName.CompareTo(AcquisitionServiceName))
                    {
                        switch (operation)
                        {
                            case ScmCommand.Status:
                                statusWindowsService = controller.Status;
                                return statusWindowsService;

                            case ScmCommand.Start:
                                try 
                                {
                                    // A start command is sent only when the service is not already
                                    // Running. Errors from the controller are swallowed.
                                    if (ServiceControllerStatus.Running != controller.Status)
                                    {
                                        controller.Start();
                                    }
                                }
                                catch (Exception) 
                                {
                                }
                                statusWindowsService = ServiceControllerStatus.Running;
                                return statusWindowsService;

                            case ScmCommand.Stop:
                                try 
                                {
                                    // The stop command is sent only from Running. A service in
                                    // StartPending receives no Stop call here.
                                    if (ServiceControllerStatus.Running == controller.Status)
                                    {
                                        controller.Stop();
                                    }
                                }
                                catch (Exception) 
                                {
                                }
                                statusWindowsService = ServiceControllerStatus.Stopped;
                                return statusWindowsService;

                            case ScmCommand.Resume:
                                try 
                                {
                                    // Continue is sent only from Paused or PausePending.
                                    if (ServiceControllerStatus.Paused == controller.Status ||
                                        ServiceControllerStatus.PausePending == controller.Status)
                                    {
                                        controller.Continue();
                                    }
                                }
                                catch (Exception) 
                                {
                                }
                                statusWindowsService = ServiceControllerStatus.Running;
                                return statusWindowsService;

                            default:
                                return statusWindowsService;
                        }
                    }
                }
            }

            return statusWindowsService;
        }

        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only watchers still held are disposed. After OnStop or OnShutdown, these fields are
            // already null.
            if (disposing)
            {
                if (_registryMonitorRequest != null)
                {
                    _registryMonitorRequest.Dispose();
                }

                if (_registryMonitorQueueSize != null)
                {
                    _registryMonitorQueueSize.Dispose();
                }

                if (_registryMonitorXCaliburClients != null)
                {
                    _registryMonitorXCaliburClients.Dispose();
                }

                if (_registryMonitorOthersClients != null)
                {
                    _registryMonitorOthersClients.Dispose();
                }

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "Brimerel.Fisher.Acquisition.Service.Monitor";
        }

        #endregion

        /// <summary>
        /// These values serve only to select a branch in CommandService and OnRequestRegChanged.
        /// Status asks for the current state and sends no command.
        /// </summary>
        private enum ScmCommand
        {
            Status = -1,
            Stop = 0,
            Start = 1,
            Resume = 2,
        }
    }

    /// <summary>
    /// The values are distinct powers of two, so filters combine bitwise. Example: Key | Value
    /// equals 5.
    /// </summary>
    [Flags]
    public enum RegChangeNotifyFilter
    {
        Key = 1,
        Attribute = 2,
        Value = 4,
        Security = 8,
    }
}
