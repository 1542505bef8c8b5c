/*
 * Sends a client message as email using settings from a config file. ProcessMessage only goes
 * ahead when every argument is present, the I/O type is EMAIL, the config file exists and the
 * message is not binary. It then reads the mail settings through ConfigParser and hands them to
 * Push, which sends the message body through SmtpWrapper. Every failed check, skipped send or
 * caught exception gives false, and an exception's non-blank message is written to the system log
 * channel.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// 
    /// </summary>
    public class EmailPlugin : IPlugin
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
            // Starts as false, so each early return below reports failure and true comes only from
            // Push.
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
                if (ioType.CompareTo(Definitions.IOType.EMAIL.ToString()) != 0)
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

                // Binary messages are refused here because Push casts the body to String before
                // sending.
                if (MsgType.Binary == clientMessageParser.MessageType)
                {
                    return returnValue;
                }

                #endregion

                // Server, domain, account and password are read without ioName, so all email
                // outputs share them; only the sender, recipients and subject are looked up for
                // this ioName.
                returnValue = Push(configParser.GetEmailServer(),
                                   configParser.GetEmailDomain(),
                                   configParser.GetEmailAccount(),
                                   configParser.GetEmailPassword(),
                                   configParser.GetEmailFrom(ioName),
                                   configParser.GetEmailTo(ioName),
                                   configParser.GetEmailSubject(ioName),
                                   clientMessageParser);
            }
            catch (Exception e)
            {
                // Exceptions from parsing or from the SMTP send end up here, so the method returns
                // false; the message is traced only when it is not blank.
                if (!string.IsNullOrEmpty(e.Message.Trim()))
                {
                    ClientMessage.Trace(TraceLevel.Error, Definitions.SystemLogChannel, string.Format(null, "EmailPlugin.ProcessMessage: {0}", e.Message), true);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="mailServer"></param>
        /// <param name="domain"></param>
        /// <param name="accountName"></param>
        /// <param name="password"></param>
        /// <param name="mailFrom"></param>
        /// <param name="mailTos"></param>
        /// <param name="mailSubject"></param>
        /// <param name="clientMessageParser"></param>
        /// <returns></returns>
        protected static bool Push(string mailServer, string domain, string accountName, string password, string mailFrom, List<string> mailTos, string mailSubject, ClientMessageParser clientMessageParser)
        {
            Boolean returnValue = false;

            // Domain is the one argument not checked, so it may be empty; mailTos must not be null
            // but may be an empty list.
            if (!string.IsNullOrEmpty(mailServer) && !string.IsNullOrEmpty(accountName) &&
                !string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(mailFrom) &&
                !string.IsNullOrEmpty(mailSubject) && clientMessageParser != null && mailTos != null)
            {
                SmtpWrapper msm = new SmtpWrapper(mailServer, accountName, password, domain);

                msm.SendMessages(mailFrom, mailTos, mailSubject, (String)clientMessageParser.Body, null);

                // True only means SendMessages returned without throwing, since its own result is
                // not examined; a throw skips this line and reaches the caller's catch.
                returnValue = true;
            }

            return returnValue;
        }
    }
}
