namespace BrimerelFisher.Foundation.AcquisitionService
{
    using System;
    using System.Threading;

    using Ex = Foundation.Acquisition.Tracing;

    /// <summary>
    /// Contains the information behind a mutex that is used to block
    /// another instrument from being reconfigured.
    /// </summary>
    internal class BlockLegacyInstrumentReconfiguration : IDisposable
    {
        #region Fields

        /// <summary>
        /// Indicates if the device connections (represented by <b>Device</b>)
        /// should Reconfigure the instrument (what happens by default).
        /// </summary>
        private Mutex _shouldNotReconfigure;

        /// <summary>
        /// Provides for thread-safe access to <see cref="_shouldNotReconfigure"/>
        /// </summary>
        private readonly ReaderWriterLock _lockShouldNotReconfigure;

        /// <summary>
        /// Count of the legacy clients (those that require access the devices
        /// by accessing the <b>Instrument</b> device container at the
        /// instrument level).
        /// </summary>
        private volatile int _legacyClientCount;
        #endregion

        #region Constructors
        /// <summary>
        /// Called when constructing an instance of the
        /// <see cref="BlockLegacyInstrumentReconfiguration"/>.
        /// </summary>
        public BlockLegacyInstrumentReconfiguration()
        {
            // The mutex field starts out null, so clearing a new instance only takes and releases
            // the writer lock.
            this._lockShouldNotReconfigure = new ReaderWriterLock();
        }

        /// <summary>
        /// Called when the <see cref="BlockLegacyInstrumentReconfiguration"/>
        /// instance is freed, also known as a finalizer, destructor, or
        /// finalize method.  This method allows
        /// <see cref="BlockLegacyInstrumentReconfiguration"/> the opportunity
        /// to free the resources.
        /// </summary>
        ~BlockLegacyInstrumentReconfiguration()
        {
            // The finalizer passes false, so the mutex and the lock are never touched from the
            // finalizer thread. Only an explicit Dispose releases the mutex.
            this.Dispose(false);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Increments the count of clients that require a legacy connection.
        /// </summary>
        public void IncrementLegacyClientCount()
        {
            this._legacyClientCount++;
        }

        /// <summary>
        /// Decrements the count of clients that require a legacy connection.
        /// </summary>
        public void DecrementLegacyClientCount()
        {
            this._legacyClientCount--;
        }

        /// <summary>
        /// Releases all resources used by <see cref="BlockLegacyInstrumentReconfiguration"/>.
        /// </summary>
        public void Dispose()
        {
            // Suppressing finalization stops the finalizer from running again after an explicit
            // Dispose.
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the
        /// <see cref="BlockLegacyInstrumentReconfiguration"/> and, optionally,
        /// the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// If true, both unmanaged and managed resources are released.  If
        /// false, called from the finalizer.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the mutex also resets the legacy client count to zero.
                this.ClearMutex();
            }
        }

        private void ClearMutex()
        {
            try
            {
                this._legacyClientCount = 0;
                // The infinite timeout means this waits until every reader and writer holding the
                // lock has let go.
                this._lockShouldNotReconfigure.AcquireWriterLock(Timeout.Infinite);
                if (this._shouldNotReconfigure != null)
                {
                    // The mutex is released while its handle is still open, then closed. The field
                    // is set to null so a second clear skips this block.
                    this._shouldNotReconfigure.ReleaseMutex();
                    this._shouldNotReconfigure.Close();
                    this._shouldNotReconfigure = null;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and not rethrown, so Dispose does not pass them
                // on from here.
                Ex.WriteLine(Ex.Severity.Warning, $"{nameof(BlockLegacyInstrumentReconfiguration)}.{nameof(ClearMutex)}()", ex.Message);
            }
            finally
            {
                // The writer lock is released in finally, so waiters are freed even when the
                // release or close fails.
                this._lockShouldNotReconfigure.ReleaseWriterLock();
            }
        }
        #endregion
    }
}
