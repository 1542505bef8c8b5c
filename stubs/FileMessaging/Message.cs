// Stand-in for System.Messaging.Message (MSMQ): a label, a priority, a lookup id and a body that the queue's
// formatter turns into bytes (BodyStream) when it is sent and back into an object (Body) when it is read.
// See MessageQueue.cs for where the messages are kept.
using System.IO;

namespace System.Messaging
{
    public class Message
    {
        private object _body;

        public Message()
        {
        }

        public object Body
        {
            get
            {
                if (!HasBody && BodyStream != null)
                {
                    BodyStream.Position = 0;
                    _body = Formatter.Read(this);
                    HasBody = true;
                }
                return _body;
            }
            set
            {
                _body = value;
                HasBody = true;
            }
        }

        public Stream BodyStream { get; set; }

        public string Label { get; set; }

        public MessagePriority Priority { get; set; }

        public long LookupId { get; internal set; }

        internal bool HasBody { get; private set; }

        internal IMessageFormatter Formatter { get; set; }
    }
}
