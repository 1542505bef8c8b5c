namespace BrimerelFisher.Foundation.Enterprise.Client {
    /// <summary>
    /// Represents the names of all methods supported by <see cref="BrimerelFisher.Foundation.Acquisition.IAcquisition"/>.
    /// </summary>
    internal enum LegacyIAcquisitionMethod {

        /// <summary>
        /// Default value, undefined method.
        /// </summary>
        None,
        /// <summary>
        /// Returns the latest state information of the sequences that have been submitted to the Data Acquisition System.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.GetSequenceQueue"/> for more details.
        /// </summary>
        GetSequenceQueue,

        /// <summary>
        /// Returns the latest status of a sequence. <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.GetSequenceStatus"/> for more details.
        /// </summary>
        GetSequenceStatus,

        /// <summary>
        /// Returns a copy of the sequence data of a previously submitted sequence, including all samples and required
        /// run parameters. GetSequence is used by the iLink3 DataOrganizer to reconstitute a sequence into its original panes.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.GetSequence"/> for more details.
        /// </summary>
        GetSequence,

        /// <summary>
        /// Returns the status information for a specific sample within a sequence.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.GetSample"/> for more details.
        /// </summary>
        GetSample,

        /// <summary>
        /// Returns the run state of the current running sample within the SPVI.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.GetRunStateInfo"/> for more details.
        /// </summary>
        GetRunStateInfo,

        /// <summary>
        /// Returns the detailed status information of a control unit.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.GetDeviceStatus"/> for more details.
        /// </summary>
        GetDeviceStatus,

        /// <summary>
        /// Sets the device and control unit to Operate, Standby or Control Only.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.SetDeviceOperatingMode(DeviceOperatingMode)"/> for more details.
        /// </summary>
        SetDeviceOperatingModeAll,

        /// <summary>
        /// Sets the device type that includes all control units of the specified type and the devices connected to
        /// those control units to Operate, Standby or Control Etc..
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.SetDeviceOperatingMode(Configuration.DeviceType, DeviceOperatingMode)"/> for more details.
        /// </summary>
        SetDeviceOperatingModeByDeviceType,

        /// <summary>
        /// Sets the device and control unit mode to operate standby or control
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.SetDeviceOperatingMode(string deviceName, DeviceOperatingMode)"/> for more details.
        /// </summary>
        SetDeviceOperatingModeByDeviceName,

        /// <summary>
        /// Returns Yes or No to indicate whether there is a pause command in effect.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.IsPaused"/> for more details.
        /// <returns>Yes or No string</returns>
        /// </summary>
        IsPaused,

        /// <summary>
        /// Requests the server to pause continuous operations.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.Pause"/> for more details.
        /// </summary>
        Pause,

        /// <summary>
        /// Requests the server to resume continuous operations.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.Resume"/> for more details.
        /// </summary>
        Resume,

        /// <summary>
        /// Requests the start of a sequence run.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.StartRun"/> for more details.
        /// </summary>
        StartRun,

        /// <summary>
        /// Requests the stop of a sequence run.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.StopRun"/> for more details.
        /// </summary>
        StopRun,

        /// <summary>
        /// Submits a new Sequence to the queue from an XML representation of the Sequence structure.
        /// <see cref="BrimerelFisher.Foundation.Acquisition.AcquisitionOperation.SubmitSequence"/> for more details.
        /// </summary>
        SubmitSequence,

        /// <summary>
        /// Removes a sequence from the sequence queue.
        /// <see cref="AcquisitionOperation.RemoveSequence"/> for more details.
        /// </summary>
        RemoveSequence,

        /// <summary>
        /// Inserts a sample in a sequence in the sequence queue.
        /// <see cref="AcquisitionOperation.InsertSample"/> for more details.
        /// </summary>
        InsertSample,

        /// <summary>
        /// Removes a sample from a sequence in the sequence queue.
        /// <see cref="AcquisitionOperation.RemoveSample"/> for more details.
        /// </summary>
        RemoveSample,

        /// <summary>
        /// Removes one or more samples from a sequence in the sequence queue.
        /// <see cref="AcquisitionOperation.RemoveSamples"/> for more details.
        /// </summary>
        RemoveSamples
    }
}
