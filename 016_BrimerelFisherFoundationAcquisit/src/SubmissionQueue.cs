/*
 * Holds pending submissions, placing priority submissions at the front and the rest at the back,
 * and finds them by sequence id. Each operation locks the inner list's SyncRoot. That object is
 * also exposed, so callers can hold the same lock across several calls. Enqueue, Dequeue and
 * Remove raise QueueChanged after the lock is released. Dequeue and Remove raise it only when
 * something was actually taken out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class SubmissionQueue : CollectionBase
    {
        public event EventHandler QueueChanged;

        /// <summary>
        /// Matches on the sequence id, not on SubmissionId, and returns the first match or null.
        /// </summary>
        public Submission this[Guid id]
        {
            get
            {
                lock (InnerList.SyncRoot)
                {
                    foreach (Submission s in InnerList)
                    {
                        if (s.Sequence.Id == id)
                        {
                            return s;
                        }
                    }
                }

                return null;
            }
        }

        public object SyncRoot
        {
            get
            {
                return InnerList.SyncRoot;
            }
        }

        public void Enqueue(Submission submission)
        {
            lock (InnerList.SyncRoot)
            {
                // A priority submission goes ahead of everything already queued, including earlier
                // priority submissions. For example, enqueuing P1 and then P2 gives [P2, P1, ...],
                // so priority items come out in reverse order of arrival.
                if (submission.HasPriority)
                    List.Insert(0, submission);
                else
                    List.Add(submission);
            }

            // Raised after the lock is released, so handlers do not run while holding it.
            OnQueueChanged();
        }

        public Submission Dequeue()
        {
            Submission s = null;

            lock (InnerList.SyncRoot)
            {
                if (InnerList.Count > 0)
                {
                    s = (Submission)InnerList[0];
                    InnerList.RemoveAt(0);
                }
            }

            if (null != s)
            {
                OnQueueChanged();
            }

            return s;
        }

        public Submission Peek()
        {
            lock (InnerList.SyncRoot)
            {
                if (InnerList.Count > 0)
                {
                    return (Submission)InnerList[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Contains and the indexer each take the lock separately. If the submission is removed
        /// between the two calls, the result is null.
        /// </summary>
        public Submission Peek(Guid id)
        {
            Submission s = null;

            if (!Contains(id))
                return s;

            lock (InnerList.SyncRoot)
            {
                s = this[id];
            }

            return s;
        }

        public bool Remove(Guid id)
        {
            bool result = false;

            lock (InnerList.SyncRoot)
            {
                // The indexer takes the same lock again on this thread, which works because lock
                // statements are reentrant.
                Submission s = this[id];

                if (null != s)
                {
                    List.Remove(s);
                    result = true;
                }
            }

            if (result)
                OnQueueChanged();

            return result;
        }

        /// <summary>
        /// IndexOf gives the position of the first submission whose sequence id matches, or -1.
        /// </summary>
        public bool Contains(Guid id)
        {
            return (IndexOf(id) == -1) ? false : true;
        }

        public int IndexOf(Guid id)
        {
            lock (InnerList.SyncRoot)
            {
                for (int index = 0; index < InnerList.Count; index++)
                {
                    if (((Submission)InnerList[index]).Sequence.Id == id)
                    {
                        return index;
                    }
                }

                return -1;
            }
        }

        protected void OnQueueChanged()
        {
            if (null != QueueChanged)
            {
                QueueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// For each requested sample id, gives the sequence id of the first queued submission that
        /// contains it, searching in queue order. Ids not found in any submission are left out of
        /// the map.
        /// </summary>
        public System.Collections.Generic.IDictionary<Guid, Guid> LookUpSequenceIds(Guid[] sampleIds)
        {
            var sampleToSequenceIdMap = new Dictionary<Guid, Guid>();
            lock (InnerList.SyncRoot)
            {
                foreach (Submission submission in InnerList)
                {
                    foreach (var sample in submission.Sequence.AcquisitionSamples)
                    {
                        // The ContainsKey check keeps the first match when a sample appears in
                        // several submissions. It also avoids the exception Dictionary.Add throws
                        // on a duplicate key.
                        if (sampleIds.Contains(sample.Id) && !sampleToSequenceIdMap.ContainsKey(sample.Id))
                        {
                            sampleToSequenceIdMap.Add(sample.Id, submission.Sequence.Id);
                        }
                    }
                }
            }
            return sampleToSequenceIdMap;
        }
    }
}
