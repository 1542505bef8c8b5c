/*
 * Defines the contract a client uses to drive an acquisition server, along with the value types it
 * exchanges. Clients register objects implementing IAcquisitionServerMonitor, which can later be
 * checked by the string Id that interface exposes. Sequences are submitted through one of six
 * Submit methods; each takes a client id first and returns an int. Runs are steered with
 * SendAnalysisCommand using the Command enumeration. The remaining members read or change device
 * operating modes, device lists and statuses, setup data and a status snapshot; many return a bool
 * and hand data back through out parameters. SequenceRowStatus packs a row's role and state into
 * one uint.
 */
namespace BrimerelFisher.Foundation.Acquisition.AcquisitionServer
{
   using System;
   using System.Messaging;
   using System.Runtime.Remoting;

   using BrimerelFisher.Foundation.Acquisition;
   using BrimerelFisher.Foundation.Utilities;
   using BrimerelFisher.Foundation.Configuration;
   using BrimerelFisher.Foundation.AdapterMonitorMessages;

   /// <summary>
   /// Values start at 1, so default(Command), which is 0, matches no named member and can flag a
   /// command that was never set.
   /// </summary>
   public enum Command
   {
      Start    = 1,
      Stop     = 2,
      Pause    = 3,
      Resume   = 4,
      /// <summary>
      /// StartRun and StopRun share the values of Start (1) and Stop (2), so an implementation
      /// cannot tell them apart. They cannot both appear as case labels in one switch, and
      /// Enum.ToString on 1 may yield either name, so compare values, not names.
      /// </summary>
      StartRun = Start,
      StopRun  = Stop
   }

   /// <summary>
   /// Warning is 0, so an uninitialised MessageType field reads as Warning rather than as an error.
   /// </summary>
   public enum MessageType
   {
      Warning        = 0x00,
      Information    = 0x01,
      Error          = 0x02,
      ProgramError   = 0x03,
      DeviceError    = 0x04
   }

   /// <summary>
   /// Codes run without gaps from 0x00 to 0x2e, each member with its own explicit value.
   /// default(EventCode) is SequenceOpened, so a zero code is indistinguishable from that event.
   /// </summary>
   public enum EventCode 
   {
      SequenceOpened              = 0x00,
      SequenceClosed              = 0x01,
      QueuedNewSequence           = 0x02,
      Pause                       = 0x03,
      Resume                      = 0x04,
      DownloadInitiated           = 0x05,
      DownloadCompleted           = 0x06,
      DownloadAbandoned           = 0x07,
      DevicesAreReady             = 0x08,
      StartCommandSent            = 0x09,
      Acquiring                   = 0x0a,
      NewData                     = 0x0b,
      RunEnded                    = 0x0c,
      StateChange                 = 0x0d,
      VDStateChange               = 0x0e,
      DataFileCompleted           = 0x0f,
      MethodCheckOk               = 0x10,
      MethodCheckFail             = 0x11,
      DiskSpaceWarning            = 0x12,
      UpdateQueueOfCSetups        = 0x13,
      FilesMovedToDestinationFolder    = 0x14,
      SequencePausedFilesMoved         = 0x15,
      SequenceCompletedSomeFilesNotMoved = 0x16,
      SequenceListChanged              = 0x17,
      SequenceChanged                  = 0x18,
      SequenceQueueChange              = 0x19,
      SequenceQueueStart               = 0x1a,
      SequenceCompletedAdded           = 0x1b,
      DeviceStatusChanged              = 0x1c,
      DevicesStatusChanged             = 0x1d,
      DevicesChanged                   = 0x1e,
      RunSequenceStarting              = 0x1f,
      RunSequenceAborted               = 0x20,
      RunSampleStarted                 = 0x21,
      RunSampleFinished                = 0x22,
      RunSampleFailed                  = 0x23,
      RunPrepared                      = 0x24,
      RunPaused                        = 0x25,
      RunResumed                       = 0x26,
      SampleRunDelayStart              = 0x27,
      SampleReRunStarted               = 0x28,
      ControlDevicesStarted            = 0x29,
      DevicesRunStart                  = 0x2a,
      DevicesRunFinished               = 0x2b,
      InstrumentError                  = 0x2c,
      RealManagerControlled            = 0x2d,
      RealManagerControlFinished       = 0x2e
   }

