/*
 * Event data with no fields; raising the event itself signals the start-run attempt.
 */
using System;

namespace BrimerelFisher.Foundation.Multiplexing {
public class UserStartRunAttemptArgs : EventArgs {
    public UserStartRunAttemptArgs() {
    }
}
}
