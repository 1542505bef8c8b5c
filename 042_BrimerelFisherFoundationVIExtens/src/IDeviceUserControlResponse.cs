namespace BrimerelFisher.Foundation.VIExtension
{
	using System.ServiceModel;

	/// <summary>
	/// Device User Control Response Interface
	/// </summary>
	[ServiceContract]
	public interface IDeviceUserControlResponse
	{
		/// <summary>
		/// Response from a specific user control 
		/// </summary>
		/// <param name="userControlIdentifier">User Control Identifier</param>
		/// <param name="eventMessage">Event Message</param>
		/// <param name="error">Exception Detail</param>
		[OperationContract(IsOneWay = true)]
		void OnResponseReceived(string userControlIdentifier, string eventMessage, ExceptionDetail error);
		/// <summary>
		/// Generic event notification from all registered user controls under the same
		/// container client have choice to acquire the interest events from this extended
		/// interface
		/// </summary>
		/// <param name="userControlIdentifier">User Control Identifier</param>
		/// <param name="eventMessage">Event Message</param>
		/// <param name="error">Exception Detail</param>
		[OperationContract(IsOneWay = true)]
		void OnEvent(string userControlIdentifier, string eventMessage, ExceptionDetail error);

		/// <summary>
		/// Notification from device user control registration
		/// </summary>
		/// <param name="sessionId">Session Identifier</param>
		/// <param name="error">Exception Detail</param>
		[OperationContract(IsOneWay = true)]
		void OnRegisetered(string sessionId, ExceptionDetail error);

		/// <summary>
		/// Notification from user control assemblies validation
		/// </summary>
		/// <param name="userControlIdentifiers">User Control Identifier</param>
		/// <param name="error">Exception Detail</param>
		[OperationContract(IsOneWay = true)]
		void OnUserControlAssembliesValidated(string[] userControlIdentifiers, ExceptionDetail error);

        /// <summary>
        /// Notification from server for client user control signature
        /// </summary>
        /// <param name="userControlAssemblySignatures">User Control Assemply signatures</param>
        /// <param name="error">Exception Detail</param>
		[OperationContract(IsOneWay = true)]
		void OnSendServerUserControlSignaturList(UserControlAssemblySignature[] userControlAssemblySignatures, ExceptionDetail error);
		
        /// <summary>
        /// Notification from server for client user control assembly download
        /// </summary>
        /// <param name="userControlAssemblies">User control assemblies</param>
        /// <param name="error">Exception detail</param>
		[OperationContract(IsOneWay = true)]
		void OnDownloadDeviceUserControls(UserControlAssembly[] userControlAssemblies, ExceptionDetail error);
	}
}
