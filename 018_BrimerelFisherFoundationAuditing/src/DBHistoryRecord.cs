/*
 * Holds one history entry: file name and path, old and new row, change type, item changed, old and
 * new values and five user data strings, on top of the common fields of CDBCommonItems, whose
 * RecordType is set to "H". The length methods compare each string with its limit in
 * CFRDBDeclarations and append a label per field to the shared Error string.
 * VerifyTextFieldLengthLimits only reports, while EnforceMaxTextFieldLengths passes each field by
 * ref to EnforceMaxStringLen. CopyFromSafeArray and CopyToSafeArray move the fields between this
 * object and object arrays, and the overflow pair spills long old and new values out under fixed
 * keys and later appends them back.
 */
namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
using System;
using System.Collections;

  /// <summary>
  /// History Record Object, for copy, set, read, write and reference by the client.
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
  ///   -- GetNumberFieldsInRecord (read-only property)
  /// </summary>
  [Serializable]
  public class DBHistoryRecord : CDBCommonItems
  {
    #region Class Definitions
    /// <summary>
    /// This is the number of user fields for this record.
    /// </summary>
    private const Int64 cnNumHistoryFields = 14;
    /// <summary>
    /// Number of fields in the DBHistoryRecord structure.
    /// </summary>
    private const Int64 cnDBHistoryRecordSize = 22;
    #endregion
  
    #region Private Members
    /// <summary>
    /// These fields start as string.Empty. The length checks read .Length directly, so each must be
    /// non-null when they run.
    /// </summary>
    private string m_sFileName = string.Empty;
    private string m_sFilePath = string.Empty;
    private string m_sOldRow = string.Empty;
    private string m_sNewRow = string.Empty;
    private string m_sChangeType = string.Empty;
    private string m_sItemChanged = string.Empty;
    private string m_sOldValue = string.Empty;
    private string m_sNewValue = string.Empty;
    private string m_sDataID1 = string.Empty;
    private string m_sDataID2 = string.Empty;
    private string m_sDataID3 = string.Empty;
    private string m_sDataID4 = string.Empty;
    private string m_sDataID5 = string.Empty;
    #endregion
  
    #region Public Properties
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

    public string OldRow
    {
      get
      {
        return m_sOldRow;
      }
      set
      {
        m_sOldRow = value;
      }
    }

    public string NewRow
    {
      get
      {
        return m_sNewRow;
      }
      set
      {
        m_sNewRow = value;
      }
    }

    public string ChangeType
    {
      get
      {
        return m_sChangeType;
      }
      set
      {
        m_sChangeType = value;
      }
    }

    public string ItemChanged
    {
      get
      {
        return m_sItemChanged;
      }
      set
      {
        m_sItemChanged = value;
      }
    }

    public string OldValue
    {
      get
      {
        return m_sOldValue;
      }
      set
      {
        m_sOldValue = value;
      }
    }

    public string NewValue
    {
      get
      {
        return m_sNewValue;
      }
      set
      {
        m_sNewValue = value;
      }
    }

    /// <summary>
    /// UserData1 to UserData5 read and write m_sDataID1 to m_sDataID5, which the length checks
    /// report as "Data ID1" to "Data ID5".
    /// </summary>
    public string UserData1
    {
      get
      {
        return m_sDataID1;
      }
      set
      {
        m_sDataID1 = value;
      }
    }

    public string UserData2
    {
      get
      {
        return m_sDataID2;
      }
      set
      {
        m_sDataID2 = value;
      }
    }

    public string UserData3
    {
      get
      {
        return m_sDataID3;
      }
      set
      {
        m_sDataID3 = value;
      }
    }

    public string UserData4
    {
      get
      {
        return m_sDataID4;
      }
      set
      {
        m_sDataID4 = value;
      }
    }

    public string UserData5
    {
      get
      {
        return m_sDataID5;
      }
      set
      {
        m_sDataID5 = value;
      }
    }
    #endregion

    /// <summary>
    /// The base constructor runs first, and then RecordType is set, so a base default is
    /// overwritten with "H".
    /// </summary>
    public DBHistoryRecord() : base()
    {
      RecordType = "H";
    }

    /// <summary>
    /// Passes the old and new values to the base overflow helper with the keys "HistOldValue" and
    /// "HistNewValue" and a length of 255. RestoreOverLengthTextFromOverflowField reads back under
    /// these same keys.
    /// </summary>
    public void SaveOverLengthTextToOverflowField()
    {
      // Handle the Old values:
      base.SaveToOverflowField(m_sOldValue, "HistOldValue", 255);

      // Handle the New values:
      base.SaveToOverflowField(m_sNewValue, "HistNewValue", 255);
    }

    /// <summary>
    /// A null table leaves both values unchanged.
    /// </summary>
    public void RestoreOverLengthTextFromOverflowField(Hashtable ht)
    {
      if (ht != null)
      {
        // Both keys must be in the table: a missing key yields null, and ToString on it throws.
        string oldValueFromOverflowString = ht["HistOldValue"].ToString();
        string newValueFromOverflowString = ht["HistNewValue"].ToString();

        // If there were overflow records then these must rightfully be appended
        // to the old and new values:
        m_sOldValue = m_sOldValue + oldValueFromOverflowString;
        // The stored text is appended, not assigned, so this belongs after the values are loaded.
        // For example, an old value "abc" with "def" in the table becomes "abcdef".
        m_sNewValue = m_sNewValue + newValueFromOverflowString;
      }
    }

    /// <summary>
    /// The base check runs first, and its return value is ignored. Error is not cleared here, so
    /// each over-length label is added after whatever Error already holds. For example, a
    /// 300-character file name over MaxFileName adds "File Name\n".
    /// </summary>
    public string VerifyTextFieldLengthLimits()
    {
      //'Call parent record
      base.VerifyTextFieldLengthLimits();

      //' These are the maximum lengths of the text fields.
      if (m_sFileName.Length > CFRDBDeclarations.MaxFileName)
      {
        this.Error = Error + "File Name\n";
      }
      
      if (m_sFilePath.Length > CFRDBDeclarations.MaxPath)
      {
        this.Error = Error + "File Path\n";
      }
      
      if (m_sOldRow.Length > CFRDBDeclarations.MaxOldRow)
      {
        this.Error = Error + "Old Row\n";
      }
      
      if (m_sNewRow.Length > CFRDBDeclarations.MaxNewRow)
      {
        this.Error = Error + "New Row\n";
      }
      
      if (m_sChangeType.Length > CFRDBDeclarations.MaxChangeType)
      {
        this.Error = Error + "Change Type\n";
      }
      
      if (m_sItemChanged.Length > CFRDBDeclarations.MaxItemChanged)
      {
        this.Error = Error + "Item Changed\n";
      }
      
      if (m_sOldValue.Length > CFRDBDeclarations.MaxOldValue)
      {
        this.Error = Error + "Old Value\n";
      }
      
      if (m_sNewValue.Length > CFRDBDeclarations.MaxNewValue)
      {
        this.Error = Error + "New Value\n";
      }
      
      if (m_sDataID1.Length > CFRDBDeclarations.MaxDataId)
      {
        this.Error = Error + "Data ID1\n";
      }
      
      if (m_sDataID2.Length > CFRDBDeclarations.MaxDataId)
      {
        this.Error = Error + "Data ID2\n";
      }
      
      if (m_sDataID3.Length > CFRDBDeclarations.MaxDataId)
      {
        this.Error = Error + "Data ID3\n";
      }
      
      if (m_sDataID4.Length > CFRDBDeclarations.MaxDataId)
      {
        this.Error = Error + "Data ID4\n";
      }
      
      if (m_sDataID5.Length > CFRDBDeclarations.MaxDataId)
      {
        this.Error = Error + "Data ID5\n";
      }
      // The caller gets every over-length field label, one per line. The result is empty only if
      // Error was empty before and no field is over its limit.
      return this.Error;
    }

    /// <summary>
    /// A field is reported only when EnforceMaxStringLen returns 0. The text added is the label, a
    /// colon and the field's value as it stands after the call, because the call receives the field
    /// by ref.
    /// </summary>
    public string EnforceMaxTextFieldLengths()
    {
      //' Fields are truncated to their maximum lengths.
      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sFileName, CFRDBDeclarations.MaxFileName) == 0)
      {
        // The value is read after the ref call, so any change the call made to the field shows in
        // the message.
        this.Error = Error + "File Name: " + this.m_sFileName + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sFilePath, CFRDBDeclarations.MaxPath) == 0)
      {
        this.Error = Error + "File Path: " + this.m_sFilePath + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sOldRow, CFRDBDeclarations.MaxOldRow) == 0)
      {
        this.Error = Error + "Old Row: " + this.m_sOldRow + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sNewRow, CFRDBDeclarations.MaxNewRow) == 0)
      {
        this.Error = Error + "New Row: " + this.m_sNewRow + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sChangeType, CFRDBDeclarations.MaxChangeType) == 0)
      {
        this.Error = Error + "Change Type: " + this.m_sChangeType + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sItemChanged, CFRDBDeclarations.MaxItemChanged) == 0)
      {
        this.Error = Error + "Item Changed: " + this.m_sItemChanged + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sOldValue, CFRDBDeclarations.MaxOldValue) == 0)
      {
        this.Error = Error + "Old Value: " + this.m_sOldValue + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sNewValue, CFRDBDeclarations.MaxNewValue) == 0)
      {
        this.Error = Error + "New Value: " + this.m_sNewValue + "\n";
      }

      // The five user data fields share the one limit, MaxDataId.
      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sDataID1, CFRDBDeclarations.MaxDataId) == 0)
      {
        this.Error = Error + "Data ID1: " + this.m_sDataID1 + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sDataID2, CFRDBDeclarations.MaxDataId) == 0)
      {
        this.Error = Error + "Data ID2: " + this.m_sDataID2 + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sDataID3, CFRDBDeclarations.MaxDataId) == 0)
      {
        this.Error = Error + "Data ID3: " + this.m_sDataID3 + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sDataID4, CFRDBDeclarations.MaxDataId) == 0)
      {
        this.Error = Error + "Data ID4: " + this.m_sDataID4 + "\n";
      }

      if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sDataID5, CFRDBDeclarations.MaxDataId) == 0)
      {
        this.Error = Error + "Data ID5: " + this.m_sDataID5 + "\n";
      }
      // The same Error string collects the labels from both the verify and the enforce methods, so
      // calling both adds to one running text.
      return this.Error;
    }

    /// <summary>
    /// The element must be an object array whose index 0 holds a DBHistoryRecord, or the casts
    /// throw InvalidCastException.
    /// </summary>
    [CLSCompliant(false)]
    public UInt32 CopyFromSafeArray(Object element, CDBCommonItems defaults)
    {
      // The constant size, 22, is returned whether or not anything was copied, so a null element
      // still reports 22.
      UInt32 bytesCopied = (UInt32)cnDBHistoryRecordSize;
      if (element != null)
      {
        Object[] item = (Object[])element;
        DBHistoryRecord histRecord = (DBHistoryRecord)item[0];

        // The common fields come from the array and the defaults through the base. The
        // history-specific fields then come from the record at index 0.
        base.CopyFromSafeArray(item, defaults);

        // Specific to this file:
        this.m_sFileName = histRecord.FileName;
        this.m_sFilePath = histRecord.FilePath;
        this.m_sOldRow = histRecord.OldRow;
        this.m_sNewRow = histRecord.NewRow;
        this.m_sChangeType = histRecord.ChangeType;
        this.m_sItemChanged = histRecord.ItemChanged;
        this.m_sOldValue = histRecord.OldValue;
        this.m_sNewValue = histRecord.NewValue;
        this.m_sDataID1 = histRecord.m_sDataID1;
        this.m_sDataID2 = histRecord.m_sDataID2;
        this.m_sDataID3 = histRecord.m_sDataID3;
        this.m_sDataID4 = histRecord.m_sDataID4;
        this.m_sDataID5 = histRecord.m_sDataID5;
        // Overflow is copied along with the history fields, so the text saved by
        // SaveOverLengthTextToOverflowField goes with the record.
        this.Overflow = histRecord.Overflow;
      }

      return bytesCopied;
    }

    /// <summary>
    /// A new 14-slot array replaces element. It holds the 13 history strings in field order, then
    /// Overflow, and end is not changed.
    /// </summary>
    public Int64 CopyToSafeArray(ref Object[] element, ref Object[] end)
    {
      // This structure is filled with values and return by ref.
      element = new object[14] { m_sFileName, m_sFilePath, m_sOldRow, m_sNewRow, m_sChangeType, m_sItemChanged, m_sOldValue,
                                 m_sNewValue, m_sDataID1, m_sDataID2, m_sDataID3, m_sDataID4, m_sDataID5, Overflow};

      // The return value is the record size constant, 22, not the 14 slots of the array built
      // above.
      return cnDBHistoryRecordSize;
    }
    #region Static Methods
    // Static methods to access information about the class.

    //'*******************************************************************************
    //'Method Name:      GetNumberFieldsInRecord
    //'
    //'Description:       Accesses the number of data fields in this record (22).
    //'
    //'Arguments:         none
    //'
    //'Return Value:      Number of fields this record.
    //'*******************************************************************************
    static public Int32 GetNumberFieldsInRecord
    {
      get
      {
        // Gives the same constant, 22, that both copy methods return.
        return (Int32)(cnDBHistoryRecordSize);
      }
    }
    #endregion
  }
}
