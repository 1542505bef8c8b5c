using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Data.CommonDataExchange;
using NetMQ;
using NetMQ.Sockets;
using ServiceController = ServiceProcessStandIn.ServiceController;
using ServiceControllerStatus = ServiceProcessStandIn.ServiceControllerStatus;

namespace BrimerelFisher.Foundation.AcquisitionService
{
    public class AcquisitionCFRClient : IDisposable
    {
        /// <summary>
        /// The address to which incomming messages comes.
        /// </summary>
        public string MyAddress
        {
            get { return "tcp://localhost:5188"; }
        }

        /// <summary>
        /// Name of the cfr service.
        /// </summary>
        public static string AuditingServiceName
        {
            get { return "DaltelixDatabaseService"; }
        }

        /// <summary>
        /// Returns the class ID for the CFRSessionInfo object.
        /// </summary>
        public static string CFRSessionClassId
        {
            get { return (CFRSessionInfo.Identifier); }
        }

        /// <summary>
        /// The session information is to be provided by the client.
        /// </summary>
        public CFRSessionInfo SessionInfo { get; set; }

        // Managed resources go here (like other IDisposable objects)

        /// <summary>
        /// For sending messages to the CFR service
        /// </summary>
        private PushSocket _sink; //PUSH

        /// <summary>
        /// Collection of incomming messages
        /// </summary>
        private ObservableCollection<string> _incomingMessages = new ObservableCollection<string>();

        /// <summary>
        /// Used to notify the listener thread to exit. Set to true when we have been disconnected.
        /// </summary>
        private bool isExisting = false;

        /// <summary>
        /// The thread that receives responses from the service.
        /// </summary>
        private Thread _listeningThread;

        /// <summary>
        /// Used to wait on the CFR service to begin running.
        /// </summary>
        private readonly AutoResetEvent WaitServicesReady = new AutoResetEvent(false);

        /// <summary>
        /// How long Connect waits for an installed auditing service to be running.
        /// </summary>
        private static readonly TimeSpan AuditingServiceStartTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Initializes a new instance with empty session information.
        /// </summary>
        public AcquisitionCFRClient()
        {
            SessionInfo = new CFRSessionInfo();
        }

        /// <summary>
        /// Sets up the communication channel between this applicaion (which opens CFRClient) and the CFR server.
        /// 
        /// </summary>
        /// <param name="computerName">The computer name.</param>
        /// <param name="userFullName">Full name of the user.</param>
        /// <param name="appName">Name of the application.</param>
        public void Connect(string computerName, string userFullName, string appName)
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.Connect", "enter");

                //Is our service installed?
                if (!IsServiceInstalled(AuditingServiceName)) return;

                //if service is running, we need to wait until its running before continuing. Will also wait after it's been running for 2 seconds.
                var auditThread = new Thread(WaitOnAuditingService);
                auditThread.Start();
                // Blocks the calling thread until WaitOnAuditingService signals, which happens
                // 2 s after the service reports Running or the wait for it times out.
                WaitServicesReady.WaitOne();  //blocking call
                if (!IsServiceInThisState(AuditingServiceName, ServiceControllerStatus.Running)) return;

                //Everything should be in place for communication. Generate the session ID.
                SessionInfo.Connect(MyAddress, computerName, userFullName, appName);

                //Listen for responses
                SetupListenerSocket();

                //Now we can safely setup the sender
                SetupSenderSocket();

                SessionInfo.Action = LatestOperation.Connect;
                SendMessage(SessionInfo);
                // Set after the send returns and can later be overwritten by the service's reply
                // in ReceivedFrameStringCollectionChanged.
                SessionInfo.Status = SessionStatus.Connected;
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionCFRClient.Connect", ex.Message);
            }
            finally
            { Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.Connect", "exit"); }
        }

