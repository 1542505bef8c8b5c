/*
 * Flattens a PeerType into a serializable type string plus entity id, storing Guid.Empty as the id
 * when the peer is not an entity. IsEntityType reads that back by comparing the id with
 * Guid.Empty, and JSon serializes the current values on every read.
 */
namespace BrimerelFisher.Foundation.Enterprise.Client
{
    using System;
    using System.Runtime.Serialization;
    using BrimerelFisher.Foundation.Acquisition;

    [DataContract]
    public class DataContractPeerType
    {
        public DataContractPeerType(PeerType peerType)
        {
            TypeStringRepresentation = peerType.StringRepresentation;
            EntityId = peerType.IsEntity ? peerType.EntityId : Guid.Empty;
        }

        public DataContractPeerType()
        {
        }

        [DataMember]
        public string TypeStringRepresentation { get; set; }

        [DataMember]
        public Guid EntityId { get; set; }

        public bool IsEntityType
        {
            get { return Guid.Empty != EntityId; }
        }

        public string JSon
        {
            get { return DataContractJsonSerializationHelper.ToJson(this); }
        }
    }
}
