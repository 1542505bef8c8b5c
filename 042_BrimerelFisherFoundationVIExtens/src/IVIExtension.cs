namespace BrimerelFisher.Foundation.VIExtension
{
	using System.ServiceModel;
	using BrimerelFisher.Foundation.Acquisition;

	#region Enumeration

	/// <summary>
	/// Error/fault categories of Extension Service.
	/// </summary>
	internal enum VIExtensionErrorCategory
	{
		/// <summary>
		/// Error category when exception occurs on receiving acquisition service event.
		/// </summary>
		[CustomizedDescription("Exception upon acquisition service event notification")]
		ExtensionServiceOnNotifiedAcquisitionServiceEvent = 10000,

		/// <summary>
		/// Error category when exception occurs on acquisition service event thread proc
		/// </summary>
		[CustomizedDescription("Exception executing acquisition service event thread proc")]
		ExtensionServiceAcquisitionServiceEventThreadProc = 10001,
		
		/// <summary>
		/// Error category when exception occurs on extension Service constructor.
		/// </summary>
		[CustomizedDescription("Exception upon extension service construction")]
		VIExtensionServiceConstructor = 10002,

		/// <summary>
		/// Error category when exception occurs on register.
		/// </summary>
		[CustomizedDescription("Exception upon registration in VI extension service")]
		VIExtensionServiceRegister = 10003,

		/// <summary>
		/// Error category when exception occurs on device exists.
		/// </summary>
		[CustomizedDescription("Exception upon device exists call in VI extension service")]
		VIExtensionServiceDeviceExits = 10004,

		/// <summary>
		/// Error category when exception occurs on get extension list.
		/// </summary>
		[CustomizedDescription("Exception upon GetExtensionList call in extension service")]
		VIExtensionServiceGetExtensionList = 10005,

		/// <summary>
		/// Error category when exception occurs on raise event.
		/// </summary>
		[CustomizedDescription("Exception upon RaiseEvent call in extension service")]
		VIExtensionServiceRaiseEvent = 10006,

		/// <summary>
		/// Error category when exception occurs on is still alive.
		/// </summary>
		[CustomizedDescription("Exception upon performing service life detection")]
		ViExtensionServiceIsStillAlive = 10007,

      /// <summary>
		/// Error category when exception occurs on service client connection check  
		/// </summary>
		[CustomizedDescription("Exception upon performing service client connection check")]
		ViExtensionServiceCheckClientConnection = 10008,
	}

	#endregion // Enumeration

	/// <summary>
	/// Service Contract for Virtual Instrument Extension.
	/// </summary>
	[ServiceContract(CallbackContract = typeof(IVIExtensionCallback))]
	public interface IVIExtension
	{
		/// <summary>
		/// Register a peer with the extension service.
		/// </summary>
		/// <param name="peerType">Type of the peer</param>
		/// <param name="isEntityModeParticipant">A boolean indicating whether the peer is working in entity mode.</param>
		/// <returns>Indicates whether the registration is successful.</returns>
		[FaultContract(typeof(VIExtensionFault))]
		[OperationContract]
		bool Register(string peerType, bool isEntityModeParticipant);

		/// <summary>
		/// Gets the list of registered extensions.
		/// </summary>
		/// <returns>List of extensions.</returns>
		[OperationContract]
		[FaultContract(typeof(VIExtensionFault))]
		string[] GetExtensionList();

		/// <summary>
		/// Gets a list of extensions that support Entity Mode (the owning VIPlugin/SignalReceiver will be able to make calls for it.)
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(VIExtensionFault))]
		string[] GetEntityModeExtensionList();

		/// <summary>
		/// Determines whether a particular device related plug-in/converter exists.
		/// </summary>
		/// <param name="peerType">The type of plug-in/converter to check.</param>
		/// <returns>True if plug-in/converter exists; False otherwise.</returns>
		[OperationContract]
		[FaultContract(typeof(VIExtensionFault))]
		bool DeviceExists(string peerType);

		/// <summary>
		/// Determines whether the extension service is alive.
		/// </summary>
		/// <returns>true if the service is alive; False otherwise</returns>
		[OperationContract]
		[FaultContract(typeof(VIExtensionFault))]
		bool IsAlive();

		/// <summary>
		/// Raise an event to the addressees.
		/// </summary>
		/// <param name="addressees">Addressee list of the event.</param>
		/// <param name="xmlEvent">Event object.</param>
		[OperationContract]
		[FaultContract(typeof(VIExtensionFault))]
		void RaiseEvent(string[] addressees, string xmlEvent);

		/// <summary>
		/// Write the log message.
		/// </summary>
		/// <param name="severity">Severity of the log message.</param>
		/// <param name="xmlMessage">Log message.</param>
		[OperationContract]
		[FaultContract(typeof(VIExtensionFault))]
		void WriteLog(Severity severity, string xmlMessage);
	}
}
