/*
 * Declares a dispatch interface that is exposed to COM, so a managed class implementing it can
 * receive calls from COM that carry messages, sequence events and method check failures. Calls are
 * matched by DispId, and each member returns an HRESULT-style int to its caller.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.Acquisition.AcquisitionServer.Adapter
{
	[Guid("7D9D9DA0-4D38-11D4-91AF-00E029350429")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	public interface IXAcqServerEvents
	{
		#region Methods

		[DispId(1), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int DisplayMessage( 
			Boolean isInstrumentError
			, Int32 flags
			, Int32 errorCode
			, Int32 virtualDeviceId
			, Int32 messageType
			, Int32 messageId
			, Int32 messageTime
			, String message
			, String title
			);

		/// <summary>
		/// This and MethodCheckFail share the same trailing client, submission, row, sample,
		/// sequence, raw file and VARIANT arguments; MethodCheckFail adds an error string after its
		/// Int16.
		/// </summary>
		[DispId(2), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int Event( 
			Int16 eventCode, 
			String clientGenericName, 
			String clientSpecificName, 
			Int32 clientId, 
			Int32 submissionId, 
			bool isSequenceEnding, 
			Int32 rowIndex, 
			String sampleName, 
			String sequenceName, 
			String rawFileName, 
			object variantProcessingData 
			);

		[DispId(3), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int MethodCheckFail( 
			Int16   wParam, 
			String  error, 
			String  clientGenericName, 
			String  clientSpecificName, 
			Int32   clientId, 
			Int32   submissionId, 
			Boolean	isSequenceEnding, 
			Int32	rowIndex, 
			String  sampleName, 
			String  sequenceName, 
			String  rawFileName, 
			Object	variantProcessingData 
			);
		#endregion
	}
}
