using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.QueueManager
{
    /// <summary>
    /// Common library of constants and used code to support re-use of the 
    /// MSMQ Queue Client library. Maintained and posted on the Server ICD so that 
    /// external programmers can couple to the service using these constructs.
    /// </summary>
    public class Definitions
    {
        /// <summary>
        /// DefaultChannel, SystemLogChannel and NullMSMQLookupId are consecutive values, so a
        /// lookup id equal to 9267543 is read as NULL rather than as a real row.
        /// </summary>
        public const int DefaultChannel = 9267541;
        public const int SystemLogChannel = 9267542;

        /// <summary>
        /// Used in place of the ClientObject when NULL is not required for 
        /// MSMQ serialization. Example, for reliability checking of the queue.
        /// </summary>
        public const string NullSession = "713f290c-a31a-49c1-a37f-b10abaa87a98";

        /// <summary>
        /// Used in database column NFC_MSMQ_LOOKUP_ID to evaluate a NULL condition
        /// </summary>
        public const long NullMSMQLookupId = 9267543L;

        /// <summary>
        /// Public and mutable, so the array contents can be changed at runtime by any caller; each
        /// entry is only the first portion of a queue name, not the full name.
        /// </summary>
        public static string[] ListenerWellKnownQueues = 
        { //Note: This list should match the first portion of the queue names 
          //      listed in the Listener configuration file.
         "COUGARLISTENER_SERIALIZATION",
         "COUGARLISTENER_MESSAGING",
         "COUGARLISTENER_CONFIG",
         "COUGARLISTENER_TMP_MESSAGING",
         "COUGARLISTENER_TMP_SERIALIZATION",
         "MSMQTRIGGERSNOTIFICATIONS"
        };

        /// <summary>
        /// The explicit numbers fix each member's integer value, so reordering or inserting members
        /// keeps stored or transmitted values stable.
        /// </summary>
        public enum IOType
        {
            Msmq = 0,
            File = 1,
            Email = 2,
            Database = 3,
            Broadcast = 4,
            Custom = 5,
            FILE = 7,
            MSMQ = 8,
            EMAIL = 9,
            QUEUE_RELAY = 10
        }
    }

    /// <summary>
    /// The listener's queues: indexes into Definitions.ListenerWellKnownQueues.
    /// </summary>
    public enum PPQ
    {
        ADVANCEDDATA = 0,
        NORMALDATA = 1,
        CONFIGURATION = 2,
        TEMPORARYDATA = 3
    }

    /// <summary>
    /// Serializable envelope holding a message header and the client object 
    /// placed on a message queue.
    /// </summary>
    [System.Serializable]
    public class Serialization
    {
        /// <summary>
        /// Parameterless constructor leaves both properties null; the marker string NullSession can
        /// be set as the ClientObject instead of null.
        /// </summary>
        public Serialization()
        {
        }

        /// <summary>
        /// ClientObject must itself be serializable for the envelope to serialize, since only the
        /// class is marked.
        /// </summary>
        public Serialization(string messageHeader, object clientObject)
        {
            MessageHeader = messageHeader;
            ClientObject = clientObject;
        }

        public string MessageHeader { get; set; }

        public object ClientObject  { get; set; }
    }

    /// <summary>
    /// Passable event args used for serialization event notifications into external 
    /// applications.
    /// </summary>
    public class SerializationEventArgs : EventArgs 
    {
        /// <summary>
        /// Properties have private setters, so handlers receive values fixed at construction.
        /// </summary>
        public SerializationEventArgs(long msmqLookupId, object clientObject)
        {
            MSMQLookupId = msmqLookupId;
            ClientObject = clientObject;
        }

        public object ClientObject
        {
            get;
            private set;
        }

        public long MSMQLookupId
        {
            get;
            private set;
        }

    }

    /// <summary>
    /// Passable event args used for message event notifications into external application area.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(long msmqLookupId, string messageBody)
        {
            MSMQLookupId = msmqLookupId;
            MessageBody = messageBody;
        }

        public string MessageBody
        {
            get;
            private set;
        }

        public Int64 MSMQLookupId
        {
            get;
            private set;
        }
    }
}