   public interface IAcquisitionServer
   {
      /// <summary>
      /// The string Id on IAcquisitionServerMonitor is what IsMonitorRegistered below takes.
      /// </summary>
      void RegisterMonitor(IAcquisitionServerMonitor monitor);                                               
      void UnregisterMonitor(IAcquisitionServerMonitor monitor);                                             
      bool IsMonitorRegistered(string id);                                                                   
      /// <summary>
      /// Returns an int of the kind every Submit method takes as its first argument.
      /// </summary>
      int GenerateNewClientId();                                                                             
      /// <summary>
      /// Row numbers here are int, while the PModel variants below take short, so rows above 32767
      /// can only be sent through the int overloads.
      /// </summary>
      int SubmitSequence(
         int clientId,                                                                                   
         string clientGenericName,                                                                       
         string clientSpecificName,                                                                      
         string userName,                                                                                
         string sequenceFileName,                                                                        
         int startRowNumber,                                                                                
         int stopRowNumber,                                                                                 
         bool isPriority,                                                                                
         bool startWhenReady,                                                                            
         string startupIm,                                                                               
         string shutdownIm,                                                                              
         string preAcquisitionProgram,                                                                   
         string postAcquisitionProgram,
         bool isSynchronouslyRunPre,
         bool isSynchronouslyRunPost,
         string[] deviceNames,                                                                           
         string startDevice,                                                                             
         DeviceOperatingMode idPostSequenceOperatingState,     
         object processingData
         );                                                                                                  
      /// <summary>
      /// Takes one Command value; because StartRun and StopRun equal Start and Stop, the server
      /// receives only the numbers 1 to 4.
      /// </summary>
      bool SendAnalysisCommand(Command command);                                                

      /// <summary>
      /// Three ways to pick the devices whose mode changes: all of them here, one by name, or all
      /// of one DeviceType.
      /// </summary>
      bool ChangeDevicesOperatingMode (DeviceOperatingMode mode);                                            
      bool ChangeOperatingModeByName (DeviceOperatingMode mode, string deviceName);                          
      bool ChangeOperatingModeByType(DeviceOperatingMode mode, DeviceType type);                             


      /// <summary>
      /// Setup data travels as an untyped two-dimensional object array, with rows and columns set
      /// by the implementation.
      /// </summary>
      bool GetSetupStructData(out object[,] setupStructData);                                                
      bool SetSetupStructData(object[,] setupStructData);                                                    

      string MangledRawFileName               {get;}                                                         
      string RunManagerStatusFromCom          {get;}                                                         
      bool IsSequenceQueuePaused              {get;}                                                         
      /// <summary>
      /// Unlike the bool getters beside it, this and GetDeviceInfoArray return void.
      /// </summary>
      void GetDeviceNames                     (out string[] deviceNames);                                    
      bool GetDeviceStatuses                  (out object[,] deviceStatuses);                                
      void GetDeviceInfoArray                 (out object[,] deviceInfoArray);                               
      /// <summary>
      /// The out parameter comes before the name that selects the device.
      /// </summary>
      bool GetThisDeviceInfo                  (out object[]  deviceInfo, string deviceShortName);                
      void GetDevicesByType                   (DeviceType type, out string[] configuredDeviceNames);                        
      /// <summary>
      /// isOriginalNumber is the only input among out parameters; the row number comes back as a
      /// short.
      /// </summary>
      void GetStatusSnapshot(
         out string sequenceName, out short sequenceRowNumber,
         bool isOriginalNumber,
         out string instrumentMethodFileName, out string rawFileName);

