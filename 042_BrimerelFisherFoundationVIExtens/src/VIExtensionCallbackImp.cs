namespace BrimerelFisher.Foundation.VIExtension {
	using System.ServiceModel;

	/// <summary>
	/// Implements call back channel methods
	/// </summary>
	[CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
	public class VIExtensionCallbackImp : IVIExtensionCallback {
		/// <summary>
		/// Called when pinged
		/// </summary>
		/// <param name="originator">Origin of call</param>
		public void OnPinged(string originator) {}

		/// <summary>
		/// Called when a message comes in
		/// </summary>
		public virtual void OnMessageReceived(string originator, string xmlMessage) {}
	}
}
