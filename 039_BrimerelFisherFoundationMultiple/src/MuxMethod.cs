/*
 * Names mux operations; PauseRun and ResumeRun alias Pause and Resume with identical values.
 */
namespace BrimerelFisher.Foundation.Multiplexing
{
    public enum MuxMethod
    {
        SubmitSample,

        DeleteSamples,

        DeleteSequences,

        StopSampleRun,

        StopRun,

        StartRun,

        Pause,

        Resume,

        PauseRun = Pause,

        ResumeRun = Resume,
    }
}
