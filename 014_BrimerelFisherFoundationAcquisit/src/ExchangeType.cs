namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Represents the types of sequence exchanges.
    /// </summary>
    public enum ExchangeType
    {
        /// <summary>
        /// Request type
        /// </summary>
        Request = 0,

        /// <summary>
        /// Response type
        /// </summary>
        Response,

        /// <summary>
        /// Event type
        /// </summary>
        Event,

        /// <summary>
        /// Other message exchange
        /// </summary>
        Other,

        BroadCast,

        Notification,

        OneWay,

        RequestResponse,

        Done
    }
}
