namespace BrimerelFisher.Foundation.Enterprise.Client {
    /// <summary>
    /// Represents the area of interest that triggered the fulfillment of the event.
    /// </summary>
    public enum DataAcquisitionSystemEventContext {

        /// <summary>
        /// Indicates a change in the configuration list, representing all the devices currently monitored by the system. 
        /// </summary>
        ConfigurationChanged,

        /// <summary>
        /// Indicates a change in one of the sequences currently known by the system. 
        /// </summary>
        SequenceChanged,

        /// <summary>
        /// Indicates a change in the collections that list all sequences submitted to current the system.
        /// </summary>
        SequenceListChanged,

        /// <summary>
        /// Indicates a change in the status of one more devices managed by the system.
        /// </summary>
        DeviceStatusChanged,

        /// <summary>
        /// Indicates a transition from one run state to another.
        /// </summary>
        RunStateChanged,

        /// <summary>
        /// Indicates a generic run event that occurred during the operation of a device.
        /// </summary>
        RunEventNotify,

        /// <summary>
        /// Indicates that the acquisition has been paused.
        /// </summary>
        Paused,

        /// <summary>
        /// Indicates that the acquisition has been resumed.
        /// </summary>
        Resumed,

        /// <summary>
        /// Indicates a change in the state of the service that manages the execution of sequences.
        /// </summary>
        ServiceStateChanged,

        /// <summary>
        /// Indicates a change in the connection state to the AcquisitionService.
        /// </summary>
        DataAcquisitionSystemConnectionChanged,

        /// <summary>
        /// Indicates DevicdeEvent was raised.
        /// </summary>
        DeviceEventRaised        
    }

}
