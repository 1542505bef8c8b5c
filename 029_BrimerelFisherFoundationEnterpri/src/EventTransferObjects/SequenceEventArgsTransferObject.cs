/*
 * Round-trips a SequenceEventArgs through XML by serializing only its SequenceId. Retrieval builds
 * a new SequenceEventArgs from that id, with string.Empty as the first constructor argument, so
 * nothing else from the original args survives the trip.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    [DataContract]
    public class SequenceEventArgsTransferObject
    {
        [DataMember]
        public Guid SequenceId { get; set; }

        private SequenceEventArgsTransferObject(SequenceEventArgs args)
        {
            SequenceId = args.SequenceId;
        }

        public static string CreateTransferInfo(SequenceEventArgs args)
        {
            var transferObject = new SequenceEventArgsTransferObject(args);
            return DataContractSerializationHelper.ToXml(transferObject);
        }

        public static SequenceEventArgs RetrieveSequenceEventArgs(string serializedSequenceEventArgsTransferObject)
        {
            var transferObject =
                DataContractSerializationHelper.FromXml<SequenceEventArgsTransferObject>(serializedSequenceEventArgsTransferObject);
            return new SequenceEventArgs(string.Empty, transferObject.SequenceId);
        }
    }
}
