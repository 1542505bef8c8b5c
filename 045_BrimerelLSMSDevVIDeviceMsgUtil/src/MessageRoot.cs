using System;
using System.Xml.Serialization;

namespace Brimerel.LSMS.DevVI.DeviceMsgUtil
{
    /// <summary>
    /// Message root structure.
    /// </summary>
    [XmlRoot("DRANONO_DEV_COMM_MSG")]
    public class MessageRoot
    {
        /// <summary>
        /// These root and element names are the XML format read by the other side, so renaming one
        /// breaks deserialization there.
        /// </summary>
        [XmlElement("MSG_HEADER")]
        public MessageHeader Header { get; set; }

        [XmlElement("MSG_BODY")]
        public MessageBody Body { get; set; }

        public MessageRoot()
        {
            Header = new MessageHeader();
            Body = new MessageBody();
        }

        /// <summary>
        /// Factory method to build a registration messages.
        /// </summary>
        /// <param name="queueName">Queue name.</param>
        /// <param name="register">True to register, false to unregister.</param>
        /// <returns>Message root.</returns>
        public static MessageRoot LoadRegistration(string queueName, bool register)
        {
            MessageRoot rtnValue = new MessageRoot();
            rtnValue.Header.From = queueName;
            rtnValue.Header.To = MessageInterfaceImpl.DispatchQueueName;
            rtnValue.Header.Topic.Text = "REGISTER";
            // Registration messages set only Type in the body. The reply, with Topic "REGISTER"
            // and Type "ACK", is handled by ProcessMessage and never reaches OnReceive.
            rtnValue.Body.Type = (register ? "REGISTER" : "UNREGISTER");
            return rtnValue;
        }
    }
}
