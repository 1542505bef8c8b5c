using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.ServiceModel;

using BrimerelFisher.Foundation.Utilities;
using BrimerelFisher.Foundation.Acquisition.AcquisitionServer;

namespace BrimerelFisher.Foundation.AdapterMonitorMessages
{
    /// <summary>
    /// AdapterMonitorEventMessage implementation
    /// </summary>
    [Serializable]
    public sealed class AdapterMonitorEventMessage
    {
        /// <summary>
        /// Notify of client event
        /// </summary>
        /// <param name="code">event code</param>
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
	    public AdapterMonitorEventMessage( EventCode code, string clientGenericName, string clientSpecificName, int clientId, int submissionId, bool isSequenceEnding, int rowIndex, string sampleName, string sequenceName, string rawFileName, Object dataProcessing )
	    {
	        // The constructor does not set PreviousEventId or EventId; both stay Guid.Empty until
	        // assigned after construction.
	        Code = code;
            ClientGenericName = clientGenericName;
	        ClientSpecificName = clientSpecificName;
	        ClientId = clientId;
	        SubmissionId = submissionId;
	        IsSequenceEnding = isSequenceEnding;
	        RowIndex = rowIndex;
	        SampleName = sampleName;
	        SequenceName = sequenceName;
	        RawFileName = rawFileName;
	        // DataProcessing is typed as Object, so binary serialization of the message succeeds
	        // only if this instance is serializable or null.
	        DataProcessing = dataProcessing;
	    }

        /// <summary>
        /// previous event in pair start-stop
        /// </summary>
        public Guid PreviousEventId { get; set; }

        /// <summary>
        /// current event
        /// </summary>
        public Guid EventId { get; set; }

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
        /// event code
        /// </summary>
        public EventCode Code { get; set; }

        /// <summary>
        /// Data Processing instance
        /// </summary>
        public Object DataProcessing { get; set; }
    }
}
