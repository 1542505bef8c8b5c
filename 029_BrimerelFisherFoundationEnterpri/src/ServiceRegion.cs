namespace BrimerelFisher.Foundation.Enterprise.Client {
    /// <summary>
    /// The regions that make up the abstracted enterprise software communication layer.
    /// </summary>
    public enum ServiceRegion {
        /// <summary>
        /// Reserved
        /// </summary>
        None,
        /// <summary>
        /// The interface needed to communicate with iLink3 non-X (IVIExtension).
        /// </summary>
        IVIExtension,
        /// <summary>
        /// The interface needed to communicate with iLink3 non-X (IDataAcquisition).
        /// </summary>
        IDataAcquisitionRequest,
        /// <summary>
        /// The interface needed to communicate with iLink3 non-X (IMux).
        /// </summary>
        IMux,
        /// <summary>
        /// The interface needed to communicate with iLink3 non-X (IDeviceUserControlRequest).
        /// </summary>
        IDeviceUserControlRequest,
        /// <summary>
        /// The interface needed to communicate with iLink3 non-X (IAutosampleAccessor).
        /// </summary>
        IAutoSamplerAccessor,
        /// <summary>
        /// The interface needed to communicate with iLink3 X (IAcquisition).
        /// </summary>
        IAcquisition,
    }
}
