namespace BrimerelFisher.Foundation.Devices
{
    /// <summary>
    /// Enumeration of Start modes for a device.
    /// </summary>
    public enum StartMode 
    {
        /// <summary>Device Start Mode</summary>
        Device,
    
        /// <summary>Contact closure Start Mode </summary>
        ContactClosure
    }
}
