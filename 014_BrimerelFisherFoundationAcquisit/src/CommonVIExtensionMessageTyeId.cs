using System;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Common message type ID shared between AM and device client
	/// Note that each individual device server plugin may define its own extra device specific ID
	/// </summary>
	public class CommonVIExtensionMessageTyeId
	{
		/// <summary>
		/// These are static fields, not readonly, so any code can reassign them.
		/// </summary>
		public static Guid DeviceStatusMessage = new Guid("bc924ffd-1d0c-4c70-973d-011c9222627d");
		public static Guid InstrumentSentMessage = new Guid("c1712c7c-ac33-4805-bb3f-407df41fe124");
	}
}
