namespace BrimerelFisher.Foundation.VIExtension
{
	using System.ServiceModel;
	using BrimerelFisher.Foundation.Acquisition;

	/// <summary>
	/// Device User Control Request Interface
	/// </summary>
	[ServiceContract]
	public interface IDeviceUserControlRequest
	{
		/// <summary>
		/// Send request to the specified User Control
		/// </summary>
		/// <param name="userControlIdentifier">User Control Identifier of targeted user control</param>
		/// <param name="requestMessage">Request Message</param>
		[OperationContract(IsOneWay = true)]
		void Request(string userControlIdentifier, string requestMessage);

		/// <summary>
		/// Send event to the all user controls of matched Extended interface within a container specified
		/// by the 'userControlIdentifier'
		/// </summary>
		/// <param name="userControlIdentifier">User Control Identifier</param>
		/// <param name="eventMessage">Event Message</param>
		[OperationContract(IsOneWay = true)]
		void PublishEvent(string userControlIdentifier, string eventMessage);

		/// <summary>
		/// Validates user control assemblies
		/// </summary>
		/// <param name="userControlAssemblySignature">User control assembly signature after Compression/Assembly</param>
		[OperationContract(IsOneWay = true)]
		void ValidateUserControls(UserControlAssemblySignature[] userControlAssemblySignature);

        /// <summary>
        /// Gets the user control signature list.
        /// </summary>
		[OperationContract(IsOneWay = true)]
		void RequestServerUserControlSignatureList();

		/// <summary>
		/// Requests the download device user controls.
		/// </summary>
		/// <param name="userControlIdentifiers">User control identifiers</param>
		[OperationContract(IsOneWay = true)]
		void RequestDeviceUserControlsDownload(string[] userControlIdentifiers);

		/// <summary>
		/// Registers device user control from the send container.
		/// </summary>
		/// <param name="userControlsContainerIdentifier">User controls container identifier</param>
		[OperationContract(IsOneWay = true)]
		void Register(string userControlsContainerIdentifier);

		/// <summary>
		/// Unregisters device user control from the send container.
		/// </summary>
		/// <param name="userControlsContainerIdentifier">User controls container identifier</param>
		[OperationContract(IsOneWay = true)]
		void Unregister(string userControlsContainerIdentifier);
	}
}
