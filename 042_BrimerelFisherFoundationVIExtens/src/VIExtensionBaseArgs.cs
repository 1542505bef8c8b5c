namespace BrimerelFisher.Foundation.VIExtension {
	using System;

	/// <summary>
	/// Base class that provides arguments for incoming VI extension callback.
	/// </summary>
	public class VIExtensionBaseArgs : EventArgs {
		/// <summary>
		/// Initializes a new instance of VIExtensionBaseArgs class.
		/// </summary>
		/// <param name="eventTime">The event time.</param>
		/// <param name="sessionId">The session ID.</param>
		public VIExtensionBaseArgs(DateTime eventTime, Guid sessionId) {
			// The event time is fixed when the args are built, while the session id can be changed
			// afterwards.
			EventTime = eventTime;
			SessionId = sessionId;
		}

		/// <summary>
		/// Gets the time when the event has been received.
		/// </summary>
		public DateTime EventTime { get; private set; }

		/// <summary>
		/// Gets or sets the session identifier.
		/// </summary>
		public Guid SessionId { get; set; }
	}
}
