using System.Runtime.Remoting.Messaging;

namespace BrimerelFisher.Foundation.Acquisition
{
    using System;
    using System.Collections.Generic;
    using System.Security.Principal;
    using Foundation.Configuration;

    /// <summary>
    /// Device unique status code.
    /// </summary>
    public enum DeviceStatus
    {
        /// <summary>Device is initializing.</summary>
        Initializing = 0,

        /// <summary>Device is ready for file download.</summary>
        ReadyToDownload = 1,

        /// <summary>Device is downloading the method file.</summary>
        Downloading = 2,

        /// <summary>Device is preparing for run.</summary>
        PreparingForRun = 3,

        /// <summary>Device is ready for run to start.</summary>
        ReadyForRun = 4,

        /// <summary>Device is waiting for contact closure to start the run.</summary>
        WaitingForContactClosure = 5,

        /// <summary>Device is running.</summary>
        Running = 6,

        /// <summary>Device is at post run phase.</summary>
        PostRun = 7,

        /// <summary>Device is in error status.</summary>
        Error = 8,

        /// <summary>Device is busy with another run.</summary>
        Busy = 9,

        /// <summary>Device is not connected.</summary>
        NotConnected = 10,

        /// <summary>Device is in standby.</summary>
        Standby = 11,

        /// <summary>Device is off.</summary>
        Off = 12,

        /// <summary>Device server has failed.</summary>
        ServerFailed = 13,

        /// <summary>Device lamp warmup before ready.</summary>
        LampWarmup = 14,

        /// <summary>Device not ready (for run).</summary>
        NotReady = 15,

        /// <summary>Device is in direct control (not run-oriented).</summary>
        DirectControl = 16,

        Ready = 17,
        Unknown = 18,
        Detached = 19,
        Detaching = 20,
        PhysicallyDetached = 21,
        Acquiring = 22,
        ReadyForContactClosure = 23,
        ReadyForNewFile = 24,
        WaitingForRunChange = 25,
        RecoverReady = 26,
        RecoverOn = 27,
        Corona = 28,
        External = 29,
    }

    /// <summary>
    /// Enum type for sample status
    /// </summary>
    public enum SampleStatus
    {
        /// <summary>
        /// status unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// sample is pending to acquire
        /// </summary>
        Pending = 1,

        /// <summary>
        /// sample is acquiring
        /// </summary>
        Active = 2,

        /// <summary>
        /// sample is completed.
        /// </summary>
        Complete = 3,

        Waiting = 4,
        Arm = 5,
        Downloading = 6,
        Running = 7,
        Acquired = 8,
        NotAcquired = 9
    }

    /// <summary>
    /// Enum type for sequence status.
    /// </summary>
    public enum SequenceStatus
    {
        /// <summary>
        /// Unknown status
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Sequence is pending on the queue.
        /// </summary>
        Pending = 1,

        /// <summary>
        /// Sequence is active
        /// </summary>
        Active = 2,

        /// <summary>
        /// Sequence is completed.
        /// </summary>
        Complete = 3,

        Waiting = 4,
        Running = 5,
        Completed = 6,
        Error = 7,
        NotFound = 8
    }

    /// <summary>
    /// Enum severity levels.
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// system error, e.g. not enough memory
        /// </summary>
        System,

        /// <summary>
        /// Not used
        /// </summary>
        None,

        /// <summary>
        /// fatal error; acquisition service will be in error state until it is restarted.
        /// </summary>
        Fatal,

        /// <summary>
        /// error that is recoverable.
        /// </summary>
        Error,

        /// <summary>
        /// warning
        /// </summary>
        Warning,

