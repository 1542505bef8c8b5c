// Stand-in for an instrument's virtual device driver, a COM object on Windows that controls the
// hardware: a host, so this plain managed class stands in for it, found by its ProgID
// (stubs/ComActivation). It is driven as 028's Device drives a driver and steps through its
// states: NotReady until initialized, Initializing, Ready (ready for a method), Downloading its
// method section, Ready (ready for the run), WaitingForContactClosure (a subordinate device) or
// Running for the method's run time, PostRun, Ready. Each change of state is an event to the
// IVirEvent sinks; a refused command is a message to the IVirMessage sinks and an error record.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Xml.Linq;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Devices;
using BrimerelFisher.Foundation.Devices.COM;
using Microsoft.Win32;

namespace InstrumentStandIn
{
    [ProgId("StandIn.Instrument")]
    public class StandInInstrument : IConnectionPointContainer, IDisposable
    {
        /// <summary>
        /// Where a device is installed with its driver's ProgIDs (027's Devices key).
        /// </summary>
        private const string DevicesKey = @"Software\Finnigan\Xcalibur\Devices";

        /// <summary>
        /// Where a device's settings are while its driver is created (027's Devices key too, as 028 reads it).
        /// </summary>
        internal const string SettingsKey = @"Software\Finnigan\Xcalibur\Devices\{0}\Settings";

        /// <summary>
        /// The message flag of an error and the error code of a refused command.
        /// </summary>
        internal const int MessageError = 1;

        internal const int RefusedCommand = 1;

        private static readonly TimeSpan InitializeTime = TimeSpan.FromSeconds(0.5);

        private static readonly TimeSpan DownloadTime = TimeSpan.FromSeconds(0.2);

        private static readonly TimeSpan PostRunTime = TimeSpan.FromSeconds(0.5);

        /// <summary>
        /// The contact closure wire between the devices of this process: the start device closes
        /// it when its run starts.
        /// </summary>
        private static event Action ContactClosure;

        private readonly object _lock = new object();

        private readonly ConnectionPoint<IVirEvent> _events;

        private readonly ConnectionPoint<IVirMessage> _messages;

        private DeviceStatus _status = DeviceStatus.NotReady;

        private Timer _timer;

        private int _step;

        private bool _isPrepared;

        private StartMode _startMode;

        private TimeSpan _runTime;

        private int _messageNumber;

        public StandInInstrument()
        {
            var progId = (ProgIdAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ProgIdAttribute));
            DeviceName = FindDevice(progId.Value, "VirtualDeviceProgId") ?? progId.Value;
            _events = new ConnectionPoint<IVirEvent>(this);
            _messages = new ConnectionPoint<IVirMessage>(this);
        }

        /// <summary>
        /// The installed device whose VirtualDeviceProgId is this class's ProgID.
        /// </summary>
        public string DeviceName { get; private set; }

        public DeviceStatus GetStatus()
        {
            lock (_lock)
            {
                return _status;
            }
        }

        public bool Initialize()
        {
            if (IsBusy)
            {
                return Refuse("Initialize: the device is " + GetStatus());
            }
            Change(DeviceStatus.Initializing, InitializeTime, DeviceStatus.Ready);
            return true;
        }

        /// <summary>
        /// Takes the run's start mode and, unless the method is unchanged, the run time of the
        /// device's section of the method file.
        /// </summary>
        public virtual bool PrepareForRun(string rawFileName, string methodFileName, string sequenceFileName, int sampleRowNumber,
            StartMode startMode, string vial, double injectionVolume, RunOptions runOptions)
        {
            if (GetStatus() != DeviceStatus.Ready)
            {
                return Refuse("PrepareForRun: the device is " + GetStatus());
            }
            if ((runOptions & RunOptions.DoNotSendMethod) == 0 || _runTime == TimeSpan.Zero)
            {
                TimeSpan runTime;
                string refusal = ReadMethod(methodFileName, out runTime);
                if (refusal.Length != 0)
                {
                    return Refuse(refusal);
                }
                _runTime = runTime;
            }
            _startMode = startMode;
            _isPrepared = true;
            Change(DeviceStatus.Downloading, DownloadTime, DeviceStatus.Ready);
            return true;
        }

