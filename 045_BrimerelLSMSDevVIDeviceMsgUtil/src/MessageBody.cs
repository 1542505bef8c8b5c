/*
 * Holds the five text fields of a message body, which XmlSerializer writes as ID, TYPE, STATUS,
 * TIMEOUT and REASON elements.
 */
using System;
using System.Xml.Serialization;

namespace Brimerel.LSMS.DevVI.DeviceMsgUtil
{
    // Message body
    public class MessageBody
    {
        [XmlElement("ID")]
        public string ID { get; set; }

        [XmlElement("TYPE")]
        public string Type { get; set; }

        [XmlElement("STATUS")]
        public string Status { get; set; }

        [XmlElement("TIMEOUT")]
        public string Timeout { get; set; }

        [XmlElement("REASON")]
        public string Reason { get; set; }

        /// <summary>
        /// Message body is constructed with all elements blank by default.
        /// </summary>
        public MessageBody()
        {
            // Blank strings rather than null make XmlSerializer emit every element, empty, instead
            // of omitting it.
            ID = "";
            Type = "";
            Status = "";
            Timeout = "";
            Reason = "";
        }
    }
}
