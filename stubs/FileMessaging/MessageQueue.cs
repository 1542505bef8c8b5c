// Stand-in for System.Messaging.MessageQueue (MSMQ), which Mono cannot provide here: a message queue kept in
// files, with only the members that the suite calls, shared by every process of this machine.
// Each queue is a folder under the queue root, one file a message (label and body bytes; the priority and
// lookup id are in its name), plus a ".lock" file that holds the last lookup id and serialises every access
// across processes. Every host named in a queue path is this machine: only the path's last part, the queue
// name (case-insensitive), picks the folder, so ".\private$\Q", "FormatName:Direct=OS:host\private$\Q" and
// "Q" are one queue. The root is the folder named by the MSMQ_ROOT environment variable, else "msmq" under
// the temp folder (Path.GetTempPath(), which follows TMPDIR).
// Messages always stay on disk until received; permissions are not kept (every user of the machine may use
// every queue), nor is encryption: Authenticate, EncryptionRequired and SetPermissions only take their values.
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace System.Messaging
{
    public enum MessageQueueAccessRights { WriteMessage, FullControl }

    public enum AccessControlEntryType { Allow }

    public enum EncryptionRequired { None }

    public enum MessagePriority { Normal, High, VeryHigh }

    public delegate void ReceiveCompletedEventHandler(object sender, ReceiveCompletedEventArgs e);

    public delegate void PeekCompletedEventHandler(object sender, PeekCompletedEventArgs e);

    public class ReceiveCompletedEventArgs : EventArgs
    {
        internal ReceiveCompletedEventArgs(IAsyncResult result) { AsyncResult = result; }

        public IAsyncResult AsyncResult { get; private set; }
    }

    public class PeekCompletedEventArgs : EventArgs
    {
        internal PeekCompletedEventArgs(IAsyncResult result) { AsyncResult = result; }

        public IAsyncResult AsyncResult { get; private set; }
    }

    public class MessageQueue : Component
    {
        private const int PollMilliseconds = 20;
        private static readonly object InProcess = new object();

        private readonly string _path;
        private readonly string _folder;
        private int _generation;

        public MessageQueue(string path)
        {
            _path = path;
            _folder = FolderOf(path);
            Formatter = new XmlMessageFormatter(new Type[0]);
        }

        public IMessageFormatter Formatter { get; set; }

        public bool Authenticate { get; set; }

        public EncryptionRequired EncryptionRequired { get; set; }

        public event ReceiveCompletedEventHandler ReceiveCompleted;

        public event PeekCompletedEventHandler PeekCompleted;

        private static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("MSMQ_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(Path.GetTempPath(), "msmq") : root;
            }
        }

        private static string FolderOf(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException("Invalid queue path name.", "path");
            return Path.Combine(Root, path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1).ToLowerInvariant());
        }

        public static MessageQueue Create(string path)
        {
            string folder = FolderOf(path);
            if (Directory.Exists(folder))
                throw new InvalidOperationException("A queue with the same path name already exists: " + path);
            Directory.CreateDirectory(folder);
            return new MessageQueue(path);
        }

        public static bool Exists(string path)
        {
            return Directory.Exists(FolderOf(path));
        }

        public static void Delete(string path)
        {
            string folder = FolderOf(path);
            lock (InProcess)
            {
                if (!Directory.Exists(folder))
                    throw new InvalidOperationException("The queue does not exist: " + path);
                Directory.Delete(folder, true);
            }
        }

        public void SetPermissions(string user, MessageQueueAccessRights rights, AccessControlEntryType entryType)
        {
        }

        public void Send(object obj)
        {
            Message message = obj as Message ?? new Message { Body = obj };
            if (message.HasBody)
                Formatter.Write(message, message.Body);

            MemoryStream body = new MemoryStream();
            if (message.BodyStream != null)
            {
                if (message.BodyStream.CanSeek)
                    message.BodyStream.Position = 0;
                message.BodyStream.CopyTo(body);
            }

            Locked(sequence =>
            {
                byte[] last = new byte[8];
                sequence.Position = 0;
                long lookupId = (sequence.Read(last, 0, 8) == 8 ? BitConverter.ToInt64(last, 0) : 0) + 1;
                sequence.Position = 0;
                sequence.Write(BitConverter.GetBytes(lookupId), 0, 8);
                sequence.Flush();

                string file = Path.Combine(_folder, string.Format("{0}_{1:D19}.msg", 9 - (int)message.Priority, lookupId));
                using (BinaryWriter writer = new BinaryWriter(File.Create(file), Encoding.UTF8))
                {
                    writer.Write(message.Label ?? string.Empty);
                    writer.Write(body.ToArray());
                }
                message.LookupId = lookupId;
                return message;
            });
        }

        public Message[] GetAllMessages()
        {
            return Locked(sequence => Files().Select(file => Read(file, false)).ToArray());
        }

        public Message ReceiveByLookupId(long lookupId)
        {
            return Locked(sequence =>
            {
                string file = Files().FirstOrDefault(name => name.EndsWith(string.Format("_{0:D19}.msg", lookupId)));
                if (file == null)
                    throw new InvalidOperationException("Message requested was not found in the queue specified.");
                return Read(file, true);
            });
        }

        public Message Receive()
        {
            return Wait(true, _generation);
        }

        public Message Peek()
        {
            return Wait(false, _generation);
        }

        public IAsyncResult BeginReceive()
        {
            return Begin(true);
        }

        public IAsyncResult BeginPeek()
        {
            return Begin(false);
        }

        public Message EndReceive(IAsyncResult asyncResult)
        {
            return ((QueueAsyncResult)asyncResult).Message;
        }

        public Message EndPeek(IAsyncResult asyncResult)
        {
            return ((QueueAsyncResult)asyncResult).Message;
        }

        /// <summary>
        /// Ends the waits of this object's pending Receive, Peek, BeginReceive and BeginPeek: a pending Receive or
        /// Peek throws, a pending BeginReceive or BeginPeek ends without its event. The object stays usable.
        /// </summary>
        public void Close()
        {
            Interlocked.Increment(ref _generation);
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        private IAsyncResult Begin(bool receive)
        {
            QueueAsyncResult result = new QueueAsyncResult();
            int generation = _generation;
            new Thread(() =>
            {
                try
                {
                    result.Message = Wait(receive, generation);
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                result.Complete();
                if (receive)
                    ReceiveCompleted?.Invoke(this, new ReceiveCompletedEventArgs(result));
                else
                    PeekCompleted?.Invoke(this, new PeekCompletedEventArgs(result));
            }) { IsBackground = true }.Start();
            return result;
        }

        private Message Wait(bool receive, int generation)
        {
            while (generation == _generation)
            {
                if (!Directory.Exists(_folder))
                    throw new InvalidOperationException("The queue does not exist: " + _path);
                Message message = Locked(sequence =>
                {
                    string file = Files().FirstOrDefault();
                    return file == null ? null : Read(file, receive);
                });
                if (message != null)
                    return message;
                Thread.Sleep(PollMilliseconds);
            }
            throw new InvalidOperationException("The queue was closed.");
        }

        private string[] Files()
        {
            string[] files = Directory.GetFiles(_folder, "*.msg");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        private Message Read(string file, bool remove)
        {
            Message message = new Message { Formatter = Formatter };
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file), Encoding.UTF8))
            {
                message.Label = reader.ReadString();
                message.BodyStream = new MemoryStream(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
            }
            string name = Path.GetFileNameWithoutExtension(file);
            message.Priority = (MessagePriority)(9 - (name[0] - '0'));
            message.LookupId = long.Parse(name.Substring(2));
            if (remove)
                File.Delete(file);
            return message;
        }

        /// <summary>
        /// Runs the action while this queue is locked against every thread and process of the machine.
        /// </summary>
        private T Locked<T>(Func<FileStream, T> action)
        {
            lock (InProcess)
            {
                if (!Directory.Exists(_folder))
                    throw new InvalidOperationException("The queue does not exist: " + _path);
                using (FileStream sequence = new FileStream(Path.Combine(_folder, ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    while (true)
                    {
                        try
                        {
                            sequence.Lock(0, 8);
                            break;
                        }
                        catch (IOException)
                        {
                            Thread.Sleep(1);
                        }
                    }
                    try
                    {
                        return action(sequence);
                    }
                    finally
                    {
                        sequence.Unlock(0, 8);
                    }
                }
            }
        }

        private sealed class QueueAsyncResult : IAsyncResult
        {
            private readonly ManualResetEvent _done = new ManualResetEvent(false);

            public Message Message { get; set; }

            public object AsyncState { get { return null; } }

            public WaitHandle AsyncWaitHandle { get { return _done; } }

            public bool CompletedSynchronously { get { return false; } }

            public bool IsCompleted { get { return _done.WaitOne(0); } }

            public void Complete()
            {
                _done.Set();
            }
        }
    }
}
