// Stand-ins for the System.Messaging (MSMQ) formatters: XmlMessageFormatter writes a body with XmlSerializer
// and reads it back as the first of its target types whose root element matches; BinaryMessageFormatter
// uses BinaryFormatter.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace System.Messaging
{
    public interface IMessageFormatter
    {
        object Read(Message message);

        void Write(Message message, object obj);
    }

    public class XmlMessageFormatter : IMessageFormatter
    {
        private readonly Type[] _targetTypes;

        public XmlMessageFormatter(Type[] targetTypes)
        {
            _targetTypes = targetTypes;
        }

        public object Read(Message message)
        {
            foreach (Type type in _targetTypes)
            {
                message.BodyStream.Position = 0;
                using (XmlReader reader = XmlReader.Create(message.BodyStream, new XmlReaderSettings { CloseInput = false }))
                {
                    XmlSerializer serializer = new XmlSerializer(type);
                    if (serializer.CanDeserialize(reader))
                        return serializer.Deserialize(reader);
                }
            }
            throw new InvalidOperationException("Cannot deserialize the message passed as an argument. Cannot recognize the serialization format.");
        }

        public void Write(Message message, object obj)
        {
            MemoryStream stream = new MemoryStream();
            new XmlSerializer(obj.GetType()).Serialize(stream, obj);
            message.BodyStream = stream;
        }
    }

    public class BinaryMessageFormatter : IMessageFormatter
    {
        public object Read(Message message)
        {
            message.BodyStream.Position = 0;
            return new BinaryFormatter().Deserialize(message.BodyStream);
        }

        public void Write(Message message, object obj)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, obj);
            message.BodyStream = stream;
        }
    }
}
