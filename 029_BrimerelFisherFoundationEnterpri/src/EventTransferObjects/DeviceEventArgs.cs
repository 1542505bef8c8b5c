/*
 * Converts DeviceEventArgs to an XML string and back through a data contract that copies the
 * fields of the event's DeviceEventInfo, storing the originator as its friendly-name text. The
 * file also defines DeviceEventRaisedArgs, which pairs a DeviceEventInfo with the active run state
 * and the sequence and sample ids. CreateTransferInfo and RetrieveDeviceEventArgs form a pair: the
 * string the first produces is the input the second expects. The private constructor reads
 * args.DeviceEvent, and the retrieve side builds a new DeviceEventInfo from the stored values.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    [DataContract]
    public class DeviceEventArgsTransferObject
    {
        [DataMember]
        public DateTime TimeStamp { get; set; }

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public string PeerTypeOriginatorType { get; set; }

        [DataMember]
        public Guid MessageType { get; set; }

        [DataMember]
        public string MessageBody { get; set; }

        [DataMember]
        public bool IsDuringRun { get; set; }

        private DeviceEventArgsTransferObject(DeviceEventArgs args)
        {
            TimeStamp = args.DeviceEvent.TimeStamp;
            InstanceId = args.DeviceEvent.InstanceId;
            // The originator travels as its FriendlyName text and is turned back into a PeerType
            // by PeerType.GetPeerType on retrieval.
            PeerTypeOriginatorType = args.DeviceEvent.OriginatorType.FriendlyName;
            MessageType = args.DeviceEvent.MessageType;
            MessageBody = args.DeviceEvent.MessageBody;
            IsDuringRun = args.DeviceEvent.IsDuringRun;
        }

        public static string CreateTransferInfo(DeviceEventArgs args)
        {
            var transferObject= new DeviceEventArgsTransferObject(args);
            return DataContractSerializationHelper.ToXml(transferObject);
        }

        public static DeviceEventArgs RetrieveDeviceEventArgs(string serializedDeviceEventArgsTransferObject)
        {
            var transferObject =
                DataContractSerializationHelper.FromXml<DeviceEventArgsTransferObject>(
                    serializedDeviceEventArgsTransferObject);
            var deviceEventInfo = new DeviceEventInfo(
                    transferObject.TimeStamp,
                    transferObject.InstanceId,
                    PeerType.GetPeerType(transferObject.PeerTypeOriginatorType),
                    transferObject.MessageType,
                    transferObject.MessageBody
                );
            // The serialized form keeps no value for the first constructor argument, so
            // string.Empty is passed.
            return new DeviceEventArgs(string.Empty, deviceEventInfo);
        }
    }

    public class DeviceEventRaisedArgs : GeneralActiveStateArgs
    {
        public DeviceEventInfo DeviceEventInfo { get; private set; }
        public DeviceEventRaisedArgs(DateTime eventTime,
            RunState activeRunState,
            Guid activeSequenceId,
            Guid activeSampleId,
            DeviceEventInfo deviceEventInfo)
            : base(eventTime, activeRunState, activeSequenceId, activeSampleId)
        {
            DeviceEventInfo = deviceEventInfo;
        }
    }
}
