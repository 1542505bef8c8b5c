/*
 * Tests elapsed time against the local clock.
 */
using System;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    internal static class TimeUtilities
    {
        public static bool TimeHasPassed(DateTime time, int millisecondInterval)
        {
            DateTime now = DateTime.Now;
            DateTime othertime = time.AddMilliseconds(millisecondInterval);
            // True once now reaches time plus the interval, including when exactly equal.
            return now.CompareTo(othertime) >= 0;
        }
    }
}
