using System;
using System.Runtime.Serialization;

namespace BrimerelFisher.Foundation.Data.CommonDataExchange
{
    /// <summary>
    /// What a message to or from the audit sink is: read first, to pick the message's full type.
    /// </summary>
    [DataContract]
    public class CFRClassId
    {
        [DataMember]
        public string ClassId { get; set; }
    }

    /// <summary>
    /// What a client asks of its session; the sink reads StartSession and StopSession.
    /// </summary>
    public enum LatestOperation
    {
        None = 0,
        Connect = 1,
        StartSession = Connect,
        Disconnect = 2,
        StopSession = Disconnect,
    }

    public enum SessionStatus
    {
        None = 0,
        Connected = 1,
        Success = 2,
        Stopped = 3,
    }

    /// <summary>
    /// An audit session between a client and the audit sink: the client sends it to start or stop
    /// the session, and the sink sends it back with the outcome to the client's address.
    /// </summary>
    [DataContract]
    public class CFRSessionInfo : CFRClassId
    {
        public const string Identifier = "CFRSessionInfo";

        /// <summary>
        /// Where the audit sink receives its messages.
        /// </summary>
        public const string ServerAddress = "tcp://localhost:5187";

        public CFRSessionInfo()
        {
            ClassId = Identifier;
        }

        [DataMember]
        public string SessionId { get; set; }

        [DataMember]
        public string ClientAddress { get; set; }

        [DataMember]
        public string ComputerName { get; set; }

        [DataMember]
        public string UserFullName { get; set; }

        [DataMember]
        public string AppName { get; set; }

        [DataMember]
        public LatestOperation Action { get; set; }

        [DataMember]
        public SessionStatus Status { get; set; }

        public bool AmIConnected
        {
            get { return Status == SessionStatus.Connected || Status == SessionStatus.Success; }
        }

        /// <summary>
        /// Starts a new session (a new id) whose replies go to clientAddress.
        /// </summary>
        public void Connect(string clientAddress, string computerName, string userFullName, string appName)
        {
            SessionId = Guid.NewGuid().ToString();
            ClientAddress = clientAddress;
            ComputerName = computerName;
            UserFullName = userFullName;
            AppName = appName;
        }
    }
}
