/*
 * SequenceHandler turns the IExtension lifecycle callbacks from the acquisition side into
 * NotifyEvent raises that carry a SequenceHandlerEventArgs. Initialize stores the user identity
 * and acquisition server, which are then exposed through read-only properties. Each callback
 * checks for a subscriber, raises the event on the calling thread, and then blocks that thread on
 * an auto-reset event. The thread stays blocked until ReleaseWait is called, so a subscriber
 * decides when each acquisition step continues.
 */
using System;
using System.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Extensions
{
    /// <summary>
    /// Holds immutable data for one notification. Sequence-level notifications carry Guid.Empty as
    /// the sample id.
    /// </summary>
    public class SequenceHandlerEventArgs : System.EventArgs
    {
        public enum NotifyType
        {
            SequenceQueued,
            SequenceStart,            
            SequenceComplete,

            SampleStart,
            SampleComplete,

            DataFileCreate
        }

        private NotifyType m_type;
        private string m_instrumentName;
        private Guid m_sequenceId;
        private Guid m_sampleId;

        public SequenceHandlerEventArgs(NotifyType type, string instrumentName, Guid sequenceId, Guid sampleId)
        {
            m_type = type;
            m_instrumentName = instrumentName;
            m_sequenceId = sequenceId;
            m_sampleId = sampleId;
        }

        public NotifyType Type { get { return m_type; } }
        public string InstrumentName { get { return m_instrumentName; } }
        public Guid SequenceId { get { return m_sequenceId; } }
        public Guid SampleId { get { return m_sampleId; } }


    }

    [Serializable()]
    public class SequenceHandler : IExtension 
    {
        public delegate void MessageEventHandler(object source, SequenceHandlerEventArgs messageEventArgs);

        public event MessageEventHandler NotifyEvent;

        /// <summary>
        /// Starts unsignaled. Each Set is used up by exactly one WaitOne, after which the event
        /// resets itself. A Set made before the wait begins stays pending, so the next wait returns
        /// at once.
        /// </summary>
        private AutoResetEvent m_waitEvent = new AutoResetEvent(false);

        /// <summary>
        /// Returned unchanged through IExtension.RunState; nothing in this class changes it.
        /// </summary>
        private string m_RunState = "Sequence Handler";

        public SequenceHandler(bool isAsynchronous)
        {
            m_asynchronous=isAsynchronous;
        }

        ~SequenceHandler()
        {
        }

        public bool IsAsynchronous
        {
            get { return m_asynchronous; }
            set { m_asynchronous = value; }
        }

        /// <summary>
        /// Needs one call per notification that was raised, or that callback thread never returns.
        /// It may be called from inside the event handler, because the pending signal lets the
        /// following AcquireWait pass.
        /// </summary>
        public void ReleaseWait()
        {
            if (m_waitEvent != null)
            {
                m_waitEvent.Set();
            }
        }

        public WindowsIdentity UserIdentity { get { return m_WindowsIdentity; } }

        private void AcquireWait()
        {
            if (m_waitEvent != null)
            {
                m_waitEvent.WaitOne();
            }
        }

        public IAcquisition AcquisitionServer { get { return m_IAcquisition; } }

        /// <summary>
        /// The delegate runs synchronously, so every subscriber finishes before the caller starts
        /// waiting. Callers check NotifyEvent for null first.
        /// </summary>
        private void Notify(SequenceHandlerEventArgs.NotifyType type, string instrumentName, Guid sequenceId, Guid sampleId)
        {
            SequenceHandlerEventArgs e = new SequenceHandlerEventArgs(type, instrumentName, sequenceId, sampleId);

            NotifyEvent(this, e);
        }

        private IAcquisition m_IAcquisition;
        private WindowsIdentity m_WindowsIdentity;
        private bool m_asynchronous;

        #region IExtension Members

        /// <summary>
        /// Until this runs, UserIdentity and AcquisitionServer return null.
        /// </summary>
        void IExtension.Initialize(WindowsIdentity user, BrimerelFisher.Foundation.Acquisition.IAcquisition server)
        {
            m_WindowsIdentity = user;
            m_IAcquisition = server;
        }

        void IExtension.SampleStart(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            // With no subscriber, both the raise and the wait are skipped. Without this check the
            // callback would block with nobody to call ReleaseWait.
            if (NotifyEvent != null)
            {
                Notify(SequenceHandlerEventArgs.NotifyType.SampleStart, instrumentName, sequenceId, sampleId);
                AcquireWait();
            }
        }

        void IExtension.SampleComplete(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            if (NotifyEvent != null)
            {
                Notify(SequenceHandlerEventArgs.NotifyType.SampleComplete, instrumentName, sequenceId, sampleId);
                AcquireWait();
            }
        }

        void IExtension.SequenceStart(string instrumentName, Guid sequenceId)
        {
            if (NotifyEvent != null)
            {
                // Sequence events have no sample, so Guid.Empty fills that slot. The same holds
                // for SequenceQueued and SequenceComplete.
                Notify(SequenceHandlerEventArgs.NotifyType.SequenceStart, instrumentName, sequenceId, Guid.Empty);
                AcquireWait();
            }
        }

        void IExtension.SequenceQueued(string instrumentName, Guid sequenceId)
        {
            if (NotifyEvent != null)
            {
                Notify(SequenceHandlerEventArgs.NotifyType.SequenceQueued, instrumentName, sequenceId, Guid.Empty);
                AcquireWait();
            }
        }

        void IExtension.SequenceComplete(string instrumentName, Guid sequenceId)
        {
            if (NotifyEvent != null)
            {
                Notify(SequenceHandlerEventArgs.NotifyType.SequenceComplete, instrumentName, sequenceId, Guid.Empty);
                AcquireWait();
            }
        }

        string IExtension.RunState
        {
            get { return m_RunState; }
        }

        void IExtension.DataFileCreate(string instrumentName, Guid sequenceId, Guid sampleId)
        {
            if (NotifyEvent != null)
            {
                // Follows the same raise-then-block pattern as the sample callbacks, passing
                // through the sample id it received.
                Notify(SequenceHandlerEventArgs.NotifyType.DataFileCreate, instrumentName, sequenceId, sampleId);
                AcquireWait();
            }
        }

        #endregion
    }
}
