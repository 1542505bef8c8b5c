namespace BrimerelFisher.Foundation.IO
{
    /// <summary>Shared constants for I/O clients.</summary>
    public class IOCommon
    {
        /// <summary>Maximum number of user defined columns in a sequence data file.</summary>
        public const int MaxUserColumnCount = 20;
    }
}
