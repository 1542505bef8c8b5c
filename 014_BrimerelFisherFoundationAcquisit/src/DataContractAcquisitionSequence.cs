/*
 * Holds an acquisition sequence as a data contract and converts it to and from a
 * VIExtensionMessage whose body is the object's XML, sent as an event tagged with a fixed
 * message-type Guid. Both ways of getting an instance, construction and deserialization, run
 * Initialize, so AcquisitionSamples starts as a list even when the XML has no samples.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    [DataContract]
    class DataContractAcquisitionSequence
    {
        /// <summary>
        /// Guid that marks this message kind; Create(VIExtensionMessage) checks incoming messages
        /// against it through MessageType.
        /// </summary>
        protected static Guid MessageTypeId = new Guid("F800A247-0A93-4ada-8FE6-319C20FA451E");

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public BracketType BracketType { get; set; }

        [DataMember]
        public DataContractAcquisitionParameters AcquisitionParameters { get; set; }

        [DataMember]
        public List<DataContractAcquisitionSample> AcquisitionSamples { get; set; }

        [DataMember]
        public bool IsEmpty { get; set; }

        [DataMember]
        public bool HasError { get; set; }

        [DataMember]
        public bool HasPreAcquisitionProgram { get; set; }

        [DataMember]
        public bool HasPostAcquisitionProgram { get; set; }

        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType, DataContractAcquisitionSequence viExtensionAcquisitionSequence)
        {
            return new VIExtensionMessage(dateTime, originatorType, ExchangeType.Event, MessageType, DataContractSerializationHelper.ToXml(viExtensionAcquisitionSequence));
        }

        public static Guid MessageType
        {
            get { return MessageTypeId; }
        }

        public static DataContractAcquisitionSequence Create(VIExtensionMessage viExtensionMessage)
        {
            try
            {
                // A message of another type returns null instead of throwing, so a caller can test
                // one message against several kinds.
                if (MessageType != viExtensionMessage.MessageType)
                {
                    return null;
                }

                return DataContractSerializationHelper.FromXml<DataContractAcquisitionSequence>(viExtensionMessage.MessageBody);
            }
            catch (Exception)
            {
                // Any failure here is rethrown as this general Exception, including a null message
                // or an XML body that does not deserialize.
                throw new Exception("VIExtensionMessage doesn't contain VIExtensionAcquisitionSequence");
            }
        }

        public DataContractAcquisitionSequence()
        {
            Initialize();
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so this hook repeats Initialize for
        /// instances read from XML.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            Initialize();
        }

        void Initialize()
        {
            // Only a missing list is replaced; a list that already exists is left as it is.
            if (AcquisitionSamples == null)
            {
                AcquisitionSamples = new List<DataContractAcquisitionSample>();
            }
        }
    }
}
