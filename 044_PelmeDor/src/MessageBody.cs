/*
 * Defines the XML body of a message: four string fields serialized as the ID, TYPE, STATUS and
 * REASON elements, which default to empty strings so the serializer writes each one instead of
 * omitting a null.
 */
using System;
using System.Xml.Serialization;

namespace PelmeDor
{
    public class MessageBody
    {
        [XmlElement("ID")]
        public string ID { get; set; }
        
        [XmlElement("TYPE")]
        public string Type { get; set; }

        [XmlElement("STATUS")]
        public string Status { get; set; }

        [XmlElement("REASON")]
        public string Reason { get; set; }

        public MessageBody()
        {
            ID = "";
            Type = "";
            Status = "";
            Reason = "";
        }
    }
}
