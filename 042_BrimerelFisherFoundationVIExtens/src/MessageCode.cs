namespace BrimerelFisher.Foundation.VIExtension
{
	#region Enumeration

	/// <summary>
	/// Message code of enterprise service.
	/// </summary>
	public enum MessageCode
	{
		/// <summary>
		/// Invalid input
		/// </summary>
		VIEXTError_InvalidInput,

		/// <summary>
		/// Internal error.
		/// </summary>
		VIEXTError_InternalError,

		/// <summary>
		/// Acquisition service is not running or timeout.
		/// </summary>
		VIEXTError_AcqSvcNotRunning,
	}

	#endregion // Enumeration
}
