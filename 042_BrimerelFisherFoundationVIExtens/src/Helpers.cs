namespace BrimerelFisher.Foundation.VIExtension {
	using ServiceProcessStandIn;
	using System.Collections.Generic;
	using System.Linq;
	using System.ServiceModel;
	using System.Management;
	using BrimerelFisher.Foundation.Acquisition;
	using System;

	/// <summary>
	/// Groups the receivers, request id and message so they can travel together as one object when
	/// an event is raised. The receivers list is stored as given, not copied.
	/// </summary>
	class RaiseEventParameters {
		public RaiseEventParameters(List<PeerType> receivers, Guid requestId, VIExtensionMessage viExtensionMessage) {
			Receivers = receivers;
			RequestId = requestId;
			ExtensionMessage = viExtensionMessage;
		}

		public List<PeerType> Receivers { get; set; }

		public Guid RequestId { get; set; }

		public VIExtensionMessage ExtensionMessage { get; set; }
	}

	/// <summary>
	/// A simple class for including the details of a new message
	/// (as event data) - used when raising events from the
	/// VIExtension class.
	/// </summary>
	public class ReceivedMessageArgs : EventArgs {
		// Constructors
		public ReceivedMessageArgs(PeerType originator, Guid requestId, VIExtensionMessage viExtensionMessage) {
			// The originator, request id and message are stored as given; none of them is checked
			// or copied here.
			Originator = originator;
			RequestId = requestId;
			VIExtensionMessage = viExtensionMessage;
		}

		// Properties
		public PeerType Originator { get; set; }
		public Guid RequestId { get; set; }
		public VIExtensionMessage VIExtensionMessage { get; set; }
	}

	/// <summary>
	/// A simple class for including the details of a send error
	/// (as event data) - used when raising events from the
	/// VIExtension class.
	/// </summary>
	public class SendErrorArgs : EventArgs {
		// Constructors
		public SendErrorArgs(Guid sendId, MessageCode errorCode, string errorDescription) {
			// The send id ties this error back to the send that failed. The description is stored
			// as given and may be null.
			SendId = sendId;
			ErrorCode = errorCode;
			ErrorDescription = errorDescription;
		}

		public MessageCode ErrorCode { get; set; }
		public Guid SendId { get; set; }
		public string ErrorDescription { get; set; }
	}
}
