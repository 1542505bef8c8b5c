/*
 * Receives callback operations from a single shared WCF service instance and passes them to
 * subscribers through static events. Each operation first checks its string arguments, converts
 * request identifiers to Guid, and then raises a confirmation event when no ExceptionDetail is
 * supplied or an error event when one is. Only OnEvent hands its work to a thread-pool thread,
 * through OnEventThread and a small transfer object. Every other handler runs on the calling
 * thread. All operations except the availability callback catch and trace their own exceptions, so
 * neither bad input nor a failing subscriber is reported back to the caller.
 */
namespace BrimerelFisher.Foundation.Enterprise.Client
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;

    using BrimerelFisher.Foundation.Acquisition;

    /// <summary>
    /// Description of DataAquisitionResponseService.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class DataAquisitionResponseService : NetMsmqBindingHelper, IDataAcquisitionResponse
    {
        #region Fields

        #region EventRaised

        /// <summary>
        /// Occurs when event raised.
        /// </summary>
        public static event EventHandlerTemplate<string, string> EventRaised = delegate {  };

        #endregion

        #region ResponseRaised

        /// <summary>
        /// Occurs when response raised.
        /// </summary>
        public static event EventHandlerTemplate<string, Guid, string> ResponseRaised = delegate {  };

        #endregion

        #region RegistrationConfirmed

        /// <summary>
        /// Occurs when registration confirmed.
        /// </summary>
        public static event EventHandlerTemplate<string> RegistrationConfirmed = delegate {  };

        #endregion

        #region RegistrationError

        /// <summary>
        /// Occurs when registration error.
        /// </summary>
        public static event EventHandlerTemplate<string, string> RegistrationError = delegate {  };

        #endregion

        #region RequestConfirmed

        /// <summary>
        /// Occurs when request confirmed.
        /// </summary>
        public static event EventHandlerTemplate<Guid> RequestConfirmed = delegate {  };

        #endregion

        #region RequestError

        /// <summary>
        /// Occurs when request error.
        /// </summary>
        public static event EventHandlerTemplate<Guid, string, string> RequestError = delegate {  };

        #endregion

        #region UnregistrationConfirmed

        /// <summary>
        /// Occurs when unregistration confirmed.
        /// </summary>
        public static event EventHandlerTemplate<string> UnregistrationConfirmed = delegate {  };

        #endregion

        #region UnregistrationError

        /// <summary>
        /// Occurs when unregistration error.
        /// </summary>
        public static event EventHandlerTemplate<string, string> UnregistrationError = delegate {  };

        #endregion

        #region Availability

        /// <summary>
        /// On enterprise supported service availability changed.
        /// </summary>
        public static event EventHandlerTemplate<EnterpriseSupportedService, bool> EnterpriseSupportedServiceAvailabilityChanged = delegate { };

        #endregion

        #endregion

        /// <summary>
        /// Encapsulates the meta-data of the on-event operation to be transferred to a thread pool thread.
        /// </summary>
        private class OnEventToThreadTransferObject
        {
            /// <summary>
            /// Gets or sets the PeerType.
            /// </summary>
            /// <value>The PeerType.</value>
            public string PeerType { get; private set; }

            /// <summary>
            /// Gets or sets the ViExtensionMessage.
            /// </summary>
            /// <value>The ViExtensionMessage.</value>
            public string ViExtensionMessage { get; private set; }

            /// <summary>
            /// Initializes a new instance of the OnEventToThreadTransferObject class.
            /// Create an OnEventToThreadTransferObject instance.
            /// </summary>
            /// <param name="peerType">Set peerType value.</param>
            /// <param name="viExtensionMessage">Set viExtensionMessage value.</param>
            public OnEventToThreadTransferObject(string peerType, string viExtensionMessage)
            {
                // Both values were already checked by OnEvent before this object is built; it only
                // carries them, unchanged, to the thread-pool callback.
                this.ViExtensionMessage = viExtensionMessage;
                this.PeerType = peerType;
            }
        }

        /// <summary>
        /// OnEventThread operation.
        /// </summary>
        /// <param name="forTransfer">An input parameter.</param>
        public void OnEventThread(object forTransfer)
        {
            // Any exception thrown here, including one from an EventRaised subscriber, is traced
            // and swallowed, because an exception escaping a thread-pool callback would end the
            // process.
            try
            {
                Tracing.WriteLine(  Tracing.Severity.Verbose, 
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, 
                                    "DataAquisitionResponseService.OnEventThread", 
                                    "enter.");

                // Typecheck useful to detect possible internal messages rendering.
                OnEventToThreadTransferObject onEventTransferObject = forTransfer as OnEventToThreadTransferObject;
                // WaitCallback passes its state as object, so the "as" cast gives null for any
                // other type, and that case is treated as an error below.
                if (onEventTransferObject != null)
                {
                    // Runs subscribers on the pool thread, not on the service thread that received
                    // the call, so handlers must not assume they run on the caller's thread.
                    EventRaised(onEventTransferObject.PeerType, onEventTransferObject.ViExtensionMessage);
                }
                else
                {
                    // Thrown only to reach the catch block below, which records the message;
                    // nothing outside this method sees it.
                    throw new ApplicationException("Bad data object transferred.");
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(  Tracing.Severity.Error,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnEventThread",
                                    exception.Message);
            }
        }

        /// <summary>
        /// OnEvent operation.
        /// </summary>
        /// <param name="peerType">An input parameter.</param>
        /// <param name="viExtensionMessage">An input parameter.</param>
        /// <param name="error">An exception detail.</param>
        [OperationBehaviorAttribute(TransactionScopeRequired = false)]
        public void OnEvent(string peerType, string viExtensionMessage, ExceptionDetail error) 
        {
            // The ArgumentExceptions thrown by the checks below are caught by this same try block
            // and only traced, so an invalid call ends quietly without reaching the caller.
            try   
            {
                // The peer type is checked before the message, so a call with both values invalid
                // traces only "Invalid PeerType".
                if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType))
                {
                    Tracing.WriteLine(  Tracing.Severity.Error,
                                        EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                        "DataAquisitionResponseService.OnEvent",
                                        "Invalid PeerType");
                                        
                    throw new ArgumentException("Bad PeerType input");
                }

                // The null or empty test runs first, so IsValidVIExtensionMessage is only given a
                // non-empty string.
                if (string.IsNullOrEmpty(viExtensionMessage) ||
                    !VIExtensionMessage.IsValidVIExtensionMessage(viExtensionMessage))
                {
                    Tracing.WriteLine(  Tracing.Severity.Error,
                                        EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                        "DataAquisitionResponseService.OnEvent",
                                        "Invalid viExtensionMessage");
                                        
                    throw new ArgumentException("Bad ViExtensionMessage input");
                }

                // Traces the full message text, so with verbose tracing on, the log grows with the
                // size of each message body.
                Tracing.WriteLine(  Tracing.Severity.Verbose,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnEvent", 
                                    string.Format("called: {0}, {1}", peerType, viExtensionMessage));

                // When the caller supplies an ExceptionDetail, nothing is queued and no error
                // event exists for this path, so the event is dropped after the trace above.
                if (error == null && EventRaised != null)
                {
                    // Queuing lets OnEvent return at once; subscribers run later and in no set
                    // order relative to other calls.
                    ThreadPool.QueueUserWorkItem(
                        new WaitCallback(this.OnEventThread),
                        new OnEventToThreadTransferObject(peerType, viExtensionMessage));
                }
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(  Tracing.Severity.Error,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnEvent",
                                    exception.Message);
            }
            finally
            {
                // Runs on every path, including after a validation failure, so each call leaves an
                // "exit." trace.
                Tracing.WriteLine(  Tracing.Severity.Verbose,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnEvent",
                                    "exit.");
            }
        }

        /// <summary>
        /// OnRequestConfirmed operation.
        /// </summary>
        /// <param name="requestId">An input parameter.</param>
        /// <param name="viExtensionMessage">An input parameter.</param>
        /// <param name="error">An exception detail.</param>
        [OperationBehaviorAttribute(TransactionScopeRequired = false)]
        public void OnRequestConfirmed(string requestId, string viExtensionMessage, ExceptionDetail error)
        {
            // Parse failures of requestId land in the catch below: for example, "abc" makes new
            // Guid throw FormatException, which is traced, and no event is raised.
            try  
            {
                // Empty or null identifiers are dropped before parsing, so the Guid constructor is
                // never given null here.
                if (string.IsNullOrEmpty(requestId))
                {
                    return;
                }

                // An all-zero identifier such as "00000000-0000-0000-0000-000000000000" parses to
                // Guid.Empty and is dropped. This happens before the "exit" trace below, so it
                // leaves no trace.
                if (Guid.Empty == new Guid(requestId))
                {
                    return;
                }

                // The identifier is parsed again for the event argument. Since the earlier parse
                // of the same string succeeded, this one cannot fail.
                if (error == null && RequestConfirmed != null)
                {
                    // raise request confirmed event
                    RequestConfirmed(new Guid(requestId));
                }
                else if (RequestError != null && error != null)
                {
                    // The error branch passes the message text and the ExceptionDetail's Message,
                    // but not the detail object itself.
                    RequestError(new Guid(requestId), viExtensionMessage, error.Message);
                }

                // Reached only after an event was raised or skipped; the early returns above
                // bypass it.
                Tracing.WriteLine(  Tracing.Severity.Verbose,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnRequestConfirmed",
                                    "exit");
            }
            catch (Exception exception)
            {
                Tracing.WriteLine(  Tracing.Severity.Error,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnRequestConfirmed",
                                    exception.Message);
            }
        }

        /// <summary>
        /// OnResponseReceived operation.
        /// </summary>
        /// <param name="peerType">An input parameter.</param>
        /// <param name="requestId">An input parameter.</param>
        /// <param name="viExtensionMessage">An input parameter.</param>
        /// <param name="error">An exception detail.</param>
        [OperationBehaviorAttribute(TransactionScopeRequired = false)]
        public void OnResponseReceived(string peerType, string requestId, string viExtensionMessage, ExceptionDetail error)
        {
            // Unlike OnEvent, every rejection in this method returns silently with no error trace,
            // so a dropped response shows only the "Entered" line.
            try  
            {
                Tracing.WriteLine(  Tracing.Severity.Verbose,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnResponseReceived",
                                    "Entered");

                // The checks rely on short-circuit order: requestId is tested for null or empty
                // before new Guid parses it, and a badly formatted identifier throws
                // FormatException into the catch below.
                if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType) ||       
                    string.IsNullOrEmpty(viExtensionMessage) ||              
                    string.IsNullOrEmpty(requestId) ||                       
                    (Guid.Empty == new Guid(requestId)))
                {
                    return;
                }

                // VI Extension viExtensionMessage
                if (!VIExtensionMessage.IsValidVIExtensionMessage(viExtensionMessage))
                {
                    // Structural validation runs only after the cheap string and Guid checks have
                    // passed.
                    return;
                }

                Tracing.WriteLine(  Tracing.Severity.Verbose,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnResponseReceived", 
                                    string.Format("called: {0}, {1}, {2}", peerType, requestId, viExtensionMessage));

                // A response that carries an ExceptionDetail raises nothing, and there is no
                // matching error event for responses.
                if (error == null && ResponseRaised != null)
                {
                    // raise response received event
                    ResponseRaised(peerType, new Guid(requestId), viExtensionMessage);

                    // The exit trace is written only when the event was raised, so a call with an
                    // error shows the "called" line but no "exit" line.
                    Tracing.WriteLine(  Tracing.Severity.Verbose,
                                        EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                        "DataAquisitionResponseService.OnResponseReceived", 
                                        string.Format("exit: {0}, {1}, {2}", peerType, requestId, viExtensionMessage));
                }
            }
            catch (Exception exception)
            {
                // Catches both FormatException from parsing requestId and exceptions thrown by
                // ResponseRaised subscribers, which run synchronously on this thread.
                Tracing.WriteLine(  Tracing.Severity.Error,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnResponseReceived",
                                    exception.Message);
            }
        }

        /// <summary>
        /// OnRegisetered operation.
        /// </summary>
        /// <param name="applicationId">An input parameter.</param>
        /// <param name="error">An exception detail.</param>
        [OperationBehaviorAttribute(TransactionScopeRequired = false)]
        public void OnRegisetered(string applicationId, ExceptionDetail error)
        {
            // Subscriber exceptions from either registration event are caught here and traced, not
            // returned to the caller.
            try  
            {
                // A missing application identifier ends the call before any event or trace; the
                // identifier is not otherwise validated.
                if (string.IsNullOrEmpty(applicationId))
                {
                    return;
                }

                // Exactly one of the two events is raised: the confirmation when error is null,
                // otherwise the error event with error.Message.
                if (error == null && RegistrationConfirmed != null)
                {
                    // raise registration confirmed event
                    RegistrationConfirmed(applicationId);
                }
                else if (RegistrationError != null && error != null) 
                {
                    RegistrationError(applicationId, error.Message);
                }

                Tracing.WriteLine(  Tracing.Severity.Verbose, 
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnRegisetered", 
                                    "exit");
            }
            catch (Exception exception)
            {
                // Traces only the exception message, not its stack, under the OnRegisetered name.
                Tracing.WriteLine(  Tracing.Severity.Error,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnRegisetered",
                                    exception.Message);
            }
        }

        /// <summary>
        /// OnUnregisetered operation.
        /// </summary>
        /// <param name="applicationId">An input parameter.</param>
        /// <param name="error">An exception detail.</param>
        [OperationBehaviorAttribute(TransactionScopeRequired = false)]
        public void OnUnregisetered(string applicationId, ExceptionDetail error)
        {
            // Mirrors OnRegisetered, using the unregistration events instead.
            try  
            {
                // A missing application identifier ends the call silently, without an exit trace.
                if (string.IsNullOrEmpty(applicationId))
                {
                    return;
                }

                // Exactly one of the two events is raised: the confirmation when error is null,
                // otherwise the error event with error.Message.
                if (error == null && UnregistrationConfirmed != null)
                {
                    // raise unregistration confirmed event
                    UnregistrationConfirmed(applicationId);
                }
                else if (UnregistrationError != null && error != null) 
                {
                    UnregistrationError(applicationId, error.Message);
                }

                Tracing.WriteLine(  Tracing.Severity.Verbose, 
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnUnregisetered", 
                                    "exit");
            }
            catch (Exception exception)
            {
                // Any exception from an unregistration subscriber ends here, so the caller always
                // sees a normal return.
                Tracing.WriteLine(  Tracing.Severity.Error,
                                    EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
                                    "DataAquisitionResponseService.OnUnregisetered",
                                    exception.Message);
            }
        }

        /// <summary>
        /// OnPinged operation.
        /// </summary>
        /// <param name="clientId">An input parameter.</param>
        [OperationBehaviorAttribute(TransactionScopeRequired = false)]
        public void OnPinged(string clientId)
        {
        }

        /// <summary>
        /// OnEnterpriseSupportedServiceAvailabilityChanged operation.
        /// </summary>
        /// <param name="service">An input parameter.</param>
        /// <param name="availability">An input parameter.</param>
        [OperationBehaviorAttribute(TransactionScopeRequired = false)]
        public void OnEnterpriseSupportedServiceAvailabilityChanged(EnterpriseSupportedService service, bool availability)
        {
            // This operation has no try block, so an exception thrown by a subscriber propagates
            // out to the WCF caller, unlike in the other operations.
            if (EnterpriseSupportedServiceAvailabilityChanged != null)
            {
                // The service and availability flag are forwarded exactly as received; nothing
                // checks them, for example for an unknown service value.
                EnterpriseSupportedServiceAvailabilityChanged(service, availability);
            }
        }
    }
}
