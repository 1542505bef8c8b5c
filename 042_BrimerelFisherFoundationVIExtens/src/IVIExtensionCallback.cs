namespace BrimerelFisher.Foundation.VIExtension
{
	using System.ServiceModel;

	/// <summary>
	/// Callback interface.
	/// </summary>
	public interface IVIExtensionCallback
	{
		/// <summary>
		/// Notify the client that it has been pinged.
		/// </summary>
		/// <param name="originator">Originator of the ping.</param>
		[OperationContract]
		[FaultContract(typeof(VIExtensionFault))]
		void OnPinged(string originator);

		/// <summary>
		/// Notify the client that an event has been raised. 
		/// </summary>
		/// <param name="originator">Originator of the event.</param>
		/// <param name="xmlMessage">Event object in XML format.</param>
		[OperationContract]
		[FaultContract(typeof(VIExtensionFault))]
		void OnMessageReceived(string originator, string xmlMessage);
	}
}
