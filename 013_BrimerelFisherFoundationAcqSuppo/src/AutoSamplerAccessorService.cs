using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using ServiceProcessStandIn;
using System.Threading;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Autosampler;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using MonoProcessStandIn;
using IAutoSamplerAccessor = BrimerelFisher.Foundation.Acquisition.IAutoSamplerAccessor;

/// <summary>
/// The namespace that contains all things related to the AcqSupportTray application.
/// </summary>
namespace BrimerelFisher.Foundation.AcqSupportTray
{
    /// <summary>
    /// An accessor object that allows a client to access a AutoSamplerInfo object in another process (i.e. the proxy and its Tray property)
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public sealed class AutoSamplerAccessorService : IAutoSamplerAccessor, IDisposable
    {
        /// <summary>
        /// Process name of the InstConfig process
        /// </summary>
        private const string InstConfigProcessName = "InstConfig"; // Do not localize

        /// <summary>
        /// Process name of the AcquisitionService process
        /// </summary>
        private const string AcquisitionServiceProcessName = "BrimerelFisher.Foundation.AcquisitionService"; // Do not localize

        /// <summary>
        /// The reference to the host object of this object.
        /// </summary>
        private readonly FormMain _formMain;

        /// <summary>
        /// A boolean to control re-reading instrument configuaration to create an AutoSamplerInfo object
        /// </summary>
        private volatile bool _mightNeedRefresh;

        /// <summary>
        /// A reference to an instance of the AutoSamplerInfo that will gather information about an autosampler
        /// </summary>
        private AutosamplerInfo _autosampler;

        /// <summary>
        /// A the name of the active autosampler device name
        /// </summary>
        private string _activeAutoSamplerName;

        /// <summary>
        /// Initializes static members of the <see cref="AutoSamplerAccessorService"/> class. 
        /// </summary>
        static AutoSamplerAccessorService()
        {
            // Both values are copied from AutoSamplerAccesor once, on first use of this type, so
            // FormMain_Load has the base address and pipe name before it builds the ServiceHost.
            Uri = AutoSamplerAccesor.Uri;
            PipeName = AutoSamplerAccesor.PipeName;
        }

        /// <summary>
        /// Reloads autosampler info from CurrentConfig registry.
        /// </summary>
        private void RefreshAutosamplerInfo()
        {
            try
            {
                lock (this)
                {
                    // Cleared first so that, when the configuration lists no autosampler, the name
                    // stays empty and HasAutoSamplerDevice reports false.
                    _activeAutoSamplerName = string.Empty;
                }
                var instrumentInfo = new InstrumentInfo(string.Empty); // Get current configuration
                // Only the first autosampler device in the configuration is used; the break ends
                // the loop after it.
                foreach (var deviceInfo in instrumentInfo.DeviceInfo.Where(deviceInfo => deviceInfo.DeviceType == DeviceType.Autosampler))
                {
                    lock (this)
                    {
                        _activeAutoSamplerName = deviceInfo.Name;
                        _autosampler = new AutosamplerInfo(deviceInfo.Name);
                        break;
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure reading the configuration reaches WCF clients as a typed
                // AutoSamplerFault.
                throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.Uknown, exp));
            }
        }

        /// <summary>
        /// The vial examples.
        /// </summary>
        private readonly List<string> _vialExamples = new List<string> { "1", "1:A1", "Tray01:1", "1:A,1", "1:1", "A1" }; // Do not localize

        /// <summary>
        /// Gets the uri of the service on the WCF host side
        /// </summary>
        public static string Uri { get; private set; }

        /// <summary>
        /// Gets the named pipename for the named pipe channel on the WCF host side
        /// </summary>
        public static string PipeName { get; private set; }

        /// <summary>
        /// The registry tree watcher that indicates the device configuration has change
        /// </summary>
        private readonly System.Management.ManagementEventWatcher _registryTreeWatcher;

        /// <summary>
        /// Used to track when this object has been disposed.
        /// </summary>
        private bool _isDisposed;

        /// <summary>
        /// check if device reconfigured
        /// </summary>
        private bool _checkIfDeviceReconfigured = true;

        /// <summary>
        /// Initializes a new instance of the AutoSamplerAccessorService class
        /// </summary>
        /// <param name="formMain">
        /// The form main.
        /// </param>
        public AutoSamplerAccessorService(FormMain formMain)
        {
            try
            {
                _formMain = formMain;
                // Must run before any query or thread starts, because HasAutoSamplerDevice reads
                // _activeAutoSamplerName.Length and the field is null until this sets it.
                RefreshAutosamplerInfo();

                // Lets a thread monitoring process Acquisiion Service and Instrument Configuration.
                new Thread(MonitorProcesses).Start();

                // Each backslash is doubled twice: once for C#, once for WQL, so the query sees
                // SOFTWARE\\Finnigan\\XCalibur\\CurrentConfig. A RegistryTreeChangeEvent fires for
                // a change anywhere below that root.
                const string QueryString = "SELECT * FROM RegistryTreeChangeEvent WHERE Hive = " + "'HKEY_LOCAL_MACHINE' AND (RootPath = 'SOFTWARE\\\\Finnigan\\\\XCalibur\\\\CurrentConfig')"; // Do not localize
                const string NamespacePath = @"root\default";

                _registryTreeWatcher = new System.Management.ManagementEventWatcher { Query = { QueryLanguage = "WQL" } }; // Do not localize
                _registryTreeWatcher.Scope.Path.NamespacePath = NamespacePath;
                _registryTreeWatcher.Query.QueryString = QueryString;
                // The handler is attached before Start so the first event is not missed.
                _registryTreeWatcher.EventArrived += OnDevicesReconfigured;
                _registryTreeWatcher.Start();
            }
            catch (Exception exp)
            {
                // A failure anywhere in construction, including starting the watcher, is reported
                // with the Construct category.
                throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.Construct, exp));
            }
        }

        /// <summary>
        /// Finalizes an instance of the AutoSamplerAccessorService class
        /// </summary>
        ~AutoSamplerAccessorService()
        {
            Dispose(false);
        }

        /// <summary>
        ///  Releases all the resources used by the Processor.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        ///  Releases all the resources used by the Processor.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        private void Dispose(bool disposing)
        {
            // From the finalizer nothing is released; the watcher and the autosampler are released
            // only by an explicit Dispose.
            if (!disposing)
            {
                return;
            }

            // Clearing this makes a pending ThreadSleep in OnDevicesReconfigured return within
            // about 10 ms instead of holding the handler for the full 10 seconds.
            _checkIfDeviceReconfigured = false;

            // User (desired) resources.
            if (_registryTreeWatcher != null)
            {
                _registryTreeWatcher.Stop();
                _registryTreeWatcher.Dispose();
            }

            // Unmanaged (native) resource.
            if (_autosampler != null)
            {
                _autosampler.Dispose();
            }

            _isDisposed = true;
        }

        /// <summary>
        /// Monitors the InstrumentConfig process and Acquisition Service. When the InstrumentConfig process is not running and either the configuration changed or the Acquisition Service is not running, flag a restart and close FormMain to finish the program.
        /// </summary>
        private void MonitorProcesses()
        {
            do
            {
                if (IsInstrumentConfigRunning() == false)
                {
                    // A restart is flagged only while InstConfig is not running, so an open
                    // configuration editor postpones it. Then either a recorded configuration
                    // change or an acquisition service that is not Running triggers it.
                    if (_mightNeedRefresh || !FormMain.IsServiceInThisState(AcquisitionServiceProcessName, ServiceControllerStatus.Running))
                    {
                        lock (this)
                        {
                            _mightNeedRefresh = false;
                        }

                        // This is set before Close so that when the form closes the host sees a
                        // restart and not a normal exit.
                        _formMain.RestartApplication = true;
                        break;
                    }
                }

                // Polls about once a second; the loop also ends after the sleep in progress once
                // _isDisposed is set.
                Thread.Sleep(1000);
            }
            while (_isDisposed == false); // Loop forever until otherwise stopped.

            // The form is closed only on the restart path; a loop ended by Dispose leaves the form
            // open.
            if (_formMain.RestartApplication)
            {
                _formMain.BeginInvoke(new MethodInvoker(_formMain.Close));
            }
        }

        private static bool IsInstrumentConfigRunning()
        {
            // Mono names a program's process after the runtime: found by its program file.
            return MonoProcess.GetProcessesByName(InstConfigProcessName).Length > 0;
        }

        private static bool IsAcquisitionServiceRunning()
        {
            return Process.GetProcesses().Any(process => process.ProcessName.Contains(AcquisitionServiceProcessName));
        }

        /// <summary>
        /// Call when devices are reconfigured
        /// </summary>
        private void OnDevicesReconfigured(object sender, System.Management.EventArrivedEventArgs e)
        {
            // Stop monitoring devices while updating AutosamplerInfo
            _registryTreeWatcher.Stop();
            lock (this)
            {
                // Only the flag is set here; MonitorProcesses does the restart, and only once
                // InstConfig is no longer running.
                _mightNeedRefresh = true;
            }

            // The watcher stays stopped for these 10 seconds, so further registry changes in that
            // window raise no events and only set the same flag once. Dispose cuts the wait short
            // through _checkIfDeviceReconfigured.
            ThreadSleep(10000);
            _registryTreeWatcher.Start();
        }

        /// <summary>
        /// Thread safe sleep
        /// </summary>
        private void ThreadSleep(int sleepTime)
        {
            // break the wait to sleepTime in to small chunk
            // to make it sensible to the stop request
            for (var sleptTime = 0; _checkIfDeviceReconfigured && (sleptTime < sleepTime); sleptTime += 10)
            {
                // The wait is split into 10 ms steps; a 10000 ms wait takes up to 1000 steps and
                // stops at the first check after the flag clears.
                Thread.Sleep(10); // Sleep for 10 ms
            }
        }

        /// <summary>Gets a value indicating whether an autosampler device was found</summary>
        private bool HasAutoSamplerDevice
        {
            // Both parts are needed: the name is empty when no device was found, and _autosampler
            // is null before any was created.
            get { return (0 != _activeAutoSamplerName.Length) && (null != _autosampler); }
        }

        /// <summary>Determines whether or not the host has an AutoSampler device</summary>
        /// <returns>True if the has an AutoSampler device</returns>
        public bool HasAutoSampler()
        {
            return HasAutoSamplerDevice;
        }

        /// <summary>Gets the name of the AutoSampler device</summary>
        /// <returns>Current AutoSampler device name</returns>
        public string GetAutoSamplerDeviceName()
        {
            return _activeAutoSamplerName;
        }

        /// <summary>Determines whether or not the tray dialog can be displayed</summary>
        /// <returns>True if the tray dialog can be displayed</returns>
        public bool HasTrayDialog()
        {
            var retValue = false;
            try
            {
                if (HasAutoSamplerDevice)
                {
                    retValue = _autosampler.HasTrayDialog;
                }
            }
            catch (Exception exp)
            {
                throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.HasTrayDialog, exp));
            }

            return retValue;
        }

        /// <summary>Gets the default tray name</summary>
        /// <returns>The default tray.</returns>
        public string GetAutoSamplerDefaultTrayName()
        {
            var defaultTrayName = string.Empty;
            if (HasAutoSamplerDevice)
            {
                try
                {
                    var numberOfWellsX = 0;
                    var numberOfWellsY = 0;
                    var type = TrayShape.Rectangular;

                    // Each sample vial format is tried in order; the first one for which the
                    // autosampler reports a tray name decides the default.
                    foreach (var vial in _vialExamples)
                    {
                        _autosampler.GetTrayInformation(vial, ref defaultTrayName, ref numberOfWellsX, ref numberOfWellsY, ref type);
                        if (!string.IsNullOrEmpty(defaultTrayName))
                        {
                            break;
                        }
                    }

                    if (string.IsNullOrEmpty(defaultTrayName))
                    {
                        var index = 0;
                        Tray[] myTrays = null; // fGetTrays entire list
                        try
                        {
                            // The index returned by GetTrays is checked against the array length
                            // before use, and a blank or whitespace name is not accepted.
                            if (_autosampler.GetTrays(ref myTrays, ref index) && myTrays != null && index < myTrays.Length && !string.IsNullOrEmpty(myTrays[index].Name.Trim()))
                            {
                                defaultTrayName = myTrays[index].Name;
                            }
                        }
                        catch (Exception)
                        {
                            // Some autoans don't have any trays so we catch the exception and carry on.
                        }
                    }

                    var autosamplerTrayNames = GetAutoSamplerTrayNames();
                    if (!string.IsNullOrEmpty(defaultTrayName) && (0 < autosamplerTrayNames.Length))
                    {
                        var found = autosamplerTrayNames.Any(t => 0 == string.Compare(t, defaultTrayName, StringComparison.OrdinalIgnoreCase));
                        if (!found)
                        {
                            // A derived name that is not among the listed trays, compared
                            // case-insensitively, is replaced by the literal "As Configured". This
                            // is checked only when the list is not empty.
                            defaultTrayName = "As Configured";
                        }
                    }

                    if (string.IsNullOrEmpty(defaultTrayName) && (0 < autosamplerTrayNames.Length))
                    {
                        // A first entry of "/" is skipped in favour of the second; if "/" is the
                        // only entry the result stays empty.
                        if (string.Compare(autosamplerTrayNames[0], "/", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            if (1 < autosamplerTrayNames.Length)
                            {
                                defaultTrayName = autosamplerTrayNames[1];
                            }
                        }
                        else
                        {
                            defaultTrayName = autosamplerTrayNames[0];
                        }
                    }
                }
                catch (Exception exp)
                {
                    throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.DefaultTrayInformation, exp));
                }
            }

            return defaultTrayName;
        }

        /// <summary>Gets the default injection volume</summary>
        /// <returns>The default injection volume.</returns>
        public double GetInjectionVolumeDefault()
        {
            var injectionVolumeDefault = 0.0;
            try
            {
                if (HasAutoSamplerDevice)
                {
                    injectionVolumeDefault = _autosampler.InjectionVolumeDefault;
                }
            }
            catch (Exception exp)
            {
                throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.GetInjectionVolumeDefault, exp));
            }

            return injectionVolumeDefault;
        }

        /// <summary>Gets the next vialfrom a given vial</summary>
        /// <param name="currentVial">The current vial.</param>
        /// <param name="trayName">The tray name.</param>
        /// <returns>The next vial.</returns>
        public string GetNextAutoSamplerVial(string currentVial, string trayName)
        {
            var nextVial = string.Empty;
            if (HasAutoSamplerDevice)
            {
                try
                {
                    _autosampler.GetNextVial(ref nextVial, currentVial, trayName);

                    // If we didn't find the next vial it might be an alpha vial.
                    // Lets try to determine what the zero vial is and then get the next vial.
                    if (string.IsNullOrEmpty(nextVial))
                    {
                        // Asking with an empty current vial requests the first vial of the tray.
                        _autosampler.GetNextVial(ref nextVial, string.Empty, trayName);
                        if (string.IsNullOrEmpty(nextVial))
                        {
                            foreach (var vial in _vialExamples)
                            {
                                _autosampler.GetNextVial(ref nextVial, vial, trayName);
                                if (!string.IsNullOrEmpty(nextVial))
                                {
                                    // The result is the sample format itself, not the vial after
                                    // it. If "1:A1" is the first format accepted, "1:A1" is
                                    // returned as the starting vial.
                                    nextVial = vial;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.GetNextVial, exp));
                }
            }

            return nextVial;
        }

        /// <summary>Gets the injection volume limits.</summary>
        /// <returns>The injection volume limits.</returns>
        public Limits GetInjectionVolumeLimits()
        {
            double lowerLimit = 0;
            double upperLimit = 0;
            if (HasAutoSamplerDevice)
            {
                try
                {
                    _autosampler.GetInjectionVolumeLimits(ref lowerLimit, ref upperLimit);
                    return new Limits(lowerLimit, upperLimit);
                }
                catch (Exception exp)
                {
                    throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.GetInjectionVolumeLimits, exp));
                }
            }

            // This would eventually fail regardless, but we cannot throw in anticipation of this or the WCF layer will throw an XmlSerializationException (unhandled).
            return new Limits(0.0, 0.0); 
        }

        /// <summary>Determines whether a given vial is valid</summary>
        /// <param name="vial">The vial.</param>
        /// <param name="trayName">The tray name.</param>
        /// <param name="isInAcquisition">Whether an acquisition is in progress.</param>
        /// <returns>A value indicating whether the specified vial is valid for the specified tray</returns>
        public ValidationResult ValidateVial(string vial, string trayName, bool isInAcquisition)
        {
            // Without an autosampler the result is UnknownError, not a valid result.
            var retValue = ValidationResult.UnknownError;
            if (HasAutoSamplerDevice)
            {
                try
                {
                    // we assume acquisition doesn’t change tray
                    retValue = _autosampler.ValidateVial(vial, trayName, false);
                }
                catch (Exception exp)
                {
                    throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.ValidateVial, exp));
                }
            }

            return retValue;
        }

        /// <summary>Determines whether a given injection volum is valid</summary>
        /// <param name="injectionVolume">The injection volume.</param>
        /// <param name="instrumentMethodFileName">The instrument method file name.</param>
        /// <returns>The validation result text for the specified injection volume</returns>
        public string ValidateInjectionVolume(double injectionVolume, string instrumentMethodFileName)
        {
            string validationResult = string.Empty;
            if (HasAutoSamplerDevice)
            {
                try
                {
                    // Limit values should not be 0.0 when getting to this function though.
                    Limits limits;
                    if ((limits = GetInjectionVolumeLimits()) == null)
                    {
                        // The rejection is returned as the enum name text, while success returns
                        // whatever text the autosampler writes into validationResult.
                        return ValidationResult.UnknownError.ToString();
                    }

                    // Both bounds are inclusive: with limits 1 and 100, 100 passes and 100.5 is
                    // rejected without asking the autosampler. With limits 0.0 and 0.0 only zero
                    // passes.
                    if (injectionVolume < limits.LowerLimit || injectionVolume > limits.UpperLimit)
                    {
                        return ValidationResult.UnknownError.ToString();
                    }

                    _autosampler.ValidateInjectionVolume(injectionVolume, instrumentMethodFileName, ref validationResult);
                }
                catch (Exception exp)
                {
                    throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.ValidateInjectionVolume, exp));
                }
            }

            return validationResult;
        }

        /// <summary>Gets the tray names for the current AutoSampler</summary>
        /// <returns>Tray names</returns>
        public string[] GetAutoSamplerTrayNames()
        {
            // Never returns null; callers such as GetAutoSamplerDefaultTrayName rely on Length.
            var trayNames = new string[0];

            try
            {
                if (HasAutoSamplerDevice)
                {
                    var trayName = string.Empty;
                    var numberOfWellsX = 0;
                    var numberOfWellsY = 0;
                    var type = TrayShape.Rectangular;

                    try
                    {
                        // The outputs of this call are not used here. A failure is ignored so that
                        // GetTrays below still runs.
                        _autosampler.GetTrayInformation(_vialExamples[0], ref trayName, ref numberOfWellsX, ref numberOfWellsY, ref type);
                    }
                    catch (Exception)
                    {
                        // Some autoans don't have any trays so we catch the exception and carry on.
                    }

                    var numberOfTraysToBeConfigured = 0;
                    Tray[] myTrays = null; // fGetTrays entire list
                    if (_autosampler.GetTrays(ref myTrays, ref numberOfTraysToBeConfigured) && myTrays != null && 0 < myTrays.Length)
                    {
                        var tempList = new List<string>();

                        for (var i = 0; i < myTrays.Length; i++)
                        {
                            // Blank and whitespace-only names are dropped. A null Name throws from
                            // Trim and is reported as a TrayNames fault.
                            if (!string.IsNullOrEmpty(myTrays[i].Name.Trim()))
                            {
                                tempList.Add(myTrays[i].Name);
                            }
                        }

                        trayNames = tempList.ToArray();
                    }
                }
            }
            catch (Exception exp)
            {
                throw new FaultException<AutoSamplerFault>(AutoSamplerFault.Construct(AutoSamplerErrorCategory.TrayNames, exp));
            }

            return trayNames;
        }

        /// <summary>Determines if this is listening</summary>
        /// <returns>True if service is active</returns>
        public bool IsStillAlive()
        {
            // Always true; getting any reply at all shows the host is listening.
            return true;
        }
    }
    /// <summary>
    ///   The main form
    /// </summary>
    public partial class FormMain : Form
    {
        /// <summary>
        /// Used as a Windows service name here; the same text is used in AutoSamplerAccessorService
        /// as a process name.
        /// </summary>
        public const string ServiceNameOfAcquisitionService = "BrimerelFisher.Foundation.AcquisitionService"; // Do not localize

        /// <summary>
        /// WCF host of the AutoSamplerAccessorService
        /// </summary>
        private ServiceHost _autosamplerAccessorServiceHost;

        /// <summary>
        /// The sync EventwaitHandle to indicate the Acquisition Service is ready.
        /// Once it is running, open this WCF service.
        /// </summary>
        private static readonly AutoResetEvent WaitServicesReady = new AutoResetEvent(false);

        /// <summary>
        /// The <see cref="LaunchResponse"/> of the launch exe of this assembly.
        /// </summary>
        private BrimerelFisher.Foundation.SyncLaunch.LaunchResponse _launchResponse;

        /// <summary>
        /// Initializes a new instance of the FormMain class.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();

            // The tray icon is all this application shows.
            notifyIconSupportTray.Visible = true;

            // Minimize this form becuase this app only has a tray icon
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>Gets or sets the restart appliction flag,tell the host do not release memory and exit</summary>
        public bool RestartApplication { get; set; }

        /// <summary>
        /// Called when form resize.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private void FormMain_Resize(object sender, EventArgs e)
        {
            // Every resize hides the form again, so only the tray icon stays visible, including
            // after the minimize set in the constructor.
            Hide(); // hide again to ensure only have the tray icon
        }

        /// <summary>
        /// Called when form loads
        /// </summary>
        /// <param name="sender">
        /// The sender of the event
        /// </param>
        /// <param name="e">
        /// The event arguments
        /// </param>
        private void FormMain_Load(object sender, EventArgs e)
        {
            try
            {
                // Start a thread waiting for the acquisition service.
                new Thread(WaitOnServices).Start();
                // Blocks the UI thread inside Load until the acquisition service is Running; the
                // WCF host is created only after that.
                WaitServicesReady.WaitOne(); // wait until acquisition service is ready.

                // Initialize the AutoSampler accessor service host
                _autosamplerAccessorServiceHost = new ServiceHost(new AutoSamplerAccessorService(this), new[] { new System.Uri(AutoSamplerAccessorService.Uri) });
                // The pipe endpoint address is resolved relative to the Uri base address given to
                // the ServiceHost.
                _autosamplerAccessorServiceHost.AddServiceEndpoint(typeof(IAutoSamplerAccessor), NetNamedPipeBindingHelper.DefaultBinding, AutoSamplerAccessorService.PipeName);
                _autosamplerAccessorServiceHost.Open();

                _launchResponse = new BrimerelFisher.Foundation.SyncLaunch.LaunchResponse();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// wait for services to be ready
        /// </summary>
        private static void WaitOnServices()
        {
            // Loop until the acquisition service reaches the state of running.
            do
            {
                // Polls the service state every 100 ms.
                Thread.Sleep(100);
            }
            while (!IsServiceInThisState(ServiceNameOfAcquisitionService, ServiceControllerStatus.Running));

            // An AutoResetEvent releases one waiter and then resets, which suits the single
            // WaitOne in FormMain_Load.
            WaitServicesReady.Set();  // indicate the required service is ready
        }

        /// <summary>
        /// Check if the service is running.
        /// </summary>
        /// <param name="serviceName">the service name</param>
        /// <param name="state">the state of the service</param>
        /// <returns>if true, the service is found and it is in the state specified</returns>
        public static bool IsServiceInThisState(string serviceName, ServiceControllerStatus state)
        {
            var isInState = false;

            try
            {
                // Any failure while listing services makes the result false rather than throwing.
                var services = ServiceController.GetServices();
                if (services.Length > 0)
                {
                    foreach (var service in services)
                    {
                        // Service names are compared case-insensitively, and the service must be
                        // in exactly the requested state.
                        if (string.Compare(service.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase) == 0 && state == service.Status)
                        {
                            isInState = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return isInState;
        }

        /// <summary>
        /// The form main_ form closed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Mono takes the icon out of the tray only while the message loop runs, not on Dispose.
            notifyIconSupportTray.Visible = false;

            // End the WCF host for the AutoSampler accessor service
            try
            {
                if (_autosamplerAccessorServiceHost != null)
                {
                    // Closing the host stops the named pipe endpoint; any failure during shutdown
                    // is ignored.
                    _autosamplerAccessorServiceHost.Close();
                    var service = _autosamplerAccessorServiceHost.SingletonInstance as IDisposable;
                    if (service != null)
                    {
                        service.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
