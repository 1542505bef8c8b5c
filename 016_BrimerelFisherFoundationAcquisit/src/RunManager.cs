/*
 * Runs the acquisition service's polling loop and acts as the entry point through which clients
 * reach the configured instruments. Start launches a dedicated STA thread. That thread loads the
 * instrument managers, then runs a Windows Forms message loop whose timer calls
 * ExecuteStateMachine to move each manager's state machine one step per pass. Run-state
 * notifications can start extra passes or ask the timer handler to repeat a pass at once. Most
 * client calls map a blank instrument name to the first manager and run under a reader lock on
 * _lockInstruments, while loading and unloading take the writer lock. Registered monitors are kept
 * in a synchronized list and told of events by the On methods, which drop entries that are null or
 * whose call throws. Instrument errors and file changes go to the CFR audit client, which is
 * locked for each write.
 */
namespace BrimerelFisher.Foundation.AcquisitionService {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using System.Windows.Forms;
    using System.Threading;


    using BrimerelFisher.Foundation.Configuration;
    using BrimerelFisher.Foundation.Acquisition;
    using BrimerelFisher.Foundation.Data;
    using BrimerelFisher.Foundation.Data.CommonDataExchange;

    /// <summary>
    /// The instrument manager collection and the file relocator are both handed this object, so
    /// they can reach its public methods, including the On notifications and the audit logging
    /// methods. Disposal follows the usual pattern of Dispose plus a finalizer.
    /// </summary>
    internal class RunManager : IDisposable {

