/*
 * Wraps one device's COM controller, created from a ProgID in the device's configuration, and
 * exposes its operations as late-bound InvokeMember calls that return bool, enum or string
 * results. When an instrument name is given, the constructor backs up the device's live registry
 * Settings key, copies the instrument's settings over it, creates the controller, and then
 * restores the backup. Every controller call locks on the controller object. Failures in Status,
 * Initialize, StartRun, StopRun, PrepareForRun and ChangeOperatingMode dispose the device, after
 * which IsDetached is true and each call returns its failure value. Callbacks from the controller
 * arrive through EventSink and MessageSink and are raised again as .NET events, some of them
 * asynchronously on thread-pool threads.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Utilities;
using BrimerelFisher.Foundation.Win32;
using Microsoft.Win32;


namespace BrimerelFisher.Foundation.Devices
{
    /// <summary>
    /// Derives from MarshalByRefObject so that callers in another application domain hold a
    /// reference to the instance rather than a copy. It implements IDisposable so the COM
    /// controller and its sinks can be released as soon as the device is no longer needed, rather
    /// than waiting for the finalizer.
    /// </summary>
    public class Device : MarshalByRefObject, IDisposable
    {
        /// <summary>
        /// Root of the live per-device settings: the constructor appends the device name and
        /// "Settings" to it. With an instrument name given, this is the key that gets overwritten
        /// for the duration of controller creation.
        /// </summary>
        private const string XcaliburDevicesKey = @"Software\Finnigan\Xcalibur\Devices";
        /// <summary>
        /// Root of per-instrument settings copies, laid out as instrument name, then device name,
        /// then "Settings"; this tree is copied over the live key when an instrument name is
        /// supplied.
        /// </summary>
        private const string InstrumentsKey = @"Software\Brimerel Scientific\Foundation\Instruments";
        /// <summary>
        /// Scratch key that holds a backup of the live settings while the instrument copy is in
        /// place; the constructor's finally block copies it back and deletes it.
        /// </summary>
        private const string TempSettingsKey = @"Software\BrimerelFisher\Foundation\AcquisitionServer\TempSettings";

        /// <summary>
        /// Late-bound controller instance. It is null until construction succeeds and again after
        /// Dispose, which is what IsDetached reports. It is also the lock object that serializes
        /// every call into the controller.
        /// </summary>
        private object _xControl;
        /// <summary>
        /// Type resolved from the configured ProgID. It is the target of every InvokeMember
        /// dispatch and is handed to EventSink. It is readonly, so it can be assigned only in the
        /// constructor, and it stays null if construction fails before that point.
        /// </summary>
        private readonly Type _virtualControllerType;
        /// <summary>
        /// Receives the controller's event callbacks and forwards them to the five OnSink handlers
        /// passed in the constructor; disposed before the controller is released.
        /// </summary>
        private EventSink _eventSink;
        /// <summary>
        /// Receives the controller's barcode and message callbacks and forwards them to
        /// OnSinkGiveBarcode and OnSinkSendMessage; disposed first in Dispose.
        /// </summary>
        private MessageSink _messageSink;

        #region Delegates:

        /// <summary>
        /// Raised synchronously on the thread of the sink callback, as are the next three events;
        /// any exception from a subscriber is traced and swallowed.
        /// </summary>
        public event EventHandler<SendEventsArgs> OnSendEvents;
        public event EventHandler<SendEventWithMessageArgs> OnSendEventWithMessage;
        public event EventHandler<SendEventWithParamsArgs> OnSendEventWithParams;
        public event EventHandler<SendEventWithParamsAndMessageArgs> OnSendEventWithParamsAndMessage;
        /// <summary>
        /// Raised asynchronously: each subscriber is queued separately on the thread pool, as are
        /// OnGiveBarcode and OnAddErrorRecords.
        /// </summary>
        public event EventHandler<SendMessageArgs> OnSendMessage;
        public event EventHandler<GiveBarcodeArgs> OnGiveBarcode;
        public event EventHandler<AddErrorRecordsArgs> OnAddErrorRecords;

        #endregion



        /// <summary>
        /// Initializes a new instance of the Device class.
        /// </summary>
        public Device(string deviceName)
            : this(deviceName, null)
        {
        }



        /// <summary>
        /// Initializes a new instance of the Device class.
        /// </summary>
        public Device(string deviceName, string instrumentName)
        {
            // Traces the construction request before any registry work starts, so that a failed
            // settings copy can be matched to the device it was for.
            Tracing.WriteLine(Tracing.Severity.Trace, "Device.Device", "device: " + deviceName);

            // Note: we are not allowing a null value for the deviceName,
            // because the current framework does not support multiple
            // devices of the same type.

            DeviceInfo = new DeviceInfo(deviceName);
            // A non-null instrument name means that instrument's settings must be swapped into the
            // live key while the controller is created; null means the live settings are used as
            // they are.
            bool isCopyRequired = instrumentName != null;

            // Example: device "Pump" gives the live key as the first constant followed by
            // "\Pump\Settings".
            string registrySubKeyName =
                string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\Settings", XcaliburDevicesKey, deviceName);
            // With instrument "LC1" and device "Pump", the source is the instrument constant
            // followed by "\LC1\Pump\Settings". Without an instrument, the source equals the live
            // key and no copy happens.
            string instrumentSettingsSubKeyName = (isCopyRequired) ?
                string.Format(CultureInfo.InvariantCulture, @"{0}\{1}\{2}\Settings",
                    InstrumentsKey, instrumentName, deviceName) : registrySubKeyName;

            // The backup must exist before the live key is overwritten, otherwise the finally
            // block would have nothing to restore.
            if (isCopyRequired)
            {
                bool isTempBackupCreated = RegistryUtility.CopySubKeyTree(
                    Registry.LocalMachine, registrySubKeyName, Registry.LocalMachine, TempSettingsKey, true);
                // If the backup fails, the instrument settings are never copied and no controller
                // is created.
                if (!isTempBackupCreated)
                {
                    Tracing.WriteLine(Tracing.Severity.Trace, "Device.Device",
                        "Failed to CopySubKeyTree, device: " + deviceName);
                    // Returning here leaves _xControl null, so IsDetached is true and every
                    // operation returns its failure value.
                    return;
                }
            }

            // Short-circuit: with no instrument the copy is skipped and creation proceeds.
            // Otherwise the instrument settings must copy over the live key successfully, or no
            // controller is created.
            if (!isCopyRequired || RegistryUtility.CopySubKeyTree(Registry.LocalMachine, instrumentSettingsSubKeyName,
                Registry.LocalMachine, registrySubKeyName, true))
            {
                try
                {
                    // Configuration for the device supplies the ProgID of the controller to
                    // create.
                    DeviceConfigInfo config = new DeviceConfigInfo(deviceName);

                    // Create an instance of the device COM object.
                    _virtualControllerType = ComActivation.ProgIds.GetTypeFromProgID(config.VirtualDeviceProgId, true);
                    // The instance is created before the finally block restores the backup, so it
                    // is created while the instrument's settings occupy the live key.
                    _xControl = Activator.CreateInstance(_virtualControllerType);

                    // The sink is given the type and the instance together with five handler
                    // callbacks; the handlers raise this object's events.
                    _eventSink = new EventSink(
                        _virtualControllerType,
                        _xControl,
                        OnSinkSendEvents,
                        OnSinkSendEventWithMsg,
                        OnSinkSendEventWithParms,
                        OnSinkSendEventParmsAndMsg,
                        OnSinkAddErrorRecords);

                    // MessageSink takes only the instance and the barcode and message callbacks.
                    _messageSink = new MessageSink(
                        _xControl,
                        OnSinkGiveBarcode,
                        OnSinkSendMessage);
                }
                catch (Exception exception)
                {
                    // Exceptions are traced and swallowed, so the constructor still completes;
                    // fields assigned before the failure keep their values, and a null _xControl
                    // leaves the device detached.
                    Tracing.WriteLine(Tracing.Severity.Trace, "Device.Device",
                        "exception: " + exception.Message + ", device: " + deviceName);
                }
                finally
                {
                    // Runs whether creation succeeded or threw, so the live key always gets its
                    // backed-up settings back after an instrument copy.
                    if (isCopyRequired)
                    {
                        // Copies the backup back over the live key, undoing the instrument copy
                        // made above.
                        RegistryUtility.CopySubKeyTree(Registry.LocalMachine, TempSettingsKey,
                            Registry.LocalMachine, registrySubKeyName, true);

                        // The scratch key is removed so that the next construction starts with a
                        // fresh backup.
                        Registry.LocalMachine.DeleteSubKeyTree(TempSettingsKey);
                    }
                }
            }
        }



        /// <summary>
        /// Finalize an instance of the <see cref="Device"/> class.
        /// </summary>
        ~Device()
        {
            // Reached only when Dispose was not called, because Dispose suppresses finalization.
            Tracing.WriteLine(Tracing.Severity.Trace, "Device.~Device", "");
            // Passes false; Dispose(bool) releases the sinks and the controller the same way for
            // either value.
            Dispose(false);
        }



        /// <summary>
        /// Set once in the constructor from the device name and read by the Name, Description and
        /// DeviceType properties, so it is available even when the controller could not be created.
        /// </summary>
        public DeviceInfo DeviceInfo
        {
            get;
            private set;
        }



        /// <summary>
        /// Used in every trace message to identify the device; it comes from DeviceInfo and not
        /// from the controller, so it stays usable after Dispose.
        /// </summary>
        public string Name
        {
            get
            {
                return DeviceInfo.Name;
            }
        }



        /// <summary>
        /// Passes through to DeviceInfo; does not contact the controller.
        /// </summary>
        public string Description
        {
            get
            {
                return DeviceInfo.Description;
            }
        }



        /// <summary>
        /// Passes through to DeviceInfo; does not contact the controller.
        /// </summary>
        public DeviceType DeviceType
        {
            get
            {
                return DeviceInfo.DeviceType;
            }
        }



        /// <summary>
        /// Asks the controller through a GetStatus call with no arguments and casts the result to
        /// DeviceStatus. A detached device yields Error. An exception also yields Error and
        /// disposes the device, so later calls find it detached.
        /// </summary>
        public DeviceStatus Status
        {
            get
            {
                try
                {
                    if (_xControl != null)
                    {
                        lock (_xControl)
                        {
                            // GetStatus takes no arguments, so an empty argument array is passed.
                            object[] oParams = new object[] { };

                            // The cast unboxes the COM return directly; a value that cannot be
                            // unboxed as DeviceStatus throws and is handled by the catch below.
                            DeviceStatus deviceStatus = (DeviceStatus)_virtualControllerType.InvokeMember(
                                "GetStatus",
                                BindingFlags.InvokeMethod,
                                null,
                                _xControl,
                                oParams,
                                CultureInfo.InvariantCulture);

                            return deviceStatus;
                        }
                    }

                    Tracing.WriteLine(Tracing.Severity.Error, "Device.Status", "_xControl is null, device: " + Name);
                }
                catch (Exception exception)
                {
                    string message = "exception: " + exception.Message + ", device: " + Name;
                    Tracing.WriteLine(Tracing.Severity.Error, "Device.Status", message);
                    // Disposing here releases the controller after a failed status query, so every
                    // later call finds the device detached.
                    Dispose();
                }

                // Reached both when the device is detached and after an exception.
                return DeviceStatus.Error;
            }
        }



        /// <summary>
        /// True when no controller exists: either construction failed or Dispose has released it.
        /// </summary>
        public bool IsDetached
        {
            get
            {
                return _xControl == null;
            }
        }



        #region Methods


        /// <summary>
        /// Initialize the device.
        /// </summary>
        public bool Initialize()
        {
            // Initialize, StartRun, StopRun and PrepareForRun share this shape: lock the
            // controller, invoke the member of the same name, and convert the result with
            // GetBooleanFromComValue. A detached device gives false, and any exception is traced,
            // disposes the device and gives false.
            try
            {
                if (_xControl != null)
                {
                    // The lock serializes calls into the controller from different threads;
                    // Dispose does not take this lock.
                    lock (_xControl)
                    {
                        object[] oParams = new object[] { };
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.Initialize", "Call device: " + Name);
                        object returnCOMValue = _virtualControllerType.InvokeMember(
                            "Initialize",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            CultureInfo.InvariantCulture
                            );
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.Initialize", "Return from call of device: " + Name);

                        // The controller may return a bool or an integer; the helper maps both to
                        // a bool.
                        return GetBooleanFromComValue(returnCOMValue);
                    }
                }

                Tracing.WriteLine(Tracing.Severity.Error, "Device.Initialize", "_xControl is null, device: " + Name);
            }
            catch (Exception exception)
            {
                string message = "exception: " + exception.Message + ", device: " + Name;
                Tracing.WriteLine(Tracing.Severity.Error, "Device.Initialize", message);
                // A failed call releases the controller, so the device is detached from now on.
                Dispose();
            }

            return false;
        }



        /// <summary>
        /// Same pattern as Initialize, invoking the controller's StartRun with no arguments.
        /// </summary>
        public bool StartRun()
        {
            try
            {
                if (_xControl != null)
                {
                    lock (_xControl)
                    {
                        object[] oParams = new object[] { };
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.StartRun", "Call device: " + Name);
                        object returnCOMValue = _virtualControllerType.InvokeMember(
                            "StartRun",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            CultureInfo.InvariantCulture
                        );
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.StartRun", "Return from call of device: " + Name);

                        return GetBooleanFromComValue(returnCOMValue);
                    }
                }

                Tracing.WriteLine(Tracing.Severity.Error, "Device.StartRun", "_xControl is null, device: " + Name);
            }
            catch (Exception exception)
            {
                string message = "exception: " + exception.Message + ", device: " + Name;
                Tracing.WriteLine(Tracing.Severity.Error, "Device.StartRun", message);
                // Disposes on failure, so a run that failed to start leaves the device detached.
                Dispose();
            }

            return false;
        }



        /// <summary>
        /// Same pattern as Initialize, invoking the controller's StopRun with no arguments.
        /// </summary>
        public bool StopRun()
        {
            try
            {
                if (_xControl != null)
                {
                    lock (_xControl)
                    {
                        object[] oParams = new object[] { };
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.StopRun", "Call device: " + Name);
                        object returnCOMValue = _virtualControllerType.InvokeMember(
                            "StopRun",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            CultureInfo.InvariantCulture
                        );
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.StopRun", "Return from call of device: " + Name);

                        return GetBooleanFromComValue(returnCOMValue);
                    }
                }

                Tracing.WriteLine(Tracing.Severity.Error, "Device.StopRun", "_xControl is null, device: " + Name);
            }
            catch (Exception exception)
            {
                string message = "exception: " + exception.Message + ", device: " + Name;
                Tracing.WriteLine(Tracing.Severity.Error, "Device.StopRun", message);
                // Disposes on failure, exactly as StartRun does.
                Dispose();
            }

            return false;
        }



        /// <summary>
        /// Passes the run parameters to the controller's PrepareForRun and returns its result as a
        /// bool. Failure handling is the same as in Initialize.
        /// </summary>
        public bool PrepareForRun(
            string rawFileName,
            string methodFileName,
            string sequenceFileName,
            int sampleRowNumber,
            StartMode idStartMode,
            string vial,
            double injectionVolume,
            RunOptions idRunFlags)
        {
            // Empty strings are changed to null, and null stays null, so the controller never
            // receives an empty string for the four text arguments.
            string safeRawFileName = null;
            if (!string.IsNullOrEmpty(rawFileName))
            {
                safeRawFileName = rawFileName;
            }

            string safeMethodFileName = null;
            if (!string.IsNullOrEmpty(methodFileName))
            {
                safeMethodFileName = methodFileName;
            }

            string safeSequenceFileName = null;
            if (!string.IsNullOrEmpty(sequenceFileName))
            {
                safeSequenceFileName = sequenceFileName;
            }

            string safeVial = null;
            if (!string.IsNullOrEmpty(vial))
            {
                safeVial = vial;
            }

            try
            {
                if (_xControl != null)
                {
                    lock (_xControl)
                    {
                        // InvokeMember binds positionally, so this order must match the parameter
                        // order of the controller's PrepareForRun.
                        object[] oParams = new object[] {
                            safeRawFileName,
                            safeMethodFileName,
                            safeSequenceFileName,
                            sampleRowNumber,
                            idStartMode,
                            safeVial,
                            injectionVolume,
                            idRunFlags};
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.PrepareForRun", "Call device: " + Name);
                        object returnCOMValue = _virtualControllerType.InvokeMember(
                            "PrepareForRun",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            CultureInfo.InvariantCulture
                        );
                        Tracing.WriteLine(Tracing.Severity.Trace,
                            "Device.PrepareForRun", "Return from call of device: " + Name);

                        // Converts the result with the same rules as the other run calls.
                        return GetBooleanFromComValue(returnCOMValue);
                    }
                }

                Tracing.WriteLine(Tracing.Severity.Error, "Device.PrepareForRun", "_xControl is null, device: " + Name);
            }
            catch (Exception exception)
            {
                string message = "exception: " + exception.Message + ", device: " + Name;
                Tracing.WriteLine(Tracing.Severity.Error, "Device.PrepareForRun", message);
                Dispose();
            }

            return false;
        }



        /// <summary>
        /// Does not contact the controller; it always reports success.
        /// </summary>
        public bool Lock()
        {
            return true;
        }



        /// <summary>
        /// Does not contact the controller; it always reports success.
        /// </summary>
        public bool Unlock()
        {
            return true;
        }



        /// <summary>
        /// Ask if the instrument has stopped.
        /// </summary>
        public bool InstrumentHasStopped(DeviceType deviceType)
        {
            // Unlike the run calls, an exception here is only traced and does not dispose the
            // device.
            try
            {
                if (_xControl != null)
                {
                    lock (_xControl)
                    {
                        // The device type is passed as the single argument to the controller's
                        // InstrumentHasStopped.
                        object[] oParams = new object[] { deviceType };

                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.InstrumentHasStopped", "Call device: " + Name);
                        object returnCOMValue = _virtualControllerType.InvokeMember(
                            "InstrumentHasStopped",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            CultureInfo.InvariantCulture
                        );
                        Tracing.WriteLine(Tracing.Severity.Trace,
                            "Device.InstrumentHasStopped", "Return from call of device: " + Name);

                        // Converts the reply with the same rules as the run calls.
                        return GetBooleanFromComValue(returnCOMValue);
                    }
                }
                Tracing.WriteLine(Tracing.Severity.Error,
                    "Device.InstrumentHasStopped", "_xControl is null, device: " + Name);
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "Device.InstrumentHasStopped", exception.Message);
            }

            // A detached device and a failed call both report true, meaning stopped.
            return true;
        }



        /// <summary>
        /// Validate the method parameters.
        /// </summary>
        public string ValidateMethod2(
            string deviceName,
            string sequenceFileName,
            string methodFileName,
            int sampleRowNumber,
            out bool isStorageFound)
        {
            // The empty string is the result for every early exit and failure path.
            string message = string.Empty;
            isStorageFound = false;

            // Any missing name ends validation with an empty message and no storage found; the
            // method file is not opened.
            if (string.IsNullOrEmpty(sequenceFileName) ||
                string.IsNullOrEmpty(methodFileName) || string.IsNullOrEmpty(deviceName))
            {
                return message;
            }

            Tracing.WriteLine(Tracing.Severity.Trace, "Device.ValidateMethod2", "verify device storage");

            IStorage methodStorage;
            try
            {
                // Opens the method file as a compound file, read-only and denying writers; an
                // exception is treated the same as a null storage.
                OLE32.StgOpenStorage(
                    methodFileName,
                    null,
                    STGM.STGM_SHARE_DENY_WRITE | STGM.STGM_READ,
                    IntPtr.Zero,
                    0,
                    out methodStorage);
            }
            catch (Exception)
            {
                methodStorage = null;
            }

            // A method file that cannot be opened yields an empty message with isStorageFound
            // still false.
            if (methodStorage == null)
            {
                return message;
            }

            try
            {
                try
                {
                    IStorage deviceStorage;
                    try
                    {
                        // Looks for a substorage named after the device; a nested storage can only
                        // be opened with exclusive sharing, hence STGM_SHARE_EXCLUSIVE.
                        methodStorage.OpenStorage(
                            deviceName,
                            null, STGM.STGM_SHARE_EXCLUSIVE | STGM.STGM_READ,
                            null,
                            0,
                            out deviceStorage);
                    }
                    catch (Exception exception)
                    {
                        deviceStorage = null;
                        Tracing.WriteLine(Tracing.Severity.Error, "Device.ValidateMethod2",
                            "device " + Name + " error:" + (exception.InnerException ?? exception).Message);
                    }

                    // No substorage for this device means the method has nothing for it; the
                    // result is an empty message and the controller is not called.
                    if (deviceStorage == null)
                    {
                        return message;
                    }

                    // Only the existence of the substorage matters here; it is released at once
                    // because the controller receives file names, not the storage.
                    isStorageFound = true;
                    if (Marshal.IsComObject(deviceStorage)) Marshal.ReleaseComObject(deviceStorage);
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error,
                        "Device.ValidateMethod2", "device " + Name + " does not support ValidateMethod2, error:" + (exception.InnerException ?? exception).Message);
                }
            }
            finally
            {
                // The method file's storage is released on every path through the block above,
                // including the early return.
                if (Marshal.IsComObject(methodStorage)) Marshal.ReleaseComObject(methodStorage);
            }

            // Reached only when the device substorage was found; the outer catch above traces
            // without returning, so its path also arrives here.
            if (_xControl != null)
            {
                try
                {
                    lock (_xControl)
                    {
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.ValidateMethod2", "call device: " + deviceName);
                        // Arguments are method file, sequence file and row number, in the order
                        // the controller's ValidateMethod2 is invoked with.
                        object[] oParams = new object[] { methodFileName, sequenceFileName, sampleRowNumber };

                        object returnValue = _virtualControllerType.InvokeMember(
                            "ValidateMethod2",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            CultureInfo.InvariantCulture);

                        Tracing.WriteLine(Tracing.Severity.Trace,
                            "Device.ValidateMethod2", "return from call of device: " + deviceName);

                        // The controller's reply is returned as text; callers receive it as the
                        // validation message.
                        return returnValue.ToString();
                    }
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error,
                        "Device.ValidateMethod2", "device " + Name + " does not support ValidateMethod, error:" + (exception.InnerException ?? exception).Message);
                    // Failure yields an empty message but, unlike the run calls, does not dispose
                    // the device.
                    return message;
                }
            }

            Tracing.WriteLine(Tracing.Severity.Trace, "Device.ValidateMethod2", "_xControl is null, device: " + Name);

            // A detached device yields an empty message even when the storage was found.
            return message;
        }


        /// <summary>
        /// Validate the method parameters.
        /// </summary>
        public string ValidateMethod(string methodFileName, string deviceName, out bool isStorageFound)
        {
            // Same storage checks as ValidateMethod2, but here the open device substorage itself
            // is passed to the controller instead of file names.
            string message = string.Empty;
            isStorageFound = false;

            {
                // Without both names nothing is opened and the result is empty with no storage
                // found.
                if (string.IsNullOrEmpty(methodFileName) || string.IsNullOrEmpty(deviceName))
                {
                    return message;
                }

                IStorage methodStorage;
                try
                {
                    // Read-only, deny-write open of the method file; failure is traced and treated
                    // as missing storage.
                    OLE32.StgOpenStorage(
                        methodFileName,
                        null,
                        STGM.STGM_SHARE_DENY_WRITE | STGM.STGM_READ,
                        IntPtr.Zero,
                        0,
                        out methodStorage);
                }
                catch (Exception exception)
                {
                    methodStorage = null;
                    Tracing.WriteLine(Tracing.Severity.Error, "Device.ValidateMethod",
                        "device " + Name + " error:" + (exception.InnerException ?? exception).Message);
                }

                if (methodStorage == null)
                {
                    return message;
                }

                try
                {
                    IStorage deviceStorage;
                    try
                    {
                        // The device substorage must be opened with exclusive sharing, as with any
                        // nested storage.
                        methodStorage.OpenStorage(
                            deviceName,
                            null,
                            STGM.STGM_SHARE_EXCLUSIVE | STGM.STGM_READ,
                            null,
                            0,
                            out deviceStorage);
                    }
                    catch (Exception exception)
                    {
                        deviceStorage = null;
                        Tracing.WriteLine(Tracing.Severity.Error, "Device.ValidateMethod",
                            "device " + Name + " error:" + (exception.InnerException ?? exception).Message);
                    }

                    // A method without a substorage for this device returns an empty message and
                    // isStorageFound stays false.
                    if (deviceStorage == null)
                    {
                        return message;
                    }

                    // Set before the controller call, so a failing or detached controller still
                    // reports that the storage exists.
                    isStorageFound = true;
                    try
                    {
                        if (_xControl != null)
                        {
                            lock (_xControl)
                            {
                                try
                                {
                                    // The open substorage is the single argument to the
                                    // controller's ValidateMethod.
                                    object[] oParams = new object[] { deviceStorage };

                                    Tracing.WriteLine(Tracing.Severity.Trace, "Device.ValidateMethod", "Call device: " + Name);
                                    object returnValue = _virtualControllerType.InvokeMember(
                                        "ValidateMethod",
                                        BindingFlags.InvokeMethod,
                                        null,
                                        _xControl,
                                        oParams,
                                        CultureInfo.InvariantCulture);

                                    Tracing.WriteLine(Tracing.Severity.Trace, "Device.ValidateMethod",
                                        "Return from call of device: " + Name);

                                    // On success the controller's reply, converted to text,
                                    // becomes the returned message.
                                    message = returnValue.ToString();
                                }
                                catch (Exception exception)
                                {
                                    Tracing.WriteLine(Tracing.Severity.Error, "Device.ValidateMethod",
                                        "device " + Name + " does not support ValidateMethod, error:" + (exception.InnerException ?? exception).Message);
                                }
                                finally
                                {
                                    // The substorage is released right after the call, whether it
                                    // succeeded or not.
                                    if (Marshal.IsComObject(deviceStorage)) Marshal.ReleaseComObject(deviceStorage);
                                }

                            }

                            // Returns the message, or an empty string if the call threw.
                            return message;
                        }

                        Tracing.WriteLine(Tracing.Severity.Error,
                            "Device.ValidateMethod2", "_xControl is null, device: " + Name);
                    }
                    catch (Exception exception)
                    {
                        Tracing.WriteLine(Tracing.Severity.Error, "Device.ValidateMethod",
                            "device " + Name + " does not support ValidateMethod, error:" + (exception.InnerException ?? exception).Message);
                    }
                }
                finally
                {
                    // Released last, after the substorage, on every path past the open.
                    if (Marshal.IsComObject(methodStorage)) Marshal.ReleaseComObject(methodStorage);
                }
            }

            // Reached when the controller is detached or throws outside the inner block; the
            // message is still empty.
            return message;
        }



        /// <summary>
        /// Change the device operating mode.
        /// </summary>
        public bool ChangeOperatingMode(DeviceOperatingMode idOperatingMode)
        {
            try
            {
                if (_xControl != null)
                {
                    lock (_xControl)
                    {
                        // The requested mode is the single argument to the controller's
                        // ChangeOperatingMode.
                        object[] oParams = new object[] { idOperatingMode };

                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.ChangeOperatingMode", "Call device: " + Name);
                        object returnCOMValue = _virtualControllerType.InvokeMember(
                            "ChangeOperatingMode",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            CultureInfo.InvariantCulture
                        );
                        Tracing.WriteLine(Tracing.Severity.Trace,
                            "Device.ChangeOperatingMode", "Return from call of device: " + Name);

                        // The raw reply is traced before conversion, so the trace shows what the
                        // controller actually returned.
                        if (returnCOMValue != null)
                        {
                            Tracing.WriteLine(
                                Tracing.Severity.Trace,
                                "Device.ChangeOperatingMode",
                                "return from device = " + returnCOMValue);
                        }
                        // Converts the reply: "True" or an integer 1 counts as success.
                        return GetBooleanFromComValue(returnCOMValue);
                    }
                }

                Tracing.WriteLine(Tracing.Severity.Error, "Device.ChangeOperatingMode", "_xControl is null, device: " + Name);
            }
            catch (System.Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error,
                    "Device.ChangeOperatingMode", "device " + Name + " error:" + (exception.InnerException ?? exception).Message);
                // A failed mode change disposes the device, as the run calls do.
                Dispose();
            }

            return false;
        }



        /// <summary>
        /// Read the device barcode.
        /// </summary>
        public BarcodeStatus ReadBarcode(string vial, out string barcode)
        {
            // Assigned first so the out parameter is empty on every failure path.
            barcode = string.Empty;

            try
            {
                if (_xControl != null)
                {
                    lock (_xControl)
                    {
                        // The second slot is a placeholder the controller fills in for its out
                        // parameter.
                        object[] oParams = new object[2] { vial, string.Empty };

                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.ReadBarcode", "Call device: " + Name);

                        // Marking only the second argument as by-reference makes InvokeMember copy
                        // the controller's written value back into oParams[1].
                        ParameterModifier parameterModifier = new ParameterModifier(2);
                        parameterModifier[0] = false;
                        parameterModifier[1] = true;

                        object returnCOMValue = _virtualControllerType.InvokeMember(
                            "ReadBarcode",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            new ParameterModifier[]{parameterModifier},
                            CultureInfo.InvariantCulture,
                            null
                        );
                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.ReadBarcode", "Return from call of device: " + Name);

                        // Enum.IsDefined throws for a null value or one whose integral type
                        // differs from the enum's; the outer catch then yields Failed.
                        if (!Enum.IsDefined(typeof(BarcodeStatus), returnCOMValue))
                        {
                            return BarcodeStatus.Failed;
                        }
                        else
                        {
                            try
                            {
                                // A null reply becomes an empty string; a non-string value makes
                                // the cast throw, which the catch also turns into an empty string.
                                barcode = (oParams[1] == null) ? string.Empty : (string)oParams[1];
                            }
                            catch (Exception)
                            {
                                barcode = string.Empty;
                            }

                            // The status is returned even when the barcode came back empty.
                            return (BarcodeStatus)returnCOMValue;
                        }
                    }
                }

                Tracing.WriteLine(Tracing.Severity.Trace, "Device.ReadBarcode", "_xControl is null, device: " + Name);
            }
            catch (System.Exception exception)
            {
                Tracing.WriteLine(Tracing.Severity.Error,
                    "Device.ReadBarcode", "device " + Name + " error:" + (exception.InnerException ?? exception).Message);
            }

            // Reached when detached or after an exception; failures here do not dispose the
            // device.
            return BarcodeStatus.Failed;
        }



        /// <summary>
        /// Applications can call this method to communicate events to the device object.
        /// The device object can then use the information as necessary.
        /// </summary>
        public void NotificationEvent(DeviceNotify idNotify)
        {
            try
            {
                if (_xControl != null)
                {
                    lock (_xControl)
                    {
                        // The notification code is narrowed to a 16-bit integer before being
                        // passed to the controller's NotificationEvent.
                        object[] oParams = new object[1] {(short)idNotify};

                        Tracing.WriteLine(Tracing.Severity.Trace, "Device.NotificationEvent", "Call device: " + Name);
                        _virtualControllerType.InvokeMember(
                            "NotificationEvent",
                            BindingFlags.InvokeMethod,
                            null,
                            _xControl,
                            oParams,
                            CultureInfo.InvariantCulture
                        );
                        Tracing.WriteLine(Tracing.Severity.Trace,
                            "Device.NotificationEvent", "Return from call of device: " + Name);
                    }

                    // Returns after a successful call so the detached trace below runs only
                    // without a controller.
                    return;
                }

                Tracing.WriteLine(Tracing.Severity.Error, "Device.NotificationEvent", "_xControl is null, device: " + Name);
            }
            catch (System.Exception exception)
            {
                // A failed notification is only traced; the device is not disposed.
                Tracing.WriteLine(Tracing.Severity.Error,
                    "Device.NotificationEvent", "device " + Name + " error:" + (exception.InnerException ?? exception).Message);
            }
        }

        #endregion



        #region "protected"

        /// <summary>
        /// Dispose the object if desired.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            // The sinks are released before the controller they are attached to, and each field is
            // set to null so that repeated calls skip it.
            if (_messageSink != null)
            {
                _messageSink.Dispose();
                _messageSink = null;
            }

            if (_eventSink != null)
            {
                _eventSink.Dispose();
                _eventSink = null;
            }

            if (_xControl != null)
            {
                try
                {
                    // A COM object has its runtime-callable-wrapper reference released; any other
                    // object is disposed if it implements IDisposable.
                    if (Marshal.IsComObject(_xControl)) Marshal.ReleaseComObject(_xControl); else (_xControl as IDisposable)?.Dispose();
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "Device.Dispose",
                        "device " + Name + " error:" + (exception.InnerException ?? exception).Message);
                }
                finally
                {
                    // Cleared even if the release throws, so IsDetached becomes true on every
                    // path.
                    _xControl = null;
                }
            }
        }

        #endregion "protected"



        #region Event Handlers

        // Device Event handlers.


        private void OnSinkSendEvents(int events)
        {
            // Runs on the thread of the sink callback. An exception from one subscriber stops the
            // rest of the invocation list and is traced as a warning.
            if (OnSendEvents != null)
            {
                try
                {
                    SendEventsArgs eventArgs = new SendEventsArgs(events);
                    OnSendEvents(this, eventArgs);
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Warning, "Device.OnSinkSendEvents", exception.Message);
                }
            }
        }



        /// <summary>
        /// Synchronous like OnSinkSendEvents, adding the message text to the arguments.
        /// </summary>
        private void OnSinkSendEventWithMsg(int events, string message)
        {
            if (OnSendEventWithMessage != null)
            {
                try
                {
                    SendEventWithMessageArgs eventArgs = new SendEventWithMessageArgs(events, message);
                    OnSendEventWithMessage(this, eventArgs);
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Warning, "Device.OnSinkSendEventWithMsg", exception.Message);
                }
            }
        }



        /// <summary>
        /// Synchronous like OnSinkSendEvents, passing both integer parameters through unchanged.
        /// </summary>
        private void OnSinkSendEventWithParms(int events, int parameter1, int parameter2)
        {
            if (OnSendEventWithParams != null)
            {
                try
                {
                    SendEventWithParamsArgs eventArgs = new SendEventWithParamsArgs(events, parameter1, parameter2);
                    OnSendEventWithParams(this, eventArgs);
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Warning, "Device.OnSinkSendEventWithParms", exception.Message);
                }
            }
        }



        /// <summary>
        /// Synchronous like OnSinkSendEvents, combining the two parameters and the message.
        /// </summary>
        private void OnSinkSendEventParmsAndMsg(int events, int parameter1, int parameter2, string message)
        {
            if (OnSendEventWithParamsAndMessage != null)
            {
                try
                {
                    SendEventWithParamsAndMessageArgs eventArgs =
                        new SendEventWithParamsAndMessageArgs(events, parameter1, parameter2, message);
                    OnSendEventWithParamsAndMessage(this, eventArgs);
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Warning,
                        "Device.OnSinkSendEventParmsAndMsg", exception.Message);
                }
            }
        }



        /// <summary>
        /// Forwards a controller message asynchronously, so the controller is not held up by slow
        /// subscribers.
        /// </summary>
        private void OnSinkSendMessage(int errorCode, string message, int flags, int sequenceNumber, int messageTime)
        {
            if (OnSendMessage != null)
            {
                try
                {
                    SendMessageArgs eventArgs =
                        new SendMessageArgs(errorCode, message, flags, sequenceNumber, messageTime);
                    // Traced before dispatch, so the message is recorded even if no handler runs.
                    Tracing.WriteLine(Tracing.Severity.Trace,
                        "Device.OnSinkSendMessage", "received message: " + message);
                    // BeginInvoke runs the subscriber on a thread-pool thread, so the controller's
                    // callback returns without waiting for the handler. BeginInvoke only accepts a
                    // delegate with a single target, so each subscriber is invoked separately.
                    BeginInvokeEach(OnSendMessage, eventArgs);
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Warning, "Device.OnSinkSendMessage", exception.Message);
                }
            }
        }



        /// <summary>
        /// Runs each subscriber on a thread-pool thread. BeginInvoke only accepts a delegate with a
        /// single target, so each one is invoked separately.
        /// </summary>
        private void BeginInvokeEach<TArgs>(EventHandler<TArgs> handlers, TArgs eventArgs)
        {
            // Splits the multicast delegate into its single-target delegates, as BeginInvoke
            // needs.
            foreach (EventHandler<TArgs> handler in handlers.GetInvocationList())
            {
                // Queues each handler with no completion callback or state; the method returns
                // without waiting.
                handler.BeginInvoke(this, eventArgs, null, null);
            }
        }

        /// <summary>
        /// The only handler that checks the controller and takes its lock, so dispatching error
        /// records is serialized with calls into the controller.
        /// </summary>
        private void OnSinkAddErrorRecords(string xmlRecords)
        {
            if (_xControl != null)
            {
                lock (_xControl)
                {
                    if (OnAddErrorRecords != null)
                    {
                        try
                        {
                            AddErrorRecordsArgs eventArgs = new AddErrorRecordsArgs(xmlRecords);
                            // This is asynchronous, each subscriber invoked separately as in
                            // OnSinkSendMessage. Records arriving after the controller has
                            // been released are dropped, because _xControl is then null.
                            BeginInvokeEach(OnAddErrorRecords, eventArgs);
                        }
                        catch (Exception exception)
                        {
                            Tracing.WriteLine(Tracing.Severity.Warning,
                                "Device.OnSinkAddErrorRecords", exception.Message);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Forwards a barcode and its flags asynchronously, in the same way as OnSinkSendMessage.
        /// </summary>
        private void OnSinkGiveBarcode(string barcode, int flags)
        {
            if (OnGiveBarcode != null)
            {
                try
                {
                    GiveBarcodeArgs eventArgs = new GiveBarcodeArgs(barcode, flags);
                    // This is asynchronous, so as in OnSinkSendMessage each subscriber is
                    // invoked separately.
                    BeginInvokeEach(OnGiveBarcode, eventArgs);
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Warning, "Device.OnSinkGiveBarcode", exception.Message);
                }
            }
        }


        #endregion



        #region IDisposable implementation

        /// <summary>
        /// Dispose this instance.
        /// </summary>
        public void Dispose()
        {
            // Releases the sinks and the controller now.
            Dispose(true);
            // Finalization is suppressed because nothing is left for ~Device to release.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Obtains a lifetime service object to control the lifetime policy for this instance.
        /// For background please see: http://www.microsoft.com/msj/0399/remoting.aspx
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            //Here we return null which indicates to the client
            //of this MarshalByRefObject that responsibility for
            //lifetime of this instance rests with the client
            //    and no lease will be requested.
            //
            //Note: before doing this make sure the client DOES maintain 
            //the reference (pointer) to this object, because otherwise 
            //GC can collect it, causing unpredicted results when accessing 
            //this object
            return null;
        }

        #endregion



        #region Private methods

        /// <summary>
        /// Gets a Boolean value from the specified COM value.
        /// </summary>
        static private bool GetBooleanFromComValue(object value)
        {
            // TryParse sets this to false on failure, so a reply that parses as neither bool nor
            // integer gives false.
            bool returnValue;
            // Accepts "True" or "False" in any letter case, as produced by a boxed bool's
            // ToString.
            bool isBool = bool.TryParse(value.ToString(), out returnValue);
            if (!isBool)
            {
                int returnIntValue;
                if (int.TryParse(value.ToString(), out returnIntValue))
                {
                    // Only exactly 1 counts as true: 1 gives true, while 0, -1 and 2 give false.
                    returnValue = returnIntValue == 1;
                }
            }
            return returnValue;
        }

        #endregion
    }
}
