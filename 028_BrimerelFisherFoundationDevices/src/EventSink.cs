/*
 * Connects a device control's event source to five caller-supplied delegates. The constructor
 * subscribes in one of two ways, depending on the control. A COM control that exposes connection
 * points gets this object advised as its IVirEvent sink, so all five interface methods forward to
 * the delegates. Any other control only has its VIAddErrorRecords .NET event bound by reflection.
 * Dispose, called directly or from the finalizer, undoes whichever subscription was made, and the
 * cookie shows which path was taken.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Devices
{
	/// <summary>
	/// Encapsule d'un evenement de type IVirEvent
	/// </summary>
	internal class EventSink : COM.IVirEvent, IDisposable
	{
		private IConnectionPoint _connectionPoint;
		private readonly object _comObject;

		private readonly IVirEvent_VISendEventsEventHandler _sendEventsHandler;
		private readonly IVirEvent_VISendEventWithMsgEventHandler _sendEventWithMsgHandler;
		private readonly IVirEvent_VISendEventWithParmsEventHandler _sendEventWithParmsHandler;
		private readonly IVirEvent_VISendEventParmsAndMsgEventHandler _sendEventParmsAndMsgHandler;
		private readonly IVirEvent_VIAddErrorRecordsEventHandler _addErrorRecordsHandler;

		/// <summary>
		/// A value of -1 means no connection-point advise is active. Dispose uses it to choose
		/// between unadvising and removing the reflected handler, and resets it so a repeated
		/// Dispose skips Unadvise.
		/// </summary>
		private int _cookie = -1;

		/// <summary>
		/// Constructeur de la classe
		/// </summary>
		/// <param name="controlType">Type du control</param>
		/// <param name="control">Control</param>
		public EventSink(Type controlType, object control, IVirEvent_VISendEventsEventHandler sendEventsHandler,
			IVirEvent_VISendEventWithMsgEventHandler	sendEventWithMsgHandler, 
			IVirEvent_VISendEventWithParmsEventHandler	sendEventWithParmsHandler,
			IVirEvent_VISendEventParmsAndMsgEventHandler sendEventParmsAndMsgHandler, 
			IVirEvent_VIAddErrorRecordsEventHandler addErrorRecordsHandler)
		{
			_sendEventsHandler = sendEventsHandler;
			_sendEventWithMsgHandler = sendEventWithMsgHandler;
			_sendEventWithParmsHandler = sendEventWithParmsHandler;
			_sendEventParmsAndMsgHandler = sendEventParmsAndMsgHandler;
			_addErrorRecordsHandler = addErrorRecordsHandler;

			try
			{
				Tracing.WriteLine(Tracing.Severity.Debug,"EventSink.EventSink","interface GUID = "+ typeof(COM.IVirEvent).GUID);
				// On the COM path the connection point is looked up by the GUID of COM.IVirEvent,
				// and Advise hands back the cookie that Unadvise needs later; if no connection
				// point is found, _cookie stays -1.
				if (control is IConnectionPointContainer connectionPointContainer)
				{
					Tracing.WriteLine(Tracing.Severity.Debug, "EventSink.EventSink", "connectionPointContainer != null");
					var iid = typeof(COM.IVirEvent).GUID;
					connectionPointContainer.FindConnectionPoint(ref iid, out _connectionPoint);
					Tracing.WriteLine(Tracing.Severity.Debug, "EventSink.EventSink", "FindConnectionPoint");
					if (_connectionPoint != null)
					{
						_connectionPoint.Advise(this, out _cookie);
						Tracing.WriteLine(Tracing.Severity.Debug, "EventSink.EventSink", "Advise");
					}
				}
				else
				{
					// Set only on this path, so Dispose's reflection branch can run only for
					// controls that came through here.
					_comObject = control;

					EventInfo eventInfo = controlType.GetEvent("VIAddErrorRecords");
					if (eventInfo != null)
					{
						// The delegate type is read from the add accessor's parameter, so the
						// created handler matches whatever delegate type the control's event
						// declares.
						Type delegateType = eventInfo.GetAddMethod().GetParameters()[0].ParameterType;
						eventInfo.AddEventHandler(control, Delegate.CreateDelegate(delegateType,this,"DotNetVIAddErrorRecords"));
					}
				}
			}
			catch (Exception e)
			{
				// Any failure is logged and swallowed, which leaves the sink without a
				// subscription, so the device never calls its delegates.
				Tracing.WriteLine(Tracing.Severity.Error, "EventSink.EventSink", "Device does not have IVirEvent event source: "+ e.Message);
			}
		}

		~EventSink()
		{
			Dispose(false);
		}

		/// <summary>
		/// Libere les ressources
		/// </summary>
		protected virtual void Dispose(bool isDisposing)
		{
			try
			{
				// This is checked before _comObject because a control advised through a connection
				// point never sets _comObject, and a control bound by reflection never changes the
				// cookie.
				if (_cookie != -1)
				{
					if (_connectionPoint != null)
					{
						_connectionPoint.Unadvise(_cookie);
						Marshal.ReleaseComObject(_connectionPoint);
					}
				}
				else if (_comObject != null)
				{
					EventInfo eventInfo = _comObject.GetType().GetEvent("VIAddErrorRecords");
					if (null != eventInfo)
					{
						Type delegateType = eventInfo.GetRemoveMethod().GetParameters()[0].ParameterType;
						// A freshly created delegate still removes the earlier one, because
						// delegates with the same target and method compare equal.
						eventInfo.RemoveEventHandler(_comObject, Delegate.CreateDelegate(delegateType, this, "DotNetVIAddErrorRecords"));
					}
				}
			}
			catch (Exception ex)
			{
				Tracing.WriteLine(Tracing.Severity.Warning, "EventSink.Dispose", ex.Message);
			}
			finally
			{
				// Cleared in finally, so even after a failed Unadvise a later Dispose call does
				// not try it again.
				_connectionPoint = null;
				_cookie = -1;
			}
		}

		/// <summary>
		/// Libere les ressources
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Reached only through the reflection path, and forwards to the same handler as the
		/// interface method VIAddErrorRecords.
		/// </summary>
		private int DotNetVIAddErrorRecords(string xmlRecords)
		{
			_addErrorRecordsHandler(xmlRecords);
			return 0;
		}

		/// <summary>
		/// Each interface method passes its arguments unchanged to the matching delegate and
		/// returns 0; an exception thrown by a delegate is not caught here.
		/// </summary>
		int COM.IVirEvent.VISendEvents(int events)
		{
			_sendEventsHandler(events);
			return 0;
		}

		int COM.IVirEvent.VISendEventWithMsg(int events, string message)
		{
			_sendEventWithMsgHandler(events, message);
			return 0;
		}

		int COM.IVirEvent.VISendEventWithParms(int events, int parameter1, int parameter2)
		{
			_sendEventWithParmsHandler(events, parameter1, parameter2);
			return 0;
		}

		int COM.IVirEvent.VISendEventParmsAndMsg(int events, int parameter1, int parameter2, string message)
		{
			_sendEventParmsAndMsgHandler(events, parameter1, parameter2,message);
			return 0;
		}

		int COM.IVirEvent.VIAddErrorRecords(string xmlRecords)
		{
			_addErrorRecordsHandler(xmlRecords);
			return 0;
		}
	}
}
