using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.ServiceModel;

using BrimerelFisher.Foundation.Acquisition.AcquisitionServer;

namespace BrimerelFisher.Foundation.AdapterMonitorMessages
{
    /// <summary>
    /// AdapterMonitorCheckFailMessage implementation
    /// </summary>
    [Serializable]
    public sealed class AdapterMonitorCheckFailMessage
    {
        /// <summary>
        /// Check failed
        /// </summary>
        /// <param name="parameter">Check Id</param>
        /// <param name="errorMessage">message text</param>
        /// <param name="clientGenericName">client generic name</param>
        /// <param name="clientSpecificName">client specific name</param>
        /// <param name="clientId">client id</param>
        /// <param name="submissionId">submission id</param>
        /// <param name="isSequenceEnding">whether sequence is to end</param>
        /// <param name="rowIndex">sample row index</param>
        /// <param name="sampleName">sample name</param>
        /// <param name="sequenceName">sequence name</param>
        /// <param name="rawFileName">data file name</param>
        /// <param name="dataProcessing">Data Processing instance</param>
	    public AdapterMonitorCheckFailMessage( Int16 parameter, string errorMessage, string clientGenericName, string clientSpecificName, int clientId, int submissionId, bool isSequenceEnding, int rowIndex, string sampleName, string sequenceName, string rawFileName, Object dataProcessing )
	    {
	        // Every value is stored as given, with no validation, so nulls and out-of-range ids
	        // pass through unchanged.
	        Parameter = parameter;
	        ErrorMessage = errorMessage;
	        ClientGenericName = clientGenericName;
	        ClientSpecificName = clientSpecificName;
	        ClientId = clientId;
	        SubmissionId = submissionId;
	        IsSequenceEnding = isSequenceEnding;
	        RowIndex = rowIndex;
	        SampleName = sampleName;
	        SequenceName = sequenceName;
	        // RawFileName and SampleName identify the failed row alongside RowIndex; they are not
	        // checked against each other.
	        RawFileName = rawFileName;
	        // DataProcessing is typed as Object, so the class can be binary-serialized only if
	        // this instance is serializable or null.
	        DataProcessing = dataProcessing;
	    }

        /// <summary>
        /// Check Id
        /// </summary>
        public Int16 Parameter { get; set; }

        /// <summary>
        /// message text
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// client generic name
        /// </summary>
        public string ClientGenericName { get; set; }

        /// <summary>
        /// client specific name
        /// </summary>
        public string ClientSpecificName { get; set; }

        /// <summary>
        /// client id
        /// </summary>
        public int ClientId { get; set; }

        /// <summary>
        /// submission id
        /// </summary>
        public int SubmissionId { get; set; }

        /// <summary>
        /// whether sequence is to end
        /// </summary>
        public bool IsSequenceEnding { get; set; }

        /// <summary>
        /// sample row index
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// sample name
        /// </summary>
        public string SampleName { get; set; }

        /// <summary>
        /// sequence name
        /// </summary>
        public string SequenceName { get; set; }

        /// <summary>
        /// data file name
        /// </summary>
        public string RawFileName { get; set; }

        /// <summary>
        /// Data Processing instance
        /// </summary>
        public Object DataProcessing { get; set; }
    }
}
