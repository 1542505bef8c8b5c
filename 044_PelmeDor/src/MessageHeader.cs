/*
 * Defines the header section, which holds the sender and receiver names and a topic element; the
 * constructor sets empty defaults and a new topic so that each element is serialized.
 */
using System.Xml.Serialization;

namespace PelmeDor
{
    public class MessageHeader
    {
        [XmlElement("FROM")]
        public string From { get; set; }

        [XmlElement("TO")]
        public string To { get; set; }

        [XmlElement("TOPIC")]
        public MessageTopic Topic { get; set; }

        public MessageHeader()
        {
            From = "";
            To = "";
            Topic = new MessageTopic();
        }
       
    }
}
