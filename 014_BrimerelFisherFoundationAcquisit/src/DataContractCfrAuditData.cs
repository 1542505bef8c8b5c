using System;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    ///     This is the data contract that the CFR plugin use to pass audit information to the
    ///     server plugin.
    /// </summary>
    [DataContract]
    internal class DataContractCfrAuditData
    {
        /// <summary>
        ///     User ID
        /// </summary>
        [DataMember]
        public string LogOnName { get; set; }

        /// <summary>
        ///     User full name
        /// </summary>
        [DataMember]
        public string FullName { get; set; }

        /// <summary>
        ///     Workstation name
        /// </summary>
        [DataMember]
        public string WorkstationName { get; set; }

        /// <summary>
        ///     Application name
        /// </summary>
        [DataMember]
        public string ClientApplicationName { get; set; }

        /// <summary>
        ///     Computed datset directory name using the data start time. MMDDYY-HHmmss format
        /// </summary>
        [DataMember]
        public string DataSetName { get; set; }

        /// <summary>
        ///     Currently not used with IOW, plugin invoked by ADBService
        /// </summary>
        [DataMember]
        public string Comment { get; set; }

        /// <summary>
        ///  name of  current CFR database
        /// </summary>
        [DataMember]
        public string LocalAuditDatabaseFileName { get; set; }

        /// <summary>
        ///     The human type of this
        /// </summary>
        protected static Guid MessageTypeId;

        /// <summary>
        ///     Message Type - VIExtensionMessage data to know which data contract class to serialize
        /// </summary>
        public static Guid MessageType
        {
            get { return MessageTypeId; }
        }

        /// <summary>
        ///     Initialize the MessageTypeId
        /// </summary>
        static DataContractCfrAuditData()
        {
            // This Guid is the key that Create(VIExtensionMessage) checks against. Senders and
            // receivers must use the same value.
            MessageTypeId = new Guid("507F08CB-E791-464d-BFC9-53D6DDEE0FB6"); // human readable "MassSpecCFRAuditData"
        }

        /// <summary>
        ///     Method to serialize this data contract into an XML string.
        /// </summary>
        /// <returns></returns>
        public static VIExtensionMessage Create(DateTime dateTime, PeerType originatorType,
                                                DataContractCfrAuditData viExtensionCfrAuditData)
        {
            var message = new VIExtensionMessage(dateTime,
                                                 originatorType,
                                                 ExchangeType.Event,
                                                 MessageType,
                                                 DataContractSerializationHelper.ToXml
                                                     (viExtensionCfrAuditData)
                );

            return message;
        }

        /// <summary>
        ///     Method the extract the data from the VIExtensionMessage data contract.
        /// </summary>
        /// <param name="viExtensionMessage"></param>
        /// <returns></returns>
        public static DataContractCfrAuditData Create(VIExtensionMessage viExtensionMessage)
        {
            // A message of another type gives null. A matching type with a bad body throws a
            // generic Exception, and the original cause is discarded.
            DataContractCfrAuditData dataContractCfrAudit;
            try
            {
                // Extension message may contain multiple messages
                if (MessageType != viExtensionMessage.MessageType)
                    return null;

                dataContractCfrAudit =
                    DataContractSerializationHelper.FromXml<DataContractCfrAuditData>
                        (viExtensionMessage.MessageBody);
            }
            catch (Exception)
            {
                throw new Exception("VIExtensionMessage doesn't contain DataContractCfrAuditData");
            }
            return dataContractCfrAudit;
        }
    }
}
