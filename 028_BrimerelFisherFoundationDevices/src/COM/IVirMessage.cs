namespace BrimerelFisher.Foundation.Devices.COM
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dispatch interface through which devices send messages and barcodes; the DispId values set
    /// the call slots, so reordering methods does not matter but changing the ids does.
    /// </summary>
    [ComImport, ComVisible(true), 
    Guid("3F123551-0539-11D1-8B6C-0000C0D56FEE"), 
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IVirMessage
    {
        /// <summary>
        /// Sends a IVirMessage's message to the application.  If the pMessage pointer is specified,
        /// the strings contained in the message are passed to a DLL called MsvMsg.Dll for which contains
        /// the message templates for the instrument.  The message contained in the ErrorCode parameter
        /// is used when only a standard message is returned from the message template dll.
        /// <DL>
        /// <DT><B>Flags:</B>
        ///<UL>
        /// <LI>VI_MESSAGE_ERROR: 			Send an error condition to the application</LI>
        /// <LI>VI_MESSAGE_WARNING: 		Send an warning condition to the application</LI>
        /// <LI>VI_MESSAGE_STATUS: 			Send an status condition to the application</LI>
        /// <LI>VI_MESSAGE_ACCEPTED: 		The message was accepted by the application</LI>
        /// <LI>VI_MESSAGE_ACCEPTED: 		The message was rejected by the application</LI>
        /// <LI>VI_MESSAGE_BEEP: 			Cause a beep sound to be played on the console. </LI>
        /// <LI>VI_MESSAGE_DELETE_ON_ACCEPTANCE: 	Once the message has been accepted, cause it to be removed from the message buffer. </LI>
        /// <LI>VI_MESSAGE_DELETE_ON_RECEIPT: 	Once the message has been received, cause it to be removed from the message buffer. </LI>
        /// </UL>
        /// </DL>
        /// <param name="errorCode">error code.</param>
        /// <param name="message">user message.</param>
        /// <param name="flags">notification flags.</param>
        /// <param name="sequenceNumber">message sequence number.</param>
        /// <param name="messageTime">message time.</param>
        /// </summary>
        /// <returns></returns>
        [
        DispId(1)]
        [return:MarshalAs(UnmanagedType.Error)
        ]
        int VISendMessage(Int32 errorCode, string message, Int32 flags, Int32 sequenceNumber, Int32 messageTime);
 
        /// <param name="barcode">The barcode string.</param>
        /// <param name="flags">flags</param>
        /// <returns></returns> 
        [
        DispId(2)]
        [return:MarshalAs(UnmanagedType.Error)
        ]
        int VIGiveBarcode(string barcode, Int32 flags);
    }
}
