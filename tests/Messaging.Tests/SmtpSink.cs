using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Messaging.Tests
{
    /// <summary>
    /// A mail server for the tests: accepts every mail on this machine's SMTP port (25, as the listener's mail
    /// plug-in uses it) and keeps each one's text.
    /// </summary>
    internal sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 25);
        private readonly List<string> _mails = new List<string>();

        internal SmtpSink()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        internal string[] Mails
        {
            get { lock (_mails) return _mails.ToArray(); }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = _listener.AcceptTcpClient())
                        Converse(client.GetStream());
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Converse(Stream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 sink");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string command = line.ToUpperInvariant();
                if (command.StartsWith("DATA"))
                {
                    writer.WriteLine("354 end with .");
                    StringBuilder mail = new StringBuilder();
                    while ((line = reader.ReadLine()) != null && line != ".")
                        mail.AppendLine(line);
                    lock (_mails) _mails.Add(mail.ToString());
                }
                else if (command.StartsWith("QUIT"))
                {
                    writer.WriteLine("221 bye");
                    return;
                }
                writer.WriteLine("250 ok");
            }
        }
    }
}
