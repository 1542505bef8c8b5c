/*
 * Defines the topic element, whose text holds the topic name and whose VER attribute holds a
 * version; they default to empty text and "1.0".
 */
using System;
using System.Xml.Serialization;

namespace PelmeDor
{
    public class MessageTopic
    {
        [XmlAttribute("VER")]
        public string Version { get; set; }

        [XmlText]
        public string Text { get; set; }

        public MessageTopic()
        {
            Version = "1.0";
            Text = "";
        }

    }
}
