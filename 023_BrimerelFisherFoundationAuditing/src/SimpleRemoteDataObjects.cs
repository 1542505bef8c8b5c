using System;
using System.Data;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;

namespace BrimerelFisher.Foundation.Auditing.SimpleRemoteDataObjects
{
    /// <summary>
    /// The calls through which a client hands its data to the service.
    /// </summary>
    public interface ISharedInterface
    {
        string DataToTaskQueue(CFRRecordTask record);

        bool CreateClientToken(string instanceName, long processID);

        string DataToCommitQueue(CommitChange changes);

        string DataToInterfaceQueue(Records instances);

        string WriteUncommittedRecords(ref DataSet data, Enums.DBServiceTableType type);
    }
}
