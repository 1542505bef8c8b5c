namespace BrimerelFisher.Foundation.VIExtension
{
	#region Enumeration

	/// <summary>
	/// Notification events of the enterprise service.
	/// </summary>
	public enum EnterpriseServiceEvent
	{
		/// <summary>
		/// Extension received a ping message.
		/// </summary>
		Pinged,

		/// <summary>
		/// Extension received a message.
		/// </summary>
		ReceivedMessage,
	};

	#endregion // Enumeration
}
