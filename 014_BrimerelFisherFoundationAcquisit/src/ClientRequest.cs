using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    ///     Minimum needed to identify a client sending a request and to the client receiving a response. The typical
    ///     use case is the a shorter message with a fuller response.
    /// </summary>
    public class ClientRequest
    {
        /// <summary>
        ///     Empty constructor for XML de-serilazation
        /// </summary>
        public ClientRequest()
        {
            // The parameterless path marks the sender as undefined. The other constructors leave
            // Originator at the enum's default value.
            Originator = PeerType.NotDefined;
        }

        /// <summary>
        ///     NOT intended as a public interface since it requires the caller to serialize the extension message
        ///     accroding to specific commands. Leave it to code to do have a public helper because of these dependenceis.
        ///     AM will treat empty Guid as a wild card and the message will be sent to all clients. The typical usage case
        ///     is the request for HwMaximum.
        /// </summary>
        /// <param name="clientId">an Id of the client</param>
        /// <param name="receiverTypes">a list of receier types</param>
        /// <param name="receiverIds">a list of client Ids used to filter WCF messages</param>
        /// <param name="requestMessage">XML serialized request</param>
        /// <param name="requestId">an ID of this request message</param>
        public ClientRequest(string clientId, Guid requestId, List<PeerType> receiverTypes,
            List<Guid> receiverIds, VIExtensionMessage requestMessage)
        {
            // The lists are stored by reference, so later changes made by the caller are visible
            // here.
            ClientId = clientId;
            RequestId = requestId;
            ReceiverTypes = receiverTypes;
            ReceiverIds = receiverIds;
            RequestMessage = requestMessage;
        }

        /// <summary>
        ///     NOT intended as a public interface. Leave it to code to do have a public helper because of these dependenceis.
        ///     AM will treat empty Guid as a wild card and the message will be sent to all clients. The typical usage case
        ///     is the request for HwMaximum.
        /// </summary>
        /// <param name="clientId">an Id of the client</param>
        /// <param name="receiverTypes">a list of receier types</param>
        /// <param name="receiverIds">a list of client Ids used to filter WCF messages</param>
        /// <param name="requestMessage">XML serialized request</param>
        public ClientRequest(string clientId, List<PeerType> receiverTypes,
            List<Guid> receiverIds, VIExtensionMessage requestMessage) : this(clientId,
                                                                              Guid.Empty, receiverTypes, receiverIds,
                                                                              requestMessage)
        {
        }

        /// <summary>
        ///     NOT intended as a public interface. Leave it to code to do have a public helper because of these dependenceis.
        ///     AM will treat empty Guid as a wild card and the message will be sent to all clients. The typical usage case
        ///     is the request for HwMaximum.
        /// </summary>
        /// <param name="clientId">an Id of the client</param>
        /// <param name="receiverTypes">a list of receier types</param>
        /// <param name="requestMessage">XML serialized request</param>
        public ClientRequest(string clientId, List<PeerType> receiverTypes,
                             VIExtensionMessage requestMessage)
            : this(clientId, Guid.Empty, receiverTypes, null, requestMessage)
        {
        }

        /// <summary>
        ///     Imposed on all clients - used by AM to filter messages addressed to specific clients
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        ///     an ID imposed on client - used by AM and clients wait for messages coming from AM and clients
        /// </summary>
        public Guid RequestId { get; set; }

        /// <summary>
        ///     Sender Type - used by AM for authorization and tracking index
        /// </summary>
        public PeerType Originator { get; set; }

        /// <summary>
        ///     Receiver types - used by the AM to direct messages to types of receivers by message type and allows the
        ///     receiver to filter by
        ///     RequestId
        /// </summary>
        public List<PeerType> ReceiverTypes { get; set; }

        /// <summary>
        ///     Client Ids used to identify the peers to which the message in VIExtensionMessage is sent.
        /// </summary>
        public List<Guid> ReceiverIds { get; set; }

        /// <summary>
        ///     Actual XML serialized request desribes transaction the device is told to make
        /// </summary>
        public VIExtensionMessage RequestMessage { get; set; }
    }
}
