using System;
using System.Collections.Generic;
using System.Threading;

namespace BrimerelFisher.Foundation.Auditing.ThreadMessageLoop
{
    /// <summary>
    /// A message posted to a message loop: its number (as text) and two numeric parameters.
    /// </summary>
    [Serializable]
    public class MessagePacket
    {
        public MessagePacket(string msg, int wParameter, int lParameter)
        {
            Msg = msg;
            MsgWParameter = wParameter;
            MsgLParameter = lParameter;
        }

        public string Msg { get; private set; }
        public int MsgWParameter { get; private set; }
        public int MsgLParameter { get; private set; }
    }

    /// <summary>
    /// The owner of a message loop, called on the loop's thread when it starts, for each message
    /// and when it closes.
    /// </summary>
    public interface IMessageLoop
    {
        void ThreadStartedProc(object sender, MessagePacket msg);

        void ThreadMessageProc(object sender, MessagePacket msg);

        void ThreadClosingProc(object sender, MessagePacket msg);
    }

    /// <summary>
    /// A thread with a message queue: posted messages are handed to the owner one by one, in the
    /// order posted, until the loop is closed.
    /// </summary>
    public class MessageLoop
    {
        private readonly IMessageLoop owner;
        private readonly Queue<MessagePacket> queue = new Queue<MessagePacket>();
        private Thread thread;
        private bool closing;

        public MessageLoop(IMessageLoop owner)
        {
            this.owner = owner;
        }

        public bool IsRunning
        {
            get { return thread != null && thread.IsAlive; }
        }

        public void Start()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "MessageLoop" };
            thread.Start();
        }

        public void PostMessage(MessagePacket msg)
        {
            lock (queue)
            {
                queue.Enqueue(msg);
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// Ends the loop after the messages already posted and waits for its thread.
        /// </summary>
        public void Close()
        {
            lock (queue)
            {
                closing = true;
                Monitor.Pulse(queue);
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        private void Run()
        {
            owner.ThreadStartedProc(this, null);
            while (true)
            {
                MessagePacket msg;
                lock (queue)
                {
                    while (queue.Count == 0 && !closing)
                    {
                        Monitor.Wait(queue);
                    }
                    if (queue.Count == 0)
                    {
                        break;
                    }
                    msg = queue.Dequeue();
                }
                owner.ThreadMessageProc(this, msg);
            }
            owner.ThreadClosingProc(this, null);
        }
    }
}
