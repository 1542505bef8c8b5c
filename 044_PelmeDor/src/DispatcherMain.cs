/*
 * Routes messages between client applications over MSMQ. Init recreates a private dispatch queue,
 * starts a monitor thread that blocks on Receive, and only then records a running state in the
 * registry. Each received message is read as a MessageRoot and routed by its header's To field: to
 * every registered queue, to the dispatcher itself for register and unregister requests, or to one
 * named queue. The set of registered queue names is static and shared by the routing code and by
 * Init and Shutdown. Shutdown sets the shutting-down flag before it closes and deletes the queue,
 * so the monitor thread exits when Receive fails instead of retrying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Threading;
using System.Messaging;
using System.Xml.Serialization;
using System.IO;
using System.Security.Principal;
using System.Globalization;

namespace PelmeDor
{
    class DispatcherMain
    {
        /// <summary>
        /// Chunk size for reading message bodies in GetMessageString; a read that returns fewer
        /// bytes than this ends the loop.
        /// </summary>
        const int StreamBufferLen = 512;
        /// <summary>
        /// Simple name of the dispatcher's own inbound queue. A To value equal to it marks a
        /// control request, and a From value equal to it is rejected. Header values are upper-cased
        /// before they are compared with it, so it must stay upper case.
        /// </summary>
        public const string DispatchQueueName = @"BRIMEREL.LSMS.DEVVI.DISP.Q";

        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE where the Status value is published.
        /// </summary>
        const string RootKey = @"Software\Brimerel Instruments\MessageDispatcher";

        const string StateLabel = @"Status";

        const string StateRunning = @"Running";
        const string StateStopped = @"Stopped";

        /// <summary>
        /// Client queues that registered themselves; this is the target set for To "ANY". Shutdown
        /// sets it to null.
        /// </summary>
        private static HashSet<string> m_RegisteredQueues;

        private static MessageQueue m_DispatchQueue = null;

        private static Thread m_MonitorThread = null;

        private static bool m_ShuttingDown = false;

        /// <summary>
        /// Fixed culture for the ToUpper calls in the routing switch, so case folding does not
        /// depend on the machine's current culture.
        /// </summary>
        private static CultureInfo m_CaseCulture;

        public static bool Init()
        {
            m_ShuttingDown = false;
            m_CaseCulture = new System.Globalization.CultureInfo("en");
            m_RegisteredQueues = new HashSet<string>();
            // The queue must exist before the monitor thread starts, because the thread calls
            // Receive on m_DispatchQueue straight away.
            if (InitQueue() == false)
            {
                return false;
            }
            m_MonitorThread = new Thread(new ThreadStart(MonitorThreadProcess));
            if (ThreadUtil.StartThread(m_MonitorThread) == false)
            {
                return false;
            }

            //   Mark this service as active in the registry so other software can find out
            RegistryKey baseKey = Registry.LocalMachine.CreateSubKey(RootKey);
            // Only reached when both the queue and the thread came up, so Running is written only
            // after a full start.
            baseKey.SetValue(StateLabel, StateRunning, RegistryValueKind.String);

            return true;
        }

        public static void Shutdown()
        {
            //  Mark this service as shutting down in the registry so other software can find out
            RegistryKey baseKey = Registry.LocalMachine.CreateSubKey(RootKey);
            // Stopped is published before anything is torn down.
            baseKey.SetValue(StateLabel, StateStopped, RegistryValueKind.String);
            baseKey.Close();

            //  Set boolean to stop processes
            m_ShuttingDown = true;

            ShutdownQueue();

            //  now shutdown monitor thread
            if (m_MonitorThread != null)
            {
                ThreadUtil.ShutdownThread(m_MonitorThread);
                m_MonitorThread = null;
            }

            m_RegisteredQueues = null;

            // Cleared at the end so the static state matches a fresh start.
            m_ShuttingDown = false;
        }

        private static string GenerateQueueName(string simpleQueueName)
        {
            // For example "ABC" becomes @".\Private$\ABC", a private queue on the local machine.
            return @".\Private$\" + simpleQueueName;
        }

        private static bool InitQueue()
        {
            //  always clean up the server's queue on a server startup
            try
            {
                // Create throws when the queue already exists. The catch then deletes it and
                // creates it again, so messages left over from an earlier run are discarded.
                MessageQueue.Create(GenerateQueueName(DispatchQueueName));
            }
            catch (Exception e)
            {
                DebugUtil.WriteLine(e.Message);
                DebugUtil.WriteLine("Recreating queue!");
                //  If it already exists issue a message and delete the existing queue so we
                //  can create a new one...this allows us to start the service and still clean up the
                //  incoming queue in case we've died and restarted
                ShutdownQueue();

                //  now try again
                try
                {
                    MessageQueue.Create(GenerateQueueName(DispatchQueueName));
                }
                catch (Exception ex)
                {
                    DebugUtil.WriteLine(ex.Message);
                    return false;
                }
            }
            
            try
            {
                // Only write access is granted to the account of the world SID. The SID is
                // translated to an account name so that localized names of that account are found.
                m_DispatchQueue = new MessageQueue(GenerateQueueName(DispatchQueueName));
                // The Everyone account is used for setting up permissions. 
                SecurityIdentifier everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                string userName = everyoneSid.Translate(typeof(NTAccount)).Value;
                if (!string.IsNullOrWhiteSpace(userName))
                {
		            // Only grant permissions if an everyone's account is found.
                    m_DispatchQueue.SetPermissions(userName, MessageQueueAccessRights.WriteMessage, AccessControlEntryType.Allow);
                }
                // No authentication or encryption is required. The XML formatter for MessageRoot
                // is what GetMessageRoot relies on when it reads Body.
                m_DispatchQueue.Authenticate = false;
                m_DispatchQueue.EncryptionRequired = EncryptionRequired.None;
                m_DispatchQueue.Formatter = new XmlMessageFormatter(new Type[] { typeof(MessageRoot) });

                return true;
            }
            catch (Exception e)
            {
                DebugUtil.WriteLine(e.ToString());
            }
            
            return false;
        }
        
        /// <summary>
        /// Used both at shutdown and by InitQueue to clear an existing queue. Delete is tried even
        /// when no instance is open, and errors are only logged.
        /// </summary>
        private static void ShutdownQueue()
        {
            try
            {
                if (m_DispatchQueue != null)
                {
                    m_DispatchQueue.Close();
                    m_DispatchQueue = null;
                }
                MessageQueue.Delete(GenerateQueueName(DispatchQueueName));
            }
            catch (Exception e)
            {
                DebugUtil.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Sends a MessageRoot through a new MessageQueue with that queue's default formatter; used
        /// for registration acks.
        /// </summary>
        private static bool SendMessage(string queueName, MessageRoot msg)
        {
            try
            {
                MessageQueue mq = new MessageQueue(GenerateQueueName(queueName));
                mq.Send(msg);
                return true;
            }
            catch (Exception e)
            {
                DebugUtil.WriteLine(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Sends a prebuilt Message as is. Like the other overload, it opens a new MessageQueue for
        /// each call and reports failure as false after logging.
        /// </summary>
        private static bool SendMessage(string queueName, Message msg)
        {
            try
            {
                MessageQueue mq = new MessageQueue(GenerateQueueName(queueName));
                mq.Send(msg);
                return true;
            }
            catch (Exception e)
            {
                DebugUtil.WriteLine(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Only the received body stream is put into a new Message. Other properties of the
        /// received message, such as its label, are not carried over.
        /// </summary>
        private static bool DispatchMessage(string queueName, Message message)
        {
            Message msg = null;
            try
            {
                msg = new Message();
                msg.BodyStream = message.BodyStream;
            }
            catch (Exception e)
            {
                DebugUtil.WriteLine(e.Message);
                return false;
            }
            return SendMessage(queueName, msg);
        }

        /// <summary>
        /// Body is deserialized by the queue's formatter. Any exception, or a body of another type,
        /// gives null, which ProcessMessage treats as an invalid message.
        /// </summary>
        private static MessageRoot GetMessageRoot(Message msg)
        {
            MessageRoot msgRoot = null;
            try
            {
                if (msg.Body is MessageRoot)
                {
                    msgRoot = msg.Body as MessageRoot;
                }
            }
            catch
            {
            }
            return msgRoot;
        }

        /// <summary>
        /// Decodes the body as UTF-8 for logging only. The stream is rewound first because reading
        /// Body earlier may have left it at its end. A 1200-byte body is read as 512, 512 and 176
        /// bytes, and the short read stops the loop. On failure, whatever was decoded so far is
        /// returned.
        /// </summary>
        private static string GetMessageString(Message msg)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                byte[] buff = new byte[StreamBufferLen];
                int cnt = 0;
                Encoding enc = Encoding.UTF8;
                Stream stream = msg.BodyStream;
                stream.Seek(0, SeekOrigin.Begin);
                do
                {
                    cnt = stream.Read(buff, 0, StreamBufferLen);
                    if (cnt > 0)
                    {
                        sb.Append(enc.GetChars(buff, 0, cnt));
                    }
                }
                while (cnt == StreamBufferLen);
            }
            catch
            {
                DebugUtil.WriteLine("Message body parsing failed!");
            }
            return sb.ToString();
        }

        private static void ProcessMessage(Message message)
        {
            MessageRoot msgRoot = GetMessageRoot(message);
            
            if (msgRoot == null)
            {
                DebugUtil.WriteLine("Received invalid message: {0}", GetMessageString(message));
                return;
            }

            DebugUtil.WriteLine("Received message: {0}", GetMessageString(message));

            // Routing needs both ends: From for replies and exclusions, To for the target.
            if (msgRoot.Header == null || msgRoot.Header.From == null || msgRoot.Header.To == null)
            {
                DebugUtil.WriteLine("Received message without From or To queue: {0}", GetMessageString(message));
                return;
            }

            // Refusing the dispatcher's own name as From keeps acks and broadcasts from being
            // addressed back to its own queue.
            if (msgRoot.Header.From.ToUpper() == DispatchQueueName)
            {
                DebugUtil.WriteLine("Client program error, can't use server queue as from queue {0}", msgRoot.Header.From);
                return;
            }

            // For example, To "client.q" becomes "CLIENT.Q", matches neither "ANY" nor the
            // dispatcher name, and falls to default. There it is dispatched under its original
            // casing.
            switch (msgRoot.Header.To.ToUpper(m_CaseCulture))
            {
                case "ANY":
                    //  Send to any queue, if queue isn't there, the message processing will time out
                    foreach (string queueName in m_RegisteredQueues)
                    {
                        // The sender is skipped by an exact, case-sensitive string comparison. A
                        // failed send is logged and the loop moves on to the next queue.
                        if (queueName.Equals(msgRoot.Header.From) == false)
                        {
                            if (DispatchMessage(queueName, message) == false)
                            {
                                DebugUtil.WriteLine("Failed to dispatch message to {0}", queueName);
                                continue;
                            }
                            else
                            {
                                DebugUtil.WriteLine("Dispatched message to {0}", queueName);
                            }
                        }
                    }
                    break;
                case DispatchQueueName:
                    switch (msgRoot.Header.Topic.Text.ToUpper(m_CaseCulture))
                    {
                        case "REGISTER":
                            switch (msgRoot.Body.Type.ToUpper(m_CaseCulture))
                            {
                                case "REGISTER":
                                    // HashSet ignores a duplicate registration, but an ack is
                                    // still sent each time. The ack carries the request's body ID
                                    // so the client can match the reply to its request.
                                    m_RegisteredQueues.Add(msgRoot.Header.From);
                                    MessageRoot ack = MessageRoot.LoadRegistrationAck(msgRoot.Header.From, true, msgRoot.Body.ID, "");
                                    SendMessage(msgRoot.Header.From, ack);
                                    DebugUtil.WriteLine("Registered Queue {0}", msgRoot.Header.From);
                                    break;
                                case "UNREGISTER":
                                    // Remove returns false when the queue was never registered or
                                    // was already removed.
                                    if (m_RegisteredQueues.Remove(msgRoot.Header.From) == true)
                                    {
                                        DebugUtil.WriteLine("UnRegistered Queue {0}", msgRoot.Header.From);
                                    }
                                    else
                                    {
                                        DebugUtil.WriteLine("Failed to unregister queue {0}", msgRoot.Header.From);
                                    }
                                    break;
                                default:
                                    DebugUtil.WriteLine("Message type {0} ignored by the service!", msgRoot.Body.Type);
                                    break;
                            }
                            break;
                        default:
                            DebugUtil.WriteLine("Message topic {0} ignored by the service!", msgRoot.Header.Topic.Text);
                            break;
                    }
                    break;
                default:
                    // Any other To is taken as a client queue name. Delivery does not require that
                    // queue to be registered.
                    if (DispatchMessage(msgRoot.Header.To, message))
                    {
                        DebugUtil.WriteLine("Dispatched message to {0}", msgRoot.Header.To);
                    }
                    else
                    {
                        DebugUtil.WriteLine("Failed to dispatch message to {0}", msgRoot.Header.To);
                    }
                    break;
            }
        }

        /// <summary>
        /// Receive blocks with no timeout. An exception outside shutdown is logged and the loop
        /// waits again, so the only way out is an exception while m_ShuttingDown is set.
        /// </summary>
        private static void MonitorThreadProcess()
        {
            DebugUtil.WriteLine("Entered MonitorThreadProcess...");

            while (true)
            {
                Message msg = null;
                try
                {
                    msg = m_DispatchQueue.Receive();
                }
                catch (Exception e)
                {
                    if (m_ShuttingDown == true)
                    {
                        //  this is a normal shutdown procedure, so exit the thread
                        break;
                    }
                    DebugUtil.WriteLine("Queue exception: {0}", e.Message);
                    continue;
                }
                ProcessMessage(msg);
            }

            DebugUtil.WriteLine("Leaving MonitorThreadProcess...");
        }
    }
}
