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
		[OperationContract(IsOneWay = true)]
		void OnPinged(string originator);

		/// <summary>
		/// Notify the client that an event has been raised. 
		/// </summary>
		/// <param name="originator">Originator of the event.</param>
		/// <param name="xmlMessage">Event object in XML format.</param>
		[OperationContract(IsOneWay = true)]
		void OnMessageReceived(string originator, string xmlMessage);
	}
}
