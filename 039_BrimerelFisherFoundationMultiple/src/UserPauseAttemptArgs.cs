/*
 * Event data with no fields; raising the event itself signals the pause attempt.
 */
using System;

namespace BrimerelFisher.Foundation.Multiplexing {
public class UserPauseAttemptArgs : EventArgs {
    public UserPauseAttemptArgs() {
    }
}
}
