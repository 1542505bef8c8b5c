namespace BrimerelFisher.Foundation.Configuration
{
    /// <summary>
    /// Auditing Local Machine hive Registry keys
    /// </summary>
    public enum AuditingLocalMachineRegistryKey
    {
        ApplicationRoot,
        Foundation,
        Auditing,
        CFR_Database,
        DataSetList,
        DataSetListDlg,
        DataSetVals,
        MultiUser,
        Global,
        /// <summary>
        /// The CRC validation program's name for the DataSetList key (its "Selected Name").
        /// </summary>
        BrimerelXCALIBURRegistryKeyPath
    }

    /// <summary>
    /// Auditing Current User hive Registry keys
    /// </summary>
    public enum AuditingCurrentUserRegistryKey
    {
        ApplicationRoot,
        Foundation,
        Auditing,
        Audit_Viewer,
        CRCValidation,
        DefaultFolders,
        XConvert,
        LibraryManager,
        /// <summary>
        /// The CRC validation program's names for its own key (CRCValidation) and for the
        /// DefaultFolders key.
        /// </summary>
        BrimerelXCALIBURRegistryKeyPath,
        XcaliburRootPathRegistryKeyPath
    }

    public enum DeviceType
    {
        /// <summary>
        /// The member names and their implicit order from 0 are what a stored or compared value
        /// depends on, so new members belong at the end.
        /// </summary>
        MS,
        LC,
        GC,
        AS,
        Detector,
        Other,
        Autosampler = AS,
        All
    }

    /// <summary>
    /// IntelligentShutDownMode
    /// 
    /// The general interface to use when querying the configuration of the device used now to configure Intelligent Shutdown mode
    /// executed when the ShutDown Manager engages the devices
    /// </summary>
    public enum IntelligentShutDownMode
    {
        /// <summary>
        /// NoAction is pinned to 0, which is also the default value of an unset field of this type;
        /// the other members follow as 1 and 2.
        /// </summary>
        NoAction = 0,
        StopDevicesPauseSequence,
        TurnOffDevicesPauseSequence,

        // The names the acquisition service's parts use for the same three modes.
        None = NoAction,
        Nothing = NoAction,
        DoNothing = NoAction,
        Stop = StopDevicesPauseSequence,
        TurnOffDevicesStopSequence = StopDevicesPauseSequence,
        PowerDown = TurnOffDevicesPauseSequence
    }
}
