/*
 * Lists the acquisition service event kinds, each matching an IMuxCallback notification, and
 * declares the delegate that receives a single AcquisitionServiceEventArgs.
 */
namespace BrimerelFisher.Foundation.Multiplexing
{
    public enum AcquisitionServiceEvent
    {
        UserSubmitSequence,

        UserPauseAttempt,

        UserResumeAttempt,

        UserStartRunAttempt,

        UserStopRunAttempt,

        UserDeleteSampleAttempt,

        UserDeleteSequenceAttempt,

        SampleComplete,

        RunMangerStateChange,

        Ping
    }

    public delegate void AcquisitionServiceEventHandler(AcquisitionServiceEventArgs acquisitionServiceEventArgs);
}
