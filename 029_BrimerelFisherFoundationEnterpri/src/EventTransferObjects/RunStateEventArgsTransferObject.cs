/*
 * Serializes RunStateEventArgs to XML through a data contract holding the run state name, its
 * alias and the sequence and sample ids. It then rebuilds a RunStateEventArgs, with a new
 * RunStateInfo, from that XML.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    [DataContract]
    public class RunStateEventArgsTransferObject
    {
        [DataMember]
        public string RunState { get; set; }

        [DataMember]
        public string RunStateAlias{ get; set; }

        [DataMember]
        public Guid SequenceId { get; set; }

        [DataMember]
        public Guid SampleId { get; set; }

        private RunStateEventArgsTransferObject(RunStateEventArgs args)
        {
            // The run state travels as its enum member name; RetrieveRunStateEventArgs turns it
            // back with Enum.Parse, which throws when the name is not a RunState member.
            RunState = args.RunState.RunState.ToString();
            RunStateAlias = args.RunState.RunStateAlias;
            SequenceId = args.RunState.SequenceId;
            SampleId = args.RunState.SampleId;
        }

        public static string CreateTransferInfo(RunStateEventArgs args)
        {
            var transferObject = new RunStateEventArgsTransferObject(args);
            return DataContractSerializationHelper.ToXml(transferObject);
        }

        public static RunStateEventArgs RetrieveRunStateEventArgs(string serializedRunStateEventArgsTransferObject)
        {
            var transferObject =
                DataContractSerializationHelper.FromXml<RunStateEventArgsTransferObject>(
                    serializedRunStateEventArgsTransferObject);
            var runState =
                (RunState) Enum.Parse(typeof (RunState), transferObject.RunState);
            var runStateInfo = new RunStateInfo(
                    runState,
                    transferObject.RunStateAlias,
                    transferObject.SequenceId,
                    transferObject.SampleId
                );
            // string.Empty fills the first constructor argument because the contract does not
            // carry it.
            return new RunStateEventArgs(string.Empty,runStateInfo);
        }
    }
}
