#region Using Directives

using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;
using BrimerelFisher.Foundation.VIExtension;
using BrimerelFisher.Foundation.CommonVIExtensionMessages;

#endregion

namespace BrimerelFisher.Foundation.VIExtension {
#region Public Class - EnterpriseServiceEventArgs

  /// <summary>
  /// Carries a host event: who sent it, to whom, an optional request id and any parameters.
  /// </summary>
  public class EnterpriseServiceEventArgs : EventArgs {

  #region Delegates and Events

  #endregion

  #region Private Member Declarations

  #endregion

  #region Public Properties

    public PeerType Originator {
      get;
      set;
    }

    public int OriginatorCallbackHashCode {
      get;
      set;
    }

    public List<PeerType> Addressees {
      get;
      set;
    }

    public EnterpriseServiceEvent EnterpriseServiceEventType {
      get;
      set;
    }

    public Guid RequestId {
      get;
      set;
    }

    public List<Object> Parameters {
      get;
      set;
    }
  #endregion

  #region Constructors
    public EnterpriseServiceEventArgs (EnterpriseServiceEvent enterpriseServiceEventType, PeerType originator, int originatorCallbackHashCode, 
                                       List <PeerType> addressees, Guid requestId, List<Object> parameters) {
      EnterpriseServiceEventType = enterpriseServiceEventType;
      Originator = originator;
      OriginatorCallbackHashCode = originatorCallbackHashCode;
      Addressees = addressees;
      RequestId = requestId;
      Parameters = parameters;
    }

    /// <summary>
    /// Guid.Empty marks an event that is not tied to a request.
    /// </summary>
    public EnterpriseServiceEventArgs (EnterpriseServiceEvent enterpriseServiceEventType, PeerType originator, int originatorCallbackHashCode, 
                                       List <PeerType> addressees, List<Object> parameters) : this(enterpriseServiceEventType, originator, originatorCallbackHashCode, addressees, Guid.Empty, parameters) {
    }

    public EnterpriseServiceEventArgs (EnterpriseServiceEvent enterpriseServiceEventType, PeerType originator, int originatorCallbackHashCode, 
                                       List <PeerType> addressees) : this(enterpriseServiceEventType, originator, originatorCallbackHashCode, addressees, Guid.Empty, null) {
    }

  #endregion
  }
#endregion

#region Public Class - EnterpriseServiceAccessor

  /// <summary>
  /// This is the centralized point to send message from this extension down into the Foundation
  /// Enterprise Client. With this instance's help, this extension can finish 1) Send a validated 
  /// command and associated plugin data down to plugin -> device and return data (if any); 2) 
  /// Commit plugin context infomation - database ids of work order, sampleitem and samplerack 
  /// submitted into the persistent layer; 3) Sumbit Common Device Properties - changes made on 
  /// the accquisition tab down into common device properties layer, httpd, plugin and physical 
  /// devices.
  /// </summary>
  public sealed class EnterpriseServiceAccessor {

  #region Event delegates and events

    public delegate void VIExtensionRequestHandler(object source, VIExtensionRequestArgs viExtensionEventArgs);
    public event VIExtensionRequestHandler OnVIExtensionRequestHandler;

    internal delegate void HostEventHandler(object source, EnterpriseServiceEventArgs enterpriseServiceEventEventArgs);
    internal event HostEventHandler OnHostEventHandler;

  #endregion

  #region Public Properties

    public bool AnyExtensionDeviceConnected {
      get;
      set;      
    }
  #endregion

  #region Member fields
    /// <summary>
    /// Responses keyed by session id, filled by ProcessResponse and taken out by SendRequest.
    /// </summary>
    private readonly Dictionary<Guid, object> _responses = new Dictionary<Guid, object>();
  #endregion

  #region Constructors
    #endregion

  #region Public Methods

    /// Raises the request event with a new session id. If the command requires a return
    /// value, the response stored for that session is taken out and returned.
    public object SendRequest(CommandSignature command) {
      object ret = null;
      try {
        if (OnVIExtensionRequestHandler != null) {
          Guid sessionId = Guid.NewGuid ();
          // Handlers run synchronously, so a response has to be stored through ProcessResponse
          // before they return for SendRequest to find it.
          OnVIExtensionRequestHandler(this, new VIExtensionRequestArgs(DateTime.Now, sessionId, command));
          // The lookup and the read happen outside the lock, unlike the removal below.
          if (command.RequireReturnValue && _responses.ContainsKey(sessionId)) {
            ret = _responses[sessionId];
            try {
              Monitor.Enter (_responses);
              _responses.Remove (sessionId);
            } finally {
              Monitor.Exit (_responses);
            }
          }
        }
      } catch (Exception) {
        /* ignored */
      }

      return ret;
    }
 
    /// Stores the response to a request that was sent in EnterpriseServiceAccessor.SendRequest,
    /// replacing any earlier response for the same session.
    public void ProcessResponse(object sender, VIExtensionResponseArgs e){
      try {
        try {
          Monitor.Enter (_responses);
          // Remove, then Add, so a repeated session id replaces the old response instead of
          // throwing.
          if (_responses.ContainsKey (e.SessionId)) {
            _responses.Remove (e.SessionId);
          }
          _responses.Add (e.SessionId, e.Response);
        } finally {
          Monitor.Exit (_responses);
        }
      } catch (Exception) {
        /* ignored */
      }
    }

    public void OnPinged(PeerType originator, List<PeerType> addressees) {
      if (OnHostEventHandler != null) {
        // -1 stands in for the callback hash code, since a ping has none.
        OnHostEventHandler(this, new EnterpriseServiceEventArgs(EnterpriseServiceEvent.Pinged, originator, -1, addressees));
      }
    }

    public void OnPinged(PeerType originator) {
      if (OnHostEventHandler != null) {
        OnHostEventHandler(this, new EnterpriseServiceEventArgs(EnterpriseServiceEvent.Pinged, originator, -1, null));
      }
    }

    public void OnMessageReceived(PeerType originator, int originatorCallbackHashCode, List<PeerType> addressees, Guid requesId, string xmlMessage) {
      if (OnHostEventHandler != null) {
        OnHostEventHandler(
            this, 
            new EnterpriseServiceEventArgs(
                EnterpriseServiceEvent.ReceivedMessage, 
                originator, 
                originatorCallbackHashCode, 
                addressees, 
                requesId,
                new List<object>() { xmlMessage })
        );
      }
    }
  #endregion

  }
#endregion
}