        /// <summary>
        /// Waits until the auditing service is running, then signals that communication may start.
        /// </summary>
        private void WaitOnAuditingService()
        {
            Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.WaitOnAuditingService", "enter");
            //wait for service to start running
            var start = DateTime.Now;
            do
            { Thread.Sleep(100); }
            while (!IsServiceInThisState(AuditingServiceName, ServiceControllerStatus.Running) && DateTime.Now - start < AuditingServiceStartTimeout);

            //have the accquistionCFRClient thread wait for 2 more seconds for things to stabilize (like the socket queue to be setup) 
            Thread.Sleep(2000);

            //tell the original thread that's it's okay to continue - it should now be safe to send messages back.
            WaitServicesReady.Set();

            Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.WaitOnAuditingService", "exit");
        }


        /// <summary>
        /// Sets up the queue which we use to observe and retrieve the responses from the service.
        /// </summary>
        private void SetupListenerSocket()
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.SetupListenerSocket", "enter");

                //_incomingMessages is an observable collection. It contain received frame, when a message is received.
                //When _incomingMessages collection change, ReceivedFrameStringCollectionChanged will be triggered
                _incomingMessages.CollectionChanged -= ReceivedFrameStringCollectionChanged;
                _incomingMessages.CollectionChanged += ReceivedFrameStringCollectionChanged;

                //Process messages from all sockets
                isExisting = false;
                if (_listeningThread == null || !_listeningThread.IsAlive)
                {
                    _listeningThread = new Thread(Listen);
                    _listeningThread.Start();
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionCFRClient.setupListenerSocket", ex.Message);
            }
            finally
            { Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.SetupListenerSocket", "exit"); }
        }

        /// <summary>
        /// Sets up the client's socket (a ZMQ-PUSH) which is used for posting messages to the service. Since messages are
        /// just event messages (one way type messages), then there's no need for the normal reply/request, etc.
        /// </summary>
        private void SetupSenderSocket()
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.SetupSenderSocket", "enter");

                //Since we are reconnecting we ued to Disconnect the previous end point
                if (null != _sink)
                    _sink.Disconnect(CFRSessionInfo.ServerAddress); //Note "Disconnect" does not throw an exception if end point does not exist.

