using System;
using System.Collections.Generic;
using System.Linq;
using System.Messaging;
using System.Net;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// The queue operations behind ClientMessage and the listener: private queues on this machine or
    /// another, text bodies (XML-formatted strings, encrypted when secured and decrypted when read) and
    /// Serialization bodies (binary-formatted), read from the head or selected by label, by the message
    /// identifier in their envelope, or by lookup id. A read returns null at once when the queue is empty,
    /// missing or holds no such message; a send returns false when it fails.
    /// </summary>
    public static class MsmqWrapper
    {
        public static void CreateLocalPrivateQueue(string queueName)
        {
            string path = GetPrivatePath(queueName);
            try
            {
                if (!MessageQueue.Exists(path))
                    MessageQueue.Create(path);
            }
            catch (Exception) when (MessageQueue.Exists(path))
            {
                // Another thread or program made it meanwhile: it is the queue wanted.
            }
        }

        public static string GetPrivatePath(string queueName)
        {
            return @".\private$\" + queueName;
        }

        public static string GetDirectPrivateName(string queueName)
        {
            return GetDirectPrivateName(Dns.GetHostName(), queueName);
        }

        public static string GetDirectPrivateName(string hostName, string queueName)
        {
            return String.Format(@"FormatName:Direct=OS:{0}\private$\{1}", hostName, queueName);
        }

        #region Send

        public static bool Send(MsgPriority messagePriority, string queuePath, string messageLabel, Serialization message)
        {
            return Send(messagePriority, queuePath, messageLabel, message, false);
        }

        /// <summary>
        /// Messages are always kept on disk until received, so every message is recoverable.
        /// </summary>
        public static bool Send(MsgPriority messagePriority, string queuePath, string messageLabel, Serialization message, bool recoverable)
        {
            return Send(messagePriority, queuePath, messageLabel, message, new BinaryMessageFormatter());
        }

        public static bool Send(MsgPriority messagePriority, string queuePath, string messageLabel, string message, bool secured)
        {
            return Send(messagePriority, queuePath, messageLabel, message, secured, false);
        }

        public static bool Send(MsgPriority messagePriority, string queuePath, string messageLabel, string message, bool secured, bool recoverable)
        {
            try
            {
                return Send(messagePriority, queuePath, messageLabel, secured ? RijndaelCipher.GetString(RijndaelCipher.Action.Encrypt, message) : message, TextFormatter);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool Send(MsgPriority messagePriority, string queuePath, string messageLabel, object body, IMessageFormatter formatter)
        {
            try
            {
                using (MessageQueue queue = new MessageQueue(queuePath) { Formatter = formatter })
                {
                    queue.Send(new Message { Body = body, Label = messageLabel, Priority = (MessagePriority)messagePriority });
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Peek

        public static object Peek(out long msmqLookupId, MsgType messageType, string queuePath)
        {
            return Single(out msmqLookupId, false, messageType, queuePath, message => true);
        }

        public static object Peek(out long msmqLookupId, MsgType messageType, string queuePath, Guid messageIdentifier)
        {
            return Single(out msmqLookupId, false, messageType, queuePath, ByIdentifier(messageIdentifier));
        }

        public static object Peek(out long msmqLookupId, MsgType messageType, string queuePath, string messageLabel)
        {
            return Single(out msmqLookupId, false, messageType, queuePath, ByLabel(messageLabel));
        }

        public static object Peek(out Dictionary<Guid, long> msmqLookupIds, MsgType messageType, string queuePath, List<Guid> messageIdentifiers)
        {
            return Collect(out msmqLookupIds, false, messageType, queuePath, messageIdentifiers, ByIdentifier);
        }

        public static object Peek(out Dictionary<string, long> msmqLookupIds, MsgType messageType, string queuePath, List<string> messageLabels)
        {
            return Collect(out msmqLookupIds, false, messageType, queuePath, messageLabels, ByLabel);
        }

        public static object Peek(MsgType messageType, string queuePath, long msmqLookupId)
        {
            long found;
            return Single(out found, false, messageType, queuePath, ByLookupId(msmqLookupId));
        }

        public static object Peek(MsgType messageType, string queuePath, List<long> msmqLookupIds)
        {
            Dictionary<long, long> found;
            return Collect(out found, false, messageType, queuePath, msmqLookupIds, ByLookupId);
        }

        public static string PeekLabel(MsgType messageType, string queuePath)
        {
            Message message = Find(false, messageType, queuePath, m => true);
            return message == null ? null : message.Label;
        }

        #endregion

        #region Receive

        public static object Receive(MsgType messageType, string queuePath)
        {
            long found;
            return Single(out found, true, messageType, queuePath, message => true);
        }

        public static object Receive(MsgType messageType, string queuePath, Guid messageIdentifier)
        {
            long found;
            return Single(out found, true, messageType, queuePath, ByIdentifier(messageIdentifier));
        }

        public static object Receive(MsgType messageType, string queuePath, string messageLabel)
        {
            long found;
            return Single(out found, true, messageType, queuePath, ByLabel(messageLabel));
        }

        public static object Receive(MsgType messageType, string queuePath, long msmqLookupId)
        {
            long found;
            return Single(out found, true, messageType, queuePath, ByLookupId(msmqLookupId));
        }

        public static object Receive(MsgType messageType, string queuePath, List<Guid> messageIdentifiers)
        {
            Dictionary<Guid, long> found;
            return Collect(out found, true, messageType, queuePath, messageIdentifiers, ByIdentifier);
        }

        public static object Receive(MsgType messageType, string queuePath, List<string> messageLabels)
        {
            Dictionary<string, long> found;
            return Collect(out found, true, messageType, queuePath, messageLabels, ByLabel);
        }

        public static object Receive(MsgType messageType, string queuePath, List<long> msmqLookupIds)
        {
            Dictionary<long, long> found;
            return Collect(out found, true, messageType, queuePath, msmqLookupIds, ByLookupId);
        }

        #endregion

        #region Selection

        private static IMessageFormatter TextFormatter
        {
            get { return new XmlMessageFormatter(new[] { typeof(string) }); }
        }

        /// <summary>
        /// A message's identifier is the IDENTIFIER of its ClientMessage envelope (what ClientMessage's sends
        /// return), whatever label the sender gave it.
        /// </summary>
        private static Predicate<Message> ByIdentifier(Guid messageIdentifier)
        {
            string element = "<IDENTIFIER>" + messageIdentifier + "</IDENTIFIER>";
            return message =>
            {
                object body = Body(MsgType.Ascii, message) ?? Body(MsgType.Binary, message);
                string envelope = body is Serialization ? ((Serialization)body).MessageHeader : body as string;
                return envelope != null && envelope.Contains(element);
            };
        }

        private static Predicate<Message> ByLabel(string messageLabel)
        {
            return message => message.Label == messageLabel;
        }

        private static Predicate<Message> ByLookupId(long msmqLookupId)
        {
            return message => message.LookupId == msmqLookupId;
        }

        /// <summary>
        /// The first message in queue order that matches, removed from the queue when received.
        /// </summary>
        private static Message Find(bool receive, MsgType messageType, string queuePath, Predicate<Message> match)
        {
            try
            {
                using (MessageQueue queue = new MessageQueue(queuePath) { Formatter = messageType == MsgType.Ascii ? TextFormatter : new BinaryMessageFormatter() })
                {
                    Message message = Array.Find(queue.GetAllMessages(), match);
                    return message == null || !receive ? message : queue.ReceiveByLookupId(message.LookupId);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static object Body(MsgType messageType, Message message)
        {
            try
            {
                if (messageType != MsgType.Ascii)
                    return message.Body as Serialization;

                string body = message.Body as string;
                return body == null || ClientMessage.IsDecrypted(body) ? body : RijndaelCipher.GetString(RijndaelCipher.Action.Decrypt, body);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static object Single(out long msmqLookupId, bool receive, MsgType messageType, string queuePath, Predicate<Message> match)
        {
            Message message = Find(receive, messageType, queuePath, match);
            msmqLookupId = message == null ? Definitions.NullMSMQLookupId : message.LookupId;
            return message == null ? null : Body(messageType, message);
        }

        /// <summary>
        /// One message for each key that matches one: a dictionary of bodies by key (strings for Ascii,
        /// Serialization objects for Binary), or null when none matches.
        /// </summary>
        private static object Collect<TKey>(out Dictionary<TKey, long> msmqLookupIds, bool receive, MsgType messageType, string queuePath, List<TKey> keys, Func<TKey, Predicate<Message>> match)
        {
            msmqLookupIds = null;
            Dictionary<TKey, string> texts = new Dictionary<TKey, string>();
            Dictionary<TKey, Serialization> objects = new Dictionary<TKey, Serialization>();

            foreach (TKey key in keys.Distinct())
            {
                Message message = Find(receive, messageType, queuePath, match(key));
                if (message == null)
                    continue;

                if (msmqLookupIds == null)
                    msmqLookupIds = new Dictionary<TKey, long>();
                msmqLookupIds[key] = message.LookupId;

                if (messageType == MsgType.Ascii)
                    texts[key] = Body(messageType, message) as string;
                else
                    objects[key] = Body(messageType, message) as Serialization;
            }

            if (msmqLookupIds == null)
                return null;
            return messageType == MsgType.Ascii ? (object)texts : objects;
        }

        #endregion
    }
}
