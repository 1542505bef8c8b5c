using System.Net;
using System.Net.Mail;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.QueueManager
{
	/// <summary>
	/// Implemention of the wrapper for sending message by using SMTP to mail recipients.
	/// There are some methods:
	/// public void SendMessages(string mailFrom, List mailTos, string mailSubject, string mailBody, List attachments)
	/// </summary>
	public class SmtpWrapper
	{
		#region Member variables

		/// <summary>
		/// One client and one credential set serve every SendMessages call.
		/// </summary>
		private SmtpClient _smtpClient;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="smtpServer">SMTP server</param>
		/// <param name="username">Account name</param>
		/// <param name="password">Password</param>
		/// <param name="domain">The domain of email account</param>
		public SmtpWrapper(string smtpServer, string username, string password, string domain)
		{
			// Construct the SMTP client by specifying the SMTP server and port (default = 25).
			_smtpClient = new SmtpClient(smtpServer);
			// The value is in milliseconds: 30000 gives 30 seconds per Send. A slower send throws
			// SmtpException, which the catch below does not handle.
			_smtpClient.Timeout = 30000; // 30 seconds

			// To query account information for SMTP client sending
			_smtpClient.Credentials = (string.IsNullOrEmpty(domain)) ? new NetworkCredential(username, password) : new NetworkCredential(username, password, domain);			
		}

		#endregion

		#region Public access

		/// <summary>
		/// Send in batch.
		/// </summary>
		/// <param name="mailFrom">The source address</param>
		/// <param name="mailTos">The destination addresses</param>
		/// <param name="mailSubject">The Subject of this message</param>
		/// <param name="mailBody">The content of this message</param>
		/// <param name="attachments">The attachments with this message</param>
		public void SendMessages(string mailFrom, List<string> mailTos, string mailSubject, string mailBody, List<string> attachments)
		{
			// A rejected recipient does not end the loop; the first such failure is rethrown
			// after all recipients were tried. Other exceptions propagate.
			SmtpFailedRecipientException recipientFailure = null;
			try
			{
				// Parameters check...
				if ((null == mailTos) || (string.IsNullOrEmpty(mailFrom)) || (string.IsNullOrEmpty(mailSubject)) || (string.IsNullOrEmpty(mailBody)))
					return;

				// Construct an instance of MailMessage and send it to each one of mailTos!!
				foreach (string mailTo in mailTos)
				{
					// One message goes to each recipient, so each addressee sees only their own
					// address. Disposing the message releases the attachment file handles.
					using (MailMessage aMessage = new MailMessage(mailFrom, mailTo, mailSubject, mailBody))
					{
						// Construct attachements into aMessage.Attachments
						if (null != attachments)
						{
							// Each entry is a file path, opened again for every recipient. A
							// missing file throws FileNotFoundException.
							foreach (string attachment in attachments)
								aMessage.Attachments.Add(new Attachment(attachment));
						}

						// Send it out...
						try
						{
							_smtpClient.Send(aMessage);
						}
						catch (SmtpFailedRecipientException ex)
						{
							if (null == recipientFailure)
								recipientFailure = ex;
						}
					}
				}
			}
			catch (SmtpFailedRecipientsException)
			{
			}

			if (null != recipientFailure)
				throw recipientFailure;
		}

		#endregion
	}
}
