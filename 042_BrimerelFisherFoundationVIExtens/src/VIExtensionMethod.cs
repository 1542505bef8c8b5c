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
		/// <summary>
		/// The name the enterprise service routes a raised event under: the same operation.
		/// </summary>
		Send = RaiseEvent,
		DeviceExists,
		GetExtensionList,
		Log
	};

	#endregion // Enumeration
}