        /// <summary>
        /// A subordinate device waits for the contact closure; the start device runs and closes it.
        /// </summary>
        public bool StartRun()
        {
            if (!_isPrepared || GetStatus() != DeviceStatus.Ready)
            {
                return Refuse("StartRun: the device is " + GetStatus() + (_isPrepared ? string.Empty : " and not prepared for a run"));
            }
            _isPrepared = false;
            if (_startMode == StartMode.Subordinate)
            {
                Change(DeviceStatus.WaitingForContactClosure, TimeSpan.Zero, DeviceStatus.WaitingForContactClosure);
                ContactClosure += OnContactClosure;
            }
            else
            {
                Change(DeviceStatus.Running, _runTime, DeviceStatus.PostRun);
                ContactClosure?.Invoke();
            }
            return true;
        }

        public bool StopRun()
        {
            ContactClosure -= OnContactClosure;
            _isPrepared = false;
            if (IsBusy)
            {
                Change(DeviceStatus.PostRun, PostRunTime, DeviceStatus.Ready);
            }
            return true;
        }

        /// <summary>
        /// Another device of the run has stopped: this one runs on to its own end.
        /// </summary>
        public bool InstrumentHasStopped(DeviceType deviceType)
        {
            return true;
        }

        /// <summary>
        /// The acquisition service's notifications change nothing here.
        /// </summary>
        public void NotificationEvent(short notification)
        {
        }

        /// <summary>
        /// Empty when the method file holds a section for this device with a positive run time,
        /// else why not.
        /// </summary>
        public string ValidateMethod2(string methodFileName, string sequenceFileName, int sampleRowNumber)
        {
            TimeSpan runTime;
            return ReadMethod(methodFileName, out runTime);
        }

        /// <summary>
        /// Throws on a mode that is not a device operating mode; false while a run is on.
        /// </summary>
        public bool ChangeOperatingMode(DeviceOperatingMode mode)
        {
            DeviceStatus status;
            switch (mode)
            {
                case DeviceOperatingMode.On:
                case DeviceOperatingMode.Ready:
                    status = DeviceStatus.Ready;
                    break;
                case DeviceOperatingMode.Off:
                    status = DeviceStatus.Off;
                    break;
                case DeviceOperatingMode.Standby:
                    status = DeviceStatus.Standby;
                    break;
                case DeviceOperatingMode.SilentNotReady:
                    status = DeviceStatus.NotReady;
                    break;
                default:
                    Refuse("ChangeOperatingMode: no operating mode " + mode);
                    throw new ArgumentOutOfRangeException("mode", mode, "No such operating mode");
            }
            if (IsBusy)
            {
                return Refuse("ChangeOperatingMode: the device is " + GetStatus());
            }
            Change(status, TimeSpan.Zero, status);
            return true;
        }

        /// <summary>
        /// This device has no barcode reader.
        /// </summary>
        public virtual BarcodeStatus ReadBarcode(string vial, ref string barcode)
        {
            barcode = string.Empty;
            return BarcodeStatus.NoData;
        }

        public void Dispose()
        {
            ContactClosure -= OnContactClosure;
            lock (_lock)
            {
                _step++;
                _timer?.Dispose();
                _timer = null;
            }
        }

