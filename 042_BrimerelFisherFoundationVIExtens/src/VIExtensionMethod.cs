namespace BrimerelFisher.Foundation.VIExtension
{
	#region Enumeration

	/// <summary>
	/// Operations a peer can call on the extension service.
	/// </summary>
	public enum VIExtensionMethod
	{
		Register,
		RaiseEvent,
		DeviceExists,
		GetExtensionList,
		Log
	};

	#endregion // Enumeration
}
