/*
 * Defines the top-level XML document for dispatcher messages, which pairs a header and a body
 * created by the constructor. LoadRegistrationAck fills one in as a REGISTER acknowledgement, sent
 * from the dispatch queue to the given queue.
 */
using System;
using System.Xml.Serialization;

namespace PelmeDor
{
    [XmlRoot("DRANONO_DEV_COMM_MSG")]
    public class MessageRoot
    {
        [XmlElement("MSG_HEADER")]
        public MessageHeader Header { get; set; }

        [XmlElement("MSG_BODY")]
        public MessageBody Body { get; set; }

        public MessageRoot()
        {
            Header = new MessageHeader();
            Body = new MessageBody();
        }

        public static MessageRoot LoadRegistrationAck(string queueName, bool success, string ID, string reason)
        {
            MessageRoot root = new MessageRoot();
            root.Header.From = DispatcherMain.DispatchQueueName;
            root.Header.To = queueName;
            root.Header.Topic.Text = "REGISTER";
            root.Body.ID = ID;
            root.Body.Type = "ACK";
            // True maps to SUCCESS and false to FAIL; ID and reason pass through unchanged, and if
            // either is null the serializer leaves out that element.
            root.Body.Status = (success == true) ? "SUCCESS" : "FAIL";
            root.Body.Reason = reason;
            return root;
        }
    }
}
