/*
 * Receives JSON audit messages on a pull socket and writes them to the CFR audit database through
 * one CFRUtility per session. The constructor starts a background listen thread. That thread first
 * blocks until a helper thread sees the auditing Windows service Running, then polls the socket
 * and appends each frame to an observable collection. Each add fires the collection-changed
 * handler on that same thread, so messages are handled one at a time and routed by ClassId to
 * session handling, instrument-error logging or file-change logging. Session start stores a
 * CFRUtility and a reply push socket under the session id, and the logging handlers act only for
 * sessions stored there.
 */
using NetMQ;
using NetMQ.Sockets;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ServiceProcessStandIn;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Data.CommonDataExchange;
using BrimerelFisher.Foundation.QueueManager;

namespace BrimerelFisher.Foundation.Auditing.CFRDBService
{
    /// <summary>
    /// Both dictionaries are keyed by session id. They are touched by the handlers, which run on
    /// the listen thread, and by Dispose.
    /// </summary>
    public class AuditingCFRSink : IDisposable
    {
        /// <summary>
        /// One push socket per session id, used to reply to the client address the session sent. It
        /// is created on the first session message for that id and removed on StopSession.
        /// </summary>
        private readonly Dictionary<string, PushSocket> _clientConnectionMapping = new Dictionary<string, PushSocket>();
        /// <summary>
        /// One CFRUtility per session id. An entry exists only after a StartSession whose database
        /// check and registration both returned zero, and the logging handlers drop messages for
        /// sessions missing here.
        /// </summary>
        private readonly Dictionary<string, CFRUtility> _cfrUtilityMapping = new Dictionary<string, CFRUtility>();
        private const string PlatformProductName = "Foundation Platform";
        /// <summary>
        /// Values start at 1, so Fatal through Info map to 1 through 4 and are cast straight to
        /// TraceLevel in WriteLine.
        /// </summary>
        private enum Severity { Fatal=1, Error, Warning, Info}
        private ObservableCollection<string> _incomingMessages = new ObservableCollection<string>();
        private readonly AutoResetEvent WaitServicesReady = new AutoResetEvent(false);
        /// <summary>
        /// Volatile because Dispose clears it from another thread while the listen loop reads it on
        /// every pass.
        /// </summary>
        private volatile bool _listening = true;
        public AuditingCFRSink()
        {
            _incomingMessages = new ObservableCollection<string>();
            // The handler is attached before the listen thread starts, so every frame the thread
            // adds is processed.
            _incomingMessages.CollectionChanged += ReceivedFrameStringCollectionChanged;

            // Background thread, so a running listen loop does not keep the process alive.
            Thread listenThread = new Thread(Listen) { IsBackground = true };
            listenThread.Start();
        }

