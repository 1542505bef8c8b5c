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
        /// <summary>
        /// An entity the enterprise service hands a VI extension's event to: an application that
        /// registered as an entity (IDataAcquisitionRequest).
        /// </summary>
        VacuumExtensionRequest = IDataAcquisitionRequest,
        /// <summary>
        /// An entity the enterprise service hands an entity's request to: a VI extension that
        /// registered as an entity (IVIExtension).
        /// </summary>
        ViExtensionRequest = IVIExtension,
        /// <summary>
        /// The region a VI extension registers its entity id under (IVIExtension).
        /// </summary>
        Entity = IVIExtension,
    }
}