        /// <summary>
        /// Builds the audit client first, then the file relocator, then the instrument manager
        /// collection, which is given that relocator, so the relocator must exist before the
        /// collection. An exception is only traced, so any field not yet assigned stays null;
        /// Dispose checks each of them for null before use.
        /// </summary>
        public RunManager(EventLog log) {
            try {
                EventLog = log;

                Tracing.WriteLine(Tracing.Severity.Info, "RunManager.RunManager(EventLog)", "new AcquisitionCFRClient");
                _acquisitionCFRClient = new AcquisitionCFRClient();
                _fileRelocator = new FileRelocator(this);
                _instrumentManagers = new InstrumentManagerCollection(this, _fileRelocator);
            } catch (Exception e) {
                Tracing.WriteLine(Tracing.Severity.Error, "RunManager.RunManager(EventLog)", e.Message);
            }
        }
        /// <summary>
        /// Calls Dispose(false), which releases nothing, because all of the release work sits under
        /// the disposing branch.
        /// </summary>
        ~RunManager() {
            Dispose(false);
        }
        /// <summary>
        /// The finalizer is suppressed before Dispose(true) runs, so even if Dispose(true) throws,
        /// the finalizer will not run later for this object.
        /// </summary>
        public void Dispose() {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Releases the legacy reconfiguration blocker, the file relocator, the instrument managers
        /// and the audit client, in that order, and only when called from Dispose. On the finalizer
        /// path these managed objects are left to their own finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                if (null != _blockLegacyReconfiguration) {
                    _blockLegacyReconfiguration.Dispose();
                }
                if (null != _fileRelocator) {
                    _fileRelocator.Dispose();
                }
                if (null != _instrumentManagers) {
                    _instrumentManagers.Dispose();
                }
                if (null != _acquisitionCFRClient) {
                    _acquisitionCFRClient.Dispose();
                }
            }
        }

        /// <summary>
        /// Assigned once, in the constructor, from the log the caller passes in. Outside code can
        /// read it but not replace it.
        /// </summary>
        public System.Diagnostics.EventLog EventLog {
            get;
            private set;
        }

        /// <summary>
        /// Body of the thread created by Start. Setup runs in this order: connect to CFR auditing,
        /// start the file relocator, load the instruments, then run the message loop that drives
        /// the timer. The outer finally always unloads the instruments, stops the relocator and
        /// disposes the blocker. It does so whether the loop ended through ExitThread, setup threw,
        /// or Stop aborted the thread, because finally blocks still run during a thread abort.
        /// </summary>
        private void RunManagerThread() {
            try {
                try {
                    ConnectToCfrAuditing();
                    _fileRelocator.Start();

                    // A Windows Forms timer raises Tick on the thread that runs the message loop,
                    // so every timer-driven pass runs on this thread, one at a time.
                    System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

                    timer.Tick += new EventHandler(TimerTick);
                    // ConfigInfo.GetPollingInterval receives PollingInterval, 2000, as its
                    // argument. The value it returns becomes the tick period in milliseconds.
                    timer.Interval = ConfigInfo.GetPollingInterval(RunManager.PollingInterval);

                    // A timeout of -1 makes the wait unbounded. While the writer lock is held, no
                    // client call that takes the reader lock can see a half-loaded collection.
                    _lockInstruments.AcquireWriterLock(-1);
                    try {
                        _instrumentManagers.Load(false);
                    } finally {
                        _lockInstruments.ReleaseWriterLock();
                    }
                    // Clears any reload request made before the first load, so that request does
                    // not cause a second Unload and Load on the first pass.
                    _shouldLoadInstruments = false;

                    // The flag must be false before the timer starts; otherwise
                    // ExecuteStateMachine would see a pass in progress and return on every tick.
                    _isInTimerHandler = false;
                    // Mono's Windows Forms gives a thread its message queue on first use; a timer
                    // started on a thread without one never ticks.
                    Application.DoEvents();
                    timer.Start();
                    // Blocks until ExitThread is called on this thread; ExecuteStateMachine calls
                    // it on a pass that sees the abort flag. Only after that do the stop and
                    // dispose lines below run.
                    Application.Run();
                    timer.Stop();
                    // Removing a newly built delegate still works, because delegates compare equal
                    // when they share the same target and method.
                    timer.Tick -= new EventHandler(TimerTick);
                    timer.Dispose();
                } catch (Exception e) {
                    Tracing.WriteLine(Tracing.Severity.Error, "RunManager.RunManagerThread()", e.Message);
                }
            } finally {
                // Takes the writer lock here as well, so that unloading cannot overlap a client
                // call that is still holding the reader lock.
                _lockInstruments.AcquireWriterLock(-1);
                try {
                    _instrumentManagers.Unload();
                } finally {
                    _lockInstruments.ReleaseWriterLock();
                }
                _fileRelocator.Stop();
                _blockLegacyReconfiguration.Dispose();
            }
        }

        /// <summary>
        /// Connects with the local machine name, the account the service runs under and the
        /// application domain's friendly name. The logging methods below check AmIConnected, so if
        /// this call fails nothing is written to the audit trail.
        /// </summary>
        private void ConnectToCfrAuditing() {
            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.ConnectToCfrAuditing", "Connect called");
            _acquisitionCFRClient.Connect(System.Environment.MachineName, System.Environment.UserName, System.AppDomain.CurrentDomain.FriendlyName);
        }

        /// <summary>
        /// Called every time the state machines change states.
        /// If this function is called from the timer event handler,
        /// then the execution of the timer event handler needs
        /// to be suspended while the state transition is being
        /// processed.
        /// </summary>
        /// <param name="runState">New state value.</param>
        /// <param name="requestFromAsyncStatusMechanism">If true, the request was caused by an async status change. Otherwise,
        /// it was caused by a property change.</param>
        public void OnNotifiedRunStateChanged(RunState runState, bool requestFromAsyncStatusMechanism) {
            // will only be called when the run state changes
            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.OnNotifiedRunStateChanged", runState.ToString());
            // _isInTimerHandler is true while any pass runs, whether it came from a tick or from a
            // thread started here. With no pass running, a new thread runs one pass; if a tick
            // pass claims the flag first, that thread's ExecuteStateMachine returns at once. A
            // request caused by a property change turns off the device status check for the first
            // manager of the next pass.
            if (false == _isInTimerHandler) {
                // this notification did not originate from within the timer handler
                _shouldCheckDeviceStatus = !requestFromAsyncStatusMechanism;
                (new Thread(new ThreadStart(ExecuteStateMachine))).Start();
            } else {
                // in timer handler
                if (true == _isProcessingRunStateTransition) {
                    // in processing run state transition
                    // queue generated in-processing notification
                    if ((this._runStateInProcessing != runState) || (requestFromAsyncStatusMechanism)) {
                        // Marks a rerun when the notified state differs from the state being
                        // handled, or when any async status change arrives. For example, while
                        // Acquire is being handled, WaitMethodRun sets the flag, a repeated
                        // Acquire from a property change does not, and an async Acquire does.
                        // Notifications that arrive during a pass but outside a transition, such
                        // as during a reload, are dropped.
                        bool lockTaken = false;
                        try {
                            Monitor.Enter(this, ref lockTaken);
                            this._needRerun = true;
                        } finally {
                            if (lockTaken) {
                                Monitor.Exit(this);
                            }
                        }
                    }
                }
            }// else
        } // OnNotifiedRunStateChanged

        /// <summary>
        /// Runs one step of every manager's state machine. The check and set of _isInTimerHandler
        /// happen under lock(this), the same monitor that guards _needRerun, so only one pass runs
        /// at a time across the timer thread and threads started by notifications. A second caller
        /// returns at once and does not wait.
        /// </summary>
        private void ExecuteStateMachine() {
            lock (this) {
                if (_isInTimerHandler) { // executing the state machine in timer handler
                    return;
                }
                _isInTimerHandler = true;
            }
            try {
                try {
                    // Takes one reading of the abort flag, so the whole pass acts on the same
                    // value even if Stop sets the flag partway through.
                    bool bShouldAbort = _shouldAbort;
                    // A paused service skips its passes, but abort overrides pause, so Stop can
                    // still end the message loop while the service is paused. The finally below
                    // still clears both flags on this early return.
                    if (_shouldPause && false == bShouldAbort) {
                        return;
                    }

                    // A reload request is carried out only when the collection reports IsIdle and
                    // no abort is pending. Otherwise the flag stays set and is checked again on
                    // each later pass. After a reload, monitors get one configuration change, then
                    // each instrument's run state, and the pass ends without stepping any state
                    // machine.
                    if (_shouldLoadInstruments && _instrumentManagers.IsIdle && false == bShouldAbort) {
                        _lockInstruments.AcquireWriterLock(-1);
                        try {
                            _instrumentManagers.Unload();
                            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.TimerTick", "_instrumentManagers.Unload Called");
                            _instrumentManagers.Load(true);
                            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.TimerTick", "_instrumentManagers.Load called");
                        } finally {
                            _lockInstruments.ReleaseWriterLock();
                        }
                        _shouldLoadInstruments = false;
                        OnConfigurationChanged();
                        foreach (InstrumentManager manager in _instrumentManagers) {
                            OnRunStateChanged(manager.InstrumentInfo.Name, manager.RunStateInfo);
                        }
                        return;
                    }

                    // Each manager is stepped once per pass, in collection order.
                    foreach (InstrumentManager manager in _instrumentManagers) {
                        // On abort, each manager is paused and its run stopped before its state is
                        // read. The switch below therefore acts on whatever state StopRun leaves
                        // behind.
                        if (bShouldAbort) {
                            manager.Pause();
                            manager.StopRun();
                        }

                        // A false value skips the status check for this one manager and is then
                        // set back to true. For example, after an async status notification with
                        // two managers, manager 0 skips CheckDeviceStatus and manager 1 runs it.
                        if (this._shouldCheckDeviceStatus) {
                            manager.CheckDeviceStatus();
                        } else {
                            this._shouldCheckDeviceStatus = true;
                        }

                        // Runs before the state is read, so if processing the queue changes the
                        // run state, the new state is handled in this same step.
                        manager.ProcessDeviceOperatingModeQueue();

                        // OnNotifiedRunStateChanged compares incoming notifications with the state
                        // recorded here to decide whether a rerun is needed. Both fields stay set
                        // across managers until the finally clears them.
                        this._runStateInProcessing = manager.RunState;
                        this._isProcessingRunStateTransition = true;

                        // States without a case here, such as RunState.Inactive, take no action on
                        // this pass.
                        // A case's further names are those that other revisions of the state
                        // handlers set for the same step.
                        switch (this._runStateInProcessing) {
                            case RunState.Error:
                            manager.DoError();
                            break;
                            case RunState.Load:
                            manager.DoLoad();
                            break;
                            case RunState.Initialize:
                            manager.DoInitialize();
                            break;
                            // A manager that stays in a waiting state has its handler called again
                            // on every pass, so these handlers act as polls that run at the tick
                            // rate.
                            case RunState.WaitInitialize:
                            case RunState.WaitForPrepForRun:
                            manager.DoWaitInitialize();
                            break;
                            case RunState.WaitReady:
                            manager.DoWaitReady();
                            break;
                            case RunState.Ready:
                            case RunState.PrepForRun:
                            case RunState.Done:
                            manager.DoReady();
                            break;
                            case RunState.ReadBarCode:
                            manager.DoReadBarCode();
                            break;
                            case RunState.WaitBarCode:
                            manager.DoWaitBarCode();
                            break;
                            case RunState.WaitBarCodeError:
                            case RunState.BarcodePause:
                            case RunState.BarcodeDeviceError:
                            manager.DoWaitBarCodeError();
                            break;
                            case RunState.SendMethod:
                            case RunState.Start:
                            case RunState.WaitStart:
                            manager.DoSendMethod();
                            break;
                            case RunState.WaitMethodReady:
                            case RunState.WritePreviousComplete:
                            manager.DoWaitMethodReady();
                            break;
                            case RunState.PreAcquisitionProgram:
                            case RunState.RunPreAcquisitionProgram:
                            manager.DoPreAcquisitionProgram();
                            break;
                            case RunState.WaitPreAcquisitionProgram:
                            manager.DoWaitPreAcquisitionProgram();
                            break;
                            case RunState.WaitStartSlaves:
                            case RunState.WaitForStartRun:
                            manager.DoWaitStartSlaves();
                            break;
                            case RunState.WaitStartMaster:
                            manager.DoWaitStartMaster();
                            break;
                            case RunState.WaitContactClosure:
                            manager.DoWaitContactClosure();
                            break;
                            case RunState.Acquire:
                            manager.DoAcquire();
                            break;
                            case RunState.WaitMethodRun:
                            manager.DoWaitMethodRun();
                            break;
                            case RunState.PostAcquisitionProgram:
                            case RunState.StartPostAcquisitionProgram:
                            manager.DoPostAcquisitionProgram();
                            break;
                            case RunState.WaitPostAcquisitionProgram:
                            manager.DoWaitPostAcquisitionProgram();
                            break;
                            case RunState.PostRun:
                            case RunState.Idle:
                            manager.DoPostRun();
                            break;
                            // DoAbort is called again on each pass for as long as the manager
                            // reports Abort or Aborting.
                            case RunState.Abort:
                            case RunState.Aborting:
                            manager.DoAbort();
                            break;
                        }
                    }
                    // ExitThread ends the message loop of the calling thread. On the run manager
                    // thread this makes Application.Run return and leads into RunManagerThread's
                    // cleanup.
                    if (bShouldAbort) {
                        Application.ExitThread();
                    }
                } catch (Exception error) {
                    Tracing.WriteLine(Tracing.Severity.Error, "RunManager.TimerTick(object, EventArg)", error.Message);
                }
            } finally {
                // Clears both flags on every exit from the try, including the pause and reload
                // returns and exceptions, so the next pass is allowed to run. The early return on
                // a busy flag comes before this try, so a rejected caller never clears the flag
                // owned by the running pass.
                _isInTimerHandler = false;
                _isProcessingRunStateTransition = false;
            }
        } // ExecuteStateMachine

        // This event handler function processes the generated in-processing notification.
        // If the state transition was caused by an asyn status check then the device status 
        // will not be checked again on the next state machine execution.
        private void TimerTick(object sender, EventArgs e) {
            // Repeats passes while a notification raised during a pass asked for another one. The
            // flag is cleared before each pass, so only notifications from that pass count. For
            // example, if handling Acquire moves a manager to WaitMethodRun, the second pass
            // starts at once instead of 2000 ms later. While the loop runs, the message loop is
            // busy, so no other tick handler starts on this thread.
            bool lockTaken;
            do {
                lockTaken = false;
                try {
                    Monitor.Enter(this, ref lockTaken);
                    this._needRerun = false;
                } finally {
                    if (lockTaken) {
                        Monitor.Exit(this);
                    }
                }
                ExecuteStateMachine();
            } while (this._needRerun);
        }

        /// <summary>
        /// Passes the call to the reconfiguration blocker; any exception is traced and not passed
        /// on to the caller.
        /// </summary>
        internal void DecrementLegacyClientCount() {
            try {
                _blockLegacyReconfiguration.DecrementLegacyClientCount();
            } catch (Exception error) {
                Tracing.WriteLine(Tracing.Severity.Error, "RunManager.DecrementLegacyClientCount()", error.Message);
            }
        }

        /// <summary>
        /// Counterpart of DecrementLegacyClientCount, with the same trace-and-continue handling of
        /// exceptions.
        /// </summary>
        internal void IncrementLegacyClientCount() {
            try {
                _blockLegacyReconfiguration.IncrementLegacyClientCount();
            } catch (Exception error) {
                Tracing.WriteLine(Tracing.Severity.Error, "RunManager.IncrementLegacyClientCount()", error.Message);
            }
        }

        /// <summary>
        /// Writes nothing unless the audit client is connected and both the device name and the XML
        /// are non-empty. It also stops silently when the XML deserializes to null. Deserialization
        /// happens outside the client lock; the records are built and sent inside it, so this
        /// method and LogFileChangesToCfrAudit never write to the client at the same time.
        /// </summary>
        public void LogInstrumentErrorsToCfrAudit(string deviceName, CfrAuditData sequenceAuditData, string xmlRecords) {

            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.LogInstrumentErrorsToCfrAudit", "enter");
            if (_acquisitionCFRClient.AmIConnected() && !string.IsNullOrEmpty(deviceName) && !string.IsNullOrEmpty(xmlRecords)) {
                InstrumentErrorCollection errorCollection = InstrumentErrorCollection.Deserialize(xmlRecords);
                if (null == errorCollection) {
                    return;
                }

                lock (_acquisitionCFRClient) {
                    try {
                        List<CFRInstErrorRecord> cfrInstErrorRecordList = new List<CFRInstErrorRecord>();
                        foreach (InstrumentErrorRecord instrumentError in errorCollection) {
                            CFRInstErrorRecord rawFileErrorLogRecord = new CFRInstErrorRecord();
                            // Sequence audit data is optional; without it, the data set name and
                            // comments are left at their defaults.
                            if (null != sequenceAuditData) {
                                rawFileErrorLogRecord.DataSetName = sequenceAuditData.DataSetName;
                                rawFileErrorLogRecord.Comments = sequenceAuditData.Comment;
                            }

                            rawFileErrorLogRecord.AcquireMode = instrumentError.DeviceViState;

                            rawFileErrorLogRecord.ApplicationName = instrumentError.ApplicationName;
                            rawFileErrorLogRecord.ErrorCode = instrumentError.ErrorCode;
                            rawFileErrorLogRecord.ErrorSeverity = instrumentError.ErrorSeverity;
                            rawFileErrorLogRecord.ErrorString = instrumentError.ErrorString;
                            rawFileErrorLogRecord.FileName = instrumentError.FileName;
                            rawFileErrorLogRecord.FilePath = instrumentError.FilePath;
                            rawFileErrorLogRecord.InstName = deviceName;
                            rawFileErrorLogRecord.TimeOffset = instrumentError.TimeOffset;

                            // Computer name, full user name and user name each take the first
                            // non-empty value from the error record, then the sequence audit data,
                            // then the local environment. Both user fields end with
                            // Environment.UserName, since the environment offers no full name.
                            if (!string.IsNullOrEmpty(instrumentError.ComputerName)) {
                                rawFileErrorLogRecord.ComputerName = instrumentError.ComputerName;
                            } else if (null != sequenceAuditData && !string.IsNullOrEmpty(sequenceAuditData.WorkstationName)) {
                                rawFileErrorLogRecord.ComputerName = sequenceAuditData.WorkstationName;
                            } else {
                                rawFileErrorLogRecord.ComputerName = System.Environment.MachineName;
                            }
                            if (!string.IsNullOrEmpty(instrumentError.UserFullName)) {
                                rawFileErrorLogRecord.UserFullName = instrumentError.UserFullName;
                            } else if (null != sequenceAuditData && !string.IsNullOrEmpty(sequenceAuditData.FullName)) {
                                rawFileErrorLogRecord.UserFullName = sequenceAuditData.FullName;
                            } else {
                                rawFileErrorLogRecord.UserFullName = System.Environment.UserName;
                            }
                            if (!string.IsNullOrEmpty(instrumentError.UserName)) {
                                rawFileErrorLogRecord.UserName = instrumentError.UserName;
                            } else if (null != sequenceAuditData && !string.IsNullOrEmpty(sequenceAuditData.LogOnName)) {
                                rawFileErrorLogRecord.UserName = sequenceAuditData.LogOnName;
                            } else {
                                rawFileErrorLogRecord.UserName = System.Environment.UserName;
                            }
                            // DateTime.MinValue counts as a missing timestamp and is replaced by
                            // the local current time.
                            rawFileErrorLogRecord.DateTime = instrumentError.DateTime == DateTime.MinValue ? DateTime.Now : instrumentError.DateTime;

                            if (string.IsNullOrEmpty(rawFileErrorLogRecord.ComputerName)) {
                                rawFileErrorLogRecord.ComputerName = System.Environment.MachineName;
                            }
                            if (string.IsNullOrEmpty(rawFileErrorLogRecord.UserName)) {
                                rawFileErrorLogRecord.UserName = System.Environment.UserName;
                            }
                            if (string.IsNullOrEmpty(rawFileErrorLogRecord.UserFullName)) {
                                rawFileErrorLogRecord.UserFullName = System.Environment.UserName;
                            }
                            cfrInstErrorRecordList.Add(rawFileErrorLogRecord);
                        }// foreach (InstrumentErrorRecord instrumentError in errorCollection)

                        // An empty file name means no local audit database. The local write is
                        // still made with the empty name, but the global write happens only when a
                        // name was given; for example, a null sequenceAuditData leads to the local
                        // write alone.
                        string localDBFileName = string.Empty;
                        if (null != sequenceAuditData) {
                            localDBFileName = sequenceAuditData.LocalAuditDatabaseFileName;
                        }

                        Tracing.WriteLine(Tracing.Severity.Info, "RunManager.LogInstrumentErrorsToCfrAudit", "localDBFileName = " + localDBFileName);

                        Tracing.WriteLine(Tracing.Severity.Info, "RunManager.LogInstrumentErrorsToCfrAudit", "AddLocalInstErrorRecords");
                        _acquisitionCFRClient.AddLocalInstErrorRecords(cfrInstErrorRecordList, localDBFileName);
                        if (!string.IsNullOrEmpty(localDBFileName)) {
                            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.LogInstrumentErrorsToCfrAudit", "AddGlobalInstErrorRecords");
                            _acquisitionCFRClient.AddGlobalInstErrorRecords(cfrInstErrorRecordList);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.LogInstrumentErrorsToCfrAudit(string, CfrAuditData, string)", error.Message);
                    }
                }// lock
            }
        }

        /// <summary>
        /// Requires a connection, audit data and a non-empty file name. Six fields of the audit
        /// data are copied into a new CFRSequenceAuditData. The status is converted by casting
        /// between enums, which keeps the numeric value, so the two status enums must keep matching
        /// values.
        /// </summary>
        public void LogFileChangesToCfrAudit(string fullFilename, CFRAuditFileStatus fileStatus, CfrAuditData auditData) {
            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.LogFileChangesToCfrAudit", "enter");
            if (_acquisitionCFRClient.AmIConnected() && null != auditData && !string.IsNullOrEmpty(fullFilename)) {
                lock (_acquisitionCFRClient) {
                    try {
                        Tracing.WriteLine(Tracing.Severity.Info, "RunManager.LogFileChangesToCfrAudit", "AddFileTrackingRecord");
                        _acquisitionCFRClient.AddFileTrackingRecord(fullFilename, new CFRSequenceAuditData(auditData.LogOnName, auditData.FullName, auditData.WorkstationName, auditData.ClientApplicationName, auditData.DataSetName, auditData.Comment), (CFRFileStatus)fileStatus);
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.LogFileChangesToCfrAudit(string, CFRAuditFileStatus, CfrAuditData)", error.Message);
                    }
                } // lock
            }
            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.LogFileChangesToCfrAudit", "exit");
        } // end LogFileChangesToCfrAudit

        /// <summary>
        /// Does nothing while a thread exists, so repeated calls start only one loop; after Stop
        /// sets the field to null, a new thread can be made. The thread is a foreground thread, so
        /// the process stays alive while it runs. It uses an STA apartment because it hosts a
        /// Windows Forms message loop. Both flags are reset before the thread starts, so its first
        /// pass sees them cleared.
        /// </summary>
        public void Start() {
            if (null == _thread) {
                try {
                    _thread = new Thread(new ThreadStart(RunManagerThread));
                    _thread.IsBackground = false;
                    _thread.Name = "BrimerelFisher Foundation Acquisition Run Manager";
                    _thread.Priority = ThreadPriority.Normal;
                    _thread.SetApartmentState(ApartmentState.STA);
                    _shouldAbort = false;
                    _shouldPause = false;
                    _thread.Start();
                    Tracing.WriteLine(Tracing.Severity.Info, "RunManager.Start()", "service started...");
                } catch (Exception error) {
                    Tracing.WriteLine(Tracing.Severity.Error, "RunManager.Start()", error.Message);
                }
            }
        }

        /// <summary>
        /// Monitors are told the service stopped before anything is torn down. The method then sets
        /// the abort flag and checks once a second, up to 20 times, for the thread to end; the loop
        /// ends on the next pass, normally within one 2000 ms tick. A thread still alive after that
        /// is aborted, and Join waits for its finally blocks. Clearing the list afterwards stops
        /// any later notification from reaching clients.
        /// </summary>
        public void Stop() {
            try {
                OnServiceStateChange(ServiceStateEvent.Stopped);
                if (null != _thread) {
                    _shouldAbort = true;
                    for (int i = 0; i < 20; ++i) {
                        if (_thread.IsAlive) { Thread.Sleep(1000); } else { break; }
                    }
                    if (_thread.IsAlive) {
                        _thread.Abort();
                    }
                    _thread.Join();
                    _thread = null;
                }
                lock (_monitors.SyncRoot) {
                    _monitors.Clear();
                }
                Tracing.WriteLine(Tracing.Severity.Info, "RunManager.Stop()", "service stopped...");
            } catch (Exception error) {
                Tracing.WriteLine(Tracing.Severity.Error, "RunManager.Stop()", error.Message);
            }
        }
        /// <summary>
        /// Pauses the whole service: passes return early until Resume clears the flag.
        /// Pause(string) below pauses a single instrument's manager instead.
        /// </summary>
        public void Pause() {
            _shouldPause = true;
            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.Pause()", "service paused...");
            OnServiceStateChange(ServiceStateEvent.Paused);
        }
        /// <summary>
        /// Clears the service-wide pause; the next timer tick resumes stepping the state machines.
        /// </summary>
        public void Resume() {
            _shouldPause = false;
            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.Resume()", "service resumed...");
            OnServiceStateChange(ServiceStateEvent.Resumed);
        }

        /// <summary>
        /// Holds SyncRoot for the whole scan and update, so the search and the add happen as one
        /// step with respect to other threads. Monitors are compared by reference, and a monitor
        /// already in the list is not added again. The scan stops at the first match, so entries
        /// after it are not checked.
        /// </summary>
        public void RegisterMonitor(IMonitor monitor) {
            lock (_monitors.SyncRoot) {
                try {
                    bool found = false;
                    List<int> indexToRemove = null;
                    for (int i = 0; i < _monitors.Count; ++i) {
                        try {
                            if (null != monitor) {
                                if (monitor == _monitors[i]) {
                                    found = true;
                                    break;
                                }
                            } else {
                                if (null == indexToRemove) {
                                    indexToRemove = new List<int>();
                                }
                                indexToRemove.Add(i);
                            }
                        } catch {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    }
                    // Indexes are collected in rising order and removed from the highest down, so
                    // a removal does not shift the entries still waiting to be removed; for
                    // example, indexes 1 and 3 are removed as 3, then 1.
                    if (null != indexToRemove) {
                        for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                            this._monitors.RemoveAt(indexToRemove[i]);
                        }
                    }
                    if (!found) {
                        if (null != monitor) {
                            _monitors.Add(monitor);
                        }
                        // OthersClientsCount follows the clients' count after any change made here.
                        ConfigInfo.OthersClientsCount = ClientsCount;
                    }
                } catch (Exception error) {
                    Tracing.WriteLine(Tracing.Severity.Error, "RunManager.RegisterMonitor(IMonitor)", error.Message);
                }
            }
        }

        /// <summary>
        /// The monitors of clients, reached through remoting; the service's own legacy emulator
        /// registers an in-process monitor, which is no client.
        /// </summary>
        private int ClientsCount {
            // Counts over a ToArray snapshot, using IsTransparentProxy as the predicate, which is
            // true only for remoting proxies. For example, two client proxies plus the in-process
            // emulator monitor give 2. Both callers already hold SyncRoot.
            get { return _monitors.ToArray().Count(System.Runtime.Remoting.RemotingServices.IsTransparentProxy); }
        }

        /// <summary>
        /// Every copy is removed, found by reference as RegisterMonitor finds it (Equals on a
        /// client's proxy would call the client). The count is updated even when nothing was removed.
        /// </summary>
        public void UnregisterMonitor(IMonitor monitor) {
            lock (_monitors.SyncRoot) {
                try {
                    // The scan runs backwards so that removing index i does not skip the entry
                    // that moves into its place. For example, unregistering A from [A, B, A]
                    // removes index 2, keeps B and removes index 0, leaving [B].
                    for (int i = _monitors.Count - 1; 0 <= i; --i) {
                        if (monitor == _monitors[i]) {
                            _monitors.RemoveAt(i);
                        }
                    }
                    ConfigInfo.OthersClientsCount = ClientsCount;
                } catch (Exception error) {
                    Tracing.WriteLine(Tracing.Severity.Error, "RunManager.UnregisterMonitor(IMonitor)", error.Message);
                }
            }
        }

        /// <summary>
        /// Only sets the flag and returns at once. The actual Unload and Load happen on a later
        /// pass, once the collection is idle and the service is neither paused nor aborting.
        /// </summary>
        public void ReloadInstruments() {
            _shouldLoadInstruments = true;
            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.ReloadInstruments", "called");
        }

        /// <summary>
        /// Names come back in collection order, so entry 0 is the instrument that a blank name
        /// resolves to.
        /// </summary>
        public string[] GetInstrumentNames() {
            _lockInstruments.AcquireReaderLock(-1);
            try {
                string[] names = new string[_instrumentManagers.Count];
                for (int i = 0; i < names.Length; ++i) {
                    names[i] = _instrumentManagers[i].InstrumentInfo.Name;
                }
                return names;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The instrument used whenever a caller passes a null or empty name is the first manager
        /// in the collection. Callers that already hold the reader lock can still read this, since
        /// ReaderWriterLock lets a thread take nested reader locks, each released on its own.
        /// </summary>
        public string DefaultInstrumentName {
            get {
                _lockInstruments.AcquireReaderLock(-1);
                try {
                    return _instrumentManagers[0].InstrumentInfo.Name;
                } finally {
                    _lockInstruments.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Typical client lookup: a blank name becomes the default instrument, the manager is found
        /// by name under the reader lock, and an unknown name gives a null manager. In that case
        /// the method returns null and does not throw.
        /// </summary>
        public InstrumentInfo GetInstrumentInfo(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager ? manager.InstrumentInfo : null;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// An unknown instrument gives an empty array rather than null, so callers can loop over
        /// the result without a check.
        /// </summary>
        public Guid[] GetSequenceList(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager ? manager.SequenceList : new Guid[0];
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Same lookup as GetSequenceList, but reads the manager's NonEmptySequenceList; an unknown
        /// instrument again gives an empty array.
        /// </summary>
        public Guid[] GetNonEmptySequenceList(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager ? manager.NonEmptySequenceList : new Guid[0];
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// An unknown instrument reports SequenceStatus.NotFound; otherwise the manager decides the
        /// status of the given sequence.
        /// </summary>
        public SequenceStatus GetSequenceStatus(string instrumentName, Guid sequenceId) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager ? manager.GetSequenceStatus(sequenceId) : SequenceStatus.NotFound;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns the result of Clone rather than the manager's stored sequence, so a caller
        /// changing what it receives does not change the object the manager holds.
        /// </summary>
        public AcquisitionSequence GetSequence(string instrumentName, Guid sequenceId) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                AcquisitionSequence sequence = null != manager ? manager.GetSequence(sequenceId) : null;
                return null != sequence ? (AcquisitionSequence)sequence.Clone() : null;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Same shape as GetSequence: the sample is cloned after the lookup, and a missing
        /// instrument or sample gives null.
        /// </summary>
        public AcquisitionSample GetSample(string instrumentName, Guid sequenceId, Guid sampleId) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                AcquisitionSample sample = null != manager ? manager.GetSample(sequenceId, sampleId) : null;
                if (null != sample) {
                    sample = (AcquisitionSample)sample.Clone();
                }
                return sample;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Before Start, or after Stop, this returns Inactive without touching the collection. An
        /// unknown instrument reports Error, unlike the other getters, which return empty or
        /// NotFound values.
        /// </summary>
        public RunStateInfo GetRunStateInfo(string instrumentName) {
            if (null == _thread) {
                return new RunStateInfo(RunState.Inactive, null);
            }
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager ? manager.RunStateInfo : new RunStateInfo(RunState.Error, null);
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// An unknown instrument gives an empty status array.
        /// </summary>
        public DeviceStatusInfo[] GetDeviceStatus(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager ? manager.DeviceStatusInfo : new DeviceStatusInfo[0];
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }

        }

        /// <summary>
        /// Sets the mode for the whole instrument; an unknown instrument is ignored without error.
        /// Only the reader lock is held, so this can run alongside other client calls but never
        /// during a reload.
        /// </summary>
        public void SetDeviceOperatingMode(string instrumentName, DeviceOperatingMode operatingMode) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    manager.SetDeviceOperatingMode(operatingMode);
                }
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Overload that limits the mode change to devices of one type on the named instrument.
        /// </summary>
        public void SetDeviceOperatingMode(string instrumentName, DeviceType deviceType, DeviceOperatingMode operatingMode) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    manager.SetDeviceOperatingMode(deviceType, operatingMode);
                }
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Overload that picks the device by name; an unknown instrument is again ignored.
        /// </summary>
        public void SetDeviceOperatingMode(string instrumentName, string deviceName, DeviceOperatingMode operatingMode) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    manager.SetDeviceOperatingMode(deviceName, operatingMode);
                }
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Pauses one instrument's manager, unlike the service-wide Pause, which stops all passes.
        /// </summary>
        public void Pause(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    manager.Pause();
                }
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }
        /// <summary>
        /// Resumes one instrument's manager; an unknown instrument is ignored.
        /// </summary>
        public void Resume(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    manager.Resume();
                }
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }

        }
        /// <summary>
        /// Reports false for an unknown instrument, the same answer as for one that is not paused.
        /// </summary>
        public bool IsPaused(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    return manager.IsPaused;
                }
                return false;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns the manager's own result, or false when no manager has that name.
        /// </summary>
        public bool StartRun(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    return manager.StartRun();
                }
                return false;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }

        }
        /// <summary>
        /// Returns the manager's own result, or false when no manager has that name.
        /// </summary>
        public bool StopRun(string instrumentName) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    return manager.StopRun();
                }
                return false;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// submissionId goes by reference to the manager, which may set it. When the instrument is
        /// unknown, the method returns false and leaves submissionId as the caller passed it.
        /// </summary>
        public bool SubmitSequence(ref int submissionId, string instrumentName, System.Security.Principal.WindowsIdentity user, bool enforceUser, AcquisitionSequence sequence, bool hasPriority, CfrAuditData auditData, IExtension extension) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                if (null != manager) {
                    return manager.SubmitSequence(ref submissionId, user, enforceUser, sequence, hasPriority, auditData, extension);
                }
                return false;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }

        }

        /// <summary>
        /// -1 marks an unknown instrument; any other value comes from the manager.
        /// </summary>
        public int GetSubmissionId(string instrumentName, Guid sequenceId) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager ? manager.GetSubmissionId(sequenceId) : -1;
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so an unknown instrument gives false without calling any
        /// manager.
        /// </summary>
        public bool SequenceHasPriority(string instrumentName, Guid sequenceId) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager && manager.SequenceHasPriority(sequenceId);
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// False for an unknown instrument; otherwise the manager reports whether the sequence was
        /// removed.
        /// </summary>
        public bool RemoveSequence(string instrumentName, Guid sequenceId) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager && manager.RemoveSequence(sequenceId);
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The user identity, the target sequence and the insert position go to the manager
        /// unchanged; an unknown instrument gives false.
        /// </summary>
        public bool InsertSample(string instrumentName, System.Security.Principal.WindowsIdentity user, Guid sequenceId, int sampleIndex, AcquisitionSample sample) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager && manager.InsertSample(user, sequenceId, sampleIndex, sample);
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Wraps the single id in a one-element array and uses the manager's RemoveSamples, the
        /// same path as the plural method below.
        /// </summary>
        public bool RemoveSample(string instrumentName, Guid sequenceId, Guid sampleId) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager && manager.RemoveSamples(sequenceId, new Guid[] { sampleId });
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Always goes to the default instrument, since no instrument name is passed. The
        /// DefaultInstrumentName getter takes and releases a nested reader lock on this same
        /// thread.
        /// </summary>
        internal void UpdateDeviceStatus(string deviceName, DeviceStatus status) {
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[DefaultInstrumentName];
                if (null != manager) {
                    manager.UpdateDeviceStatus(deviceName, status);
                }
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Removes several samples from one sequence in a single manager call; an unknown
        /// instrument gives false.
        /// </summary>
        public bool RemoveSamples(string instrumentName, Guid sequenceId, Guid[] sampleIds) {
            if (string.IsNullOrEmpty(instrumentName)) {
                instrumentName = DefaultInstrumentName;
            }
            _lockInstruments.AcquireReaderLock(-1);
            try {
                InstrumentManager manager = _instrumentManagers[instrumentName];
                return null != manager && manager.RemoveSamples(sequenceId, sampleIds);
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns null for a null or empty string; otherwise the pieces between semicolons, with
        /// empty pieces kept. For example, "A;;B" gives ["A", "", "B"], and "A;B;" gives ["A", "B",
        /// ""].
        /// </summary>
        private static List<string> SplitPaths(string paths) {
            List<string> result = null;
            if (string.IsNullOrEmpty(paths)) {
                return result;
            }
            string[] parts = paths.Split(new char[] { ';' });
            if (0 < parts.Length) {
                result = parts.ToList();
            }
            return result;
        }
        /// <summary>
        /// Stored paths are upper-cased with the invariant culture and joined with semicolons. With
        /// nothing stored yet, all given paths are joined in order. Otherwise a path is appended
        /// only if its upper-case form does not occur anywhere in the stored string. That is a
        /// substring test, so a path already contained in a stored one is not added. Paths given in
        /// the same call are not compared with one another.
        /// </summary>
        public void AddAssemblyResolvePaths(string[] paths) {
            if (null == paths) {
                return;
            }
            if (0 == paths.Length) {
                return;
            }
            string currentPaths = ConfigInfo.AcqSvcAssemblyResolvePaths;
            string updatedPaths = string.Empty;
            if (string.IsNullOrEmpty(currentPaths)) {
                for (int i = 0; i < paths.Length; ++i) {
                    if (0 != i) {
                        updatedPaths += ";";
                    }
                    updatedPaths += paths[i].ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                }
            } else {
                updatedPaths = currentPaths;
                foreach (string path in paths.Where(t => !currentPaths.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Contains(t.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))) {
                    updatedPaths += ";";
                    updatedPaths += path.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            // The setting is written only when something is left to store, which with nothing
            // stored before means at least one non-empty path was given.
            if (!string.IsNullOrEmpty(updatedPaths)) {
                ConfigInfo.AcqSvcAssemblyResolvePaths = updatedPaths;
            }
        }
        /// <summary>
        /// Removal matches whole entries against each given path's upper-case form, and List.Remove
        /// drops only the first match. For example, "A;B;A" with ["a"] becomes "B;A". The rejoined
        /// value is written back even if nothing was removed, and nothing is written when no value
        /// was stored.
        /// </summary>
        public void RemoveAssemblyResolvePaths(string[] paths) {
            if (null == paths) {
                return;
            }
            if (0 == paths.Length) {
                return;
            }
            List<string> currentPaths = SplitPaths(ConfigInfo.AcqSvcAssemblyResolvePaths);
            if (null != currentPaths) {
                foreach (string path in paths.Where(t => currentPaths.Contains(t.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))) {
                    currentPaths.Remove(path.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                }
                int count = 0;
                string updatedPaths = string.Empty;
                foreach (string path in currentPaths) {
                    if (0 != count) {
                        updatedPaths += ";";
                    }
                    updatedPaths += path;
                    ++count;
                }
                ConfigInfo.AcqSvcAssemblyResolvePaths = updatedPaths;
            }
        }
        /// <summary>
        /// Runs RegAppID.exe from the directory of the executing assembly and blocks until it
        /// exits, since WaitForExit without a timeout waits indefinitely. The exit code is not
        /// read; only exceptions are traced.
        /// </summary>
        public void ExecuteRegAppID(string appId) {
            try {
                Process p = new Process();
                p.StartInfo.FileName = System.IO.Path.Combine(
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                    "RegAppID.exe");
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // A blank id is passed as given. Otherwise quotes are removed, trailing
                // backslashes trimmed and the result wrapped in quotes, because a backslash just
                // before a closing quote would escape it under Windows command-line parsing; for
                // example, C:\Data\ becomes "C:\Data".
                p.StartInfo.Arguments = string.IsNullOrEmpty(appId) ? appId : "\"" + appId.Replace("\"", string.Empty).TrimEnd('\\') + "\"";
                p.StartInfo.UseShellExecute = false;
                p.Start();
                p.WaitForExit();
                p.Close();
            } catch (Exception error) {
                Tracing.WriteLine(Tracing.Severity.Error, "RunManager.ExecuteRegAppID", error.Message);
            }
        }

        /// <summary>
        /// Sends the message to the default instrument's manager; the default name is read while
        /// this thread already holds the reader lock.
        /// </summary>
        public void Request(VIExtensionMessage message) {
            try {
                _lockInstruments.AcquireReaderLock(-1);
                InstrumentManager manager = _instrumentManagers[DefaultInstrumentName];
                if (null != manager) {
                    manager.Request(message);
                }
            } finally {
                _lockInstruments.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Every On method below follows this pattern. SyncRoot is held for the whole broadcast, so
        /// monitors are called one after another, and Register or Unregister waits until the
        /// broadcast ends. Entries that are null or whose call throws are collected, then removed
        /// from the highest index down, so one failing monitor does not stop the others from being
        /// told.
        /// </summary>
        public void OnConfigurationChanged() {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.ConfigurationChanged();
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnConfigurationChanged()", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Tells every monitor that the named instrument's sequence list changed, using the same
        /// drop-on-failure pattern.
        /// </summary>
        public void OnSequenceListChanged(string instrumentName) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.SequenceListChanged(instrumentName);
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnConfigurationChanged()", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Tells every monitor which sequence changed on which instrument.
        /// </summary>
        public void OnSequenceChanged(string instrumentName, Guid sequenceId) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.SequenceChanged(instrumentName, sequenceId);
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnSequenceChanged", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Passes a run event to every monitor. Any monitor that throws is removed, so it gets no
        /// more events until it registers again.
        /// </summary>
        public void OnRunEventNotify(string instrumentName, RunEventInfo info) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.RunEventNotify(instrumentName, info);
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnRunEventNotify", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Besides outside callers, ExecuteStateMachine calls this once for each manager after a
        /// reload, so monitors learn the run states of the newly loaded instruments.
        /// </summary>
        public void OnRunStateChanged(string instrumentName, RunStateInfo info) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.RunStateChanged(instrumentName, info);
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnRunStateChanged", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Called by Stop, Pause and Resume. Stop calls it before clearing the list, so current
        /// monitors still hear that the service stopped.
        /// </summary>
        public void OnServiceStateChange(ServiceStateEvent serviceStateEvent) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.ServiceStateChanged(serviceStateEvent);
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnServiceStateChange", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a device status change to every monitor, dropping any that fail.
        /// </summary>
        public void OnDeviceStatusChanged(string instrumentName, DeviceStatusInfo status) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.DeviceStatusChanged(instrumentName, status);
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnDeviceStatusChanged", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }// lock
        }

        /// <summary>
        /// Each successful delivery is traced in addition, so the trace shows one line for each
        /// monitor reached.
        /// </summary>
        public void OnDeviceEventRaised(string instrumentName, DeviceEventInfo deviceEventInfo) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.DeviceEventRaised(instrumentName, deviceEventInfo);
                            Tracing.WriteLine(Tracing.Severity.Info, "RunManager.OnDeviceEventRaised", "Called");
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnDeviceEventRaised", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Tells every monitor that the named instrument paused.
        /// </summary>
        public void OnPaused(string instrumentName) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.Paused(instrumentName);
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnDeviceStatusChanged", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Tells every monitor that the named instrument resumed.
        /// </summary>
        public void OnResumed(string instrumentName) {
            lock (_monitors.SyncRoot) {
                List<int> indexToRemove = null;
                for (int i = 0; i < _monitors.Count; ++i) {
                    try {
                        IMonitor monitor = (IMonitor)_monitors[i];
                        if (null != monitor) {
                            monitor.Resumed(instrumentName);
                        } else {
                            if (null == indexToRemove) {
                                indexToRemove = new List<int>();
                            }
                            indexToRemove.Add(i);
                        }
                    } catch (Exception error) {
                        Tracing.WriteLine(Tracing.Severity.Error, "RunManager.OnResumed", error.Message);
                        if (null == indexToRemove) {
                            indexToRemove = new List<int>();
                        }
                        indexToRemove.Add(i);
                    }
                }
                if (null != indexToRemove) {
                    for (int i = indexToRemove.Count - 1; 0 <= i; --i) {
                        this._monitors.RemoveAt(indexToRemove[i]);
                    }
                }
            }
        }

        #region Private Members

        /// <summary>
        /// Set by ReloadInstruments on any thread and read by passes on another. Volatile makes
        /// each read see the latest write.
        /// </summary>
        private volatile bool _shouldLoadInstruments = false;
        /// <summary>
        /// Service-wide pause flag, set by Pause() and cleared by Resume() and Start.
        /// </summary>
        private volatile bool _shouldPause = false;
        /// <summary>
        /// Set by Stop and cleared by Start; each pass reads it once at its start.
        /// </summary>
        private volatile bool _shouldAbort = false;
        /// <summary>
        /// Null until Start and again after Stop; GetRunStateInfo treats null as a service that is
        /// not running.
        /// </summary>
        private Thread _thread;
        /// <summary>
        /// Client calls take the reader lock and Load or Unload take the writer lock, always with
        /// an unbounded wait.
        /// </summary>
        private readonly ReaderWriterLock _lockInstruments = new ReaderWriterLock();
        /// <summary>
        /// Although the list is synchronized, each method that scans and then changes it also locks
        /// SyncRoot, so the scan and the removal act as one unit. Entries may be remoting proxies
        /// to clients.
        /// </summary>
        private readonly ArrayList _monitors = ArrayList.Synchronized(new ArrayList());
        /// <summary>
        /// Created by the field initializer, which runs before the constructor body, so the blocker
        /// exists even when the constructor's try block fails.
        /// </summary>
        private readonly BlockLegacyInstrumentReconfiguration _blockLegacyReconfiguration = new BlockLegacyInstrumentReconfiguration();

        // state machine variables
        private bool _shouldCheckDeviceStatus = true;
        /// <summary>
        /// Set by passes on any thread, not only timer ticks, so it means that some pass is
        /// running.
        /// </summary>
        private volatile bool _isInTimerHandler = false; // true when in execution of timer event handler

        // only used in the context of the timer handler;
        // indicate whether notification to the client is finished
        private volatile bool _isProcessingRunStateTransition = false;
        // used in timer handler context only
        private volatile RunState _runStateInProcessing;

        // used in background context and timer handler context
        private volatile bool _needRerun = false;

        /// <summary>
        /// Filled by Load; the order of its entries fixes which instrument is the default.
        /// </summary>
        private readonly InstrumentManagerCollection _instrumentManagers;
        /// <summary>
        /// The same relocator is given to the instrument manager collection, and the run manager
        /// thread starts and stops it.
        /// </summary>
        private readonly FileRelocator _fileRelocator;
        /// <summary>
        /// Also used as the monitor for the two audit logging methods, so batches of records from
        /// different threads are written one at a time.
        /// </summary>
        private AcquisitionCFRClient _acquisitionCFRClient;
        /// <summary>
        /// Passed to ConfigInfo.GetPollingInterval when the timer is set up; the timer reads its
        /// interval in milliseconds.
        /// </summary>
        private const int PollingInterval = 2000;
        #endregion
    }
}
