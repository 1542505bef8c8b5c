using System;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// States of an instrument's run state machine, from loading a sequence through the devices'
    /// run to the post-run operating mode, and the states the legacy server reports. Sent by
    /// name between processes (Enum.Parse on receipt), so members are not renamed.
    /// </summary>
    public enum RunState
    {
        Unknown,
        None,
        Inactive,
        Idle,
        NoDevices,
        Error,
        Disposed,
        Off,
        Load,
        Loading,
        Backlog,
        Initialize,
        Initializing,
        WaitInitialize,
        HardwareChecking,
        DevicesStarting,
        ReadyToDownload,
        SendMethod,
        Downloading,
        WaitMethodReady,
        PreSequenceOperatingState,
        RunPreAcquisitionProgram,
        PreAcquisitionProgram,
        WaitPreAcquisitionProgram,
        ReadBarCode,
        WaitBarCode,
        WaitingForBarcode,
        WaitBarCodeError,
        BarcodePause,
        BarcodeDeviceError,
        PrepForRun,
        WaitForPrepForRun,
        DevicesPreRunPreparing,
        DevicesPreparingToRerun,
        DevicesReRunPreparing,
        RunPrepared,
        Ready,
        WaitReady,
        ArmWaiting,
        Start,
        WaitStart,
        WaitForStartRun,
        WaitStartMaster,
        WaitStartSlaves,
        WaitContactClosure,
        ControlDevicesStarted,
        DevicesReRunning,
        DevicesRunning,
        Acquire,
        WaitMethodRun,
        StopPending,
        Abort,
        Aborting,
        RunCompleted,
        DevicesRunFinished,
        PostRun,
        WritePreviousComplete,
        StartPostAcquisitionProgram,
        PostAcquisitionProgram,
        WaitPostAcquisitionProgram,
        AnalyticalProgramRunning,
        AnalyticalProgramRunningPending,
        PostSequenceOperatingState,
        Complete,
        Done
    }

    /// <summary>
    /// A run state with its display alias and the sequence and sample it concerns; the serialized
    /// form is DataContractRunStateInfo.
    /// </summary>
    [Serializable]
    public class RunStateInfo : RunInfo
    {
        public RunStateInfo(RunState runState, string runStateAlias)
            : this(runState, runStateAlias, Guid.Empty, Guid.Empty)
        {
        }

        public RunStateInfo(RunState runState, string runStateAlias, Guid sequenceId, Guid sampleId)
        {
            RunState = runState;
            RunStateAlias = runStateAlias;
            SequenceId = sequenceId;
            SampleId = sampleId;
        }

        public RunState RunState { get; private set; }

        /// <summary>
        /// Text shown for the state instead of its name; null when the state's own text applies.
        /// </summary>
        public string RunStateAlias { get; private set; }

        /// <summary>
        /// Rebuilds the run state from SerializedWcfDataContract's text; null for null or empty
        /// text.
        /// </summary>
        public static RunStateInfo Create(string serializedWcfDataContract)
        {
            if (string.IsNullOrEmpty(serializedWcfDataContract))
            {
                return null;
            }
            var dc = DataContractSerializationHelper.FromXml<DataContractRunStateInfo>(serializedWcfDataContract);
            return new RunStateInfo(dc.RunState, dc.RunStateAlias, dc.SequenceId, dc.SampleId);
        }

        public string SerializedWcfDataContract
        {
            get
            {
                return DataContractSerializationHelper.ToXml(new DataContractRunStateInfo
                {
                    RunState = RunState,
                    RunStateAlias = RunStateAlias,
                    SequenceId = SequenceId,
                    SampleId = SampleId
                });
            }
        }
    }
}
