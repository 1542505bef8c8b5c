/*
 * Event data with no fields; raising the event itself signals the resume attempt.
 */
using System;

namespace BrimerelFisher.Foundation.Multiplexing {
public class UserResumeAttemptArgs : EventArgs {
    public UserResumeAttemptArgs() {
    }
}
}
