using System;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// This is the data contract that the CFR plugin use to pass audit information to the
    /// server plugin.
    /// </summary>
    [Serializable]
    public sealed class CfrAuditData: ICloneable
    {
        /// <summary>
        /// Constructs an audit trail structure.
        /// </summary>
        /// <param name="logOnName"></param>
        /// <param name="fullName"></param>
        /// <param name="workstationName"></param>
        /// <param name="clientApplicationName"></param>
        /// <param name="dataSetName"></param>
        /// <param name="comment"></param>
        /// <param name="localAuditDatabaseFileName"></param>
        public CfrAuditData(string logOnName,
                            string fullName,
                            string workstationName,
                            string clientApplicationName,
                            string dataSetName,
                            string comment,
                            string localAuditDatabaseFileName)
        {
            LogOnName = logOnName;
            FullName = fullName;
            WorkstationName = workstationName;
            ClientApplicationName = clientApplicationName;
            DataSetName = dataSetName;
            Comment = comment;
            LocalAuditDatabaseFileName = localAuditDatabaseFileName;
        }

        /// <summary>
        /// Constructs an audit trail structure.
        /// </summary>
        /// <param name="logOnName"></param>
        /// <param name="fullName"></param>
        /// <param name="workstationName"></param>
        /// <param name="clientApplicationName"></param>
        /// <param name="dataSetName"></param>
        /// <param name="comment"></param>
        public CfrAuditData(string logOnName,
                            string fullName,
                            string workstationName,
                            string clientApplicationName,
                            string dataSetName,
                            string comment
                            ): this(logOnName, fullName, workstationName, clientApplicationName, dataSetName, comment, 
                                        string.Empty)
        {
        }

        /// <summary>
        /// Serialized within CfrAuditData as xml string is available
        /// </summary>
        public static CfrAuditData Create(string serializedWcfDataContract)
        {
            // Null or empty input gives null instead of throwing. Malformed XML still throws from
            // the deserializer.
            if (string.IsNullOrEmpty(serializedWcfDataContract))
                return null;

            var dataContractCfrAuditData =DataContractSerializationHelper.FromXml<DataContractCfrAuditData>(serializedWcfDataContract);

            // The file name is set in the initializer because the six-argument constructor
            // defaults it to string.Empty.
            return new CfrAuditData(dataContractCfrAuditData.LogOnName,
                                    dataContractCfrAuditData.FullName,
                                    dataContractCfrAuditData.WorkstationName,
                                    dataContractCfrAuditData.ClientApplicationName,
                                    dataContractCfrAuditData.DataSetName,
                                    dataContractCfrAuditData.Comment
                                ) { LocalAuditDatabaseFileName = dataContractCfrAuditData.LocalAuditDatabaseFileName };
        }

        /// <summary>
        ///  This version serializes to WcfDataContract as well as whole local data base
        /// </summary>
        public string SerializedWcfDataContract
        {
            get
            {
                // The data is copied into the internal contract type so the public class does not
                // need DataContract attributes. A new XML string is built on every read.
                var dataContractCfrAudit = new DataContractCfrAuditData()
                {
                    LogOnName = LogOnName,
                    FullName = FullName,
                    WorkstationName = WorkstationName,
                    ClientApplicationName = ClientApplicationName,
                    DataSetName = DataSetName,
                    Comment = Comment,
                    LocalAuditDatabaseFileName = LocalAuditDatabaseFileName
                };
                return DataContractSerializationHelper.ToXml(dataContractCfrAudit);

            }
        }

        /// <summary>
        /// User ID
        /// </summary>
        public string LogOnName { get; private set; }

        /// <summary>
        /// User full name
        /// </summary>
        public string FullName { get; private set; }

        /// <summary>
        /// Workstation name
        /// </summary>
        public string WorkstationName { get; private set; }

        /// <summary>
        /// Application name
        /// </summary>
        public string ClientApplicationName { get; private set; }

        /// <summary>
        /// Name for the data set.
        /// </summary>
        public string DataSetName { get; private set; }

        /// <summary>
        /// Iow path of data file, generally is empty if invoked by the CFR client plugin
        /// </summary>
        public string Comment { get; private set; }

        /// <summary>
        ///  name of  current CFR database
        /// </summary>
        public string LocalAuditDatabaseFileName { get; private set; }

        /// <summary>
        /// Returns not a deep copy of this one, the fields are strings so value copy will work
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // A shallow copy is enough because every field is an immutable string.
            CfrAuditData clone = (CfrAuditData)MemberwiseClone();
            return clone;
        }
    }
}
