namespace BrimerelFisher.Foundation.Enterprise.Client
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;

    using BrimerelFisher.Foundation.Acquisition;

    /// <summary>
    /// Defines the set of parameters that define the details about a Data Acquisition related event.
    /// </summary>
    [XmlRoot("DataAcquisitionSystemEvent")]
    public class DataAcquisitionSystemEvent
    {
        #region Fields

        /// <summary>
        /// Dataacquisitionsystemevent message type.
        /// </summary>
       protected static Guid MessageTypeId = new Guid("E9F2288C-0B61-4ac4-B473-7717325C8F08");

        #endregion

        /// <summary>
        /// Gets the message type.
        /// </summary>
        /// <value>The message type.</value>
        public static Guid MessageType
        {
            get
            {
                // This fixed id tags the envelope; Create compares it with the incoming message
                // type to decide whether the body holds this record.
                return MessageTypeId;
            }
        }

        /// <summary>
        /// Create a new instance of DataAcquisitionSystemEvent from the provided VIExtensionMessage..
        /// </summary>
        /// <param name="viExtensionMessage">viExtensionMessage method parameter.</param>
        /// <returns>DataAcquisitionSystemEvent.</returns>
        public static DataAcquisitionSystemEvent Create(VIExtensionMessage viExtensionMessage)
        {
            DataAcquisitionSystemEvent dataAcquisitionSystemEvent;
            try
            {
                // A message of another type returns null rather than throwing, so callers can try
                // several record types in turn; a null envelope throws and is reported as the
                // generic exception below.
                if (MessageType != viExtensionMessage.MessageType)
                {
                    return null;
                }

                // Deserialization failures replace the original exception with a generic one, so
                // the inner cause is not available to the caller.
                dataAcquisitionSystemEvent = (DataAcquisitionSystemEvent) XmlSerializationHelper.FromXml(viExtensionMessage.MessageBody, typeof(DataAcquisitionSystemEvent));
            }
            catch (Exception)
            {
                throw new Exception("VIExtensionMessage doesn't contain DataAcquisitionSystemEvent");
            }

            return dataAcquisitionSystemEvent;
        }

        /// <summary>
        /// The build method is used to create a new instance of VIExtensionMessage from a DataAcquisitionSystemEvent instance.
        /// </summary>
        /// <param name="originatorType">originatorType method parameter.</param>
        /// <param name="dataAcquisitionSystemEvent">dataAcquisitionSystemEvent method parameter.</param>
        /// <returns>VIExtensionMessage.</returns>
        public static VIExtensionMessage Create(PeerType originatorType, DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
        {
            // The event time is also used as the envelope time, and the exchange type is always
            // Done, because an event expects no reply.
            return
                new VIExtensionMessage(
                    dataAcquisitionSystemEvent.EventTime,
                    originatorType, 
                    ExchangeType.Done,
                    MessageTypeId,
                    XmlSerializationHelper.ToXml(dataAcquisitionSystemEvent, typeof(DataAcquisitionSystemEvent)));
        }

        #region Properties

        /// <summary>
        /// Gets or sets (when this event happened on the machine) have to use own time system to sync with Monitoring call.
        /// </summary>
        /// <value>The (when this event happened on the machine) have to use own time system to sync with Monitoring call.</value>
        [XmlElement("EventTime")]
        public DateTime EventTime { get; set; }

        /// <summary>
        /// Gets or sets the detail time, category, and possibly context for the event.
        /// </summary>
        /// <value>The detail time, category, and possibly context for the event.</value>
        [XmlElement("EventContext")]
        public DataAcquisitionSystemEventContext EventContext { get; set; }

        /// <summary>
        /// Gets or sets the run state the Data Acquisition System was in at the time of the Event.
        /// </summary>
        /// <value>The run state the Data Acquisition System was in at the time of the Event.</value>
        [XmlElement("ActiveRunState")]
        public RunState ActiveRunState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether active sequence was available at the time of the Event.
        /// </summary>
        /// <value>A value indicating whether active sequence was available at the time of the Event.</value>
        [XmlElement("ActiveSequenceId")]
        public Guid ActiveSequenceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether active sample was available at the time of the Event.
        /// </summary>
        /// <value>A value indicating whether active sample was available at the time of the Event.</value>
        [XmlElement("ActiveSampleId")]
        public Guid ActiveSampleId { get; set; }

        /// <summary>
        /// Gets or sets transfer details if exists.
        /// </summary>
        /// <value>Transfers value.</value>
        [XmlElement("SerializedTransferInfo")]
        public string SerializedTransferInfo { get; set; }

        #endregion
    }
}
