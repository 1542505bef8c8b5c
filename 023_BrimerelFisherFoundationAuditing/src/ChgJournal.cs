// Stands in for the NTFS change journal (USN journal) of a drive, a Windows host feature that
// this host's file systems do not have: a journal never starts, so no drive is journaled.
namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    /// <summary>
    /// The change journal of one drive.
    /// </summary>
    public class ChgJournal
    {
        private readonly char volume;

        public ChgJournal(char volume)
        {
            this.volume = volume;
        }

        public char GetVolume
        {
            get { return volume; }
        }

        /// <summary>
        /// Starts reading the drive's journal; false when the drive has none.
        /// </summary>
        public bool Start()
        {
            return false;
        }

        public void Stop()
        {
        }

        public override string ToString()
        {
            return "ChgJournal " + volume;
        }
    }
}
