namespace BrimerelFisher.Foundation.Devices
{
    /// <summary>
    /// Device Notify enum
    /// </summary>
    public enum DeviceNotify
    {
        /// <summary>
        /// When the acquisition of the device has completed.
        /// </summary>
        AcquisitionCompleted = 0x15,
    }

}
