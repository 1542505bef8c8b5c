using System;
using System.IO;
using System.Reflection;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// 
    /// </summary>
    public class FilePlugin : IPlugin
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
                if (ioType.CompareTo(Definitions.IOType.FILE.ToString()) != 0)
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
                //
                ConfigParser configParser = new ConfigParser(configPath);
                ClientMessageParser clientMessageParser = new ClientMessageParser(clientMessageInfo);

                // Binary payloads are not written to the log file and return false.
                if (MsgType.Binary == clientMessageParser.MessageType)
                {
                    return returnValue;
                }

                #endregion

                // The Push result is not checked; success is reported once it returns without
                // throwing.
                Push(configParser.GetDirectory(ioName),
                                    configParser.GetFileName(ioName),
                                    Convert.ToInt32(configParser.GetFileMaxSize(ioName), null),
                                    clientMessageParser);

                returnValue = true;
            }
            catch (Exception e)
            {
                if (!string.IsNullOrEmpty(e.Message.Trim()))
                {
                    ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, string.Format(null, "FilePlugin.ProcessMessage: {0}", e.Message), true);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fileFolder"></param>
        /// <param name="fileName"></param>
        /// <param name="maxFileSizeInMB"></param>
        /// <param name="clientMessageParser"></param>
        protected static void Push(string fileFolder, string fileName, int maxFileSizeInMB, ClientMessageParser clientMessageParser)
        {
            // Uses decimal megabytes, so 5 becomes 5,000,000 bytes; values above 2147 overflow int
            // without an exception.
            Log(fileFolder, fileName, maxFileSizeInMB * 1000000, clientMessageParser);
        }

        protected static void Log(string logDirectory, string logFileName, int logFileSizeMax, ClientMessageParser clientMessageParser)
        {
            // step 1: create new folder if it does not exist
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            // step 2: check if a backup log file needs to be created
            FileInfo logFile = new FileInfo(GetTraceFilePath(logDirectory, logFileName, false));

            // Rotation happens before writing, so the live file can grow past the limit by one
            // message.
            if (logFile.Exists)
            {
                // Resetting attributes to Archive clears read-only, so the later copy and delete
                // are not blocked by it.
                File.SetAttributes(GetTraceFilePath(logDirectory, logFileName, false), FileAttributes.Archive);

                // A limit of zero or less rotates on every call once the file exists.
                if (logFileSizeMax <= logFile.Length)
                {
                    // The existing backup also loses read-only so the overwriting copy can replace
                    // it.
                    if (File.Exists(GetTraceFilePath(logDirectory, logFileName, true)))
                    {
                        File.SetAttributes(GetTraceFilePath(logDirectory, logFileName, true), FileAttributes.Archive);
                    }

                    // overwrite the old backup log file
                    File.Copy(GetTraceFilePath(logDirectory, logFileName, false), GetTraceFilePath(logDirectory, logFileName, true), true);

                    // delete the current log file
                    File.Delete(GetTraceFilePath(logDirectory, logFileName, false));
                }
            }

            // step 3: append new log messages
            string messageString;

            // Fields are added in a fixed order and empty ones are omitted, e.g.
            // "[ts][HOST:h][PID:  123](Error): text".
            messageString = string.Format(null, "[{0}]", clientMessageParser.TimeStamp);

            if (!string.IsNullOrEmpty(clientMessageParser.HostName))
            {
                messageString = messageString + string.Format(null, "[HOST:{0}]", clientMessageParser.HostName);
            }

            if (!string.IsNullOrEmpty(clientMessageParser.Identifier))
            {
                messageString = messageString + string.Format(null, "[ID:{0}]", clientMessageParser.Identifier);
            }

            if (!string.IsNullOrEmpty(clientMessageParser.Product))
            {
                messageString = messageString + string.Format(null, "[PD:{0}]", clientMessageParser.Product);
            }
            if (!string.IsNullOrEmpty(clientMessageParser.ProcessId))
            {
                // The width specifiers right-align the process id to five and the thread id to
                // four characters, keeping columns aligned for short ids.
                messageString = messageString + string.Format(null, "[PID:{0,5}]", clientMessageParser.ProcessId);
            }

            if (!string.IsNullOrEmpty(clientMessageParser.ThreadId))
            {
                messageString = messageString + string.Format(null, "[TID:{0,4}]", clientMessageParser.ThreadId);
            }

            if (!string.IsNullOrEmpty(clientMessageParser.Assembly))
            {
                messageString = messageString + string.Format(null, "[ASSY:{0}]", clientMessageParser.Assembly);
            }

            if (!string.IsNullOrEmpty(clientMessageParser.Method))
            {
                messageString = messageString + string.Format(null, "[FNC:{0}]", clientMessageParser.Method);
            }

            if (!string.IsNullOrEmpty(clientMessageParser.Severity))
            {
                messageString = messageString + string.Format(null, "({0}): ", clientMessageParser.Severity);
            }

            if (clientMessageParser.Body != null)
            {
                messageString += (String)clientMessageParser.Body; // append the given log message text
            }

            // Always appends with no blank line, so after a rotation the first write recreates the
            // file.
            Log(GetTraceFilePath(logDirectory, logFileName, false), messageString, true, false);
        }

        /// <summary>
        /// Workhorse method to insert a message into the given file
        /// </summary>
        /// <param name="fileFolder">Path to where the log file will reside - cannot be null</param>
        /// <param name="messageString">What goes into the log file</param>
        /// <param name="appendToExisting">Set true if strings are to be appended to the end of the file.</param>
        /// <param name="lineSpaceBetweenMessage">Sets a single blank line between messages</param>
        public static void Log(string fileFolder, string messageString, bool appendToExisting, bool lineSpaceBetweenMessage)
        {
            // Despite the parameter name, this is the full file path; the writer is not disposed
            // if WriteLine throws, leaving the file open until finalization.
            StreamWriter sw = new StreamWriter(fileFolder, appendToExisting);
            sw.WriteLine(messageString);
            if (lineSpaceBetweenMessage) sw.WriteLine(string.Empty);
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// Given a file name frag its backed up name - as per this class and the Message Logger - or its non-backed up name
        /// </summary>
        /// <param name="fileName">Base log file name</param>
        /// <param name="oldBackup">true to get backed up log file name</param>
        /// <returns></returns>
        protected static string GetTraceFilePath(string fileFolder, string fileName, bool oldBackup)
        {
            // The backup name is the log path with ".OLD" appended, e.g. "dir\app.log.OLD", so
            // only one backup generation is ever kept.
            return Path.Combine(fileFolder, fileName) + (oldBackup ? ".OLD" : string.Empty);
        }
    }
}
