/*
 * Defines an XML-serializable instrument message and a WCF client base for the data acquisition
 * request service. Each message starts from defaults, and the constructors then override only the
 * values they are given. The client forwards every IDataAcquisitionRequest call straight to its
 * ClientBase channel. It also keeps a response address that is fixed once it is constructed.
 */
using System;
using System.ServiceModel;
using System.Xml;
using System.Xml.Serialization;
using BrimerelFisher.Foundation.Acquisition;

namespace BrimerelFisher.Foundation.Enterprise.Client {
	/// <summary>
	/// Data Acquisition Interface Messages
	/// </summary>
	[XmlRoot("DataAcquisitionInstrumentMessage")]
	public class DataAcquisitionInstrumentMessage {
        /// <summary>
        /// The value -1 marks the code, sequence number and flags as not set. The time defaults to
        /// the local clock when the object is built.
        /// </summary>
        public DataAcquisitionInstrumentMessage() {
            MessageTime = DateTime.Now;
            Code = -1;
            Message = string.Empty;
            SequenceNumber = -1;
            Flags = -1;
        }
        /// <summary>
        /// Chaining to this() keeps the sequence number and flags at -1 and the time at now, so
        /// only the code and message change.
        /// </summary>
        public DataAcquisitionInstrumentMessage(int code, string message) : this() {
			Code = code;
			Message = message;
		}
        public DataAcquisitionInstrumentMessage(DateTime dateTime, int code, string message, int sequenceNumber, int flags) : this() {
            MessageTime = dateTime;
            Code = code;
            Message = message;
            SequenceNumber = sequenceNumber;
            Flags = flags;
        }
        /// <summary>
        /// Reads the value as seconds since 1970-01-01, so 86400 gives 1970-01-02 00:00. Zero or
        /// negative input falls back to the current local time.
        /// </summary>
        public static DateTime ToDateTime(int dateTime) {
            return (0 >= dateTime) ? DateTime.Now : new DateTime(1970, 1, 1).AddSeconds(dateTime);
        }

        #region Xml properties
		[XmlElement("Code")]
		public int Code { get; set; } 

		[XmlElement("Message")]
		public string Message { get; set; } 

		[XmlElement("Flags")]
		public int Flags { get; set; } 

		[XmlElement("SequenceNumber")]
		public int SequenceNumber { get; set; } 

		[XmlElement("MessageTime")]
		public DateTime MessageTime { get; set; } 
		#endregion Xml properties
	}

	public class DataAcquisitionRequestClientBase : ClientBase<IDataAcquisitionRequest>, IDataAcquisitionRequest {
		public readonly string ResponseAddress; 
		#region Constructors
		/// <summary>
		/// The endpoint arguments go to ClientBase to choose the binding and address, and
		/// responseAddress is only stored.
		/// </summary>
		protected DataAcquisitionRequestClientBase(string responseAddress) {
			ResponseAddress = responseAddress;
		}
		protected DataAcquisitionRequestClientBase(string responseAddress, string endpointName) : base(endpointName) {
			ResponseAddress = responseAddress;
		}
		protected DataAcquisitionRequestClientBase(string responseAddress, string endpointName, string remoteAddress) : base(endpointName, remoteAddress) {
			ResponseAddress = responseAddress;
		}
		protected DataAcquisitionRequestClientBase(string responseAddress, string endpointName, EndpointAddress remoteAddress) : base(endpointName, remoteAddress) {
			ResponseAddress = responseAddress;
		}
		protected DataAcquisitionRequestClientBase(string responseAddress, System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
			ResponseAddress = responseAddress;
		}
		#endregion Constructors
		/// <summary>
		/// There is no exception handling, so channel faults and communication errors reach the
		/// caller unchanged.
		/// </summary>
		public void Request(string applicationId, string[] addressees, string requestMessage) {
			Channel.Request(applicationId, addressees, requestMessage);
		}
        public void Register(string applicationId, bool isEntityModeParticipant) {
            Channel.Register(applicationId, isEntityModeParticipant); 
        }
		public void Ping() {
			Channel.Ping();
		}
		public void WriteLog(Severity severity, string xmlMessage) {
			// A null or empty log message returns early and never reaches the service.
			if (string.IsNullOrEmpty(xmlMessage)) {
				return;
			}
			Channel.WriteLog(severity, xmlMessage);
		}

		public void Unregister(string applicationId) {
			Channel.Unregister(applicationId); 
		}
	}
}
