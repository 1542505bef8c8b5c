// Stands in for the NTFS change journal (USN journal) of a drive, a Windows host feature that this
// host's file systems lack. The journal of a volume (a drive letter, or '/' for this host's one file
// tree) watches the folders of the files tracked on it with FileSystemWatcher, and a tracked file
// whose content changes, or that is deleted or renamed, gets a file-tracking record through the
// service. A folder that can no longer be watched ends the journal: it asks the service's message
// loop to drop it (16897) and to check its volume again (16895).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.ThreadMessageLoop;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    /// <summary>
    /// The change journal of one drive.
    /// </summary>
    public class ChgJournal
    {
        private readonly char volume;
        private readonly Dictionary<string, FileSystemWatcher> watchers = new Dictionary<string, FileSystemWatcher>();
        private readonly Dictionary<string, XcaliburFileStatus> changes = new Dictionary<string, XcaliburFileStatus>();
        private readonly Dictionary<string, long> recordedCrcs = new Dictionary<string, long>();
        private readonly object tickLock = new object();
        private Timer timer;

        public ChgJournal(char volume)
        {
            this.volume = volume;
        }

        public char GetVolume
        {
            get { return volume; }
        }

        /// <summary>
        /// Starts reading the volume's changes, once a second.
        /// </summary>
        public bool Start()
        {
            timer = new Timer(Tick, null, 0, 1000);
            return true;
        }

        public void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
            }
            lock (changes)
            {
                foreach (FileSystemWatcher watcher in watchers.Values)
                {
                    watcher.Dispose();
                }
                watchers.Clear();
            }
        }

        public override string ToString()
        {
            return "ChgJournal " + volume;
        }

        /// <summary>
        /// Watches the folders of the files tracked on this volume (new ones too), then records
        /// the changes seen since the last tick.
        /// </summary>
        private void Tick(object state)
        {
            if (!Monitor.TryEnter(tickLock))
            {
                return;
            }
            try
            {
                ServiceManagerClass service = ServiceManagerClass.GetInstance;
                var folders = new List<string>();
                service.GetPathList(Environment.MachineName, ref folders);
                foreach (string folder in folders)
                {
                    Watch(folder);
                }
                Dictionary<string, XcaliburFileStatus> seen;
                lock (changes)
                {
                    seen = new Dictionary<string, XcaliburFileStatus>(changes);
                    changes.Clear();
                }
                foreach (KeyValuePair<string, XcaliburFileStatus> change in seen)
                {
                    Record(service, change.Key, change.Value);
                }
            }
            catch (Exception e)
            {
                CommonUtils.WriteToLogFile(ToString(), e.Message);
            }
            finally
            {
                Monitor.Exit(tickLock);
            }
        }

        private void Watch(string folder)
        {
            string local = folder.Replace('\\', Path.DirectorySeparatorChar);
            string root = Path.IsPathRooted(local) ? Path.GetPathRoot(local) : string.Empty;
            lock (changes)
            {
                FileSystemWatcher gone;
                if (watchers.TryGetValue(folder, out gone) && !Directory.Exists(local))
                {
                    // The folder was removed: it is watched again when it is back.
                    gone.Dispose();
                    watchers.Remove(folder);
                }
                if (root.Length == 0 || root[0] != volume || watchers.ContainsKey(folder) || !Directory.Exists(local))
                {
                    return;
                }
                var watcher = new FileSystemWatcher(local) { NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size };
                watcher.Changed += (sender, e) => Seen(folder, e.Name, XcaliburFileStatus.FlagFileModified);
                watcher.Created += (sender, e) => Seen(folder, e.Name, XcaliburFileStatus.FlagFileModified);
                watcher.Deleted += (sender, e) => Seen(folder, e.Name, XcaliburFileStatus.FlagFileDeleted);
                watcher.Renamed += (sender, e) =>
                {
                    Seen(folder, e.OldName, XcaliburFileStatus.FlagFileRenamed);
                    Seen(folder, e.Name, XcaliburFileStatus.FlagFileModified);
                };
                watcher.Error += (sender, e) => End();
                watcher.EnableRaisingEvents = true;
                watchers.Add(folder, watcher);
            }
        }

        private void Seen(string folder, string name, XcaliburFileStatus status)
        {
            lock (changes)
            {
                changes[folder + "\n" + name] = status;
            }
        }

        /// <summary>
        /// A tracked file's change: a record like the file's latest one, with the new status and
        /// CRC. A write that leaves the content as recorded is no change.
        /// </summary>
        private void Record(ServiceManagerClass service, string change, XcaliburFileStatus status)
        {
            string folder = change.Substring(0, change.IndexOf('\n'));
            string name = change.Substring(folder.Length + 1);
            string file = Path.Combine(folder.Replace('\\', Path.DirectorySeparatorChar), name);
            var latest = new DBFileTrackingCollection();
            service.GetDBLatestFileRecord(ref folder, ref name, ref latest, 1);
            if (latest.Count == 0 || (status != XcaliburFileStatus.FlagFileModified && latest[0].FileStatusLong == (long)status))
            {
                return;
            }
            string fileReference = latest[0].FileRefNumber;
            long crc = 0;
            if (status == XcaliburFileStatus.FlagFileModified)
            {
                long recorded;
                crc = File.Exists(file) ? CommonClass.CalculateCrcForFile(file, ref fileReference, 0) : latest[0].CRC;
                if (crc == (recordedCrcs.TryGetValue(file, out recorded) ? recorded : latest[0].CRC))
                {
                    return;
                }
            }
            recordedCrcs[file] = crc;
            DBFileTrackingRecord record = latest[0];
            record.DateTime = DateTime.Now;
            record.FileStatusLong = (long)status;
            record.FileStatus = DBFileTrackingRecord.LookupFileStatusAction(record.FileStatusLong);
            record.CRC = crc;
            record.FileRefNumber = fileReference;
            record.InstanceName = ToString();
            record.Comments = string.Empty;
            service.AddJournalFileTrackingRecord(record, ToString());
        }

        /// <summary>
        /// A folder could not be watched any longer: the service drops this journal and checks
        /// the volume again, which starts a new one.
        /// </summary>
        private void End()
        {
            Stop();
            MessageLoop loop = ServiceManagerClass.GetInstance.MsgLoop;
            if (loop != null)
            {
                loop.PostMessage(new MessagePacket(16897u.ToString(CultureInfo.CurrentCulture), 0, volume));
                loop.PostMessage(new MessagePacket(16895u.ToString(CultureInfo.CurrentCulture), volume, 0));
            }
        }
    }
}
