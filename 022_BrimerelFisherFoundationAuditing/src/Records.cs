using System;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;

namespace BrimerelFisher.Foundation.Auditing.IPCRemotableObjects
{
    /// <summary>
    /// What the service keeps of a registered client session (a CCFRRecords instance).
    /// </summary>
    [Serializable]
    public class Records
    {
        public string InstanceName { get; set; }
        public string ApplicationName { get; set; }
        public long ClientId { get; set; }
        public string ComputerName { get; set; }
        public string UserName { get; set; }
        public CFRDBSource AlternateDBSource { get; set; }
        public bool DatabaseConfigured { get; set; }
        public string LatestError { get; set; }
    }

}
