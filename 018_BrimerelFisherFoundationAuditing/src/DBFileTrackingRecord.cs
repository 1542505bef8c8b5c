namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
using System;
using System.Text;
using System.Collections;

  /// <summary>
  /// File Tracking Record Object, for copy, set, read, write and reference by the client.
  /// 
  /// -- Copy
  ///   -- CopyObject
  ///   
  /// -- Verify Lengths
  ///   -- VerifyTextFieldLengthLimits
  /// 
  /// -- Enforce Lengths
  ///   -- EnforceMaxTextFieldLengths 
  /// 
  /// -- Transfer into and out of SafeArrays.
  ///   -- CopyFromSafeArray
  ///   -- CopyToSafeArray 
  /// 
  /// -- Number of fields in this record.
  ///   -- GetNumberOfFieldsInRecord (read-only property)
  /// </summary>
  [Serializable]
  public class DBFileTrackingRecord : CDBCommonItems
  {
    #region Class Definitions
    /// <summary>
    /// Number of file tracking fields in the safe array.
    /// </summary>
    private const Int64 cnNumFileTrackFields = 5;
    /// <summary>
    /// Field count sent in the safe array when the relative-path variant is used: the five file
    /// tracking fields plus the file reference number.
    /// </summary>
    private const Int64 cnNumFileTrackFieldsRelativePath = 6;
    /// <summary>
    /// Number of fields in the DBFileTrackingRecord structure.
    /// </summary>
    private const Int64 cnDBFileTrackingRecordSize = 13;
    /// <summary>
    /// Record size for the relative-path variant, one more than the plain record size because of
    /// the extra file reference number field.
    /// </summary>
    private const Int64 cnDBFileTrackingRecordSizeRelativePath = 14;
    #endregion
  
    #region Private Members
    private Int64 m_lComputerId = 0;
    private Int64 m_lUserId = 0;
    private Int64 m_lApplicationId = 0;
    private Int64 m_lDatasetId = 0;
    private Int64 m_lFileId = 0;
    private string m_sFileName = string.Empty;
    private string m_sFilePath = string.Empty;
    private Int64 m_lFileStatus = 0;
    private string m_sFileStatus = string.Empty;
    private string m_sComments = string.Empty;
    /// <summary>
    /// Stored as long, which is the same type as Int64 in C#, so the CRC uses the full 64-bit range
    /// like the other numeric fields.
    /// </summary>
    private long m_lCRC = 0;
    private string m_sFileRefNumber = string.Empty;
    #endregion
  
    #region Public Properties
    public Int64 ComputerId
    {
      get
      {
        return m_lComputerId;
      }
      set
      {
        m_lComputerId = value;
      }
    }

    public Int64 UserId
    {
      get
      {
        return m_lUserId;
      }
      set
      {
        m_lUserId = value;
      }
    }

    public Int64 ApplicationId
    {
      get
      {
        return m_lApplicationId;
      }
      set
      {
        m_lApplicationId = value;
      }
    }

    public Int64 DataSetId
    {
      get
      {
        return m_lDatasetId;
      }
      set
      {
        m_lDatasetId = value;
      }
    }

    public Int64 FileId
    {
      get
      {
        return m_lFileId;
      }
      set
      {
        m_lFileId = value;
      }
    }

    public string FileName
    {
      get
      {
        return m_sFileName;
      }
      set
      {
        m_sFileName = value;
      }
    }

    public long CRC
    {
      get
      {
        return m_lCRC;
      }
      set
      {
        m_lCRC = value;
      }
    }

    /// <summary>
    /// Readable action text for the status bit. CopyFromSafeArray refills it from FileStatusLong,
    /// so setting only this string does not change the stored bit.
    /// </summary>
    public string FileStatus
    {
      get
      {
        return m_sFileStatus;
      }
      set
      {
        m_sFileStatus = value;
      }
    }

    /// <summary>
    /// Raw status bit that LookupFileStatusAction maps to text; an unknown value maps to an empty
    /// action string.
    /// </summary>
    public Int64 FileStatusLong
    {
      get
      {
        return m_lFileStatus;
      }
      set
      {
        m_lFileStatus = value;
      }
    }

    public string Comments
    {
      get
      {
        return m_sComments;
      }
      set
      {
        m_sComments = value;
      }
    }

    public string FileRefNumber
    {
      get
      {
        return m_sFileRefNumber;
      }
      set
      {
        m_sFileRefNumber = value;
      }
    }

    public string FilePath
    {
      get
      {
        return m_sFilePath;
      }
      set
      {
        m_sFilePath = value;
      }
    }

    #endregion

    public DBFileTrackingRecord() : base()
    {
      // "F" marks this record as a file tracking record for the shared base class.
      RecordType = "F";
    }

    /// <summary>
    /// Copies only the fields declared in this class; base-class members such as RecordType and
    /// Error are left untouched. A null argument leaves this record unchanged.
    /// </summary>
    public void CopyObject(DBFileTrackingRecord fileTrackingRecord)
    {
      if (fileTrackingRecord != null)
      {
        this.m_lComputerId = fileTrackingRecord.m_lComputerId;
        this.m_lUserId = fileTrackingRecord.m_lUserId;
        this.m_lApplicationId = fileTrackingRecord.m_lApplicationId;
        this.m_lDatasetId = fileTrackingRecord.m_lDatasetId;

        this.m_lCRC = fileTrackingRecord.m_lCRC;
        this.m_sFileName = fileTrackingRecord.m_sFileName;
        this.m_sFilePath = fileTrackingRecord.m_sFilePath;
        this.m_lFileId = fileTrackingRecord.m_lFileId;
        this.m_lFileStatus = fileTrackingRecord.m_lFileStatus;
        this.m_sFileStatus = fileTrackingRecord.m_sFileStatus;
        this.m_sComments = fileTrackingRecord.m_sComments;
        this.m_sFileRefNumber = fileTrackingRecord.m_sFileRefNumber;
      }
    }

    /// <summary>
    /// Clears Error first, so the returned list names only the fields that are over length in this
    /// call, one name per line.
    /// </summary>
    public string VerifyTextFieldLengthLimits()
    {
      //'Initialize the Error member
      Error = string.Empty;

      //' These are the maximum lengths of the text fields.
      if (m_sFileName.Length > CFRDBDeclarations.MaxFileName)
      {
        Error += "File Name\n";
      }
      
      if (m_sFilePath.Length > CFRDBDeclarations.MaxPath)
      {
        Error += "Path\n";
      }

      if (m_sComments.Length > CFRDBDeclarations.MaxComment)
      {
        Error += "Comment\n";
      }

      if (m_sFileRefNumber.Length > CFRDBDeclarations.MaxFileRefNumber)
      {
        Error += "File Ref Number\n";
      }

      return Error;
    }

    /// <summary>
    /// The base lengths are enforced first so that its messages come before this record's messages
    /// in Error. Error is not cleared here, so messages from earlier calls stay in it.
    /// </summary>
    public string EnforceMaxTextFieldLengths()
    {
      // Enforce the lengths of the parent's members first.
      base.EnforceMaxTextFieldLengths();

      // These are the maximum lengths of the text fields.
      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sFileName, CFRDBDeclarations.MaxFileName) == 0)// The maximum length expected for file names: 255.
      {
        // A zero result from EnforceMaxStringLen is taken as a sign that this field was handled;
        // the message shows the field value after the call.
        this.Error = Error + "File Name: " + m_sFileName + "\n";
      }
      
      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sFilePath, CFRDBDeclarations.MaxPath) == 0)// The maximum length expected for file paths: 255.
      {
        this.Error = Error + "Path: " + m_sFilePath + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sComments, CFRDBDeclarations.MaxComment) == 0)// The maximum length expected for comments: 512.
      {
        this.Error = Error + "Comment: " + m_sComments + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sFileRefNumber, CFRDBDeclarations.MaxFileRefNumber) == 0)// The maximum length expected for file references. 
      {
        this.Error = Error + "File Ref Number: " + m_sFileRefNumber + "\n";
      }
      
      return Error;
    }

    /// <summary>
    /// Index 0 of the array must hold a DBFileTrackingRecord, otherwise the cast throws
    /// InvalidCastException. Its base fields are filled from the array and the defaults before its
    /// values are copied into this record.
    /// </summary>
    [CLSCompliant(false)]
    public UInt32 CopyFromSafeArray(Object[] fileTrackElement, bool fileTrackRelative, CDBCommonItems fileTrackDefaults)
    {
      if (fileTrackElement != null)
      {
        Object[] fileTrackItem = (Object[])fileTrackElement;
        DBFileTrackingRecord fileTrackRecord = (DBFileTrackingRecord)fileTrackItem[0];
        
        fileTrackRecord.CopyFromSafeArray(fileTrackItem, fileTrackDefaults);
        
        this.CRC = fileTrackRecord.CRC;
        this.FileStatusLong = fileTrackRecord.FileStatusLong;
        this.FileName = fileTrackRecord.FileName;
        this.FilePath = fileTrackRecord.FilePath;
        this.Comments = fileTrackRecord.Comments;

        // Writes the data set name back into the caller's defaults object, so the caller sees it
        // after the call. A null defaults object throws here.
        fileTrackDefaults.DataSetName = fileTrackRecord.DataSetName;

        if (fileTrackRelative)
        {
          // The file reference number is copied only in relative-path mode; otherwise the current
          // value is kept.
          this.FileRefNumber = fileTrackRecord.FileRefNumber.ToString();
        }

        //' This will look up the file status action name and store it in the string.
        this.FileStatus = DBFileTrackingRecord.LookupFileStatusAction(this.m_lFileStatus);
      }

      // The record size is returned even when the array is null, so the caller can always advance
      // by 13 fields, or 14 in relative-path mode.
      if (fileTrackRelative)
      {
        return (UInt32)cnDBFileTrackingRecordSizeRelativePath;
      }
      else
      {
        return (UInt32)cnDBFileTrackingRecordSize;
      }
    }

    public Int64 CopyToSafeArray(ref Object[] fileTrackElement, ref Object[] fileTrackEnd, bool fileTrackRelative)
    {
      UInt32 lfileTrackNumEmptyRecords = this.CopyToSafeArray(ref fileTrackElement, ref fileTrackEnd);

      // This record's fields follow the common fields that the base call wrote: 13 fields in
      // all, or 14 in relative-path mode.
      int commonFields = fileTrackElement.Length;
      Array.Resize(ref fileTrackElement, (int)(fileTrackRelative ? cnDBFileTrackingRecordSizeRelativePath : cnDBFileTrackingRecordSize));


      UInt32 NumberLeft = (UInt32)(fileTrackElement.Length - commonFields);
      if (NumberLeft >= cnNumFileTrackFields)
      {
        fileTrackElement[commonFields] = m_lCRC;
        fileTrackElement[commonFields + 1] = m_lFileStatus;
        fileTrackElement[commonFields + 2] = m_sFileName;
        fileTrackElement[commonFields + 3] = m_sFilePath;
        fileTrackElement[commonFields + 4] = m_sComments;

        if (fileTrackRelative)
        {
          // The file reference number is the last field, in relative-path mode only.
          fileTrackElement[commonFields + 5] = m_sFileRefNumber;
        }
      }

      if (fileTrackRelative)
      {
        return DBFileTrackingRecord.cnDBFileTrackingRecordSizeRelativePath;
      }
      else
      {
        return DBFileTrackingRecord.cnDBFileTrackingRecordSize;
      }

      
    }

    /// <summary>
    /// Both ref arguments are always replaced with new objects, even when the collection is null. A
    /// null collection gives an empty list and a fresh set of defaults.
    /// </summary>
    public void CopyFromSafeArray(DBFileTrackingCollection fileTrackRecords, ref ArrayList fileTrackSafeArray, ref CDBCommonItems fileTrackDefaultValues)
    {
      try
      {
        fileTrackSafeArray = new ArrayList();
        fileTrackDefaultValues = new CDBCommonItems();

        if (fileTrackRecords != null)
        {
          int count = fileTrackRecords.Count;

          //'Add every record of the collection.
          for (int recordIndex = 0; recordIndex < count; recordIndex++)
          {
            DBFileTrackingRecord record = (DBFileTrackingRecord)fileTrackRecords[recordIndex];
            fileTrackSafeArray.Add(record);
          }
        }
      }
      catch (System.InvalidCastException ex)
      {
        // The message is added to Error before the exception is rethrown, so the caller sees both
        // the exception and the error text.
        this.Error = Error + ex.Message + "\n" + ex.Source;
        throw;
      }
    }


    /// <summary>
    /// Has the same behaviour as CopyFromSafeArray; the relative-path flag plays no part in
    /// building the list.
    /// </summary>
    public void CopyFromSafeArrayRelativePath(DBFileTrackingCollection fileTrackRecords, ref ArrayList fileTrackSystemArray, ref CDBCommonItems fileTrackDefaults)
    {
      this.CopyFromSafeArray(fileTrackRecords, ref fileTrackSystemArray, ref fileTrackDefaults);
    }

    // Static properties and methods pertaining to the class
    #region Static Methods
    
    //'*******************************************************************************
    //'Method Name:      GetNumberOfFieldsInRecord
    //'
    //'Description:       Accesses the number of data fields in this record (13).
    //'
    //'Arguments:         none
    //'
    //'Return Value:      Number of fields this record.
    //'*******************************************************************************
    static public int GetNumberOfFieldsInRecord
    {
      get
      {
        return (int)(DBFileTrackingRecord.cnDBFileTrackingRecordSize);
      }
    }

    static public int GetNumberOfFieldsInRecordRelativePath
    {
      get
      {
        return (int)(DBFileTrackingRecord.cnDBFileTrackingRecordSizeRelativePath);
      }
    }

    //'*******************************************************************************
    //'Method Name:      LookupFileStatusAction
    //'
    //'Description:       This code returns the file status action associated with the
    //'                     status.  The status is stored as a bit and the status action
    //'                     is in human readable form, e.g. "File Was Modified".
    //'
    //'Arguments:         Int64 parameterStatus - bit setting of the file status.
    //'
    //'Return Value:      string - human language equivalent of the status action.
    //'*******************************************************************************
    public static string LookupFileStatusAction(Int64 parameterStatus)
    {
      StringBuilder statusAction = new StringBuilder();
      // Status None, which is table entry 0, gets its own branch and returns "File Is Created".
      if (parameterStatus == (Int64)XcaliburFileStatus.None)
      {
        statusAction.Append(FileStatusLookupTable[0].statusAction);
      }
      else
      {
        // The table is searched for an exact bit match, not for set flags in a mask. A value that
        // combines several flags matches no entry and gives an empty string.
        for (int i = 0; i < DBFileTrackingRecord.cnNumFileStatusEntries; i++)
        {
          if (string.IsNullOrEmpty(statusAction.ToString()))
          {
            statusAction.Append((FileStatusLookupTable[i].bit == parameterStatus) ? FileStatusLookupTable[i].statusAction : string.Empty);
          }
          else
          {
            // Adding string.Empty puts no separator in front. If two table entries had the same
            // bit, their texts would run together.
            statusAction.Append((FileStatusLookupTable[i].bit == parameterStatus) ? string.Empty + FileStatusLookupTable[i].statusAction : string.Empty);
          }
        }
    
      }

      return statusAction.ToString();
    }
    //'*******************************************************************************
    //'Method Name:      LookupFileStatus
    //'
    //'Description:       This code returns the file status associated with the
    //'                     status action.  The status action is human readable and
    //'                     returns the associated bit setting in the file status
    //'                     field.
    //'
    //'Arguments:         string parameterFileStatus - human-language readable status
    //'                     String values passed from the UI.
    //'
    //'Return Value:      Int64 - bit setting in the file status field of the file tracking 
    //'                     record, or -1 if the status action is not known.
    //'*******************************************************************************
    static public Int64 LookupFileStatus(string parameterFileStatus)
    {
      Int64 statusVal = -1;
      
      if (null != parameterFileStatus)
      {
        // The search stops at the first match, so if two entries had the same text the earlier bit
        // would win.
        for (int i = 0; (i < DBFileTrackingRecord.cnNumFileStatusEntries) && (-1 == statusVal); i++)
        {
          FileStatusPair record = FileStatusLookupTable[i];
          // Both sides are trimmed and upper-cased with the current culture, so " file was moved "
          // matches "File Was Moved".
          if (String.Compare(parameterFileStatus.Trim().ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture), record.statusAction.Trim().ToUpper(System.Threading.Thread.CurrentThread.CurrentCulture)) == 0)
          {
            statusVal = FileStatusLookupTable[i].bit;
          }
        }
      }

      return statusVal;
    }

    /// <summary>
    /// Fills the list with the readable names of all file status actions.
    /// </summary>
    public static void GetListOfFileStatuses(ref ArrayList fileStatusList)
    {
      // A null list is ignored. Otherwise the list's old contents are cleared and the entries are
      // added in table order.
      if (fileStatusList != null)
      {
        fileStatusList.Clear();
        for (int i = 0; i < DBFileTrackingRecord.cnNumFileStatusEntries; i++)
        {
          fileStatusList.Add(FileStatusLookupTable[i].statusAction);
        }
      }
    }
    #endregion
    #region Static Class Members
    /// <summary>
    /// The lookup table for file status changes: one bit for each file status
    /// and its human readable status action.
    /// </summary>
    static private readonly FileStatusPair[] FileStatusLookupTable = 
    {
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.None), "File Is Created"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileLocked), "File Is Locked"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileCopied), "File Was Copied"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileMoved), "File Was Moved"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileDeleted), "File Was Deleted"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileModified), "File Was Modified"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileRenamed), "File Was Renamed"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileRenamedName), "Result of Rename"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagDirRenamed), "Old Folder Name"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagDirRenamedName), "New Folder Name"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileMovedTo), "Result of File Move"),
      new FileStatusPair( Convert.ToInt32(XcaliburFileStatus.FlagFileSaved), "File Is Saved"),
    };

    /// <summary>
    /// Taken from the table length, so adding a table entry automatically widens every lookup loop.
    /// </summary>
    static private readonly int cnNumFileStatusEntries = DBFileTrackingRecord.FileStatusLookupTable.Length;
    #endregion
  }

  /// <summary>
  /// A file status bit and its human readable status action.
  /// </summary>
  [Serializable]
  internal struct FileStatusPair
  {
    public int bit;
    public string statusAction;

    public FileStatusPair(int bit, string action)
    {
      this.bit = bit;
      this.statusAction = action;
    }
  }
}
