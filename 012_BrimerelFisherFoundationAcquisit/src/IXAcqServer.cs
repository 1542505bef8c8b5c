/*
 * Declares the managed view of a COM automation server's dispatch interface, through which managed
 * code submits sequences of rows for acquisition, reads and changes device operating states, and
 * reads or writes setup data. The interface is IDispatch-based, so each call is routed by its
 * DispId rather than by its position in the declaration. The ids must therefore match the
 * server's, and the gap at 12 and 13 does no harm. Every member is marked PreserveSig, so results
 * reach the caller as return values and are not turned into exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.Acquisition.AcquisitionServer.Adapter
{
	/// <summary>
	/// ComImport with this Guid ties the interface to an existing COM type, so the runtime gets it
	/// from a COM object rather than from a managed implementation; the Guid must stay unchanged
	/// for the cast to that COM object to succeed.
	/// </summary>
	[ComImport]
	[Guid("22793498-4D1F-11D4-91AF-00E029350429")]
	[InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	internal interface IXAcqServer
	{
		#region Methods

		/// <summary>
		/// Arguments are passed by position, so the numbered trailing comments mark positions that
		/// must be kept; the later SubmitSequence variants repeat positions 1 to 16 with the same
		/// types and append their extra arguments after them. The device names go by reference as a
		/// VARIANT, so the callee can read them and also write back a replacement.
		/// </summary>
		[DispId(1), PreserveSig]
		int SubmitSequence(				
			  String   userName                       //1
			, String   sequenceName                   //2
			, Int16    startRow                       //3
			, Int16    stopRow                        //4
			, Boolean  isPriority                     //5
			, Boolean  shouldStartWhenReady           //6
			, String   startUpInstrumentMethod        //7
			, String   shutDownInstrumentMethod       //8
			, String   preAcquisitionProgram          //9
			, String   postAcquisitionProgram         //10
			, Boolean  shouldSynchronouslyRunPre      //11
			, Boolean  shouldSynchronouslyRunPost     //12
			, ref      Object variantDeviceNamesArray //13
			, String   startDevice                    //14
			, Int16    postSequenceOperatingState     //15
			, Object   variantProcessingData          //16
			);
		
		/// <summary>
		/// The int return is marshaled as an HRESULT-style error code; because of PreserveSig the
		/// caller must check it, since a failure is not raised as an exception, and the statuses
		/// themselves arrive through the by-reference VARIANT.
		/// </summary>
		[DispId(2), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int GetDeviceStatuses( 
			ref Object variantDeviceStatusArray
			);
		
		[DispId(3), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int ChangeDevicesOperatingMode( 
			Int16 mode );
		
		[DispId(4), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int SendAnalysisCommand( 
			Int16 command );
		
		/// <summary>
		/// Unlike ChangeDevicesOperatingMode, which takes only a mode, this one and
		/// ChangeOperatingModeByType pass a device name or a numeric device type alongside the
		/// mode.
		/// </summary>
		[DispId(5), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int ChangeOperatingModeByName(		
			  Int16  mode
			, String deviceName
            );

		[DispId(6), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int ChangeOperatingModeByType( 
			  Int16 mode
			, Int16 deviceType
            );

		/// <summary>
		/// Both setup calls exchange the data as a by-reference VARIANT; SetSetupStructData2 and
		/// GetSetupDatabyID use a two-dimensional object array instead.
		/// </summary>
		[DispId(7), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int GetSetupStructData( 
			ref Object variantSetupStructData
			);
		
		[DispId(8), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int SetSetupStructData(
			ref Object variantSetupStructData
			);
		
		/// <summary>
		/// These three return their result directly, with no separate status value to check.
		/// </summary>
		[DispId(9), PreserveSig]
		String GetMangledRawFileName();

		[DispId(10), PreserveSig]
		String GetRunManagerStatusFromCom();

		[DispId(11), PreserveSig]
		Boolean GetSeqQueuePaused();

		/// <summary>
		/// Both the Int16 return value and the array written back into the by-reference VARIANT
		/// carry results, so a caller needs to read both.
		/// </summary>
		[DispId(14), PreserveSig]
		Int16 GetDeviceNames(
			ref Object variantDeviceNamesArray
			);
		
		[DispId(15), PreserveSig]
		Int16 GetDeviceInfoArray( 
			ref Object variantDeviceInfoArray
			);
		
		[DispId(16), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int GetThisDeviceInfo( 
			ref Object variantDeviceInfo
			, String deviceShortName
			);
		
		[DispId(17), PreserveSig]
		Int16 GetDevicesByType( 
			  Int16 deviceType
			, ref Object variantConfigedDevicesArray
			);

		/// <summary>
		/// Returns nothing: the results arrive only through the four by-reference arguments, and
		/// isOriginalNumber is the one plain input.
		/// </summary>
		[DispId(18), PreserveSig]
		void GetStatusSnapShot( 
			ref String sequenceName
			, ref Int16 sequenceRowNumber
			, Boolean isOriginalNumber
			, ref String instrumentMethodName
			, ref String rawFileName
			);
		
		/// <summary>
		/// Sends two names to the server and gets nothing back, not even a status code.
		/// </summary>
		[DispId(19), PreserveSig]
		void ClientNameInfo(
			  String genericName
			, String specificName
			);

		/// <summary>
		/// Positions 17 to 22 add six compliance strings after the 16 shared arguments; since
		/// dispatch calls are checked only at call time, a wrong count or type here fails when the
		/// call is made, not at compile time.
		/// </summary>
		[DispId(20), PreserveSig]
		int SubmitSequenceWithComplianceData(				
			  String   userName						//1
			, String   sequenceName					//2
			, Int16    startRow						//3
			, Int16    stopRow						//4
			, Boolean  isPriority					//5
			, Boolean  shouldStartWhenReady			//6
			, String   startUpInstrumentMethod		//7
			, String   shutDownInstrumentMethod		//8
			, String   preAcquisitionProgram		//9
			, String   postAcquisitionProgram		//10
			, Boolean  shouldSynchronouslyRunPre	//11
			, Boolean  shouldSynchronouslyRunPost	//12
			, ref      Object variantDeviceNamesArray //13
			, String   startDevice					//14
			, Int16    postSequenceOperatingState	//15
			, Object   variantProcessingData		//16
			, String   userFullName					//17
			, String   computerName					//18
			, String   applicationName				//19
			, String   datasetName					//20
			, String   comment						//21
			, String   logonName					//22
			);

		/// <summary>
		/// Extends the compliance variant with a destination folder string at position 23 and an
		/// Int32 process id at position 24.
		/// </summary>
		[DispId(21), PreserveSig]
		int SubmitSequenceWithComplianceDataWithFinalDestFolder(				
			  String   userName						//1
			, String   sequenceName					//2
			, Int16    startRow						//3
			, Int16    stopRow						//4
			, Boolean  isPriority					//5
			, Boolean  shouldStartWhenReady			//6
			, String   startUpInstrumentMethod		//7
			, String   shutDownInstrumentMethod		//8
			, String   preAcquisitionProgram		//9
			, String   postAcquisitionProgram		//10
			, Boolean  shouldSynchronouslyRunPre	//11
			, Boolean  shouldSynchronouslyRunPost	//12
			, ref      Object variantDeviceNamesArray //13
			, String   startDevice					//14
			, Int16    postSequenceOperatingState	//15
			, Object   variantProcessingData		//16
			, String   userFullName					//17
			, String   computerName					//18
			, String   applicationName				//19
			, String   datasetName					//20
			, String   comment						//21
			, String   logonName					//22
			, String   finalDestinationFolder		//23
			, Int32	   processId				//24
			);

		/// <summary>
		/// Carries the same destination folder and process id as DispId 21, but at positions 17 and
		/// 18, because the compliance strings are absent.
		/// </summary>
		[DispId(22), PreserveSig]
		int SubmitSequenceWithFinalDestFolder(				
			  String   userName						//1
			, String   sequenceName					//2
			, Int16    startRow						//3
			, Int16    stopRow						//4
			, Boolean  isPriority					//5
			, Boolean  shouldStartWhenReady			//6
			, String   startUpInstrumentMethod		//7
			, String   shutDownInstrumentMethod		//8
			, String   preAcquisitionProgram		//9
			, String   postAcquisitionProgram		//10
			, Boolean  shouldSynchronouslyRunPre	//11
			, Boolean  shouldSynchronouslyRunPost	//12
			, ref      Object variantDeviceNamesArray //13
			, String   startDevice					//14
			, Int16    postSequenceOperatingState	//15
			, Object   variantProcessingData		//16
			, String   finalDestinationFolder		//17
			, Int32	   processId				//18
		);

		/// <summary>
		/// Returns the id as a plain int, with no status code; GetSetupDatabyID takes an int id of
		/// the same kind.
		/// </summary>
		[DispId(23), PreserveSig]
		int GetNextSubmissionID();

		/// <summary>
		/// The two-dimensional object array goes by reference, so the server may replace it, and
		/// the int result is an HRESULT-style status.
		/// </summary>
		[DispId(24), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int SetSetupStructData2(ref Object[,] variantSetupArrayTable);

		[DispId(25), PreserveSig]
		void SetLocalComplianceDatabase(String databaseFileName);

		[DispId(26), PreserveSig][return: MarshalAs(UnmanagedType.Error)]
		int GetSetupDatabyID(int nSubmissionID, ref Object[,] variantSetupStructData);

		/// <summary>
		/// Adds one string at position 17 after the 16 shared arguments; the parameter names differ
		/// from the other variants, but positions 1 to 16 keep the same types in the same order.
		/// </summary>
		[DispId(27), PreserveSig]
		int SubmitSequenceWithPModel(
				String strUserName						//1
		  , String strSequenceName					//2
		  , Int16 nStartRow						    //3
		  , Int16 nStopRow							//4
		  , Boolean bPriority						//5
		  , Boolean bStartWhenReady					//6
		  , String strStartUpIM						//7
		  , String strShutDownIM					//8
		  , String strPreAcquisitionP				//9
		  , String strPostAcquisitionP				//10
		  , Boolean bSynchronouslyRunPre			//11
		  , Boolean bSynchronouslyRunPost			//12
		  , ref Object variantDeviceNames			//13
		  , String strStartDevice					//14
		  , Int16 nPostSequenceOperatingState		//15
		  , Object variantProcessingData			//16
		  , String strProcessingModelPgID			//17
			);

		/// <summary>
		/// Matches SubmitSequenceWithComplianceData through position 22 and appends one more string
		/// at position 23.
		/// </summary>
		[DispId(28), PreserveSig]
		int SubmitSequenceWithPModelAndComplianceData(
		  String strUserName						//1
		  , String strSequenceName					//2
		  , Int16 nStartRow						    //3
		  , Int16 nStopRow							//4
		  , Boolean bPriority						//5
		  , Boolean bStartWhenReady					//6
		  , String strStartUpIM						//7
		  , String strShutDownIM					//8
		  , String strPreAcquisitionP				//9
		  , String strPostAcquisitionP				//10
		  , Boolean bSynchronouslyRunPre			//11
		  , Boolean bSynchronouslyRunPost			//12
		  , ref Object variantDeviceNames			//13
		  , String strStartDevice					//14
		  , Int16 nPostSequenceOperatingState		//15
		  , Object variantProcessingData			//16
		  , String strUserFullName					//17
		  , String strComputerName					//18
		  , String strApplicationName				//19
		  , String strDatasetName					//20
		  , String strComment						//21
		  , String strLogonName						//22
		  , String strProcessingModelPgID			//23
		);

		#endregion
	}
}
