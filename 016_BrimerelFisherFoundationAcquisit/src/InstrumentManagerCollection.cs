using System;
using System.Collections;

namespace BrimerelFisher.Foundation.AcquisitionService
{
	internal class InstrumentManagerCollection : ReadOnlyCollectionBase, IDisposable
	{
		#region Private Variables
		private readonly RunManager _manager;
		private readonly FileRelocator _fileRelocator;
		#endregion

		#region Constructor/Destructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InstrumentManagerCollection(RunManager manager, FileRelocator fileRelocator)
		{
			_manager = manager;
			_fileRelocator = fileRelocator;
		}

		/// <summary>
		/// Default destructor
		/// </summary>
		~InstrumentManagerCollection()
		{
			Dispose();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Instrument information collection accessor by index.
		/// </summary>
		public InstrumentManager this[int index]
		{
			get
			{
				// The same lock as Load and Unload, so no read sees the list mid-reload.
				lock (InnerList.SyncRoot)
				{
					return (InstrumentManager)InnerList[index];
				}
			}
		}

		/// <summary>
		/// Instrument information collection accessor by alias.
		/// </summary>
		public InstrumentManager this[string instrumentName]
		{
			get
			{
				lock (InnerList.SyncRoot)
				{
					// The comparison is exact and case-sensitive; the first match wins, and null
					// means no match.
					foreach (InstrumentManager instrument in InnerList)
					{
						if (instrument.InstrumentInfo.Name == instrumentName)
						{
							return instrument;
						}
					}
					return null;
				}
			}
		}

        public bool IsIdle
        {
            get
            {
                lock (InnerList.SyncRoot)
                {
                    // An empty collection counts as idle.
                    bool allInstrumentsAreIdle = true;

                    foreach (InstrumentManager instrument in InnerList)
                    {
                        if (!instrument.IsIdle)
                        {
                            allInstrumentsAreIdle = false;
                            break;
                        }
                    }

                    return allInstrumentsAreIdle;
                }
            }
        }

		/// <summary>
		/// Loads the instruments.
		/// </summary>
		/// <param name="isReload">True if the instruments are being reloaded, False otherwise.</param>
		public void Load(bool isReload)
		{
			lock (InnerList.SyncRoot)
			{
				// Old managers are disposed before the new one is added, under the same lock, so
				// callers never see a half-reloaded list. Monitor locks are reentrant, so Unload
				// can take this lock again.
				Unload();
				InstrumentManager instrument = new InstrumentManager(null, _manager, _fileRelocator);
				InnerList.Add(instrument);
			}
		}

		/// <summary>
		/// Unloads the instruments.
		/// </summary>
		public void Unload()
		{
			lock (InnerList.SyncRoot)
			{
				if (InnerList.Count > 0)
				{
					// Dispose all the instrument managers
					foreach (InstrumentManager manager in InnerList)
					{
						manager.Dispose();
					}

					// Cleared after disposal so disposed managers stay unreachable.
					InnerList.Clear();
				}
			}
		}

		/// <summary>
		/// shutting down
		/// </summary>
		public void Dispose()
		{
			Unload();
			// Skips the finalizer, which would only unload again.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
