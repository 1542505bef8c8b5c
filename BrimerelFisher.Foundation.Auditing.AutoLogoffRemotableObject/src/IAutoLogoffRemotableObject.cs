namespace BrimerelFisher.Foundation.Auditing.AutoLogoffRemotableObject
{
    /// <summary>
    /// What the auto-logoff tray program serves at ipc://TrayAutologoff/Idletime.rem.
    /// </summary>
    public interface IAutoLogoffRemotableObject
    {
        /// <summary>
        /// The seconds since the user's last keyboard or mouse input.
        /// </summary>
        int GetLastInputTime();

        /// <summary>
        /// Logs off the active session.
        /// </summary>
        void LogoffSession(int flag);
    }
}
