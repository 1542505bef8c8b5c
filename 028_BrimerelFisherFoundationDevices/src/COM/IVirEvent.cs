namespace BrimerelFisher.Foundation.Devices.COM
{
	using System;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Dispatch interface for device events; the DispId values fix each method's dispatch slot and
	/// must not change.
	/// </summary>
	[ComImport, ComVisible(true), 
		Guid("D1C958CA-FAEC-11D0-8332-A84BA2336C80"), 
		InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IVirEvent
	{

		/// <summary>
		/// Sends a IVirEvent's event. An IVirEvent must send a VIButtonPreChange 
		/// event if the user attempts to stop a sequence from a client 
		/// window.
		/// <param name="events">the event to issue</param>
		/// </summary>
		/// <returns></returns>
		[
		DispId(1)]
		[return:MarshalAs(UnmanagedType.Error)
		]
		int VISendEvents(int events);

		/// <summary>
		/// Sends a IVirEvent's event with an additional message.
		/// <param name="events">the event to issue</param>
		/// <param name="message">the message to attach to the event</param>
		/// </summary>
		/// <returns></returns>
		[
		DispId(2)]
		[return:MarshalAs(UnmanagedType.Error)
		]
		int VISendEventWithMsg(int events, string message);

		/// <summary>
		/// Sends a IVirEvent's event and parameters.
		/// An IVirEvent sends the VIParamDevicePrePowerOn event to the driver before 
		/// it initializes the device. This gives the driver the opportunity to 
		/// initialize itself.
		/// Also, An IVirEvent must send the VIDevicePreExpose event before
		/// exposure of the physical device begins.  This
		/// gives the driver the opportunity to insert idle time before exposing the device.
		/// <param name="events">the event to issue</param>
		/// <param name="parameter1">the first parameter</param>
		/// <param name="parameter2">the second parameter</param>
		/// </summary>
		/// <returns></returns>
		[
		DispId(3)]
		[return:MarshalAs(UnmanagedType.Error)
		]
		int VISendEventWithParms(int events, int parameter1, int parameter2);

		/// <summary>
		/// Sends a IVirEvent's event and parameters, along with a message.
		/// An IVirEvent sends the VIParamDevicePrePowerOn event to the driver before 
		/// it initializes the device. This gives the driver the opportunity to 
		/// initialize itself.
		/// Also, An IVirEvent must send the VIDevicePreExpose event before
		/// exposure of the physical device begins.  This
		/// gives the driver the opportunity to insert idle time before exposing the device.
		/// <param name="events">the event to issue</param>
		/// <param name="parameter1">the first parameter</param>
		/// <param name="parameter2">the second parameter</param>
		/// <param name="message">the message to attach to the event</param>
		/// </summary>
		/// <returns></returns>
		[
		DispId(4)]
		[return:MarshalAs(UnmanagedType.Error)
		]
		int VISendEventParmsAndMsg(int events, int parameter1, int parameter2, string message);

		/// <summary>
		/// Sends an Error Record XML-parseable string to Acquire to log an error.
		/// </summary>
		/// <param name="xmlRecords">the string of XML error records.</param>
		/// <returns></returns>
		[
		DispId(5)]
		[return:MarshalAs(UnmanagedType.Error)
		]
		int VIAddErrorRecords(string xmlRecords);
	}
}
