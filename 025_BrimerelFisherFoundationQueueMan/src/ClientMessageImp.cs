/*
 * Exposes the queue manager's client operations to COM callers through an IDispatch interface and
 * forwards each call to the static ClientMessage class. Every ClientMessageImp method first checks
 * its string and range arguments. When a check fails it returns 0 without calling ClientMessage;
 * otherwise it converts identifier strings to Guid and reports 1 based on what ClientMessage
 * returns. Subscribe registers OnMessageEventHandler with ClientMessage, and each arriving message
 * body is then passed on to whoever joined the OnMessageArrived event, which ComSourceInterfaces
 * surfaces to COM clients as IClientMessageEvent.OnMessageArrived. The only instance state is that
 * event's delegate field, and the enums supply the integer ranges that Trace and Trace2 accept.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// Describes priority of a message.
    /// </summary>
    public enum MsgPriority
    {
        /// <summary>	
        /// The message has normal priority.	
        /// </summary>	
        Normal = 0,
        /// <summary>	
        /// The message has Priority priority.	
        /// </summary>
        Priority = 1,
        /// <summary>	
        /// The message has Urgent priority.	
        /// </summary>	
        Urgent = 2,
        /// <summary>
        /// Highest is an alias of Urgent with the same value 2, so it adds no fourth level, and
        /// Trace2 still accepts priorities 0 to 2 only.
        /// </summary>
        Highest = Urgent
    }

    /// <summary>
    /// Describes level of tracing.
    /// </summary>	
    public enum TraceLevel
    {
        /// <summary>	
        /// Trace using the trace level from trace configuration file.	
        /// </summary>	
        System = -1,
        /// <summary>	
        /// No trace.	
        /// </summary>
        None = 0,
        /// <summary>	
        /// Fatal errors.	
        /// </summary>	
        Fatal = 1,
        /// <summary>	
        /// Errors.	
        /// </summary>	
        Error = 2,
        /// <summary>	
        /// Warnings.	
        /// </summary>	
        Warning = 3,
        /// <summary>	
        /// Informations.	
        /// </summary>
        Info = 4
    }

    /// <summary>	
    /// Describes type of message.	
    /// </summary>
    public enum MsgType
    {
        /// <summary>	
        /// ASCII string.	
        /// </summary>	
        Ascii = 0,
        /// <summary>	
        /// System.Byte[] object.	
        /// </summary>	
        Binary = 1,
        /// <summary>
        /// These names are aliases sharing the two underlying values: Text, String and Normal equal
        /// Ascii (0), and Serialization, Advanced and Request equal Binary (1), so a switch cannot
        /// hold separate cases for a name and its alias.
        /// </summary>
        Text = Ascii,
        String = Ascii,
        Normal = Ascii,
        Serialization = Binary,
        Advanced = Binary,
        Request = Binary
    }

    /// <summary>
    /// ClientMessage delegate.
    /// </summary>
    /// <param name="messageBody">Message body.</param>
    [ComVisible(false)]
    public delegate void MessageReceiveEventHandler(string messageBody);

    /// <summary>
    /// ClientMessage interface.
    /// </summary>
    [Guid("CAD886B3-B593-41ad-A1F0-5B5FBB933956"),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
     ComVisible(true)]
    public interface IClientMessage
    {
        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="channelId">The identifier of the channel.</param>
        /// <param name="messageBody">The message body.</param>
        /// <param name="secured">True if the message is secured.</param>
        /// <param name="messageIdentifier">The identifier of the message.</param>
        /// <returns>true if the message is sent.</returns>
        [DispId(1)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Send(int channelId, [MarshalAs(UnmanagedType.BStr)] string messageBody, bool secured, [MarshalAs(UnmanagedType.BStr)] out string messageIdentifier);

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="channelId">The identifier of the channel.</param>
        /// <param name="messageIdentifier">The identifier of the message.</param>
        /// <param name="messageBody">The message body.</param>
        /// <param name="secured">True if the message is secured.</param>
        /// <returns>true if the message is sent.</returns>
        [DispId(2)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Send2(int channelId, [MarshalAs(UnmanagedType.BStr)] string messageIdentifier, [MarshalAs(UnmanagedType.BStr)] string messageBody, bool secured);

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="channelId">The identifier of the channel.</param>
        /// <param name="messageBody">The message body.</param>
        /// <param name="secured">True if the message is secured.</param>
        /// <returns>true if the message is sent.</returns>
        [DispId(3)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Send3(int channelId, [MarshalAs(UnmanagedType.BStr)] string messageBody, bool secured);

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="queue">the queue name.</param>
        /// <param name="messageLabel">the message label.</param>
        /// <param name="messageBody">the message body.</param>
        /// <returns>true if the message is sent.</returns>
        [DispId(4)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Send4([MarshalAs(UnmanagedType.BStr)] string queue, [MarshalAs(UnmanagedType.BStr)] string messageLabel, [MarshalAs(UnmanagedType.BStr)] string messageBody);

        /// <summary>
        /// Sets up a subscription on a channel.
        /// </summary>
        /// <param name="queueName">the queue name.</param>
        /// <param name="sessionId">[Out] The identifier of the subscription on the specified channel.</param>
        /// <returns>true if the subscription is done.</returns>
        [DispId(5)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Subscribe([MarshalAs(UnmanagedType.BStr)] string queueName, [MarshalAs(UnmanagedType.BStr)] out string sessionId);

        /// <summary>
        /// Cancels a subscription on a channel.
        /// </summary>
        /// <param name="sessionId">The identifier of the subscription on the specified channel.</param>
        /// <returns>true if the subscription is cancelled.</returns>
        [DispId(6)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Unsubscribe([MarshalAs(UnmanagedType.BStr)] string sessionId);

        /// <summary>
        /// Peeks a message.
        /// </summary>
        /// <param name="queueName">The queue name.</param>
        /// <param name="messageIdentifier">The identifier of the message received.</param>
        /// <param name="messageBody">[Out] The body of the message received.</param>
        /// <returns>true if a message is peeked.</returns>
        [DispId(7)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Peek([MarshalAs(UnmanagedType.BStr)] string queueName, [MarshalAs(UnmanagedType.BStr)] string messageIdentifier, [MarshalAs(UnmanagedType.BStr)] out string messageBody);

        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <param name="queueName">The queue name.</param>
        /// <param name="messageIdentifier">The identifier of the message received.</param>
        /// <param name="messageBody">[Out] The body of the message received.</param>
        /// <returns>true if a message is received.</returns>
        [DispId(8)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Receive([MarshalAs(UnmanagedType.BStr)] string queueName, [MarshalAs(UnmanagedType.BStr)] string messageIdentifier, [MarshalAs(UnmanagedType.BStr)] out string messageBody);

        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <param name="queueName">The queue name.</param>
        /// <param name="msmqMessageLabel">The label of the message received.</param>
        /// <param name="messageBody">[Out] The body of the message received.</param>
        /// <returns>true if a message is received.</returns>
        [DispId(9)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Receive2([MarshalAs(UnmanagedType.BStr)] string queueName, [MarshalAs(UnmanagedType.BStr)] string msmqMessageLabel, [MarshalAs(UnmanagedType.BStr)] out string messageBody);

        /// <summary>
        /// Traces a message.
        /// </summary>
        /// <param name="traceLevel">The trace level. See interface TraceLevel.</param>
        /// <param name="messageBody">The message body.</param>
        /// <returns>true if trace is done.</returns>
        [DispId(10)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Trace(int traceLevel, [MarshalAs(UnmanagedType.BStr)] string messageBody);

        /// <summary>
        /// Traces a message.
        /// </summary>
        /// <param name="messagePriority">the message priority.</param>
        /// <param name="traceLevel">the trace level.</param>
        /// <param name="channelId">the channel ID.</param>
        /// <param name="messageIdentifier">the message ID.</param>
        /// <param name="productName">The trace group.</param>
        /// <param name="methodName">The name of the method.</param>
        /// <param name="messageBody">the message body.</param>
        /// <param name="secured">Ture, if the message is encrypted.</param>
        /// <returns>true if trace is done.</returns>
        [DispId(11)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        int Trace2(int messagePriority, int traceLevel, int channelId, [MarshalAs(UnmanagedType.BStr)] string messageIdentifier, [MarshalAs(UnmanagedType.BStr)] string productName, [MarshalAs(UnmanagedType.BStr)] string methodName, [MarshalAs(UnmanagedType.BStr)] string messageBody, bool secured);
    }

    /// <summary>
    /// ClientMessage COM interface.
    /// </summary>
    [Guid("212E7725-209C-4393-8AC1-0EBF67D07C8C"),
     ProgId("Brimerel.Cougar.QueueManager.IClientMessage"),
     ComSourceInterfaces(typeof(IClientMessageEvent)),
     ClassInterface(ClassInterfaceType.None),
     ComVisible(true)]
    public class ClientMessageImp : IClientMessage
    {
        /// <summary>
        /// Backing field for OnMessageArrived; it holds the combined invocation list and is null
        /// while nobody has joined, which OnMessageEventHandler tests before invoking.
        /// </summary>
        private MessageReceiveEventHandler m_onMessageArrived;
        /// <summary>
        /// The subscriber callback.
        /// </summary>
        public event MessageReceiveEventHandler OnMessageArrived
        {
            // Adds the handler without a lock: each pass builds a new combined delegate from a
            // snapshot and publishes it only if the field still holds that snapshot.
            add
            {
                MessageReceiveEventHandler eventHandler;
                // Snapshot of the current list; on a retry it becomes the value CompareExchange
                // found, so the loop restarts from what another thread just wrote.
                MessageReceiveEventHandler eventHandler2 = m_onMessageArrived;
                do
                {
                    eventHandler = eventHandler2;
                    // Delegate.Combine returns a new delegate rather than changing the snapshot;
                    // combining onto a null snapshot yields the handler itself.
                    MessageReceiveEventHandler value2 = (MessageReceiveEventHandler)Delegate.Combine(eventHandler, value);
                    // CompareExchange writes value2 only if m_onMessageArrived still equals
                    // eventHandler, and it returns what it found. If two threads add A and B at
                    // once, the loser sees the winner's list, loops and combines onto it, so
                    // neither handler is lost.
                    eventHandler2 = System.Threading.Interlocked.CompareExchange(ref m_onMessageArrived, value2,
                        eventHandler);
                } while (eventHandler2 != eventHandler);
            }
            // Mirrors add with Delegate.Remove, using the same compare-and-retry loop.
            remove
            {
                MessageReceiveEventHandler eventHandler;
                MessageReceiveEventHandler eventHandler2 = m_onMessageArrived;
                do
                {
                    eventHandler = eventHandler2;
                    // Remove drops the last occurrence of value; removing a handler that is not in
                    // the list returns the snapshot unchanged, and removing the only handler gives
                    // null.
                    MessageReceiveEventHandler value2 = (MessageReceiveEventHandler)Delegate.Remove(eventHandler, value);
                    eventHandler2 = System.Threading.Interlocked.CompareExchange(ref m_onMessageArrived, value2, eventHandler);
                } while (eventHandler2 != eventHandler);
            }
        }

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="channelId">the channel ID.</param>
        /// <param name="messageBody">the message body.</param>
        /// <param name="secured">Ture, if the message is encrypted.</param>
        /// <param name="messageIdentifier">The identifier of the message sent.</param>
        /// <returns>true if the message is sent.</returns>
        public int Send(int channelId, string messageBody, bool secured, out string messageIdentifier)
        {
            int retVal = 0;
            // The out parameter is set first, so every return path, including the empty-body one,
            // hands back null unless a send succeeds.
            messageIdentifier = null;

            // A null or empty body is rejected before anything is sent, returning 0 with
            // messageIdentifier still null.
            if (string.IsNullOrEmpty(messageBody))
            {
                return retVal;
            }

            // The assignment inside the condition stores the identifier that ClientMessage.Send
            // returns and tests it in one step: a non-null identifier gives 1, and null gives 0.
            retVal = ((messageIdentifier = ClientMessage.Send(channelId, messageBody, secured)) != null) ? 1 : 0;
            return retVal;
        }

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="channelId">the channel ID.</param>
        /// <param name="messageIdentifier">the message ID.</param>
        /// <param name="messageBody">the message body.</param>
        /// <param name="secured">Ture, if the message is encrypted.</param>
        /// <returns>true if the message is sent.</returns>
        public int Send2(int channelId, string messageIdentifier, string messageBody, bool secured)
        {
            int retVal = 0;

            if (!string.IsNullOrEmpty(messageBody))
            {
                // An empty messageIdentifier gets a fresh Guid; otherwise the string is parsed, so
                // text that is not in a Guid format makes the Guid constructor throw instead of
                // returning 0. This calls the overload that takes a Guid, and success means a
                // non-null return.
                retVal = (ClientMessage.Send(channelId, string.IsNullOrEmpty(messageIdentifier) ? Guid.NewGuid() : new Guid(messageIdentifier), messageBody, secured) != null) ? 1 : 0;
            }

            return retVal;
        }

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="channelId">the channel ID.</param>
        /// <param name="messageBody">the message body.</param>
        /// <param name="secured">Ture, if the message is encrypted.</param>
        /// <returns>true if the message is sent.</returns>
        public int Send3(int channelId, string messageBody, bool secured)
        {
            int retVal = 0;

            if (!string.IsNullOrEmpty(messageBody))
            {
                // Same call as Send, but the returned identifier is discarded and only whether it
                // is non-null is reported.
                retVal = (ClientMessage.Send(channelId, messageBody, secured) != null) ? 1 : 0;
            }

            return retVal;
        }

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="queue">the queue name.</param>
        /// <param name="messageLabel">the message label.</param>
        /// <param name="messageBody">the message body.</param>
        /// <returns>true if the message is sent.</returns>
        public int Send4(string queue, string messageLabel, string messageBody)
        {
            int retVal = 0;

            // Only the body is checked; queue and messageLabel reach ClientMessage.Send as given,
            // even when they are null or empty.
            if (!string.IsNullOrEmpty(messageBody))
            {
                // Sends by queue name and label rather than by channel ID, and always as
                // MsgType.Ascii.
                retVal = (ClientMessage.Send(MsgType.Ascii, queue, messageLabel, messageBody) != null) ? 1 : 0;
            }

            return retVal;
        }

        /// <summary>
        /// Peeks a message.
        /// </summary>
        /// <param name="queueName">The queue name.</param>
        /// <param name="messageIdentifier">The identifier of the message received.</param>
        /// <param name="messageBody">The body of the message received.</param>
        /// <returns>true if a message is peeked.</returns>
        public int Peek(string queueName, string messageIdentifier, out string messageBody)
        {
            int retVal = 0;
            messageBody = null;

            // An empty queue name returns 0 with messageBody null, and no peek is attempted.
            if (!string.IsNullOrEmpty(queueName))
            {
                long timeout;
                // With an identifier the peek targets that Guid; otherwise the overload without
                // one is used. The result is converted with a (string) cast, so a non-string
                // object would throw InvalidCastException, and the timeout out value is not used
                // afterwards.
                messageBody = (!string.IsNullOrEmpty(messageIdentifier)) ? (string)ClientMessage.Peek(out timeout, MsgType.Ascii, queueName, new Guid(messageIdentifier)) : (string)ClientMessage.Peek(out timeout, MsgType.Ascii, queueName);
                // 1 is returned whenever the queue name is non-empty, so a 1 does not by itself
                // guarantee that messageBody is non-null.
                retVal = 1;
            }

            return retVal;
        }

        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <param name="queueName">The queue name.</param>
        /// <param name="messageIdentifier">The identifier of the message received.</param>
        /// <param name="messageBody">The body of the message received.</param>
        /// <returns>true if a message is received.</returns>
        public int Receive(string queueName, string messageIdentifier, out string messageBody)
        {
            int retVal = 0;
            messageBody = null;

            if (!string.IsNullOrEmpty(queueName))
            {
                // Unlike Peek, the result is converted with as, so a non-string result leaves
                // messageBody null instead of throwing; the identifier string goes through new
                // Guid as in Send2.
                messageBody = (!string.IsNullOrEmpty(messageIdentifier)) ? ClientMessage.Receive(MsgType.Ascii, queueName, new Guid(messageIdentifier)) as string : ClientMessage.Receive(MsgType.Ascii, queueName) as string;
                // As in Peek, 1 reports that the call was made, not that a body came back.
                retVal = 1;
            }

            return retVal;
        }

        /// <summary>
        /// Receives a message.
        /// </summary>
        /// <param name="queueName">The queue name.</param>
        /// <param name="msmqMessageLabel">The label of the message received.</param>
        /// <param name="messageBody">[Out] The body of the message received.</param>
        /// <returns>true if a message is received.</returns>
        public int Receive2(string queueName, string msmqMessageLabel, out string messageBody)
        {
            int retVal = 0;
            messageBody = null;

            // Both the queue name and the label must be non-empty; otherwise 0 is returned with
            // messageBody null.
            if (!string.IsNullOrEmpty(queueName) && !string.IsNullOrEmpty(msmqMessageLabel))
            {
                // Selects the message by label through the overload that takes a string, with the
                // same as conversion as Receive.
                messageBody = ClientMessage.Receive(MsgType.Ascii, queueName, msmqMessageLabel) as string;
                retVal = 1;
            }

            return retVal;
        }

        /// <summary>
        /// Traces a message.
        /// </summary>
        /// <param name="traceLevel">The trace level. See interface TraceLevel.</param>
        /// <param name="messageBody">The message body.</param>
        /// <returns>true if trace is done.</returns>
        public int Trace(int traceLevel, string messageBody)
        {
            int retVal = 0;

            // Accepts only 1 (Fatal) through 4 (Info), so System (-1) and None (0) are rejected
            // along with anything outside that range; for example, traceLevel 0 or 5 returns 0 and
            // nothing is traced.
            if ((traceLevel <= (int)TraceLevel.Info) && (traceLevel >= (int)TraceLevel.Fatal) && !string.IsNullOrEmpty(messageBody))
            {
                // The checked int is cast back to TraceLevel, and the fixed true is passed on as
                // ClientMessage.Trace's third argument.
                ClientMessage.Trace((BrimerelFisher.Foundation.QueueManager.TraceLevel)traceLevel, messageBody, true);
                retVal = 1;
            }

            return retVal;
        }

        /// <summary>
        /// Traces a message.
        /// </summary>
        /// <param name="messagePriority">the message priority.</param>
        /// <param name="traceLevel">the trace level.</param>
        /// <param name="channelId">the channel ID.</param>
        /// <param name="messageIdentifier">the message ID.</param>
        /// <param name="productName">The trace group.</param>
        /// <param name="methodName">The name of the method.</param>
        /// <param name="messageBody">the message body.</param>
        /// <param name="secured">Ture, if the message is encrypted.</param>
        /// <returns>true if trace is done.</returns>
        public int Trace2(int messagePriority, int traceLevel, int channelId, string messageIdentifier, string productName, string methodName, string messageBody, bool secured)
        {
            int retVal = 0;

            // Adds a priority check of 0 (Normal) to 2 (Urgent) on top of Trace's level and body
            // checks; for example, priority 3 with level 4 returns 0.
            if ((traceLevel <= (int)TraceLevel.Info) && (traceLevel >= (int)TraceLevel.Fatal) && (messagePriority <= (int)MsgPriority.Urgent) && (messagePriority >= (int)MsgPriority.Normal) && !string.IsNullOrEmpty(messageBody))
            {
                // messageIdentifier goes straight to new Guid, so a null, empty or non-Guid string
                // throws here rather than returning 0. productName and methodName are passed
                // through as given.
                ClientMessage.Trace((BrimerelFisher.Foundation.QueueManager.MsgPriority)messagePriority, (BrimerelFisher.Foundation.QueueManager.TraceLevel)traceLevel, channelId, new Guid(messageIdentifier), productName, methodName, messageBody, secured);
                retVal = 1;
            }

            return retVal;
        }

        /// <summary>
        /// Sets up a subscription on a channel.
        /// </summary>
        /// <param name="queueName">the queue name.</param>
        /// <param name="sessionId">[Out] The identifier of the subscription on the specified channel.</param>
        /// <returns>true if the subscription is done.</returns>
        public int Subscribe(string queueName, out string sessionId)
        {
            int retVal = 0;
            sessionId = null;

            if (string.IsNullOrEmpty(queueName))
            {
                return retVal;
            }

            // OnMessageEventHandler is handed to ClientMessage.Subscribe as the callback. The
            // ToString text of the result becomes the session ID returned to the caller, and
            // Unsubscribe expects that text to parse back as a Guid.
            retVal = ((sessionId = ClientMessage.Subscribe(queueName, OnMessageEventHandler).ToString()) != null) ? 1 : 0;
            return retVal;
        }

        /// <summary>
        /// Cancels a subscription on a channel.
        /// </summary>
        /// <param name="sessionId">The identifier of the subscription on the specified channel.</param>
        /// <returns>true if the subscription is cancelled.</returns>
        public int Unsubscribe(string sessionId)
        {
            int retVal = 0;
            // sessionId must be Guid text, such as the one Subscribe returned, or the Guid
            // constructor throws. Otherwise 1 is returned, since ClientMessage.Unsubscribe gives
            // back no result to test.
            ClientMessage.Unsubscribe(new Guid(sessionId));
            retVal = 1;
            return retVal;
        }

        /// <summary>
        /// Callback registered by Subscribe: it ignores the sender and passes only
        /// messageEventArgs.MessageBody to the OnMessageArrived subscribers, and through them to
        /// COM sinks of IClientMessageEvent.
        /// </summary>
        private void OnMessageEventHandler(object sender, MessageEventArgs messageEventArgs)
        {
            // With no subscribers the field is null and the arriving message is not passed on.
            if (m_onMessageArrived != null)
            {
                m_onMessageArrived(messageEventArgs.MessageBody);
            }
        }
    }

    /// <summary>
    /// ClientMessage COM interface for the subscriber callback.
    /// </summary>
    [Guid("2265BACA-3E44-4778-A733-F9EEE1024B6E"),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch),
     ComVisible(true)]
    public interface IClientMessageEvent
    {
        /// <summary>
        /// The subscriber callback.
        /// </summary>
        /// <param name="messageBody">message body</param>
        [DispId(1)]
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.Error)]
        void OnMessageArrived([MarshalAs(UnmanagedType.BStr)] string messageBody);
    }
}