        void IConnectionPointContainer.FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = riid == _events.Iid ? _events : riid == _messages.Iid ? (IConnectionPoint)_messages : null;
        }

        void IConnectionPointContainer.EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The device's settings key, null when it has none.
        /// </summary>
        protected RegistryKey OpenSettings()
        {
            return Registry.LocalMachine.OpenSubKey(string.Format(CultureInfo.InvariantCulture, SettingsKey, DeviceName));
        }

        protected void SendBarcode(string barcode, BarcodeStatus status)
        {
            _messages.Raise(sink => sink.VIGiveBarcode(barcode, (int)status));
        }

        /// <summary>
        /// Tells the sinks why a command is refused; always false.
        /// </summary>
        protected bool Refuse(string reason)
        {
            int number = Interlocked.Increment(ref _messageNumber);
            _messages.Raise(sink => sink.VISendMessage(RefusedCommand, DeviceName + ": " + reason, MessageError, number, Environment.TickCount));
            var record = new XElement("InstrumentErrorCollection",
                new XElement("InstrumentErrorRecord",
                    new XElement("DateTime", DateTime.Now.ToOADate().ToString(CultureInfo.InvariantCulture)),
                    new XElement("ComputerName", Environment.MachineName),
                    new XElement("InstrumentName", DeviceName),
                    new XElement("ErrorCode", RefusedCommand),
                    new XElement("DeviceVIState", (int)GetStatus()),
                    new XElement("ErrorString", reason)));
            _events.Raise(sink => sink.VIAddErrorRecords(record.ToString()));
            return false;
        }

        /// <summary>
        /// The first installed device whose value names this ProgID.
        /// </summary>
        internal static string FindDevice(string progId, string valueName)
        {
            using (RegistryKey devices = Registry.LocalMachine.OpenSubKey(DevicesKey))
            {
                return devices?.GetSubKeyNames().FirstOrDefault(name =>
                {
                    using (RegistryKey device = devices.OpenSubKey(name))
                    {
                        return string.Equals(device?.GetValue(valueName) as string, progId, StringComparison.OrdinalIgnoreCase);
                    }
                });
            }
        }

        private bool IsBusy
        {
            get
            {
                DeviceStatus status = GetStatus();
                return status == DeviceStatus.Initializing || status == DeviceStatus.Downloading || status == DeviceStatus.WaitingForContactClosure ||
                       status == DeviceStatus.Running || status == DeviceStatus.PostRun;
            }
        }

        /// <summary>
        /// Reads the run time (minutes, "RunTime=" in the text of the device's section) from the
        /// method file; the reason why not, or empty.
        /// </summary>
        private string ReadMethod(string methodFileName, out TimeSpan runTime)
        {
            runTime = TimeSpan.Zero;
            try
            {
                using (ZipArchive method = ZipFile.OpenRead(methodFileName))
                {
                    ZipArchiveEntry section = method.Entries.FirstOrDefault(entry =>
                        string.Equals(entry.FullName, DeviceName + "/Text", StringComparison.OrdinalIgnoreCase));
                    if (section == null)
                    {
                        return "The method has no section for " + DeviceName;
                    }
                    using (var reader = new StreamReader(section.Open()))
                    {
                        string line;
                        double minutes;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.StartsWith("RunTime=", StringComparison.OrdinalIgnoreCase) &&
                                double.TryParse(line.Substring(8), NumberStyles.Float, CultureInfo.InvariantCulture, out minutes) && 0 < minutes)
                            {
                                runTime = TimeSpan.FromMinutes(minutes);
                                return string.Empty;
                            }
                        }
                    }
                    return "The method section of " + DeviceName + " has no run time";
                }
            }
            catch (Exception exception) when (exception is IOException || exception is InvalidDataException ||
                                              exception is UnauthorizedAccessException || exception is ArgumentException)
            {
                return "The method cannot be read: " + exception.Message;
            }
        }

        private void OnContactClosure()
        {
            ContactClosure -= OnContactClosure;
            Change(DeviceStatus.Running, _runTime, DeviceStatus.PostRun, () => _status == DeviceStatus.WaitingForContactClosure);
        }

        /// <summary>
        /// Enters the status, if the condition holds, and, after the time, the next one (after
        /// PostRun, Ready).
        /// </summary>
        private void Change(DeviceStatus status, TimeSpan time, DeviceStatus next, Func<bool> condition = null)
        {
            lock (_lock)
            {
                if (condition != null && !condition())
                {
                    return;
                }
                int step = ++_step;
                _status = status;
                _timer?.Dispose();
                _timer = time <= TimeSpan.Zero ? null : new Timer(_ =>
                    Change(next, next == DeviceStatus.PostRun ? PostRunTime : TimeSpan.Zero, DeviceStatus.Ready, () => step == _step),
                    null, time, Timeout.InfiniteTimeSpan);
            }
            _events.Raise(sink => sink.VISendEvents((int)status));
        }
    }
}