      /// <summary>
      /// Takes the same first 19 parameters as SubmitSequence, followed by seven strings: user full
      /// name, computer, application, data set, comment, logon name and a database file name.
      /// </summary>
      int SubmitSequenceWithComplianceData (
        int clientId,
        string clientGenericName,
        string clientSpecificName,
        string userName,
        string sequenceFileName,
        int startRowNumber,
        int stopRowNumber,
        bool isPriority,
        bool startWhenReady,
        string startupIm,
        string shutdownIm,
        string preAcquisitionProgram,
        string postAcquisitionProgram,
        bool isSynchronouslyRunPre,
        bool isSynchronouslyRunPost,
        string[] deviceNames,
        string startDevice,
        DeviceOperatingMode postSequenceOperatingState,
        object processingData,
        string userFullName,
        string computerName,
        string applicationName,
        string dataSetName,
        string comment,
        string logonName,
        string complianceDatabaseFileName);

      /// <summary>
      /// Adds finalDestinationFolder and processId after the seven compliance strings.
      /// </summary>
      int SubmitSequenceWithComplianceDataWithFinalDestinationFolder (
        int clientId,
        string clientGenericName,
        string clientSpecificName,
        string userName,
        string sequenceFileName,
        int startRowNumber,
        int stopRowNumber,
        bool isPriority,
        bool startWhenReady,
        string startupIm,
        string shutdownIm,
        string preAcquisitionProgram,
        string postAcquisitionProgram,
        bool isSynchronouslyRunPre,
        bool isSynchronouslyRunPost,
        string[] deviceNames,
        string startDevice,
        DeviceOperatingMode postSequenceOperatingState,
        object processingData,
        string userFullName,
        string computerName,
        string applicationName,
        string dataSetName,
        string comment,
        string logonName,
        string complianceDatabaseFileName,
        string finalDestinationFolder,
        int processId
        );

      /// <summary>
      /// The SubmitSequence parameters plus finalDestinationFolder and processId, without the
      /// compliance strings.
      /// </summary>
      int SubmitSequenceWithFinalDestinationFolder (
        int clientId,
        string clientGenericName,
        string clientSpecificName,
        string userName,
        string sequenceFileName,
        int startRowNumber,
        int stopRowNumber,
        bool isPriority,
        bool startWhenReady,
        string startupIm,
        string shutdownIm,
        string preAcquisitionProgram,
        string postAcquisitionProgram,
        bool isSynchronouslyRunPre,
        bool isSynchronouslyRunPost,
        string[] deviceNames,
        string startDevice,
        DeviceOperatingMode postSequenceOperatingState,
        object processingData,
        string finalDestinationFolder,
        int processId
        );

      int NextSubmissionId { get; }

      /// <summary>
      /// Same signature as SetSetupStructData.
      /// </summary>
      bool SetSetupStructData2(object[,] setupStructData);

      /// <summary>
      /// Passes the array by ref, so C# requires the caller to assign the variable before the call,
      /// unlike the out parameter of GetSetupStructData.
      /// </summary>
      bool GetSetupDatabyID (int submissionId, ref object[,] variantSetupStructData);

      /// <summary>
      /// SubmitSequence's parameters with short row numbers, plus processingModelPgId at the end.
      /// </summary>
      int SubmitSequenceWithPModel(int      clientId, 
          string clientGenericName, 
          string clientSpecificName, 
          string userName, 
          string sequenceName, 
          short startRow, 
          short stopRow, 
          bool  priority, 
          bool  startWhenReady, 
          string startUpIm, 
          string shutDownIm, 
          string preAcquisitionP, 
          string postAcquisitionP, 
          bool   synchronouslyRunPre, 
          bool   synchronouslyRunPost, 
          string[] deviceNames, 
          string startDevice, 
          DeviceOperatingMode postSequenceOperatingState, 
          object processingData,
          string processingModelPgId);

      /// <summary>
      /// Combines the seven compliance strings with the trailing processingModelPgID.
      /// </summary>
      int SubmitSequenceWithPModelAndComplianceData(int      clientId, 
          string clientGenericName, 
          string clientSpecificName, 
          string userName, 
          string sequenceName, 
          short startRow, 
          short stopRow, 
          bool  priority, 
          bool  startWhenReady, 
          string startUpIm, 
          string shutDownIm, 
          string preAcquisitionP, 
          string postAcquisitionP, 
          bool   synchronouslyRunPre, 
          bool   synchronouslyRunPost, 
          string[] deviceNames, 
          string startDevice, 
          DeviceOperatingMode postSequenceOperatingState, 
          object processingData,
          string userFullName,
          string computerName,
          string applicationName,
          string datasetName,
          string comment,
          string logonName,
          string complianceDatabaseFileName,
          string processingModelPgID
          );
   }

