/*
 * Event data with no fields; raising the event itself signals the stop-run attempt.
 */
using System;

namespace BrimerelFisher.Foundation.Multiplexing {
public class UserStopRunAttemptArgs : EventArgs {
    public UserStopRunAttemptArgs() {
    }
}
}
