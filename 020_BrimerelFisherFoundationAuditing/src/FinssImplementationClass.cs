using System;
using SignInStandIn;

namespace BrimerelFisher.Foundation.Auditing.FinSecurityService
{
    /// <summary>
    /// The security service's object at ipc://Daltelix/SecurityService.rem (a new one for each
    /// call): checks an account's password for the programs' signature and password dialogs.
    /// </summary>
    public class FinssImplementationClass : MarshalByRefObject
    {
        /// <summary>
        /// True when the password is the account's; otherwise errorText tells why not.
        /// </summary>
        public bool AuthenticateUser(string domain, string userName, string password, out string errorText)
        {
            return WindowsLogon.LogonUser(domain, userName, password, out errorText);
        }
    }
}
