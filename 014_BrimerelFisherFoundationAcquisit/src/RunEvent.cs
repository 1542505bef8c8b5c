using System;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Things that happen during a run that clients are told about. Sent by name between
    /// processes (Enum.Parse on receipt), so members are not renamed.
    /// </summary>
    public enum RunEvent
    {
        Notification,
        Reset,
        Exception,
        SequenceAdded,
        SequenceQueued,
        SequenceStart,
        SequenceComplete,
        SequenceCancel,
        SequenceClosed,
        SequencePaused,
        SequenceErrors,
        RequestsFinished,
        Start,
        Starting,
        Started,
        SampleStart,
        SampleStarted,
        ControlDevicesStarted,
        DevicesStatusChanged,
        OperatingModeChanged,
        DirectControl,
        DirectControlCancelled,
        RunCompleted,
        RunAborted,
        RunFailed,
        RunWarning,
        AcquisitionCancelled,
        FailedToStart,
        NoDevices,
        InvalidDevice,
        DeviceDetached,
        DeviceFailed,
        DeviceCommandFail,
        DeviceInitializeFailed,
        DeviceModeChangeFailed,
        DeviceRunPrepareFailed,
        DeviceStartRunFailed,
        DeviceStopRunFailed,
        InitializeFailure,
        PrepareForRunFailed,
        MethodFailed,
        MethodValidationFail,
        MethodCheckingCommunicationError,
        MissingInstrumentMethod,
        InvalidInstrumentMethod,
        InstrumentMethodFail,
        InstrumentMethodFileMissing,
        ProcessingMethodNotFound,
        StoreSaveSampleMethodsFailed,
        InvalidPath,
        InvalidVial,
        InvalidInjectionVial,
        InvalidInjectionVolume,
        BarcodeError,
        RawFileAccessError,
        RawFileInvalid,
        DiskSpaceLow,
        PreAcquisitionProgramStopped,
        PostAcquisitionProgramStopped
    }

    /// <summary>
    /// What a run state and a run event have in common: the sequence and sample they concern.
    /// </summary>
    [Serializable]
    public abstract class RunInfo
    {
        public Guid SequenceId { get; protected set; }

        public Guid SampleId { get; protected set; }
    }

    /// <summary>
    /// A run event with the sequence and sample it concerns, the devices that failed and the
    /// instrument's own message, if any.
    /// </summary>
    [Serializable]
    public class RunEventInfo : RunInfo
    {
        public RunEventInfo(RunEvent runEvent, bool isError, Guid sequenceId, Guid sampleId, string[] failedDeviceNames)
            : this(runEvent, isError, sequenceId, sampleId, failedDeviceNames, null)
        {
        }

        public RunEventInfo(RunEvent runEvent, bool isError, Guid sequenceId, Guid sampleId, string[] failedDeviceNames, InstrumentMessage instrumentMessage)
        {
            RunEvent = runEvent;
            IsError = isError;
            SequenceId = sequenceId;
            SampleId = sampleId;
            FailedDeviceNames = failedDeviceNames ?? new string[0];
            InstrumentMessage = instrumentMessage;
        }

        public RunEvent RunEvent { get; private set; }

        public bool IsError { get; private set; }

        public string[] FailedDeviceNames { get; private set; }

        /// <summary>
        /// The message an instrument sent with the event; null when none.
        /// </summary>
        public InstrumentMessage InstrumentMessage { get; private set; }
    }

    /// <summary>
    /// A message an instrument (device) sent: its error code and text, flags, sequence number and
    /// time, with a severity.
    /// </summary>
    [Serializable]
    public class InstrumentMessage
    {
        public InstrumentMessage(bool isInstrumentError, int errorCode, string message, int flags, int sequenceNumber, int messageTime)
            : this(isInstrumentError, InstrumentMessageSeverityLevel.NotSpecified, errorCode, message, flags, sequenceNumber, messageTime, string.Empty)
        {
        }

        public InstrumentMessage(bool isInstrumentError, InstrumentMessageSeverityLevel severityLevel, int errorCode, string message,
            int flags, int sequenceNumber, int messageTime, string additionalInformationInJson)
        {
            IsInstrumentError = isInstrumentError;
            SeverityLevel = severityLevel;
            ErrorCode = errorCode;
            Message = message;
            Flags = flags;
            SequenceNumber = sequenceNumber;
            MessageTime = messageTime;
            AdditionalInformationInJson = additionalInformationInJson;
        }

        public bool IsInstrumentError { get; private set; }

        public InstrumentMessageSeverityLevel SeverityLevel { get; private set; }

        public int ErrorCode { get; private set; }

        public string Message { get; set; }

        public int Flags { get; private set; }

        public int SequenceNumber { get; private set; }

        public int MessageTime { get; private set; }

        public string AdditionalInformationInJson { get; private set; }
    }
}
