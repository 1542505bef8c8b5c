namespace BrimerelFisher.Foundation.Enterprise.Client {
    /// <summary>
    /// Represents a service that is supported by the enterprise software. 
    /// Because different instruments use different communication layers we have put an abstraction
    /// layer on top. Instruments can use this to check whether or not a possible communication
    /// service can be successfully initialized.
    /// </summary>
    public enum EnterpriseSupportedService {
        /// <summary>
        /// The AcquisitionService service.
        /// </summary>
        AcquisitionService,
        /// <summary>
        /// The VIExtension service.
        /// </summary>
        VIExtension
    }
}
