using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text;
using SC = System.Collections;


namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
	/// <summary>
	/// Every identifier shares offset zero, so writing one overwrites the others. MemberDBRecordId
	/// covers only the low four bytes of the longs, so assigning it leaves the upper four bytes as
	/// they were.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
    [Serializable]
    public struct Union
	{

    [FieldOffset(0)] 
		uint memberDBRecordId;
		[FieldOffset(0)]
		long memberEventID;
		[FieldOffset(0)] 
		long memberHistoryID;
		[FieldOffset(0)]
		long memberRecordID;
		[FieldOffset(0)]
		long memberFileTrackingID;


		/// <summary>
		/// Gets or sets the record id from database after saving records or finding records.
		/// </summary>
        [CLSCompliant(false)]
		public uint MemberDBRecordId
		{
			get { return memberDBRecordId; }
			set { memberDBRecordId = value; }
		}
		/// <summary>
		///Gets or sets the identifier of event associated to this history record.
		/// </summary>
		public long MemberEventId 
		{ 
			get { return memberEventID; } 
			set { memberEventID = value; } 
		}
		/// <summary>
		/// Gets or sets identifier of the history record.
		/// </summary>
		public long MemberHistoryId 
		{ 
			get { return memberHistoryID; } 
			set { memberHistoryID = value; } 
		}
		/// <summary>
		///Gets or sets the identifier of record associated to this instrument error record.
		/// </summary>
		public long MemberRecordId 
		{ 
			get { return memberRecordID; } 
			set { memberRecordID = value; } 
		}
		/// <summary>
		/// Gets or sets the identifier of file tracking record for which the file has been saved.
		/// </summary>
		public long MemberFileTrackingId 
		{ 
			get { return memberFileTrackingID; } 
			set { memberFileTrackingID = value; } 
		}



    }



    /// <summary>
    /// CDBCommonItems -- common for all records database.
    /// </summary>
    /// <remarks>
    /// Class collects all database properties shared so far by all database records.
    /// </remarks>

    [Serializable]
    public class CDBCommonItems 
    {
        public const long ConnectionSize=8;

		/// <summary>
		/// The m_dateTime.. This value is used by database as system.DateTime column.
		/// </summary>
        private DateTime m_DateTime;

		/// <summary>
		/// This value is used by database as varchar column.
		/// </summary>
        private string m_sRecType = string.Empty;

        /// <summary>
        /// This value is used by database as varchar column.
        /// </summary>
        private string m_sComputerName = string.Empty;
		/// <summary>
		/// This value is used by database as varchar column.
		/// </summary>
        private string m_sUserName = string.Empty;
		/// <summary>
		/// This value is used by database as varchar column.
		/// </summary>
        private string m_sUserFullName = string.Empty;
		/// <summary>
		/// This value is used by database as varchar column.
		/// </summary>
        private string m_sApplicationName = string.Empty;
		/// <summary>
		/// This value is used by database as varchar column.
		/// </summary>
        private string m_sDatasetName = string.Empty;
		/// <summary>
		/// This value is used by database as varchar column.
		/// </summary>
        private string m_sInstanceName = string.Empty;
        /// <summary>
        /// This value is used by database as varchar column.
        /// </summary>
        private string m_sOverflow = string.Empty;
        /// <summary>
        /// This value is used by database as varchar column.
        /// </summary>
        private string m_sError = string.Empty;
        private Union union;

		/// <summary>
		/// Default constructor using empty strings by default.
		/// </summary>
		public CDBCommonItems()
		{
			// Only the low 32 bits are cleared here; a fresh struct is already all zero, so this
			// has no effect on a new instance.
			this.union.MemberDBRecordId = 0;
		}
		/// <summary>
        /// Creates a new instance of the CDBCommonItems using the given parameters.
		/// </summary>
		/// <param name="parameterComputerName"></param>
		/// <param name="parameterUserName"></param>
		/// <param name="parameterUserFullName"></param>
		/// <param name="parameterAppName"></param>
		/// <param name="parameterInstanceName"></param>
		public CDBCommonItems(string  parameterComputerName, string  parameterUserName, string  parameterUserFullName, string  parameterAppName, string  parameterInstanceName)
        {
			this.union.MemberDBRecordId = 0;
			m_sComputerName = parameterComputerName;
			m_sUserName = parameterUserName;
			m_sUserFullName = parameterUserFullName;
			m_sApplicationName = parameterAppName;
			// A null or empty instance name keeps the default empty string, so InstanceName is
			// never null after this constructor runs.
			if (parameterInstanceName != null && parameterInstanceName.Length > 0) 
			{
				m_sInstanceName = parameterInstanceName;
			}
        }

		/// <summary>
		/// DateTime of the record
		/// </summary>
		public DateTime DateTime
		{
			get { return m_DateTime; }
			set { m_DateTime = value; }
		}
		/// <summary>
		/// ComputerName recorded in the record
		/// </summary>
		public string ComputerName
		{
			get { return m_sComputerName; }
			set { m_sComputerName = value; }
		}
		/// <summary>
		/// The User Name 
		/// </summary>
		public string UserName
		{
			get { return m_sUserName; }
			set { m_sUserName = value; }
		}
		/// <summary>
		/// The User Full Name
		/// </summary>
		public string UserFullName
		{
			get {return m_sUserFullName;}
			set { m_sUserFullName = value; }
		}

		/// <summary>
		/// The Application Name
		/// </summary>
		public string ApplicationName
		{
			get { return m_sApplicationName; }
			set { m_sApplicationName = value; }
		}
		/// <summary>
		/// The dataset name if specified
		/// </summary>
		public string DataSetName
		{
			get { return m_sDatasetName; }
			set { m_sDatasetName = value; }
		}
		/// <summary>
		/// The Instance name if specified would be
		/// </summary>
		public string InstanceName
		{
			get { return m_sInstanceName; }
			set { m_sInstanceName = value; }
		}
        /// <summary>
        /// Instance Name Overflow
        /// </summary>
        public string Overflow
        {
            get { return m_sOverflow; }
            set { m_sOverflow = value; }
        }
        /// <summary>
        /// Instance Name Error
        /// </summary>
        public string Error
        {
            get { return m_sError;}
            set { m_sError = value; }
        }
        public string RecordType
        {
            get { return m_sRecType; }
            set { m_sRecType = value; }
        }
        /// <summary>
        /// recType=E
        /// </summary>
        /// <returns>return true if record type is "E".</returns>
        public bool IsEvent()
        {

            // Contains matches a substring, not equality, so "IE" makes IsEvent true as well as
            // IsInstrumentError. Check IsInstrumentError before IsEvent when dispatching on type.
            return m_sRecType.Contains("E");
        }
        /// <summary>
        /// recType=H
        /// </summary>
        /// <returns>return true if record type is "H".</returns>
        public bool IsHistory()
        {
            return m_sRecType.Contains("H");
        }

        /// <summary>
        /// recType=F
        /// </summary>
        /// <returns>return true if record type is "F".</returns>
        public bool IsFileTracking()
        {
            return m_sRecType.Contains("F");
        }
        /// <summary>
        /// recType=IE
        /// </summary>
        /// <returns>return true if record type is "IE".</returns>
        public bool IsInstrumentError()
        {
            return m_sRecType.Contains("IE");
        }
        /// <summary>
        /// recType=A
        /// </summary>
        /// <returns>return true if record type is "A".</returns>
        public bool IsCommonItems()
        {
            return m_sRecType.Contains("A");
        }


        /// <summary>
        /// Method will search for over length fields to put into the ovrflow field.
        /// </summary>
        public virtual void SaveOverLengthTextToOverflowField()
        {
        }
        /// <summary>
        /// Method will update text fields with information from the overflow field.
        /// </summary>
        public virtual void RestoreOverLengthTextFromOverflowField()
        {
            // This throws NullReferenceException if Overflow was set to null.
            if (m_sOverflow.Length > 0)
            {
                StringCollection returnMap = new StringCollection();

                ParseOutOverflowString(m_sOverflow, ref returnMap);

                RestoreOverLengthTextFromOverflowField(returnMap);
            }
        }

        /// <summary>
        /// Method will update text fields with information sent in the variant array.
        /// </summary>
        /// <param name="collection"></param>
        public virtual void RestoreOverLengthTextFromOverflowField(StringCollection collection)
        {
        }

        /// <summary>
        /// This method will check common text fields against the max length of the field
        ///    and as a precursor to a save operation. If any of the fields are over the max
        ///    allowed length then this will only return the text field(s) that are over
        ///    the max allowed length;
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// <para>This function will return the name of all fields that are too long</para>
        /// </remarks>
        public string VerifyTextFieldLengthLimits()
        {
            // The error text is reset on every call, and the limits match
            // EnforceMaxTextFieldLengths: 128 characters, 255 for the dataset name, and 1024 for
            // overflow. Null fields are skipped.
            m_sError = string.Empty;

            if (m_sComputerName != null && m_sComputerName.Length > CFRDBDeclarations.MaxComputerName)
                m_sError += "Computer Name\n";
            if (m_sUserName != null && m_sUserName.Length > CFRDBDeclarations.MaxUserName)
                m_sError += "User Name\n";
            if (m_sUserFullName != null && m_sUserFullName.Length > CFRDBDeclarations.MaxFullUserName)
                m_sError += "User Full Name\n";
            if (m_sApplicationName != null && m_sApplicationName.Length > CFRDBDeclarations.MaxAppName)
                m_sError += "App Name\n";
            if (m_sDatasetName != null && m_sDatasetName.Length > CFRDBDeclarations.MaxDataSetName)
                m_sError += "Dataset Name\n";
            if (m_sInstanceName != null && m_sInstanceName.Length > CFRDBDeclarations.MaxInstanceName)
                m_sError += "Instance Name\n";
            if (m_sOverflow != null && m_sOverflow.Length > CFRDBDeclarations.MaxOverflow)
                m_sError += "Overflow\n";

            return m_sError;
        }

        /// <summary>
        /// This method will alert callers if they wish to enforce the maximum string length in the DB
        /// StandardActionToTake = Trim string to allowable maximum length
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// <para>This function is used in cases where enforcing the string length restriction is
        ///			not troublesome.
        ///
        /// </para>
        /// </remarks>

        public string EnforceMaxTextFieldLengths()
        {
            // Unlike VerifyTextFieldLengthLimits, this appends to whatever is already in m_sError
            // without clearing it first.
            String carriageReturn = "\n";

            // A zero return from EnforceMaxStringLen is treated as the case to report, and the
            // value reported is the field as it stands after that call.
            if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sComputerName, CFRDBDeclarations.MaxComputerName) == 0)
                m_sError += "Computer Name: " + m_sComputerName + carriageReturn;

            if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sUserName, CFRDBDeclarations.MaxUserName) == 0)
                m_sError += "User Name: " + m_sUserName + carriageReturn;

            if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sUserFullName, CFRDBDeclarations.MaxFullUserName) == 0)
                m_sError += "User Full Name: " + m_sUserFullName + carriageReturn;

            if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sApplicationName, CFRDBDeclarations.MaxAppName) == 0)
                m_sError += "App Name: " + m_sApplicationName + carriageReturn;

            if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sDatasetName, CFRDBDeclarations.MaxDataSetName) == 0)
                m_sError += "Dataset Name: " + m_sDatasetName + carriageReturn;

            if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sInstanceName, CFRDBDeclarations.MaxInstanceName) == 0)
                m_sError += "Instance Name: " + m_sInstanceName + carriageReturn;

            if (CFRDBDeclarations.EnforceMaxStringLen(ref this.m_sOverflow, CFRDBDeclarations.MaxOverflow) == 0)
                m_sError += "Overflow: " + m_sOverflow + carriageReturn;

            return m_sError;
        }


        /// <summary>
        /// This method will alert caller which fields were empty (NOT NULL) and were filled with
        ///		the defaults provided.
        /// </summary>
        /// <param name="defaults">Reference to the earlier saved Common Items</param>
        public void SetEmptyStringsToDefaultValues(CDBCommonItems defaults)
        {
            if (defaults != null)
            {
                if (m_sComputerName == null || m_sComputerName.Length == 0)
                {
                    m_sComputerName = defaults.ComputerName;
                }
                if (m_sUserName == null || m_sUserName.Length == 0)
                {
                    m_sUserName = defaults.UserName;
                }
                if (m_sUserFullName == null || m_sUserFullName.Length == 0)
                {
                    m_sUserFullName = defaults.UserFullName;
                }
                if (m_sApplicationName == null || m_sApplicationName.Length == 0)
                {
                    m_sApplicationName = defaults.ApplicationName;
                }
                if (m_sInstanceName == null || m_sInstanceName.Length == 0)
                {
                    m_sInstanceName = defaults.InstanceName;
                }

                if (m_sDatasetName == null || m_sDatasetName.Length == 0)
                {
                    m_sDatasetName = defaults.DataSetName;
                }

                // Only an unset DateTime.MinValue is replaced, and it is replaced with local time,
                // not UTC.
                if (m_DateTime == DateTime.MinValue)
                {
                    m_DateTime = DateTime.Now;
                }
            }

        }

        [CLSCompliant(false)]
        public uint CopyFromSafeArray(object[] element, CDBCommonItems defaults)
        {
            if(element != null)
            {
               // Only element zero is read, and it must be a CDBCommonItems. Instance name,
               // overflow and error are not copied. The return is always 8, even when the array is
               // null.
               CDBCommonItems p=(CDBCommonItems)element[0];
                this.union.MemberDBRecordId = p.union.MemberDBRecordId;
                this.m_DateTime = p.DateTime;
                this.m_sRecType = p.RecordType; 
                  this.m_sComputerName = p.ComputerName; 
                  this.m_sUserName = p.UserName; 
                  this.m_sUserFullName = p.UserFullName; 
                  this.m_sApplicationName = p.ApplicationName; 
                  this.m_sDatasetName = p.DataSetName; 
                  // Defaults are applied after copying, so empty fields from the source are filled
                  // from defaults while non-empty ones keep their copied values.
                  if (defaults != null) 
                  {
                      this.SetEmptyStringsToDefaultValues(defaults);
                  }
            }
            return 8;
        }

            /// <summary>
        /// This method will set the passed in \ref IOVLArrayPtr to values from this cDBCommonItems
        /// class instance.
        /// </summary>
        /// <param name="element">The variant array to update</param>
        /// <param name="end">The variant array containing the terminating string pointer pointer</param>
        /// <returns>The NumberOfFieldsInRecord = 8 </returns>
        [CLSCompliant(false)]
        public uint CopyToSafeArray(ref object[] element, ref object[] end)
        {
            // The order here is the eight-field record layout: id, date, type, computer, user,
            // full name, application, dataset. The end parameter is never written.
            element = new object[]
            {
              this.union.MemberDBRecordId, m_DateTime, m_sRecType, this.m_sComputerName,
              this.m_sUserName, this.m_sUserFullName, this.m_sApplicationName, this.m_sDatasetName
            };

            return 8;
        }

            /// <summary>
        /// This method manages replacing a passed in string's overflow with the string holding
        /// "OVERFLOW" after the length of the overflow and the maximum length base.
        /// </summary>
        /// <param name="inputParameter">Input passed in of text that could be truncated.</param>
        /// <param name="fieldName">Name of the field that can be over flowed ie " WhatType" abreviated or as uppercase will not be written into the databse.</param>
        /// <param name="maxLength">Maximium length the text field can be.</param>
        public string SaveToOverflowField(string inputParameter, string fieldName, int maxLength)
        {
            string returnString = string.Empty;

            if (fieldName != null && inputParameter != null)
            {
                int inputParameterLength = inputParameter.Length;

                // Text of exactly maxLength is not treated as overflow. Only the part past
                // maxLength is returned and saved, and the input string itself is not shortened.
                if (inputParameterLength > maxLength)
            {
                char[] separators = { ' ', '[', ']' };

                // Find the length before any space or bracket
                int fieldLength = fieldName.Length;
                int	badCharPos = fieldName.IndexOfAny(separators);
                if (badCharPos < 0)
                    badCharPos = fieldLength;
				// A field name containing a space or a bracket would break the "[n,name]" label,
				// so its excess is still returned but not saved to overflow.
				if (fieldLength == badCharPos)
				{// Save overflow string to database if it would not invalidate the label
					// For input "abcdefgh", field "Note" and maxLength 5, this returns "fgh" and
					// appends "[3,Note]fgh#" to the overflow.
					returnString = inputParameter.Substring(maxLength);

					StringBuilder ss = new StringBuilder();
					ss.Append("[");
					ss.Append(returnString.Length);
					ss.Append(",");
					ss.Append(fieldName);
					ss.Append("]");
					ss.Append(returnString);
					ss.Append("#");
				
					m_sOverflow += ss.ToString();
				}
            }
            }
            return returnString;
        }

        /// <summary>
        /// This method manages parsing out the field length and field label from the string and
        /// </summary>
        /// <param name="fieldName"> The passed in overflow field don't pass it byref.</param>
        /// <param name="returnMap"> The valuse entries found and the field from the overflow.</param>
        public static void ParseOutOverflowString(string fieldName, ref StringCollection returnMap) 
        {
            bool encounteredException = false;
	        string	compareString = fieldName;
            // compareString is the same string as fieldName, so totalLength is twice its length,
            // and the check below passes only for inputs longer than four characters.
            int    totalLength = fieldName.Length + compareString.Length;

            if (compareString.Length == 0) 
            {
               // No overflow to store so return
            } 
            else 
            {
               encounteredException = false;

               // [n,name]stringValue#
               if ((totalLength - compareString.Length) > 4) 
               {
                   if (fieldName[0].Equals('['))
                   {
                       int carryOnPos = 1;

                       // Find the length between '[' and ','
                       int	firstInstanceStart = fieldName.IndexOf(",");
                       if ((firstInstanceStart + carryOnPos) > carryOnPos) 
                       {

                           // Find the length between ',' and ']' if greater than  0
                           int	firstInstanceEnd = fieldName.IndexOf("]");
                           if (firstInstanceEnd != 0)
                           {
                               int	storageLength = firstInstanceEnd - (firstInstanceStart + carryOnPos);
                               if (storageLength > 0) 
                               {
                                   // Find if the opening ']' was found before EOR
                                   int	testEnd = firstInstanceEnd + 1;
                                   if (testEnd < totalLength) 
                                   {
                                       // Now retrieve the first instance using Tokenizer
                                       String[] Words;
                                       // Splitting on every comma means a stored value that
                                       // contains commas still leaves the name in Words[1],
                                       // because the label comes first.
                                       Words = fieldName.Split(new char[]{','});

                                       string name = Words[1];
                                       if (name.Contains("]"))
                                       {
                                           name = name.Substring(0, name.IndexOf(']'));
                                       }
                                       if (returnMap != null)
                                       {
                                           // The name that was just added is then replaced with an
                                           // empty string by the loop below, as is any earlier
                                           // entry with the same name.
                                           returnMap.Add(name);

                                           string removeTag = "";
                                           // Now find the placeholder and replace it
                                           for (int i = 0; i < returnMap.Count; i++)
                                           {
                                               if (returnMap[i] == name)
                                               {
                                                   returnMap[i] = removeTag;
                                               }
                                           }
                                       }

                                   }
                               }
                           }
                       }
                   }
               }
               // Check if the overflow section was properly terminated with the # sign
               if (compareString.Contains("#")) 
               {
                   encounteredException = true;
               }
            } // End Else string length > 0
            // Parsing succeeds only if the string contains "#". Empty input or an unterminated
            // overflow throws ClassErrorException with the input text attached.
            if (!encounteredException)
            {
                throw new ClassErrorException("ERROR parsing overflow field\n"+fieldName);
            }
        } // End ParseOutOverflowStringstatic



        public static int GetNumberOfFieldsInRecord
        {
            get { return 8; }
        }
    }
}