        /// <summary>
        /// informational
        /// </summary>
        Info,
    }

    /// <summary>
    /// enum for operating mode of acquisition service.
    /// </summary>
    public enum ServiceOperation
    {
        /// <summary>
        /// Service is stopped; not accepting any request except start.
        /// </summary>
        Stopped = 0,

        /// <summary>
        /// Service is idle.
        /// </summary>
        Idle = 1,

        /// <summary>
        /// Service is acquiring.
        /// </summary>
        Acquiring = 2,

        /// <summary>
        /// Service is busy.
        /// </summary>
        Busy = 3,

        /// <summary>
        /// Service is in error.
        /// </summary>
        Error = 4,

        /// <summary>
        /// Service is paused.
        /// </summary>
        Paused = 5,

        Undefined = 6,
        AcqSvcStarted = 7,
        Running = 8,
        Queued = 9,
        Open = 10,
        Closed = 11,
        Failed = 12,
        Terminating = 13,
    }

    /// <summary>
    /// Set of possible state requests received from the user.  The response for starting and stopping is passed via
    /// event notifications.  It is possible for the notification to indicate a different response than the requested
    /// value; for example, the server may choose to Pause instead of Stop based on sample acquisition status.
    /// </summary>
    public enum ServiceOperationRequest
    {
        /// <summary>
        /// Acknowledgement of a state change; this is implied.
        /// </summary>
        Acknowledged = -1,

        /// <summary>
        /// Request the service to stop if not already stopped.
        /// </summary>
        Stop = 0,

        /// <summary>
        /// Request the service to restart if previously stopped or paused.
        /// </summary>
        Start = 1,

        /// <summary>
        /// No request pending.
        /// </summary>
        Invalid = 2,
    }


    /// <summary>
    /// Enum bracket type in the run log and CfR log.
    /// </summary>
    public enum BracketType
    {
        /// <summary>
        /// no use.
        /// </summary>
        Unspecified,

        /// <summary>
        /// paired with non overlapped bracket type.
        /// </summary>
        Overlapped,

        /// <summary>
        /// do not bracket the event.
        /// </summary>
        None,

        /// <summary>
        /// paired with overlapped bracket type.
        /// </summary>
        NonOverlapped,

        /// <summary>
        /// The event is bracketed by unpaired open and close of non-overlapped bracket type.
        /// </summary>
        Open,
    }

    /// <summary>
    /// No explicit values, so Continue is 0 and is the default. Reordering the members changes the
    /// numbers of anything stored or sent as an integer.
    /// </summary>
    public enum BarcodeErrorAction
    {
        Continue,
        Skip,
        Pause,
        BadChange

    }


    /// <summary>
    /// Device event type
    /// </summary>
    public enum DeviceEvent
    {
        /// <summary>
        /// The only member, so default(DeviceEvent) is XmlEvent.
        /// </summary>
        XmlEvent
    }

    /// <summary>
    /// Service state event type.
    /// </summary>
    public enum ServiceStateEvent
    {
        /// <summary>
        /// service is in running state.
        /// </summary>
        Running,

        /// <summary>
        /// service is in paused state.
        /// </summary>
        Paused,

        /// <summary>
        /// service is resumed from paused state.
        /// </summary>
        Resumed,

        /// <summary>
        /// service is stopped.
        /// </summary>
        Stopped,
    }

    /// <summary>
    /// Unknown is 0 and therefore the default; On, Off and Standby follow as 1, 2 and 3.
    /// MuxChannelOperatingMode uses the same names and numbers, so a cast between the two maps
    /// correctly only while both keep this order.
    /// </summary>
    public enum DeviceOperatingMode
    {
        /// <summary>
        /// unknown
        /// </summary>
        Unknown,

        On,

        Off,

        Standby,

        Ready,

        SilentNotReady
    }

    /// <summary>
    /// Kept in the same order and with the same numbers as DeviceOperatingMode; see there.
    /// </summary>
    public enum MuxChannelOperatingMode
    {
        /// <summary>
        /// unknown
        /// </summary>
        Unknown,

        On,

        Off,

        Standby
    }

    /// <summary>
    /// The numbers rise with severity, so Information is 0 and Fatal is 3, and comparisons such as
    /// level &gt;= Warning hold. Severity runs the other way (System is 0, Info is 5), so the two
    /// enums' numbers must not be compared with each other.
    /// </summary>
    public enum InstrumentMessageSeverityLevel
    {
        /// <summary>
        /// Because this is -1, default(InstrumentMessageSeverityLevel) is Information, not
        /// NotSpecified.
        /// </summary>
        NotSpecified = -1,

        Information = 0,

        Warning = 1,

        Error = 2,

        Fatal = 3,

        /// <summary>
        /// No severity given; the same value as NotSpecified.
        /// </summary>
        Undefined = NotSpecified,

        None = NotSpecified,

        Default = NotSpecified

    }

    /// <summary>
    /// The explicit values 0 to 12 fix each category's number regardless of member order. Most
    /// members are named after an IAutoSamplerAccessor operation; GetAutoSamplerDeviceName has no
    /// category of its own.
    /// </summary>
    public enum AutoSamplerErrorCategory
    {
        /// <summary>
        /// Autosampler processing in the constructor.
        /// </summary>
        [CustomizedDescription("Exception upon autosampler accessor service construction")]
        AutosamplerAccessorService = 0,

        /// <summary>
        /// Autosampler information retrieval.
        /// </summary>
        [CustomizedDescription("Exception upon refreshing autosampler information")]
        AutosamplerAccessorServiceRefreshAutosamplerInfo = 1,

        /// <summary>
        /// Autosampler processing for HasAutoSampler()
        /// </summary>
        [CustomizedDescription("Exception upon inquiry on existence of an autosampler")]
        AutosamplerAccessorServiceHasAutoSampler = 2,

        /// <summary>
        /// Autosampler processing for HasTrayDialog()
        /// </summary>
        [CustomizedDescription("Exception upon inquiry on existence of an autosampler tray dialog")]
        AutosamplerAccessorServiceHasTrayDialog = 3,

        /// <summary>
        /// Autosampler processing for GetAutoSamplerDefaultTrayName()
        /// </summary>
        [CustomizedDescription("Exception upon getting autosampler default tray name")]
        AutosamplerAccessorServiceGetAutoSamplerDefaultTrayName = 4,

        /// <summary>
        /// Autosampler processing for GetInjectionVolumeDefault()
        /// </summary>
        [CustomizedDescription("Exception upon getting autopsampler default injection volume")]
        AutosamplerAccessorServiceGetInjectionVolumeDefault = 5,

        /// <summary>
        /// Autosampler processing for GetNextAutoSamplerVial()
        /// </summary>
        [CustomizedDescription("Exception upon getting next autosampler vial")]
        AutosamplerAccessorServiceGetNextAutoSamplerVial = 6,

        /// <summary>
        /// Autosampler processing for GetInjectionVolumeLimits()
        /// </summary>
        [CustomizedDescription("Exception upon getting autosampler volume limits")]
        AutosamplerAccessorServiceGetInjectionVolumeLimits = 7,

        /// <summary>
        /// Autosampler processing for ValidateVial()
        /// </summary>
        [CustomizedDescription("Exception upon validating autosampler vial")]
        AutosamplerAccessorServiceValidateVial = 8,

        /// <summary>
        /// Autosampler processing for GetAutoSamplerTrayNames()
        /// </summary>
        [CustomizedDescription("Exception upon getting autosampler tray names list")]
        AutosamplerAccessorServiceGetAutoSamplerTrayNames = 9,

        /// <summary>
        /// Autosampler processing of trays information retrieval
        /// </summary>
        [CustomizedDescription("Exception upon getting autosampler trays information")]
        AutosamplerAccessorServiceGetTrays = 10,

        /// <summary>
        /// Autosampler processing of Injection Volume Check
        /// </summary>
        [CustomizedDescription("Exception upon validating autosampler injection volume")]
        AutosamplerAccessorServiceValidateInjectionVolume = 11,

        /// <summary>
        /// Autosampler processing service still alive
        /// </summary>
        [CustomizedDescription("Exception upon mux performing service life detection")]
        AutosamplerAccessorServiceIsStillAlive = 12,

        /// <summary>
        /// An exception outside the listed operations.
        /// </summary>
        [CustomizedDescription("Unexpected exception in the autosampler accessor service")]
        Uknown = 13,

        // The categories under the names of the operations the accessor service reports them for.
        Construct = AutosamplerAccessorService,
        HasTrayDialog = AutosamplerAccessorServiceHasTrayDialog,
        DefaultTrayInformation = AutosamplerAccessorServiceGetAutoSamplerDefaultTrayName,
        GetInjectionVolumeDefault = AutosamplerAccessorServiceGetInjectionVolumeDefault,
        GetNextVial = AutosamplerAccessorServiceGetNextAutoSamplerVial,
        GetInjectionVolumeLimits = AutosamplerAccessorServiceGetInjectionVolumeLimits,
        ValidateVial = AutosamplerAccessorServiceValidateVial,
        TrayNames = AutosamplerAccessorServiceGetAutoSamplerTrayNames,
        ValidateInjectionVolume = AutosamplerAccessorServiceValidateInjectionVolume
    }


    /// <summary>
    /// Signature of the event handler
    /// </summary>
    public delegate void EventHandlerTemplate();

    /// <summary>
    /// Signature of the event handler template
    /// </summary>
    /// <typeparam name="T1">Type of first argument</typeparam>
    /// <param name="t1">First parameter</param>
    public delegate void EventHandlerTemplate<T1>(T1 t1);

    /// <summary>
    /// Signature of the event handler template
    /// </summary>
    /// <typeparam name="T1">Type of first argument</typeparam>
    /// <typeparam name="T2">Type of second argument</typeparam>
    /// <param name="t1">First parameter</param>
    /// <param name="t2">Second parameter</param>
    public delegate void EventHandlerTemplate<T1, T2>(T1 t1, T2 t2);

    /// <summary>
    /// Signature of the event handler template
    /// </summary>
    /// <typeparam name="T1">Type of first argument</typeparam>
    /// <typeparam name="T2">Type of second argument</typeparam>
    /// <typeparam name="T3">Type of third argument</typeparam>
    /// <param name="t1">First parameter</param>
    /// <param name="t2">Second parameter</param>
    /// <param name="t3">Third parameter</param>
    public delegate void EventHandlerTemplate<T1, T2, T3>(T1 t1, T2 t2, T3 t3);

    /// <summary>
    /// Signature of the event handler template
    /// </summary>
    /// <typeparam name="T1">Type of first argument</typeparam>
    /// <typeparam name="T2">Type of second argument</typeparam>
    /// <typeparam name="T3">Type of third argument</typeparam>
    /// <typeparam name="T4">Type of fourth argument</typeparam>
    /// <param name="t1">First parameter</param>
    /// <param name="t2">Second parameter</param>
    /// <param name="t3">Third parameter</param>
    /// <param name="t4">Fourth parameter</param>
    public delegate void EventHandlerTemplate<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4);

    /// <summary>
    /// Signature of the event handler template
    /// </summary>
    /// <typeparam name="T1">Type of first argument</typeparam>
    /// <typeparam name="T2">Type of second argument</typeparam>
    /// <typeparam name="T3">Type of third argument</typeparam>
    /// <typeparam name="T4">Type of fourth argument</typeparam>
    /// <typeparam name="T5">Type of fifth argument</typeparam>
    /// <param name="t1">First parameter</param>
    /// <param name="t2">Second parameter</param>
    /// <param name="t3">Third parameter</param>
    /// <param name="t4">Fourth parameter</param>
    /// <param name="t5">5th parameter</param>
    public delegate void EventHandlerTemplate<T1, T2, T3, T4, T5>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5);

    /// <summary>
    /// Signature of the event handler template
    /// </summary>
    /// <typeparam name="T1">Type of first argument</typeparam>
    /// <typeparam name="T2">Type of second argument</typeparam>
    /// <typeparam name="T3">Type of third argument</typeparam>
    /// <typeparam name="T4">Type of fourth argument</typeparam>
    /// <typeparam name="T5">Type of fifth argument</typeparam>
    /// <typeparam name="T6">Type of sixth argument</typeparam>
    /// <param name="t1">First parameter</param>
    /// <param name="t2">Second parameter</param>
    /// <param name="t3">Third parameter</param>
    /// <param name="t4">Fourth parameter</param>
    /// <param name="t5">Fifth parameter</param>
    /// <param name="t6">Sixth parameter</param>
    public delegate void EventHandlerTemplate<T1, T2, T3, T4, T5, T6>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6);

    /// <summary>
    /// Signature of the event handler template
    /// </summary>
    /// <typeparam name="T1">Type of first argument</typeparam>
    /// <typeparam name="T2">Type of second argument</typeparam>
    /// <typeparam name="T3">Type of third argument</typeparam>
    /// <typeparam name="T4">Type of fourth argument</typeparam>
    /// <typeparam name="T5">Type of fifth argument</typeparam>
    /// <typeparam name="T6">Type of sixth argument</typeparam>
    /// <typeparam name="T7">Type of seventh argument</typeparam>
    /// <param name="t1">First parameter</param>
    /// <param name="t2">Second parameter</param>
    /// <param name="t3">Third parameter</param>
    /// <param name="t4">Fourth parameter</param>
    /// <param name="t5">Fifth parameter</param>
    /// <param name="t6">Sixth parameter</param>
    /// <param name="t7">Seventh parameter</param>
    public delegate void EventHandlerTemplate<T1, T2, T3, T4, T5, T6, T7>(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6, T7 t7);

    /// <summary>
    /// VC# functional interface to the acquisition service.
    /// </summary>
    public interface IAcquisition
    {
        /// <summary>
        /// Acquisition server name.
        /// </summary>
        string ServerName
        {
            get;
        }

        /// <summary>
        /// Get instrument names.
        /// </summary>
        /// <returns>Instrument name array.</returns>
        string[] GetInstrumentNames();

        /// <summary>
        /// Get default instrument name.
        /// </summary>
        string DefaultInstrumentName
        {
            get;
        }

        /// <summary>
        /// Add monitor monitor.
        /// </summary>
        /// <param name="monitor">monitor object.</param>
        void RegisterMonitor(IMonitor monitor);

        /// <summary>
        /// Remove monitor.
        /// </summary>
        /// <param name="monitor">monitor object.</param>
        void UnregisterMonitor(IMonitor monitor);

        /// <summary>
        /// Instructs server to reload list of instruments.
        /// </summary>
        [OneWay]
        void ReloadInstruments();

        /// <summary>
        /// Get instrument information.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <returns>instrument information object.</returns>
        InstrumentInfo GetInstrumentInfo(string instrumentName);


        /// <summary>
        /// Get sequence queue.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <returns>sequence queue id array.</returns>
        Guid[] GetSequenceQueue(string instrumentName);

        /// <summary>
        /// Get sequence status.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="sequenceId">sequence Id</param>
        /// <returns>sequence status.</returns>
        SequenceStatus GetSequenceStatus(string instrumentName, Guid sequenceId);

        /// <summary>
        /// Get sequence.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="sequenceId">sequence id.</param>
        /// <returns>sequence object.</returns>
        AcquisitionSequence GetSequence(string instrumentName, Guid sequenceId);

        /// <summary>
        /// Get sample.
        /// </summary>
        /// <param name="instrumentName">instrument name.</param>
        /// <param name="sequenceId">sequence id.</param>
        /// <param name="sampleId">sample id.</param>
        /// <returns>sample object.</returns>
        AcquisitionSample GetSample(string instrumentName, Guid sequenceId, Guid sampleId);

        /// <summary>
        /// Get run state information.
        /// </summary>
        /// <param name="instrumentName">instrument name.</param>
        /// <returns>run state object.</returns>
        RunStateInfo GetRunStateInfo(string instrumentName);

        /// <summary>
        /// Get device status.
        /// </summary>
        /// <param name="instrumentName">instrument name.</param>
        /// <returns>device status object.</returns>
        DeviceStatusInfo[] GetDeviceStatus(string instrumentName);


        /// <summary>
        /// Set the operating mode for all devices in instrument configuration.
        /// </summary>
        /// <param name="instrumentName">Instrument name</param>
        /// <param name="operatingMode">Device operating mode</param>
        void SetDeviceOperatingMode(string instrumentName, DeviceOperatingMode operatingMode);

        /// <summary>
        /// Set the operating mode for all devices of the specified device type in instrument configuration.
        /// </summary>
        /// <param name="instrumentName">Instrument name</param>
        /// <param name="deviceType">Device type</param>
        /// <param name="operatingMode">Device operating mode</param>
        void SetDeviceOperatingMode(string instrumentName, Foundation.Configuration.DeviceType deviceType,
            DeviceOperatingMode operatingMode);

        /// <summary>
        /// Set the operating mode of the device with the specified name in instrument configuration.
        /// </summary>
        /// <param name="instrumentName">Instrument name</param>
        /// <param name="deviceName">Device name</param>
        /// <param name="operatingMode">Device operating mode</param>
        void SetDeviceOperatingMode(string instrumentName, string deviceName,
            DeviceOperatingMode operatingMode);

        /// <summary>
        /// Get whether the run is paused.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <returns>true if the run is paused; otherwise, false.</returns>
        bool IsPaused(string instrumentName);

        /// <summary>
        /// Pause the run.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        void Pause(string instrumentName);

        /// <summary>
        /// Resume the run.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        void Resume(string instrumentName);

        /// <summary>
        /// Start run.
        /// </summary>
        /// <param name="instrumentName">instrument name.</param>
        /// <returns>true if aceepted; false otherwise.</returns>
        bool StartRun(string instrumentName);

        /// <summary>
        /// Stop run.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <returns>true if accepted; false otherwise.</returns>
        bool StopRun(string instrumentName);

        /// <summary>
        /// Submit sequence for run.
        /// </summary>
        /// <param name="instrumentName">instrument name.</param>
        /// <param name="sequence">sequence to submit.</param>
        /// <param name="isHighPriority">true if high priority; false otherwise.</param>
        /// <returns>true if accepted; false otherwise.</returns>
        bool SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool isHighPriority,bool enforceUser, CfrAuditData auditData);
        /// <summary>
        /// Same as the overload above, with an IExtension passed in as well.
        /// </summary>
        bool SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData,IExtension extension);
        /// <summary>
        /// Remove sequence from queue
        /// </summary>
        /// <param name="instrumentName">instrument name.</param>
        /// <param name="sequenceId">sequence id.</param>
        /// <returns>true if successful; false if the sequence is active.</returns>
        bool RemoveSequence(string instrumentName, Guid sequenceId);

        /// <summary>
        /// Insert sample; sequence must not be active.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="sequenceId">sequence id.</param>
        /// <param name="index">where to insert the sample; -1 to append.</param>
        /// <param name="acquisitionSample">sample to be inserted.</param>
        /// <returns>true if successful; false otherwise.</returns>
        bool InsertSample(string instrumentName, Guid sequenceId, int index, AcquisitionSample acquisitionSample);

        /// <summary>
        /// Remove sample; sequence must not be active and sample not completed.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="sequenceId">sequence id.</param>
        /// <param name="sampleId">sample id to remove.</param>
        /// <returns></returns>
        bool RemoveSample(string instrumentName, Guid sequenceId, Guid sampleId);

        /// <summary>
        /// Remove multiple samples in a single roundtrip; these operations are accepted only if all samples can be
        /// removed (i.e., they are not complete).  In the case of a pending sequence, these modification put
        /// the sequence in read-only state until it can be successfully submitted.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="sequenceId">sequence id.</param>
        /// <param name="sampleIds">an array of sample ids to remove.</param>
        /// <returns></returns>
        bool RemoveSamples(string instrumentName, Guid sequenceId, Guid[] sampleIds);

        /// <summary>
        /// Execute Registered Application.
        /// </summary>
        /// <param name="appID">Application ID</param>
        void ExecuteRegAppID(string appID);

        /// <summary>
        /// Adds a given set of paths at the end of AppDomain Assembly resolution
        /// </summary>
        /// <param name="paths">List of paths to assembly to add</param>
        void AddAssemblyResolvePaths(string[] paths);

        /// <summary>
        /// Removes a set of paths provided from AppDomain resolution paths
        /// </summary>
        /// <param name="paths">List of paths to remove</param>
        void RemoveAssemblyResolvePaths(string[] paths);

        /// <summary>
        /// Request from VIExtension
        /// </summary>
        /// <param name="message">VIExtension</param>
        void Request(VIExtensionMessage message);
    }

    /// <summary>
    /// Interface to object to be registered for notification.
    /// </summary>
    public interface IMonitor
    {
        /// <summary>
        /// Notification that the configuration has been changed.
        /// </summary>
        void ConfigurationChanged();

        /// <summary>
        /// Notification that the sequence queue has changed.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        void SequenceListChanged(string instrumentName);

        /// <summary>
        /// Notification that the sequence has changed.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="sequenceId">sequence id</param>
        void SequenceChanged(string instrumentName, Guid sequenceId);

        /// <summary>
        /// Notification that run event has occurred.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="runEvent">event info</param>
        void RunEventNotify(string instrumentName, RunEventInfo runEvent);

        /// <summary>
        /// Notification that run state has changed.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="runState">run state info</param>
        void RunStateChanged(string instrumentName, RunStateInfo runState);

        /// <summary>
        /// Notification that device status has changed.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        /// <param name="deviceStatus">device status info</param>
        void DeviceStatusChanged(string instrumentName, DeviceStatusInfo deviceStatus);

        /// <summary>
        /// Notification that Hystar request the run to be paused, mainly it is from external Hystar contact closure.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        void Paused(string instrumentName);

        /// <summary>
        /// Notification that Hystar request the run to be resumed, mainly it is from external Hystar contact closure.
        /// </summary>
        /// <param name="instrumentName">instrument name</param>
        void Resumed(string instrumentName);

        /// <summary>
        /// Notification that service state has changed.
        /// </summary>
        /// <param name="serviceStateEvent">event type</param>
        void ServiceStateChanged(ServiceStateEvent serviceStateEvent);

        /// <summary>
        /// Device event raised
        /// </summary>
        /// <param name="instrumentName"></param>
        /// <param name="deviceEventInfo"></param>
        void DeviceEventRaised(string instrumentName, DeviceEventInfo deviceEventInfo);
    }

    /// <summary>
    /// Is implemented for notification of phases.
    /// </summary>
    public interface IExtension
    {
        /// <summary>
        /// The run state to check when to send the VI Extension through.
        /// Common values are - NonRunStarted, RunStarted, RunComplete
        /// </summary>
        string RunState
        {
            // A plain string, not an enum, so values outside the ones listed above are not
            // rejected by the type.
            get;
        }

        /// <summary>
        /// Initialize the extensoin object.
        /// </summary>
        /// <param name="user">user that will be bound to for this execution</param>
        /// <param name="server">Instance of IAcquisition so invocations to member functions can be made.</param>
        void Initialize(WindowsIdentity user, IAcquisition server );

        // Public methods.

        /// <summary>
        /// A sequence has been queued.
        /// </summary>
        /// <param name="instrumentName">Instrument controlled by the server.</param>
        /// <param name="sequenceId">Sequence id.</param>
        void SequenceQueued(string instrumentName, Guid sequenceId);

        /// <summary>
        /// Sequence has started the run.
        /// </summary>
        /// <param name="instrumentName">Instrument controlled by the server.</param>
        /// <param name="sequenceId">Sequence id.</param>
        void SequenceStart(string instrumentName, Guid sequenceId);

        /// <summary>
        /// Sequence run has completed.
        /// </summary>
        /// <param name="instrumentName">Instrument controlled by the server.</param>
        /// <param name="sequenceId">Sequence id.</param>
        void SequenceComplete(string instrumentName, Guid sequenceId);

        /// <summary>
        /// Sample has started the run.
        /// </summary>
        /// <param name="instrumentName">Instrument controlled by the server.</param>
        /// <param name="sequenceId">Sequence id.</param>
        /// <param name="sampleId">Sample id.</param>
        void SampleStart(string instrumentName, Guid sequenceId, Guid sampleId);

        /// <summary>
        /// Per-sample notification taking the same identifiers as SampleStart and SampleComplete.
        /// </summary>
        void DataFileCreate(string instrumentName, Guid sequenceId, Guid sampleId);

        /// <summary>
        /// Sample run has completed.
        /// </summary>
        /// <param name="instrumentName">Instrument controlled by the server.</param>
        /// <param name="sequenceId">Sequence id.</param>
        /// <param name="sampleId">Sample id.</param>
        void SampleComplete(string instrumentName, Guid sequenceId, Guid sampleId);

    }
}
