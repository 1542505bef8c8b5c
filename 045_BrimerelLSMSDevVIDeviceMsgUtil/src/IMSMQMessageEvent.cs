/*
 * Defines the two callbacks sent back to clients: a received message from a named queue, and an
 * acknowledgement of a registration request. The same pair appears as .NET delegates, as an
 * IUnknown interface and as an IDispatch interface with DispIds, so both early-bound and
 * late-bound clients can receive them.
 */
using System;
using System.Runtime.InteropServices;

namespace Brimerel.LSMS.DevVI.DeviceMsgUtil
{
    // Delegates raised by interface
    public delegate void OnReceiveDelegate(string fromQueueName, string topic, string ID, string type, string status, string timeout, string reason);
    /// <summary>
    /// Carries only a success flag, with no queue name or reason.
    /// </summary>
    public delegate void OnRegisterAckDelegate(bool registerOK);

    /// <summary>
    /// COM interface callbacks (Required for application compatability)
    /// </summary>
    [ComVisible(true)]
    [Guid("0E7CAE44-5D0C-4597-8574-0E3153401C9F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMSMQMessageEvent
    {
        /// <summary>
        /// Member order sets the vtable slots of this IUnknown interface, so reordering or
        /// inserting members breaks compiled clients.
        /// </summary>
        void OnReceive(
            [MarshalAs(UnmanagedType.BStr)]string fromQueueName, 
            [MarshalAs(UnmanagedType.BStr)]string topic, 
            [MarshalAs(UnmanagedType.BStr)]string ID, 
            [MarshalAs(UnmanagedType.BStr)]string type, 
            [MarshalAs(UnmanagedType.BStr)]string status, 
            [MarshalAs(UnmanagedType.BStr)]string timeout, 
            [MarshalAs(UnmanagedType.BStr)]string reason);


        void OnRegisterAck(bool registerOK);
    }


    /// <summary>
    /// Dispatch definitions of COM interface callbacks (Required for application compatability)
    /// </summary>
    [ComVisible(true)]
    [Guid("F122E632-F53F-48f9-9B8E-1F7DCD0521A6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMSMQMessageEventDisp
    {
        /// <summary>
        /// DispIds 1 and 2 must not change because late-bound callers bind by these numbers; the
        /// parameter list mirrors OnReceiveDelegate.
        /// </summary>
        [DispId(1)]
        void OnReceive(
            [MarshalAs(UnmanagedType.BStr)]string fromQueueName, 
            [MarshalAs(UnmanagedType.BStr)]string topic, 
            [MarshalAs(UnmanagedType.BStr)]string ID, 
            [MarshalAs(UnmanagedType.BStr)]string type, 
            [MarshalAs(UnmanagedType.BStr)]string status, 
            [MarshalAs(UnmanagedType.BStr)]string timeout, 
            [MarshalAs(UnmanagedType.BStr)]string reason);

        [DispId(2)]
        void OnRegisterAck(bool registerOK);
    }
}
