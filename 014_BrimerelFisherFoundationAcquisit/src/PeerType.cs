using System;
using System.Collections.Generic;
using System.Linq;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// A party of VI extension messaging: one of the default types (applications, the acquisition
    /// service, the enterprise service, all devices ...), each known by a fixed Guid, or an entity:
    /// one registered participant known by its own id. Two peer types are equal when they stand
    /// for the same party.
    /// </summary>
    [Serializable]
    public sealed class PeerType : IEquatable<PeerType>
    {
        private static readonly List<PeerType> DefaultTypes = new List<PeerType>();

        public static readonly PeerType NotDefined = Default("NotDefined", "5c3a3a4e-0c41-4d0e-9a57-2f0c1e6f6a01", false);
        public static readonly PeerType All = Default("All", "5c3a3a4e-0c41-4d0e-9a57-2f0c1e6f6a02", false);
        public static readonly PeerType AllDevices = Default("AllDevices", "5c3a3a4e-0c41-4d0e-9a57-2f0c1e6f6a03", true);
        public static readonly PeerType Applications = Default("Applications", "5c3a3a4e-0c41-4d0e-9a57-2f0c1e6f6a04", false);
        public static readonly PeerType AcquisitionService = Default("AcquisitionService", "5c3a3a4e-0c41-4d0e-9a57-2f0c1e6f6a05", false);
        public static readonly PeerType AcquisitionServiceWCFInterface = Default("AcquisitionServiceWCFInterface", "5c3a3a4e-0c41-4d0e-9a57-2f0c1e6f6a06", false);
        public static readonly PeerType PlatformEnterpriseService = Default("PlatformEnterpriseService", "5c3a3a4e-0c41-4d0e-9a57-2f0c1e6f6a07", false);
        public static readonly PeerType ControlsContainer = Default("ControlsContainer", "5c3a3a4e-0c41-4d0e-9a57-2f0c1e6f6a08", false);

        private readonly Guid _id;

        private readonly string _friendlyName;

        private readonly bool _isEntity;

        private readonly bool _isDevice;

        private PeerType(string friendlyName, Guid id, bool isEntity, bool isDevice)
        {
            _friendlyName = friendlyName;
            _id = id;
            _isEntity = isEntity;
            _isDevice = isDevice;
        }

        /// <summary>
        /// The entity with this id.
        /// </summary>
        public PeerType(Guid entityId) : this(entityId.ToString(), entityId, true, false)
        {
        }

        private static PeerType Default(string friendlyName, string id, bool isDevice)
        {
            var peerType = new PeerType(friendlyName, new Guid(id), false, isDevice);
            DefaultTypes.Add(peerType);
            return peerType;
        }

        public bool IsEntity
        {
            get { return _isEntity; }
        }

        /// <summary>
        /// The entity's id; Guid.Empty for a default type.
        /// </summary>
        public Guid EntityId
        {
            get { return _isEntity ? _id : Guid.Empty; }
        }

        /// <summary>
        /// The peer type as text: its Guid (an entity's is its id).
        /// </summary>
        public string StringRepresentation
        {
            get { return _id.ToString(); }
        }

        /// <summary>
        /// A default type's name; an entity's id.
        /// </summary>
        public string FriendlyName
        {
            get { return _friendlyName; }
        }

        /// <summary>
        /// The default type with this Guid, else the entity with this id.
        /// </summary>
        public static PeerType GetPeerType(Guid id)
        {
            return DefaultTypes.FirstOrDefault(peerType => peerType._id == id) ?? new PeerType(id);
        }

        /// <summary>
        /// The peer type with this friendly name: a default type's name or an entity's id; NotDefined
        /// for any other text.
        /// </summary>
        public static PeerType GetPeerType(string friendlyName)
        {
            PeerType defaultType = DefaultTypes.FirstOrDefault(peerType => peerType._friendlyName == friendlyName);
            if (defaultType != null)
            {
                return defaultType;
            }
            Guid entityId;
            return Guid.TryParse(friendlyName, out entityId) ? GetPeerType(entityId) : NotDefined;
        }

        /// <summary>
        /// Whether the text is the string representation of one of the default types.
        /// </summary>
        public static bool IsValidStringRepresentationOfDefaultType(string stringRepresentation)
        {
            Guid id;
            return Guid.TryParse(stringRepresentation, out id) && DefaultTypes.Any(peerType => peerType._id == id);
        }

        /// <summary>
        /// Whether any of the peer types stands for devices.
        /// </summary>
        public static bool ContainDevice(List<PeerType> peerTypes)
        {
            return peerTypes != null && peerTypes.Any(peerType => peerType != null && peerType._isDevice);
        }

        public bool Equals(PeerType other)
        {
            return !ReferenceEquals(other, null) && _id == other._id && _isEntity == other._isEntity;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PeerType);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public static bool operator ==(PeerType left, PeerType right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(PeerType left, PeerType right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return _friendlyName;
        }
    }
}
