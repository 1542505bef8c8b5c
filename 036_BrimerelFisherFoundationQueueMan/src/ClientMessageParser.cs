using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// The helper class, ClientMessageParser, works with ClientMessage which defineds the format of message.
    /// A ClientMessage->ClientMessageParser->ClientMessageInfo (in serialization) conversion video line:
    /// From your ClientMessage object, use ToString() to make it to XML string, then encapsulate the XML string
    /// as parameter and use the instance of ClientMessageParser to helper the conversion.
    /// </summary>
    public class ClientMessageParser : ClientMessage
    {
        #region Enum

        /// <summary>
        /// Keys into queryTemplateDictionary; each one names an XPath into the /MSG document.
        /// </summary>
        enum ParserMsgFields
        {
            Timestamp, Identifier, HostName, Product, Assembly, ProcessId, Method, Severity, MessageBody, Channel, ThreadId
        }

        #endregion

        #region Query template

        /// <summary>
        /// Public, static and mutable, so changing an entry changes lookups for every instance.
        /// Lookups must use ParserMsgFields values as keys.
        /// </summary>
        public static Dictionary<Enum, string> queryTemplateDictionary = new Dictionary<Enum, string>
        {
            { ParserMsgFields.Timestamp, "/MSG/SOURCE/TIMESTAMP" },
            { ParserMsgFields.Identifier, "/MSG/SOURCE/IDENTIFIER" },
            { ParserMsgFields.HostName, "/MSG/SOURCE/HOSTNAME" },
            { ParserMsgFields.Product, "/MSG/SOURCE/PRODUCT" },
            { ParserMsgFields.Assembly, "/MSG/SOURCE/ASSEMBLY" },
            { ParserMsgFields.ProcessId, "/MSG/SOURCE/PROCESSID" },
            { ParserMsgFields.Method, "/MSG/SOURCE/METHOD" },
            { ParserMsgFields.Severity, "/MSG/SEVERITY" },
            { ParserMsgFields.MessageBody, "/MSG/BODY" },
            { ParserMsgFields.Channel, "/MSG/CHANNEL" },
            { ParserMsgFields.ThreadId, "/MSG/SOURCE/THREADID" },
        };

        #endregion

        #region Member variables

        private XMLParser _xmlParser; // To recognize the XML body of incoming string message
        private MsgType _messageType;// For specifying what message is received from client
        private string _messageLabel;// a unique name to this incoming message. It's identifier.

        #endregion

        #region Constructor

        /// <summary>
        /// clientMessageInfo must not be null, because its members are read before the other
        /// constructor runs.
        /// </summary>
        public ClientMessageParser(ClientMessageInfo clientMessageInfo) 
            : this(clientMessageInfo.MessageLabel, clientMessageInfo.Message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="messageLabel">To label this incoming message</param>
        /// <param name="message">The xml formatted string with our ClientMessage specification. The parameter format is object type!</param>
        public ClientMessageParser(string messageLabel, object message)
        {
            // A null message, or any type other than string or Serialization, leaves _xmlParser
            // null. Then IsValid is false and every field getter returns null.
            if (null != message)
            {
                // If this incoming message isn't from client, return it immediately
                if ((message is string) || (message is Serialization))
                {
                    // The label is kept only for accepted message types. Message is assigned only
                    // when the XML parses.
                    _messageLabel = messageLabel;
                    // A Serialization message carries its XML in MessageHeader; its object payload
                    // is returned by Body.
                    _messageType = (message is string)? MsgType.Text : MsgType.Serialization ;

                    // Malformed XML throws from XMLParser here rather than yielding a parser that
                    // is merely invalid.
                    _xmlParser = new XMLParser(XMLParser.eXMLType.BODY, (_messageType == MsgType.Text) ? (string)message : ((Serialization)message).MessageHeader);

                    // Check if this XML string follow our message format
                    if (!_xmlParser.IsValidXML())
                        _xmlParser = null;
                    else
                        this.Message = message;
                }
            }
        }

        #endregion

        #region Public access

        /// <returns>If the specified XML string is valid</returns>
        public bool IsValid()
        {
            return (null == _xmlParser)? false : true;
        }

        /// <summary>
        /// To query XML content
        /// </summary>
        public String XML
        {
            get
            {
                if (null != _xmlParser)
                {
                    // Returns the raw XML that was parsed, not the Serialization object.
                    return ((_messageType != MsgType.Text)? ((Serialization)Message).MessageHeader : (string)Message);
                }

                return null;
            }
        }

        /// <summary>
        /// MsgType
        /// </summary>
        public MsgType MessageType
        {
            get { return _messageType; }
        }

        /// <summary>
        /// To query the unique name of this incoming message that was provided in the binding
        /// </summary>
        public string Label
        {
            get { return _messageLabel; }
        }

        /// <summary>
        /// The timestamp of this message
        /// </summary>
        public string TimeStamp
        {
            get
            {
                // Returns null both when unparsed and when TIMESTAMP is absent, and an empty
                // string when the element is present but empty. The getters below follow the same
                // rule.
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.Timestamp]);

                return null;
            }
        }

        /// <summary>
        /// Identifier could be host name or a GUID
        /// </summary>
        public string Identifier
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.Identifier]);

                return null;
            }
        }

        /// <summary>
        /// The host name
        /// </summary>
        public string HostName
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.HostName]);

                return null;
            }
        }

        /// <summary>
        /// Application name
        /// </summary>
        public string Product
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.Product]);

                return null;
            }
        }

        /// <summary>
        /// Assembly name
        /// </summary>
        public string Assembly
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.Assembly]);

                return null;
            }
        }

        /// <summary>
        /// Process id
        /// </summary>
        public string ProcessId
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.ProcessId]);

                return null;
            }
        }

        /// <summary>
        /// Method
        /// </summary>
        public string Method
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.Method]);

                return null;
            }
        }

        /// <summary>
        /// Severity
        /// </summary>
        public string Severity
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.Severity]);

                return null;
            }
        }

        /// <summary>
        /// The body of message
        /// </summary>
        public object Body
        {
            get
            {
                if (null != _xmlParser)
                {
                    // Let client answer this issue
                    if (_messageType != MsgType.Text)
                    {
                        // For Serialization messages the attached client object is returned and
                        // the XML BODY element is not read.
                        return ((Serialization)Message).ClientObject;
                    }

                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.MessageBody]);
                }

                return null;
            }
        }

        /// <summary>
         /// Channel
         /// </summary>
        public string Channel
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.Channel]);

                return null;
            }
        }

        /// <summary>
        /// Thread identifier
        /// </summary>
        public string ThreadId
        {
            get
            {
                if (null != _xmlParser)
                    return _xmlParser.GetElement(queryTemplateDictionary[ParserMsgFields.ThreadId]);

                return null;
            }
        }

        /// <summary>
        /// Query ClientMessageInfo
        /// </summary>
        public ClientMessageInfo ClientMessageInfo
        {
            // Builds a new object on each call from the current Label and Message.
            get { return new ClientMessageInfo(Label, Message); }
        }

        #endregion
    }
}
