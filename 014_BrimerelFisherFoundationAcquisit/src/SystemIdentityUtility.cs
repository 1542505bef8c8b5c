using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// Identities of this machine and process, and deterministic ids made from names.
    /// </summary>
    public static class SystemIdentityUtility
    {
        private static readonly Guid Process = ToDeterministicGuid(Environment.MachineName + "/" + System.Diagnostics.Process.GetCurrentProcess().Id + "/" + System.Diagnostics.Process.GetCurrentProcess().StartTime.Ticks);

        /// <summary>
        /// This machine's IPv4 address; the loopback address when it has none.
        /// </summary>
        public static string IpAddressOnThisMachine
        {
            get
            {
                try
                {
                    IPAddress address = Dns.GetHostAddresses(Dns.GetHostName())
                        .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
                    if (address != null)
                    {
                        return address.ToString();
                    }
                }
                catch (SocketException)
                {
                }
                return IPAddress.Loopback.ToString();
            }
        }

        /// <summary>
        /// An id of this process, the same for every call within it and different for every process.
        /// </summary>
        public static Guid ProcessIdentity
        {
            get { return Process; }
        }

        /// <summary>
        /// The same Guid for the same text: its MD5 hash.
        /// </summary>
        public static Guid ToDeterministicGuid(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)));
            }
        }

        /// <summary>
        /// The MD5 hash of the bytes as hexadecimal text; empty for null.
        /// </summary>
        public static string GetMd5Hash(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", string.Empty);
            }
        }
    }
}
