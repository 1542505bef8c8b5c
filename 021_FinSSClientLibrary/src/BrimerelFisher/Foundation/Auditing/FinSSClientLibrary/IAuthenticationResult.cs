namespace BrimerelFisher.Foundation.Auditing.FinSSClientLibrary
{
    /// <summary>
    /// This interface defines the properties used to return final authentication results from
    /// the dialog to the client calling code.
    /// </summary>
    public interface IAuthenticationResult
    {
        /// <summary>
        /// This is the logon account that Windows returns in response to an API to get the user's login credentials.
        /// </summary>
        string LoggedInUser { get; }

        /// <summary>
        /// This is the account of the person who actually authenticates (the one whose ID and password you enter) at
        /// the prompt.
        /// </summary>
        string AuthenticatedUser { get; }

        /// <summary>
        /// This is any comment the user placed in the dialog while doing the authentication.
        /// </summary>
        string Comment { get; }

        /// <summary>
        /// This is true if the user was successfully authenticated.
        /// </summary>
        bool AuthenticatedOK { get; }
    }
}
