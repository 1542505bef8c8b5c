namespace BrimerelFisher.Foundation.AcquisitionService
{
    /// <summary>
    /// The event id a finished sample is written to the event log with.
    /// </summary>
    internal enum EventLogId
    {
        Success,
        Fail,
        Aborted,
        BarCodeError
    }
}
