/*
 * Conversion states run from unknown (0) through ready, running and done to error (4).
 */
namespace BrimerelFisher.Foundation.FConvert
{
    public enum ConversionStatus
    {
        enumStatusError = 4,
        enumStatusDone = 3,
        enumStatusRunning = 2,
        enumStatusReady = 1,
        enumStatusUnknown = 0
    }
}
