/*
 * Keeps two static error strings, a failure message and a file I/O error, which ClearSettings
 * empties together, and supplies a comparison that orders records by the double at byte offset 8.
 */
namespace BrimerelFisher.Foundation.FConvert
{
    public class ChromClass
    {
        /// <summary>
        /// Static, so shared by every caller; both strings are null until ClearSettings or another
        /// assignment runs.
        /// </summary>
        private static string fileIOError;
        private static string m_sError;

        private ChromClass()
        {
        }

        public static string FailureMessage()
        {
            return m_sError;
        }

        public static string FileIOError()
        {
            return fileIOError;
        }

        public static void ClearSettings()
        {
            m_sError = string.Empty;
            fileIOError = string.Empty;
        }

        /// <summary>
        /// Returns -1, 1 or 0 for ascending order; if either value is NaN both tests fail and 0 is
        /// returned.
        /// </summary>
        public static unsafe int DataPeakCompareFunc(void* el1, void* el2)
        {
            if (*(((double*) (((byte*) el1) + 8))) < *(((double*) (((byte*) el2) + 8))))
            {
                return -1;
            }
            if (*(((double*) (((byte*) el2) + 8))) < *(((double*) (((byte*) el1) + 8))))
            {
                return 1;
            }
            return 0;
        }
    }
}
