/*
 * Carries an instrument report inside a VIExtensionMessage: device, severity, error code and text,
 * flags, sequence number, tick count and extra JSON. The body can be written as XML or JSON.
 * MessageEncoding is not a data member; it only picks the serializer in Create(dateTime, ...).
 * Create(message) sets it from the body's shape, so a decoded instance is written back in the same
 * format. The static constructor fixes the type Guid used by both Create methods and by
 * IsKindOfThisClass.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.CommonVIExtensionMessages
{
    /// <summary>
    /// The empty namespace means the XML form writes its elements with no data contract namespace.
    /// </summary>
    [DataContract(Namespace = "")]
    public class VIExtensionInstrumentSentMessage
    {
        protected static Guid MessageTypeId;

        // A switch to write either json or XML
        internal InstrumentSentMessageEncoding MessageEncoding { get; set; }

        public VIExtensionInstrumentSentMessage()
        {
            // Empty constructor for serialization
        }

        /// <summary>
        /// Short form for severity-based reports. The tick count is set to 0, and flags and
        /// sequence number are set to -1.
        /// </summary>
        public VIExtensionInstrumentSentMessage(string deviceName, InstrumentMessageSeverityLevel severity,
                                                int errorCode, string errorMessage,
                                                string additionalInformationInJson = "", InstrumentSentMessageEncoding encoding = InstrumentSentMessageEncoding.XML)
            : this(deviceName, 0, severity, errorCode, errorMessage, -1, -1, additionalInformationInJson, encoding)
        {
        }

        /// <summary>
        /// Severity is set to Undefined and the extra JSON to empty. The encoding falls to the
        /// default, XML.
        /// </summary>
        public VIExtensionInstrumentSentMessage(string deviceName,
                                                int environmentTickCount,
                                                int errorCode,
                                                string errorMessage,
                                                int flags,
                                                int sequenceNumber)
            : this(deviceName, environmentTickCount, InstrumentMessageSeverityLevel.Undefined, errorCode, errorMessage,
                   flags, sequenceNumber,
                   string.Empty)
        {
        }

        public VIExtensionInstrumentSentMessage(string deviceName,
            int environmentTickCount,
            InstrumentMessageSeverityLevel severity,
                                                int errorCode,
                                                string errorMessage,
                                                int flags,
                                                int sequenceNumber,
                                                string additionalInformationInJson = "", InstrumentSentMessageEncoding encoding = InstrumentSentMessageEncoding.XML)
        {
            this.DeviceName = deviceName;
            this.EnvironmentTickCount = environmentTickCount;
            this.Severity = severity;
            this.ErrorCode = errorCode;
            this.ErrorMessage = errorMessage;
            this.Flags = flags;
            this.SequenceNumber = sequenceNumber;
            this.AdditionalInformationInJson = additionalInformationInJson;
            this.MessageEncoding = encoding;
        }

        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public int ErrorCode { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public int Flags { get; set; }

        [DataMember]
        public int SequenceNumber { get; set; }

        [DataMember]
        public InstrumentMessageSeverityLevel Severity { get; set; }

        [DataMember]
        public int EnvironmentTickCount { get; set; }

        [DataMember]
        public string AdditionalInformationInJson { get; set; }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            this.Initialize();
        }


        private void Initialize()
        {            
        }

        public static Guid MessageType
        {
            get { return MessageTypeId; }
        }

        static VIExtensionInstrumentSentMessage()
        {
            MessageTypeId = CommonVIExtensionMessageTyeId.InstrumentSentMessage;
        }

        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType,
                                                VIExtensionInstrumentSentMessage vIExtensionInstrumentSentMessage)
        {
            // JSON is used only when MessageEncoding is JSON; every other value gives an XML body.
            return new VIExtensionMessage(dateTime, originatorType, ExchangeType.BroadCast, MessageType,
                vIExtensionInstrumentSentMessage.MessageEncoding == InstrumentSentMessageEncoding.JSON ?  
                DataContractJsonSerializationHelper.ToJson(vIExtensionInstrumentSentMessage) : DataContractSerializationHelper.ToXml(vIExtensionInstrumentSentMessage));
        }

        /// <summary>
        /// Returns null when the Guid differs. A null message, a null body or a parse error is
        /// rethrown as a plain Exception, and the inner exception is dropped.
        /// </summary>
        public static VIExtensionInstrumentSentMessage Create(VIExtensionMessage viExtensionMessage)
        {
            try
            {
                if (MessageType != viExtensionMessage.MessageType)
                    return null;
                // The format is inferred from the body's outer brackets, not from any field. For
                // example, a body of "<VIExtensionInstrumentSentMessage>…" goes to the XML reader.
                var couldBeJson = viExtensionMessage.MessageBody.CouldBeJson();
                var result = couldBeJson ? DataContractJsonSerializationHelper.FromJson<VIExtensionInstrumentSentMessage>(viExtensionMessage.MessageBody) :
                DataContractSerializationHelper.FromXml<VIExtensionInstrumentSentMessage>(viExtensionMessage.MessageBody);
                // Stores the detected format, so passing this result back to Create(dateTime, ...)
                // reproduces the same encoding.
                result.MessageEncoding = couldBeJson ? InstrumentSentMessageEncoding.JSON : InstrumentSentMessageEncoding.XML;
                return result;
            }
            catch (Exception)
            {
                throw new Exception("VIExtensionMessage doesn't contain VIExtensionInstrumentSentMessage");
            }
        }

        /// <summary>
        /// Only the Guid is checked, so Create(message) can still throw on a malformed body.
        /// </summary>
        public static bool IsKindOfThisClass(VIExtensionMessage viExtensionMessage)
        {
            return viExtensionMessage.MessageType == MessageType;
        }
    }

}
