/*
 * Serializes a RunEventEventArgs to XML and back through a flat data contract. It holds the run
 * event name, the error flags, the failed device names, the sequence and sample ids, and the
 * fields of an optional InstrumentMessage. When there is no instrument message, the numeric fields
 * are filled with -1. On retrieval, a negative SequenceNumber marks the message as absent.
 */
using System;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client.EventTransferObjects
{
    [DataContract]
    public class RunEventArgsTransferObject
    {
        [DataMember]
        public string RunEvent { get; set; }

        [DataMember]
        public bool IsError { get; set; }

        [DataMember]
        public string[] FailedDeviceNames { get; set; }

        [DataMember]
        public bool IsInstrumentError { get; set; }

        [DataMember]
        public int ErrorCode { get; set; }

        public string Message { get; set; }

        [DataMember]
        public int Flags { get; set; }

        [DataMember]
        public int SequenceNumber { get; set; }

        [DataMember]
        public int MessageTime { get; set; }

        [DataMember]
        public Guid SequenceId { get; set; }

        [DataMember]
        public Guid SampleId { get; set; }


        private RunEventArgsTransferObject(RunEventEventArgs args)
        {
            // Stored as the enum member name and parsed back with Enum.Parse in
            // RetrieveRunEventArgs, so renaming a RunEvent member stops older strings from being
            // read.
            RunEvent = args.RunEvent.RunEvent.ToString();
            IsError = args.RunEvent.IsError;
            FailedDeviceNames = args.RunEvent.FailedDeviceNames;
            if (args.RunEvent.InstrumentMessage != null)
            {
                IsInstrumentError = args.RunEvent.InstrumentMessage.IsInstrumentError;
                ErrorCode = args.RunEvent.InstrumentMessage.ErrorCode;
                Message = args.RunEvent.InstrumentMessage.Message;
                Flags = args.RunEvent.InstrumentMessage.Flags;
                SequenceNumber = args.RunEvent.InstrumentMessage.SequenceNumber;
                MessageTime = args.RunEvent.InstrumentMessage.MessageTime;
            }
            else
            {
                // Sentinel values: a run event with no instrument message is written with
                // SequenceNumber -1, which fails the >= 0 test on retrieval and leaves
                // instrumentMessage null.
                MessageTime = Flags = ErrorCode = SequenceNumber = -1;
                Message = string.Empty;
            }
            SequenceId = args.RunEvent.SequenceId;
            SampleId = args.RunEvent.SampleId;
        }

        public static string CreateTransferInfo(RunEventEventArgs args)
        {
            var transferObject = new RunEventArgsTransferObject(args);
            return DataContractSerializationHelper.ToXml(transferObject);
        }

        public static RunEventEventArgs RetrieveRunEventArgs(string serializedRunEventArgsTransferObject)
        {
            var transferObject =
                DataContractSerializationHelper.FromXml<RunEventArgsTransferObject>(
                    serializedRunEventArgsTransferObject);
            var runEvent =
                (RunEvent) Enum.Parse(typeof (RunEvent), transferObject.RunEvent);
            InstrumentMessage instrumentMessage=null;
            // Only SequenceNumber is tested, so a real instrument message needs a sequence number
            // of zero or more to come back. For example, one with SequenceNumber 5 is rebuilt from
            // the object's fields, while one with -3 is dropped.
            if (transferObject.SequenceNumber >= 0)
            {
                instrumentMessage = new InstrumentMessage(
                    transferObject.IsInstrumentError,
                    transferObject.ErrorCode,
                    transferObject.Message,
                    transferObject.Flags,
                    transferObject.SequenceNumber,
                    transferObject.MessageTime
                    );
            }
            var runEventInfo = new RunEventInfo(
                    runEvent,
                    transferObject.IsError,
                    transferObject.SequenceId,
                    transferObject.SampleId,
                    transferObject.FailedDeviceNames,
                    instrumentMessage
                );
            // As in the other transfer objects, the first constructor argument is not serialized
            // and is passed as string.Empty.
            return new RunEventEventArgs(string.Empty,runEventInfo);
        }
    }
}
