using System;
using System.Collections.Generic;
using System.IO;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// 
    /// </summary>
    public class BroadcastPlugin : QueueRedirectPlugin
    {
        /// <summary>
        /// 
        /// </summary>
        /// <param name="ioType"></param>
        /// <param name="ioName"></param>
        /// <param name="configPath"></param>
        /// <param name="clientMessageInfo"></param>
        /// <returns></returns>
        public override bool ProcessMessage(string ioType, string ioName, string configPath, ClientMessageInfo clientMessageInfo)
        {
            // Starts true so that AND-ing each queue result leaves true only when every queue send
            // succeeds.
            Boolean returnValue = true; // always true for broadcast

            #region Error Checking
            try
            {
                if (string.IsNullOrEmpty(ioType) || string.IsNullOrEmpty(ioName) || string.IsNullOrEmpty(configPath) || clientMessageInfo == null)
                {
                    // Bad arguments or a wrong IOType invert the initial true to report false.
                    return !returnValue;
                }

                //
                // Confirm we have the correct IOType
                //
                if (ioType.CompareTo(Definitions.IOType.QUEUE_RELAY.ToString()) != 0)
                {
                    return !returnValue;
                }

                //
                // Check the existance of config file.
                //
                if (!File.Exists(configPath))
                {
                    // Unlike the other guards, a missing config file returns true here, so the
                    // broadcast counts as successful.
                    return returnValue;
                }

                //
                // Parsing config file and client message parsing.
                //
                ConfigParser configParser = new ConfigParser(configPath);
                ClientMessageParser clientMessageParser = new ClientMessageParser(clientMessageInfo);

                #endregion

                //
                // Get Queue path.
                //
                List<string> queuePaths = null;

                // A null queue list sends nothing and returns true; an empty list does the same.
                if ((queuePaths = configParser.GetQueues(ioName)) != null)
                {
                    foreach (string queuePath in queuePaths)
                    {
                        // Sending continues after a failed queue, so one bad path does not stop
                        // delivery to the rest.
                        returnValue &= Push(queuePath, clientMessageParser);
                    }
                }
            }
            catch (Exception e)
            {
                returnValue = false;
                if (!string.IsNullOrEmpty(e.Message.Trim()))
                {
                    ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, string.Format(null, "BroadcastPlugin.ProcessMessage: {0}", e.Message), true);
                }
            }

            // An exception part way through the list returns false, even if the earlier sends all
            // succeeded.
            return returnValue;
        }
    }    
}