        /// <summary>
        /// Sends a trace entry under the platform product name. Any exception from tracing is
        /// swallowed, so logging cannot interrupt message handling.
        /// </summary>
        private static void WriteLine(Severity severity, string methodName, String message)
        {
            try
            {
                ClientMessage.Trace(MsgPriority.Normal, (TraceLevel)severity, 0, Guid.Empty, PlatformProductName,
                                    methodName, message, true);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Must match the ServiceName the hosting Windows service sets, because
        /// WaitOnAuditingService polls the service controller for this name.
        /// </summary>
        public static String AuditingServiceName
        {
            get
            {
                return "DaltelixDatabaseService";
            }
        }


        /// <summary>
        /// These class ids are compared with the ClassId field of each incoming message to pick its
        /// handler.
        /// </summary>
        public String CFRSessionClassId
        {
            get
            {
                return CFRSessionInfo.Identifier;
            }

        }
        public String CFRInstErrorRecordsClassId
        {
            get
            {
                return CFRInstErrorRecords.Identifier;
            }
        }

        public String CFRFileChangesRecordClassId
        {
            get
            {
                return CFRFileChangesRecord.Identifier;
            }
        }

        /// <summary>
        /// Address the pull socket is opened on, taken from CFRSessionInfo.
        /// </summary>
        public String MyAddress
        {
            get
            {
                return CFRSessionInfo.ServerAddress;
            }
        }

        /// <summary>
        /// Runs on the background thread for the sink's lifetime. It returns once Dispose clears
        /// _listening, or after any exception, which is logged.
        /// </summary>
        private void Listen()
        {                     
            try
            {
                WriteLine(Severity.Info, "AuditingCFRSink.Listen", "enter");

                // The helper thread polls the service controller, and WaitOne blocks until it
                // signals, so no socket is opened before the auditing service reports Running.
                Thread t = new Thread(WaitOnAuditingService);
                t.Start();
                WaitServicesReady.WaitOne();

                using (PullSocket pullSocket = new PullSocket(MyAddress))
                {
                    while (_listening)
                    {
                        string incomingString;
                        // Waits up to 100 ms for a frame, then sleeps 10 ms, so a cleared
                        // _listening flag is seen within about 110 ms.
                        if (pullSocket.TryReceiveFrameString(TimeSpan.FromMilliseconds(100), out incomingString))
                        {
                            // Add raises CollectionChanged synchronously, so the frame is fully
                            // handled on this thread before the next receive.
                            _incomingMessages.Add(incomingString);
                        }
                        Thread.Sleep(10);
                    }
                }

            }
            catch (Exception e)
            {
                WriteLine(Severity.Error, "AuditingCFRSink.Listen", "error: " + e.Message);
            }
            finally
            {
                WriteLine(Severity.Info, "AuditingCFRSink.Listen", "exit");
            }
   
        }

        /// <summary>
        /// Only Add events are processed. The Remove calls at the end raise Remove events, which
        /// return here at once.
        /// </summary>
        private void ReceivedFrameStringCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            WriteLine(Severity.Info, "AuditingCFRSink.ReceivedFrameStringCollectionChanged", "enter");
            // Handled strings are gathered and removed after the loop, so the collection does not
            // keep every received frame.
            List<string> messagesToRemove=new List<string>();

            foreach (var item in e.NewItems)
            {
                WriteLine(Severity.Info, "AuditingCFRSink.ReceivedFrameStringCollectionChanged", item as string);
                messagesToRemove.Add(item as string);
                try
                {
                    // The frame is parsed once just for ClassId, and the chosen handler parses it
                    // again as its full type. A ClassId that matches none of the three is dropped
                    // silently; a parse failure is logged and the loop moves to the next item.
                    CFRClassId id = DCJsonSerializationHelper.FromJson<CFRClassId>(item as string);

                    if (id.ClassId == CFRSessionClassId)
                    {
                        HandleSessionRequest(item as string);
                    }
                    else if (CFRInstErrorRecordsClassId == id.ClassId)
                    {
                        LogInstrumentErrorsToCfrAudit(item as string);
                    }
                    else if (CFRFileChangesRecordClassId == id.ClassId)
                    {
                        LogFileChangesToCfrAudit(item as string);
                    }
                }
                catch (Exception ex)
                {
                    WriteLine(Severity.Error, "AuditingCFRSink.ReceivedFrameStringCollectionChanged", "error: " + ex.Message);
                }

                
            }

            foreach (string item in messagesToRemove)
            {
                _incomingMessages.Remove(item);
            }

            WriteLine(Severity.Info, "AuditingCFRSink.ReceivedFrameStringCollectionChanged", "exit");

        }


        /// <summary>
        /// Replies to the client with the session info it sent, with Status updated. Example:
        /// StartSession for S, with IsDatabaseConfigured and RegisterAppSession both returning 0,
        /// stores a CFRUtility under S, sets Success, opens a push socket to ClientAddress and
        /// sends the JSON back. A later StopSession for S sets Stopped, sends that reply, then
        /// removes S from both maps.
        /// </summary>
        private void HandleSessionRequest(string message)
        {
            try
            {
                WriteLine(Severity.Info, "AuditingCFRSink.HandleSessionRequest", "enter with message: " + message);

                var sessionInfo = DCJsonSerializationHelper.FromJson<CFRSessionInfo>(message);

                // A message without a client address gets no reply and changes no state.
                if (sessionInfo != null && !String.IsNullOrEmpty(sessionInfo.ClientAddress))
                {
                    if (sessionInfo.Action == LatestOperation.StartSession)
                    {
                        // Reuses the utility of a session already started, so a repeated
                        // StartSession does not add a second map entry.
                        CFRUtility cfrUtility = _cfrUtilityMapping.ContainsKey(sessionInfo.SessionId) ? _cfrUtilityMapping[sessionInfo.SessionId] : new CFRUtility();

                        // A nonzero result from either call leaves Status as it arrived in the
                        // message, and the reply below is still sent.
                        if (cfrUtility.IsDatabaseConfigured() == 0) 
                        {
                            if (cfrUtility.RegisterAppSession(sessionInfo.ComputerName, sessionInfo.UserFullName, sessionInfo.UserFullName, sessionInfo.AppName) == 0)
                            {
                                if (!_cfrUtilityMapping.ContainsKey(sessionInfo.SessionId))
                                {
                                    _cfrUtilityMapping.Add(sessionInfo.SessionId, cfrUtility);
                                }
                                sessionInfo.Status = SessionStatus.Success;
                            }                        
                        }
                    }
                    else if ((LatestOperation.StopSession == sessionInfo.Action))
                    {
                        sessionInfo.Status = SessionStatus.Stopped;
                    }

                    // The socket is created before the reply, so a failed start or a stop for an
                    // unknown session is still answered.
                    if (!_clientConnectionMapping.ContainsKey(sessionInfo.SessionId))
                    {
                        PushSocket s = new PushSocket(null);
                        s.Connect(sessionInfo.ClientAddress);
                        _clientConnectionMapping.Add(sessionInfo.SessionId, s);
                    }

                    _clientConnectionMapping[sessionInfo.SessionId].SendFrame(DCJsonSerializationHelper.ToJson(sessionInfo));

                    // Cleanup runs after the send, so the Stopped reply goes out before the socket
                    // is disconnected and dropped.
                    if (LatestOperation.StopSession == sessionInfo.Action)
                    {
                        if (_cfrUtilityMapping.ContainsKey(sessionInfo.SessionId))
                        {
                            _cfrUtilityMapping.Remove(sessionInfo.SessionId);
                        }
                        if (_clientConnectionMapping.ContainsKey(sessionInfo.SessionId))
                        {
                            _clientConnectionMapping[sessionInfo.SessionId].Disconnect(sessionInfo.ClientAddress);
                            _clientConnectionMapping.Remove(sessionInfo.SessionId);
                        }
                    }
                }


            }
            catch (Exception e)
            {
                WriteLine(Severity.Error, "AuditingCFRSink.HandleSessionRequest", "error: " + e.Message);
            }   
            finally
            {
                WriteLine(Severity.Info, "AuditingCFRSink.HandleSessionRequest", "exit");
            }
        }

        /// <summary>
        /// Writes one file-tracking record for a stored session and commits it at once. Messages
        /// with no audit data or file name, or for a session not in the utility map, are ignored.
        /// </summary>
        private void LogFileChangesToCfrAudit(string message)
        {
            try
            {
                WriteLine(Severity.Info, "AuditingCFRSink.LogFileChangesToCfrAudit", "enter with message: " + message);

                var fileChangesRecord = DCJsonSerializationHelper.FromJson<CFRFileChangesRecord>(message);

                if (fileChangesRecord.AuditData == null || String.IsNullOrEmpty(fileChangesRecord.FullFileName))
                {
                    return;
                }

                if ((_cfrUtilityMapping == null) || (!_cfrUtilityMapping.ContainsKey(fileChangesRecord.SessionId)))
                    return;

                var fileTrackingRecord = new DBFileTrackingRecord();
                // Example: FullFileName C:\data\run1.raw gives FileName run1.raw and directory
                // C:\data, which becomes C:\data\ once a separator is appended.
                var fileName = System.IO.Path.GetFileName(fileChangesRecord.FullFileName);
                if (fileName != null)
                {
                    fileTrackingRecord.FileName = fileName;
                }

                var filePath = System.IO.Path.GetDirectoryName(fileChangesRecord.FullFileName);
                if (filePath != null)
                {
                    // A separator is appended only if missing, so a path already ending in either
                    // separator kind is not doubled.
                    if (!filePath.EndsWith(Char.ToString(System.IO.Path.DirectorySeparatorChar)) &&
                        !filePath.EndsWith(Char.ToString(System.IO.Path.AltDirectorySeparatorChar)))
                    {
                        filePath += System.IO.Path.DirectorySeparatorChar;
                    }
                    fileTrackingRecord.FilePath = filePath;
                }
                fileTrackingRecord.FileStatusLong = (long)fileChangesRecord.FileStatus;

                fileTrackingRecord.ApplicationName = fileChangesRecord.AuditData.ClientApplicationName;
                fileTrackingRecord.ComputerName = fileChangesRecord.AuditData.WorkstationName;
                fileTrackingRecord.DataSetName  = fileChangesRecord.AuditData.DataSetName;
                fileTrackingRecord.UserName = fileChangesRecord.AuditData.LogOnName;
                fileTrackingRecord.UserFullName = fileChangesRecord.AuditData.FullName;
                fileTrackingRecord.Comments = fileChangesRecord.AuditData.Comment;

                var fileChanges = new DBFileTrackingCollection {fileTrackingRecord};

                _cfrUtilityMapping[fileChangesRecord.SessionId].AddFileTrackingRecord(fileChanges);
                _cfrUtilityMapping[fileChangesRecord.SessionId].CommitFileTracking();
               
            }
            catch (Exception e)
            {
                WriteLine(Severity.Error, "AuditingCFRSink.LogFileChangesToCfrAudit", "error: " + e.Message);
            }
            finally
            {
                WriteLine(Severity.Info, "AuditingCFRSink.LogFileChangesToCfrAudit", "exit");
            }
        }

        /// <summary>
        /// Copies each received instrument error into a database record and hands the whole batch,
        /// its count and the message's LocalDBName to the session's utility in one call. Empty
        /// lists and sessions not in the map are ignored.
        /// </summary>
        private void LogInstrumentErrorsToCfrAudit(string message)
        {
            try
            {
                WriteLine(Severity.Info, "AuditingCFRSink.LogInstrumentErrorsToCfrAudit", "enter with message: " + message);

                var instrumentErrorList = DCJsonSerializationHelper.FromJson<CFRInstErrorRecords>(message);

                if (instrumentErrorList.InstErrorRecords == null || instrumentErrorList.InstErrorRecords.Count == 0)
                {
                    return;
                }

                if ((_cfrUtilityMapping == null) || (!_cfrUtilityMapping.ContainsKey(instrumentErrorList.SessionId)))
                    return;

                DBInstErrorCollection collection=new DBInstErrorCollection();



                foreach (var cfrInstErrorRecord in instrumentErrorList.InstErrorRecords)
                {
                    var instErrorRecord = new DBInstErrorRecord
                    {
                        DataSetName = cfrInstErrorRecord.DataSetName, 
                        Comments = cfrInstErrorRecord.Comments, 
                        AcquireMode = cfrInstErrorRecord.AcquireMode, 
                        ApplicationName = cfrInstErrorRecord.ApplicationName, 
                        ErrorCode = cfrInstErrorRecord.ErrorCode, 
                        ErrorSeverity = cfrInstErrorRecord.ErrorSeverity, 
                        ErrorString = cfrInstErrorRecord.ErrorString, 
                        FileName = cfrInstErrorRecord.FileName, 
                        FilePath = cfrInstErrorRecord.FilePath, 
                        InstName = cfrInstErrorRecord.InstName, 
                        TimeOffset = cfrInstErrorRecord.TimeOffset,
                        ComputerName = cfrInstErrorRecord.ComputerName,
                        UserFullName = cfrInstErrorRecord.UserFullName,
                        UserName = cfrInstErrorRecord.UserName,
                        DateTime = cfrInstErrorRecord.DateTime,

                    };
                    collection.Add(instErrorRecord);
                }

                _cfrUtilityMapping[instrumentErrorList.SessionId].AddInstErrorRecords(collection, collection.Count,instrumentErrorList.LocalDBName );

            }
            catch (Exception e)
            {
                WriteLine(Severity.Error, "AuditingCFRSink.LogInstrumentErrorsToCfrAudit", "error: " + e.Message);
            }
            finally
            {
                WriteLine(Severity.Info, "AuditingCFRSink.LogInstrumentErrorsToCfrAudit", "exit");
            }
        }


        /// <summary>
        /// Standard dispose pattern: the finalizer calls Dispose(false), which skips the managed
        /// cleanup.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose-only, i.e. non-finalizable logic
                ReleaseManagedResources();
            }

