/*
 * Builds XML-wrapped messages and writes them to MSMQ private queues, and lets callers read or
 * watch those queues. Static Send and Trace methods build a ClientMessage and call Send(bool),
 * which runs ThreadProc on a new thread. A ClientMessage holds either a text body inside an
 * MSG/BODY document or an object paired with an XML header in a Serialization wrapper. ThreadProc
 * writes either to LocalMessageQueue or to a queue picked from listener settings peeked from a
 * configuration queue, and it may drop the message against a severity threshold found in those
 * settings. Static Peek and Receive overloads call MsmqWrapper and unwrap results through
 * ExtractMessageBody or Serialization.ClientObject. Subscribe and Monitor keep a subscriber
 * instance in the static RegisteredClients map and run asynchronous receive or peek loops that
 * raise the caller's event until the session is ended.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Messaging;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Xml;
using System.Xml.XPath;

namespace BrimerelFisher.Foundation.QueueManager
{
    public class ClientMessage: IDisposable
    {
        #region Private properties and methods

        /// <summary>
        /// Maps each message field to the XML element or attribute name the constructors emit. The
        /// XmlHeader entry is instead a format string whose {0} receives the built document's
        /// OuterXml, so the sent text starts with an XML declaration. Keys are boxed
        /// ClientMsgFields values, so lookups must use that enum.
        /// </summary>
        private readonly Dictionary<Enum, String> _messageConstructTemplateDictionary = new Dictionary<Enum, String>
                                                                                                  {
                                                                                                      {
                                                                                                          ClientMsgFields.Timestamp,
                                                                                                          "TIMESTAMP"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Identifier,
                                                                                                          "IDENTIFIER"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.HostName,
                                                                                                          "HOSTNAME"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Product,
                                                                                                          "PRODUCT"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Assembly,
                                                                                                          "ASSEMBLY"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.ProcessId,
                                                                                                          "PROCESSID"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Method,
                                                                                                          "METHOD"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Source,
                                                                                                          "SOURCE"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Severity,
                                                                                                          "SEVERITY"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.MessageBody,
                                                                                                          "BODY"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Message,
                                                                                                          "MSG"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Version,
                                                                                                          "VERSION"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.XmlHeader,
                                                                                                          "<?xml version='1.0' encoding='UTF-8'?>{0}"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.Channel,
                                                                                                          "CHANNEL"
                                                                                                          },
                                                                                                      {
                                                                                                          ClientMsgFields.
                                                                                                          ThreadId,
                                                                                                          "THREADID"
                                                                                                          }
                                                                                                  };

        /// <summary>
        /// Lists the same names as the dictionary values in enum order, but stops at CHANNEL with
        /// no THREADID entry; the constructors take their names from the dictionary, not from this
        /// array.
        /// </summary>
        private readonly String[] _messageConstructTemplate =
            {
                "TIMESTAMP",
                "IDENTIFIER",
                "HOSTNAME",
                "PRODUCT",
                "ASSEMBLY",
                "PROCESSID",
                "METHOD",
                "SOURCE",
                "SEVERITY",
                "BODY",
                "MSG",
                "VERSION",
                "<?xml version='1.0' encoding='UTF-8'?>{0}",
                "CHANNEL"
            };

        /// <summary>
        /// Key type for the name dictionary. Message names the MSG root element and MessageBody the
        /// BODY child, which ExtractMessageBody finds by the path /MSG/BODY.
        /// </summary>
        private enum ClientMsgFields { Timestamp, Identifier, HostName, Product, Assembly, ProcessId, Method, Source, Severity, MessageBody, Message, Version, XmlHeader, Channel, ThreadId };

        /// <summary>
        /// Selects routing and payload kind: Binary sends a Serialization, Ascii a string.
        /// Subscribe sets it from the callback type; each constructor sets it to match the payload
        /// it builds.
        /// </summary>
        private MsgType _msgType;

        /// <summary>
        /// Module name recorded by the constructors. ThreadProc matches it against the MODULE
        /// attribute when looking up a per-client severity threshold, and it forms the middle part
        /// of MessageLabel.
        /// </summary>
        private readonly string _moduleName;

        /// <summary>
        /// Channel number as text, matched against the CHANNEL attribute in the same threshold
        /// lookup.
        /// </summary>
        private readonly string _channelId;

        /// <summary>
        /// Written into the IDENTIFIER element and returned by Send(bool) as a string.
        /// </summary>
        private Guid _messageIdentifier;

        /// <summary>
        /// Handed to MsmqWrapper.Send in both branches of ThreadProc.
        /// </summary>
        private readonly MsgPriority _messagePriority;

        /// <summary>
        /// Severity of this message. ThreadProc skips the threshold check when it equals
        /// TraceLevel.System, and otherwise drops the message when it compares greater than the
        /// configured threshold.
        /// </summary>
        private readonly TraceLevel _traceLevel;

        /// <summary>
        /// Forwarded only by Ascii sends; the object constructor sets it to false.
        /// </summary>
        private readonly bool _secured;

        /// <summary>
        /// Queue opened by Register for a subscription; it stays null on instances built for
        /// sending. Register returns early once it is set, and Dispose closes it.
        /// </summary>
        private MessageQueue _queueSubscription;

        /// <summary>
        /// Re-arm flag. The completion handlers start the next BeginReceive or BeginPeek only while
        /// it is true, so clearing it ends the loop after the callback that is currently running.
        /// </summary>
        private bool _subscribed;

        /// <summary>
        /// Session id to subscriber map for the whole process. It keeps subscriber instances
        /// reachable so their queues and handlers stay alive, and lets a session id find its
        /// instance again.
        /// </summary>
        private static readonly Dictionary<Guid, ClientMessage> RegisteredClients;

        #endregion
        
        #region Public properties

        /// <summary>
        /// Passed to MsmqWrapper.Send as the recoverable flag; the constructors set it from
        /// needMessageRecoverable.
        /// </summary>
        public bool IsMessageRecoverable { get; set; }

        /// <summary>
        /// Queue message label. The constructors set it to timestamp_module_identifier, and the
        /// public Send overload with a label argument replaces it when a label is given.
        /// </summary>
        public String MessageLabel { get; set; }

        /// <summary>
        /// Payload handed to MsmqWrapper.Send: the full XML string for Ascii messages or a
        /// Serialization for Binary ones. ThreadProc casts it with as, so the wrong kind of value
        /// arrives at the wrapper as null.
        /// </summary>
        public object Message { get; set; }

        /// <summary>
        /// When set, ThreadProc sends straight to this queue and skips the listener settings and
        /// the severity threshold. A value starting with FormatName:Direct is used as given; any
        /// other value is treated as a local private queue name.
        /// </summary>
        public String LocalMessageQueue { get; set; }

        #endregion
        
        #region Queue subscription
        /// <summary>
        /// Creates a bare instance with no message content; the private Subscribe uses it for
        /// subscribers, then sets _msgType and calls Register.
        /// </summary>
        protected ClientMessage()
        {
        }

        /// <summary>
        /// Creates the session map once, before any static member of the class is used.
        /// </summary>
        static ClientMessage()
        {
            RegisteredClients = new Dictionary<Guid, ClientMessage>();
        }

        /// <summary>
        /// Callback shape for text subscriptions; it receives the lookup id and the extracted BODY
        /// text through MessageEventArgs.
        /// </summary>
        public delegate void MessageEventHandler(object source, MessageEventArgs messageEventArgs);
        /// <summary>
        /// Callback shape for object subscriptions; it receives the lookup id and the deserialized
        /// client object.
        /// </summary>
        public delegate void SerializationEventHandler(object source, SerializationEventArgs serializationEventArgs);
        /// <summary>
        /// Raised by Post(long, string); Register adds the caller's MessageEventHandler to it.
        /// </summary>
        public event MessageEventHandler OnMessageEventHandler;
        /// <summary>
        /// Raised by Post(long, object); Register adds the caller's SerializationEventHandler to
        /// it.
        /// </summary>
        public event SerializationEventHandler OnSerializationEventHandler;

        /// <summary>
        /// Starts a receive loop for an object queue, so messages are removed as they arrive. A
        /// null or empty queue name returns a fixed GUID instead of a new session, and Unsubscribe
        /// rejects that GUID.
        /// </summary>
        public static Guid Subscribe(String queueName, SerializationEventHandler callback)
        {
            // Default result for an empty queue name; UnMonitor and Unsubscribe throw when given
            // this same GUID.
            Guid id = new Guid("713f290c-a31a-49c1-a37f-b10abaa87a98");
            if (String.IsNullOrEmpty(queueName))
                return id;

            // false selects receive mode rather than peek mode.
            id = Subscribe(false, queueName, callback);
            return id;
        }

        /// <summary>
        /// Ends a receive session. The fixed GUID throws ArgumentOutOfRangeException, and an
        /// unknown or already removed session returns without doing anything. A known session stops
        /// re-arming, has its queue disposed and is removed from the map.
        /// </summary>
        public static void Unsubscribe(Guid session)
        {
            // Guid.ToString gives lowercase hyphenated digits, so the text comparison matches the
            // lowercase literal.
            if (session.ToString().CompareTo("713f290c-a31a-49c1-a37f-b10abaa87a98") == 0)
                throw new ArgumentOutOfRangeException(String.Format("ClientMessage.Unsubscribe(Guid session): invalid session id"));

            if (!RegisteredClients.ContainsKey(session))
                return;

            // The flag is cleared before Dispose, so a handler that completes after this point
            // does not issue another BeginReceive.
            RegisteredClients[session]._subscribed = false;
            RegisteredClients[session].Dispose();
            RegisteredClients.Remove(session);
        }

        /// <summary>
        /// Text counterpart of the object Subscribe. The MessageEventHandler type makes the private
        /// Subscribe choose Ascii and the XML string formatter.
        /// </summary>
        public static Guid Subscribe(String queueName, MessageEventHandler callback)
        {
            Guid id = new Guid("713f290c-a31a-49c1-a37f-b10abaa87a98");
            if (String.IsNullOrEmpty(queueName))
                return id;

            id = Subscribe(false, queueName, callback);
            return id;
        }

        /// <summary>
        /// Sends one message straight to the named queue rather than through the listener routing,
        /// because LocalMessageQueue is set. Returns the new message identifier as a string,
        /// possibly before the asynchronous write has finished.
        /// </summary>
        public static String Send(MsgType messageType, String queue, string messageLabel, object message, bool needMessageRecoverable)
        {
            // An empty queue name and a null message both throw ArgumentNullException before
            // anything is built.
            if (String.IsNullOrEmpty(queue))
                throw new ArgumentNullException(queue, String.Format("ClientMessage.Send(MsgType messageType, string queueName, string messageLabel, object message): null or empty queueName"));

            if (message == null)
                throw new ArgumentNullException(String.Format("ClientMessage.Send(MsgType messageType, string queueName, string messageLabel, object message): null message"));

            // For Ascii the text constructor receives message as string, so a non-string message
            // passes null as the body. Otherwise the object is deep-copied through
            // BinaryFormatter, so later changes by the caller do not reach the object being sent,
            // and the object must be serializable.
            ClientMessage clientMessage = (messageType == MsgType.Ascii) 
                                        ? new ClientMessage(MsgPriority.Normal, TraceLevel.System, -1, Guid.NewGuid(), null, null, message as string, true, needMessageRecoverable) 
                                        : new ClientMessage(MsgPriority.Normal, TraceLevel.System, -1, Guid.NewGuid(), DeepCopy(message), needMessageRecoverable);

            // Setting this makes ThreadProc take the direct-queue path.
            clientMessage.LocalMessageQueue = queue;

            // An empty label keeps the constructor's timestamp_module_identifier label.
            if( !String.IsNullOrEmpty(messageLabel) )
                clientMessage.MessageLabel = messageLabel;

            // true starts the write on a new thread.
            return clientMessage.Send(true);
        }
        
        /// <summary>
        /// Non-recoverable shortcut for the overload above.
        /// </summary>
        public static String Send(MsgType messageType, String queue, string messageLabel, object message)
        {
            return Send(messageType, queue, messageLabel, message, false);
        }

        /// <summary>
        /// Reads the next message without removing it and reports its lookup id through
        /// msmqLookupId, which Receive(messageType, queuePath, long) can use to take that same
        /// message. Ascii results are unwrapped to their BODY text and Binary results to the
        /// Serialization's client object.
        /// </summary>
        public static object Peek(out long msmqLookupId, MsgType messageType, String queuePath)
        {
            object peekedMessage = null;

            // The out value is set before validation and is replaced by whatever MsmqWrapper.Peek
            // reports.
            msmqLookupId = 9267543L;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Peek(MsgType messageType, string queuePath): null or empty queuePath"));

            // A MsgType other than Ascii or Binary matches no case, so the method returns null.
            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        // as string yields null for a non-string result, which is then treated
                        // like an empty queue.
                        string rawMessage = MsmqWrapper.Peek(out msmqLookupId, messageType, queuePath) as string;

                        // A null or empty string gives null without parsing. A non-empty string
                        // goes through ExtractMessageBody, which decrypts text that lacks an XML
                        // declaration before reading BODY.
                        peekedMessage = String.IsNullOrEmpty(rawMessage) ? null : ExtractMessageBody(rawMessage);
                    }
                    break;

                case MsgType.Binary:
                    {
                        // A result that is not a Serialization becomes null and is returned as
                        // null.
                        Serialization serializedMessage = MsmqWrapper.Peek(out msmqLookupId, messageType, queuePath) as Serialization;

                        peekedMessage = serializedMessage == null ? null : serializedMessage.ClientObject;
                    }
                    break;
            }
            return peekedMessage;
        }

        /// <summary>
        /// Removes and returns the next message, unwrapped the same way as Peek; unlike Peek, it
        /// reports no lookup id.
        /// </summary>
        public static object Receive(MsgType messageType, String queuePath)
        {
            object receivedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Receive(MsgType messageType, string queuePath): null or empty queuePath"));

            switch (messageType)
            {
                case MsgType.Ascii:
                {
                    // Same unwrapping as the Ascii Peek branch: an empty result gives null, and
                    // anything else goes through ExtractMessageBody.
                    string rawMessage = MsmqWrapper.Receive(messageType, queuePath) as string;

                    receivedMessage = String.IsNullOrEmpty(rawMessage) ? null : ExtractMessageBody(rawMessage);
                }
                break;

                case MsgType.Binary:
                {
                    Serialization serializedMessage = MsmqWrapper.Receive(messageType, queuePath) as Serialization;

                    receivedMessage = serializedMessage == null ? null : serializedMessage.ClientObject;
                }
                break;
            }
            return receivedMessage;
        }

        /// <summary>
        /// Peeks the message that MsmqWrapper finds for messageIdentifier, with the same lookup id
        /// reporting and unwrapping as the plain Peek. The identifier is not checked here, so
        /// Guid.Empty goes to the wrapper as it is.
        /// </summary>
        public static object Peek(out long msmqLookupId, MsgType messageType, String queuePath, Guid messageIdentifier)
        {
            object peekedMessage = null;

            msmqLookupId = 9267543L;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, Guid messageIdentifier): null or empty queuePath"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        string rawMessage = MsmqWrapper.Peek(out msmqLookupId, messageType, queuePath, messageIdentifier) as string;

                        peekedMessage = String.IsNullOrEmpty(rawMessage) ? null : ExtractMessageBody(rawMessage);
                    }
                    break;

                case MsgType.Binary:
                    {
                        Serialization serializedMessage = MsmqWrapper.Peek(out msmqLookupId, messageType, queuePath, messageIdentifier) as Serialization;

                        peekedMessage = serializedMessage == null ? null : serializedMessage.ClientObject;
                    }
                    break;
            }
            return peekedMessage;
        }

        /// <summary>
        /// Batch peek by identifier. The wrapper returns a dictionary keyed by identifier and fills
        /// msmqLookupIds with the matching lookup ids. The returned object is a Dictionary&lt;Guid,
        /// string&gt; for Ascii and a Dictionary&lt;Guid, object&gt; for Binary, so the caller must
        /// cast it according to messageType.
        /// </summary>
        public static object Peek(out Dictionary<Guid, long> msmqLookupIds, MsgType messageType, String queuePath, List<Guid> messageIdentifiers)
        {
            object peekedMessage = null;

            // Stays null if validation throws; otherwise the wrapper sets it.
            msmqLookupIds = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, List<Guid> messageIdentifiers): null or empty queuePath"));

            // Null and empty lists are rejected before the wrapper is called, with different
            // exception types for each.
            if (messageIdentifiers == null )
                throw new ArgumentNullException(String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, List<Guid> messageIdentifiers): null messageIdentifiers"));

            if ( messageIdentifiers.Count == 0 )
                throw new ArgumentOutOfRangeException(String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, List<Guid> messageIdentifiers): 0 count of messageIdentifiers"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        Dictionary<Guid, string> rawMessages = MsmqWrapper.Peek(out msmqLookupIds, messageType, queuePath, messageIdentifiers) as Dictionary<Guid, string>;

                        // Iterates over a copy because assigning through the indexer while
                        // enumerating the same Dictionary can invalidate the enumerator. Values
                        // are replaced in place, so the wrapper's own dictionary is the one
                        // returned.
                        if (rawMessages != null)
                            foreach (KeyValuePair<Guid, string> rawMessageEntry in new Dictionary<Guid, string>(rawMessages))
                            {
                                // Each raw entry is replaced by its BODY text; one entry that is
                                // not well-formed XML throws out of the whole batch.
                                rawMessages[rawMessageEntry.Key] = ExtractMessageBody(rawMessageEntry.Value);
                            }
                        // A null wrapper result is returned as null.
                        peekedMessage = rawMessages;
                    }
                    break;

                case MsgType.Binary:
                    {
                        // Created lazily, so an empty wrapper result yields null rather than an
                        // empty dictionary. Callers should handle both null and missing keys as no
                        // message.
                        Dictionary<Guid, object> peekedMessageCollection = null;

                        Dictionary<Guid, Serialization> rawMessages = MsmqWrapper.Peek(out msmqLookupIds, messageType, queuePath, messageIdentifiers) as Dictionary<Guid, Serialization>;

                        if (rawMessages != null)
                            foreach (KeyValuePair<Guid, Serialization> kvp in rawMessages)
                            {
                                if (peekedMessageCollection == null)
                                    peekedMessageCollection = new Dictionary<Guid, object>();

                                // Keys come from another dictionary, so they are distinct and Add
                                // cannot meet a duplicate.
                                peekedMessageCollection.Add(kvp.Key, kvp.Value.ClientObject);
                            }

                        peekedMessage = peekedMessageCollection;
                    }
                    break;
            }
            return peekedMessage;
        }

        /// <summary>
        /// Peeks the message that the wrapper matches by label. A null or empty label throws
        /// ArgumentNullException before the queue is touched.
        /// </summary>
        public static object Peek(out long msmqLookupId, MsgType messageType, String queuePath, String messageLabel)
        {
            object peekedMessage = null;

            msmqLookupId = 9267543L;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, string messageLabel): null or empty queuePath"));

            if ( String.IsNullOrEmpty(messageLabel) )
                throw new ArgumentNullException(messageLabel, String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, string messageLabel): null or empty messageLabel"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        // The Ascii result is unwrapped the same way as in the other
                        // single-message peeks.
                        string rawMessage = MsmqWrapper.Peek(out msmqLookupId, messageType, queuePath, messageLabel) as string;

                        peekedMessage = String.IsNullOrEmpty(rawMessage) ? null : ExtractMessageBody(rawMessage);
                    }
                    break;

                case MsgType.Binary:
                    {
                        Serialization serializedMessage = MsmqWrapper.Peek(out msmqLookupId, messageType, queuePath, messageLabel) as Serialization;

                        peekedMessage = serializedMessage == null ? null : serializedMessage.ClientObject;
                    }
                    break;
            }
            return peekedMessage;
        }

        /// <summary>
        /// Batch peek by label, the string-keyed counterpart of the identifier batch. The result is
        /// a Dictionary&lt;string, string&gt; for Ascii or a Dictionary&lt;string, object&gt; for
        /// Binary, or null.
        /// </summary>
        public static object Peek(out Dictionary<String, long> msmqLookupIds, MsgType messageType, String queuePath, List<String> messageLabels)
        {
            object peekedMessage = null;

            msmqLookupIds = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, List<string> messageLabels): null or empty queuePath"));

            if (messageLabels == null)
                throw new ArgumentNullException(String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, List<string> messageLabels): null messageLabels"));

            if (messageLabels.Count == 0)
                throw new ArgumentOutOfRangeException(String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, List<string> messageLabels): 0 count of messageLabels"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        Dictionary<string, string> rawMessages = MsmqWrapper.Peek(out msmqLookupIds, messageType, queuePath, messageLabels) as Dictionary<string, string>;

                        // A copy is enumerated for the same reason as in the identifier batch: the
                        // loop writes back into the dictionary it reads.
                        if (rawMessages != null)
                            foreach (KeyValuePair<string, string> rawMessageEntry in new Dictionary<string, string>(rawMessages))
                            {
                                rawMessages[rawMessageEntry.Key] = ExtractMessageBody(rawMessageEntry.Value);
                            }

                        peekedMessage = rawMessages;
                    }
                    break;

                case MsgType.Binary:
                    {
                        // Stays null when the wrapper returns nothing or an empty dictionary.
                        Dictionary<string, object> peekedMessageCollection = null;

                        Dictionary<string, Serialization> rawMessages = MsmqWrapper.Peek(out msmqLookupIds, messageType, queuePath, messageLabels) as Dictionary<string, Serialization>;

                        if (rawMessages != null)
                            foreach (KeyValuePair<string, Serialization> kvp in rawMessages)
                            {
                                if (peekedMessageCollection == null)
                                    peekedMessageCollection = new Dictionary<string, object>();

                                peekedMessageCollection.Add(kvp.Key, kvp.Value.ClientObject);
                            }

                        peekedMessage = peekedMessageCollection;
                    }
                    break;
            }
            return peekedMessage;
        }

        /// <summary>
        /// Removes the message that the wrapper finds for messageIdentifier and unwraps it like
        /// Receive without an identifier.
        /// </summary>
        public static object Receive(MsgType messageType, String queuePath, Guid messageIdentifier)
        {
            object receivedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, Guid messageIdentifier): null or empty queuePath"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        string rawMessage = MsmqWrapper.Receive(messageType, queuePath, messageIdentifier) as string;

                        receivedMessage = String.IsNullOrEmpty(rawMessage) ? null : ExtractMessageBody(rawMessage);
                    }
                    break;

                case MsgType.Binary:
                    {
                        Serialization serializedMessage = MsmqWrapper.Receive(messageType, queuePath, messageIdentifier) as Serialization;

                        receivedMessage = serializedMessage == null ? null : serializedMessage.ClientObject;
                    }
                    break;
            }
            return receivedMessage;
        }

        /// <summary>
        /// Batch receive by identifier. The messages are taken off the queue, and the result is a
        /// dictionary whose value type depends on messageType, or null.
        /// </summary>
        public static object Receive(MsgType messageType, String queuePath, List<Guid> messageIdentifiers)
        {
            object receivedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, List<Guid> messageIdentifiers): null or empty queuePath"));

            if (messageIdentifiers == null)
                throw new ArgumentNullException(String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, Guid messageIdentifier): null messageIdentifiers"));

            if (messageIdentifiers.Count == 0)
                throw new ArgumentOutOfRangeException(String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, List<Guid> messageIdentifiers): 0 count of messageLabels"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        Dictionary<Guid, string> rawMessages = MsmqWrapper.Receive(messageType, queuePath, messageIdentifiers) as Dictionary<Guid, string>;

                        // Same copy-then-rewrite loop as the batch peeks.
                        if (rawMessages != null)
                            foreach (KeyValuePair<Guid, string> rawMessageEntry in new Dictionary<Guid, string>(rawMessages))
                            {
                                rawMessages[rawMessageEntry.Key] = ExtractMessageBody(rawMessageEntry.Value);
                            }
                        receivedMessage = rawMessages;
                    }
                    break;

                case MsgType.Binary:
                    {
                        // Null when nothing was received, never an empty dictionary.
                        Dictionary<Guid, object> receivedMessageCollection = null;

                        Dictionary<Guid, Serialization> rawMessages = MsmqWrapper.Receive(messageType, queuePath, messageIdentifiers) as Dictionary<Guid, Serialization>;

                        if (rawMessages != null)
                            foreach (KeyValuePair<Guid, Serialization> kvp in rawMessages)
                            {
                                if (receivedMessageCollection == null)
                                    receivedMessageCollection = new Dictionary<Guid, object>();

                                receivedMessageCollection.Add(kvp.Key, kvp.Value.ClientObject);
                            }

                        receivedMessage = receivedMessageCollection;
                    }
                    break;
            }
            return receivedMessage;
        }

        /// <summary>
        /// Removes the message that the wrapper finds by label; an empty label throws before any
        /// queue access.
        /// </summary>
        public static object Receive(MsgType messageType, String queuePath, String messageLabel)
        {
            object receivedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, string messageLabel): null or empty queuePath"));

            if (String.IsNullOrEmpty(messageLabel))
                throw new ArgumentNullException(messageLabel, String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, string messageLabel): null or empty messageLabel"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        string rawMessage = MsmqWrapper.Receive(messageType, queuePath, messageLabel) as string;

                        receivedMessage = String.IsNullOrEmpty(rawMessage) ? null : ExtractMessageBody(rawMessage);
                    }
                    break;

                case MsgType.Binary:
                    {
                        Serialization serializedMessage = MsmqWrapper.Receive(messageType, queuePath, messageLabel) as Serialization;

                        receivedMessage = serializedMessage == null ? null : serializedMessage.ClientObject;
                    }
                    break;
            }
            return receivedMessage;
        }

        /// <summary>
        /// Batch receive by label, returning a string-keyed dictionary or null.
        /// </summary>
        public static object Receive(MsgType messageType, String queuePath, List<String> messageLabels)
        {
            object receivedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, List<string> messageLabels): null or empty queuePath"));

            if (messageLabels == null)
                throw new ArgumentNullException(String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, List<string> messageLabels): null messageLabels"));

            if (messageLabels.Count == 0)
                throw new ArgumentOutOfRangeException(String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, List<string> messageLabels): 0 count of messageLabels"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        Dictionary<string, string> rawMessages = MsmqWrapper.Receive(messageType, queuePath, messageLabels) as Dictionary<string, string>;

                        // The copy lets the loop overwrite the values of the original dictionary.
                        if (rawMessages != null)
                            foreach (KeyValuePair<string, string> rawMessageEntry in new Dictionary<string, string>(rawMessages))
                            {
                                rawMessages[rawMessageEntry.Key] = ExtractMessageBody(rawMessageEntry.Value);
                            }

                        receivedMessage = rawMessages;
                    }
                    break;
                case MsgType.Binary:
                    {
                        Dictionary<string, object> receivedMessageCollection = null;

                        Dictionary<string, Serialization> rawMessages = MsmqWrapper.Receive(messageType, queuePath, messageLabels) as Dictionary<string, Serialization>;

                        if (rawMessages != null)
                            foreach (KeyValuePair<string, Serialization> kvp in rawMessages)
                            {
                                if (receivedMessageCollection == null)
                                    receivedMessageCollection = new Dictionary<string, object>();

                                receivedMessageCollection.Add(kvp.Key, kvp.Value.ClientObject);
                            }

                        receivedMessage = receivedMessageCollection;
                    }
                    break;
            }
            return receivedMessage;
        }

        /// <summary>
        /// Takes the message whose lookup id was reported by a Peek overload or a subscription
        /// event, so a caller can peek, decide, then remove exactly that message.
        /// </summary>
        public static object Receive(MsgType messageType, String queuePath, long msmqLookupId)
        {
            object receivedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, long msmqLookupId): null or empty queuePath"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        string rawMessage = MsmqWrapper.Receive(messageType, queuePath, msmqLookupId) as string;

                        receivedMessage = String.IsNullOrEmpty(rawMessage) ? null : ExtractMessageBody(rawMessage);
                    }
                    break;

                case MsgType.Binary:
                    {
                        Serialization serializedMessage = MsmqWrapper.Receive(messageType, queuePath, msmqLookupId) as Serialization;

                        receivedMessage = serializedMessage == null ? null : serializedMessage.ClientObject;
                    }
                    break;
            }
            return receivedMessage;
        }

        /// <summary>
        /// Batch receive by lookup id; the result is keyed by the same long ids that were passed
        /// in.
        /// </summary>
        public static object Receive(MsgType messageType, String queuePath, List<long> msmqLookupIds)
        {
            object receivedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, List<long> msmqLookupIds): null or empty queuePath"));

            if (msmqLookupIds == null)
                throw new ArgumentNullException(String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, List<long> msmqLookupIds): null msmqLookupIds"));

            if (msmqLookupIds.Count == 0)
                throw new ArgumentOutOfRangeException(String.Format("ClientMessage.Receive(MsgType messageType, string queuePath, List<long> msmqLookupIds): 0 count of msmqLookupIds"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        Dictionary<long, string> rawMessages = MsmqWrapper.Receive(messageType, queuePath, msmqLookupIds) as Dictionary<long, string>;

                        // Same copy-then-rewrite loop, keyed by lookup id.
                        if (rawMessages != null)
                            foreach (KeyValuePair<long, string> rawMessageEntry in new Dictionary<long, string>(rawMessages))
                            {
                                rawMessages[rawMessageEntry.Key] = ExtractMessageBody(rawMessageEntry.Value);
                            }

                        receivedMessage = rawMessages;
                    }
                    break;

                case MsgType.Binary:
                    {
                        // Null when nothing was received, never an empty dictionary.
                        Dictionary<long, object> receivedMessageCollection = null;

                        Dictionary<long, Serialization> rawMessages = MsmqWrapper.Receive(messageType, queuePath, msmqLookupIds) as Dictionary<long, Serialization>;

                        if (rawMessages != null)
                            foreach (KeyValuePair<long, Serialization> kvp in rawMessages)
                            {
                                if (receivedMessageCollection == null)
                                    receivedMessageCollection = new Dictionary<long, object>();

                                receivedMessageCollection.Add(kvp.Key, kvp.Value.ClientObject);
                            }

                        receivedMessage = receivedMessageCollection;
                    }
                    break;
            }
            return receivedMessage;
        }

        /// <summary>
        /// Peek by lookup id. It reports no new id, since the caller already holds it.
        /// </summary>
        public static object Peek(MsgType messageType, String queuePath, long msmqLookupId)
        {
            object peekedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, long msmqLookupId): null or empty queuePath"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        string rawMessage = MsmqWrapper.Peek(messageType, queuePath, msmqLookupId) as string;

                        peekedMessage = String.IsNullOrEmpty(rawMessage) ? null : ExtractMessageBody(rawMessage);
                    }
                    break;
                case MsgType.Binary:
                    {
                        Serialization serializedMessage = MsmqWrapper.Peek(messageType, queuePath, msmqLookupId) as Serialization;

                        peekedMessage = serializedMessage == null ? null : serializedMessage.ClientObject;
                    }
                    break;
            }
            return peekedMessage;
        }

        /// <summary>
        /// Batch peek by lookup id. Messages stay on the queue, and the result is keyed by lookup
        /// id.
        /// </summary>
        public static object Peek(MsgType messageType, String queuePath, List<long> msmqLookupIds)
        {
            object peekedMessage = null;

            if (String.IsNullOrEmpty(queuePath))
                throw new ArgumentNullException(queuePath, String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, List<long> msmqLookupIds): null or empty queuePath"));

            if (msmqLookupIds == null)
                throw new ArgumentNullException(String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, List<long> msmqLookupIds): null msmqLookupIds"));

            if (msmqLookupIds.Count == 0)
                throw new ArgumentOutOfRangeException(String.Format("ClientMessage.Peek(MsgType messageType, string queuePath, LList<long> msmqLookupIds): 0 count of msmqLookupIds"));

            switch (messageType)
            {
                case MsgType.Ascii:
                    {
                        Dictionary<long, string> rawMessages = MsmqWrapper.Peek(messageType, queuePath, msmqLookupIds) as Dictionary<long, string>;

                        // The copy keeps the enumeration valid while values in the original are
                        // replaced.
                        if (rawMessages != null)
                            foreach (KeyValuePair<long, string> rawMessageEntry in new Dictionary<long, string>(rawMessages))
                            {
                                rawMessages[rawMessageEntry.Key] = ExtractMessageBody(rawMessageEntry.Value);
                            }

                        peekedMessage = rawMessages;
                    }
                    break;

                case MsgType.Binary:
                    {
                        Dictionary<long, object> peekedMessageCollection = null;

                        Dictionary<long, Serialization> rawMessages = MsmqWrapper.Peek(messageType, queuePath, msmqLookupIds) as Dictionary<long, Serialization>;

                        if (rawMessages != null)
                            foreach (KeyValuePair<long, Serialization> kvp in rawMessages)
                            {
                                if (peekedMessageCollection == null)
                                    peekedMessageCollection = new Dictionary<long, object>();

                                peekedMessageCollection.Add(kvp.Key, kvp.Value.ClientObject);
                            }

                        peekedMessage = peekedMessageCollection;
                    }
                    break;
            }
            return peekedMessage;
        }

        /// <summary>
        /// Like Subscribe but in peek mode, so messages stay on the queue and are not consumed. The
        /// session is ended with UnMonitor.
        /// </summary>
        public static Guid Monitor(String queueName, SerializationEventHandler callback)
        {
            Guid id = new Guid("713f290c-a31a-49c1-a37f-b10abaa87a98");
            if (String.IsNullOrEmpty(queueName))
                return id;

            id = Subscribe(true, queueName, callback);
            return id;
        }

        /// <summary>
        /// Ends a peek session: the fixed GUID throws, and an unknown session returns quietly. A
        /// known session stops re-arming and is removed from the map; its MessageQueue is not
        /// disposed here.
        /// </summary>
        public static void UnMonitor(Guid session)
        {
            if (session.ToString().CompareTo("713f290c-a31a-49c1-a37f-b10abaa87a98") == 0)
                throw new ArgumentOutOfRangeException(String.Format("ClientMessage.UnMonitor(Guid session): invalid session id"));

            if (!RegisteredClients.ContainsKey(session))
                return;

            RegisteredClients[session]._subscribed = false;
            RegisteredClients.Remove(session);
        }

        /// <summary>
        /// Text counterpart of the object Monitor.
        /// </summary>
        public static Guid Monitor(String queueName, MessageEventHandler callback)
        {
            Guid id = new Guid("713f290c-a31a-49c1-a37f-b10abaa87a98");
            if (String.IsNullOrEmpty(queueName))
                return id;

            id = Subscribe(true, queueName, callback);
            return id;
        }

        /// <summary>
        /// Shared by Subscribe and Monitor. A callback of neither delegate type returns
        /// Definitions.NullSession as a GUID and registers nothing. Otherwise a new session GUID
        /// keys the instance in RegisteredClients, and then Register opens the queue and starts the
        /// loop.
        /// </summary>
        private static Guid Subscribe(bool peekOnly, String queueName, Object callback)
        {
            Guid session;

            if (!(callback is MessageEventHandler ||
                  callback is SerializationEventHandler))
                return new Guid(Definitions.NullSession);

            // SerializationEventHandler means Binary; the only other type that gets this far is
            // MessageEventHandler, which means Ascii.
            ClientMessage clientMessage = new ClientMessage {_msgType = (callback is SerializationEventHandler ? MsgType.Binary : MsgType.Ascii)};

            // Add throws on a duplicate key, and Guid.NewGuid makes a duplicate practically
            // impossible.
            RegisteredClients.Add(session = Guid.NewGuid(), clientMessage);

            clientMessage.Register(peekOnly, queueName, callback);
            return session;
        }

        /// <summary>
        /// Opens the subscription queue once per instance. It creates the local private queue if
        /// needed, opens it by its direct private name, installs a formatter that matches the
        /// callback, and hooks the peek or receive completion event. It then adds the callback to
        /// the instance event and issues the first asynchronous call; later calls come from the
        /// handlers' finally blocks.
        /// </summary>
        protected void Register(bool peekOnly, String queueName, Object callback)
        {
            // Calling Register again on the same instance does nothing, so one instance never
            // holds two queues or two callbacks.
            if (_queueSubscription != null)
                return;

            MsmqWrapper.CreateLocalPrivateQueue(queueName);

            // Text callbacks read string bodies with XmlMessageFormatter, and object callbacks
            // read Serialization bodies with BinaryMessageFormatter. The handlers set the same
            // formatter again on each completion.
            _queueSubscription = new MessageQueue(MsmqWrapper.GetDirectPrivateName(queueName))
                                 {
                                     Formatter = callback is MessageEventHandler ? new XmlMessageFormatter(new[] {typeof (string)}) : (IMessageFormatter) new BinaryMessageFormatter()
                                 };

            // The cast on the second operand gives the conditional a delegate type, so each method
            // group binds to its Peek or Receive overload.
            if(peekOnly)
                _queueSubscription.PeekCompleted += callback is MessageEventHandler
                                                        ? OnMsgArrived
                                                        : (PeekCompletedEventHandler) OnSerializationArrived;
            else
                _queueSubscription.ReceiveCompleted += callback is MessageEventHandler
                                                        ? OnMsgArrived
                                                        : (ReceiveCompletedEventHandler) OnSerializationArrived;

            // Post raises this event. Because Register runs once per instance, each subscriber
            // instance holds one callback.
            if (callback is MessageEventHandler)
                OnMessageEventHandler += (MessageEventHandler) callback;
            else if (callback is SerializationEventHandler)
                OnSerializationEventHandler += (SerializationEventHandler) callback;

            // Set before the first Begin call, so the first completion already re-arms.
            _subscribed = true;

            // Only this first call is made here; every later one comes from the completion
            // handler.
            if(peekOnly)
                _queueSubscription.BeginPeek();
            else
                _queueSubscription.BeginReceive();
        }
        #endregion

        #region Version 2.0 compatibility

        /// <summary>
        /// Returns the text of /MSG/BODY, decrypting first when the text lacks an XML declaration.
        /// Example: &lt;?xml version='1.0' encoding='UTF-8'?&gt;&lt;MSG
        /// VERSION="1"&gt;&lt;BODY&gt;disk full&lt;/BODY&gt;&lt;/MSG&gt; gives "disk full". A
        /// document with no BODY element, such as an object message header, gives null, and an
        /// empty BODY gives an empty string.
        /// </summary>
        protected static String ExtractMessageBody(String xmlMessage)
        {
            // DTD processing is ignored and no resolver is set, so DTDs and external entities in
            // the message are neither fetched nor expanded. Text that is not well-formed XML
            // throws XmlException.
            XPathDocument doc = new XPathDocument(XmlReader.Create(new StringReader(IsDecrypted(xmlMessage) ? xmlMessage : RijndaelCipher.GetString(RijndaelCipher.Action.Decrypt, xmlMessage)), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator iterator = nav.Select("/MSG/BODY");
            
            // Only the first BODY match is used.
            string rawContent = iterator.MoveNext() ? (iterator.Current.Value.Length == 0 ? String.Empty : iterator.Current.Value) : null;
            
            return rawContent;
        }
        #endregion

        #region Subscription e-coms

        /// <summary>
        /// Receive-mode handler for text subscriptions. It ends the receive, extracts BODY and
        /// raises OnMessageEventHandler with the message's lookup id; messages with an empty body
        /// or empty BODY text raise nothing. The finally block re-arms even when extraction or the
        /// callback throws, as long as the session is still active.
        /// </summary>
        protected void OnMsgArrived(Object source, ReceiveCompletedEventArgs receiveCompletedEventArgs)
        {
            MessageQueue queue = (MessageQueue) source;
            // The string formatter is set before EndReceive so the body is read as a string.
            queue.Formatter = new XmlMessageFormatter(new[] {typeof (String)});

            try
            {
                var message = queue.EndReceive(receiveCompletedEventArgs.AsyncResult);

                if (!String.IsNullOrEmpty((string) message.Body))
                {
                    string rawContent = ExtractMessageBody((string) message.Body);

                    // A string second argument binds to Post(long, string), which raises the text
                    // event.
                    if (!String.IsNullOrEmpty(rawContent))
                        Post(message.LookupId, rawContent);

                }
            }
            finally
            {
                // Re-arms only while subscribed; after Unsubscribe the loop stops here.
                if (_subscribed)
                    queue.BeginReceive();
            }
        }

        /// <summary>
        /// Peek-mode counterpart of the handler above. EndPeek leaves the message on the queue and
        /// the finally block issues BeginPeek again, and a body that is not a string counts as
        /// empty here because of as string.
        /// </summary>
        protected void OnMsgArrived(Object source, PeekCompletedEventArgs peekCompletedEventArgs)
        {
            MessageQueue queue = (MessageQueue)source;
            queue.Formatter = new XmlMessageFormatter(new[] { typeof(String) });

            try
            {
                var message = queue.EndPeek(peekCompletedEventArgs.AsyncResult);

                if (!String.IsNullOrEmpty(message.Body as string))
                {
                    string rawContent = ExtractMessageBody(message.Body as string);

                    if (!String.IsNullOrEmpty(rawContent))
                        Post(message.LookupId, rawContent);

                }
            }
            finally
            {
                // Re-arms only while monitoring; UnMonitor clears the flag and the loop ends after
                // this call.
                if (_subscribed)
                    queue.BeginPeek();
            }
        }

        /// <summary>
        /// Receive-mode handler for object subscriptions. It casts the body to Serialization and
        /// forwards its ClientObject; a null body or a null client object raises nothing.
        /// </summary>
        protected void OnSerializationArrived(Object source, ReceiveCompletedEventArgs receiveCompletedEventArgs)
        {
            MessageQueue queue = source as MessageQueue;

            try
            {
                // The formatter is set before EndReceive so the body deserializes through
                // BinaryFormatter.
                queue.Formatter = new BinaryMessageFormatter();

                Message message = queue.EndReceive(receiveCompletedEventArgs.AsyncResult);
                // Here the object argument binds to Post(long, object), which raises the
                // serialization event.
                if (message.Body != null && ((Serialization)message.Body).ClientObject != null)
                    Post(message.LookupId, ((Serialization)message.Body).ClientObject);
            }
            finally
            {
                // Re-arms only while the session is active, even after an exception in the try
                // block.
                if (_subscribed)
                    queue.BeginReceive();
            }
        }

        /// <summary>
        /// Peek-mode counterpart for object subscriptions; the message stays on the queue between
        /// completions.
        /// </summary>
        protected void OnSerializationArrived(Object source, PeekCompletedEventArgs peekCompletedEventArgs)
        {
            MessageQueue queue = (MessageQueue)source;

            try
            {
                queue.Formatter = new BinaryMessageFormatter();

                Message message = queue.EndPeek(peekCompletedEventArgs.AsyncResult);
                if (message.Body != null && ((Serialization)message.Body).ClientObject != null)
                    Post(message.LookupId, ((Serialization)message.Body).ClientObject);
            }
            finally
            {
                if (_subscribed)
                    queue.BeginPeek();
            }
        }

        /// <summary>
        /// Wraps the lookup id and the object in SerializationEventArgs and raises the event
        /// synchronously on the thread running the completion handler.
        /// </summary>
        protected void Post(long msmqLookupId, object clientObject)
        {
            SerializationEventArgs serializationEventArgs = new SerializationEventArgs(msmqLookupId, clientObject);
            // The null check covers an instance with no serialization handler attached, such as a
            // text subscriber.
            if (OnSerializationEventHandler != null)
                OnSerializationEventHandler(this, serializationEventArgs);
        }

        /// <summary>
        /// Text variant of Post: wraps the lookup id and the BODY text in MessageEventArgs and
        /// raises the text event on the same completion thread.
        /// </summary>
        protected void Post(long msmqLookupId, String messageBody)
        {
            MessageEventArgs messageEventArgs = new MessageEventArgs(msmqLookupId, messageBody);
            if (OnMessageEventHandler != null)
                OnMessageEventHandler(this, messageEventArgs);
        }
        #endregion

        #region Static invocations

        /// <summary>
        /// Core text send. It builds the Ascii message and starts its asynchronous write, returning
        /// the identifier string; a null or empty body sends nothing and returns null.
        /// LocalMessageQueue stays unset, so ThreadProc routes the message through the listener
        /// settings.
        /// </summary>
        protected static String Send(MsgPriority messagePriority, TraceLevel traceLevel, int channel, Guid messageIdentifier, String productName, String methodName, string messageBody, bool secured, bool needMessageRecoverable)
        {
            if(!String.IsNullOrEmpty(messageBody))
            {
                ClientMessage clientMessage = new ClientMessage(messagePriority, traceLevel, channel, messageIdentifier, productName, methodName, messageBody, secured, needMessageRecoverable);

                return clientMessage.Send(true);
            }
            return null;
        }

        /// <summary>
        /// Core object send. It deep-copies the object, builds a Binary message around the copy and
        /// starts the write, returning null for a null object. The copy keeps later changes by the
        /// caller out of the message sent on the other thread.
        /// </summary>
        protected static String Send(MsgPriority messagePriority, TraceLevel traceLevel, int channel, Guid messageIdentifier, object clientObject, bool needMessageRecoverable)
        {
            object clientObjectClone = DeepCopy(clientObject);

            if(clientObject != null)
            {
                ClientMessage clientMessage = new ClientMessage(messagePriority, traceLevel, channel, messageIdentifier, clientObjectClone, needMessageRecoverable);

                return clientMessage.Send(true);
            }
            return null;
        }

        /// <summary>
        /// Text send with a caller-chosen identifier and no recoverability; the returned string is
        /// that identifier.
        /// </summary>
        public static String Send(int channel, Guid messageIdentifier, string messageBody, bool secured )
        {
            if (!String.IsNullOrEmpty(messageBody))
                return Send(MsgPriority.Normal, TraceLevel.System, channel, messageIdentifier, null, null, messageBody, secured, false);

            return null;
        }

        /// <summary>
        /// Same as the overload above, with the recoverable flag taken from the caller.
        /// </summary>
        public static String Send(int channel, Guid messageIdentifier, string messageBody, bool secured, bool isMessageRecoverable)
        {
            if (!String.IsNullOrEmpty(messageBody))
                return Send(MsgPriority.Normal, TraceLevel.System, channel, messageIdentifier, null, null, messageBody, secured, isMessageRecoverable);

            return null;
        }

        /// <summary>
        /// Text send with a fresh identifier, which is returned so the caller can later look the
        /// message up.
        /// </summary>
        public static String Send(int channel, String messageBody, bool secured, bool needMessageRecoverable)
        {
            if (!String.IsNullOrEmpty(messageBody))
                return Send(MsgPriority.Normal, TraceLevel.System, channel, Guid.NewGuid(), null, null, messageBody, secured, needMessageRecoverable);

            return null;
        }

        /// <summary>
        /// Text send with a fresh identifier and no recoverability.
        /// </summary>
        public static String Send(int channel, String messageBody, bool secured)
        {
            if (!String.IsNullOrEmpty(messageBody))
                return Send(MsgPriority.Normal, TraceLevel.System, channel, Guid.NewGuid(), null, null, messageBody, secured, false);

            return null;
        }

        /// <summary>
        /// Object send with a caller-chosen identifier; the object is deep-copied by the core send.
        /// </summary>
        public static String Send(int channel, Guid messageIdentifier, object clientObject, bool needMessageRecoverable)
        {
            if (clientObject != null) 
                return Send(MsgPriority.Normal, TraceLevel.System, channel, messageIdentifier, clientObject, needMessageRecoverable);

            return null;
        }

        /// <summary>
        /// Object send with a caller-chosen identifier and no recoverability.
        /// </summary>
        public static String Send(int channel, Guid messageIdentifier, object clientObject)
        {
            if(clientObject != null) 
                return Send(MsgPriority.Normal, TraceLevel.System, channel, messageIdentifier, clientObject, false);

            return null;
        }

        /// <summary>
        /// Object send with a fresh identifier.
        /// </summary>
        public static String Send(int channel, Object clientObject, bool needMessageRecoverable)
        {
            if(clientObject != null) 
                return Send(MsgPriority.Normal, TraceLevel.System, channel, Guid.NewGuid(), clientObject, needMessageRecoverable);

            return null;
        }

        /// <summary>
        /// Simplest object send: fresh identifier, normal priority, System level and no
        /// recoverability.
        /// </summary>
        public static String Send(int channel, Object clientObject)
        {
            if (clientObject != null)
                return Send(MsgPriority.Normal, TraceLevel.System, channel, Guid.NewGuid(), clientObject, false);

            return null;
        }

        /// <summary>
        /// Fire-and-forget text trace on a given channel. The identifier is discarded, and
        /// ThreadProc may drop the message against the severity threshold unless the level is
        /// System.
        /// </summary>
        public static void Trace(TraceLevel traceLevel, int channel, String messageBody, bool secured)
        {
            if( !String.IsNullOrEmpty(messageBody) )
                Send(MsgPriority.Normal, traceLevel, channel, Guid.NewGuid(), null, null, messageBody, secured, false);
        }

        /// <summary>
        /// Same as above on Definitions.DefaultChannel.
        /// </summary>
        public static void Trace(TraceLevel traceLevel, String messageBody, bool secured)
        {
            if (!String.IsNullOrEmpty(messageBody) )
                Send(MsgPriority.Normal, traceLevel, Definitions.DefaultChannel, Guid.NewGuid(), null, null, messageBody, secured, false);
        }

        /// <summary>
        /// Trace with a caller-chosen priority on a given channel.
        /// </summary>
        public static void Trace(MsgPriority messagePriority, TraceLevel traceLevel, int channel, String messageBody, bool secured)
        {
            if (!String.IsNullOrEmpty(messageBody))
                Send(messagePriority, traceLevel, channel, Guid.NewGuid(), null, null, messageBody, secured, false);
        }

        /// <summary>
        /// Trace with a caller-chosen priority on the default channel.
        /// </summary>
        public static void Trace(MsgPriority messagePriority, TraceLevel traceLevel, String messageBody, bool secured)
        {
            if (!String.IsNullOrEmpty(messageBody) )
                Send(messagePriority, traceLevel, Definitions.DefaultChannel, Guid.NewGuid(), null, null, messageBody, secured, false);
        }

        /// <summary>
        /// Full trace form: the product and method names become PRODUCT and METHOD elements when
        /// they are non-empty.
        /// </summary>
        public static void Trace(MsgPriority messagePriority, TraceLevel traceLevel, int channel, Guid messageIdentifier, String productName, String methodName, String messageBody, bool secured)
        {
            if (!String.IsNullOrEmpty(messageBody))
                Send(messagePriority, traceLevel, channel, messageIdentifier, productName, methodName, messageBody, secured, false);
        }

        /// <summary>
        /// Treats text containing ?xml version as plain XML; any other non-empty text is decrypted
        /// by ExtractMessageBody. Null or empty text returns false. Example: "&lt;?xml
        /// version='1.0' encoding='UTF-8'?&gt;&lt;MSG/&gt;" gives true, and a cipher string without
        /// that marker gives false.
        /// </summary>
        public static bool IsDecrypted(String messageBody)
        {
            return !String.IsNullOrEmpty(messageBody) && messageBody.Contains("?xml version");
        }
        #endregion

        #region Message dispatch

        /// <summary>
        /// With async true the write runs on a new thread and the identifier returns at once, so
        /// the returned value does not confirm the write, and exceptions from the write stay on
        /// that thread. With false the caller's thread does the write.
        /// </summary>
        protected String Send(bool async)
        {
            if (async)
                new Thread(ThreadProc).Start();
            else
                ThreadProc();

            return _messageIdentifier.ToString();
        }

        /// <summary>
        /// Delivers the message. Without LocalMessageQueue it peeks the listener configuration
        /// queue and, if settings are found, reads the server host name and, for non-System levels,
        /// a severity threshold; it then sends to the server's data queue or to a local one. With
        /// LocalMessageQueue it sends there directly.
        /// </summary>
        protected void ThreadProc()
        {
            if (String.IsNullOrEmpty(LocalMessageQueue))
            {
                long msmqLookupId;
                // The settings are peeked rather than received, so the settings message stays on
                // the configuration queue for later sends.
                string listenerSettings = MsmqWrapper.Peek(out msmqLookupId, MsgType.Ascii, MsmqWrapper.GetDirectPrivateName(Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION])) as string;
                string serverHostName = null;

                // No settings: make sure the configuration queue and the queue at index 3 for
                // Ascii or 4 for Binary exist. serverHostName stays null, so the send below goes
                // to a local queue.
                if (String.IsNullOrEmpty(listenerSettings))
                {
                    MsmqWrapper.CreateLocalPrivateQueue(Definitions.ListenerWellKnownQueues[(int)PPQ.CONFIGURATION]);
                    MsmqWrapper.CreateLocalPrivateQueue(Definitions.ListenerWellKnownQueues[_msgType == MsgType.Ascii ? 3 : 4]);
                }
                else
                {
                    // Settings are parsed with DTDs ignored and no resolver, as in
                    // ExtractMessageBody.
                    XPathDocument doc = new XPathDocument(XmlReader.Create(new StringReader(listenerSettings), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }));
                    XPathNavigator nav = doc.CreateNavigator();
                    XPathNodeIterator iterator = nav.Select("/LISTENER/SERVER/HOSTNAME");

                    // A missing HOSTNAME gives null and an empty one gives an empty string. Only
                    // null selects the local queue below, so an empty HOSTNAME is passed to
                    // GetDirectPrivateName as the host.
                    serverHostName = iterator.MoveNext() ? (iterator.Current.Value.Length == 0 ? String.Empty : iterator.Current.Value) : null;

                    // System-level messages skip the threshold lookup and go straight to sending.
                    if (TraceLevel.System != _traceLevel)
                    {
                        // Per-client threshold: the ASSEMBLY element whose MODULE and CHANNEL
                        // attributes match this message's module name and channel text.
                        iterator = nav.Select(String.Format("/LISTENER/CLIENT/ASSEMBLY[attribute::MODULE='{0}' and attribute::CHANNEL='{1}']/THRESHOLD_SEVERITY", _moduleName, _channelId));
                        string thresholdSeverity = iterator.MoveNext() ? (iterator.Current.Value.Length == 0 ? String.Empty : iterator.Current.Value) : null;

                        // Falls back to the server-wide threshold when there is no client entry or
                        // it is empty.
                        if (String.IsNullOrEmpty(thresholdSeverity))
                        {
                            iterator = nav.Select("/LISTENER/SERVER/THRESHOLD_SEVERITY");
                            thresholdSeverity = iterator.MoveNext() ? (iterator.Current.Value.Length == 0 ? String.Empty : iterator.Current.Value) : null;
                        }

                        // Drops the message when its level compares greater than the threshold.
                        // For strings, Enum.IsDefined is case-sensitive while this Enum.Parse
                        // ignores case, so a threshold that does not exactly match a TraceLevel
                        // name fails IsDefined, and the message is sent unfiltered.
                        if (!String.IsNullOrEmpty(thresholdSeverity) && Enum.IsDefined(typeof(TraceLevel), thresholdSeverity) && _traceLevel > (TraceLevel) Enum.Parse(typeof(TraceLevel), thresholdSeverity, true))
                            return;
                    }
                }

                // With a server host name, Binary goes to that host's ADVANCEDDATA queue and Ascii
                // to its NORMALDATA queue. Without one, Binary goes to the local queue at index 4
                // and Ascii to the local TEMPORARYDATA queue.
                switch (_msgType)
                {
                    case MsgType.Binary:
                        MsmqWrapper.Send(_messagePriority, serverHostName == null ? MsmqWrapper.GetDirectPrivateName(Definitions.ListenerWellKnownQueues[4]) : MsmqWrapper.GetDirectPrivateName(serverHostName, Definitions.ListenerWellKnownQueues[(int)PPQ.ADVANCEDDATA]), MessageLabel, Message as Serialization, IsMessageRecoverable);
                        break;

                    case MsgType.Ascii:
                        MsmqWrapper.Send(_messagePriority, serverHostName == null ? MsmqWrapper.GetDirectPrivateName(Definitions.ListenerWellKnownQueues[(int)PPQ.TEMPORARYDATA]) : MsmqWrapper.GetDirectPrivateName(serverHostName, Definitions.ListenerWellKnownQueues[(int)PPQ.NORMALDATA]), MessageLabel, Message as string, _secured, IsMessageRecoverable);
                        break;
                }
                // Returns so the direct-queue code below runs only when LocalMessageQueue is set.
                return;
            }

            bool isDirectFormatName = true;

            // A name already in direct format is used as given, and no local queue is created. Any
            // other name is created as a local private queue if missing and then converted to its
            // direct private name.
            if (!LocalMessageQueue.StartsWith("FormatName:Direct"))
            {
                MsmqWrapper.CreateLocalPrivateQueue(LocalMessageQueue);
                isDirectFormatName = false;
            }

            // Same payload handling as the routed send; only the destination differs.
            switch (_msgType)
            {
                case MsgType.Binary:
                    MsmqWrapper.Send(_messagePriority, isDirectFormatName ? LocalMessageQueue : MsmqWrapper.GetDirectPrivateName(LocalMessageQueue), MessageLabel, Message as Serialization, IsMessageRecoverable);
                    break;

                case MsgType.Ascii:
                    MsmqWrapper.Send(_messagePriority, isDirectFormatName ? LocalMessageQueue : MsmqWrapper.GetDirectPrivateName(LocalMessageQueue), MessageLabel, Message as string, _secured, IsMessageRecoverable);
                    break;
            }
        }
        #endregion

        #region Message body construction
        /// <summary>
        /// Builds a Binary message. The root is an MSG element with VERSION 1 and a SOURCE element
        /// holding TIMESTAMP, IDENTIFIER, optional HOSTNAME, ASSEMBLY, PROCESSID and THREADID,
        /// followed by CHANNEL and SEVERITY; there is no BODY. The header text and the client
        /// object are stored together in a Serialization in Message.
        /// </summary>
        protected ClientMessage(MsgPriority messagePriority, TraceLevel traceLevel, int channel, Guid messageIdentifier, object clientObject, bool needMessageRecoverable)
        {
            // Read once, so TIMESTAMP and the label share the same instant.
            DateTime timeStamp = DateTime.Now;

            _msgType = MsgType.Binary;

            _messagePriority = messagePriority;
            _traceLevel = traceLevel;

            XmlDocument constructionDocument = new XmlDocument();
            // The root element is MSG, which is the first step of the /MSG/BODY path used for text
            // messages.
            XmlElement rootNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Message]);

            XmlAttribute attribute = constructionDocument.CreateAttribute(_messageConstructTemplateDictionary[ClientMsgFields.Version]);
            attribute.Value = "1";
            rootNode.SetAttributeNode(attribute);

            constructionDocument.AppendChild(rootNode);

            // source node + children
            XmlNode sourceNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Source]);
            rootNode.AppendChild(sourceNode);

            // timestamp node
            XmlNode tsNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Timestamp]);
            // HH gives a 24-hour hour and ffff four fractional-second digits.
            tsNode.AppendChild(constructionDocument.CreateTextNode(timeStamp.ToString("yyyy-MM-dd HH:mm:ss.ffff")));
            sourceNode.AppendChild(tsNode);

            // identifier node 
            XmlNode idNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Identifier]);
            idNode.AppendChild(constructionDocument.CreateTextNode(messageIdentifier.ToString()));
            sourceNode.AppendChild(idNode);

            // host name node
            if (!String.IsNullOrEmpty(Dns.GetHostName()))
            {
                XmlNode hostNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.HostName]);
                hostNode.AppendChild(constructionDocument.CreateTextNode(Dns.GetHostName()));
                sourceNode.AppendChild(hostNode);
            }

            // module node
            XmlNode moduleNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Assembly]);
            // Records the module name for the threshold lookup and the label. MainModule is read
            // here without a try block, so a failure to read it propagates out of the constructor.
            moduleNode.AppendChild(constructionDocument.CreateTextNode(_moduleName = Process.GetCurrentProcess().MainModule.ModuleName));
            sourceNode.AppendChild(moduleNode);

            // process node
            XmlNode processNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.ProcessId]);
            processNode.AppendChild(constructionDocument.CreateTextNode(Process.GetCurrentProcess().Id.ToString()));
            sourceNode.AppendChild(processNode);

            // thread node
            XmlNode threadNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.ThreadId]);
            // Thread id of the code that built the message, not of the send thread started later.
            String threadId = Thread.CurrentThread.ManagedThreadId.ToString();
            threadNode.AppendChild(constructionDocument.CreateTextNode(threadId));
            sourceNode.AppendChild(threadNode);

            // sourceNode is already the root's only child, so appending it again leaves the tree
            // as it was; CHANNEL and SEVERITY follow it.
            rootNode.AppendChild(sourceNode);

            // channel node
            XmlNode channelNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Channel]);
            // Also stores the channel text for the CHANNEL attribute match in ThreadProc.
            channelNode.AppendChild(constructionDocument.CreateTextNode(_channelId = channel.ToString()));
            rootNode.AppendChild(channelNode);

            // severity node
            XmlNode sevNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Severity]);
            // SEVERITY holds the enum member name of the trace level.
            sevNode.AppendChild(constructionDocument.CreateTextNode(traceLevel.ToString()));
            rootNode.AppendChild(sevNode);

            // Label is timestamp_module_identifier. hh is the 12-hour hour, so 14:05:09 renders as
            // 020509; with module App.exe and identifier g the label ends in 020509_App.exe_g.
            this.MessageLabel = String.Format("{0}_{1}_{2}", timeStamp.ToString("yyyyMMddhhmmss"), _moduleName, messageIdentifier);

            // The header format puts the XML declaration in front of the document's OuterXml.
            this.Message = new Serialization(String.Format(_messageConstructTemplateDictionary[ClientMsgFields.XmlHeader], constructionDocument.OuterXml), clientObject);

            // Binary messages are not marked secured, and ThreadProc does not pass this flag for
            // them.
            this._secured = false;

            this._messageIdentifier = messageIdentifier;

            this.IsMessageRecoverable = needMessageRecoverable;
        }

        /// <summary>
        /// Builds an Ascii message as one XML string. It has the same SOURCE layout as the object
        /// constructor plus optional PRODUCT and METHOD elements, then CHANNEL, SEVERITY and a BODY
        /// element holding the text. Module name and process id fall back to Unknown when process
        /// information cannot be read.
        /// </summary>
        protected ClientMessage(MsgPriority messagePriority, TraceLevel traceLevel, int channel, Guid messageIdentifier, String productName, String methodName, string messageBody, bool secured, bool needMessageRecoverable)
        {
            DateTime timeStamp = DateTime.Now;

            _msgType = MsgType.Ascii;

            _messagePriority = messagePriority;
            _traceLevel = traceLevel;

            XmlDocument constructionDocument = new XmlDocument();
            XmlElement rootNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Message]);

            XmlAttribute attribute = constructionDocument.CreateAttribute(_messageConstructTemplateDictionary[ClientMsgFields.Version]);
            attribute.Value = "1";
            rootNode.SetAttributeNode(attribute);

            constructionDocument.AppendChild(rootNode);

            // source node + children
            XmlNode sourceNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Source]);
            rootNode.AppendChild(sourceNode);

            // timestamp node
            XmlNode tsNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Timestamp]);
            tsNode.AppendChild(constructionDocument.CreateTextNode(timeStamp.ToString("yyyy-MM-dd HH:mm:ss.ffff")));
            sourceNode.AppendChild(tsNode);

            // identifier node 
            XmlNode idNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Identifier]);
            idNode.AppendChild(constructionDocument.CreateTextNode(messageIdentifier.ToString()));
            sourceNode.AppendChild(idNode);

            // host name node
            if (!String.IsNullOrEmpty(Dns.GetHostName()))
            {
                XmlNode hostNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.HostName]);
                hostNode.AppendChild(constructionDocument.CreateTextNode(Dns.GetHostName()));
                sourceNode.AppendChild(hostNode);
            }

            // product name node
            if (!String.IsNullOrEmpty(productName))
            {
                XmlNode productNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Product]);
                productNode.AppendChild(constructionDocument.CreateTextNode(productName));
                sourceNode.AppendChild(productNode);
            }

            // Defaults used when reading the current process fails.
            string processId = "Unknown";
            _moduleName = "Unknown";

            try
            {
                _moduleName = Process.GetCurrentProcess().MainModule.ModuleName;
                processId = Process.GetCurrentProcess().Id.ToString();
            }
            catch (Exception)
            {
                // If process information is unreadable and productName equals one specific string,
                // a fixed module name replaces Unknown. That name then drives the MODULE threshold
                // match and the label.
                if (!String.IsNullOrEmpty(productName) && productName.CompareTo("Foundation Acquisition") == 0)
                    _moduleName = "Thermofisher.Foundation.AcquisitionService.exe";
            }

            // module node
            XmlNode moduleNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Assembly]);
            moduleNode.AppendChild(constructionDocument.CreateTextNode(_moduleName));
            sourceNode.AppendChild(moduleNode);

            // process node
            XmlNode processNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.ProcessId]);
            processNode.AppendChild(constructionDocument.CreateTextNode(processId));
            sourceNode.AppendChild(processNode);

            // thread node
            XmlNode threadNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.ThreadId]);
            // Thread id of the building thread, as in the object constructor.
            String threadId = Thread.CurrentThread.ManagedThreadId.ToString();
            threadNode.AppendChild(constructionDocument.CreateTextNode(threadId));
            sourceNode.AppendChild(threadNode);

            // method node
            if (!String.IsNullOrEmpty(methodName))
            {
                XmlNode methodNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Method]);
                methodNode.AppendChild(constructionDocument.CreateTextNode(methodName));
                sourceNode.AppendChild(methodNode);
            }

            // Re-appending the only child leaves the order unchanged, as in the object
            // constructor.
            rootNode.AppendChild(sourceNode);

            // channel node
            XmlNode channelNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Channel]);
            channelNode.AppendChild(constructionDocument.CreateTextNode(_channelId = channel.ToString()));
            rootNode.AppendChild(channelNode);

            // severity node
            XmlNode sevNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.Severity]);
            sevNode.AppendChild(constructionDocument.CreateTextNode(traceLevel.ToString()));
            rootNode.AppendChild(sevNode);

            // message body node
            XmlNode bodyNode = constructionDocument.CreateElement(_messageConstructTemplateDictionary[ClientMsgFields.MessageBody]);
            // The body is added as a text node, so markup characters are escaped in OuterXml and
            // come back unescaped from ExtractMessageBody. Example: "a<b" is stored as a&lt;b and
            // read back as "a<b".
            bodyNode.AppendChild(constructionDocument.CreateTextNode(messageBody));
            rootNode.AppendChild(bodyNode);

            // Same timestamp_module_identifier label as the object constructor, using the module
            // name that may have fallen back to Unknown.
            this.MessageLabel = String.Format("{0}_{1}_{2}", timeStamp.ToString("yyyyMMddhhmmss"), _moduleName, messageIdentifier);

            // Message is the full XML text with its declaration, which ThreadProc sends as a
            // string.
            this.Message = String.Format(_messageConstructTemplateDictionary[ClientMsgFields.XmlHeader], constructionDocument.OuterXml);

            // Only text messages carry the caller's secured flag.
            this._secured = secured;

            this._messageIdentifier = messageIdentifier;

            this.IsMessageRecoverable = needMessageRecoverable;
        }
        #endregion

        #region Public entries
        /// <summary>
        /// Releases the subscription queue; instances built for sending have none, so disposing
        /// them does nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does work only for an explicit Dispose while a queue is open; the finalizer passes false
        /// and returns at once. GC.SuppressFinalize is reached only when a queue was closed, so
        /// send-only instances still run their finalizer, which does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_queueSubscription == null || !disposing)
                return;

            _queueSubscription.Dispose();
            // Cleared so a second Dispose returns early and Register could open a new queue.
            _queueSubscription = null;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls Dispose(false), which returns without touching the queue.
        /// </summary>
        ~ClientMessage()
        {
            Dispose(false);
        }

        #endregion
        
        #region Utility functions

        /// <summary>
        /// Clones an object graph by serializing it into memory with BinaryFormatter and
        /// deserializing it back. Every object in the graph must be serializable, or a
        /// SerializationException is thrown. The stream is closed in the finally block even when
        /// either step fails.
        /// </summary>
        protected static object DeepCopy(object source)
        {
            MemoryStream stream = null;
            object clone;

            try
            {
                stream = new MemoryStream();

                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // Rewinds to the start so Deserialize reads the bytes just written.
                stream.Seek(0, System.IO.SeekOrigin.Begin);

                clone = formatter.Deserialize(stream);
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return clone;
        }
        #endregion
    }
}
