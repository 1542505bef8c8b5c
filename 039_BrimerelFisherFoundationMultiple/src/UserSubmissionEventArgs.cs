using System;

namespace BrimerelFisher.Foundation.Multiplexing {
public class UserSubmissionEventArgs : EventArgs {

    public UserSubmissionEventArgs(bool isPriority, string sequence) {
        IsPriority = isPriority;
        Sequence = sequence;
    }

    // If value is true, the sequence is submitted as a priority sequence;
    // else, not.
    public bool IsPriority { get; set; }

    /// <summary>
    /// The full text of the submitted sequence file with its line breaks removed, rather than the
    /// path of that file.
    /// </summary>
    public string Sequence { get; set; }
}
}
