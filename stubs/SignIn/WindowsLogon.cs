// Stands in for Windows sign-in (checking an account's password, advapi32 LogonUser): the accounts
// and their passwords are the lines "<user>=<password>" of a settings file on this machine,
// $SIGNIN_USERS or SignInStandIn.users beside this assembly.
using System;
using System.IO;

namespace SignInStandIn
{
    public static class WindowsLogon
    {
        public const string LogonFailure = "Logon failure: unknown user name or bad password.";

        /// <summary>
        /// True when the file holds the account with this password; a plain user name is an
        /// account of this machine, valid for any domain name.
        /// </summary>
        public static bool LogonUser(string domain, string user, string password, out string errorText)
        {
            string file = Environment.GetEnvironmentVariable("SIGNIN_USERS");
            if (string.IsNullOrEmpty(file))
            {
                file = Path.Combine(Path.GetDirectoryName(typeof(WindowsLogon).Assembly.Location), "SignInStandIn.users");
            }
            string qualified = string.IsNullOrEmpty(domain) ? user : domain + "\\" + user;
            foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            {
                int equals = line.IndexOf('=');
                if (equals <= 0 || line.StartsWith(";", StringComparison.Ordinal))
                {
                    continue;
                }
                string name = line.Substring(0, equals).Trim();
                if ((string.Equals(name, user, StringComparison.OrdinalIgnoreCase) || string.Equals(name, qualified, StringComparison.OrdinalIgnoreCase))
                    && line.Substring(equals + 1) == password)
                {
                    errorText = string.Empty;
                    return true;
                }
            }
            errorText = LogonFailure;
            return false;
        }
    }
}