                //Now we can safely setup the sender
                _sink = new PushSocket();
                _sink.Connect(CFRSessionInfo.ServerAddress);
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionCFRClient.setupSenderSocket", ex.Message);
            }
            finally
            { Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.SetupSenderSocket", "exit"); }
        }

        /// <summary>
        /// Add new InstErrorRecords to the local DB.
        /// </summary>
        /// <param name="instErrorRecords">List of InstErrorRecords to be added.</param>
        /// <param name="localDBName">Full File name for the local DB.</param>
        public void AddLocalInstErrorRecords(List<CFRInstErrorRecord> instErrorRecords, string localDBName)
        {
            Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.AddLocalInstErrorRecords", "enter");
            AddInstErrorRecords(instErrorRecords, localDBName);
            Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.AddLocalInstErrorRecords", "exit");
        }

        /// <summary>
        /// Add new InstErrorRecords to the global history DB.
        /// </summary>
        /// <param name="instErrorRecords">List of InstErrorRecords to be added.</param>
        public void AddGlobalInstErrorRecords(List<CFRInstErrorRecord> instErrorRecords)
        {
            Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.AddGlobalInstErrorRecords", "enter");
            AddInstErrorRecords(instErrorRecords);
            Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.AddGlobalInstErrorRecords", "exit");
        }

        /// <summary>
        /// Send a message with added InstErrorRecords.
        /// </summary>
        /// <param name="instErrorRecords">List of InstErrorRecords to be added.</param>
        /// <param name="localDBName">If not empty, the records will be added to the local db; otherwise, they will be added to the global history DB.</param>
        private void AddInstErrorRecords(List<CFRInstErrorRecord> instErrorRecords, string localDBName = "")
        {
            try
            {
                //If communication was not established, return.
                if (!AmIConnected())
                    return;

                // An empty localDBName, the default, sends the records to the global history
                // database. A non-empty name sends them to that local database.
                var records = new CFRInstErrorRecords(SessionInfo.SessionId, instErrorRecords, localDBName);
                SendMessage(records); //asynchronously
            }

            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionCFRClient.AddInstErrorRecords", ex.Message);
            }
        }

        /// <summary>
        /// Add new FileTrackingRecord.
        /// </summary>
        /// <param name="fullFileName">Full name of the file name.</param>
        /// <param name="AuditData">The sequence audit data.</param>
        /// <param name="fileStatus">The file status.</param>
        public void AddFileTrackingRecord(string fullFileName, CFRSequenceAuditData AuditData, CFRFileStatus fileStatus)
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.AddFileTrackingRecord", "enter");

                //If communication was not established, return.
                if (!AmIConnected())
                    return;

                var fileRecord = new CFRFileChangesRecord(SessionInfo.SessionId, fullFileName, AuditData, fileStatus);
                SendMessage(fileRecord); //asynchronously

            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionCFRClient.AddFileTrackingRecord", ex.Message);
            }
            finally
            { Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.AddFileTrackingRecord", "exit"); }
        }

        /// <summary>
        /// Send a message.
        /// </summary>
        /// <typeparam name="T">Type that has been Serializable with DataContract attribute</typeparam>
        /// <param name="dataContractToBeSerialized">An instance of type T.</param>
        private void SendMessage<T>(T dataContractToBeSerialized)
        {
            // T must be serializable by the data-contract JSON helper. Failures here or in
            // SendFrame propagate to the caller, and the Add methods catch and trace them.
            string message = DCJsonSerializationHelper.ToJson<T>(dataContractToBeSerialized);
            _sink.SendFrame(message);
            Console.WriteLine("sending message...");
        }

        public bool AmIConnected()
        {
            return SessionInfo.AmIConnected;
        }

        /// <summary>
        /// End this session.
        /// </summary>
        public void EndSession()
        {
            // Only asks the service to end the session. Status and the sockets are left unchanged
            // here, and teardown happens when the service's reply arrives in
            // ReceivedFrameStringCollectionChanged.
            SessionInfo.Action = LatestOperation.Disconnect;

            // send a message to service.
            SendMessage(SessionInfo); //asynchronously

            Console.WriteLine("disconnecting...");
        }

        #region implemented methods.

        /// <summary>
        /// Listens the asyncronously for responses from the service.
        /// </summary>
        private void Listen()
        {
            try
            {
                Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.Listen", "enter");
                // Receives the service's replies on MyAddress. The socket is disposed when the
                // loop exits or an exception ends the thread.
                using (PullSocket receiver = new PullSocket(MyAddress))
                {
                    while (!isExisting) //we will keep listening until the thread is signaled to stop
                    {
                        Console.WriteLine("listening...");
                        string result = receiver.ReceiveFrameString();
                        Console.WriteLine("adding response... {0}", result);
                        // Add raises CollectionChanged synchronously on this listener thread, so
                        // the reply is handled and removed before the next receive. The handler
                        // removes items during the event, which ObservableCollection allows only
                        // while one handler is subscribed; a second subscriber would make that
                        // Remove throw InvalidOperationException.
                        _incomingMessages.Add(result);
                        // Short pause between receives. The loop rate is still governed by the
                        // blocking receive.
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionCFRClient.Listen", ex.Message);
            }
            finally
            { Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.Listen", "exit"); }
        }

        /// <summary>
        /// Receiveds the frame string collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void ReceivedFrameStringCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Skips the Remove notifications that this handler raises when it clears handled
            // messages.
            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.ReceivedFrameStringCollectionChanged", "Enter");
            // Removals are collected and done after the loop, so e.NewItems is not touched while
            // it is enumerated. Every message is removed whether or not it parsed or matched, so
            // the collection does not grow.
            var messagesToBeRemoved = new List<String>();

            foreach (var item in e.NewItems)
            {
                Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.ReceivedFrameStringCollectionChanged", item as string);
                messagesToBeRemoved.Add(item as string);

                try
                {
                    // Only the class id is read first to pick the full type. Messages of any other
                    // class are ignored but still removed.
                    var cfrClassId = DCJsonSerializationHelper.FromJson<CFRClassId>(item as string);

                    if (cfrClassId.ClassId == CFRSessionClassId)
                    {
                        var cfrSessionInfo = DCJsonSerializationHelper.FromJson<CFRSessionInfo>(item as string);

                        // Replies for other sessions are ignored.
                        if (cfrSessionInfo.SessionId == SessionInfo.SessionId)
                        {
                            // The listener thread updates the session state while other threads
                            // read it through AmIConnected.
                            lock (SessionInfo)
                            {
                                // The service reporting this session as not connected while it is
                                // still connected locally means the service ended the session. The
                                // sender is detached and the listener loop is told to stop.
                                if (!cfrSessionInfo.AmIConnected && SessionInfo.AmIConnected)
                                {
                                    _sink.Disconnect(CFRSessionInfo.ServerAddress);
                                    // Listen checks this flag only after ReceiveFrameString
                                    // returns, so the loop exits after the next frame arrives, not
                                    // immediately.
                                    isExisting = true;
                                }
                                else
                                {
                                    // The service's reply overrides the Action and Status set
                                    // locally in Connect.
                                    SessionInfo.Action = cfrSessionInfo.Action;
                                    SessionInfo.Status = cfrSessionInfo.Status;
                                }
                            }
                        }

                        //else do nothing; this session is not for me...
                    }
                }
                catch (Exception ex)
                {
                    Tracing.WriteLine(Tracing.Severity.Error, "AcquisitionCFRClient.ReceivedFrameStringCollectionChanged", ex.Message);
                }
            }

            foreach (var messageToBeRemoved in messagesToBeRemoved)
                _incomingMessages.Remove(messageToBeRemoved);

            Tracing.WriteLine(Tracing.Severity.Normal, "AcquisitionCFRClient.ReceivedFrameStringCollectionChanged", "Exit");
        }

        /// <summary>
        /// Determines whether [is service installed] [the specified service name].
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>
        ///   <c>true</c> if [is service installed] [the specified service name]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsServiceInstalled(string serviceName)
        {
            return null != ServiceController.GetServices()
                                            .FirstOrDefault(s => s.ServiceName == serviceName);
        }

        private static bool IsServiceInThisState(string serviceName, ServiceControllerStatus state)
        {
            bool isServiceRunning = false;

            try
            {
                ServiceController[] scServices = ServiceController.GetServices();

                if (0 < scServices.Length)
                {
                    if (0 < scServices.Length)
                    {
                        // The name is matched ignoring case here, while IsServiceInstalled
                        // compares with exact case.
                        isServiceRunning = scServices.Where(serviceController => 0 == String.Compare(serviceController.ServiceName, serviceName, StringComparison.OrdinalIgnoreCase))
                                                     .Any(serviceController => state == serviceController.Status);
                    }
                }
            }
            catch (Exception) { }

            return isServiceRunning;
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // These are just clean up for the managed resources (other IDisposable objects)
                // If this thread is being finalized then it's unnecessary to reduce the reference count
                // for those objects since they will be garbage collected anyway.
                ReleaseManagedResources();
            }

            ReleaseUnmangedResources();
        }

        private void ReleaseManagedResources()
        {
            // The disconnect message is sent only for a connected session, and only on the
            // Dispose(true) path. Finalization sends nothing.
            if (AmIConnected())
            {
                EndSession();
            }
        }

        private void ReleaseUnmangedResources()
        {
        }

        ~AcquisitionCFRClient()
        {
            Dispose(false);
        }
    }
}
