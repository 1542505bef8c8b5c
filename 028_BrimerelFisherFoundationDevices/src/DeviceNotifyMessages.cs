using System;

namespace BrimerelFisher.Foundation.Devices
{
    /// <summary>
    /// Event arguments that will be send from devices
    /// </summary>
    public class SendMessageArgs : EventArgs
    {
        /// <summary>
        /// Constructor for SendMessageArgs
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="message"></param>
        /// <param name="flags"></param>
        /// <param name="sequenceNumber"></param>
        /// <param name="messageTime"></param>
        public SendMessageArgs(int errorCode, string message, int flags, int sequenceNumber, int messageTime)
        {
            // All five values are copied unchanged from the sender, matching the argument order of
            // VISendMessage, so no validation or conversion happens here.
            ErrorCode = errorCode;
            Message = message;
            Flags = flags;
            SequenceNumber = sequenceNumber;
            MessageTime = messageTime;
        }
        /// <summary>
        /// Gets the Error Code of the device that sent the message.
        /// </summary>
        public int ErrorCode { get; private set; }
        /// <summary>
        /// Error message recieved and sent to the script
        /// </summary>
        public string Message { get; private set; }
        /// <summary>
        /// Notification flags are kept as a raw integer; callers test individual bits themselves.
        /// </summary>
        public int Flags { get; private set; }
        /// <summary>
        /// The sequence number and time are kept as sent, so ordering or deduplication of messages
        /// is left to the receiver.
        /// </summary>
        public int SequenceNumber { get; private set; }
        public int MessageTime { get; private set; }
    }

    /// <summary>
    /// Event arguments for a barcode read, matching the VIGiveBarcode call's barcode and flags.
    /// </summary>
    public class GiveBarcodeArgs : EventArgs
    {
        /// <summary>
        /// Contructor for GiveBarcodeArgs
        /// </summary>
        /// <param name="barcode"></param>
        /// <param name="flags"></param>
        public GiveBarcodeArgs(string barcode, int flags)
        {
            Barcode = barcode;
            Flags = flags;
        }

        /// <summary>
        /// Barcode from the weigh module.
        /// </summary>
        public string Barcode { get; private set; }
        /// <summary>
        /// Flags for the notifications.
        /// </summary>
        public int Flags { get; private set; }

    }

    /// <summary>
    /// EventArgs for when we need to add an error record.
    /// </summary>
    public class AddErrorRecordsArgs : EventArgs
    {
        /// <summary>
        /// XML text of error record.
        /// </summary>
        /// <param name="xmlRecords"></param>
        public AddErrorRecordsArgs(string xmlRecords)
        {
            // The XML text is stored unparsed; a malformed record only fails where a handler
            // parses it.
            Records = xmlRecords;
        }

        /// <summary>
        /// XML text of error record.
        /// </summary>
        public string Records { get; private set; }
    }
}
