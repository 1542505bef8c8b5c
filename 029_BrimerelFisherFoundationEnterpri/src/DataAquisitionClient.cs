/*
 * Runs a two-way exchange with a remote data acquisition service over MSMQ. Requests go out
 * through DataAcquisitionRequestServiceProxy, and replies and events come back through a locally
 * hosted DataAquisitionResponseService whose static events this client subscribes to. Construction
 * opens the callback host, registers the client's identity and waits briefly for confirmation, and
 * the registered flag then gates every outgoing call. A reply goes either to a blocked SyncRequest
 * caller, matched by request Guid, or to the static ResponseRaised event. Acquisition-service
 * events reach the nested PlatformIAcquisitionSupport on their own threads, and Dispose undoes the
 * setup.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Description;
using EventTransferObj = BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects;

using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;


namespace BrimerelFisher.Foundation.Enterprise.Client
{
	/// <summary>
	/// DataAquisitionResponseService raises static events, so every live instance receives every
	/// callback in the process. For that reason the registration handlers compare the reported
	/// entity id with ApplicationIdentity, and replies are matched to waiters by request Guid
	/// rather than by instance.
	/// </summary>
	public class DataAquisitionClient : IDataAcquisitionClient, IDisposable
	{
		#region private members
		/// <summary>
		/// Number of seconds the constructor waits for a registration callback. SyncRequest reuses
		/// this value, but passes it as the minutes argument of a TimeSpan.
		/// </summary>
		private const int WaitForRegistrationInSeconds = 10;
		/// <summary>
		/// Number of seconds Dispose waits for an unregistration callback after sending Unregister;
		/// the outcome of that wait is not checked.
		/// </summary>
		private const int WaitForUnregistrationInSeconds = 2;
		/// <summary>
		/// Hosts the local IDataAcquisitionResponse endpoint on this client's callback queue. It is
		/// null if the constructor returned early or failed before creating it, and Dispose checks
		/// for that.
		/// </summary>
		private readonly ServiceHost _hostIDataAcquisitionResponse; 
		/// <summary>
		/// Set by OnRegistrationConfirmed or OnRegistrationError to release the constructor's wait.
		/// It is auto-reset, so each Set releases one wait.
		/// </summary>
		private readonly AutoResetEvent _waitRegistrationReady = new AutoResetEvent(false);
		private readonly AutoResetEvent _waitUnregistrationReady = new AutoResetEvent(false);
		/// <summary>
		/// Carries Register, Request, WriteLog and Unregister to the remote server. Every outgoing
		/// path checks it for null because an early-returning or failing constructor leaves it
		/// unset.
		/// </summary>
		private readonly DataAcquisitionRequestServiceProxy _dataAcquisitionRequestServiceProxy;
        /// <summary>
        /// Becomes true on the first AcquisitionService availability notification, whatever value
        /// that notification reports, and is never reset. The IAcquisition getter polls this flag
        /// before answering.
        /// </summary>
        private bool _isAnyIAcquisitionStatusNotificationEverReceived;

        /// <summary>
        /// Read only by the disconnect trace line in Dispose.
        /// </summary>
        private string _remoteServerIpAddress;
		private bool _disposed;
		/// <summary>
		/// True only after a registration confirmation that carries this client's
		/// ApplicationIdentity. RaiseEvent, Request, WriteLog and SyncRequest send nothing while it
		/// is false.
		/// </summary>
		private bool _registered;
		/// <summary>
		/// Created once per client and shared by every IAcquisition caller. The getter hides it by
		/// returning null while the acquisition service is reported down.
		/// </summary>
		private PlatformIAcquisitionSupport _iAcquisition;
		/// <summary>
		/// Address of this client's private callback queue; Dispose purges it.
		/// </summary>
		private Uri _callbackUri = null;
		/// <summary>
		/// Pending SyncRequest calls keyed by request Guid. The dictionary is also the lock object
		/// for every access to it, and OnResponseRaised and OnRequestError look entries up here to
		/// wake the waiting caller.
		/// </summary>
		private readonly Dictionary<Guid, SyncResponseInfo> _requestIdToResponseInfo = new Dictionary<Guid, SyncResponseInfo>();
		/// <summary>
		/// Last reported availability for each service, locked on itself. It stays null if the
		/// constructor returns early.
		/// </summary>
		private readonly Dictionary<EnterpriseSupportedService, bool> _enterpriseSupportedServices = null;
		/// <summary>
		/// Hands each acquisition-service event to its own dispatch thread. OnEventRaised stores
		/// the event under the new thread's ManagedThreadId, and that thread removes its own entry;
		/// all access is locked on the dictionary.
		/// </summary>
		private readonly Dictionary<int, DataAcquisitionSystemEvent>  _acquisitionServiceEventDispatchThread = null; 
		#endregion

		/// <summary>
		/// Constructor of DataAcquisitionClient
		/// </summary>
		/// <remarks>DataAcquisitionClient acting as a client component participats communication between 
		/// data acquisition service module and your module on client. You as a developer use this client
		/// to query and control data acquisition module. </remarks>
		public DataAquisitionClient() : this(SystemIdentityUtility.IpAddressOnThisMachine)
		{
		}

		/// <summary>
		/// Uses the process identity in non-entity mode, so MyPeerType becomes
		/// PeerType.Applications and ApplicationIdentity becomes the process identity.
		/// </summary>
		public DataAquisitionClient(string remoteServerIpAddress) : this(SystemIdentityUtility.ProcessIdentity, remoteServerIpAddress, false)
		{ 
		}

		/// <summary>
		/// Entity mode: ToDeterministicGuid maps the friendly id to a Guid, which becomes both the
		/// entity PeerType and ApplicationIdentity.
		/// </summary>
		public DataAquisitionClient(string friendlyUniqueEntityId, string remoteServerIpAddress) : this(SystemIdentityUtility.ToDeterministicGuid(friendlyUniqueEntityId), remoteServerIpAddress, true)
		{
		}

		/// <summary>
		/// Get flag of registration result
		/// </summary>
		/// <returns> whether the registration is ready or not </returns>
		public bool IsRegistered()
		{
			// Reflects the last registration callback for this identity. The constructor does not
			// throw when no confirmation arrives within 10 seconds, so this flag is the way to
			// learn whether registration succeeded.
			return _registered;
		}

		/// <summary>
		/// Get the current peertype for the raise event.  For Backward compatibility, it is the standard "Application"
		/// </summary>
		public PeerType MyPeerType
		{ get; private set;}

		/// <summary>
		/// Raise event to Acquisition service
		/// </summary>
		/// <param name="addressees"> a list of PeerType which can be acquisiton service now </param>
		/// <param name="message"> information to send to Acquisition service </param> 
		public void RaiseEvent(List<PeerType> addressees, VIExtensionMessage message)
		{
			// Fire-and-forget send. The message is rebuilt with this client's MyPeerType as
			// originator and ExchangeType.OneWay, so the caller's originator and exchange settings
			// are discarded.
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, System.Reflection.MethodInfo.GetCurrentMethod().ToString(), "ENTERING");
			try
			{
				// When the client is unregistered or was built without a server, the message is
				// dropped without any error, yet the exit trace below still runs.
				if (_dataAcquisitionRequestServiceProxy != null && _registered)
				{
					// Differs from Request only in OneWay and the final false argument, and any id
					// the proxy returns is ignored. OnRequestError treats an error that carries an
					// empty request id as a RaiseEvent failure and only traces it.
					_dataAcquisitionRequestServiceProxy.Request(ApplicationIdentity.ToString(), addressees, new VIExtensionMessage(message.DateTime, MyPeerType, ExchangeType.OneWay, message.MessageType, message.MessageBody), false);
				}
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.RaiseEvent", "exit: " + message.XmlMessage);
			}
			catch (Exception ex)
			{
				// Exceptions are logged and swallowed, so the caller never learns that sending
				// failed.
				Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.RaiseEvent", ex.Message);
			}
		}

		/// <summary>
		/// Sending request message to acquisition service
		/// </summary>
		/// <param name="addressees"> a list of PeerType which acquisition service lives in </param>
		/// <param name="message"> information sent to job service </param>
		/// <returns> the Guid of the sent request message </returns>
		public Guid Request(List<PeerType> addressees, VIExtensionMessage message)
		{
			// Asynchronous request that returns the request Guid at once. No SyncResponseInfo
			// entry exists for this id, so OnResponseRaised later re-raises the reply on the
			// static ResponseRaised event.
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, System.Reflection.MethodInfo.GetCurrentMethod().ToString(), "ENTERING");
			// Guid.Empty is returned when the client is unregistered, when the proxy itself
			// returns it, or when sending throws.
			var id = Guid.Empty;
			try
			{
				if (_dataAcquisitionRequestServiceProxy != null && _registered)
				{
					// Same rebuild as RaiseEvent, except for ExchangeType.RequestResponse and true
					// as the final argument.
					id = _dataAcquisitionRequestServiceProxy.Request(ApplicationIdentity.ToString(), addressees, new VIExtensionMessage(message.DateTime, MyPeerType, ExchangeType.RequestResponse, message.MessageType, message.MessageBody), true);
				}
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.Request", string.Format("exit: {0}, {1}", id, message.XmlMessage));
			}
			catch (Exception ex)
			{
				Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.Request", ex.Message);
			}
			return id;
		}

		/// <summary>
		/// Response event sent by Acquisition service
		/// </summary>
		public static event EventHandlerTemplate<string, Guid, VIExtensionMessage> ResponseRaised = delegate { };

		/// <summary>
		/// Event sent by job service
		/// </summary>
		public static event EventHandlerTemplate<string, VIExtensionMessage> EventRaised = delegate { };

		/// <summary>
		/// returns if we have recently heard about the Acquisition Service lately
		/// </summary>
		/// <returns>true if if we have recently heard about the AcquisitionService lately, or false otherwise</returns>
		public bool IsAcquisitionServiceUp()
		{
			// The ref-flag form of Monitor.Enter lets the finally block exit only if the lock was
			// actually taken.
			bool lockWasTaken = false;
			try
			{
				Monitor.Enter(_enterpriseSupportedServices, ref lockWasTaken);
				// Returns false until an AcquisitionService notification has arrived, and after
				// that the last reported value. An empty dictionary therefore reads as down.
				return (_enterpriseSupportedServices.ContainsKey(EnterpriseSupportedService.AcquisitionService) && _enterpriseSupportedServices[EnterpriseSupportedService.AcquisitionService]);
			}
			finally
			{
				if (lockWasTaken) Monitor.Exit(_enterpriseSupportedServices);
			}
		}

		/// <summary>
		/// Gets the interface class that provides support for the platform legacy IAcquisition interface
		/// </summary>
		public PlatformIAcquisitionSupport IAcquisition
		{
			get
			{
				// Blocks the caller, polling every 10 ms, until the first AcquisitionService
				// availability notification or until 30 seconds pass. Once that first notification
				// has arrived, the getter no longer waits at all.
				DateTime waitStartTime = DateTime.Now;
				while (!_isAnyIAcquisitionStatusNotificationEverReceived && ((new TimeSpan(0, 0, 30) > DateTime.Now - waitStartTime)))
					Thread.Sleep(10);//wait up to 30 seconds for status to come back from the acquisition service

				// Returns null when the service is reported down or nothing was heard within 30
				// seconds. For example, a notification of false after 2 seconds ends the wait
				// early and yields null.
				return IsAcquisitionServiceUp() ? _iAcquisition : null;
			}
		}

        public void WriteLog(Severity severity, string xmlMessage)
        {
            Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, System.Reflection.MethodInfo.GetCurrentMethod().ToString(), "ENTERING");
            // Forwards the entry to the server only while registered; otherwise it is dropped and
            // only the entry trace above records the call.
            if (_dataAcquisitionRequestServiceProxy != null && _registered)
            {
                _dataAcquisitionRequestServiceProxy.WriteLog(severity, xmlMessage);
            }
        }

		/// <summary>
		/// Identity string sent with Register, Request and Unregister, and compared with entityId
		/// in the registration callbacks. It holds the entity Guid in entity mode and the process
		/// identity otherwise.
		/// </summary>
		System.Guid ApplicationIdentity
		{
			get;
			set;
		}


		#region IDisposable Members
		public void Dispose()
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, System.Reflection.MethodInfo.GetCurrentMethod().ToString(), "ENTERING");
			// Finalization is suppressed before cleanup runs, so the finalizer will not run the
			// teardown again even if Dispose(true) throws.
			GC.SuppressFinalize(this);
			Dispose(true);
		}
		#endregion

		#region private method 
		/// <summary>
		/// Order matters here. Handlers are attached and the host is opened before Register is
		/// sent, so a confirmation cannot arrive unobserved, and _waitRegistrationReady then blocks
		/// up to 10 seconds. Any exception is logged and swallowed, which leaves a partly built
		/// client whose _registered stays false.
		/// </summary>
		private DataAquisitionClient(Guid applicationId, string remoteServerIpAddress, bool participateInEntityMode)
		{
			try
			{
				// A null or empty server address returns at once, leaving the host, the proxy and
				// both dictionaries null and the client unregistered.
				if (string.IsNullOrEmpty(remoteServerIpAddress))
					return;

                this._acquisitionServiceEventDispatchThread = new Dictionary<int, DataAcquisitionSystemEvent>();
                this._enterpriseSupportedServices = new Dictionary<EnterpriseSupportedService, bool>();

				// Entity mode builds its own PeerType from the Guid; otherwise the shared
				// Applications peer type is used.
				MyPeerType = participateInEntityMode ? new PeerType(applicationId) : PeerType.Applications;
                ApplicationIdentity = MyPeerType.IsEntity ? MyPeerType.EntityId : SystemIdentityUtility.ProcessIdentity;
				// The callback queue is named after the process identity even in entity mode, so
				// in that mode the queue name differs from ApplicationIdentity.
				var applicationUniqueIdentifier = SystemIdentityUtility.ProcessIdentity;
				_iAcquisition = new PlatformIAcquisitionSupport(this);
				_hostIDataAcquisitionResponse = new ServiceHost(typeof(DataAquisitionResponseService));
				var serverUriResource = string.Format("net.msmq://{0}/private/{1}",
				  SystemIdentityUtility.IpAddressOnThisMachine,
				  applicationUniqueIdentifier);
				_callbackUri = new Uri(serverUriResource);
				// One endpoint is added on the callback queue; VerifyQueue is then run for each
				// endpoint in the host description.
				_hostIDataAcquisitionResponse.AddServiceEndpoint(typeof(IDataAcquisitionResponse), NetMsmqBindingHelper.DefaultBinding, _callbackUri);
				foreach (ServiceEndpoint endpoint in _hostIDataAcquisitionResponse.Description.Endpoints)
					NetMsmqServiceHelper.VerifyQueue(endpoint);
				// These handlers attach to static events, so this instance receives callbacks
				// meant for every client in the process until Dispose removes them.
				DataAquisitionResponseService.RegistrationConfirmed += OnRegistrationConfirmed;
				DataAquisitionResponseService.RegistrationError += OnRegistrationError;
				DataAquisitionResponseService.UnregistrationConfirmed += OnUnregistrationConfirmed;
				DataAquisitionResponseService.UnregistrationError += OnUnregistrationError;
				DataAquisitionResponseService.EventRaised += OnEventRaised;
				DataAquisitionResponseService.ResponseRaised += OnResponseRaised;
				DataAquisitionResponseService.RequestConfirmed += OnRequestConfirmed;
				DataAquisitionResponseService.RequestError += OnRequestError;
				DataAquisitionResponseService.EnterpriseSupportedServiceAvailabilityChanged += OnEnterpriseSupportedServiceAvailabilityChanged;
				// Open comes after subscribing, so no callback is raised while no handler is
				// attached.
				_hostIDataAcquisitionResponse.Open();

			  // The proxy is given the callback queue address together with the remote endpoint
			  // built by GetDataAcquisitionRemoteServerUriString.
			  _dataAcquisitionRequestServiceProxy = new DataAcquisitionRequestServiceProxy(serverUriResource, NetMsmqBindingHelper.DefaultBinding, new EndpointAddress(NetMsmqBindingHelper.GetDataAcquisitionRemoteServerUriString(remoteServerIpAddress)));
			  // Registers ApplicationIdentity and the entity flag; the answer arrives
			  // asynchronously on OnRegistrationConfirmed or OnRegistrationError.
			  _dataAcquisitionRequestServiceProxy.Register(ApplicationIdentity.ToString(), MyPeerType.IsEntity);
			  // The wait result is ignored. On timeout construction continues, and _registered
			  // simply remains false.
			  _waitRegistrationReady.WaitOne(new TimeSpan(0, 0, WaitForRegistrationInSeconds));
			  // Assigned only after the registration attempt, so an earlier failure leaves it null
			  // in the Dispose trace.
			  _remoteServerIpAddress = remoteServerIpAddress;
			  Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.DataAquisitionClient", "connected to: " + remoteServerIpAddress);
			}
            catch (Exception ex)
            {
                Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.DataAquisitionClient", ex.Message);
            }
        }

		/// <summary>
		/// Passes true only when Dispose has not yet run, so the finalizer performs the full
		/// teardown for a client nobody disposed. After Dispose it passes false and returns
		/// immediately.
		/// </summary>
		~DataAquisitionClient()
		{
			Dispose(!_disposed);
		}

		protected virtual void Dispose(bool disposing)
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, System.Reflection.MethodInfo.GetCurrentMethod().ToString(), "ENTERING");
			// A repeated call, or a call with disposing false, returns without doing anything.
			if (_disposed || !disposing) 
				return;
			// Unsubscribing before Close means no further static callbacks reach this instance
			// during teardown.
			if (_hostIDataAcquisitionResponse != null)
			{
				DataAquisitionResponseService.RegistrationConfirmed -= OnRegistrationConfirmed;
				DataAquisitionResponseService.RegistrationError -= OnRegistrationError;
				DataAquisitionResponseService.UnregistrationConfirmed -= OnUnregistrationConfirmed;
				DataAquisitionResponseService.UnregistrationError -= OnUnregistrationError;
				DataAquisitionResponseService.EventRaised -= OnEventRaised;
				DataAquisitionResponseService.ResponseRaised -= OnResponseRaised;
				DataAquisitionResponseService.RequestConfirmed -= OnRequestConfirmed;
				DataAquisitionResponseService.RequestError -= OnRequestError;
				DataAquisitionResponseService.EnterpriseSupportedServiceAvailabilityChanged -= OnEnterpriseSupportedServiceAvailabilityChanged;
				_hostIDataAcquisitionResponse.Close();
			}
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.Dispose", "IDataAcquisitionResponse closed");
			// Unregister is sent whenever the proxy exists, even if the host was never created.
			if (_dataAcquisitionRequestServiceProxy != null)
				_dataAcquisitionRequestServiceProxy.Unregister(ApplicationIdentity.ToString());
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.Dispose", "disconnected from: " + _remoteServerIpAddress);
			// Waits up to 2 seconds; the result is ignored and teardown continues either way.
			_waitUnregistrationReady.WaitOne(new TimeSpan(0, 0, WaitForUnregistrationInSeconds));
			try
			{
				// Clears messages left on this client's callback queue. A failure is only logged,
				// so _disposed is still set.
				NetMsmqServiceHelper.PurgeQueue(_callbackUri);
			}
			catch (Exception ex)
			{
				Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.Dispose", ex.Message);
			}
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.Dispose", "Disposed");
			// Set last, so a Dispose that throws before this point can be attempted again.
			_disposed = true;
		}

		private void OnResponseRaised(string peerType, Guid requestId, string viExtensionMessage)
		{
			try
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnResponseRaised", string.Format("enter: {0}, {1}, {2}", peerType, requestId, viExtensionMessage));
				// A reply with an invalid peer string, an empty request id or a malformed message
				// is dropped without notice.
				if (!PeerType.IsValidStringRepresentationOfDefaultType(peerType) || Guid.Empty == requestId || !VIExtensionMessage.IsValidVIExtensionMessage(viExtensionMessage))
					return;
				// Chooses between the two reply paths. A pending SyncRequest entry receives the
				// raw response and its event is signalled; otherwise the reply is re-raised
				// publicly.
				AutoResetEvent requestCompleted = null;
				bool lockWasTaken = false;
				try
				{
					// The lock is held only while reading and writing the entry, and the event is
					// signalled after the lock is released.
					Monitor.Enter(_requestIdToResponseInfo, ref lockWasTaken);
					if (_requestIdToResponseInfo.ContainsKey(requestId))
					{
						Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnResponseRaised", "contain: " + requestId);
						requestCompleted = _requestIdToResponseInfo[requestId].WaitResponseReady;
						// The response is stored before Set, so SyncRequest finds it as soon as it
						// wakes.
						_requestIdToResponseInfo[requestId].Response = viExtensionMessage;
					}
				}
				finally
				{
					if (lockWasTaken) Monitor.Exit(_requestIdToResponseInfo);
				}
				if (requestCompleted != null)
				{
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnResponseRaised", "set AutoResetEvent");
					requestCompleted.Set();
				}
				else
				{
					// No pending entry means the request was sent with Request or its entry is
					// already gone. Static subscribers then receive the reply synchronously on
					// this callback thread.
					ResponseRaised(peerType, requestId, new VIExtensionMessage(viExtensionMessage));
				}
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnResponseRaised", "exit: " + viExtensionMessage);
			}
			catch (Exception ex)
			{
				Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnResponseRaised", ex.Message);
			}
		}

		private void OnRequestError(Guid requestId, string viExtensionMessage, string error)
		{
			// An empty id marks a failed RaiseEvent, which has no waiter, so the error is only
			// traced.
			if (Guid.Empty == requestId)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnRequestError", string.Format("RaiseEvent error, original message: {0}, {1}", error, viExtensionMessage));
			}
			else
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnRequestError", string.Format("{0}, {1}, original message: {2}", requestId, error, viExtensionMessage));
				// A pending SyncRequest is woken without a Response, so SyncRequest returns null
				// and the legacy wrappers fall back to their default results.
				AutoResetEvent requestCompleted = null;
				bool lockWasTaken = false;
				try
				{
					Monitor.Enter(_requestIdToResponseInfo, ref lockWasTaken);
					if (_requestIdToResponseInfo.ContainsKey(requestId))
						requestCompleted = _requestIdToResponseInfo[requestId].WaitResponseReady;
				}
				finally
				{
					if (lockWasTaken) Monitor.Exit(_requestIdToResponseInfo);
				}
				if (requestCompleted != null)
					requestCompleted.Set();
			}
		}

		/// <summary>
		/// A request confirmation is only traced; it does not wake SyncRequest.
		/// </summary>
		private static void OnRequestConfirmed(Guid requestId)
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnRequestConfirmed", string.Format("{0}", requestId));
		}

		/// <summary>
		/// Events from the acquisition service go to PlatformIAcquisitionSupport on a dedicated
		/// thread. All other events are raised synchronously on the static EventRaised event.
		/// </summary>
		private void OnEventRaised(string peerType, string serializedViExtensionMessage)
		{
			try
			{
				var viExtensionMessage = new VIExtensionMessage(serializedViExtensionMessage);
				if (PeerType.AcquisitionService == viExtensionMessage.OriginatorType)
				{
					try
					{
						// A null result is turned into an exception so that the inner catch logs
						// it and no thread is started.
						var dataAcquisitionSystemEvent = DataAcquisitionSystemEvent.Create(viExtensionMessage);
						if (null == dataAcquisitionSystemEvent)
							throw new ApplicationException("dataAcquisitionSystemEvent is null");
						// A new thread per event keeps this callback from blocking in the
						// IAcquisition getter, which can wait up to 30 seconds.
						var thread = new Thread(AcquisitionServiceEventDispatchThreadProc);
						bool lockWasTaken = false;
						try
						{
							Monitor.Enter(_acquisitionServiceEventDispatchThread, ref lockWasTaken);
							// The key is the ManagedThreadId of a thread that has not started yet,
							// and it is stored before Start so the thread finds it. An existing
							// key is overwritten instead of making Add throw.
							if (this._acquisitionServiceEventDispatchThread.ContainsKey(thread.ManagedThreadId))
								_acquisitionServiceEventDispatchThread[thread.ManagedThreadId] = dataAcquisitionSystemEvent;
							else
								_acquisitionServiceEventDispatchThread.Add(thread.ManagedThreadId, dataAcquisitionSystemEvent);
						}
						finally
						{
							if (lockWasTaken) Monitor.Exit(_acquisitionServiceEventDispatchThread);
						}
						thread.Start();
						Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnEventRaised", "exit OK with DataAcquisitionSystemEvent: " + serializedViExtensionMessage);
					}
					catch (Exception ex)
					{
						Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnEventRaised", ex.Message);
					}
				}
				else
				{
					// Non-acquisition events reach EventRaised together with the sender's peer
					// string as received.
					EventRaised(peerType, viExtensionMessage);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnEventRaised", "exit OK: " + serializedViExtensionMessage);
				}
			}
			catch (Exception ex)
			{
				Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnEventRaised", ex.Message);
			}
		}

		/// <summary>
		/// Runs on the thread started by OnEventRaised. It waits on IAcquisition, then claims and
		/// removes the event stored under its own thread id, and dispatches it outside the lock.
		/// Because each event has its own thread, subscribers of two events can run at the same
		/// time and in either order.
		/// </summary>
		void AcquisitionServiceEventDispatchThreadProc()
		{
			var iAcquisition = IAcquisition;
			// If the service is reported down or was silent for 30 seconds, this event is not
			// dispatched.
			if (null == iAcquisition)
				return;//if for some reason the acquisition info is sent before we are ready to process it
			DataAcquisitionSystemEvent dataAcquisitionSystemEvent;
			bool lockWasTaken = false;
			try
			{
				Monitor.Enter(this._acquisitionServiceEventDispatchThread, ref lockWasTaken);
				if (!this._acquisitionServiceEventDispatchThread.ContainsKey(Thread.CurrentThread.ManagedThreadId))
					return;
				dataAcquisitionSystemEvent = _acquisitionServiceEventDispatchThread[Thread.CurrentThread.ManagedThreadId];
				_acquisitionServiceEventDispatchThread.Remove(Thread.CurrentThread.ManagedThreadId);
			}
			finally
			{
				if (lockWasTaken) Monitor.Exit(_acquisitionServiceEventDispatchThread);
			}
			iAcquisition.DispatchAcquisitionServiceEvent(dataAcquisitionSystemEvent);
		}
		
		/// <summary>
		/// Once the client is registered, further confirmations are ignored. While it is
		/// unregistered, a confirmation for another identity leaves _registered false but still
		/// releases the constructor's wait.
		/// </summary>
		private void OnRegistrationConfirmed(string entityId)
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnRegistrationConfirmed", "called: " + entityId);
			if (_registered)
				return;
			_registered = (0 == entityId.CompareTo(ApplicationIdentity.ToString()));
			_waitRegistrationReady.Set();
		}

		/// <summary>
		/// Acts only while registered, and an error for this identity clears the flag. While
		/// unregistered it returns without signalling, so a failed first registration leaves the
		/// constructor waiting its full 10 seconds unless another callback signals.
		/// </summary>
		private void OnRegistrationError(string entityId, string error)
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnRegistrationError", "called: " + entityId);
			if (!_registered)
				return;
			if (entityId.CompareTo(ApplicationIdentity.ToString()) == 0)  
			    _registered = false;
			_waitRegistrationReady.Set();
		}

		/// <summary>
		/// Ignored while unregistered. A matching id clears the flag, and any id releases the wait
		/// in Dispose.
		/// </summary>
		private void OnUnregistrationConfirmed(string entityId)
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnUnregistrationConfirmed", "called: " + entityId);
			if (!_registered)
				return;
		    if (entityId.CompareTo(ApplicationIdentity.ToString()) == 0)  
			    _registered = false;
			_waitUnregistrationReady.Set();
		}

		/// <summary>
		/// Releases the wait in Dispose for any entity id without changing _registered.
		/// </summary>
		private void OnUnregistrationError(string entityId, string error)
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnUnregistrationError", "called: " + entityId);
			_waitUnregistrationReady.Set();
		}

		/// <summary>
		/// Inserts or updates the reported availability under the dictionary lock. The
		/// first-notification flag is then set outside the lock for any AcquisitionService report,
		/// true or false.
		/// </summary>
		private void OnEnterpriseSupportedServiceAvailabilityChanged(EnterpriseSupportedService service, bool availability)
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.OnEnterpriseSupportedServiceAvailabilityChanged",
				string.Format("{0} availability is {1}", service, availability));
			bool lockWasTaken = false;
			try
			{
				Monitor.Enter(_enterpriseSupportedServices, ref lockWasTaken);
				if (!_enterpriseSupportedServices.ContainsKey(service))
					_enterpriseSupportedServices.Add(service, availability);
				else
					_enterpriseSupportedServices[service] = availability;
			}
			finally
			{
				if (lockWasTaken) Monitor.Exit(_enterpriseSupportedServices);
			}
            if (!_isAnyIAcquisitionStatusNotificationEverReceived && service == EnterpriseSupportedService.AcquisitionService)
                _isAnyIAcquisitionStatusNotificationEverReceived = true;
		}

	    /// <summary>
	    /// Blocking request used by PlatformIAcquisitionSupport. It records a SyncResponseInfo
	    /// under the returned Guid, waits for OnResponseRaised or OnRequestError to signal it, and
	    /// returns the parsed response or null.
	    /// </summary>
	    private VIExtensionMessage SyncRequest(List<PeerType> addressees, VIExtensionMessage message)
		{
			Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, System.Reflection.MethodInfo.GetCurrentMethod().ToString(), "ENTERING");
			VIExtensionMessage response = null;
			try
			{
				if (_registered && _dataAcquisitionRequestServiceProxy != null)
				{
					SyncResponseInfo syncResponseInfo = new SyncResponseInfo();
					Guid id;
					bool lockWasTaken = false;
					try
					{
						Monitor.Enter(_requestIdToResponseInfo, ref lockWasTaken);
						// The lock is held across the send, so a reply that arrives immediately
						// blocks in OnResponseRaised until the entry exists instead of going to
						// ResponseRaised. Unlike Request, the originator here is always
						// PeerType.Applications and the caller's exchange pattern is kept.
						id = _dataAcquisitionRequestServiceProxy.Request(ApplicationIdentity.ToString(), addressees, new VIExtensionMessage(message.DateTime, PeerType.Applications, message.ExchangePattern, message.MessageType, message.MessageBody), true);
						// Guid.Empty means the request was not sent, so no response will come.
						if (Guid.Empty == id)
							throw new ApplicationException("request to acquisition service was not sent");
						_requestIdToResponseInfo.Add(id, syncResponseInfo);
					}
					finally
					{
						if (lockWasTaken) Monitor.Exit(_requestIdToResponseInfo);
					}
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.SyncRequest", "waiting for response");
					// TimeSpan takes hours, minutes and seconds, so this waits up to 10 minutes. A
					// timeout throws and is logged below.
					if (syncResponseInfo.WaitResponseReady.WaitOne(new TimeSpan(0, WaitForRegistrationInSeconds, 0)))
					{
						Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.SyncRequest", "response returned: " + message.XmlMessage);
						lockWasTaken = false;
						try
						{
							Monitor.Enter(_requestIdToResponseInfo, ref lockWasTaken);
							// After an error wake-up Response is null, so response stays null. The
							// entry is removed in both cases.
							if (!string.IsNullOrEmpty(_requestIdToResponseInfo[id].Response))
								response = new VIExtensionMessage(_requestIdToResponseInfo[id].Response);
							_requestIdToResponseInfo.Remove(id);
						}
						finally
						{
							if (lockWasTaken) Monitor.Exit(_requestIdToResponseInfo);
						}
					}
					else
						throw new ApplicationException("acquisition service doesn't respond to request");
				}
				// Only a real response is traced here; a null result produces no exit trace.
				if (null != response)
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.SyncRequest", "exit: " + response.XmlMessage);
			}
			catch (Exception ex)
			{
				// Timeouts, unsent requests and proxy errors all end here; the caller only sees a
				// null result.
				Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.SyncRequest", ex.Message);
			}
			return response;
		}
		#endregion

		/// <summary>
		/// Meeting point between SyncRequest and the reply handlers: an auto-reset event plus the
		/// raw response text. The text stays null when OnRequestError wakes the waiter.
		/// </summary>
		private class SyncResponseInfo
		{
			public AutoResetEvent WaitResponseReady
			{
				get;
				private set;
			}
			public string Response
			{
				get;
				set;
			}
			public SyncResponseInfo()
			{
				WaitResponseReady = new AutoResetEvent(false);
			}
		}

		/// <summary>
		/// Presents the acquisition service through legacy-style methods and events. Queries and
		/// most commands record a call on a LegacyIAcquisitionMethodProxy, send it through the
		/// owning client's SyncRequest and read the ResultModule of the reply.
		/// SetDeviceOperatingMode, Pause and Resume use the non-blocking Request instead. Incoming
		/// events are routed by context to private handlers that build event args and raise the
		/// public events.
		/// </summary>
		public class PlatformIAcquisitionSupport
		{
			/// <summary>
			/// One handler per DataAcquisitionSystemEventContext, filled in by the constructor; a
			/// context not listed there cannot be dispatched.
			/// </summary>
			private readonly Dictionary<DataAcquisitionSystemEventContext, ClientAcquisitionMonitorHandler> _specificAcquisitionEvents = new Dictionary<DataAcquisitionSystemEventContext, ClientAcquisitionMonitorHandler>();
			private readonly DataAquisitionClient _dataAquisitionClient;
			private delegate void ClientAcquisitionMonitorHandler(DataAcquisitionSystemEvent dataAcquisitionSystemEvent);

			/// <summary>
			/// The back-reference lets every method check service availability and send requests
			/// through the owning client.
			/// </summary>
			public PlatformIAcquisitionSupport(DataAquisitionClient dataAquisitionClient)
			{
				_dataAquisitionClient = dataAquisitionClient;

				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.ConfigurationChanged] = OnConfigurationChanged;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.SequenceChanged] = OnSequenceChanged;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.SequenceListChanged] = OnSequenceListChanged;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.DeviceStatusChanged] = OnDeviceStatusChanged;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.RunStateChanged] = OnRunStateChanged;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.RunEventNotify] = OnRunEventNotify;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.Paused] = OnPaused;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.Resumed] = OnResumed;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.ServiceStateChanged] = OnServiceStateChanged;
				_specificAcquisitionEvents[DataAcquisitionSystemEventContext.DeviceEventRaised] = OnDeviceEventRaised;
			}

			#region events
			public event EventHandler<EventTransferObj.GeneralActiveStateArgs> ConfigurationChanged;
			public event EventHandler<EventTransferObj.GeneralActiveStateArgs> SequenceListChanged;
			public event EventHandler<EventTransferObj.SequenceChangedEventArgs> SequenceChanged;
			public event EventHandler<EventTransferObj.RunEventEventEnterpriseArgs> RunEventNotify;
			public event EventHandler<EventTransferObj.RunStateEventEnterpriseArgs> RunStateChanged;
			public event EventHandler<EventTransferObj.DeviceStatusEventEnterpriseArgs> DeviceStatusChanged;
			public event EventHandler<EventTransferObj.EventTimeArgs> Paused;
			public event EventHandler<EventTransferObj.GeneralActiveStateArgs> Resumed;
			public event EventHandler<EventTransferObj.GeneralActiveStateArgs> ServiceStateChanged;
			public event EventHandler<EventTransferObj.DeviceEventRaisedArgs> DeviceEventRaised;
			#endregion

			internal void DispatchAcquisitionServiceEvent(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				try
				{
					// An unmapped context throws KeyNotFoundException, and exceptions from
					// subscribers surface here as well, since handlers invoke them synchronously.
					// Both kinds are logged and swallowed.
					_specificAcquisitionEvents[dataAcquisitionSystemEvent.EventContext](dataAcquisitionSystemEvent);
				}
				catch (Exception ex)
				{
					Tracing.WriteLine(Tracing.Severity.Error, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.DispatchAcquisitionServiceEvent", ex.Message);
				}
			}

			public List<Guid> GetSequenceQueue()
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetSequenceQueue", "enter");
				// Every public method throws a plain Exception when the service is not reported
				// up, before anything is sent.
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				// Recording the call on RequestModule builds the payload, and Create then wraps it
				// as a RequestResponse message from Applications addressed to AcquisitionService.
				var getSequenceQueueRequestProxy = new LegacyIAcquisitionMethodProxy();
				getSequenceQueueRequestProxy.RequestModule.GetSequenceQueue();
				var getSequenceQueueResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, getSequenceQueueRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetSequenceQueue", "exit");
				// A null reply proxy yields an empty list rather than null.
				return null == getSequenceQueueResponseProxy 
					? new List<Guid>() 
					: getSequenceQueueResponseProxy.ResultModule.GetSequenceQueue();
			}

			public SequenceStatus GetSequenceStatus(Guid sequenceId)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetSequenceStatus", "enter: " + sequenceId);
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var getSequenceStatusRequestProxy = new LegacyIAcquisitionMethodProxy();
				getSequenceStatusRequestProxy.RequestModule.GetSequenceStatus(sequenceId);
				var getSequenceStatusResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, getSequenceStatusRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetSequenceStatus", "exit");
				// A missing reply maps to SequenceStatus.Error.
				return null == getSequenceStatusResponseProxy ? SequenceStatus.Error : getSequenceStatusResponseProxy.ResultModule.GetSequenceStatus();
			}

			public AcquisitionSequence GetSequence(Guid sequenceId)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetSequence", "enter: " + sequenceId);
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var getSequenceRequestProxy = new LegacyIAcquisitionMethodProxy();
				getSequenceRequestProxy.RequestModule.GetSequence(sequenceId);
				var getSequenceResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, getSequenceRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetSequence", "exit");
				// Returns null when no reply proxy is produced.
				return null == getSequenceResponseProxy
					? null : getSequenceResponseProxy.ResultModule.GetSequence();
			}

			public AcquisitionSample GetSample(Guid sequenceId, Guid sampleId)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetSample", "enter: " + string.Format("Sequence {0}, Sample {1}", sequenceId, sampleId));
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var getSampleRequestProxy = new LegacyIAcquisitionMethodProxy();
				getSampleRequestProxy.RequestModule.GetSample(sequenceId, sampleId);
				var getSampleResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, getSampleRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetSample", "exit");
				return null == getSampleResponseProxy 
					? null : getSampleResponseProxy.ResultModule.GetSample();
			}

			public RunStateInfo GetRunStateInfo()
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetRunStateInfo", "enter: ");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var getRunStateInfoRequestProxy = new LegacyIAcquisitionMethodProxy();
				getRunStateInfoRequestProxy.RequestModule.GetRunStateInfo();
				var getRunStateInfoResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, getRunStateInfoRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetRunStateInfo", "exit: ");
				return null == getRunStateInfoResponseProxy
					? null : getRunStateInfoResponseProxy.ResultModule.GetRunStateInfo();
			}

			public List<DeviceStatusSnapshot> GetDeviceStatus()
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetDeviceStatus", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var getDeviceStatusRequestProxy = new LegacyIAcquisitionMethodProxy();
				getDeviceStatusRequestProxy.RequestModule.GetDeviceStatus();
				var getDeviceStatusResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, getDeviceStatusRequestProxy)));
				// The whole reply is serialized to XML only for this trace line.
				if (null != getDeviceStatusResponseProxy)
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetDeviceStatus", "LegacyIAcquisitionMethodProxy: " + DataContractSerializationHelper.ToXml(getDeviceStatusResponseProxy));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.GetDeviceStatus", "exit");
				return null == getDeviceStatusResponseProxy
					? null : getDeviceStatusResponseProxy.ResultModule.GetDeviceStatus();
			}

			public void SetDeviceOperatingMode(DeviceOperatingMode operatingMode)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.SetDeviceOperatingMode_all", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var setDeviceOperatingModeRequestProxy = new LegacyIAcquisitionMethodProxy();
				setDeviceOperatingModeRequestProxy.RequestModule.SetDeviceOperatingMode(operatingMode);
				// Sent with the non-blocking Request, so the method returns without waiting. The
				// reply surfaces later on the static ResponseRaised event, and nothing is sent
				// while the client is unregistered.
				_dataAquisitionClient.Request(
						new List<PeerType>{ PeerType.AcquisitionService },
						LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, setDeviceOperatingModeRequestProxy));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.SetDeviceOperatingMode_all", "exit");
			}
			public void SetDeviceOperatingMode(DeviceType deviceType, DeviceOperatingMode operatingMode)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.SetDeviceOperatingMode_byDeviceType", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var setDeviceOperatingModeRequestProxy = new LegacyIAcquisitionMethodProxy();
				setDeviceOperatingModeRequestProxy.RequestModule.SetDeviceOperatingMode(deviceType, operatingMode);
				_dataAquisitionClient.Request(
						new List<PeerType>{ PeerType.AcquisitionService },
						LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, setDeviceOperatingModeRequestProxy));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.SetDeviceOperatingMode_byDeviceType", "exit");
			}
			public void SetDeviceOperatingMode(string deviceName, DeviceOperatingMode operatingMode)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.SetDeviceOperatingMode_byDeviceName", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var setDeviceOperatingModeRequestProxy = new LegacyIAcquisitionMethodProxy();
				setDeviceOperatingModeRequestProxy.RequestModule.SetDeviceOperatingMode(deviceName, operatingMode);
				_dataAquisitionClient.Request(
						new List<PeerType> { PeerType.AcquisitionService },
						LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, setDeviceOperatingModeRequestProxy));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.SetDeviceOperatingMode_byDeviceName", "exit");
			}

			public bool IsPaused()
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.IsPaused", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var isPausedRequestProxy = new LegacyIAcquisitionMethodProxy();
				isPausedRequestProxy.RequestModule.IsPaused();
				var isPausedResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, isPausedRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.IsPaused", "exit");
				// A missing reply reads as not paused.
				return null != isPausedResponseProxy && isPausedResponseProxy.ResultModule.IsPaused();
			}

			public void Pause()
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.Pause", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var pauseRequestProxy = new LegacyIAcquisitionMethodProxy();
				pauseRequestProxy.RequestModule.Pause();
				// As with SetDeviceOperatingMode, the method does not wait for the service or
				// report whether the pause took effect.
				_dataAquisitionClient.Request(
						new List<PeerType> { PeerType.AcquisitionService },
						LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, pauseRequestProxy));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.Pause", "exit");
			}

			public void Resume()
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.Resume", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var resumeRequestProxy = new LegacyIAcquisitionMethodProxy();
				resumeRequestProxy.RequestModule.Resume();
				// Same non-blocking path as Pause, so success is not reported to the caller.
				_dataAquisitionClient.Request(
						new List<PeerType> { PeerType.AcquisitionService },
						LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, resumeRequestProxy));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.Resume", "exit");
			}

			public bool StartRun()
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.StartRun", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var startRunRequestProxy = new LegacyIAcquisitionMethodProxy();
				startRunRequestProxy.RequestModule.StartRun();
				var startRunResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, startRunRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.StartRun", "exit");
				// False covers both a refusal by the service and no reply at all.
				return null != startRunResponseProxy && startRunResponseProxy.ResultModule.StartRun();
			}

			public bool StopRun()
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.StopRun", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var stopRunRequestProxy = new LegacyIAcquisitionMethodProxy();
				stopRunRequestProxy.RequestModule.StopRun();
				var stopRunResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType>{PeerType.AcquisitionService},
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, stopRunRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.StopRun", "exit");
				// As with StartRun, false does not tell a refusal apart from a timeout.
				return null != stopRunResponseProxy && stopRunResponseProxy.ResultModule.StopRun();
			}

			public bool SubmitSequence(AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.SubmitSequence", "enter");
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var submitSequenceRequestProxy = new LegacyIAcquisitionMethodProxy();
				// The sequence, priority, user enforcement flag and audit data all travel inside
				// the one serialized request.
				submitSequenceRequestProxy.RequestModule.SubmitSequence(sequence, isHighPriority, enforceUser, auditData);
				var submitSequenceResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType> { PeerType.AcquisitionService },
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, submitSequenceRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.SubmitSequence", "exit");
				return null != submitSequenceResponseProxy && submitSequenceResponseProxy.ResultModule.SubmitSequence();
			}

			public bool RemoveSequence(Guid sequenceId)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.RemoveSequence", "enter: " + sequenceId);
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var removeSequenceRequestProxy = new LegacyIAcquisitionMethodProxy();
				// The sequence is identified only by its Guid; false means a refusal or no reply.
				removeSequenceRequestProxy.RequestModule.RemoveSequence(sequenceId);
				var removeSequenceResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType> { PeerType.AcquisitionService },
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, removeSequenceRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.RemoveSequence", "exit");
				return null != removeSequenceResponseProxy && removeSequenceResponseProxy.ResultModule.RemoveSequence();
			}

			public bool InsertSample(Guid sequenceId, int index, AcquisitionSample acquisitionSample)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.InsertSample", "enter: " + sequenceId);
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var insertSampleRequestProxy = new LegacyIAcquisitionMethodProxy();
				// The index is passed on as given; no range check happens on this side.
				insertSampleRequestProxy.RequestModule.InsertSample(sequenceId, index, acquisitionSample);
				var insertSampleResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType> { PeerType.AcquisitionService },
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, insertSampleRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.InsertSample", "exit");
				return null != insertSampleResponseProxy && insertSampleResponseProxy.ResultModule.InsertSample();
			}

			public bool RemoveSample(Guid sequenceId, Guid sampleId)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.RemoveSample", "enter: " + string.Format("Sequence {0}, Sample {1}", sequenceId, sampleId));
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var removeSampleRequestProxy = new LegacyIAcquisitionMethodProxy();
				// Removes one sample; use RemoveSamples to send several ids in one request.
				removeSampleRequestProxy.RequestModule.RemoveSample(sequenceId, sampleId);
				var removeSampleResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType> { PeerType.AcquisitionService },
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, removeSampleRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.RemoveSample", "exit");
				return null != removeSampleResponseProxy && removeSampleResponseProxy.ResultModule.RemoveSample();
			}

			public bool RemoveSamples(Guid sequenceId, Guid[] sampleIds)
			{
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.RemoveSamples", "enter: " + sequenceId);
				if (!_dataAquisitionClient.IsAcquisitionServiceUp())
					throw new Exception("Acquisition Service is down");
				var removeSamplesRequestProxy = new LegacyIAcquisitionMethodProxy();
				// All ids go in one request, so a single reply reports the outcome for the whole
				// batch.
				removeSamplesRequestProxy.RequestModule.RemoveSamples(sequenceId, sampleIds);
				var removeSamplesResponseProxy =
					LegacyIAcquisitionMethodProxy.Create(
						_dataAquisitionClient.SyncRequest(
							new List<PeerType> { PeerType.AcquisitionService },
							LegacyIAcquisitionMethodProxy.Create(PeerType.Applications, ExchangeType.RequestResponse, removeSamplesRequestProxy)));
				Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier, "DataAquisitionClient.PlatformIAcquisitionSupport.RemoveSamples", "exit");
				return null != removeSamplesResponseProxy && removeSamplesResponseProxy.ResultModule.RemoveSamples();
			}

			/// <summary>
			/// Each handler runs on a dispatch thread and raises its event only when it has
			/// subscribers. The args carry the event time plus the active run state, sequence and
			/// sample.
			/// </summary>
			private void OnResumed(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != Resumed)
				{
					var globalResumedEventArgs =
						new EventTransferObj.GeneralActiveStateArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnResumed", "Made it here.");
					Resumed(this, globalResumedEventArgs);
				}
			}

			private void OnPaused(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != Paused)
				{
					// Paused carries only the event time, unlike Resumed, which also reports the
					// active state.
					var globalPausedEventArgs =
						new EventTransferObj.EventTimeArgs(
							dataAcquisitionSystemEvent.EventTime);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnPaused", "Made it here.");
					Paused(this, globalPausedEventArgs);
				}
			}

			private void OnConfigurationChanged(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != ConfigurationChanged)
				{
					var globalConfigurationChangedEventArgs =
						new EventTransferObj.GeneralActiveStateArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnConfigurationChanged", "Made it here.");
					ConfigurationChanged(this, globalConfigurationChangedEventArgs);
				}
			}

			private void OnDeviceStatusChanged(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != DeviceStatusChanged)
				{
					// Device-specific details are deserialized from SerializedTransferInfo and
					// passed whole to the args.
					var deviceStatusEventArgs = EventTransferObj.DeviceStatusEventArgsTransferObject.RetrieveDeviceStatusEventArgs(dataAcquisitionSystemEvent.SerializedTransferInfo);
					var globalDeviceStatusChanged = new EventTransferObj.DeviceStatusEventEnterpriseArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId,
							deviceStatusEventArgs);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnDeviceStatusChanged", "Info: " + dataAcquisitionSystemEvent.SerializedTransferInfo);
					DeviceStatusChanged(this, globalDeviceStatusChanged);
				}
			}

			private void OnRunStateChanged(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != RunStateChanged)
				{
					// Only RunState is taken from the deserialized payload; the other values come
					// from the event itself.
					var runStateEventArgs = EventTransferObj.RunStateEventArgsTransferObject.RetrieveRunStateEventArgs(dataAcquisitionSystemEvent.SerializedTransferInfo);
					var globalRunStateChangedEventArgs =
						new EventTransferObj.RunStateEventEnterpriseArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId,
							runStateEventArgs.RunState);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnRunStateChanged", "Info: " + dataAcquisitionSystemEvent.SerializedTransferInfo);
					RunStateChanged(this, globalRunStateChangedEventArgs);
				}
			}
			
			private void OnSequenceListChanged(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != SequenceListChanged)
				{
					var globalSequenceListChangedEventArgs =
						new EventTransferObj.GeneralActiveStateArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnSequenceListChanged", "Made it here.");
					SequenceListChanged(this, globalSequenceListChangedEventArgs);
				}
			}

			private void OnRunEventNotify(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != RunEventNotify)
				{
					// Only RunEvent is taken from the payload, alongside the active state carried
					// by the event.
					var runEventArgs = EventTransferObj.RunEventArgsTransferObject.RetrieveRunEventArgs(dataAcquisitionSystemEvent.SerializedTransferInfo);
					var globalRunEventUISpecificArgs =
						new EventTransferObj.RunEventEventEnterpriseArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId,
							runEventArgs.RunEvent);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnRunEventNotify", "Info: " + dataAcquisitionSystemEvent.SerializedTransferInfo);
					RunEventNotify(this, globalRunEventUISpecificArgs);
				}
			}

			private void OnServiceStateChanged(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != ServiceStateChanged)
				{
					var globalAcquisitionServiceStateChangedArgs =
						new EventTransferObj.GeneralActiveStateArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnServiceStateChanged", "Made it here.");
					ServiceStateChanged(this, globalAcquisitionServiceStateChangedArgs);
				}
			}

			private void OnSequenceChanged(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != SequenceChanged)
				{
					// Only SequenceId comes from the payload, which is the changed sequence; the
					// active sequence id comes separately from the event.
					var sequenceEventInfo = EventTransferObj.SequenceEventArgsTransferObject.RetrieveSequenceEventArgs(dataAcquisitionSystemEvent.SerializedTransferInfo);
					var globalSequenceChangedArgs =
						new EventTransferObj.SequenceChangedEventArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId,
							sequenceEventInfo.SequenceId);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnSequenceChanged", "Info: " + dataAcquisitionSystemEvent.SerializedTransferInfo);
					SequenceChanged(this, globalSequenceChangedArgs);
				}
			}

			private void OnDeviceEventRaised(DataAcquisitionSystemEvent dataAcquisitionSystemEvent)
			{
				if (null != DeviceEventRaised)
				{
					// Only DeviceEvent is taken from the deserialized payload; the remaining
					// values come from the event.
					var deviceEventInfo = EventTransferObj.DeviceEventArgsTransferObject.RetrieveDeviceEventArgs(dataAcquisitionSystemEvent.SerializedTransferInfo);
					var deviceEventRaisedArgs =
						new EventTransferObj.DeviceEventRaisedArgs(
							dataAcquisitionSystemEvent.EventTime,
							dataAcquisitionSystemEvent.ActiveRunState,
							dataAcquisitionSystemEvent.ActiveSequenceId,
							dataAcquisitionSystemEvent.ActiveSampleId,
							deviceEventInfo.DeviceEvent);
					Tracing.WriteLine(Tracing.Severity.DebugInfo, EnterpriseSharedParams.DefaultEnterpriseServiceMessageGroupIdentifier,
						"DataAquisitionClient.PlatformIAcquisitionSupport.OnDeviceEventRaised", "Info: " + dataAcquisitionSystemEvent.SerializedTransferInfo);
					DeviceEventRaised(this, deviceEventRaisedArgs);
				}
			}
		}
	}
}
