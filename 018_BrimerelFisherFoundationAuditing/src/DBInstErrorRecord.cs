namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
using System;
using System.Collections;

  /// <summary>
  /// Instrument Error Record Object, for copy, set, read, write and reference by the client.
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
  /// </summary>
  [Serializable]
  public class DBInstErrorRecord : CDBCommonItems
  {
    #region Class Definitions
    /// <summary>
    /// This is the number of user fields for this record.
    /// </summary>
    private const Int64 cnNumInstErrorFields = 10;
    /// <summary>
    /// Number of fields in the DBInstErrorRecord structure.
    /// </summary>
    private const Int64 cnDBInstErrorRecordSize = 18;
    #endregion
  
    #region Private Members
    private Int64 m_lErrorCode = 0;
    private Int64 m_lErrorSeverity = 0;
    private Int64 m_lAcquireMode = 0;
    private double m_dTimeOffset = 0;
    private string m_sFileName = string.Empty;
    private string m_sFilePath = string.Empty;
    private string m_sInstName = string.Empty;
    private string m_sErrorString = string.Empty;
    private string m_sUserResponse = string.Empty;
    private string m_sComments = string.Empty;
    #endregion
  
    #region Public Properties
    public Int64 ErrorCode
    {
      get
      {
        return m_lErrorCode;
      }
      set
      {
        m_lErrorCode = value;
      }

    }

    public Int64 ErrorSeverity
    {
      get
      {
        return m_lErrorSeverity;
      }
      set
      {
        m_lErrorSeverity = value;
      }
    }

    public Int64 AcquireMode
    {
      get
      {
        return m_lAcquireMode;
      }
      set
      {
        m_lAcquireMode = value;
      }
    }

    public double TimeOffset
    {
      get
      {
        return m_dTimeOffset;
      }
      set
      {
        m_dTimeOffset  = value;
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

    public string InstName
    {
      get
      {
        return m_sInstName;
      }
      set
      {
        m_sInstName = value;
      }
    }

    public string ErrorString
    {
      get
      {
        return m_sErrorString;
      }
      set
      {
        m_sErrorString = value;
      }
    }

    public string UserResponse
    {
      get
      {
        return m_sUserResponse;
      }
      set
      {
        m_sUserResponse = value;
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
    #endregion

    public DBInstErrorRecord() : base()
    {
      try
      {
        // "IE" marks this record as an instrument error record for the shared base class.
        this.RecordType = "IE";

        // A new record starts with "No name" rather than empty text. The null-or-empty guards in
        // VerifyTextFieldLengthLimits show that these fields may hold null.
        this.InstName = "No name";
      }
      catch
      {
        throw;
      }
    }

    /// <summary>
    /// Copies only the fields declared in this class. A null argument leaves this record unchanged.
    /// </summary>
    public void CopyObject(DBInstErrorRecord instErrorRecord)
    {
      if (instErrorRecord != null)
      {
        this.m_lErrorCode = instErrorRecord.ErrorCode;
        this.m_lErrorSeverity = instErrorRecord.ErrorSeverity;
        this.m_lAcquireMode = instErrorRecord.AcquireMode;
        this.m_dTimeOffset = instErrorRecord.TimeOffset;
        this.m_sFileName = instErrorRecord.FileName;
        this.m_sFilePath = instErrorRecord.FilePath;
        this.m_sInstName = instErrorRecord.InstName;
        this.m_sErrorString = instErrorRecord.ErrorString;
        this.m_sUserResponse = instErrorRecord.UserResponse;
        this.m_sComments = instErrorRecord.Comments;
      }
    }

    public string VerifyTextFieldLengthLimits()
    {
      //'Initialize the Error member
      Error = string.Empty;

      // Null or empty fields are skipped, so a null field does not throw here. The file name limit
      // checked here is 128.
      if (!String.IsNullOrEmpty(this.m_sFileName) && (this.m_sFileName.Length > 128))
      {
        // This is an assignment, not an append, so it is always the first entry after Error is
        // cleared above.
        this.Error = "File Name\n";// The maximum length expected for.
      }

      if (!string.IsNullOrEmpty(this.m_sFilePath) && (this.m_sFilePath.Length > CFRDBDeclarations.MaxPath))
      {
        this.Error = this.Error + "Path\n";// The maximum length expected for.
      }

      if (!string.IsNullOrEmpty(this.m_sInstName) && (this.m_sInstName.Length > CFRDBDeclarations.MaxInstName))
      {
        this.Error = this.Error + "Inst Name\n";// The maximum length expected for.
      }
      
      if (!string.IsNullOrEmpty(this.m_sErrorString) && (this.m_sErrorString.Length > CFRDBDeclarations.MaxInstErrorString))
      {
        this.Error = this.Error + "Inst Error String\n";// The maximum length expected for.
      }

      if (!string.IsNullOrEmpty(this.m_sUserResponse) && (this.m_sUserResponse.Length > CFRDBDeclarations.MaxUserResponse))
      {
        this.Error = this.Error + "User Response\n";// The maximum length expected for.
      }

      if (!string.IsNullOrEmpty(this.m_sComments) && (this.m_sComments.Length > CFRDBDeclarations.MaxComment))
      {
        this.Error = this.Error + "Comment\n";// The maximum length expected for.
      }
      return this.Error;
    }

    public string EnforceMaxTextFieldLengths()
    {
      // Enforce the lengths of the parent's members first.
      base.EnforceMaxTextFieldLengths();

      // These are the maximum lengths of the text fields.
      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sFileName, CFRDBDeclarations.MaxFileName) == 0)// The maximum length expected for file names.
      {
        this.Error = Error + "File Name: " + FileName + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sFilePath, CFRDBDeclarations.MaxPath) == 0)// The maximum length expected for file paths.
      {
        this.Error = this.Error + "Path: " + FilePath + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sInstName, CFRDBDeclarations.MaxInstName) == 0)// The maximum length expected for instrument name.
      {
        this.Error = this.Error + "Inst Name: " + InstName + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sErrorString, CFRDBDeclarations.MaxInstErrorString) == 0)// The maximum length expected for instrument error strings.
      {
        this.Error = this.Error + "Inst Error String: " + ErrorString + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sUserResponse, CFRDBDeclarations.MaxUserResponse) == 0)// The maximum length expected for user responses to instrument errors.
      {
        this.Error = this.Error + "User Response: " + UserResponse + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sComments, CFRDBDeclarations.MaxComment) == 0)// The maximum length expected for comments.
      {
          this.Error = this.Error + "Comment: " + Comments + "\n";
      }
      return Error;
    }

    [CLSCompliant(false)]
    public UInt32 CopyFromSafeArray(Object[] instErrorElement, CDBCommonItems instErrorDefaults)
    {
      if (instErrorElement != null)
      {
        Object[] newItem = (Object[])instErrorElement;
        // Index 0 must hold a DBInstErrorRecord. This record's base fields are filled from the array
        // and the defaults first.
        DBInstErrorRecord dbInstErrorRecord = (DBInstErrorRecord)newItem[0];
        
        base.CopyFromSafeArray(newItem, instErrorDefaults);
        
        this.ErrorCode = dbInstErrorRecord.ErrorCode;
        this.ErrorSeverity = dbInstErrorRecord.ErrorSeverity;
        this.AcquireMode = dbInstErrorRecord.AcquireMode;
        this.TimeOffset = dbInstErrorRecord.TimeOffset;
        this.InstName = dbInstErrorRecord.InstName;
        this.ErrorString = dbInstErrorRecord.ErrorString;
        this.FileName = dbInstErrorRecord.FileName;
        this.FilePath = dbInstErrorRecord.FilePath;      
        this.UserResponse = dbInstErrorRecord.UserResponse;
        this.Comments = dbInstErrorRecord.Comments;
      }
      
      return (UInt32)cnDBInstErrorRecordSize;
    }

    public Int64 CopyToSafeArray(ref Object[] element, ref Object[] end)
    {
      try
      {
        // Ten placeholder slots: four numeric and six text. With an 18-entry end array, the base
        // call starts with a gap of 8.
        element = new object[10] {1, // 1
                                  1, // 2
                                  1, // 3
                                  1, // 4
                                  string.Empty, // 5
                                  string.Empty, // 6
                                  string.Empty, // 7
                                  string.Empty, // 8
                                  string.Empty, // 9
                                  string.Empty}; // 10 
      
        end = new object[] {1, // 1
                            2, // 2
                            3, // 3
                            4, // 4
                            5, // 5
                            6, // 6
                            7, // 7
                            8, // 8
                            9, // 9
                            10, // 10
                            11, // 11
                            12, // 12
                            13, // 13
                            14, // 14
                            15, // 15
                            16, // 16
                            17, // 17
                            18}; // 18

        //'Call the parent to handle.
        UInt32 nsfEmptyRecords = base.CopyToSafeArray(ref element, ref end);

        // The base call may replace either array. The filling below runs only if both are still
        // non-null.
        if (null != end && null != element)
        {
          // The fields below are written only if the gap between the two arrays is at least 10.
          // Otherwise element is returned as the base call left it.
          UInt32 NumberLeft = (UInt32)(end.Length - element.Length);
        
          // This structure is filled with values and return by ref.
          ArrayList elemList = new ArrayList();
          for (int i = 0; i < element.Length; i++)
          {
            elemList.Add(element[i]);
          }

          if (NumberLeft >= cnNumInstErrorFields)
          {
            // The ten fields of this record follow the eight common fields that the base call
            // wrote: 18 in all.
            elemList.Add(ErrorCode);
            elemList.Add(ErrorSeverity);
            elemList.Add(AcquireMode);
            elemList.Add(TimeOffset);
        
            elemList.Add(InstName);
            elemList.Add(ErrorString);
            elemList.Add(FileName);
            elemList.Add(FilePath);
            elemList.Add(UserResponse);
            elemList.Add(Comments);        
          }
        
          element = elemList.ToArray();
        }
      
        return cnDBInstErrorRecordSize;
      
      }
      catch
      {
        throw;
      }
    }
  }
}