   /// <summary>
   /// The uint base type is not CLS-compliant, hence CLSCompliant(false). The top nibble holds the
   /// row's role and the low 16 bits its state; the byte 0xFF00 carries attributes. For example,
   /// SequenceRow | Started = 0x10008006; masking with StateBits gives 0x8006, and masking with
   /// AttribBits gives 0x8000, which is InProgress.
   /// </summary>
   [Flags]
   [CLSCompliant(false)]
   public enum SequenceRowStatus : uint 
   {
       /// <summary>
       /// AttribBits lies inside StateBits, so a state value carries its own attribute byte.
       /// </summary>
       AttribBits                  =   0x000FF00,
       StateBits                   =   0x000FFFF,
       MethodTypeBits              =   0xF0000000,

       EndMarker                   =   0x80000000,
       StartupMethod               =   0x40000000,
       ShutdownMethod              =   0x20000000,
       SequenceRow                 =   0x10000000,

       /// <summary>
       /// InProgress states have 0x80 in the attribute byte (Started through PostAcquisitionMethod,
       /// RePrepared, Running, ReRunning), while finished or rejected ones have 0x20.
       /// </summary>
       InProgress                  =   0x00008000,
       NotEligible                 =   0x00002000,
       /// <summary>
       /// Eligible is 0, so HasFlag(Eligible) is true for every value; test (value &amp;
       /// AttribBits) == 0 instead.
       /// </summary>
       Eligible                    =   0x00000000,

       /// <summary>
       /// EndMarker combined with NotEligible: 0x80000000 | 0x00002000.
       /// </summary>
       LastEntry                   =   0x80002000,

       /// <summary>
       /// Same value as NotEligible, so ToString may print either name for 0x2000.
       /// </summary>
       Error                       =   0x00002000,
       Skip                        =   0x00002001,
       DeletePending               =   0x00000002,
       /// <summary>
       /// DeletePending through Ready carry no attribute bits, so they count as eligible.
       /// </summary>
       ToBeDone                    =   0x00000003,
       Downloading                 =   0x00000004,
       Ready                       =   0x00000005,
       Started                     =   0x00008006,
       Acquiring                   =   0x00008007,
       PreAcquisitionProgram       =   0x00008008,
       PostAcquisitionProgram      =   0x00008009,
       PreAcquisitionMethod        =   0x0000800A,
       PostAcquisitionMethod       =   0x0000800B,
       /// <summary>
       /// ProcessingDone and Done pair the NotEligible bit with low bytes 0x0C and 0x0D.
       /// </summary>
       ProcessingDone              =   0x0000200C,
       Done                        =   0x0000200D,

       /// <summary>
       /// Row states of the emulated legacy server: low byte the state, with the attribute bits
       /// as above.
       /// </summary>
       OkayNotToRun                =   0x0000000E,
       Waiting                     =   0x0000000F,
       RePrepared                  =   0x00008010,
       Running                     =   0x00008011,
       ReRunning                   =   0x00008012,
       /// <summary>
       /// DonePrepIncomplete and RemovedByUI carry the NotEligible attribute 0x20 like Done.
       /// </summary>
       DonePrepIncomplete          =   0x00002013,
       RemovedByUI                 =   0x00002014,
       /// <summary>
       /// An alias of Skip (0x2001), which also carries the NotEligible bit.
       /// </summary>
       Skipped                     =   Skip,

       /// <summary>
       /// A row's role, in the method-type bits: a startup method, a shutdown method or a sample.
       /// </summary>
       StartUpMethodRun            =   StartupMethod,
       /// <summary>
       /// These aliases share values with ShutdownMethod and SequenceRow, so names printed for
       /// these bits may come from either set.
       /// </summary>
       ShutDownMethodRun           =   ShutdownMethod,
       SetToRun                    =   SequenceRow
   }
}
