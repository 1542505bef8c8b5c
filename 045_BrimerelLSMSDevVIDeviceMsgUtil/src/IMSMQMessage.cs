/*
 * Declares the dual COM interface through which a client opens a queue, sends messages, registers
 * or unregisters, and shuts down. String parameters are marshalled as BSTRs, and the fixed DispIds
 * let late-bound callers invoke members by number.
 */
using System;
using System.Runtime.InteropServices;

namespace Brimerel.LSMS.DevVI.DeviceMsgUtil
{
    /// <summary>
    /// This interface definition is exposed by the C# interop DLL
    /// </summary>
    [ComVisible(true)]
    [Guid("5c9bf31b-0e48-3503-9b2f-5a80e1d936cb")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMSMQMessage
    {
        [DispId(1)]
        bool Initialize([MarshalAs(UnmanagedType.BStr)]string queueName);

        [DispId(2)]
        void Shutdown();

        /// <summary>
        /// The last five strings share names with MessageBody's five XML elements; timeout is
        /// passed as text, not a number.
        /// </summary>
        [DispId(3)]
        bool Send(
            [MarshalAs(UnmanagedType.BStr)]string toQueueName, 
            [MarshalAs(UnmanagedType.BStr)]string topic, 
            [MarshalAs(UnmanagedType.BStr)]string ID, 
            [MarshalAs(UnmanagedType.BStr)]string type, 
            [MarshalAs(UnmanagedType.BStr)]string status, 
            [MarshalAs(UnmanagedType.BStr)]string timeout, 
            [MarshalAs(UnmanagedType.BStr)]string reason);

        [DispId(4)]
        bool Register(bool register);
    }
}
