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
        ContactClosure,

        /// <summary>The device starts the run itself (the start device)</summary>
        Normal = Device,

        /// <summary>The device waits for the start device's contact closure</summary>
        Subordinate = ContactClosure
    }
}
