/*
 * Connects a device control's IVirMessage connection point to two caller-supplied delegates, one
 * for barcodes and one for text messages. The constructor advises this object as the sink, and the
 * COM interface methods forward each callback to its delegate. Dispose, called directly or from
 * the finalizer, unadvises using the saved cookie.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Devices
{
	/// <summary>
	/// Encapsule les evenements permmettant la reception de message
	/// </summary>
	internal class MessageSink : COM.IVirMessage, IDisposable
	{
		private IConnectionPoint _connectionPoint;
		private readonly IVirMessage_VIGiveBarcodeEventHandler _giveBarcodeEventHandler;
		private readonly IVirMessage_VISendMessageEventHandler _sendMessageEventHandler;

		private int _cookie = -1;

		public MessageSink(object control, IVirMessage_VIGiveBarcodeEventHandler giveBarcodeHandler, IVirMessage_VISendMessageEventHandler sendMessageHandler)
		{
			_giveBarcodeEventHandler = giveBarcodeHandler;
			_sendMessageEventHandler = sendMessageHandler;

			try
			{
				if (control is IConnectionPointContainer connectionPointContainer)
				{
					var iid = typeof (COM.IVirMessage).GUID;
					connectionPointContainer.FindConnectionPoint(ref iid, out _connectionPoint);
				}

				// When the control is not a connection point container, _connectionPoint is still
				// null here, so this call throws; the catch logs it and _cookie stays -1.
				_connectionPoint.Advise(this, out _cookie);
			}
			catch (Exception e)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "MessageSink.MessageSink", "Device does not have IVirMessage event source: "+ e.Message);
			}
		}

		~MessageSink()
		{
			Dispose(false);
		}

		protected virtual void Dispose(bool isDisposing)
		{
			try
			{
				// A cookie other than -1 is set only after a successful Advise, which means
				// _connectionPoint is non-null here.
				if (_cookie != -1)
				{
					_connectionPoint.Unadvise(_cookie);
					Marshal.ReleaseComObject(_connectionPoint);
				}
			}
			catch (Exception ex)
			{

				Tracing.WriteLine(Tracing.Severity.Warning, "MessageSink.Dispose", ex.Message);
			}

			// Reset after the try, including when Unadvise throws, so a repeated Dispose skips
			// Unadvise.
			_connectionPoint = null;
			_cookie = -1;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		int COM.IVirMessage.VISendMessage(int errorCode, string message, int flags, int sequenceNumber, int messageTime)
		{
			// The message and error code are traced before forwarding, and 0 is returned whatever
			// the handler does unless it throws.
			Tracing.WriteLine(Tracing.Severity.Debug,"MessageSink.VISendMessage", "received message: "+message+" error code: "+errorCode);
			_sendMessageEventHandler(errorCode,message,flags,sequenceNumber,messageTime);
			return 0;
		}

		int COM.IVirMessage.VIGiveBarcode(string barcode, int flags)
		{
			_giveBarcodeEventHandler(barcode,flags);
			return 0;
		}
	}
}
