/*
 * Forwards a client message to a message queue named in a config file. ProcessMessage checks its
 * arguments, requires the MSMQ I/O type and an existing config file, parses the config and the
 * message, looks up the single queue for ioName and hands it to Push. Push is a protected static
 * helper that BroadcastPlugin also calls once for each queue in its list. Push picks the send
 * priority from the message type. Any failed check, missing queue or caught exception returns
 * false.
 */
using System;
using System.IO;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// 
    /// </summary>
    public class QueueRedirectPlugin : IPlugin
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="ioType"></param>
        /// <param name="ioName"></param>
        /// <param name="configPath"></param>
        /// <param name="clientMessageInfo"></param>
        /// <returns></returns>
        public virtual bool ProcessMessage(string ioType, string ioName, string configPath, ClientMessageInfo clientMessageInfo)
        {
            Boolean returnValue = false;

            #region Error Checking
            try
            {
                if (string.IsNullOrEmpty(ioType) || string.IsNullOrEmpty(ioName) || string.IsNullOrEmpty(configPath) || clientMessageInfo == null)
                {
                    return returnValue;
                }

                //
                // Confirm we have the correct IOType
                //
                if (ioType.CompareTo(Definitions.IOType.MSMQ.ToString()) != 0)
                {
                    return returnValue;
                }

                //
                // Check the existance of config file.
                //
                if (!File.Exists(configPath))
                {
                    return returnValue;
                }

                //
                // Parsing config file and client message parsing.
                // If there is any failure, exception will be thrwon out.
                //
                ConfigParser configParser = new ConfigParser(configPath);
                ClientMessageParser clientMessageParser = new ClientMessageParser(clientMessageInfo);

                #endregion

                //
                // Get Queue path.
                //
                string queuePath = null;

                // A null or empty queue path for this ioName is not treated as an error: nothing
                // is sent and false is returned.
                if (!string.IsNullOrEmpty(queuePath = configParser.GetQueue(ioName)))
                {
                    returnValue = Push(queuePath, clientMessageParser);
                }
            }
            catch (Exception e)
            {
                if (!string.IsNullOrEmpty(e.Message.Trim()))
                {
                    // A thrown exception leaves returnValue false and is logged only when its
                    // message is not blank.
                    ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, string.Format(null, "QueueRedirectPlugin.ProcessMessage: {0}", e.Message), true);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="queuePath"></param>
        /// <param name="clientMessageParser"></param>
        /// <returns></returns>
        protected static bool Push(string queuePath, ClientMessageParser clientMessageParser)
        {
            Boolean returnValue = false;

            // Push checks its own inputs because subclasses call it directly, not only through
            // this ProcessMessage.
            if (!string.IsNullOrEmpty(queuePath) && clientMessageParser != null)
            {
                //
                // In case, queueMessage is not initialized.
                //
                if (string.IsNullOrEmpty(clientMessageParser.Label) || clientMessageParser.Message == null)
                {
                    return returnValue;
                }

                switch (clientMessageParser.MessageType)
                {
                    // String messages go at Normal priority and binary ones at Highest, with the
                    // payload cast to Serialization.
                    case MsgType.String:
                        returnValue = BrimerelFisher.Foundation.QueueManager.MsmqWrapper.Send(MsgPriority.Normal, queuePath, clientMessageParser.Label, (String)clientMessageParser.Message, true);
                        break;
                    case MsgType.Binary:
                        returnValue = BrimerelFisher.Foundation.QueueManager.MsmqWrapper.Send(MsgPriority.Highest, queuePath, clientMessageParser.Label, (Serialization)clientMessageParser.Message);
                        break;
                }
            }

            // A MessageType that matches neither case skips the switch and returns false.
            return returnValue;
        }
    }
}
