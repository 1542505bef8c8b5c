namespace BrimerelFisher.Foundation.NetCDF
{
    /// <summary>
    /// Types of NetCDF variables.
    /// </summary>
    public enum NcType
    {
        /// <summary>
        /// Values are sent to the native library as they stand and must match its type codes.
        /// </summary>
        NcDouble = 6,
        NcFloat = 5,	/* 32-bit floating point numbers */
        NcInt = 4,		/* 32-bit signed integers */
        NcShort = 3,	/* 16-bit signed integers */
        NcChar = 2,    /* ISO/ASCII character (byte). */
        NcByte = 1,	/* 8-bit signed integers */
        None = 0
    }
}
