/*
 * Declares delegate types that each take the same parameters as one IVirEvent or IVirMessage COM
 * method, but return void instead of that method's HRESULT-style int.
 */
namespace BrimerelFisher.Foundation.Devices
{
    internal delegate void IVirEvent_VIAddErrorRecordsEventHandler(string xmlRecords);

    internal delegate void IVirEvent_VISendEventParmsAndMsgEventHandler(int events, int parameter1, int parameter2, string message);

    internal delegate void IVirEvent_VISendEventWithMsgEventHandler(int events, string message);

    internal delegate void IVirEvent_VISendEventWithParmsEventHandler(int events, int parameter1, int parameter2);

    internal delegate void IVirEvent_VISendEventsEventHandler(int events);

    internal delegate void IVirMessage_VIGiveBarcodeEventHandler(string barcode, int flags);

    /// <summary>
    /// Parameter order matches VISendMessage and the SendMessageArgs constructor.
    /// </summary>
    internal delegate void IVirMessage_VISendMessageEventHandler(int errorCode, string message, int flags, int sequenceNumber, int messageTime);
}
