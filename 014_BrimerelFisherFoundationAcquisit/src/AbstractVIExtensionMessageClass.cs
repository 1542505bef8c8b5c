using System;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Scripting interface
	/// </summary>
	/// <remarks>
	/// Use of this interface is not recommended in new code.
	/// </remarks>
	[Serializable]
	public abstract class AbstractVIExtensionMessageClass
	{
		/// <summary>
		/// Message type ID for scripting interface requests generated through VINotification
		/// </summary>
		protected static Guid MessageTypeId;
	}
}
