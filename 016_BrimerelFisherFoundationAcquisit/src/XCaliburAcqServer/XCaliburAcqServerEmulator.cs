using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Permissions;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

using BrimerelFisher.Foundation.AcquisitionUtilities;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.Extensions;
using BrimerelFisher.Foundation.AdapterMonitorMessages;
using BrimerelFisher.Foundation.AcquisitionService.Properties;
using BrimerelFisher.Foundation.Acquisition.AcquisitionServer;
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.Foundation.AcquisitionService.XCaliburAcqServer
{
	/// <summary>
	/// Implements the Xcalibur Acquisition Server emulator that mimics the original XCaliburGC.AcqServer COM server.
	/// </summary>
	internal class XCaliburAcqServerEmulator : MarshalByRefObject, IAcquisitionServer, IDisposable
	{
		#region Monitor

		/// <summary>
		/// Implements the IMonitor interface of the synchronous notification infrastructure. 
		/// </summary>
		private class Monitor : IMonitor
		{
			#region constructor
			/// <summary>
			/// Initializes a new instance of the Monitor class.
			/// </summary>
			public Monitor(XCaliburAcqServerEmulator server, RunManager manager)
			{
				_server = server;
				_manager = manager;
				_manager.RegisterMonitor(this);
			}

			~Monitor()
			{
				_manager.UnregisterMonitor(this);
			}
			#endregion

			#region IMonitor members

			void IMonitor.ConfigurationChanged()
			{
				ConfigurationChanged();
			}

			void IMonitor.SequenceListChanged(string instrumentName)
			{
				// Callbacks for other instruments are ignored. Only the manager's default
				// instrument is relayed.
				if (instrumentName == _manager.DefaultInstrumentName)
				{
					_server.SequenceListChanged();
				}
			}

			void IMonitor.SequenceChanged(string instrumentName, Guid sequenceId)
			{
				if (instrumentName == _manager.DefaultInstrumentName)
				{
					_server.SequenceChanged(sequenceId);
				}
			}

			void IMonitor.RunEventNotify(string instrumentName, RunEventInfo runEventInfo)
			{
				if (instrumentName == _manager.DefaultInstrumentName)
				{
					_server.RunEventNotify(runEventInfo);
				}
			}

			void IMonitor.RunStateChanged(string instrumentName, RunStateInfo state)
			{
				if (instrumentName == _manager.DefaultInstrumentName)
				{
					_server.RunStateChanged(state);
				}
			}

			void IMonitor.DeviceStatusChanged(string instrumentName, DeviceStatusInfo status)
			{
				if (instrumentName == _manager.DefaultInstrumentName)
				{
					// Only the event code is relayed; the status details are not used.
					_server.DeviceStatusChanged();
				}
			}

			void IMonitor.Paused(string instrumentName)
			{
				if (instrumentName == _manager.DefaultInstrumentName)
				{
					_server.Paused();
				}
			}

			void IMonitor.Resumed(string instrumentName)
			{
				if (instrumentName == _manager.DefaultInstrumentName)
				{
					_server.Resumed();
				}
			}

			void IMonitor.ServiceStateChanged(ServiceStateEvent serviceStateEvent)
			{
				ServiceStateChanged(serviceStateEvent);
			}

			/// <summary>
			/// Device events are not relayed.
			/// </summary>
			void IMonitor.DeviceEventRaised(string instrumentName, DeviceEventInfo deviceEventInfo)
			{
			}
			#endregion

			#region private fields
			private readonly XCaliburAcqServerEmulator _server;
			private readonly RunManager _manager;
			#endregion
		}
		#endregion

		#region SequenceActionDelegate
		/// <summary>
		/// Delegate that is invoked for actions related to a specific Sequence and its SequenceInfo.
		/// </summary>
		private delegate void SequenceActionDelegate(AcquisitionSequence sequence, SequenceInfo sequenceInfo, int rowIndex);
		#endregion

		#region constructor
		/// <summary>
		/// Initializes a new instance of the XCaliburAcqServerEmulator class.
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1805:DoNotInitializeUnnecessarily")]
		public XCaliburAcqServerEmulator(RunManager manager, IAcquisition iAcquisition)
		{
			_manager = manager;
			_iAcquisition = iAcquisition;
			// Holding the Monitor in a field keeps it reachable for the emulator's lifetime. Its
			// finalizer unregisters it from the manager.
			_monitor = new Monitor(this, manager);
			// Created with no due time, so it stays idle until RunStateChanged starts it.
			_timer = new System.Threading.Timer(TimerOfCallback);

			//
			// Initialize the next client id.
			//
			try
			{
				// Client ids continue from the saved count across restarts, or start at 0 if it
				// cannot be read.
				_nextClientId = ConfigInfo.ClientCount;
			}
			catch (Exception exception)
			{
				_nextClientId = 0;
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.XCaliburAcqServerEmulator(RunManager, IAcquisition)", exception.Message);
			}

			if (!Directory.Exists(_exitNotificationPath))
			{
				Directory.CreateDirectory(_exitNotificationPath);
			}

			// Only last-write changes to files directly in this directory raise events, which
			// OnMonitorExit handles.
			_fileSystemWatcher = new FileSystemWatcher(_exitNotificationPath)
			{
				IncludeSubdirectories = false,
				NotifyFilter = NotifyFilters.LastWrite
			};
			_fileSystemWatcher.Changed += OnMonitorExit;
			_fileSystemWatcher.EnableRaisingEvents = true;
		}

		~XCaliburAcqServerEmulator()
		{
			Dispose(false);
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases the resources allocated by the instance.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Releases the resources allocated by the instance. The disposing parameter is true if invoked from Dispose; otherwise, false (from finalizer).
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_timer.Dispose();
			}
		}
		#endregion

		#region notification control

		public void Start()
		{
			// Only one notification thread exists at a time. Stop clears the field so that Start
			// can create a new one.
			if (_notificationThread == null)
			{
				try
				{
					// IsBackground is false, so this thread keeps the process alive until Stop
					// ends its message loop.
					_notificationThread = new Thread(NotificationThread)
					{
						IsBackground = false,
						Name = "BrimerelFisher Foundation Acquisition Adapter Notification",
						Priority = ThreadPriority.Normal,
					};
					// SetApartmentState must be called before Start, or it throws.
					_notificationThread.SetApartmentState(ApartmentState.STA);
					_notificationThread.Start();
					Tracing.WriteLine(Tracing.Severity.Information, "XCaliburAcqServerEmulator.Start()", "adapter notification started...");
				}
				catch (Exception exception)
				{
					Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.Start()", exception.Message);
				}
			}
		}

		public void Stop()
		{
			try
			{
				if (_notificationThread != null)
				{
					// Application.Exit ends the message loops on all threads, which lets
					// Application.Run in NotificationThread return.
					Application.Exit();

					//
					// From http://msdn.microsoft.com/en-us/library/ms228963.aspx:
					// It is generally not a good idea to call Abort, or any of its overloads. 
					// The ThreadAbortException that is thrown by the runtime, while never eaten, 
					// can cause the finally blocks that are needed for cleaning up unmanaged 
					// resources to be skipped under the following conditions:
					// ? On .NET 1.x, if the Abort is called before the target thread enters the try block. 
					// ? If a constrained execution region has been entered.
					//

					for (int pass = 0; pass < 20; pass++)
					{
						// Waits at most 20 passes of one second, about 20 seconds, for the thread
						// to leave its message loop before aborting it.
						if (!_notificationThread.IsAlive)
						{
							break;
						}
						System.Console.WriteLine("Sleeping 1 second waiting for notificationThread");
						Thread.Sleep(1000);
					}

					if (_notificationThread.IsAlive)
					{
						System.Console.WriteLine("Enough waiting, abort the notificationThread");
						_notificationThread.Abort();
						Tracing.WriteLine(Tracing.Severity.Warning, "XCaliburAcqServerEmulator.Stop()", "_notificationThread aborted");
					}
					if (_notificationThread != null)
					{
						System.Console.WriteLine("notificationThread ended, now Join it");
						// Join after Abort waits until the thread has finished unwinding.
						_notificationThread.Join();
					}
					_notificationThread = null;
				}

				Tracing.WriteLine(Tracing.Severity.Information, "XCaliburAcqServerEmulator.Stop()", "adapter notification stopped...");
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.Stop()", exception.Message);
			}
		}
		#endregion

		#region private methods

		private void NotificationThread()
		{
			try
			{
				// The Windows Forms timer raises Tick on the thread that runs the message loop.
				// Creating it here and calling Application.Run keeps every dispatch to monitors on
				// this one STA thread.
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer
				{
					Interval = 1000 //1000 milliseconds = 1 second
				};
				timer.Tick += TimerOfProcessAdapterNotificationQueue;
				// Both flags are set before the timer starts, so the first tick processes the
				// queue.
				_isInAdapterNotificationQueueTimerHandler = false;
				_shouldProcessNotificationQueue = true;
				// Mono's Windows Forms gives a thread its message queue on first use; a timer
				// started on a thread without one never ticks.
				Application.DoEvents();
				timer.Start();
				// Blocks until Stop calls Application.Exit. The timer is stopped and released only
				// after that.
				Application.Run();
				timer.Stop();
				timer.Tick -= TimerOfProcessAdapterNotificationQueue;
				timer.Dispose();
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.NotificationThread()", exception.Message);
			}
		}

		/// <summary>
		/// Fired when Monitor_[ClientId] file is touched by its monitor on process exit.
		/// </summary>
		private void OnMonitorExit(object source, FileSystemEventArgs fileSystemEventArgs)
		{
			if (WatcherChangeTypes.Changed == fileSystemEventArgs.ChangeType)
			{
				try
				{
					// Events are switched off while the directory is processed and always switched
					// back on in finally. Changes made during that time raise no events.
					_fileSystemWatcher.EnableRaisingEvents = false;
					var exitFiles = Directory.GetFiles(_exitNotificationPath);
					if (exitFiles != null)
					{
						for (int i = 0; i < exitFiles.Length; i++)
						{
							// File names are monitor ids, and this lookup is case-sensitive.
							if (_monitorIds.Contains(Path.GetFileName(exitFiles[i])))
							{
								RemoveMonitor(Path.GetFileName(exitFiles[i]));
							}
							// Every file is deleted, registered or not, so the directory is
							// emptied on each pass.
							File.Delete(exitFiles[i]);
						}
					}
				}
				catch (Exception exception)
				{
					Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.OnMonitorExit", exception.Message);
				}
				finally
				{
					_fileSystemWatcher.EnableRaisingEvents = true;
				}
			}
		}

		/// <summary>
		/// Removes the monitor.
		/// </summary>
		/// <param name="clientMonitorId"></param>
		private void RemoveMonitor(string clientMonitorId)
		{
			try
			{
				// The id is removed from _monitorIds and the saved count updated even when
				// _asMonitors has no entry for it.
				_monitorIds.Remove(clientMonitorId);
				//
				// Save the updated monitor count.
				//
				ConfigInfo.XCaliburClientsCount = _monitorIds.Count;

				// The synchronized Hashtable makes single operations thread-safe, but this
				// check-then-remove pair needs SyncRoot held.
				lock (_asMonitors.SyncRoot)
				{
					// The legacy client count is decremented only for an id still in _asMonitors,
					// matching the single increment in RegisterMonitor. A second removal of the
					// same id therefore does not decrement again.
					if (_asMonitors.ContainsKey(clientMonitorId))
					{
						_asMonitors.Remove(clientMonitorId);
						AllowInstrumentConfigurationToRun();
					}
				}
				File.Delete(clientMonitorId);
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.RemoveMonitor", exception.Message);
			}
		}

		/// <summary>
		/// Checks if the client monitor id exists.
		/// </summary>
		private bool MonitorExists(string clientMonitorId)
		{
			bool exists = false;
			try
			{
				// Null or empty ids never match, and ids are compared ignoring case.
				if (string.IsNullOrEmpty(clientMonitorId))
				{
					return false;
				}
				foreach (string m in _monitorIds)
				{
					if (string.Compare(m, clientMonitorId, StringComparison.OrdinalIgnoreCase) == 0)
					{
						exists = true;
						break;
					}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.MonitorExists", exception.Message);
			}

			return exists;
		}

		/// <summary>
		/// Transform null strings to empty instances.
		/// </summary>
		private static string NonNull(string value)
		{
			return value ?? string.Empty;
		}

		/// <summary>
		/// Convolve (transpose) the multidimensional array.
		/// </summary>
		private static void ConvolveArray(ref object[,] arr)
		{
			//
			// Convolve the multi-dimensional array so as to exactly 
			// emulate the native XCaliburGC.AcqServer COM server behavior for VB clients.
			// The custom setup array is built as [row][column] where is each of the rows
			// represents a setup. However upon declaration on the VB side, a array of [column][row]
			// is passed in the interop calls. This is so vb clients can efficiently access by incrementing
			// by the number of setups y by the number of columns only in the 
			// left-most dimension of the 2 dimensional array.
			//

			try
			{
				// Reorders the contents but keeps the [N, M] shape. The source is read row by row
				// and written column by column, so a client reading the result column-major gets
				// the source back in row-major order. With N = 2, M = 3 and source rows {a,b,c}
				// and {d,e,f}, the result rows are {a,c,e} and {b,d,f}. An empty array stays
				// empty. On an exception arr is left as it was.
				int N = arr.GetLength(0);
				int M = arr.GetLength(1);

				object[,] newArr = new object[N, M];
				int n = 0;
				int m = 0;
				for (int j = 0; j < M; j++)
				{
					for (int i = 0; i < N; i++)
					{
						newArr[i, j] = arr[n, m];
						m++;
						if (m >= M)
						{
							m = 0;
							n++;
						}
					}
				}
				arr = newArr;
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.ConvolveArray", exception.Message);
			}
		}

		/// <summary>
		/// Retrieves the sequence info.
		/// </summary>
		private SequenceInfo GetSequenceInfo(Guid sequenceId)
		{
			SequenceInfo sinfo = null;
			try
			{
				// Timeout.Infinite waits without limit for the reader lock. The result is null for
				// an unknown id or on an exception.
				_lockSequences.AcquireReaderLock(Timeout.Infinite);
				sinfo = _sequences.ContainsKey(sequenceId) ? _sequences[sequenceId] : null;
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.GetSequenceInfo", exception.Message);
			}
			finally
			{
				_lockSequences.ReleaseReaderLock();
			}

			return sinfo;
		}

		/// <summary>
		/// Creates the setup struct array.
		/// </summary>
		private static object[,] CreateSetupsArray(ICollection<SequenceInfo> sequences)
		{
			object[,] result = null;

			try
			{
				//
				// The array passed back to the client is transposed: [M][N] where 
				// N is the number of sequences and M is the max number of setup fields.
				//
				int  N = sequences.Count;
				// N is the number of setups and M the largest PackedSize among them.
				int  M = 0;

				//
				// Determine M
				//
				foreach (SequenceInfo sequenceInfo in sequences)
				{
					if (sequenceInfo.PackedSize > M)
					{
						M = sequenceInfo.PackedSize;
					}
				}

				//
				// Create the packed array
				//
				var arr = new object[N * M];

				//
				// Pack each setup data into it.
				//
				int index = 0;
				// Records are packed back to back, each taking exactly its PackedSize slots. M is
				// only the largest size, so the N*M minus the total of all sizes unused slots stay
				// null at the end of the stream, not after each short record.
				foreach (SequenceInfo sequenceInfo in sequences)
				{
					sequenceInfo.Pack(arr, index);
					index += sequenceInfo.PackedSize;
				}

				//
				// Creat the transposed array.
				//
				result = new object[N, M];

				//
				// Transpose into the new array to generate [M][N].
				//
				int k = 0;
				// Fills result column by column, so stream index k lands in result[k % N, k / N].
				// With N = 2, M = 3 and two records of 3 fields each, the stream
				// s0a,s0b,s0c,s1a,s1b,s1c gives result row 0 = s0a,s0c,s1b and row 1 =
				// s0b,s1a,s1c. A column-major reader gets these back in stream order. With no
				// sequences N and M are 0 and an empty array is returned. On an exception null is
				// returned.
				for (int j = 0; j < M; j++)
				{
					for (int i = 0; i < N; i++)
					{
						result[i, j] = arr[k++];
					}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.CreateSetupsArray", exception.Message);
			}

			return result;
		}

		/// <summary>
		/// Creates a list of SequenceInfo objects from the set up array.
		/// </summary>
		/// <param name="setups"></param>
		/// <returns></returns>
		private static List<SequenceInfo> CreateSequenceInfosFromSetupArray(object[,] setups)
		{
			var sequences = new List<SequenceInfo>();
			try
			{
				if (setups != null)
				{
					int N = setups.GetLength(0);
					int M = setups.GetLength(1);

					//
					// Flatten the setups array into a single dimension array.
					//
					var arr = new object[N * M];
					int k = 0;
					// Inverse of the fill in CreateSetupsArray: reading column by column rebuilds
					// the packed stream, with setups[k % N, k / N] becoming arr[k].
					for (int j = 0; j < M; j++)
					{
						for (int i = 0; i < N; i++)
						{
							arr[k++] = setups[i, j];
						}
					}
					// At most N records are read, each starting where the previous one's
					// PackedSize ended, and reading stops early once the stream is used up. A null
					// setups array gives an empty list. On an exception the records read so far
					// are returned.
					int index;

					//
					// Create SequenceInfo objects for each setup across the N sequences.
					//
					for (index = 0, k = 0; index < N * M && k < N; k++)
					{
						var s = new SequenceInfo(arr, index);
						sequences.Add(s);
						index += s.PackedSize;
					}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.CreateSequenceInfosFromSetupArray", exception.Message);
			}
			return sequences;
		}

		/// <summary>
		/// Updates the submitted sequences. Called from set setup struct COM methods on submitted sequences.
		/// </summary>		
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private bool UpdateSequences(IEnumerable<SequenceInfo> sequenceInfos, bool removeActiveSequence)
		{
			// keep firing events out of the queue
			_shouldProcessNotificationQueue = false;

			try
			{
				// The run state is read once here, so the active sequence is the one active when
				// the update began. Only the Error test below reads the state again for each
				// sample.
				RunStateInfo state = GetRunStateInfo();
				//
				// 
				// 
				// COM's submitted sequence have been updated, 
				// which means that non-completed, no longer submitted
				// samples have been removed from the sequence.
				// Search for the tagged SequenceInfo from
				// unmanaged COM and synchronize with managed
				// pipeline, considering the impication of possibly
				// cancelled rows.
				// 
				// COM's interfaces are too primitive to inform managed 
				// code of the already-started-sample cancellation.
				// The best logic we have is that only when active Sequence
				// is in a safe state will we honor the COM's row removal.
				foreach (SequenceInfo info in sequenceInfos)
				{
					// Entries are matched by SequenceNumber. Every path after a match breaks out,
					// so each incoming info affects at most one entry.
					foreach (KeyValuePair<Guid, SequenceInfo> pairs in _sequences)
					{
						//1. Locate the COM's tagged SequenceInfo
						if (info.SequenceNumber == pairs.Value.SequenceNumber)
						{
							if (info.RunCount != pairs.Value.RunCount)
							{
								break; // some sample(s) in this sequence have been started, cannot honor the row removal
							}
							//
							//2. Iterate through all tagged rows and honor the COM's removal.
							// 
							Guid sequenceId = pairs.Key;
							SequenceInfo sourceInfo = pairs.Value;
							var samples = new List<Guid>();
							int rowIndex;
							for (rowIndex = 0;
								 rowIndex < info.RunCount;
								 rowIndex++)
							{
								// Only rows the client has newly marked skipped are candidates. Of
								// those, only samples that are waiting, armed, running while the
								// run state is Error, or downloading with an error are removed.
								if (info.IsRowStatusSkipped(rowIndex) &&
									sourceInfo.RowStatus[rowIndex] != info.RowStatus[rowIndex])
								{
									Guid sampleId = sourceInfo.RowToSampleMap[rowIndex];
									AcquisitionSample sample = GetSample(sequenceId, sampleId);
									if ((sample.Status == SampleStatus.Waiting ||
										 sample.Status == SampleStatus.Arm ||
										 (sample.Status == SampleStatus.Running &&
										   GetRunStateInfo().RunState == RunState.Error) ||
										 (sample.Status == SampleStatus.Downloading &&
										  sample.HasError)) // sample with error
										)
									{
										//
										// Mark tagged as COM removed status
										// 
										SetSampleStatus(sourceInfo, rowIndex, SequenceRowStatus.RemovedByUI);
										// 
										// Collect the samples scheduled for removal.
										// 
										samples.Add(sampleId);
									}
								}
							}
							//3. Actually do the removals.
							if (samples.Count > 0)
							{
								var sampleIds = new Guid[samples.Count];
								samples.CopyTo(sampleIds);
								RemoveSamples(sequenceId, sampleIds);
							}
							//
							//4. Keep the active sequence in Managed track; remove any other sequence
							//		from Managed track once it has no incomplete sample left.
							// 
							if (state.SequenceId == sequenceId)
							{
								break; // The active sequence stays in Managed track
							}
							else
							{
								// A sequence other than the active one is removed once none of its
								// samples is Running or Waiting.
								AcquisitionSequence sequence = GetSequence(sequenceId);

								// Determine if the sequence is completed after honoring removal
								bool hasIncompleteSample = false;
								foreach (AcquisitionSample sample in sequence.AcquisitionSamples)
								{
									if (sample.Status == SampleStatus.Running ||
										sample.Status == SampleStatus.Waiting)
									{
										hasIncompleteSample = true;
										break;
									}
								}
								if (hasIncompleteSample)
								{
									break;
								}
								RemoveSequence(sequenceId);
								break;
							}
						}
					}
				}
				if (removeActiveSequence)
				{
					// SetSetupStructData2 passes true. After the row handling, the sequence the
					// run state reported as active is removed as well.
					RemoveSequence(state.SequenceId);
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.UpdateSequences", exception.Message);
			}
			// Queue processing is switched back on after the work, even after an exception, and
			// the result is always true.
			_shouldProcessNotificationQueue = true;
			return true;
		}

		/// <summary>
		/// Invoke an action on a specific Sequence related to its SequenceInfo.
		/// </summary>
		/// <param name="sequenceId">The Sequence Id.</param>
		/// <param name="action">The delegate to invoke.</param>
		private void SequenceAction(Guid sequenceId, Guid sampleId, SequenceActionDelegate action)
		{
			try
			{
				//
				// Check if updates are still possible.
				//
				if (sequenceId == Guid.Empty)
				{
					return;
				}

				// Nothing happens for an empty sequence id, or when either the manager or this
				// class no longer holds the sequence.
				AcquisitionSequence sequence = GetSequence(sequenceId);
				if (sequence == null)
				{
					//
					// Sequence was removed.
					//
					return;
				}

				SequenceInfo sequenceInfo = GetSequenceInfo(sequenceId);
				if (sequenceInfo == null)
				{
					//
					// Sequence was removed.
					//
					return;
				}

				//
				// Business as usual.
				//
				if (sampleId == Guid.Empty)
				{
					// With no sample given, the action receives row -1 and must cope with it. A
					// sample that maps to no row skips the action.
					action(sequence, sequenceInfo, -1);
				}
				else
				{
					//
					// Update the sequence.
					//
					int rowIndex = sequenceInfo.SampleIdToRowIndex(sampleId);
					if (rowIndex != -1)
					{
						action(sequence, sequenceInfo, rowIndex);
					}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.SequenceAction", exception.Message);
			}
		}

		/// <summary>
		/// Updates the sample status for client consumption.
		/// </summary>
		private void SetSampleStatus(SequenceInfo sequenceInfo, int rowIndex, SequenceRowStatus status)
		{
			try
			{
				// Only the low 16 bits of the row status are replaced. The high bits, including
				// the top bit of the terminal entry, are kept, and any bits of status above 0xFFFF
				// are dropped. For example an entry of 0x00030001 set to 0x0004 becomes
				// 0x00030004. A rowIndex outside RowStatus throws and is only traced, so the row
				// is left unchanged.
				lock (_sequences)
				{
					// 
					// Ostrich algorithm: after turning off auto-advance and sample-delay 
					// in hardware the assumption is that  sample should not take any real
					// time in managed layer. As far as managed layer is concerned 
					// entering any time here is good. VM doesnt care. 
					// 
					sequenceInfo.RowStatus[rowIndex] = (sequenceInfo.RowStatus[rowIndex] & ~(SequenceRowStatus)0xFFFF) |
													   (status & (SequenceRowStatus)0xFFFF);
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.SetSampleStatus", exception.Message);
			}
		}

		/// <summary>
		/// Updates the run info from RunStateInfo.
		/// </summary>
		private void UpdateSampleStatus(RunInfo runInfo, SequenceRowStatus status)
		{
			try
			{
				Guid sequenceId = runInfo.SequenceId;
				Guid sampleId = runInfo.SampleId;

				SequenceAction(sequenceId,
							   sampleId,
							   (AcquisitionSequence sequence, SequenceInfo sequenceInfo, int rowIndex) =>
							   {
								   SetSampleStatus(sequenceInfo, rowIndex, status);
							   });
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.UpdateSampleStatus", exception.Message);
			}
		}

		/// <summary>
		/// Synchronizes the list of sequences.
		/// </summary>
		private void SyncSequenceList()
		{
			var sequenceIds = new List<Guid>(GetSequenceList());
			_lockSequences.AcquireWriterLock(Timeout.Infinite);
			try
			{
				//
				// Remove sequences that are not 
				// listed in the sequences list.
				//
				var inServer = new Guid[_sequences.Count];
				// The keys are copied first because the dictionary is changed inside the loop.
				_sequences.Keys.CopyTo(inServer, 0);

				foreach (Guid guid in inServer)
				{
					if (!sequenceIds.Contains(guid))
					{
						// Before an entry is dropped, its client identity and submission id are
						// saved. OnEvent falls back to them for events that arrive after the entry
						// is gone, but only while the submission id still matches.
						if (_sequences.ContainsKey(guid) && _sequences[guid].SubmissionId == GetSubmissionId(guid))
						{
							_submissionId = _sequences[guid].SubmissionId;
							_clientGenericName = _sequences[guid].ClientGenericName;
							_clientSpecificName = _sequences[guid].ClientSpecificName;
							_clientId = _sequences[guid].ClientId;
						}
						// Writers hold both _lockSequences and the _sequences monitor, because
						// some paths, such as SetSampleStatus, take only the monitor.
						lock (_sequences)
						{
							_sequences.Remove(guid);
						}
					}
				}

				//
				// Add sequences that are not 
				// listed in the server sequence list
				//
				foreach (Guid sequenceId in sequenceIds)
				{
					if (!_sequences.ContainsKey(sequenceId))
					{
						// A sequence submitted without one of this class's submit calls gets an
						// entry rebuilt from manager data, with a newly generated client id.
						var sequenceInfo = CreateSequenceInfoFromSubmittedSequence(sequenceId);
						lock (_sequences)
						{
							_sequences.Add(sequenceId, sequenceInfo);
						}
					}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.SyncSequenceList", exception.Message);
			}
			finally
			{
				_lockSequences.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Creates a SequenceInfo from a submitted sequence.
		/// </summary>
		private SequenceInfo CreateSequenceInfoFromSubmittedSequence(Guid sequenceId)
		{
			SequenceInfo sequenceInfo = null;
			try
			{
				// 
				// Should only be called in Submitted & Completed stages
				// 
				AcquisitionSequence sequence = GetSequence(sequenceId);
				//
				// Note 7/20/2009 Even MD2 sequence for client rarely provide ClientId (often 0) and GenericName and ClientSpecificName (often empty string)
				//
				int clientId = GenerateClientId();
				// Generating the client id here also advances and saves the counter.
				int submissionId = GetSubmissionId(sequenceId);
				string clientGenericName = sequence.ApplicationName;
				string clientSpecificName = sequence.ApplicationName;
				string userName = sequence.AcquisitionParameters.UserName;
				string sequenceFileName = (!string.IsNullOrEmpty(sequence.AcquisitionParameters.OriginalSequenceFileName) ? 
											sequence.AcquisitionParameters.OriginalSequenceFileName : sequence.Name); //new-style sld lacks OriginalSequenceFileName
				int runCount = sequence.AcquisitionSamples.Count;
				bool hasPriority = SequenceHasPriority(sequenceId);
				bool shouldStartWhenReady = sequence.AcquisitionParameters.ShouldStartWhenReady;
				//
				// Ignored, not supported, we don't have a Shutdown/Startup 
				// distinction in managed data eventhough new-gen sld has individual 
				// startup and/or shutdown im files
				//
				string strStartupIm = string.Empty;
				string strShutdownIm = string.Empty;

				// If several samples are startup or shutdown methods, the last one of each kind
				// wins.
				foreach (AcquisitionSample sample in sequence.AcquisitionSamples)
				{
					if (sample.IsStartUpMethod)
					{
						strStartupIm = sample.InstrumentMethodFileName;
					}
					else if (sample.IsShutDownMethod)
					{
						strShutdownIm = sample.InstrumentMethodFileName;
					}
				}

				//
				// Retrieve the program command lines when specified.
				//
				string preAcquisitionProgramCommand = string.Empty;
				bool shouldSynchronouslyRunPre = false;
				if (sequence.HasPreAcquisitionProgram)
				{
					Program program = sequence.AcquisitionParameters.PreAcquisitionProgram;
					preAcquisitionProgramCommand = program.CommandLine;
					shouldSynchronouslyRunPre = program.RunSynchronously;
				}

				string postAcquisitionProgramCommand = string.Empty;
				bool shouldSynchronouslyRunPost = false;
				if (sequence.HasPostAcquisitionProgram)
				{
					Program program = sequence.AcquisitionParameters.PostAcquisitionProgram;
					postAcquisitionProgramCommand = program.CommandLine;
					shouldSynchronouslyRunPost = program.RunSynchronously;
				}

				string startDeviceDescription = string.Empty;
				string[] deviceDescriptions = null;

				//
				// DeviceInfos are uniquely determined by DeviceNames.
				//
				string[] deviceNames = sequence.AcquisitionParameters.DeviceNames;
				// When DeviceNames is null, the descriptions stay null and the start device
				// description stays empty.
				if (deviceNames != null)
				{
					deviceDescriptions = new string[deviceNames.Length];
					for (int i = 0; i < deviceNames.Length; i++)
					{
						// DeviceInfos is a static snapshot built once from configuration, so
						// devices configured later are not found here. A null result gives an
						// empty description.
						DeviceInfo info = DeviceInfos[deviceNames[i]];
						deviceDescriptions[i] = info == null ? string.Empty : info.Description;
					}

					//
					// Device start info is also uniquely determined by DeviceNames
					//
					DeviceInfo startInfo = DeviceInfos[sequence.AcquisitionParameters.StartDeviceName];
					startDeviceDescription = startInfo != null ? startInfo.Description : string.Empty;
				}

				//
				// Reset PostSequenceOperatingState
				//
				DeviceOperatingMode postSequenceOperatingState = sequence.AcquisitionParameters.PostRunMode;

				// Rows 1 to runCount, 1-based, cover every sample of the sequence.
				sequenceInfo = new SequenceInfo(
					clientId,
					submissionId,
					clientGenericName,
					clientSpecificName,
					userName,
					sequenceFileName,
					startRow: 1,
					stopRow: runCount,
					hasPriority: hasPriority,
					shouldStartWhenReady: shouldStartWhenReady,
					startUpIm: strStartupIm,
					shutDownIm: strShutdownIm,
					preAcquisitionProgramCommand: preAcquisitionProgramCommand,
					postAcquisitionProgramCommand: postAcquisitionProgramCommand,
					shouldSynchronouslyRunPre: shouldSynchronouslyRunPre,
					shouldSynchronouslyRunPost: shouldSynchronouslyRunPost,
					deviceDescriptions: deviceDescriptions,
					startDeviceDescription: startDeviceDescription,
					postSequenceOperatingState: postSequenceOperatingState,
					dataProcessing: null)
					{
						WorkingSequenceFileName = sequence.AcquisitionParameters.WorkingSequenceFileName,
					};
				InitializeSequenceInfoRows(sequenceInfo, sequence);
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.CreateSequenceInfoFromSubmittedSequence", exception.Message);
			}
			return sequenceInfo;
		}

		/// <summary>
		/// Gets the device names from descriptions.
		/// </summary>
		private static string[] GetDeviceNamesFromDescriptions(string[] deviceDescriptions, string startDeviceDescription, out int startDeviceIndex)
		{
			// -1 means no start device. It is returned for null descriptions, when nothing
			// matches, and when the start description names an unknown device.
			startDeviceIndex = -1;
			string[] deviceNames = null;
			try
			{
				if (deviceDescriptions != null)
				{
					deviceNames = new string[deviceDescriptions.Length];
					for (int i = 0; i < deviceDescriptions.Length; i++)
					{
						DeviceInfo deviceInfo = DeviceInfos.GetFromDescription(deviceDescriptions[i]);
						// An unknown description keeps its slot as an empty name, so indexes stay
						// aligned with deviceDescriptions and startDeviceIndex.
						if (deviceInfo == null)
						{
							//
							// 1/26/07 DVT allows invalid PAL Device -> null DeviceInfo object -> set to size 0
							//
							deviceNames[i] = string.Empty;
						}
						else
						{
							deviceNames[i] = deviceInfo.Name;

							// Matching is by description. When a description appears more than
							// once, the last match wins.
							if (startDeviceDescription == deviceDescriptions[i]) // VM can submit sequence even device name lists contain device names that are not shown in DeviceInfos
							{
								startDeviceIndex = i;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.GetDeviceNamesFromDescriptions", exception.Message);
			}
			return deviceNames;
		}

		/// <summary>
		/// Creates the sequence from a SequenceInfo structure.
		/// </summary>
		/// <returns></returns>
		private static AcquisitionSequence CreateSequence(SequenceInfo sequenceInfo,
				string            userName,
				string            sequenceFileName,
				int               startRowNumber,
				int               stopRowNumber,
				bool              shouldStartWhenReady,
				string            startUpIm,
				string            shutDownIm,
				string            preAcquisitionProgramCommand,
				string            postAcquisitionProgramCommand,
				bool              shouldSynchronouslyRunPre,
				bool              shouldSynchronouslyRunPost,
				string[]          deviceNames,
				int               startDeviceIndex,
				DeviceOperatingMode postSequenceOperatingState,
				string            finalDestinationFolder)

		{
			AcquisitionSequence sequence = null;
			try
			{
				// Client rows are 1-based and the loader takes 0-based rows, so rows 1 to 10
				// become 0 to 9.
				sequence = SequenceLoader.LoadSequenceFromSld(sequenceFileName, startRowNumber - 1, stopRowNumber - 1, userName,
							shouldStartWhenReady,
							startUpIm,
							shutDownIm,
							preAcquisitionProgramCommand,
							postAcquisitionProgramCommand,
							shouldSynchronouslyRunPre,
							shouldSynchronouslyRunPost,
							deviceNames,
							startDeviceIndex,
							postSequenceOperatingState,
							finalDestinationFolder);

			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "XCaliburAcqServerEmulator.CreateSequence",
								  "Sequence file:" + sequenceFileName + " error:" + exception.Message);
			}

			// This runs even when loading failed. For a null sequence it resets sequenceInfo's row
			// tables to empty.
			InitializeSequenceInfoRows(sequenceInfo, sequence);

			return sequence;
		}

		/// <summary>
		/// Initializes the row info.
		/// </summary>
		/// <param name="sequenceInfo"></param>
		/// <param name="sequence"></param>
		private static void InitializeSequenceInfoRows(SequenceInfo sequenceInfo, AcquisitionSequence sequence)
		{
			try
			{
				int runCount = sequenceInfo.RunCount;
				// RowToSampleMap gets RunCount slots and RowStatus one entry per sample, so the
				// sample count must not exceed RunCount. A larger count throws on the map and is
				// only traced, leaving the rows filled so far.
				sequenceInfo.RowToSampleMap = new Guid[runCount];
				sequenceInfo.RowStatus.Clear();

				if (sequence != null)
				{
					int rowIndex = 0;
					foreach (AcquisitionSample sample in sequence.AcquisitionSamples)
					{
						sequenceInfo.RowToSampleMap[rowIndex++] = sample.Id;

						// Every row is OkayNotToRun plus exactly one role flag: StartUpMethodRun,
						// ShutDownMethodRun, or SetToRun for an ordinary sample.
						SequenceRowStatus status = SequenceRowStatus.OkayNotToRun;
						if (sample.IsStartUpMethod)
						{
							status |= SequenceRowStatus.StartUpMethodRun;
						}
						else if (sample.IsShutDownMethod)
						{
							status |= SequenceRowStatus.ShutDownMethodRun;
						}
						else
						{
							status |= SequenceRowStatus.SetToRun;
						}

						sequenceInfo.RowStatus.Add(status);
					}
				}

				//
				// Set the reserved and terminal row entry.
				//
				if (sequenceInfo.RowStatus.Count > 0)
				{
					// The terminal entry has only the top bit set (int.MinValue, 0x80000000). It
					// is appended only when at least one row exists, so RowStatus holds samples +
					// 1 entries, or none at all. SetSampleStatus touches only the low 16 bits, so
					// it never clears this bit.
					sequenceInfo.RowStatus.Add(unchecked((SequenceRowStatus)int.MinValue));
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.InitializeSequenceInfoRows", exception.Message);
			}
		}

		/// <summary>
		/// Handle the timer callback from the timer engine. On expiratoin of the timer
		/// </summary>
		private void TimerOfCallback(object state)
		{
			// Runs on a thread-pool thread. It only queues a code-only InstrumentError, which the
			// notification thread delivers.
			OnEvent(EventCode.InstrumentError, null);
		}

		/// <summary>
		/// Handle the timer tick to determine if there are any adapter notifications to process.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
		private void TimerOfProcessAdapterNotificationQueue(object sender, EventArgs e)
		{
			// The tick is raised on the notification thread's message loop. This gate keeps a tick
			// that arrives while an earlier one is still inside the handler from working the queue
			// a second time.
			if (_isInAdapterNotificationQueueTimerHandler)
			{
				return;
			}
			_isInAdapterNotificationQueueTimerHandler = true;

			try
			{
				// While UpdateSequences runs this flag is false, and queued messages stay queued
				// until a later tick.
				if (_shouldProcessNotificationQueue)
				{
					//
					// Perform periodic monitor validation when notification queue is empty
					//
					if (_adapterNotificationQueue.Count == 0)
					{
						// Runs only when the queue is empty at the start of a tick. Each dispatch
						// method also runs CheckMonitors before sending.
						CheckMonitors();
					}

					//
					// Process notifications
					//
					while (_adapterNotificationQueue.Count > 0)
					{
						// Count is read outside the lock because this handler is the only place
						// that dequeues. Producers on other threads enqueue under SyncRoot, so a
						// nonzero count guarantees the Dequeue succeeds.
						object queuedObject;
						lock (_adapterNotificationQueue.SyncRoot)
						{
							queuedObject = _adapterNotificationQueue.Dequeue();
						}
						if (queuedObject is AdapterMonitorEventMessage)
						{
							var message = (AdapterMonitorEventMessage)queuedObject;
							OnEvent(message);
						}
						else if (queuedObject is AdapterMonitorDisplayMessage)
						{
							var message = (AdapterMonitorDisplayMessage)queuedObject;
							OnDisplayMessage(message);
							// Event messages are drained within one tick, but a display or
							// method-check message ends the tick. At most one of those goes out
							// per second, and everything behind it, events included, waits for the
							// next tick.
							break;
						}
						else if (queuedObject is AdapterMonitorCheckFailMessage)
						{
							var message = (AdapterMonitorCheckFailMessage)queuedObject;
							OnMethodCheckFail(message);
							break;
						}
					}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								 "XCaliburAcqServerEmulator.TimerOfProcessAdapterNotificationQueue",
								 exception.Message);
			}
			finally
			{
				_isInAdapterNotificationQueueTimerHandler = false;
			}
		}

		/// <summary>
		/// Performs periodic monitor validation
		/// </summary>
		private void CheckMonitors()
		{
			List<string> monitorsToRemove = null;

			// Candidates are only collected during enumeration, because removing from a Hashtable
			// invalidates its enumerator. They are removed after the lock is released.
			lock (_asMonitors.SyncRoot)
			{
				IDictionaryEnumerator enumerator = _asMonitors.GetEnumerator();
				while (enumerator.MoveNext())
				{
					bool result = false;
					// A monitor is dropped when its id is no longer in _monitorIds, when its Id no
					// longer matches its key, or when reading Id throws, for example when the
					// remote client is unreachable. A null value is kept.
					if (MonitorExists(enumerator.Key as string))
					{
						var server = enumerator.Value as IAcquisitionServerMonitor;
						try
						{
							if (server != null)
							{
								lock (server)
								{
									if (string.Compare(server.Id, enumerator.Key as string, StringComparison.OrdinalIgnoreCase) != 0)
									{
										result = true;
									}
								}
							}
						}
						catch (Exception exception)
						{
							result = true;
							Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.CheckMonitors", exception.Message);
						}
					}
					else
					{
						result = true;
					}

					if (result)
					{
						if (monitorsToRemove == null)
						{
							monitorsToRemove = new List<string>();
						}

						monitorsToRemove.Add(enumerator.Key as string);
					}
				}
			}

			if (monitorsToRemove != null)
			{
				for (int index = monitorsToRemove.Count - 1; index >= 0; index--)
				{
					// The event-id chain is dropped together with the monitor.
					_lastEventIds.Remove(monitorsToRemove[index]);
					RemoveMonitor(monitorsToRemove[index]);
				}
			}
		}
		#endregion

		#region calls into underlying manager objects
		/// <summary>
		/// Gets the instrument info.
		/// </summary>
		/// <returns></returns>
		private InstrumentInfo GetInstrumentInfo()
		{
			return _manager.GetInstrumentInfo(null);
		}

		/// <summary>
		/// Gets the sequence list.
		/// </summary>
		/// <returns></returns>
		private Guid[] GetSequenceList()
		{
			return _manager.GetSequenceList(null);
		}

		/// <summary>
		/// Gets the sequence.
		/// </summary>
		/// <param name="sequenceId">The sequence id.</param>
		/// <returns></returns>
		private AcquisitionSequence GetSequence(Guid sequenceId)
		{
			return _manager.GetSequence(null, sequenceId);
		}

		/// <summary>
		/// Gets the submission id.
		/// </summary>
		/// <param name="sequenceId">The sequence id.</param>
		/// <returns></returns>
		private int GetSubmissionId(Guid sequenceId)
		{
			return _manager.GetSubmissionId(null, sequenceId);
		}

		/// <summary>
		/// Determines whether the specified sequence has priority.
		/// </summary>
		/// <param name="sequenceId">The sequence id.</param>
		/// <returns>
		/// <c>true</c> if the specified sequence has priority; otherwise, <c>false</c>.
		/// </returns>
		private bool SequenceHasPriority(Guid sequenceId)
		{
			return _manager.SequenceHasPriority(null, sequenceId);
		}

		/// <summary>
		/// Gets a Sample object by sequence and sample id.
		/// </summary>
		/// <param name="sequenceId">The sequence id.</param>
		/// <param name="sampleId">The sample id.</param>
		/// <returns></returns>
		private AcquisitionSample GetSample(Guid sequenceId, Guid sampleId)
		{
			return _manager.GetSample(null, sequenceId, sampleId);
		}

		/// <summary>
		/// Gets the run state info object.
		/// </summary>
		/// <returns></returns>
		private RunStateInfo GetRunStateInfo()
		{
			return _manager.GetRunStateInfo(null);
		}

		/// <summary>
		/// Gets the device status info object.
		/// </summary>
		/// <returns></returns>
		private DeviceStatusInfo[] GetDeviceStatus()
		{
			return _manager.GetDeviceStatus(null);
		}

		/// <summary>
		/// Sets the device operating mode.
		/// </summary>
		/// <param name="operatingMode">The operating mode.</param>
		private void SetDeviceOperatingMode(DeviceOperatingMode operatingMode)
		{
			_manager.SetDeviceOperatingMode(null, operatingMode);
		}

		/// <summary>
		/// Sets the device operating mode.
		/// </summary>
		/// <param name="deviceType">Type of the device.</param>
		/// <param name="operatingMode">The operating mode.</param>
		private void SetDeviceOperatingMode(DeviceType deviceType, DeviceOperatingMode operatingMode)
		{
			_manager.SetDeviceOperatingMode(null, deviceType, operatingMode);
		}

		/// <summary>
		/// Sets the device operating mode.
		/// </summary>
		/// <param name="deviceName">Name of the device.</param>
		/// <param name="operatingMode">The operating mode.</param>
		private void SetDeviceOperatingMode(string deviceName, DeviceOperatingMode operatingMode)
		{
			_manager.SetDeviceOperatingMode(null, deviceName, operatingMode);
		}

		/// <summary>
		/// Called by clients to initiate a pause.
		/// </summary>
		private void Pause()
		{
			_manager.Pause(null);
		}

		/// <summary>
		/// Called by clients to initiate a resume.
		/// </summary>
		private void Resume()
		{
			_manager.Resume(null);
		}

		/// <summary>
		/// Called by clients to determine if the acquisition sequence queue is paused.
		/// </summary>
		/// <returns></returns>
		private bool IsPaused()
		{
			return _manager.IsPaused(null);
		}

		/// <summary>
		/// Starts the run.
		/// </summary>
		/// <returns></returns>
		private bool StartRun()
		{
			return _manager.StartRun(null);
		}

		/// <summary>
		/// Stops the run.
		/// </summary>
		/// <returns></returns>
		private bool StopRun()
		{
			return _manager.StopRun(null);
		}

		/// <summary>
		/// Submit a sequence.
		/// </summary>
		private bool SubmitSequence(ref int submissionId, AcquisitionSequence sequence, bool hasPriority, CfrAuditData auditData, IExtension extension)
		{
			// With impersonation turned off, the process identity is used. Otherwise the thread's
			// impersonation token is used, and WindowsIdentity.GetCurrent(true) returns null when
			// the thread is not impersonating.
			var identity = ConfigInfo.TurnoffImpersonation ? 
				WindowsIdentity.GetCurrent() : 
				WindowsIdentity.GetCurrent(true);

			if (extension != null)
			{
				extension.Initialize(identity, _iAcquisition);
			}

			return _manager.SubmitSequence(ref submissionId, null, identity, true, sequence, hasPriority, auditData, extension);
		}

		/// <summary>
		/// Remove samples.
		/// </summary>
		private void RemoveSamples(Guid sequenceId, Guid[] sampleIds)
		{
			_manager.RemoveSamples(null, sequenceId, sampleIds);
		}

		/// <summary>
		/// Remove sequence.
		/// </summary>
		private void RemoveSequence(Guid sequenceId)
		{
			_manager.RemoveSequence(null, sequenceId);
		}

		/// <summary>
		/// Adds 1 to the legacy client count (Xcalibur Monitor client user interface), decrementing the allowed instrument configuration operation count.
		/// </summary>
		private void AllowInstrumentConfigurationToRun()
		{
			_manager.DecrementLegacyClientCount();
		}

		/// <summary>
		/// Subtracts 1 from the legacy monitor count (increments allowed instrument configuration user interface operation count).
		/// </summary>
		private void DisallowInstrumentConfigurationToRun()
		{
			_manager.IncrementLegacyClientCount();
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		private static void ConfigurationChanged()
		{
			// N.B. We require the client to call GetInstrumentInformation function again themselves
			//
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		private static void ServiceStateChanged(ServiceStateEvent serviceStateEvent)
		{
			// N.B. Should not be called by Run Manager
		}

		private void Paused()
		{
			OnEvent(EventCode.RunPaused, null);
		}

		private void Resumed()
		{
			OnEvent(EventCode.RunResumed, null);
		}

		//
		// INVALID - until IDQB is implemented
		//
		private void DeviceEventRaised(string xmlEvent)
		{
		}

		private void SequenceListChanged()
		{
			// The table is synchronized before the event is queued, so it matches the manager by
			// the time clients react to the change.
			SyncSequenceList();
			OnEvent(EventCode.SequenceListChanged, null);
			Tracing.WriteLine(Tracing.Severity.Information, "XCaliburAcqServerEmulator.SequenceListChanged", "Called");
		}

		private void SequenceChanged(Guid sequenceId)
		{
			SyncComSequence(sequenceId);
			OnEvent(EventCode.SequenceChanged, null);
			Tracing.WriteLine(Tracing.Severity.Information, "XCaliburAcqServerEmulator.SequenceChanged", sequenceId + " is changed");
		}

		/// <summary>
		/// Synchronize the COM duplicate of Sequence with the sample statuses of Managed track.
		/// </summary>
		private void SyncComSequence(Guid sequenceId)
		{
			if (_sequences.ContainsKey(sequenceId))
			{
				SequenceInfo sequenceInfo = _sequences[sequenceId];
				// 
				// As of 3/19/08, the only possible reason to send this event asking 
				// to update/synchronize the Xcalibur's sequence COM duplicate model 
				// with the representational samples of the active sequence is to allow
				// RAW file crash recovery via the named pipe and the vnse eOptWinRM handler. 
				// 
				// We still have a hole in the Submit2/arm case since once armed / blocking it 
				// too is unable to respond to hub requests for data.
				// 
				for (int rowIndex = 0;
					 rowIndex < sequenceInfo.RunCount;
					 rowIndex++)
				{
					// Rows whose sample is Waiting but marked RemovedByUI are reset to
					// OkayNotToRun. Rows whose sample the manager no longer returns are marked
					// RemovedByUI. In both cases only the low 16 bits change.
					AcquisitionSample sample = GetSample(sequenceId, sequenceInfo.RowToSampleMap[rowIndex]);
					if (sample != null)
					{
						if (SampleStatus.Waiting == sample.Status && 
							(int)SequenceRowStatus.RemovedByUI == ((int)sequenceInfo.RowStatus[rowIndex] & 0xFFFF))
							//
							// We only care about pending sample and the ones set to be remvoed by COM
							// 
						{
							// 
							// when managed manager takes control of a sample and start to execute times out 
							// to wait for COM then COM sends the signal by regarding the sample pending match 
							// -> force update the matching COM-duplicated sample for synchronization
							//
							SetSampleStatus(sequenceInfo,
											rowIndex,
											SequenceRowStatus.OkayNotToRun);
							// 
							// the whole project is all about enabling the managed track to take control over
							// existing COM legacies.
							// 
							// XCalibur (Actually IDataModel) is lack of another sample status Started (which 
							// means that the samples is taken control by managed code but not yet really start.
							// Another type is that Manager cannot synchrously simulate sample status like Xcalibur
							// Hence the updated mismatch						
						}
					}
					else
					{
						//
						// Sequence already removed from Manager but we 
						// have been in a danger zone in engineering mode.
						//
						SetSampleStatus(sequenceInfo, rowIndex, SequenceRowStatus.RemovedByUI);
					}
				}
			}
		}

		private void DeviceStatusChanged()
		{
			OnEvent(EventCode.DeviceStatusChanged, null);
		}

		/// <summary>
		/// Representes and passes the RunStateInfo to COM client-in-charge of state change.
		/// </summary>
		/// <remarks>Acquisition Client and Real.Manager no longer need to sync
		/// COM's sample status back and forth</remarks>
		private void RunStateChanged(RunStateInfo state)
		{
			try
			{
				// 
				// Ostrich algorithm: after turning off auto-advance and sample-delay 
				// in hardware the assumption is that  sample should not take any real 
				// time in managed layer. As far as managed layer is concerned 
				// entering any time here is good. VM doesnt care. 
				// 
				// 
				switch (state.RunState)
				{
					case RunState.NoDevices:
						OnEvent(EventCode.DeviceStatusChanged, state);
						break;

					case RunState.Downloading:
						UpdateSampleStatus(state, SequenceRowStatus.Downloading);
						OnEvent(EventCode.SampleRunDelayStart, state);
						break;

					case RunState.PreSequenceOperatingState:
						OnEvent(EventCode.RunSequenceStarting, state);
						break;

					case RunState.DevicesPreparingToRerun:
					case RunState.DevicesReRunPreparing:
						UpdateSampleStatus(state, SequenceRowStatus.RePrepared);
						break;

					case RunState.RunPrepared:
						UpdateSampleStatus(state, SequenceRowStatus.Waiting);
						OnEvent(EventCode.RunPrepared, state);
						break;

					case RunState.DevicesReRunning:
						UpdateSampleStatus(state, SequenceRowStatus.ReRunning);
						OnEvent(EventCode.SampleReRunStarted, state);
						break;

					case RunState.DevicesRunning:
						UpdateSampleStatus(state, SequenceRowStatus.Running);
						OnEvent(EventCode.DevicesRunStart, state);
						// Starts the InstrumentError notification, first after 2 s and then every
						// 2 s, until RunCompleted in RunEventNotify calls Change(-1, -1).
						_timer.Change(2000, 2000);
						break;

					case RunState.AnalyticalProgramRunning:
					case RunState.AnalyticalProgramRunningPending:
						UpdateSampleStatus(state, SequenceRowStatus.DonePrepIncomplete);
						break;

					case RunState.DevicesRunFinished:
						UpdateSampleStatus(state, SequenceRowStatus.Done);
						OnEvent(EventCode.DevicesRunFinished, state);
						break;

					case RunState.None:
						break;
					case RunState.Error:
						break;
					case RunState.StopPending:
						break;
				}

				// Sent after every state change, including states with no case above.
				OnEvent(EventCode.DevicesChanged, null);
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, "XCaliburAcqServerEmulator.RunStateChanged", exception.Message);
			}
		}

		private void RunEventNotify(RunEventInfo runEventInfo)
		{
			try
			{
				bool isIsd = false;
				// messageBegin collects text across all failed devices or device states of one
				// event and is not reset between them.
				string messageBegin = string.Empty;
				IntelligentShutDownMode shutdownMode = ConfigInfo.IntelligentShutdownMode;

				switch (runEventInfo.RunEvent)
				{
					case RunEvent.DeviceModeChangeFailed:
					{
						foreach (string deviceName in runEventInfo.FailedDeviceNames)
						{
							// Falls back to the raw device name when the device is unknown or has
							// no description.
							string deviceDescription = deviceName;
							DeviceInfo deviceInfo = DeviceInfos[deviceName];
							if (null != deviceInfo)
							{
								if (!string.IsNullOrEmpty(deviceInfo.Description))
								{
									deviceDescription = deviceInfo.Description;
								}
							}
							messageBegin += string.Format
								(
								CultureInfo.CurrentCulture,
								Resources.ErrorChangeModeDisplayMessage,
								deviceDescription
								);
						}
						SendDisplayMessage(messageBegin, MessageType.Error, true);
						break;
					}

					case RunEvent.DeviceInitializeFailed:
					{
						foreach (string deviceName in runEventInfo.FailedDeviceNames)
						{
							string deviceDescription = deviceName;
							DeviceInfo deviceInfo = DeviceInfos[deviceName];
							if (null != deviceInfo)
							{
								if (!string.IsNullOrEmpty(deviceInfo.Description))
								{
									deviceDescription = deviceInfo.Description;
								}
							}
							messageBegin += string.Format
								(
								CultureInfo.CurrentCulture,
								Resources.ErrorDeviceInitializeDisplayMessage,
								deviceDescription
								);
						}
						SendDisplayMessage(messageBegin, MessageType.Error, true);
						break;
					}

					case RunEvent.DeviceStartRunFailed:
					{
						foreach (string deviceName in runEventInfo.FailedDeviceNames)
						{
							string deviceDescription = deviceName;
							DeviceInfo deviceInfo = DeviceInfos[deviceName];
							if (null != deviceInfo)
							{
								if (!string.IsNullOrEmpty(deviceInfo.Description))
								{
									deviceDescription = deviceInfo.Description;
								}
							}
							messageBegin += string.Format
								(
								CultureInfo.CurrentCulture,
								Resources.ErrorDeviceStartRunDisplayMessage,
								deviceDescription
								);
						}
						SendDisplayMessage(messageBegin, MessageType.Error, true);
						break;
					}

					case RunEvent.DeviceStopRunFailed:
					{
						foreach (string deviceName in runEventInfo.FailedDeviceNames)
						{
							string deviceDescription = deviceName;
							DeviceInfo deviceInfo = DeviceInfos[deviceName];
							if (null != deviceInfo)
							{
								if (!string.IsNullOrEmpty(deviceInfo.Description))
								{
									deviceDescription = deviceInfo.Description;
								}
							}
							messageBegin += string.Format
								(
								CultureInfo.CurrentCulture,
								Resources.ErrorDeviceStopRunDisplayMessage,
								deviceDescription
								);
						}
						SendDisplayMessage(messageBegin, MessageType.Error, true);
						break;
					}

					case RunEvent.DeviceFailed:
						{
							DeviceStatusInfo[] deviceStates = GetDeviceStatus();

							// One message is sent per device in Error. Because messageBegin is not
							// reset, each later message repeats the text for earlier devices. In
							// the Nothing mode the sequence is not paused.
							foreach (DeviceStatusInfo deviceState in deviceStates)
							{
								if (deviceState.Status == DeviceStatus.Error)
								{
									var shouldPause = false;
									switch (shutdownMode)
									{
										case IntelligentShutDownMode.PowerDown:
											messageBegin += string.Format
												(
												CultureInfo.CurrentCulture,
												Resources.ErrorDeviceErrorDisplayMessage,
												deviceState.Description
												);
											messageBegin += Resources.DevicesAreBeingTurnedOffDisplayMessage;
											shouldPause = true;
											break;
										case IntelligentShutDownMode.Stop:
											messageBegin += string.Format
												(
												CultureInfo.CurrentCulture,
												Resources.ErrorDeviceErrorDisplayMessage,
												deviceState.Description
												);
											messageBegin += Resources.DevicesAreBeingStoppedDisplayMessage;
											shouldPause = true;
											break;
										case IntelligentShutDownMode.Nothing:
											messageBegin += Resources.NoActionTakenDisplayMessage;
											break;
									}
									SendDisplayMessage(messageBegin, MessageType.Error, shouldPause);
								}
							}
							break;
						}

					case RunEvent.DeviceDetached:
						{
							DeviceStatusInfo[] deviceStates = GetDeviceStatus();

							foreach (DeviceStatusInfo deviceState in deviceStates)
							{
								// A detached device never pauses the sequence.
								if (deviceState.Status == DeviceStatus.Detached)
								{
									messageBegin += string.Format
										(
										CultureInfo.CurrentCulture,
										Resources.ErrorDeviceDetachedDisplayMessage,
										deviceState.Description
										);
									switch (shutdownMode)
									{
										case IntelligentShutDownMode.PowerDown:
											messageBegin += Resources.DevicesWillTurnOffDisplayMessage;
											break;
										case IntelligentShutDownMode.Stop:
											messageBegin += Resources.DevicesWillResetDisplayMessage;
											break;
										case IntelligentShutDownMode.Nothing:
											messageBegin += Resources.NoActionForDevicesDisplayMessage;
											break;
									}

									SendDisplayMessage(messageBegin, MessageType.Error, false);
								}
							}
							break;
						}

					case RunEvent.InvalidInjectionVolume:
						{
							SendDisplayMessage(Resources.ErrorInvalidInjectionVolumeDisplayMessage, MessageType.Error, false);
							break;
						}

					case RunEvent.InvalidVial:
						{
							SendDisplayMessage(Resources.ErrorInvalidVialDisplayMessage, MessageType.Error, false);
							break;
						}

					case RunEvent.NoDevices:
						{
							DeviceStatusInfo[] devices = GetDeviceStatus();
							// The no-devices message is shown only when the manager reports an
							// empty device list.
							if (devices.Length == 0)
							{
								SendDisplayMessage(Resources.ErrorNoValidDevicesDisplayMessage, MessageType.Error, true);
							}
							break;
						}

					case RunEvent.RawFileInvalid:
						{
							var sample = GetSample(runEventInfo.SequenceId, runEventInfo.SampleId);
							string filename = sample.RawFileNameFull;
							messageBegin = string.Format(CultureInfo.CurrentCulture, Resources.ErrorRawfileCreateDisplayMessage, filename);
							SendDisplayMessage(messageBegin, MessageType.Error, true);
							break;
						}

					case RunEvent.InstrumentMethodFileMissing:
						{
							string strInstrumentMessage = string.Empty;
							if (runEventInfo.InstrumentMessage != null)
							{
								// A message containing the marker has the marker removed and is
								// shown as the device's own text, without pausing. Otherwise a
								// fixed message is shown and the sequence pauses.
								if (runEventInfo.InstrumentMessage.Message.Contains("$$$123"))
								{
									isIsd = true;
									strInstrumentMessage = runEventInfo.InstrumentMessage.Message.Replace("$$$123", string.Empty);
								}
								else
								{
									strInstrumentMessage = runEventInfo.InstrumentMessage.Message;
								}
							}

							if (isIsd)
							{
								// The instrument text is appended once per failed device name, so
								// with two names it appears twice.
								foreach (string deviceName in runEventInfo.FailedDeviceNames)
								{
									if (null != messageBegin)
									{
										messageBegin += strInstrumentMessage;
									}
								}

								if (null != messageBegin)
								{
									SendDisplayMessage(messageBegin, MessageType.Error, false);
								}
							}
							else
							{
								SendDisplayMessage(Resources.ErrorMissingInstrumentMethod, MessageType.Error, true);
							}
							break;
						}

					case RunEvent.DeviceRunPrepareFailed:
						foreach (string deviceName in runEventInfo.FailedDeviceNames)
						{
							string deviceDescription = deviceName;
							DeviceInfo deviceInfo = DeviceInfos[deviceName];
							if (null != deviceInfo)
							{
								if (!string.IsNullOrEmpty(deviceInfo.Description))
								{
									deviceDescription = deviceInfo.Description;
								}
							}
							messageBegin += string.Format
								(
								CultureInfo.CurrentCulture,
								Resources.ErrorPrepareForRunDisplayMessage,
								deviceDescription
								);
						}
						SendDisplayMessage(messageBegin, MessageType.Error, true);
						break;

					case RunEvent.StoreSaveSampleMethodsFailed:
					{
						SendDisplayMessage(Resources.ErrorStoreMethodDisplayMessage, MessageType.Error, true);
						break;
					}

					case RunEvent.InvalidInstrumentMethod:
					// The names the run manager's method check raises for the same failure.
					case RunEvent.InstrumentMethodFail:
					case RunEvent.ProcessingMethodNotFound:
						{
							string strInstrumentMessage = string.Empty;
							if (runEventInfo.InstrumentMessage != null)
							{
								if (runEventInfo.InstrumentMessage.Message.Contains("$$$123"))
								{
									isIsd = true;
									strInstrumentMessage = runEventInfo.InstrumentMessage.Message.Replace("$$$123", string.Empty);
								}
								else
								{
									strInstrumentMessage = runEventInfo.InstrumentMessage.Message;
								}
							}

							// Without the marker, each failed device gets a formatted line with
							// its description and the instrument text. With the marker, the bare
							// instrument text is appended for each device. The sequence pauses
							// only when the marker is absent.
							foreach (string deviceName in runEventInfo.FailedDeviceNames)
							{
								if (false == isIsd)
								{
									string deviceDescription = deviceName;
									DeviceInfo deviceInfo = DeviceInfos[deviceName];
									if (null != deviceInfo)
									{
										if (!string.IsNullOrEmpty(deviceInfo.Description))
										{
											deviceDescription = deviceInfo.Description;
										}
									}
									messageBegin += string.Format
										(
										CultureInfo.CurrentCulture,
										Resources.ErrorInvalidMethodDisplayMessage,
										deviceDescription,
										strInstrumentMessage
										);
								}
								else
								{
									messageBegin += strInstrumentMessage;
								}
							}

							SendDisplayMessage(messageBegin, MessageType.Error, !isIsd);

							// The submitting client also hears it as a method check failure.
							SequenceInfo checkedSequence = GetSequenceInfo(runEventInfo.SequenceId);
							if (checkedSequence != null)
							{
								lock (_adapterNotificationQueue.SyncRoot)
								{
									_adapterNotificationQueue.Enqueue(new AdapterMonitorCheckFailMessage(0, messageBegin, checkedSequence.ClientGenericName,
										checkedSequence.ClientSpecificName, checkedSequence.ClientId, checkedSequence.SubmissionId, false, -1,
										string.Empty, checkedSequence.SequenceFileName, string.Empty, checkedSequence.ProcessingData));
								}
							}
							break;
						}

					case RunEvent.MethodCheckingCommunicationError:
						{
							if (runEventInfo.InstrumentMessage != null)
							{
								// Only the first failed device name is used, and at least one must
								// be present.
								SendDisplayMessage(runEventInfo.FailedDeviceNames[0], runEventInfo.InstrumentMessage);
							}
							break;
						}

					case RunEvent.SequenceAdded:
						{
							OnEvent(EventCode.SequenceCompletedAdded, runEventInfo);
							break;
						}

					case RunEvent.AcquisitionCancelled:
						{
							OnEvent(EventCode.RunSequenceAborted, runEventInfo);
							break;
						}

					// "Reset" used to be SampleStarted - ensure that all accunted for!
					case RunEvent.Reset:
						{
							OnEvent(EventCode.RunSampleStarted, runEventInfo);
							break;
						}

					case RunEvent.ControlDevicesStarted:
						{
							OnEvent(EventCode.ControlDevicesStarted, runEventInfo);
							break;
						}

					case RunEvent.RunCompleted:
						{
							_timer.Change(-1, -1); // cancel timer, no more javelling to worry about
							if (!runEventInfo.IsError)
							{
								OnEvent(EventCode.RunSampleFinished, runEventInfo);
							}
							else
							{
								OnEvent(EventCode.RunSampleFailed, runEventInfo);
							}
							break;
						}

					case RunEvent.DirectControl:
						{
							OnEvent(EventCode.RealManagerControlled, runEventInfo);
							break;
						}

					case RunEvent.DirectControlCancelled:
						{
							OnEvent(EventCode.RealManagerControlFinished, runEventInfo);
							break;
						}

					case RunEvent.DevicesStatusChanged:
						{
							OnEvent(EventCode.DevicesStatusChanged, runEventInfo);
							break;
						}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "XCaliburAcqServerEmulator.RunEventNotify",
								  exception.Message);
			}
		}

		/// <summary>
		/// Retrieves client information and enqueues messages for processing for an event reported from the Acquisition Server to a COM client.
		/// </summary>
		private void OnEvent(EventCode code, RunInfo runInfo)
		{
			try
			{
				// With no monitors registered, the event is dropped rather than kept for monitors
				// that register later.
				if (_asMonitors.Count == 0)
				{
					return;
				}

				//
				// Check the integrity of runInfo parameter.
				//
				// DevicesChanged: Only transmits event code
				// InstrumentError: Xcalibur.Manager sends the evetnt on timeout
				//
				switch (code)
				{
					// These codes carry client and row details and are queued only when runInfo is
					// given. With a null runInfo nothing is queued.
					case EventCode.RunSampleStarted:
					case EventCode.ControlDevicesStarted:
					case EventCode.SampleRunDelayStart:
					case EventCode.RunSequenceStarting:
					case EventCode.RunSampleFailed:
					case EventCode.SampleReRunStarted:
					case EventCode.DevicesRunStart:
					case EventCode.DevicesRunFinished:
					case EventCode.RunSampleFinished:
					case EventCode.SequenceCompletedAdded:
					case EventCode.RunSequenceAborted:
					case EventCode.RealManagerControlled:
					case EventCode.RealManagerControlFinished:
					case EventCode.DevicesStatusChanged:
						{
							SequenceInfo sequenceInfo = runInfo != null ? GetSequenceInfo(runInfo.SequenceId) : null;
							string clientGenericName;
							string clientSpecificName;
							int clientId;
							int submissionId;
							int rowNumber = -1;
							bool lastSampleInSequence = false;
							string sampleName = string.Empty;
							string sequenceName = string.Empty;
							string rawFileName = string.Empty;
							object runInfoObject = null;
							if (runInfo != null)
							{
								submissionId = GetSubmissionId(runInfo.SequenceId);
								// Client identity starts from the values SyncSequenceList saved
								// when a sequence left the list, used only when the submission id
								// matches. Otherwise the names are empty and the client id is -1.
								// A SequenceInfo still held here overrides all of them.
								clientGenericName = _submissionId == submissionId ? _clientGenericName : string.Empty;
								clientSpecificName = _submissionId == submissionId ? _clientSpecificName : string.Empty;
								clientId = _submissionId == submissionId ? _clientId : -1;
								//
								// This is currently never used on client side. Provide updated sld name for backwards compatibility
								//
								sequenceName = GetSequence(runInfo.SequenceId).AcquisitionParameters.WorkingSequenceFileName;
								if (sequenceInfo != null)
								{
									clientGenericName = sequenceInfo.ClientGenericName;
									clientSpecificName = sequenceInfo.ClientSpecificName;
									clientId = sequenceInfo.ClientId;
									runInfoObject = sequenceInfo.ProcessingData;
									if (runInfo.SampleId != Guid.Empty)
									{
										var sequence = GetSequence(runInfo.SequenceId);
										if (sequence != null && sequence.AcquisitionSamples.Contains(runInfo.SampleId))
										{
											var samples = sequence.AcquisitionSamples;
											var sample = samples[runInfo.SampleId];
											rowNumber = GetRowIndexForClients(sequenceInfo, sample.Id);
											// True when the sample is last in the sequence's
											// sample order, counting startup and shutdown rows.
											lastSampleInSequence = (samples.IndexOf(sample) == ((ICollection)samples).Count - 1);
											sampleName = sample.SampleName;
											rawFileName = sample.RawFileName;
										}
									}
								}

								AdapterMonitorEventMessage message =
									new AdapterMonitorEventMessage(code,
																   clientGenericName,
																   clientSpecificName,
																   clientId,
																   submissionId,
																   lastSampleInSequence,
																   rowNumber,
																   sampleName,
																   sequenceName,
																   rawFileName,
																   runInfoObject);

								lock (_adapterNotificationQueue.SyncRoot)
								{
									_adapterNotificationQueue.Enqueue(message);
								}
							}
							break;
						}

					default:
						{
							// Any other code is queued with only the code. The remaining fields
							// are null or 0.
							AdapterMonitorEventMessage message =
								new AdapterMonitorEventMessage(code,
															   null,
															   null,
															   0,
															   0,
															   false,
															   0,
															   null,
															   null,
															   null,
															   null);
							lock (_adapterNotificationQueue.SyncRoot)
							{
								_adapterNotificationQueue.Enqueue(message);
							}
							break;
						}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "XCaliburAcqServerEmulator.OnEvent",
								  exception.Message);
			}
		}

		/// <summary>
		/// Gets the row index per client++ callback protocol.
		/// </summary>
		/// 7/24/09 ACQ-89 Re-architect Sample Watcher to ensure that client cleanup thread is given opportunity to complete and shutdown
		///			The changes should accomodate client version vs. service version mismatch
		///			acq >= svc and acq=3.1.207-3.1.300 and svc>=3.1.322
		///			-if next row is a .im file row
		///       NB if current row is a .im file row important to ensure that second last row is used, not last row
		/// The implications on client side can be followed by searching for 'acq=3.1.207-3.1.300 and svc'
		private static int GetRowIndexForClients(SequenceInfo sequenceInfo,  Guid sampleId)
		{
			// When the sequence runs a startup method, the reported row is one lower than the row
			// index. The sample at index 3 is reported as 2, and a startup row at index 0 as -1.
			int rowIndex = sequenceInfo.SampleIdToRowIndex(sampleId);

			if (sequenceInfo.ShouldRunStartupMethod) // acq >= svc and acq=3.1.207-3.1.300 and svc>=3.1.322
			{
				// 
				// The reason of why we are handling startup method by adding -1 explicitly here 
				// is the assumption that this code branch is only required for old clients, 
				// 3.1.207-3.1.300, which require this extra work to be done for backward compatibility 
				// of old clients. As long as the Service version is 3.1.322 or above we require the  
				// client to backfill their view of row index by 1 when guess correctly this 
				// is a startup method being run.
                //
                // Single sample test looks as following and only convers StartUpMethod case:
                //
				rowIndex--;
                //===================
                // Caller      Sequence   Output to Client
                // Mgd   = Not Started:   Downloading + Running 
                // 207 => vs 1 samples => switch to blank ( App fails to match GetRow == rowIdx), vs 3 samples => conversely can work!?!
                // 300 => vs 1 samples => CANCELLED after StartUpMethod is quit instead of Done
                // 322 => vs 1 samples => Downloading + Done . vs 3 samples => correct output !!!

                // Caller Mngd =  Downloading :
                // 207 => vs 1 samples => stuck in Downloading
                // 322 => vs 1 samples => Done . vs 3 samples => running + done !!!
                // 
                // Caller Mngd =  Running :
                // 207 => vs 1 samples => stuck in Running with Sample Number = 2
                // 300 => vs 1 samples => CANCELLED after StartUpMethod is quit instead of Done
                // 322 => vs 1 samples => Done
				//

			}
			return rowIndex;
		}

		/// <summary>
		/// Sends a display message from the emulator to instrument/resource adapter and onto monitor/SCS/VM.
		/// </summary>
		private void SendDisplayMessage(string text, MessageType type, bool shouldPause)
		{
			try
			{
				string message = text;

				if (shouldPause)
				{
					//
					// According to the IDC Marketing & Product Management Requirements IPMA-003
					// specification: Upon receiving an instrument error, the instrument must go to
					// the paused state and not execute any further injections.
					//
					message += Resources.SequencePausedDisplayMessage;
					if (ConfigInfo.IntelligentShutdownMode == IntelligentShutDownMode.PowerDown)
					{
						message += Resources.TurnOnDevicesWhenResumeDisplayMessage;
					}

					// Pause is issued only when not already paused, so several errors in a row
					// send one pause.
					if (!IsPaused())
					{
						Pause();
					}
				}

				// The message is queued, not sent here. The notification thread delivers it on a
				// later tick.
				OnDisplayMessage(type,
								 false,
								 message,
								 Resources.EmulatatorAppTitle);
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "XCaliburAcqServerEmulator.SendDisplayMessage",
								  exception.Message);
			}
		}

		private void SendDisplayMessage(string deviceName, InstrumentMessage instrumentMessage)
		{
			Tracing.WriteLine(Tracing.Severity.Information, "AcqServer.SendDisplayMessage", 
				string.Format(CultureInfo.InvariantCulture, 
				"received message from device {0}: errorCode = {1}, message = {2}", 
				deviceName, instrumentMessage.ErrorCode, instrumentMessage.Message));

			try
			{
				// Unlike OnDisplayMessage, this keeps the instrument's error code, time and
				// sequence number. The title includes the device description when the device is
				// known.
				DeviceInfo deviceInfo = DeviceInfos[deviceName];

				string title = deviceInfo != null 
					? string.Format(CultureInfo.CurrentCulture, "{0} ({1})", Resources.EmulatatorAppTitle, deviceInfo.Description) 
					: Resources.EmulatatorAppTitle;

				int index = DeviceInfos.IndexOf(deviceName);
				AdapterMonitorDisplayMessage message = new AdapterMonitorDisplayMessage(instrumentMessage.IsInstrumentError,
																						instrumentMessage.Flags,
																						instrumentMessage.ErrorCode,
																						index,
																						MessageType.DeviceError,
																						instrumentMessage.SequenceNumber,
																						instrumentMessage.MessageTime,
																						instrumentMessage.Message,
																						title);
				lock (_adapterNotificationQueue.SyncRoot)
				{
					_adapterNotificationQueue.Enqueue(message);
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "XCaliburAcqServerEmulator.SendDisplayMessage",
								  exception.Message);
			}
		}

		/// <summary>
		/// Send a message from the emulator to instrument/resource adapter and onto monitor/SCS/VM.
		/// </summary>
		private void OnDisplayMessage(MessageType messageType,
									  bool isInstrumentError,
									  string messageText,
									  string title)
		{
			try
			{
				if (_asMonitors.Count == 0)
				{
					// With no monitors the message is dropped after a warning.
					Tracing.WriteLine(Tracing.Severity.Warning, "XCaliburAcqServerEmulator.OnDisplayMessage", "no monitors are registered");
					return;
				}

				// Environment.TickCount wraps to a negative value after about 24.9 days of system
				// uptime.
				int tickCount = Environment.TickCount;

				//
				// Ignore MessageTime on Display messages.
				//
				AdapterMonitorDisplayMessage message = new AdapterMonitorDisplayMessage(isInstrumentError,
																						0, // InstrumentError Flags
																						0, // code
																						0, // virdevId
																						messageType, // type
																						0,
																						tickCount,
																						messageText, // text
																						title);
				lock (_adapterNotificationQueue.SyncRoot)
				{
					_adapterNotificationQueue.Enqueue(message);
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "XCaliburAcqServerEmulator.OnDisplayMessage",
								  exception.Message);
			}
		}

		/// <summary>
		/// Called by the timer to send a display message to a COM client.
		/// </summary>
		private void OnDisplayMessage(AdapterMonitorDisplayMessage message)
		{
			//
			// Perform periodic monitor validation
			//
			CheckMonitors();

			lock (_asMonitors.SyncRoot)
			{
				IDictionaryEnumerator enumerator = _asMonitors.GetEnumerator();
				while (enumerator.MoveNext())
				{
					if (MonitorExists(enumerator.Key as string))
					{
						var server = enumerator.Value as IAcquisitionServerMonitor;
						try
						{
							Tracing.WriteLine(Tracing.Severity.Information, "AcqServer.OnDisplayMessage",
								"sending message: " + message.MessageText + " error code: " + message.ErrorCode + " virDeviceId: " + message.VirtualDeviceId);
							if (server != null)
							{
								lock (server)
								{
									if (string.Compare(server.Id, enumerator.Key as string, StringComparison.OrdinalIgnoreCase) == 0)
									{
										server.DisplayMessage(message);
									}
								}
							}
						}
						catch (Exception exception)
						{
							Tracing.WriteLine(Tracing.Severity.Error,
											  "IAcquisitionServer.OnDisplayMessage",
											  exception.Message);
						}
					}
				}
			}
		}
		#endregion

		#region Called by the timer to dispatch a COM client event
		/// <summary>
		/// Called by timer process to dispatch a remoting call to a monitoring COM client.
		/// </summary>
		private void OnEvent(AdapterMonitorEventMessage message)
		{
			//
			// Perform periodic monitor validation
			//
			CheckMonitors();

			lock (_asMonitors.SyncRoot)
			{
				// A synchronized Hashtable does not make enumeration thread-safe, so SyncRoot is
				// held for the whole pass, including the remote calls.
				IDictionaryEnumerator enumerator = _asMonitors.GetEnumerator();
				while (enumerator.MoveNext())
				{
					if (MonitorExists(enumerator.Key as string))
					{
						var server = enumerator.Value as IAcquisitionServerMonitor;
						try
						{
							if (server != null)
							{
								// Locking on the monitor object serializes the event, display and
								// method-check calls made to any one monitor.
								lock (server)
								{
									// Each monitor has its own event chain. PreviousEventId is the
									// EventId last sent to that monitor, or Guid.Empty for its
									// first event. The same message object is restamped for each
									// monitor just before its call. The new id is stored before
									// Event is called, so the chain still advances when the remote
									// call throws.
									if (string.Compare(server.Id, enumerator.Key as string, StringComparison.OrdinalIgnoreCase) == 0)
									{
										//
										// Update the special message.
										//
										if (!_lastEventIds.ContainsKey(server.Id))
										{
											//
											// No events dispatched, send initial event id
											//
											message.PreviousEventId = Guid.Empty;
											message.EventId = Guid.NewGuid();
											_lastEventIds.Add(server.Id, message.EventId);
										}
										else
										{
											//
											// Event is dispatched
											//
											message.PreviousEventId = _lastEventIds[server.Id];
											message.EventId = Guid.NewGuid();
											_lastEventIds[server.Id] = message.EventId;
										}

										//
										// Dispatch call via remoting
										//
										server.Event(message);

										Tracing.WriteLine(Tracing.Severity.Information,
														  "IAcquisitionServer.OnEvent",
														  message.Code.ToString());
									}
								}
							}
						}
						catch (Exception exception)
						{
							Tracing.WriteLine(Tracing.Severity.Error,
											  "IAcquisitionServer.OnEvent",
											  exception.Message);
						}
					}
				}
			}
		}

		/// <summary>
		/// Called by timer process to dispatch a remoting call to a monitoring COM client.
		/// </summary>
		private void OnMethodCheckFail(AdapterMonitorCheckFailMessage message)
		{
			//
			// Perform periodic monitor validation
			//
			CheckMonitors();

			lock (_asMonitors.SyncRoot)
			{
				IDictionaryEnumerator enumerator = _asMonitors.GetEnumerator();
				while (enumerator.MoveNext())
				{
					if (MonitorExists(enumerator.Key as string))
					{
						var server = enumerator.Value as IAcquisitionServerMonitor;
						try
						{
							if (server != null)
							{
								lock (server)
								{
									if (string.Compare(server.Id, enumerator.Key as string, StringComparison.OrdinalIgnoreCase) == 0)
									{
										//
										// Dispatch call via remoting
										//
										server.MethodCheckFail(message);
									}
								}
							}
						}
						catch (Exception exception)
						{
							Tracing.WriteLine(Tracing.Severity.Error,
											  "IAcquisitionServer.OnMethodCheckFail",
											  exception.Message);
						}
					}
				}
			}
		}
		#endregion

		#region IAcquisitionServer Members

		#region  methods
		/// <summary>
		/// Registers the monitor.
		/// </summary>
		void IAcquisitionServer.RegisterMonitor(IAcquisitionServerMonitor monitor)
		{
			try
			{
				//
				// Emulate IDataSystem behavior by assigning an unique ID to this monitor
				//
				if (string.IsNullOrEmpty(monitor.Id))
				{
					// The Guid string is the key in both _asMonitors and _monitorIds.
					// OnMonitorExit treats a file in ExitNotificationPath with this exact name as
					// the monitor's exit notice. Only a monitor without an Id is registered, so
					// registering the same object twice adds it once.
					var id = Guid.NewGuid().ToString();
					monitor.Id = id;
					monitor.ExitNotificationPath = _exitNotificationPath;
					_asMonitors.Add(id, monitor);
					_monitorIds.Add(id);
					//
					// Must save the updated monitor count.
					//
					ConfigInfo.XCaliburClientsCount = _monitorIds.Count;
					//
					// Since we are adding a monitored client (such as Xcalibur),
					// add 1 to the stop instrument stack count to disallow a critical 
					// instrument operation from running while we are still monitored.
					//
					DisallowInstrumentConfigurationToRun();
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.RegisterMonitor",
								  exception.Message);
			}
		}

		/// <summary>
		/// Unregisters the monitor.
		/// </summary>
		void IAcquisitionServer.UnregisterMonitor(IAcquisitionServerMonitor monitor)
		{
			// The emulator, manager, and platform merely assume that the client is gone.
			// When the emulator dies, the client hangs since the monitor interface is
			// still valid. The client will need to call this API in some upcoming version
			// of the platform. However, since the Xcalibur 3.0 unmanaged UI is used, no
			// provisions have been taken to call this API.
		}

		/// <summary>
		/// Determines whether the specified monitor's id is registered.
		/// </summary>
		bool IAcquisitionServer.IsMonitorRegistered(string id)
		{
			return MonitorExists(id);
		}

		private int GenerateClientId()
		{
			// lock(this) makes the read, increment and save step atomic against concurrent
			// callers. If saving the count fails, the id is still issued.
			lock (this)
			{
				int clientId = _nextClientId++;
				try
				{
					ConfigInfo.ClientCount = _nextClientId;
				}
				catch (Exception exception)
				{
					Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.GenerateClientId()", exception.Message);
				}
				return clientId;
			}
		}

		/// <summary>
		/// Generates a new unique client id.
		/// </summary>
		int IAcquisitionServer.GenerateNewClientId()
		{
			return GenerateClientId();
		}

		/// <summary>
		/// Submits the sequence.
		/// </summary>
		int IAcquisitionServer.SubmitSequence(
			int clientId,
			string clientGenericName,
			string clientSpecificName,
			string userName,
			string sequenceFileName,
			int startRowNumber,
			int stopRowNumber,
			bool hasPriority,
			bool shouldStartWhenReady,
			string startUpIm,
			string shutDownIm,
			string preAcquisitionProgramCommand,
			string postAcquisitionProgramCommand,
			bool shouldSynchronouslyRunPre,
			bool shouldSynchronouslyRunPost,
			string[] deviceDescriptions,
			string startDeviceDescription,
			DeviceOperatingMode postSequenceOperatingState,
			object dataProcessing)
		{
			try
			{
                // Submit() interface no longer supports Buffer Mode
				int submissionId = 1;

                // The manager assigns the real submission id through the ref parameter, and 1 is
                // only the starting value. The SequenceInfo is given the assigned id after a
                // successful submit.
                SequenceInfo info = new SequenceInfo(
                    clientId, submissionId,
                    clientGenericName,
                    clientSpecificName,
                    userName,
                    sequenceFileName,
                    startRow: startRowNumber,
                    stopRow: stopRowNumber,
                    hasPriority: hasPriority,
                    shouldStartWhenReady: shouldStartWhenReady,
                    startUpIm: startUpIm,
                    shutDownIm: shutDownIm,
                    preAcquisitionProgramCommand: preAcquisitionProgramCommand,
                    postAcquisitionProgramCommand: postAcquisitionProgramCommand,
                    shouldSynchronouslyRunPre: shouldSynchronouslyRunPre,
                    shouldSynchronouslyRunPost: shouldSynchronouslyRunPost,
                    deviceDescriptions: deviceDescriptions,
                    startDeviceDescription: startDeviceDescription,
                    postSequenceOperatingState: postSequenceOperatingState,
                    dataProcessing: dataProcessing);

                int startDeviceIndex;

                AcquisitionSequence sequence = CreateSequence(
                    info,
                    userName,
                    sequenceFileName,
                    startRowNumber,
                    stopRowNumber,
                    shouldStartWhenReady,
                    startUpIm,
                    shutDownIm,
                    preAcquisitionProgramCommand,
                    postAcquisitionProgramCommand,
                    shouldSynchronouslyRunPre,
                    shouldSynchronouslyRunPost,
                    GetDeviceNamesFromDescriptions(deviceDescriptions, startDeviceDescription, out startDeviceIndex),
                    startDeviceIndex,
                    postSequenceOperatingState,
                    string.Empty);

                // Return codes: -4 when the sequence could not be loaded or an exception occurred,
                // -3 when the manager rejected the submission, otherwise the submission id.
                if (null == sequence)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.GenerateNewClientId", "sequence = null, return code = -4");
                    return -4;
                }

                // The entry is added before submitting. SyncSequenceList only builds entries for
                // ids it does not already hold, so this client-supplied SequenceInfo is kept
                // rather than replaced by one rebuilt from manager data. It is removed again if
                // the submission fails.
                _lockSequences.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    lock (_sequences)
                    {
                        _sequences.Add(sequence.Id, info);
                    }
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.GenerateNewClientId", exception.Message);
                }
                finally
                {
                    _lockSequences.ReleaseWriterLock();
                }

                if (!SubmitSequence(ref submissionId, sequence, hasPriority, null, null))
                {
                    lock (_sequences)
                    {
                        _sequences.Remove(sequence.Id);
                    }

                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.GenerateNewClientId", "submission failed, return code = -3");
                    return -3;
                }

                info.WorkingSequenceFileName = sequence.AcquisitionParameters.WorkingSequenceFileName;
                info.SubmissionId = submissionId;

                return submissionId;

            }
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.IAcquisitionServer.SubmitSequence",
								  exception.Message);
			}
			Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.GenerateNewClientId", "submission failed, return code = -4");
			return -4;
		}

		/// <summary>
		/// Sends the analysis command.
		/// </summary>
		bool IAcquisitionServer.SendAnalysisCommand(Command command)
		{
			bool result = true;
			switch (command)
			{
				case Command.StartRun:
					result = StartRun();
					break;
				case Command.StopRun:
					result = StopRun();
					break;
				case Command.Pause:
					Pause();
					break;
				case Command.Resume:
					Resume();
					break;
			}

			return result;
		}

		/// <summary>
		/// Changes the devices operating mode.
		/// </summary>
		bool IAcquisitionServer.ChangeDevicesOperatingMode(DeviceOperatingMode operatingMode)
		{
			SetDeviceOperatingMode(operatingMode);
			return true;
		}

		/// <summary>
		/// Changes the devices operating mode by device name.
		/// </summary>
		bool IAcquisitionServer.ChangeOperatingModeByName(DeviceOperatingMode operatingMode, string deviceName)
		{
			try
			{
				int deviceIndex;
				// The parameter is looked up as a description. An unknown one is passed on as an
				// empty device name. The result is true even when the call throws.
				string[] names = GetDeviceNamesFromDescriptions(new[] { deviceName }, null, out deviceIndex);
				SetDeviceOperatingMode(names[0], operatingMode);
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.ChangeOperatingModeByName(DeviceOperatingMode)",
								  exception.Message);
			}
			return true;
		}

		/// <summary>
		/// Changes the devices operating mode by device type.
		/// </summary>
		bool IAcquisitionServer.ChangeOperatingModeByType(DeviceOperatingMode operatingMode, DeviceType deviceType)
		{
			try
			{
				SetDeviceOperatingMode(deviceType, operatingMode);
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error, 
					"IAcquisitionServer.ChangeOperatingModeByName(DeviceOperatingModeIAcquisitionServer.ChangeOperatingModeByType(DeviceOperatingMode, DeviceType)", exception.Message);
			}
			return true;
		}

		/// <summary>
		/// Gets the list of submitted sequences.
		/// </summary>
		bool IAcquisitionServer.GetSetupStructData(out object[,] setups)
		{
			bool success = false;
			setups = null;
			try
			{
				var sequencesList = new List<SequenceInfo>();
				Guid[] sequenceIds = GetSequenceList();
				if (sequenceIds != null)
				{
					for (int i = 0; i < sequenceIds.Length; i++)
					{
						Guid sequenceId = sequenceIds[i];
						// Only sequences both listed by the manager and held here are returned, in
						// the manager's order.
						if (_sequences.ContainsKey(sequenceId))
						{
							sequencesList.Add(_sequences[sequenceId]);
						}
					}
				}
				setups = CreateSetupsArray(sequencesList);
				success = true;
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.GetSetupStructData(out object[,])",
								  exception.Message);
			}
			return success;
		}

		/// <summary>
		/// Sets the setup data.
		/// </summary>
		/// <remarks>Only called by Xcalibur.External to remove unwanted rows in pre-submitted sequences.
		/// Such a removal might break the sequence since it could leave the submitted sequence data in
		/// a state thawt does not match the current hardware state.
		/// </remarks>
		bool IAcquisitionServer.SetSetupStructData(object[,] setupStructData)
		{
			bool result = false;

			try
			{
				Tracing.WriteLine(Tracing.Severity.Information, "IAcquisitionServer.SetSetupStructData(object[,])", "Step1");
				var sequenceInfos = CreateSequenceInfosFromSetupArray(setupStructData);
				Tracing.WriteLine(Tracing.Severity.Information, "IAcquisitionServer.SetSetupStructData(object[,])", "Step2");

				foreach (SequenceInfo sequenceInfo in sequenceInfos)
				{
					// If any working sequence file is missing, the call reports success and
					// changes nothing.
					if (!File.Exists(sequenceInfo.WorkingSequenceFileName))
					{
						return true;
					}
				}

				result = UpdateSequences(sequenceInfos, false);
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.SetSetupStructData(object[,])",
								  exception.Message);
			}
			return result;
		}

		/// <summary>
		/// Sets the setup data.
		/// </summary>
		bool IAcquisitionServer.SetSetupStructData2(object[,] setupStructData)
		{
			bool result = false;
			try
			{
				Tracing.WriteLine(Tracing.Severity.Information, "IAcquisitionServer.SetSetupStructData2(object[,])", "Step1");
				var sequenceInfos = CreateSequenceInfosFromSetupArray(setupStructData);
				Tracing.WriteLine(Tracing.Severity.Information, "IAcquisitionServer.SetSetupStructData2(object[,])", "Step1");
				result = UpdateSequences(sequenceInfos, true);
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.SetSetupStructData2(object[,])",
								  exception.Message);
			}
			return result;
		}

		/// <summary>
		/// Mangles the name of the raw file.
		/// </summary>
		string IAcquisitionServer.MangledRawFileName
		{
			get
			{
				string filename = string.Empty;

				try
				{
					RunStateInfo state = GetRunStateInfo();
					AcquisitionSample sample = null;
					if (state.SequenceId != Guid.Empty && state.SampleId != Guid.Empty)
					{
						sample = GetSample(state.SequenceId, state.SampleId);
					}
					filename = sample != null ? sample.RawFileNameFull : string.Empty;
				}
				catch (Exception exception)
				{
					Tracing.WriteLine(Tracing.Severity.Error,
									  "IAcquisitionServer.MangledRawFileName",
									  exception.Message);
				}

				return filename;
			}
		}

		/// <summary>
		/// Gets the run status string for use by IAcqServer COM. The 
		/// underlying IDataModel *is* smarter and can report multiple text.
		/// </summary>
		string IAcquisitionServer.RunManagerStatusFromCom
		{
			get
			{
				RunStateInfo state = GetRunStateInfo();

				switch (state.RunState)
				{
					//Real.Runtime.RunState.Error
					case RunState.Error:
						// A RunStateAlias from the manager always takes precedence over the fixed
						// text below.
						return (state.RunStateAlias ?? "Error");

					//Real.Runtime.RunState.Idle
					case RunState.NoDevices:
						return (state.RunStateAlias ?? "No Devices");

					//Real.Runtime.RunState.DevicesChecking
					//Real.Runtime.RunState.DevicesInializing
					case RunState.HardwareChecking:
					case RunState.DevicesStarting:
						return (state.RunStateAlias ?? "Check Devices");

					//Real.Runtime.RunState.ReadyToDownload
					case RunState.ReadyToDownload:
						return (state.RunStateAlias ?? "Ready To Download");

					//Real.Runtime.RunState.WaitingForBarcode
					//Real.Runtime.RunState.ContactClosureWaiting 
					//Real.Runtime.RunState.WaitingForToBecomeReady
					case RunState.WaitingForBarcode:
					case RunState.ArmWaiting:
					case RunState.DevicesPreRunPreparing:
						return (state.RunStateAlias ?? "Waiting for barcode");

					//Real.Runtime.RunState.Downloading
					case RunState.Downloading:
						return (state.RunStateAlias ?? "Downloading");

					//Real.Runtime.RunState.PreSequenceOperatingState
					case RunState.PreSequenceOperatingState:
						return (state.RunStateAlias ?? "Devices Are Getting Ready");

					//Real.Runtime.RunState.DevicesPrePreparing
					//Real.Runtime.RunState.DevicesPreRunPreparing
					case RunState.DevicesPreparingToRerun:
					case RunState.DevicesReRunPreparing:
						return (state.RunStateAlias ?? "Pre Acquisition Program Running");

					//Real.Runtime.RunState.WaitingForRunDevicesReady
					case RunState.RunPrepared:
						return (state.RunStateAlias ?? "Ready");

					//Real.Runtime.RunState.ContactClosureWaiting
					//Real.Runtime.RunState.ContactClosureStarted
					case RunState.ControlDevicesStarted:
						return (state.RunStateAlias ?? "Contact Closure Devices Started");

					//Real.Runtime.RunState.DevicesReRunning
					case RunState.DevicesReRunning:
						return (state.RunStateAlias ?? "Control Device Started");

					//Real.Runtime.RunState.Running
					case RunState.DevicesRunning:
						return (state.RunStateAlias ?? "Acquiring");

					//Real.Runtime.RunState.PostSequenceOperatingState
					case RunState.PostSequenceOperatingState:
                        if (state.RunStateAlias != null)
                        {
                            return state.RunStateAlias;
                        }
                        
                        // In IQLXMS workflow, OPERATING STATE is coupled with the samples, which should be reflected here.
                        AcquisitionSample sample = GetSample(state.SequenceId, state.SampleId);
                        if (sample != null)
                        { 
                            if (sample.IsStartUpMethod)
                            {
                                return "Startup Method Running";
                            }
                            if (sample.IsShutDownMethod)
                            {
                                return "Shutdown Method Running";
                            }
                        }

                        return "Downloading";

					//Real.Runtime.RunState.AnalyticalProgramRunning
					//Real.Runtime.RunState.AnalyticalProgramRunningPending
					case RunState.AnalyticalProgramRunning:
					case RunState.AnalyticalProgramRunningPending:
						return (state.RunStateAlias ?? "Post Acquisition Program Running");

					//Real.Runtime.RunState.Waiting
					//Real.Runtime.RunState.WaitingForDevicesRunning
					case RunState.RunCompleted:
					case RunState.DevicesRunFinished:
						return (state.RunStateAlias ?? "Waiting For Devices");

					//Real.Runtime.RunState.Stopping
					case RunState.StopPending:
						return (state.RunStateAlias ?? "Devices Stopping");

					default:
						// Unlisted states give an empty string.
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the sequence queue is paused.
		/// </summary>
		bool IAcquisitionServer.IsSequenceQueuePaused
		{
			get { return IsPaused(); }
		}

		/// <summary>
		/// Gets the device descriptions.
		/// </summary>
		void IAcquisitionServer.GetDeviceNames(out string[] deviceNames)
		{
			try
			{
				InstrumentInfo info = GetInstrumentInfo();
				deviceNames = info.GetDeviceDescriptions();
			}
			catch (Exception exception)
			{
				deviceNames = null;
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.GetDeviceNames(out string[])",
								  exception.Message);
			}
		}

		/// <summary>
		/// Gets the device status info.
		/// </summary>
		bool IAcquisitionServer.GetDeviceStatuses(out object[,] deviceStatuses)
		{
			bool success = false;
			try
			{
				DeviceStatusInfo[] statuses = GetDeviceStatus();

				// The array is laid out as [field, device]: row 0 holds the description, row 1 the
				// status text, row 2 the numeric status.
				deviceStatuses = new object[3, statuses.Length];
				for (int i = 0; i < statuses.Length; i++)
				{
					int index = (int) statuses[i].Status;
					deviceStatuses[0, i] = statuses[i].Description;
					// DeviceStatusText is indexed by the numeric DeviceStatus value, so its order
					// must follow that enum. A value of 17 or more throws, and the call then
					// returns false with deviceStatuses null.
					deviceStatuses[1, i] = DeviceStatusText[index];
					deviceStatuses[2, i] = index;
				}

				success = true;
			}
			catch (Exception exception)
			{
				deviceStatuses = null;
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.GetDeviceStatuses(out object[,])",
								  exception.Message);
			}

			return success;
		}

		/// <summary>
		/// Gets the device info for all devices in the InstrumentInfo object.
		/// </summary>
		void IAcquisitionServer.GetDeviceInfoArray(out object[,] deviceInfoArray)
		{
			InstrumentInfo instrumentInfo;
			try
			{
				instrumentInfo = GetInstrumentInfo();
			}
			catch (Exception exception)
			{
				// If instrument info cannot be read, the result is an empty 0 x 0 array.
				deviceInfoArray = new object[0, 0];
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.GetDeviceInfoArray(out object[,])",
								  exception.Message);
				return;
			}

			// Fifteen fields per device, in the same order GetThisDeviceInfo uses. Null strings
			// become empty, and field 14 is the DeviceType as an int.
			deviceInfoArray = new object[instrumentInfo.DeviceInfo.Count, 15];

			for (int index = 0; index < instrumentInfo.DeviceInfo.Count; index++)
			{
				var info = new DeviceConfigInfo(instrumentInfo.DeviceInfo[index].Name);

				deviceInfoArray[index, 0] = NonNull(info.UIProgId);
				deviceInfoArray[index, 1] = NonNull(info.ConfigUIProgId);
				deviceInfoArray[index, 2] = NonNull(info.StatusProgId);
				deviceInfoArray[index, 3] = NonNull(info.VirtualDeviceProgId);
				deviceInfoArray[index, 4] = NonNull(info.Description);
				deviceInfoArray[index, 5] = NonNull(info.Name);
				deviceInfoArray[index, 6] = NonNull(info.RequiredDevice);
				deviceInfoArray[index, 7] = NonNull(info.HelpFileName);
				deviceInfoArray[index, 8] = NonNull(info.HelpFileLabel);
				deviceInfoArray[index, 9] = NonNull(info.TuneHelpFileName);
				deviceInfoArray[index, 10] = NonNull(info.TuneHelpFileLabel);
				deviceInfoArray[index, 11] = NonNull(info.DirectControlProgId);
				deviceInfoArray[index, 12] = NonNull(info.Version);
				deviceInfoArray[index, 13] = NonNull(info.XcaliburVersion);
				deviceInfoArray[index, 14] = (int)info.DeviceType;
			}

			// Reordered for column-major readers, as described in ConvolveArray.
			ConvolveArray(ref deviceInfoArray);
		}

		/// <summary>
		/// Gets the device info for the specified device name.
		/// </summary>
		bool IAcquisitionServer.GetThisDeviceInfo(out object[] deviceInfoArray, string deviceShortName)
		{
			bool success = false;

			try
			{
				var info = new DeviceConfigInfo(deviceShortName);
				deviceInfoArray = new object[15];
				deviceInfoArray[0] = NonNull(info.UIProgId);
				deviceInfoArray[1] = NonNull(info.ConfigUIProgId);
				deviceInfoArray[2] = NonNull(info.StatusProgId);
				deviceInfoArray[3] = NonNull(info.VirtualDeviceProgId);
				deviceInfoArray[4] = NonNull(info.Description);
				deviceInfoArray[5] = NonNull(info.Name);
				deviceInfoArray[6] = NonNull(info.RequiredDevice);
				deviceInfoArray[7] = NonNull(info.HelpFileName);
				deviceInfoArray[8] = NonNull(info.HelpFileLabel);
				deviceInfoArray[9] = NonNull(info.TuneHelpFileName);
				deviceInfoArray[10] = NonNull(info.TuneHelpFileLabel);
				deviceInfoArray[11] = NonNull(info.DirectControlProgId);
				deviceInfoArray[12] = NonNull(info.Version);
				deviceInfoArray[13] = NonNull(info.XcaliburVersion);
				deviceInfoArray[14] = (int) info.DeviceType;
				success = true;
			}
			catch (Exception exception)
			{
				deviceInfoArray = null;
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.GetThisDeviceInfo(out object[], string)",
								  exception.Message);
			}

			return success;
		}

		/// <summary>
		/// Gets the devices by type.
		/// </summary>
		void IAcquisitionServer.GetDevicesByType(DeviceType deviceType, out string[] configuredDeviceNames)
		{
			try
			{
				InstrumentInfo info = GetInstrumentInfo();
				var list = new List<string>();
				foreach (DeviceInfo deviceInfo in info.DeviceInfo)
				{
					// DeviceType.All returns every configured device.
					if (deviceType == DeviceType.All || deviceType == deviceInfo.DeviceType)
					{
						list.Add(deviceInfo.Name);
					}
				}
				configuredDeviceNames = list.ToArray();
			}
			catch (Exception exception)
			{
				configuredDeviceNames = null;
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.GetDevicesByType(DeviceType, out string[])",
								  exception.Message);
			}
		}

		/// <summary>
		/// Gets a status snapshot.
		/// </summary>
		void IAcquisitionServer.GetStatusSnapshot(out string sequenceName, out short sequenceRow, bool isOriginalNumber, out string instrumentMethodName, out string rawFileName)
		{
			sequenceName = string.Empty;
			instrumentMethodName = string.Empty;
			rawFileName = string.Empty;
			// These defaults are returned when there is no active sequence or SequenceInfo, or
			// when the sample is not in the sequence: empty strings and row -1.
			sequenceRow = -1;

			try
			{
				RunStateInfo state = GetRunStateInfo();
				AcquisitionSequence sequence = null;
				if (state.SequenceId != Guid.Empty)
				{
					sequence = GetSequence(state.SequenceId);
				}

				if (sequence != null)
				{
					SequenceInfo sequenceInfo = GetSequenceInfo(sequence.Id);
					if (sequenceInfo != null)
					{
						sequenceName = sequenceInfo.WorkingSequenceFileName;

						if (sequence.AcquisitionSamples.Contains(state.SampleId))
						{
							AcquisitionSample sample = sequence.AcquisitionSamples[state.SampleId];
							
							instrumentMethodName = sample.InstrumentMethodFileName;
							rawFileName = sample.RawFileNameFull;
							// The row is cast to short, and isOriginalNumber adds 1. With a
							// startup method, index 3 is reported as 2, or 3 with
							// isOriginalNumber. Without one it is reported as 3, or 4.
							sequenceRow = (short)GetRowIndexForClients(sequenceInfo, sample.Id);
							// 
							// Per the COM API, if users want row based on submission order make small adjustment 
							// in case startup or shutdown rows are part of underlying sequence (.sld)
							// 
							if (isOriginalNumber)
							{
								sequenceRow++;
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.GetStatusSnapshot",
								  exception.Message);
			}
		}

		/// <summary>
		/// Submits the sequence with compliance data.
		/// </summary>
		int IAcquisitionServer.SubmitSequenceWithComplianceData(
			int clientId,
			string clientGenericName,
			string clientSpecificName,
			string userName,
			string sequenceFileName,
			int startRowNumber,
			int stopRowNumber,
			bool isPriority,
			bool shouldStartWhenReady,
			string startupIm,
			string shutdownIm,
			string preAcquisitionProgramCommand,
			string postAcquisitionProgramCommand,
			bool shouldSynchronouslyRunPre,
			bool shouldSynchronouslyRunPost,
			string[] deviceDescriptions,
			string startDeviceDescription,
			DeviceOperatingMode postSequenceOperatingState,
			object processingData,
			string userFullName,
			string computerName,
			string applicationName,
			string datasetName,
			string comment,
			string logonName,
			string complianceDatabaseFileName)
		{
			try
			{
                // Submit() interface no longer supports Buffer Mode
				int submissionId = 1;

				// The compliance audit data goes to the manager with the submission. It is not
				// stored in the SequenceInfo.
				var cfrInfo = new CfrAuditData(logonName,
											   userFullName,
											   computerName,
											   applicationName,
											   datasetName,
											   comment,
											   complianceDatabaseFileName);

				var info = new SequenceInfo(
					clientId,
					submissionId,
					clientGenericName,
					clientSpecificName,
					userName,
					sequenceFileName,
					startRowNumber,
					stopRowNumber,
					isPriority,
					shouldStartWhenReady,
					startupIm,
					shutdownIm,
					preAcquisitionProgramCommand,
					postAcquisitionProgramCommand,
					shouldSynchronouslyRunPre,
					shouldSynchronouslyRunPost,
					deviceDescriptions,
					startDeviceDescription,
					postSequenceOperatingState,
					processingData);

				int startDeviceIndex;
				AcquisitionSequence sequence = CreateSequence(
					info,
					userName,
					sequenceFileName,
					startRowNumber,
					stopRowNumber,
					shouldStartWhenReady,
					startupIm,
					shutdownIm,
					preAcquisitionProgramCommand,
					postAcquisitionProgramCommand,
					shouldSynchronouslyRunPre,
					shouldSynchronouslyRunPost,
					GetDeviceNamesFromDescriptions(deviceDescriptions, startDeviceDescription, out startDeviceIndex),
					startDeviceIndex,
					postSequenceOperatingState,
					string.Empty);

				// Same return codes as SubmitSequence: -4 for a load failure or exception, -3 for
				// a rejected submission.
				if (null == sequence)
				{
					Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithComplianceData", "sequence = null, return code = -4");
					return -4;
				}

				// Added before submitting for the same reason as in SubmitSequence, and removed
				// again on failure.
				_lockSequences.AcquireWriterLock(Timeout.Infinite);
				try
				{
					lock (_sequences)
					{
						_sequences.Add(sequence.Id, info);
					}
				}
				catch (Exception exception)
				{
					Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithComplianceData", exception.Message);
				}
				finally
				{
					_lockSequences.ReleaseWriterLock();
				}

				if (!SubmitSequence(ref submissionId, sequence, isPriority, cfrInfo, null))
				{
					lock (_sequences)
					{
						_sequences.Remove(sequence.Id);
					}

					Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithComplianceData", "submission failed, return code = -3");
					return -3;
				}

				info.WorkingSequenceFileName = sequence.AcquisitionParameters.WorkingSequenceFileName;
				info.SubmissionId = submissionId;
				return submissionId;
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.SubmitSequenceWithComplianceData",
								  exception.Message);
			}
			Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithComplianceData", "submission failed, return code = -4");
			return -4;
		}

		/// <summary>
		/// Submits the sequence with compliance data with final destination folder.
		/// </summary>
		int IAcquisitionServer.SubmitSequenceWithComplianceDataWithFinalDestinationFolder(
			int clientId,
			string clientGenericName,
			string clientSpecificName,
			string userName,
			string sequenceFileName,
			int startRowNumber,
			int stopRowNumber,
			bool isPriority,
			bool shouldStartWhenReady,
			string startupIm,
			string shutdownIm,
			string preAcquisitionProgram,
			string postAcquisitionProgram,
			bool shouldSynchronouslyRunPre,
			bool shouldSynchronouslyRunPost,
			string[] deviceDescriptions,
			string startDeviceDescription,
			DeviceOperatingMode postSequenceOperatingState,
			object processingData,
			string userFullName,
			string computerName,
			string applicationName,
			string datasetName,
			string comment,
			string logonName,
			string complianceDatabaseFileName,
			string finalDestinationFolder,
			int processId)
		{
			try
			{
                // Submit() interface no longer supports Buffer Mode
				int submissionId = 1;

				var cfrInfo = new CfrAuditData(logonName,
											   userFullName,
											   computerName,
											   applicationName,
											   datasetName,
											   comment,
											   complianceDatabaseFileName);

				var info = new SequenceInfo(
					clientId,
					submissionId,
					clientGenericName,
					clientSpecificName,
					userName,
					sequenceFileName,
					startRowNumber,
					stopRowNumber,
					isPriority,
					shouldStartWhenReady,
					startupIm,
					shutdownIm,
					preAcquisitionProgram,
					postAcquisitionProgram,
					shouldSynchronouslyRunPre,
					shouldSynchronouslyRunPost,
					deviceDescriptions,
					startDeviceDescription,
					postSequenceOperatingState,
					processingData);

				int startDeviceIndex;
				AcquisitionSequence sequence = CreateSequence(
					info,
					userName,
					sequenceFileName,
					startRowNumber,
					stopRowNumber,
					shouldStartWhenReady,
					startupIm,
					shutdownIm,
					preAcquisitionProgram,
					postAcquisitionProgram,
					shouldSynchronouslyRunPre,
					shouldSynchronouslyRunPost,
					GetDeviceNamesFromDescriptions(deviceDescriptions, startDeviceDescription, out startDeviceIndex),
					startDeviceIndex,
					postSequenceOperatingState,
					finalDestinationFolder);

				// Same return codes as SubmitSequence: -4 for a load failure or exception, -3 for
				// a rejected submission.
				if (null == sequence)
				{
					Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithComplianceDataWithFinalDestinationFolder", "sequence = null, return code = -4");
					return -4;
				}

				_lockSequences.AcquireWriterLock(Timeout.Infinite);
				try
				{
					lock (_sequences)
					{
						_sequences.Add(sequence.Id, info);
					}
				}
				finally
				{
					_lockSequences.ReleaseWriterLock();
				}

				if (!SubmitSequence(ref submissionId, sequence, isPriority, cfrInfo, null))
				{
					lock (_sequences)
					{
						_sequences.Remove(sequence.Id);
					}

					Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithComplianceDataWithFinalDestinationFolder", "submission failed, return code = -3");
					return -3;
				}

				info.WorkingSequenceFileName = sequence.AcquisitionParameters.WorkingSequenceFileName;
				info.SubmissionId = submissionId;
				return submissionId;
			}
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.SubmitSequenceWithComplianceDataWithFinalDestinationFolder",
								  exception.Message);
			}
			Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithComplianceDataWithFinalDestinationFolder", "submission failed, return code = -4");
			return -4;
		}

		/// <summary>
		/// Submits a sequence with final destination folder.
		/// </summary>
		int IAcquisitionServer.SubmitSequenceWithFinalDestinationFolder(
			int clientId,
			string clientGenericName,
			string clientSpecificName,
			string userName,
			string sequenceFileName,
			int startRowNumber,
			int stopRowNumber,
			bool hasPriority,
			bool shouldStartWhenReady,
			string startUpIm,
			string shutDownIm,
			string preAcquisitionProgramCommand,
			string postAcquisitionProgramCommand,
			bool shouldSynchronouslyRunPre,
			bool shouldSynchronouslyRunPost,
			string[] deviceDescriptions,
			string startDeviceDescription,
			DeviceOperatingMode postSequenceOperatingState,
			object dataProcessing,
			string finalDestinationFolder,
			int processId)
		{
			try
			{
                // Submit() interface no longer supports Buffer Mode
				int submissionId = 1;

                var info = new SequenceInfo(
                    clientId,
                    submissionId,
                    clientGenericName,
                    clientSpecificName,
                    userName,
                    sequenceFileName,
                    startRowNumber,
                    stopRowNumber,
                    hasPriority,
                    shouldStartWhenReady,
                    startUpIm,
                    shutDownIm,
                    preAcquisitionProgramCommand,
                    postAcquisitionProgramCommand,
                    shouldSynchronouslyRunPre,
                    shouldSynchronouslyRunPost,
                    deviceDescriptions,
                    startDeviceDescription,
                    postSequenceOperatingState,
                    dataProcessing);

                int startDeviceIndex;

                AcquisitionSequence sequence = CreateSequence(
                    info,
                    userName,
                    sequenceFileName,
                    startRowNumber,
                    stopRowNumber,
                    shouldStartWhenReady,
                    startUpIm,
                    shutDownIm,
                    preAcquisitionProgramCommand,
                    postAcquisitionProgramCommand,
                    shouldSynchronouslyRunPre,
                    shouldSynchronouslyRunPost,
                    GetDeviceNamesFromDescriptions(deviceDescriptions, startDeviceDescription, out startDeviceIndex),
                    startDeviceIndex,
                    postSequenceOperatingState,
                    finalDestinationFolder);

                // Same return codes as SubmitSequence: -4 for a load failure or exception, -3 for
                // a rejected submission.
                if (null == sequence)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithFinalDestinationFolder", "sequence = null, return code = -4");
                    return -4;
                }

                _lockSequences.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    lock (_sequences)
                    {
                        _sequences.Add(sequence.Id, info);
                    }
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithFinalDestinationFolder", exception.Message);
                }
                finally
                {
                    _lockSequences.ReleaseWriterLock();
                }

                if (!SubmitSequence(ref submissionId, sequence, hasPriority, null, null))
                {
                    lock (_sequences)
                    {
                        _sequences.Remove(sequence.Id);
                    }

                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithFinalDestinationFolder", "submission failed, return code = -3");
                    return -3;
                }

                info.WorkingSequenceFileName = sequence.AcquisitionParameters.WorkingSequenceFileName;
                info.SubmissionId = submissionId;
                return submissionId;
            }
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.SubmitSequenceWithFinalDestinationFolder",
								  exception.Message);
			}
			Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithFinalDestinationFolder", "submission failed, return code = -4");
			return -4;
		}

		/// <summary>
		/// Gets the next submission id for storage with the setup array.
		/// </summary>
		int IAcquisitionServer.NextSubmissionId
		{
			get
			{
				return Convert.ToInt32(ConfigInfo.SubmissionId, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Gets a setup entry by submission id.
		/// </summary>
		bool IAcquisitionServer.GetSetupDatabyID(int submissionId, ref object[,] variantSetupStructData)
		{
			return false;
		}

		/// <summary>
		/// Submits a sequence with pmodel.
		/// </summary>
		int IAcquisitionServer.SubmitSequenceWithPModel(
			int clientId,
			string clientGenericName,
			string clientSpecificName,
			string userName,
			string sequenceFileName,
			short startRowNumber,
			short stopRowNumber,
			bool hasPriority,
			bool shouldStartWhenReady,
			string startUpIm,
			string shutDownIm,
			string preAcquisitionProgramCommand,
			string postAcquisitionProgramCommand,
			bool shouldSynchronouslyRunPre,
			bool shouldSynchronouslyRunPost,
			string[] deviceDescriptions,
			string startDeviceDescription,
			DeviceOperatingMode postSequenceOperatingState,
			object dataProcessing,
			string processingModelPgID)
		{
			try
			{
                // Submit() interface no longer supports Buffer Mode
				int submissionId = 1;

                var info = new SequenceInfo(
                    clientId,
                    submissionId,
                    clientGenericName,
                    clientSpecificName,
                    userName,
                    sequenceFileName,
                    startRowNumber,
                    stopRowNumber,
                    hasPriority,
                    shouldStartWhenReady,
                    startUpIm,
                    shutDownIm,
                    preAcquisitionProgramCommand,
                    postAcquisitionProgramCommand,
                    shouldSynchronouslyRunPre,
                    shouldSynchronouslyRunPost,
                    deviceDescriptions,
                    startDeviceDescription,
                    postSequenceOperatingState,
                    dataProcessing);

                int startDeviceIndex;
                string[] deviceNames = GetDeviceNamesFromDescriptions(deviceDescriptions, startDeviceDescription, out startDeviceIndex);

                AcquisitionSequence sequence = CreateSequence(
                    info,
                    userName,
                    sequenceFileName,
                    startRowNumber,
                    stopRowNumber,
                    shouldStartWhenReady,
                    startUpIm,
                    shutDownIm,
                    preAcquisitionProgramCommand,
                    postAcquisitionProgramCommand,
                    shouldSynchronouslyRunPre,
                    shouldSynchronouslyRunPost,
                    deviceNames,
                    startDeviceIndex,
                    postSequenceOperatingState,
                    string.Empty);

                // Same return codes as SubmitSequence: -4 for a load failure or exception, -3 for
                // a rejected submission.
                if (null == sequence)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithPModel", "sequence = null, return code = -4");
                    return -4;
                }

                _lockSequences.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    lock (_sequences)
                    {
                        _sequences.Add(sequence.Id, info);
                    }
                }
                catch (Exception exception)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithPModel", exception.Message);
                }
                finally
                {
                    _lockSequences.ReleaseWriterLock();
                }

                // The extension is initialized inside SubmitSequence before the manager receives
                // it. It gets the submission id only after a successful submit.
                var extension = new IntamsExtension(sequenceFileName, dataProcessing, processingModelPgID, deviceNames);

                if (!SubmitSequence(ref submissionId, sequence, hasPriority, null, extension))
                {
                    lock (_sequences)
                    {
                        _sequences.Remove(sequence.Id);
                    }

                    Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithPModel", "submission failed, return code = -3");
                    return -3;
                }

                extension.SubmissionId = submissionId;

                info.WorkingSequenceFileName = sequence.AcquisitionParameters.WorkingSequenceFileName;
                info.SubmissionId = submissionId;

                return submissionId;
            }
			catch (Exception exception)
			{
				Tracing.WriteLine(Tracing.Severity.Error,
								  "IAcquisitionServer.SubmitSequenceWithPModel",
								  exception.Message);
			}
			Tracing.WriteLine(Tracing.Severity.Error, "IAcquisitionServer.SubmitSequenceWithPModel", "submission failed, return code = -4");
			return -4;
		}

		/// <summary>
		/// Not used anymore.
		/// </summary>
		int IAcquisitionServer.SubmitSequenceWithPModelAndComplianceData(
			int nClientId,
			string strClientGenericName,
			string strClientSpecificName,
			string strUserName,
			string strSequenceName,
			short nStartRow,
			short nStopRow,
			bool bPriority,
			bool bStartWhenReady,
			string strStartUpIm,
			string strShutDownIm,
			string strPreAcquisitionP,
			string strPostAcquisitionP,
			bool bSynchronouslyRunPre,
			bool bSynchronouslyRunPost,
			string[] variantDeviceNames,
			string strStartDevice,
			DeviceOperatingMode idPostSequenceOperatingState,
			object variantProcessingData,
			string strUserFullName,
			string strComputerName,
			string strApplicationName,
			string strDatasetName,
			string strComment,
			string strLogonName,
			string complianceDatabaseFileName,
			string strProcessingModelPgID)
		{

			return -1;  // deprecated
		}

		/// <summary>
		/// Initializes the lifetime service.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
		public override object InitializeLifetimeService()
		{

			return null; // t his will make sure this in-ame COM instance will never be removed, until the container dies
		}
		#endregion
		#endregion

		#region constant
		private static readonly string[] DeviceStatusText =
			{
				"Initializing",
				"Ready to Download",
				"Downloading",
				"Preparing for Run",
				"Ready for Run",
				"Waiting for Contact Closure",
				"Running",
				"Post Run",
				"Error",
				"Busy",
				"Not Connected",
				"Stand By",
				"Off",
				"Server Failed",
				"Lamp Warmup",
				"Not Ready",
				"Direct Control"
			};
		#endregion

		#region private fields

		/// <summary>
		///  Handles on events that COM monitoring clients have registered to listen.
		/// </summary>
		private Thread _notificationThread;
        
		/// <summary>
		/// Determines if the timer for adapter notification can process the queue of requests from generated events.
		/// </summary>
		private volatile bool _shouldProcessNotificationQueue;

		/// <summary>
		/// Queue if Adapter Message Notifications
		/// </summary>
		private readonly Queue _adapterNotificationQueue = new Queue();

		/// <summary>
		/// Gate entering the handler for adapter notification queue timer handler.
		/// </summary>
		private bool _isInAdapterNotificationQueueTimerHandler;

		/// <summary>
		/// Holds the RunManager that manages the instrument and sample queue.
		/// </summary>
		private readonly RunManager _manager;

		/// <summary>
		/// The primary interface into the RealEngine.
		/// </summary>
		private readonly IAcquisition _iAcquisition;

		/// <summary>
		/// Xcalibur COM duplicates of submitted sequence.
		/// </summary>
		private readonly Dictionary<Guid, SequenceInfo> _sequences = new Dictionary<Guid, SequenceInfo>();

		/// <summary>
		/// Access synchronization to the sequence list
		/// </summary>
		private readonly ReaderWriterLock _lockSequences = new ReaderWriterLock();

		/// <summary>
		/// Maintains references to the client monitors.
		/// </summary>
		private readonly Hashtable _asMonitors = Hashtable.Synchronized(new Hashtable());

		/// <summary>
		/// Maintains the list of monitors currently registered with the emulator.
		/// </summary>
		private readonly ArrayList _monitorIds = ArrayList.Synchronized(new ArrayList());

		/// <summary>
		/// This is the Monitor object that galvanizes the run manager and Xcalibur into action.
		/// </summary>
		/// <remarks>This is a full working object, not a deferred executive-helper masquerade.</remarks>
		[SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
		private readonly Monitor _monitor;

		/// <summary>
		/// Fires the instrument error notification periodically while a run is in progress
		/// until the run completes.
		/// </summary>
		private readonly System.Threading.Timer _timer;

		/// <summary>
		/// Contains the last event ID for every monitor the server knows about.
		/// </summary>
		private readonly IDictionary<string, Guid> _lastEventIds = new Dictionary<string, Guid>();
			
		/// <summary>
		/// Determines the name of the path that exit notification files are saved to.
		/// Directory is same as the xcaliburgc directory.
		/// </summary>
		private readonly string _exitNotificationPath =
										Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "MonitorNotification");

		/// <summary>
		/// Use FileSystemWatcher to watch the directory containing the notification files for changes so that immediate changes are propogated back to the released monitors.
		/// </summary>
		private readonly FileSystemWatcher _fileSystemWatcher;

		/// <summary>
		/// Saves the command submission ID.
		/// </summary>
		private int _submissionId = -1;

		/// <summary>
		/// Saves the previous client generic name.
		/// </summary>
		private string _clientGenericName = String.Empty;

		/// <summary>
		/// Saves the previous client specific name.
		/// </summary>
		private string _clientSpecificName = String.Empty;

		/// <summary>
		/// Saves the previous client ID.
		/// </summary>
		private int _clientId = -1;

		/// <summary>
		/// The next client id to be initially submitted.
		/// </summary>
		private int _nextClientId;

		/// <summary>
		/// Provides a static snapshot of device info within the scope of an Acquisition Service to support the deprecated COM APIs.
		/// </summary>
		private static readonly DeviceInfoCollection DeviceInfos = new  DeviceInfoCollection(ConfigInfo.GetAllDeviceNames());
		#endregion
	}
}
