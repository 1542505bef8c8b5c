/*
 * A first-in, first-out queue of FileRelocatorItem guarded by the inner list's SyncRoot. A second
 * path peeks at or takes the oldest item of one sequence, wherever it sits in the queue.
 */
using System.Collections;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    class FileRelocatorItemQueue : CollectionBase
    {
        public void Enqueue(FileRelocatorItem item)
        {
            lock (InnerList.SyncRoot)
            {
                // Adds at the end through List, so CollectionBase's validation rejects a null
                // item.
                List.Add(item);
            }
        }

        public FileRelocatorItem Dequeue()
        {
            FileRelocatorItem item = null;
            lock (InnerList.SyncRoot)
            {
                if (InnerList.Count > 0)
                {
                    item = (FileRelocatorItem)InnerList[0];
                    // RemoveAt(0) shifts every remaining item down one place.
                    InnerList.RemoveAt(0);
                }
            }
            return item;
        }

        /// <summary>
        /// Removes the first item for the sequence, or returns null if there is none. The lookup
        /// and the removal happen under a single hold of the lock.
        /// </summary>
        public FileRelocatorItem Dequeue(System.Guid sequenceId)
        {
            FileRelocatorItem item;
            lock (InnerList.SyncRoot)
            {
                // Peek takes the same lock again; Monitor locks are re-entrant on one thread, so
                // the search and the removal stay atomic. When nothing matches, item is null, and
                // since no null can be enqueued, Remove takes nothing out.
                item = Peek(sequenceId);
                if (InnerList.Count > 0)
                {
                    InnerList.Remove(item);
                }
            }
            return item;
        }

        public FileRelocatorItem Peek()
        {
            FileRelocatorItem item;
            lock (InnerList.SyncRoot)
            {
                if (InnerList.Count > 0)
                {
                    item = (FileRelocatorItem)InnerList[0];
                }
                else
                {
                    item = null;
                }
            }

            return item;
        }

        public FileRelocatorItem Peek(System.Guid sequenceId)
        {
            lock (InnerList.SyncRoot)
            {
                /* iterate through the local queue */
                foreach (FileRelocatorItem fileMoveItem in InnerList)
                {
                    if (fileMoveItem.SequenceId == sequenceId)
                    {
                        return fileMoveItem;
                    }
                }
            }

            return null;
        }
    }
}
