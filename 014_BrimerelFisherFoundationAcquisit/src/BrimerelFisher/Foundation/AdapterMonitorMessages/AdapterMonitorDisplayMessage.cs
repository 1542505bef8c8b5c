using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.ServiceModel;

using BrimerelFisher.Foundation.Acquisition.AcquisitionServer;

namespace BrimerelFisher.Foundation.AdapterMonitorMessages
{
    /// <summary>
    /// AdapterMonitorDisplayMessage implementation
    /// </summary>
    [Serializable]
    public sealed class AdapterMonitorDisplayMessage
    {
        /// <summary>
        /// Display message
        /// </summary>
        /// <param name="isInstrumentError">the error is from instrument</param>
        /// <param name="flags">logic flags</param>
        /// <param name="errorCode">error code</param>
        /// <param name="virtualDeviceId">virtual device id</param>
        /// <param name="messageType">message type</param>
        /// <param name="messageId">message id</param>
        /// <param name="messageTime">message time (min)</param>
        /// <param name="messageText">message text</param>
        /// <param name="title">message title</param>
	    public AdapterMonitorDisplayMessage( bool isInstrumentError, int flags, int errorCode, int virtualDeviceId, Acquisition.AcquisitionServer.MessageType messageType, int messageId, int messageTime, string messageText, string title )
	    {
	        // Every argument is stored unchecked; Flags and ErrorCode keep their raw integer
	        // values, and MessageType may hold any value of the enum's underlying type.
	        IsInstrumentError = isInstrumentError;
	        Flags = flags;
	        ErrorCode = errorCode;
	        VirtualDeviceId = virtualDeviceId;
            MessageType = messageType;
	        MessageId = messageId;
	        // MessageTime is an integer in minutes, so any fraction of a minute is lost before it
	        // reaches this message.
	        MessageTime = messageTime;
	        MessageText = messageText;
	        Title = title;
	    }

        /// <summary>
        /// the error is from instrument
        /// </summary>
        public bool IsInstrumentError { get; set; }

        /// <summary>
        /// logic flags
        /// </summary>
        public int Flags { get; set; }

        /// <summary>
        /// error code
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// virtual device id
        /// </summary>
        public int VirtualDeviceId { get; set; }

        /// <summary>
        /// message type
        /// </summary>
        public Acquisition.AcquisitionServer.MessageType MessageType { get; set; }

        /// <summary>
        /// message id
        /// </summary>
        public int MessageId { get; set; }
        
        /// <summary>
        /// message time (min)
        /// </summary>
        public int MessageTime { get; set; }

        /// <summary>
        /// message text
        /// </summary>
        public string MessageText { get; set; }

        /// <summary>
        /// message title
        /// </summary>
        public string Title { get; set; }
    }
}
