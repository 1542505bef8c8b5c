using System;
namespace BrimerelFisher.Foundation.Devices
{
    /// <summary>
    /// Flags enum, so values combine bitwise; None is zero and means no option is set.
    /// </summary>
    [Flags]
    public enum RunOptions
    {
        /// <summary>
        /// No options applied
        /// </summary>
        None = 0x0,
        /// <summary>
        /// The method has not been changed
        /// </summary>
        MethodUnchanged = 0x1,
        /// <summary>
        /// The device keeps the method it has: the method is unchanged
        /// </summary>
        DoNotSendMethod = MethodUnchanged,
    }
}
