/*
 * Carries the new run state to run-manager state-change subscribers; the constructor stores the
 * value as given.
 */
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Multiplexing
{
public class RunManagerStateChangeArgs : System.EventArgs
{
public RunManagerStateChangeArgs(RunState runState)
{
RunManagerState = runState;
}

//
// Run manager state change event arguments
//
public RunState RunManagerState { get; set; }
}
}
