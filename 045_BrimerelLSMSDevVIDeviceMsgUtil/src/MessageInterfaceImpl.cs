/*
 * Exposes a COM-visible message endpoint over MSMQ private queues: a client names its own queue,
 * receives incoming messages as events and sends messages through a central dispatch queue.
 * Initialize creates and opens the private queue, grants everyone write access, sets an XML
 * formatter for MessageRoot and starts an asynchronous receive that QueueReceiveCompleted re-arms
 * after every message. Received messages are either consumed as registration acknowledgements or
 * passed to the client through OnReceive. Send and Register build a MessageRoot stamped with this
 * queue's name and always post it to the dispatch queue. Shutdown stops receiving, closes and
 * deletes the queue.
 */
using System;
using System.IO;
using System.Text;
using System.Messaging;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace Brimerel.LSMS.DevVI.DeviceMsgUtil
{
    /// <summary>
    /// This class defines a COM interface object in C# that can be referenced from VB6
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IMSMQMessageEvent), typeof(IMSMQMessageEventDisp))]
    [ComVisible(true)]
    [ProgId("Brimerel.DevVI.DeviceMsgUtil.MSMQMessage")]
    [Guid("24975E57-D01C-316A-86DE-4D1130307BF1")]
    public class MessageInterfaceImpl : IMSMQMessage
    {
        /// <summary>
        /// Chunk size in bytes used by GetMessageString when reading a message body stream.
        /// </summary>
        private const int StreamBufferLen = 512;

        /// <summary>
        /// Private queue of the dispatcher: every outgoing message is sent here, and ProcessMessage
        /// treats messages from this sender as possible registration acknowledgements.
        /// </summary>
        public const string DispatchQueueName = "BRIMEREL.LSMS.DEVVI.DISP.Q";

        //Variables
        private string m_queueName = "";
        /// <summary>
        /// Placeholder log built with an empty name, so it writes no header; InitQueue replaces it
        /// with one labeled by the real queue name.
        /// </summary>
        private Log m_log = new Log("");
        /// <summary>
        /// Null until InitQueue opens the queue, and set back to null by ShutdownQueue.
        /// </summary>
        private MessageQueue m_queue;

        //Delegates
        public event OnReceiveDelegate OnReceive;
        /// <summary>
        /// Raised from the queue's receive-completion callback, with true for a SUCCESS
        /// acknowledgement and false for FAIL.
        /// </summary>
        public event OnRegisterAckDelegate OnRegisterAck;

        //********************************PRIVATE METHODS***********************************//

        /// <summary>
        /// Create the queue name expected by the MessageQueue class
        /// </summary>
        private string GenerateQueueName(string simpleQueueName)
        {
            // Builds a local private queue path; for example "Q1" becomes ".\Private$\Q1".
            return ".\\Private$\\" + simpleQueueName;
        }

        /// <summary>
        /// This method initializes the message queue.
        /// </summary>
        /// <param name="queueName">Name of queue to intialize.</param>
        /// <returns>True if successful.</returns>
        private bool InitQueue(string queueName)
        {
            // If logging is enabled, this new log writes a header naming the queue into a fresh
            // run file.
            m_log = new Log(queueName);
            // Stored so Send and Register can stamp it as the From field of outgoing messages.
            m_queueName = queueName;

            //Create the queue
            try
            {
                // A failure here is logged, and the open step below still runs afterwards.
                MessageQueue.Create(GenerateQueueName(queueName));
            }
            catch (Exception ex)
            {
                //Write the failure to the log file
                m_log.WriteLine(ex.Message);
                // ShutdownQueue is attempted here; Initialize returns false only if the open and
                // configure block below throws.
                ShutdownQueue();
            }

            //Open the queue
            try
            {
                m_queue = new MessageQueue(GenerateQueueName(m_queueName));

                #region Set Permissions
                // Previous behavior (.NET 3.5 and prior) was to create the message queue once for all users.
                // .NET 4.0 changed the behavior to create an individual queue per user.
                // Since we need the queue to be accessible from Brimerel.DevVi.DispatcherW2K8 and Brimerel.LSMS.UI
                // while these win32 services are running (All Users), we need to set permissions so that the 
                // all the users are able to send messages to this queue.

                // Use a WellKnownSidType to get the correct name for the world sid. In .net 3.0, the SID name
                // was 'everyone', however in VISTA it was localized to the default language.
                SecurityIdentifier securityIdentifier = 
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                
                // Use the value from the world sid as the permission name in order to
                // make the access rights work on .net 3.0 as well as VISTA.
                string worldSidValue = 
                    securityIdentifier.Translate(typeof(NTAccount)).Value;
                
                // Translating the world SID yields the localized account name, which
                // SetPermissions needs; WriteMessage is the only right granted.
                if (!String.IsNullOrWhiteSpace(worldSidValue))
                {
                    m_queue.SetPermissions(worldSidValue, 
                        MessageQueueAccessRights.WriteMessage, AccessControlEntryType.Allow);
                }

                #endregion

                //Configure queue behavior
                m_queue.Authenticate = false;
                // With authentication and encryption off, senders under other accounts can post
                // without extra security setup.
                m_queue.EncryptionRequired = EncryptionRequired.None;

                //Force strongly typed messages
                //Set the root message as our expected serialized type
                m_queue.Formatter = new XmlMessageFormatter(new Type[] { typeof(MessageRoot) });

                //Notify the queue to use our receive completed callback method when the queue is ready
                m_queue.ReceiveCompleted += new ReceiveCompletedEventHandler(QueueReceiveCompleted);
                // Starts a single asynchronous receive; QueueReceiveCompleted starts the next one,
                // keeping the loop running.
                m_queue.BeginReceive();
            }
            catch (Exception ex)
            {
                //Write the failure to the log file
                m_log.WriteLine(ex.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// This method terminates the background receive and closes and deletes our queue.
        /// </summary>
        private void ShutdownQueue()
        {
            // Any failure in this block, such as the queue being null, is logged and the remaining
            // steps are skipped.
            try
            {
                //Stop the background thread
                m_queue.ReceiveCompleted -= new ReceiveCompletedEventHandler(QueueReceiveCompleted);

                //Close and destroy our queue
                m_queue.Close();
                m_queue = null;
                // Deleting the queue removes any unread messages along with it.
                MessageQueue.Delete(GenerateQueueName(m_queueName));
                // Once cleared, later Send or Register calls stamp an empty From field.
                m_queueName = "";
            }
            catch (Exception ex)
            {
                //Write the failure to the log file
                m_log.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// This method is the callback for message receives on our queue.
        /// </summary>
        /// <param name="source">Context of callback.</param>
        /// <param name="asyncResult">Asynch arguments.</param>
        private void QueueReceiveCompleted(Object source, ReceiveCompletedEventArgs asyncResult)
        {
            try
            {
                MessageQueue mq = (MessageQueue)source;
                // Completes the pending receive and returns the message that triggered this
                // callback.
                Message msg = mq.EndReceive(asyncResult.AsyncResult);

                //QCed by ProcessMessage, so OK to do object test
                if (OnReceive != null)
                {
                    MessageRoot root = GetMessageRoot(msg);
                    if (root != null)
                    {
                        ProcessMessage(root);
                    }
                }

                //Write the message to the log file
                m_log.WriteLine("Received message: {0}", GetMessageString(msg));
            }
            catch (Exception ex)
            {
                //Write the failure to the log file
                m_log.WriteLine(ex.ToString());
            }
            
            //Begin receiving again
            try
            {
                // Re-arming sits outside the first try, so a message that fails to decode or
                // dispatch does not stop later receives.
                m_queue.BeginReceive();
            }
            catch (Exception ex)
            {
                //Even if this fails, we need to keep on working - //Write the failure to the log file
                m_log.WriteLine(ex.ToString());
            }
        }


        /// <summary>
        /// Process the interesting messages to be given to clients. Strip off dispatch register responses. Pass data up to client.
        /// </summary>
        /// <param name="msg">Message to process.</param>
        private void ProcessMessage(MessageRoot msg)
        {
            //Handle registration response type messages
            if (msg.Header.From.Equals(DispatchQueueName) && 
                msg.Header.Topic.Text.Equals("REGISTER") && 
                msg.Body.Type.Equals("ACK"))
            {
                //Update the status in the UI
                if (msg.Body.Status.Equals("SUCCESS"))
                {
                    // Registration acknowledgements are consumed here; a status other than SUCCESS
                    // or FAIL raises no event.
                    OnRegisterAck(true);
                }
                else if (msg.Body.Status.Equals("FAIL"))
                {
                    OnRegisterAck(false);
                }

                //This message does not get sent to the client, it handled within this DLL
                return;
            }

            //Notify the client
            OnReceive(
                msg.Header.From, 
                msg.Header.Topic.Text, 
                msg.Body.ID, 
                msg.Body.Type, 
                msg.Body.Status, 
                msg.Body.Timeout, 
                msg.Body.Reason);
        }


        /// <summary>
        /// Get the root serialized from the MSMQ message.
        /// </summary>
        /// <param name="msg">Message.</param>
        /// <returns>The message root or null if there is an error.</returns>
        private static MessageRoot GetMessageRoot(Message msg)
        {
            // Stays null when the body is not a MessageRoot or when deserialization throws.
            MessageRoot root = null;
            try
            {
                // Reading Body runs the XML formatter, so a malformed message throws here and is
                // caught below.
                if (msg.Body is MessageRoot)
                {
                    root = (MessageRoot)msg.Body;
                }
            }
            catch
            {
               //Ignore - return null;
            }
            return root;
        }

        /// <summary>
        /// This method converts the message contents to a string for logging.
        /// </summary>
        /// <param name="msg">Message to convert to string.</param>
       private string GetMessageString(Message msg)
       {
           // Returns whatever text was decoded before a failure, or an empty string.
           StringBuilder sb = new StringBuilder();
           try
           {
               Byte[] buffer = new Byte[StreamBufferLen];
               Int32 byteCount = 0;
               Encoding enc = Encoding.UTF8;
               Stream ms = msg.BodyStream;
               // Seeking to 0 makes the read start at the first byte, wherever earlier reads of
               // the body left the position.
               ms.Seek(0, SeekOrigin.Begin);
               do
               {
                   // Reading stops once a read returns less than a full buffer; for example, a
                   // 1200-byte body reads 512, 512 and 176 bytes.
                   byteCount = ms.Read(buffer, 0, StreamBufferLen);

                   if (byteCount > 0)
                   {
                       sb.Append(enc.GetChars(buffer, 0, byteCount));
                   }

               } while (byteCount == StreamBufferLen);
           }
           catch
           {
               m_log.WriteLine("Message body parsing failed!");
           }

           return sb.ToString();
        }

        /// <summary>
        /// This method sends a message to the dispatcher to be broadcast it needs.
        /// </summary>
        /// <returns>True if successfull, false otherwise</returns>
        private bool SendDispatchMessage(MessageRoot msg)
        {
            //Create the queue reference
            MessageQueue mq;

            try
            {
                //Send the message
                mq = new MessageQueue(GenerateQueueName(DispatchQueueName));
                // The body is serialized by the queue's default formatter.
                mq.Send(msg);
                return true;
            }
            catch (Exception ex)
            {
                //Write the failure to the log file
                m_log.WriteLine(ex.ToString());
            }
            // Reached only when creating or sending to the dispatch queue throws.
            return false;
        }

        /// <summary>
        /// This method intializes the message queue utility.
        /// </summary>
        /// <param name="queueName">Name of queue to intialize.</param>
        /// <returns>True if successful.</returns>
        public bool Initialize(string queueName)
        {
            // Returns true even when queue creation failed, as long as opening and configuring
            // succeeded.
            return InitQueue(queueName);
        }


        /// <summary>
        /// This method shuts down the message utility.
        /// </summary>
        public void Shutdown()
        {
            ShutdownQueue();
        }


        /// <summary>
        /// This method sends a message to the specified target queue.
        /// </summary>
        /// <param name="toQueueName">Destination queue.</param>
        /// <param name="topic">Topic for interpretation.</param>
        /// <param name="ID">ID - format device specific.</param>
        /// <param name="type">Type of message.</param>
        /// <param name="status">Status of attempted operation.</param>
        /// <param name="timeout">Timeout period.</param>
        /// <param name="reason">Reason for request.</param>
        /// <returns>True if successful.</returns>
        public bool Send(string toQueueName, string topic, string ID, string type, string status, string timeout, string reason)
        {
            //Create the root message
            MessageRoot mr = new MessageRoot();
            // From carries this endpoint's queue name so the dispatcher can tell where the message
            // came from.
            mr.Header.From = m_queueName;
            // The destination travels only in the header; the message itself always goes to the
            // dispatch queue.
            mr.Header.To = toQueueName;
            mr.Header.Topic.Text = topic;
            mr.Body.ID = ID;
            mr.Body.Type = type;
            mr.Body.Status = status;
            mr.Body.Timeout = timeout;
            // All fields are copied as given; none are checked here.
            mr.Body.Reason = reason;

            //Send the message to the dispatcher
            return SendDispatchMessage(mr);
        }

        /// <summary>
        /// This method registers and unregisters this message queue with the dispatcher.
        /// </summary>
        /// <param name="register"> True = register, false = unregister.</param>
        /// <returns>True if successfully sent.</returns>
        public bool Register(bool register)
        {
            //Create the registration message
            MessageRoot msg = MessageRoot.LoadRegistration(m_queueName, register);

            //Send the message to the dispatcher
            return SendDispatchMessage(msg);
        }
    }
}
