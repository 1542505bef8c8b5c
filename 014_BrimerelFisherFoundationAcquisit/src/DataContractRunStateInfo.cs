using System;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// This is the primary method by which the AquisitionSever will communicate run status 
    /// to device plugins and between individual device plugins.
    /// </summary>
    [DataContract]
    public class DataContractRunStateInfo
    {
        /// <summary>
        /// The human type of this
        /// </summary>
        protected static Guid MessageTypeId;

        /// <summary>
        /// SequenceId is the  unique ID for a sequence of the acquired sample data that
        /// synchronized run state trasitions
        /// </summary>
        [DataMember]
        public System.Guid SequenceId { get; set; }

        /// <summary>
        /// SampleId is the  unique ID for a sample that belongs to a sequence of the
        /// acquired sample data, no need to be synchronized nor have the same value as SequenceId
        /// </summary>
        [DataMember]
        public System.Guid SampleId { get; set; }

        /// <summary>
        /// RunState - this is typical way to notify other devices of changes in sample status, synchronized with
        /// SequenceId (the last value received is current)
        /// </summary>
        [DataMember]
        public RunState RunState { get; set; }

        /// <summary>
        /// RunStateAlias - the type of alias data used by the SampleId (for information purpose, generally indicates the used
        /// scheme)
        /// </summary>
        [DataMember]
        public string RunStateAlias { get; set; }

        /// <summary>
        /// Message Type - VIExtensionMessage data to know which data contract class to serialize
        /// </summary>
        public static Guid MessageType
        {
            get { return MessageTypeId; }
        }

        /// <summary>
        /// Initialize the MessageTypeId
        /// </summary>
        static DataContractRunStateInfo()
        {
            // This is the type key that the receiving Create(VIExtensionMessage) matches on.
            MessageTypeId = new Guid("71B141F3-779A-46c7-B3EB-4E157DCF1185"); // human readable "RunStateInfo"
        }

        /// <summary>
        /// Method to serialize this data contract into an XML string.
        /// </summary>
        /// <returns></returns>
        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType, DataContractRunStateInfo viExtensionRunStateInfo)
        {
            VIExtensionMessage message = new VIExtensionMessage(dateTime,
                                                                originatorType,
                                                                ExchangeType.Event,
                                                                MessageType,
                                                                DataContractSerializationHelper.ToXml<DataContractRunStateInfo>(viExtensionRunStateInfo));
            return message;
        }

        /// <summary>
        /// Method the extract the data from the VIExtensionMessage data contract.
        /// Example: DataContractRunStateInfo dataContractRunStateInfo = DataContractRunStateInfo.Create(viExtensionMessage);
        ///                           if (dataContractRunStateInfo != null)
        ///          {
        ///             .....
        ///          }
        /// </summary>
        /// <param name="viExtensionMessage"></param>
        /// <returns></returns>
        public static DataContractRunStateInfo Create(VIExtensionMessage viExtensionMessage)
        {
            // Callers must check for null, which means the message is some other type. A parse
            // failure throws a generic Exception.
            DataContractRunStateInfo dataContractRunStateInfo;
            try
            {
                // Extension message may contain multiple messages
                if (MessageType != viExtensionMessage.MessageType)
                    return null;
                dataContractRunStateInfo = DataContractSerializationHelper.FromXml<DataContractRunStateInfo>(viExtensionMessage.MessageBody);
            }
            catch (Exception)
            {
                throw new Exception("VIExtensionMessage doesn't contain DataContractRunStateInfo");
            }
            return dataContractRunStateInfo;
        }
    }
}
