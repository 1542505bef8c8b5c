using System;
using System.ServiceModel;
using System.Globalization;
using System.Timers;

using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Duplex proxy to the extension service over a named pipe. A timer started in the constructor
    /// probes the channel every five minutes until the client is closed.
    /// </summary>
    internal sealed class VIExtensionClientBase : DuplexClientBase<IVIExtension>, IVIExtension
    {
        #region Constant Fields 
        
        /// <summary>
        /// Predetermined time that watchdog goes off every 5 minutes
        /// </summary>
        private const int Watchdogtimer = 5 * 60 * 1000;
        #endregion

        #region Fields 
        /// <summary>
        ///  A watchdog timer for checking the validity of channel
        /// </summary>
        private readonly System.Timers.Timer _watchDog = new System.Timers.Timer(Watchdogtimer);    
        /// <summary>
        /// Indicates if the watch dog timer is currently processing
        /// </summary>
        private bool _isProcessingTick;
        #endregion

        #region Properties 
        /// <summary>
        /// ServiceHost Uri is the concatenation of the base address and the relative address.
        /// </summary>
        private static string Uri
        {
            get
            {
                // Invariant culture keeps the endpoint string independent of the machine's
                // regional settings. The base address and the pipe name are joined with a single
                // slash.
                return String.Format(CultureInfo.InvariantCulture, "{0}/{1}", VIExtensionService.Uri, VIExtensionService.PipeName);
            }
        }
        #endregion

        #region ServerInfo Proxy Methods
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="callbackInstance">The callback instance.</param>
        public VIExtensionClientBase(InstanceContext callbackInstance)
            : base(
            callbackInstance, 
                NetNamedPipeBindingHelper.DefaultBinding,
                new EndpointAddress(new Uri(Uri)))
        {
            // The timer is started before the first probe, so it runs even when the service is
            // unreachable at construction time.
            InitializeTimer();
            
            // The constructor never throws for an unreachable service, because IsAlive swallows
            // every exception. A failed first probe goes unnoticed here.
            IsAlive();
        }

        /// <summary>
        /// VIExtensionClient Proxy method for testing connectivity to the client
        /// </summary>
        /// <returns>bool value that tells if client is still alive </returns>
        public bool IsAlive()
        {
            // This starts as false and is only overwritten by a successful call. Any exception
            // therefore reports the link as not alive.
            var isAlive = false;
            // The order of the catch clauses matters. FaultException<VIExtensionFault> must
            // precede FaultException, and the specific communication exceptions must precede
            // CommunicationException, otherwise the compiler rejects the later, unreachable
            // clauses.
            try
            {
                isAlive = this.Channel.IsAlive();
            }
            catch (FaultException<VIExtensionFault>)
            {
                // Theoretically, this exception will not be happened.
                // If one happen the client is terminated without Dispose(), 
                // we may track it.
            }
            catch (FaultException )
            {
                // Theoretically, this exception will not be happened.
                // If one happen the client is terminated without Dispose(), 
                // we may track it.
            }
            catch (CommunicationObjectFaultedException)
            {
                // Current communication channel is faulted, need to re-create one to proceed.
            }
            catch (EndpointNotFoundException )
            {
                // Cannot get the endpoint (server side), server may be down.
            }
            catch (ObjectDisposedException )
            {
                // Can happen when communication has gone wrong. we can safely ignore it in this method.
            }
            catch (CommunicationObjectAbortedException )
            {
                // Communication layer has aborted the communication channel.
            }
            catch (ChannelTerminatedException )
            {
                // Server is shut down, has committed the communication channel. consider call Abort().
            }
            catch (ServerTooBusyException )
            {
                // Server is busy, consider re-try later
            }
            catch (TimeoutException)
            {
                // Timeout occurs during establishing or operating, consider change binding's configuration
            }
            catch (CommunicationException)
            {
                // For all exceptions does not include in foregoing, Catch this exception may help.
            }
            catch (Exception)//Trap other exceptions
            {
            }
            // When the service answers, its own result is returned. When the call fails, the
            // initial false is returned.
            return isAlive;
        }

        /// <summary>
        /// VIExtensionClient Proxy method for receiving event
        /// </summary>
        public void RaiseEvent(string[] addressees, string compressedVIExtensionMessageTransport)
        {
            // Every failure is rethrown as a plain Exception carrying the method name and only the
            // message text. The original exception type and stack trace are not kept as an inner
            // exception.
            try
            {
                // The addressees and the payload are passed through unchecked. Null or empty
                // values go to the service as they are.
                this.Channel.RaiseEvent(addressees, compressedVIExtensionMessageTransport);
            }
            catch (FaultException<VIExtensionFault> e)
            {
                // Theoretically, this exception will not be happened.
                // If one happen the client is terminated without Dispose(), 
                // we may track it.

                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Detail.Details);
            }
            catch (FaultException e)
            {
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (CommunicationObjectFaultedException e)
            {
                // Current communication channel is faulted
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (EndpointNotFoundException e)
            {
                // Cannot get the endpoint of Server
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (ObjectDisposedException e)
            {
                // Can happen when communication has gone wrong.
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (CommunicationObjectAbortedException e)
            {
                // Communication layer has aborted the communication channel.
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (ChannelTerminatedException e)
            {
                // Server is shut down, has committed the communication channel. consider call Abort().
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (ServerTooBusyException e)
            {
                // Server is busy, consider re-try later
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (TimeoutException e)
            {
                // Timeout occurs during establishing or operating, 
                // consider change binding's configuration
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (CommunicationException e)
            {
                // For all exceptions does not include in foregoing items, 
                // Catch this exception may help.
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
            catch (Exception e)//Trap other exceptions
            {
                // This also wraps exceptions thrown by the earlier catch blocks' own "throw new
                // Exception"? No: a throw inside a catch is not caught by a sibling catch. This
                // clause only handles types not listed above.
                throw new Exception("VIExtensionClientBase.RaiseEvent: " + e.Message);
            }
        }

        /// <summary>
        /// Sends a log message to the log file. 
        /// </summary>
        /// <param name="severity">The severity.</param>
        /// <param name="xmlMessage">The XML message.</param>
        public void WriteLog(Severity severity, string xmlMessage)
        {
            // Null or empty messages are dropped silently, with no call to the service.
            if (String.IsNullOrEmpty(xmlMessage))
            {
                return;
            }
            // Unlike the other proxy calls, channel errors here propagate unwrapped to the caller.
            Channel.WriteLog(severity, xmlMessage);
        }

        /// <summary>
        /// Checks if it exists the device in WCF pipe
        /// </summary>
        /// <param name="peerType">type name of the device.</param>
        /// <returns>true if it exists, false otherwise.</returns>
        public bool DeviceExists(string peerType)
        {
            // An invalid peer type returns false without contacting the service.
            if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType))
            {
                return false;
            }

            // Communication exceptions from this call are not caught and reach the caller as they
            // are.
            return Channel.DeviceExists(peerType);
        }

        /// <summary>
        /// Gets the entity mode extension list
        /// </summary>
        /// <returns> string array containing the entity mode extension list </returns>
        public string[] GetEntityModeExtensionList()
        {
            try
            {
                return this.Channel.GetEntityModeExtensionList();
            }
            catch (FaultException<VIExtensionFault> e)
            {
                // For a typed fault, only the server-side Details text is kept, which holds the
                // server message and stack trace. The fault's Message and ErrorCode are dropped.
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Detail.Details);
            }
            catch (FaultException e)
            {
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (CommunicationObjectFaultedException e)
            {
                // Current communication channel is faulted
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (EndpointNotFoundException e)
            {
                // Cannot get the endpoint (server side), server may be down.
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (ObjectDisposedException e)
            {
                // Can happen when communication has gone wrong.
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (CommunicationObjectAbortedException e)
            {
                // Communication layer has aborted the communication channel.
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (ChannelTerminatedException e)
            {
                // Server is shut down, has committed the communication channel. 
                // consider call Abort().
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (ServerTooBusyException e)
            {
                // Server is busy, consider re-try later
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (TimeoutException e)
            {
                // Timeout occurs during establishing or operating, 
                // consider change binding's configuration
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (CommunicationException e)
            {
                // For all exceptions does not include in foregoing items, 
                // Catch this exception may help.
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
            catch (Exception e)
            {
                throw new Exception("VIExtensionClientBase.GetEntityModeExtensionList: " + e.Message);
            }
        }

        /// <summary>
        /// Registers to interact with the driver extensions.
        /// </summary>
        /// <param name="peerType">type name of the device.</param>
        /// <param name="isEntityModeParticipant">indicates if the participant is an entity mode participant</param>
        /// <returns>true if it succeeds, false otherwise.</returns>
        public bool Register(string peerType, bool isEntityModeParticipant)
        {
            // The peer type is validated only for non-entity-mode participants. Entity-mode
            // registrations send the peer type to the service unchecked.
            if (!isEntityModeParticipant)
            {
                if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType))
                {
                    return false;
                }

                // This passes the literal false, which matches isEntityModeParticipant on this
                // path.
                return Channel.Register(peerType, false);
            }
            return Channel.Register(peerType, true);
        }

        /// <summary>
        /// Gets the extension list.
        /// </summary>
        /// <returns>A string array containing the extension list.</returns>
        public string[] GetExtensionList()
        {
            try
            {
                return this.Channel.GetExtensionList();
            }
            catch (FaultException<VIExtensionFault> e)
            {
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Detail.Details);
            }
            catch (FaultException e)
            {
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (CommunicationObjectFaultedException e)
            {
                // Current communication channel is faulted
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (EndpointNotFoundException e)
            {
                // Cannot get the endpoint (server side), server may be down.
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (ObjectDisposedException e)
            {
                // Can happen when communication has gone wrong.
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (CommunicationObjectAbortedException e)
            {
                // Communication layer has aborted the communication channel.
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (ChannelTerminatedException e)
            {
                // Server is shut down, has committed the communication channel. 
                // consider call Abort().
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (ServerTooBusyException e)
            {
                // Server is busy, consider re-try later
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (TimeoutException e)
            {
                // Timeout occurs during establishing or operating, 
                // consider change binding's configuration
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (CommunicationException e)
            {
                // For all exceptions does not include in foregoing items, 
                // Catch this exception may help.
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
            catch (Exception e)
            {
                throw new Exception("VIExtensionClientBase.GetExtensionList: " + e.Message);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes the timer
        /// </summary>
        private void InitializeTimer()
        {
            // Elapsed is raised on a thread-pool thread, not the thread that created this client.
            _watchDog.Elapsed += ProcessSessionTick;
            // AutoReset defaults to true, so the timer fires every five minutes until it is
            // stopped or disposed.
            _watchDog.Enabled = true;
        }

        /// <summary>
        /// Method for monitoring to the client
        /// </summary>
        /// <param name="sender"> Object for sending the sender</param>
        /// <param name="e">Event</param>
        private void ProcessSessionTick(object sender, EventArgs e)
        {
            if (State == CommunicationState.Closed)
            {
                // The client has been closed or aborted, so the watchdog is no longer needed
                _watchDog.Dispose();
                return;
            }
            // This is a plain bool read and write across thread-pool threads, so two ticks
            // arriving together can both pass the check. With a five-minute interval, overlap
            // needs a probe that blocks that long.
            if (_isProcessingTick)
            {
                // Skips this tick because the previous one is still being processed
                return; 
            }
            _isProcessingTick = true;

            // Any exception is swallowed inside IsAlive, so the flag below is always reset.
            IsAlive();
                          
            _isProcessingTick = false;
        }
        #endregion
    }
}