            // shared cleanup logic
            ReleaseUnmangedResources();
        }

        private void ReleaseManagedResources()
        {
            // Clearing the flag ends the listen loop within one poll interval, and its using block
            // then disposes the pull socket.
            _listening = false;
            // Forgets every session, so from here on no handler finds a stored session.
            _clientConnectionMapping.Clear();

            _cfrUtilityMapping.Clear();
     
        }

        private void ReleaseUnmangedResources()
        {
           
        }

        ~AuditingCFRSink()
        {
            Dispose(false);
        }



        //Add new method to check if service is available before server starts running.

        /// <summary>
        /// This is called to wait on the Auditing Service to start
        /// </summary>
        private void WaitOnAuditingService()
        {
            // Runs on its own thread started by Listen. It polls every 100 ms with no upper limit,
            // then waits one more second before setting the event that releases Listen.
            WriteLine(Severity.Info, "AuditingCFRSink.WaitOnAuditingService", "enter");

            do
            {
                Thread.Sleep(100);

            }
            while (!IsServiceInThisState(AuditingServiceName, ServiceControllerStatus.Running));

            //Wait a second in case other RPC interfaces are not up yet.
            Thread.Sleep(1000);
            WaitServicesReady.Set();

            WriteLine(Severity.Info, "AuditingCFRSink.WaitOnAuditingService", "exit");
        }

        /// <summary>
        /// True only if a service with this name, compared case-insensitively, currently has the
        /// given status. An empty service list or any exception yields false, so the caller keeps
        /// polling.
        /// </summary>
        private static bool IsServiceInThisState(String serviceName, ServiceControllerStatus state)
        {
            bool result = false;

            try
            {
                ServiceController[] services = ServiceController.GetServices();

                if (0 >= services.Length || (0 == services.Length))
                    return result;

                if (services.Where(serviceController => 0 == String.Compare(serviceController.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase))
                                     .Any(serviceController => state == serviceController.Status))
                {
                    result = true;
                }
            }
            catch (Exception)
            {
            }

            return result;
        }


    }
}
