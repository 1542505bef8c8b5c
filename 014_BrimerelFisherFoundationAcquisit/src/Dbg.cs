using System.Diagnostics.CodeAnalysis;

namespace BrimerelFisher.Foundation.Acquisition
{
    ///<summary>
    /// Dbg provides access methods to allow easy logging of debug information to testing targets.
    ///</summary>
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
    internal static class Dbg
    {

        /// <summary>
        /// Log a string message; logging is currently disabled.
        ///</summary>
        public static void Log(string sOut)
        {
        }

    }
}
