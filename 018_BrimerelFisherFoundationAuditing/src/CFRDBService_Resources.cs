using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Data;
using System.Collections;
using System.Threading;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
    {
    /// <summary>
    /// Helper routines for the CFRDB service that copy database records, filters and sort
    /// criteria to and from object arrays and verify record text field lengths.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.GuidAttribute("4E907B08-0F78-4413-A777-78C6C61161ED"), System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class CFRDBServiceResources
        {
        private CDBCommonItems objCommonItems = new CDBCommonItems();
        public CFRDBServiceResources()
            {
            }

        /// <summary>
        /// Checks for a trailing backslash character at the end of the file or folder name we are checking.
        /// If there is not a trailing backslash character, this function inserts one at the end of the string.
        /// Extensions are not corrected.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static string InsureBackslash(string fieldName)
            {
            // Now check to see if the string begins with a character. 
            // Insure that there is a trailing backslash \ character on the file name
            if ((!String.IsNullOrEmpty(fieldName))&&
                (!fieldName.EndsWith("\\")))
                {
                // Null and empty strings are returned unchanged, so an empty name never turns into
                // a lone backslash.
                fieldName += "\\";
                }

            return fieldName;
            }

        /// <summary>
        /// Verify that all of the string fields in the entire collection have the proper data length
        /// to prevent a database write failure.
        /// </summary>
        /// <param name="historyRecords"></param>
        /// <returns></returns>
        public static string VerifyTextFieldLengthLimits (DBHistoryCollection historyRecords)
            {
            StringBuilder parameter = new StringBuilder();

            try
                {
                // A null collection returns an empty string, which reads the same as a collection
                // with no length problems.
                if (historyRecords != null)
                    {
                    int iSize = historyRecords.Count;
                    for (int i = 0; i < iSize; i++)
                        {
                        // Some std::strings are rather long
                        parameter.Append(historyRecords[i].VerifyTextFieldLengthLimits());
                        }
                    }
                }
            catch (Exception e)
                {
                // The exception is rethrown, so the text built here never reaches the caller on
                // failure.
                parameter.Append(e.Message);
                throw;
                }
            return parameter.ToString();
            }

        /// <summary>
        /// Generate a unique timestamp to use as the record ID.
        /// </summary>
        /// <returns> The current local time as an OLE Automation date.
        /// </returns>
        public static double CreateRecordTimestamp()
            {
            // This is the local time as an OLE Automation date: days since 30 December 1899 plus a
            // fraction of a day. For example, noon on day 40000 gives 40000.5. Because it uses
            // local time, a clock change can move values backwards.
            return DateTime.Now.ToOADate() ;
            }

        /// <summary>
        /// Check event record text fields
        /// </summary>
        /// <param name="eventRecords"></param>
        /// <returns></returns>
        public static string VerifyTextFieldLengthLimits (DBEventCollection eventRecords)
            {
            StringBuilder parameter = new StringBuilder();
            try
                {
                // A null collection yields an empty string.
                if (eventRecords != null)
                    {
                    for (int i = eventRecords.Count, i2= 0; i2 < i; i2++)
                        {
                        parameter.Append(eventRecords[i2].VerifyTextFieldLengthLimits());
                        }
                    }
                }
            catch (System.Exception e)
                {
                parameter.Append(e.Message);
                throw;
                }
            return parameter.ToString();
            }

        /// <summary>
        /// Check collection of com file tracking records
        /// </summary>
        /// <param name="fileRecords"></param>
        /// <returns></returns>
        public static string VerifyTextFieldLengthLimits (DBFileTrackingCollection fileRecords)
            {
            StringBuilder parameter = new StringBuilder();
            try
                {
                // A null collection yields an empty string; otherwise each record's report is
                // appended in collection order.
                if (fileRecords != null)
                    {
                    for (int i = fileRecords.Count, i2=0; i2 < i; i2++)
                        {
                        parameter.Append(fileRecords[i2].VerifyTextFieldLengthLimits());
                        }
                    }
                }
            catch (System.Exception e)
                {
                parameter.Append(e.Message);
                throw;
                }
            return parameter.ToString();
            }

        /// <summary>
        /// Copy the common fields out of the recordset and put the contents into the safearray
        /// </summary>
        [CLSCompliant(false)]
        public static uint CopyCommonItemToSafeArray (DataSet recordSet, ref object[] element)
            {
            uint count = 0;
            if (recordSet != null)
                {                       // Take the dataset and convert to safe array
                // Only the first table is read. A DataSet with no tables throws from the Tables
                // indexer, and a missing column name throws ArgumentException.
                int iTotal = recordSet.Tables[0].Rows.Count;
                ArrayList dataArrayList = new ArrayList();
                for (int y = 0; y < iTotal; y++)
                    {
                    object[] columnValues;
                    try
                        {
                        columnValues = new object[8]
                            {
                            recordSet.Tables[0].Rows[y]["RecID"], 
                            recordSet.Tables[0].Rows[y]["date_time"],
                            recordSet.Tables[0].Rows[y]["dataset_name"],
                            recordSet.Tables[0].Rows[y]["computer_name"],
                            recordSet.Tables[0].Rows[y]["user_name"], 
                            recordSet.Tables[0].Rows[y]["full_name"],
                            recordSet.Tables[0].Rows[y]["application_name"],
                            recordSet.Tables[0].Rows[y]["Type"]
                            };
                        // count is set only inside the loop. Zero rows therefore return 0 together
                        // with an empty element array, while a null recordSet returns 0 and leaves
                        // element untouched.
                        count = 8;
                        }
                    catch
                        {
                        //  Do not return a partial array.
                        //  Pass the exception up to the calling module where a decision can be made.
                        throw;
                        }
                    dataArrayList.Add(columnValues);
                    }
                // element is an array of rows, each row an object[8], not a flat list of values.
                // For example, 3 rows give element.Length == 3.
                element = dataArrayList.ToArray();
                }
            return count;
            }

        /// <summary>
        /// Place common items or filter results into CommonItemResult[] PARRAY element. 
        /// </summary>
        /// <param name="parameterDataSet">in parameter DataSet</param>
        /// <param name="parameterArrayList">in/out parameter CommonItemResult element</param>
        public static void CopyCommonItemsResultsToSafeArray (DataSet parameterDataSet, ref ArrayList parameterArrayList)
            {
            object[] columnValues = null;

            // The row check guards the inner call, but Tables[0] is still read here, so a DataSet
            // without tables throws at this point.
            if ((parameterDataSet != null) && (parameterDataSet.Tables[0].Rows.Count > 0))
                {
                CopyCommonItemToSafeArray(parameterDataSet, ref columnValues);
                }

            if ((columnValues != null) && (parameterArrayList != null))
                {
                for (int i = 0; i < columnValues.Length; i++)
                    {
                    // Each item added is one row's object[8], so the list grows by one entry per
                    // row, not by eight.
                    parameterArrayList.Add(columnValues[i]);
                    }
                }
            }

        /// <summary>
        /// Copy Event Query Results To SafeArray
        /// </summary>
        /// <param name="recordSetPointer"></param>
        /// <param name="arrayListInstance"></param>
        public static void CopyEventQueryResultsToSafeArray(DataSet recordSetPointer, ref ArrayList arrayListInstance)
            {
            // The reference is replaced up front, so a null dataset or a table with zero rows
            // hands back an empty list, never the caller's original one.
            arrayListInstance = new ArrayList();
            try
                {
                if (recordSetPointer != null)
                    {
                    for (int y=0; y < recordSetPointer.Tables[0].Rows.Count; y++)
                        {
                        object[] columnValues = 
                            {
                            recordSetPointer.Tables[0].Rows[y]["RecID"], 
                            recordSetPointer.Tables[0].Rows[y]["date_time"],
                            recordSetPointer.Tables[0].Rows[y]["dataset_name"],
                            recordSetPointer.Tables[0].Rows[y]["computer_name"],
                            recordSetPointer.Tables[0].Rows[y]["user_name"], 
                            recordSetPointer.Tables[0].Rows[y]["full_name"],
                            recordSetPointer.Tables[0].Rows[y]["application_name"],
                            recordSetPointer.Tables[0].Rows[y]["event"],
                            recordSetPointer.Tables[0].Rows[y]["response"], 
                            recordSetPointer.Tables[0].Rows[y]["comments"], 
                            recordSetPointer.Tables[0].Rows[y]["Type"]
                            };
                        arrayListInstance.Add(columnValues);
                        }
                    }
                }
            catch (System.Exception e)
                {
                throw e;
                }
            }

        /// <summary>
        /// Copy History Query Results To SafeArray
        /// </summary>
        /// <param name="recordSetPointer"></param>
        /// <param name="arrayList"></param>
        public static void CopyHistoryQueryResultsToSafeArray(DataSet recordSetPointer, ref ArrayList arrayList)
            {
            // Each row becomes one object[] of 23 values in the fixed column order below. Callers
            // index into these by position, so adding or reordering columns changes the contract.
            arrayList = new ArrayList();
            try
                {
                if (recordSetPointer != null)
                    {
                    for (int y = 0; y < recordSetPointer.Tables[0].Rows.Count; y++)
                        {
                        object[] columnValues = 
                            {
                            recordSetPointer.Tables[0].Rows[y]["RecID"], 
                            recordSetPointer.Tables[0].Rows[y]["date_time"],
                            recordSetPointer.Tables[0].Rows[y]["dataset_name"],
                            recordSetPointer.Tables[0].Rows[y]["computer_name"],
                            recordSetPointer.Tables[0].Rows[y]["user_name"], 
                            recordSetPointer.Tables[0].Rows[y]["full_name"],
                            recordSetPointer.Tables[0].Rows[y]["application_name"],
               
                            recordSetPointer.Tables[0].Rows[y]["file_name"],
                            recordSetPointer.Tables[0].Rows[y]["path"],
                            recordSetPointer.Tables[0].Rows[y]["old_row"],
                            recordSetPointer.Tables[0].Rows[y]["new_row"],
                            recordSetPointer.Tables[0].Rows[y]["change_type"],
                            recordSetPointer.Tables[0].Rows[y]["item_changed"],
                            recordSetPointer.Tables[0].Rows[y]["old_value"],
                            recordSetPointer.Tables[0].Rows[y]["new_value"],
               
                            recordSetPointer.Tables[0].Rows[y]["user_data_1"],
                            recordSetPointer.Tables[0].Rows[y]["user_data_2"],
                            recordSetPointer.Tables[0].Rows[y]["user_data_3"],
                            recordSetPointer.Tables[0].Rows[y]["user_data_4"],
                            recordSetPointer.Tables[0].Rows[y]["user_data_5"],

                            recordSetPointer.Tables[0].Rows[y]["over_flow"],
                            recordSetPointer.Tables[0].Rows[y]["Type"]
                            };
                        arrayList.Add(columnValues);
                        }
                    }
                }
            catch (System.Exception e)
                {
                throw e;
                }
            }

        /// <summary>
        /// Copy File Tracking query results to safe array
        /// </summary>
        /// <param name="fileTrackRecordSet"></param>
        /// <param name="fileTrackSafeArray"></param>
        public void CopyFileTrackingQueryResultsToSafeArray(DataSet fileTrackRecordSet,
            ref ArrayList fileTrackSafeArray)
            {
            // The caller's list is replaced before any work is done, so a null dataset returns an
            // empty list and the caller's previous list is dropped.
            fileTrackSafeArray = new ArrayList();
            try
                {
                if (fileTrackRecordSet != null)
                    {
                    for (int y=0; y<fileTrackRecordSet.Tables[0].Rows.Count; y++)
                        {
                        object[] columnValues = 
                            {
                            fileTrackRecordSet.Tables[0].Rows[y]["RecID"], 
                            fileTrackRecordSet.Tables[0].Rows[y]["date_time"],
                            fileTrackRecordSet.Tables[0].Rows[y]["dataset_name"],
                            fileTrackRecordSet.Tables[0].Rows[y]["computer_name"],
                            fileTrackRecordSet.Tables[0].Rows[y]["user_name"], 
                            fileTrackRecordSet.Tables[0].Rows[y]["full_name"],
                            fileTrackRecordSet.Tables[0].Rows[y]["application_name"],
               
                            fileTrackRecordSet.Tables[0].Rows[y]["file_name"], 
                            fileTrackRecordSet.Tables[0].Rows[y]["path"],
                            fileTrackRecordSet.Tables[0].Rows[y]["crc"],
                            Convert.ToInt32(fileTrackRecordSet.Tables[0].Rows[y]["file_status"],
                                    Thread.CurrentThread.CurrentCulture), 
                            fileTrackRecordSet.Tables[0].Rows[y]["comments"],
                            fileTrackRecordSet.Tables[0].Rows[y]["Type"]
                            };
                        fileTrackSafeArray.Add(columnValues);
                        }
                    }
                }
            catch (System.Exception e)
                {
                // The messages are appended to Error rather than replacing it, so repeated
                // failures accumulate in the same shared CDBCommonItems. The bare throw keeps the
                // original stack trace.
                objCommonItems.Error += "CopyFileTrackingQueryResultsToSafeArray() - trapped _com_error exception: ";
                objCommonItems.Error += e.Message;
                objCommonItems.Error += "\n";
                objCommonItems.Error += e.Source;
                throw;
                }
            }

        /// <summary>
        /// Copy Inst Error QueryResults To SafeArray
        /// </summary>
        /// <param name="instErrorRecordSet"></param>
        /// <param name="instErrorSafeArray"></param>
        public void CopyInstErrorQueryResultsToSafeArray(DataSet instErrorRecordSet, 
            ref ArrayList instErrorSafeArray)
            {
            // A new list replaces the caller's one even when instErrorRecordSet is null, so the
            // result is empty rather than unchanged.
            instErrorSafeArray = new ArrayList();
            try
                {
                if (instErrorRecordSet != null)
                    {
                    for (int y = 0; y < instErrorRecordSet.Tables[0].Rows.Count; y++)
                        {
                        // The instrument error rows use their own column order: Type comes second
                        // and date_time third, unlike the other query copies where Type is last.
                        // Consumers reading by position must follow this order.
                        object[] columnValues = 
                            {
                            instErrorRecordSet.Tables[0].Rows[y]["RecID"], 
                            instErrorRecordSet.Tables[0].Rows[y]["Type"],
                            instErrorRecordSet.Tables[0].Rows[y]["date_time"],
                            instErrorRecordSet.Tables[0].Rows[y]["computer_name"],
                            instErrorRecordSet.Tables[0].Rows[y]["user_name"], 
                            instErrorRecordSet.Tables[0].Rows[y]["full_name"],
                            instErrorRecordSet.Tables[0].Rows[y]["application_name"],
               
                            instErrorRecordSet.Tables[0].Rows[y]["dataset_name"], 
                            instErrorRecordSet.Tables[0].Rows[y]["inst_error_code"], 
                            instErrorRecordSet.Tables[0].Rows[y]["inst_error_severity"], 
                            instErrorRecordSet.Tables[0].Rows[y]["inst_error_string"],
                            Convert.ToInt64(instErrorRecordSet.Tables[0].Rows[y]["acquire_mode"],
                                    Thread.CurrentThread.CurrentCulture),
                            instErrorRecordSet.Tables[0].Rows[y]["time_offset"]
                            };
                        instErrorSafeArray.Add(columnValues);
                        }
                    }
                }
            catch (System.Exception e)
                {
                // Error grows with each failure and is never cleared here, and the exception is
                // still passed on to the caller.
                objCommonItems.Error += "CopyInstErrorQueryResultsToSafeArray() - trapped _com_error exception: ";
                objCommonItems.Error += e.Message;
                objCommonItems.Error += "\n";
                objCommonItems.Error += e.Source;
                throw;
                }
            }

        /// <summary>
        /// Copy COM records to safe array
        /// </summary>
        /// <param name="historyRecordData"></param>
        /// <param name="historyRecordArray"></param>
        /// <returns></returns>
        public static string CopyToSafeArray(ref object[] historyRecordData, 
            DBHistoryCollection historyRecordArray)
                  {
            string error = string.Empty;

            if (historyRecordArray != null)
                {
                int iSize = historyRecordArray.Count;

                ArrayList historyRecordArrayList = new ArrayList();
                object[] historyRecordObject = null;
                // These placeholder values go to each record's CopyToSafeArray by reference and
                // may be replaced there. The same pair is reused across records.
                object[] columnValues = new object[2] { 1, 1 };
                try
                    {
                    for (int index = 0; index < iSize; index++)
                        {
                        DBHistoryRecord historyRecord = historyRecordArray[index];

                        long numberFieldsInRecord = historyRecord.CopyToSafeArray(ref historyRecordObject, ref columnValues);
                        // historyRecordObject is the array produced by the record's copy, so each
                        // record adds one nested array to the result.
                        historyRecordArrayList.Add(historyRecordObject);
                        }
                    // historyRecordData is set only when the collection is non-null and every
                    // record copied without error. Otherwise the caller keeps its previous array.
                    historyRecordData = historyRecordArrayList.ToArray();
                    }
                catch (System.Exception e)
                    {
                    error = e.Message;
                    throw;
                    }
                }
            return error;
            }

        /// <summary>
        /// Copy Event Collection To SafeArray
        /// </summary>
        /// <param name="eventCollection"></param>
        /// <param name="recordData"></param>
        /// <returns></returns>
        public static string CopyToSafeArray (ref object[] recordData, 
            DBEventCollection eventCollection)
                  {
            string error = string.Empty;

            if (eventCollection != null)
                {                // Copy COM records to safe array
                int iSize = eventCollection.Count;  // Sets have a fixed field count instead of the system
                // values used by other objects and are handled differently.
                DBEventRecord eventRecordPtr = new DBEventRecord();
                int iNumberOfFields = iSize * eventRecordPtr.GetNumberOfFieldsInRecord;

                ArrayList eventRecordArrayList = new ArrayList();
                object[] eventRecordobjectData = null;
                object[] columnValues = null;
                try
                    {
                    for (int index = 0; index < iSize; index++)
                        {
                        DBEventRecord eventRecord = eventCollection[index];
                        eventRecord.CopyToSafeArray(ref eventRecordobjectData, ref columnValues);
                        eventRecordArrayList.Add(eventRecordobjectData);
                        }
                    // The result holds one nested array per event record. A null collection leaves
                    // recordData as the caller passed it.
                    recordData = eventRecordArrayList.ToArray();
                    }
                catch (System.Exception e)
                    {
                    error = e.Message;
                    throw;
                    }
                }
            return error;
            }

        /// <summary>
        /// Copy File Tracking object to safe array
        /// </summary>
        /// <param name="fileTrackRecordData"></param>
        /// <param name="fileTrackRecord"></param>
        /// <returns></returns>
        public static string CopyToSafeArray(ref object[] fileTrackRecordData, 
            DBFileTrackingRecord fileTrackRecord)
            {
            string error = string.Empty;
            object[] columnValues = null;
            if(fileTrackRecord != null)
                {
                int iSize = DBFileTrackingRecord.GetNumberOfFieldsInRecord;
                // The final false selects the plain path form. Only the RelativePath variant below
                // passes true.
                fileTrackRecord.CopyToSafeArray(ref fileTrackRecordData, ref columnValues, false);
                }
            return error;
            }

        public static string CopyToSafeArrayRelativePath(ref object[] fileTrackRecordData, 
            DBFileTrackingRecord fileTrackRecordInstance)
            {
            string error = string.Empty;
            Object[] columnValues = null;
            if (fileTrackRecordInstance != null)
                {
                int iSize = DBFileTrackingRecord.GetNumberOfFieldsInRecord;
                // Passing true is the only difference from CopyToSafeArray above.
                fileTrackRecordInstance.CopyToSafeArray(ref fileTrackRecordData, ref columnValues, true);
                }
            return error;
            }

        /// <summary>
        /// Copy from Safe Array
        /// </summary>
        /// <param name="eventRecord"></param>
        /// <param name="safeArray"></param>
        /// <param name="defaultValues"></param>
        public static void CopyFromSafeArray (DBEventRecord eventRecord, 
            ArrayList safeArray, 
            CDBCommonItems defaultValues)
                  {
            string error = string.Empty;
            try
                {
                if (safeArray != null)
                    {
                    long lSize = safeArray.Count;
                    // The whole list is converted once and passed in full to the record on every
                    // pass.
                    object[] parArray = safeArray.ToArray();
                    for (int index = 0; index < lSize; index++)
                        {
                        if (eventRecord != null)
                            {
                            eventRecord.CopyFromSafeArray(parArray, defaultValues);
                            }
                        }
                    }
                }
            catch (System.Exception e)
                {
                error = e.Message;
                throw;
                }
            }

        /// <summary>
        /// Copy from safe array to history record
        /// </summary>
        /// <param name="historyRecord"></param>
        /// <param name="historySafeArray"></param>
        /// <param name="historyDefaultValues"></param>
        public static void CopyFromSafeArray (DBHistoryRecord historyRecord, 
            ArrayList historySafeArray, 
            CDBCommonItems historyDefaultValues)
                  {
            string error = string.Empty;
            try
                {
                if (historySafeArray != null)
                    {
                    long lSize = historySafeArray.Count;
                    // The whole array is handed over as a single object on each pass, not one
                    // element at a time.
                    object parElement = historySafeArray.ToArray();
                    if (historyRecord != null)
                        {
                        for (int index = 0; index < lSize; index++)
                            {
                            historyRecord.CopyFromSafeArray(parElement, historyDefaultValues);
                            }
                        }
                    }
                }
            catch (System.Exception e)
                {
                error = e.Message;
                throw;
                }
            }

        /// <summary>
        /// Copy from Safe Array
        /// </summary>
        /// <param name="records"></param>
        /// <param name="safeArray"></param>
        /// <param name="defaultValues"></param>
        public static void CopyFromSafeArray (DBHistoryCollection records, 
            ArrayList safeArray,    
            CDBCommonItems defaultValues)
                  {          
            // This was a pointer parameter and SAVE.  Conduct a deep copy of the data in the pointer.    		
            string strError = String.Empty;
            try
                {
                if (records != null)
                    {
                    long lSize = records.Count;
                    if (safeArray != null)
                        {
                        // Every record in the collection receives the same full array. The loop
                        // count comes from records, not from the array length.
                        object[] parArray = safeArray.ToArray();
                        for (int index = 0; index < lSize; index++)
                            {
                            DBHistoryRecord record = records[index];

                            record.CopyFromSafeArray(parArray, defaultValues);
                            }
                        }
                    }
                }
            catch (System.Exception e)
                {
                strError = e.Message;
                throw;
                }
            }

        /// <summary>
        /// Copy from inst error safe array to SDK inst error
        /// </summary>
        /// <param name="instError"></param>
        /// <param name="safeArray"></param>
        /// <param name="defaultValues"></param>
        public static void CopyFromSafeArray (DBInstErrorRecord instError, 
            ArrayList safeArray, 
            CDBCommonItems defaultValues)
            {
            // This was a pointer parameter and SAVE.  Conduct a deep copy of the data in the pointer.    		
            string error = string.Empty;
            try
                {
                if (safeArray != null)
                    {
                    int lSize = safeArray.Count;
                    object[] parArray = safeArray.ToArray();
                    for (int index = 0; index < lSize; index++)
                        {
                        if (instError != null)
                            {
                            instError.CopyFromSafeArray(parArray, defaultValues);
                            }
                        }
                    }
                }
            catch (System.Exception e)
                {
                error = e.Message;
                throw;
                }
            }

        /// <summary>
        /// Copy instruments errors From Safe Array
        /// </summary>
        /// <param name="instErrorRecords"></param>
        /// <param name="instErrorSafeArray"></param>
        /// <param name="instErrorDefaultValues"></param>
        public static void CopyFromSafeArray (DBInstErrorCollection instErrorRecords, 
            ArrayList instErrorSafeArray, 
            CDBCommonItems instErrorDefaultValues)
                  {
            // This was a pointer parameter and SAVE.  Conduct a deep copy of the data in the pointer.    		
            string error = string.Empty;
            try
                {
                if (instErrorRecords != null)
                    {
                    int iSize = instErrorRecords.Count;
                    if (instErrorSafeArray != null)
                        {
                        // Each record in the collection gets the complete array and the same
                        // defaults.
                        object[] parArray = instErrorSafeArray.ToArray();

                        for (int index = 0; index < iSize; index++)
                            {
                            DBInstErrorRecord instErrorRecord = instErrorRecords[index];
                            instErrorRecord.CopyFromSafeArray(parArray, instErrorDefaultValues);
                            }
                        }
                    }
                }
            catch (System.Exception e)
                {
                error = e.Message;
                throw;
                }
            }

        /// <summary>
        /// Copy from safe array to event record
        /// </summary>
        /// <param name="eventRecords"></param>
        /// <param name="eventSafeArray"></param>
        /// <param name="eventDefaultValues"></param>
        public static void CopyFromSafeArray (DBEventCollection eventRecords, 
            ArrayList eventSafeArray, 
            CDBCommonItems eventDefaultValues)
                  {            
            // This was a pointer parameter and SAVE.  Conduct a deep copy of the data in the pointer.    		
            string error = string.Empty;
            try
                {
                if (eventSafeArray != null)
                    {
                    int iSize = eventSafeArray.Count;
                    object[] parArray = eventSafeArray.ToArray();

                    if (eventRecords != null)
                        {
                        for (int index = 0; index < iSize && index < eventRecords.Count; index++)
                            {
                            DBEventRecord eventRecord = eventRecords[index];
                            eventRecord.CopyFromSafeArray(parArray, eventDefaultValues);
                            }
                        }
                    }
                }

            catch (System.Exception e)
                {
                error = e.Message;
                throw;
                }
            }

        /// <summary>
        /// Copy From Safe Array
        /// </summary>
        /// <param name="records"></param>
        /// <param name="safeArray"></param>
        /// <param name="defaultValues"></param>
        public static void CopyFromSafeArray (DBFileTrackingCollection records, 
            ArrayList safeArray, 
            CDBCommonItems defaultValues)
                  {
            // This was a pointer parameter and SAVE.  Conduct a deep copy of the data in the pointer.    		
            string error = string.Empty;
            try
                {
                if (safeArray != null)
                    {
                    int iSize = safeArray.Count;
                    object[] parArray = safeArray.ToArray();

                    for (int index = 0; index < iSize; index++)
                        {
                        if (records != null && index < records.Count)
                            {
                            DBFileTrackingRecord record = records[index];
                            record.CopyFromSafeArray(parArray, defaultValues);
                            }
                        }
                    }
                }
            catch (System.Exception e)
                {
                error = e.Message;
                throw;
                }
            }

        /// <summary>
        /// Copy from safe array to file tracking record and relative substitutions path.
        /// </summary>
        /// <param name="fileTrackInstance"></param>
        /// <param name="safeArray"></param>
        /// <param name="defaultValues"></param>
        public static void CopyFromSafeArrayRelativePath (DBFileTrackingRecord fileTrackInstance, 
            ArrayList safeArray, 
            CDBCommonItems defaultValues)
            {
            try
                {
                if (safeArray != null)
                    {
                    object[] parArray = safeArray.ToArray();

                    if (fileTrackInstance != null)
                        {
                        // Only the first element is used, and it must itself be an object[]. An
                        // empty list throws ArgumentOutOfRangeException, and any other element
                        // type fails the cast.
                        fileTrackInstance.CopyFromSafeArray((object[])parArray[0], true, defaultValues);
                        }
                    }
                }
            catch
                {
                throw;
                }
            }

        /// <summary>
        /// Copy from Safe Array
        /// </summary>
        /// <param name="parameterRecords"></param>
        /// <param name="parameterSafeArray"></param>
        /// <param name="parameterDefaultValues"></param>
        public static void CopyFromSafeArray (DBCommonItemCollection parameterRecords, 
            ArrayList parameterSafeArray, 
            CDBCommonItems parameterDefaultValues)
                  {
            // This was a pointer parameter and SAVE.  Conduct a deep copy of the data in the pointer.    		
            try
                {
                if (parameterRecords != null)
                    {
                    int iSize = parameterRecords.Count;
                    if (parameterSafeArray != null)
                        {
                        // The returned field count from each item is not used; only the copy into
                        // the item matters.
                        object[] parArray = parameterSafeArray.ToArray();
                        for (int index = 0; index < iSize; index++)
                            {
                            CDBCommonItems commonItem = parameterRecords[index];
                            uint unNumber = commonItem.CopyFromSafeArray(parArray, parameterDefaultValues);
                            }
                        }
                    }
                }
            catch
                {
                throw;
                }
            }

        /// <summary>
        /// Copy to string safe array
        /// </summary>
        /// <param name="pvFilters"></param>
        /// <param name="filterList"></param>
        public static void CopyToFilterArrayFreeSafeArray(object[] pvFilters, ref DBFilterCollection filterList)
            {
            if (pvFilters != null)
                {
                if (filterList != null)
                    {
                    int arraySize = pvFilters.Length;
                    int filterObjectParameterCount = DatabaseFilter.GetNumberOfNonDateTimeVariantsPerFilter;

                    for (int i = 0; i < arraySize; i++)
                        {
                        // ToString is called on every element, so a null entry throws
                        // NullReferenceException. A non-empty entry that is not a DatabaseFilter
                        // fails the cast below.
                        if (!string.IsNullOrEmpty(pvFilters[i].ToString()))
                            {
                            DatabaseFilter filter = (DatabaseFilter)pvFilters[i];
                            object[] parameters = new object[1] { filter };
                   
                            if (filter != null) 
                                {
                                // The filter at the same index in filterList receives the copy, so
                                // filterList must hold at least as many entries as pvFilters or
                                // the indexer throws.
                                int index = filterList[i].CopyStringFromSafeArray(parameters);
                                }
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Copy To Date Time Array Free Safe Array
        /// </summary>
        /// <param name="pvFilter"></param>
        /// <param name="filterList"></param>
        public static void CopyToDateTimeArrayFreeSafeArray (object[] pvFilter, 
            DBFilterCollection filterList)
                  {
            if (pvFilter != null)
                {
                int arraySize = pvFilter.Length;
                int filterObjectParameterCount = DatabaseFilter.GetNumberOfNonDateTimeVariantsPerFilter;

                for (int i = 0; i < arraySize; i++)
                    {
                    // As in the string variant, nulls throw here and filterList is indexed in step
                    // with pvFilter.
                    if (!string.IsNullOrEmpty(pvFilter[i].ToString()))
                        {
                        DatabaseFilter filter = (DatabaseFilter) pvFilter[i];
                        Object[] parameters = new object[1] { filter };
                   
                        if (filterList != null) 
                            {
                            // A null filterList skips the copy for every entry but still runs the
                            // checks and casts above.
                            int index = filterList[i].CopyDateTimeFromSafeArray(parameters);
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Extract all the non-date time filters from the collection and copy them to the safe array
        /// </summary>
        /// <param name="filterList"></param>
        /// <param name="objectArrayInstance"></param>
        public static void CopyNonDateTimeFiltersToSafeArray (DBFilterCollection filterList,
            ref object[] objectArrayInstance)
                  {
            try
                {
                if (filterList != null)
                    {
                    int filterCount = filterList.Count;

                    for (int i = 0; i < filterCount; i++)
                        {
                        if (!filterList[i].IsDateFilter())
                            {
                            // Every non-date filter writes through the same ref array, so the
                            // result depends on how CopyStringToSafeArray combines successive
                            // calls.
                            int i2 = filterList[i].CopyStringToSafeArray(ref objectArrayInstance);
                            }
                        }
                    }
                }
            catch
                {
                throw;
                }
            }

        /// <summary>
        /// Copy date time filters to safe array
        /// </summary>
        /// <param name="filterList"></param>
        /// <param name="returnVariant"></param>
        public static void CopyDateTimeFiltersToSafeArray (DBFilterCollection filterList, 
            ref object[] returnVariant)
                  {
            if (filterList != null)
                {
                int arraySize = filterList.Count;
                ArrayList dateArrayList = new ArrayList();

                for (int y = 0; y < arraySize; y++)
                    {
                    DatabaseFilter filter = filterList[y];
                    object[] beginDate = null;
                    // ReSharper disable once NotAccessedVariable
                    int beginDtResult = filter.CopyBeginDateTimeToSafeArray(ref beginDate);
                    object[] endDate = null;
                    // ReSharper disable once NotAccessedVariable
                    int endDateIndex = filter.CopyEndDateTimeToSafeArray(ref endDate);

                    // Both date copies are expected to have produced arrays. A null beginDate or
                    // endDate throws NullReferenceException here.
                    for (int x = 0; x < beginDate.Length; x++)
                        {
                        dateArrayList.Add(beginDate[x]);

                        }
                    for (int x = 0; x < endDate.Length; x++)
                        {
                        dateArrayList.Add(endDate[x]);
                        }
                    // returnVariant holds the begin values followed by the end values of each
                    // filter so far, in list order.
                    returnVariant = dateArrayList.ToArray();

                    }
                }
            }

        /// <summary>
        /// Copy sort criteria to safe array
        /// </summary>
        /// <param name="sortCriteria"></param>
        /// <param name="returnVariant"></param>
        public static void CopySortCriteriaToSafeArray(SortCriteriaCollection sortCriteria,
            ref object[] returnVariant)
            {
            if (sortCriteria != null)
                {
                int arraySize = sortCriteria.Count;
                ArrayList arrayList = new ArrayList();
                try
                    {
                    for (int i = 0; i < arraySize; i++)
                        {
                        SortCriteria criteria = sortCriteria[i];
                        arrayList.Add(criteria.GetDBSortFieldAsString);
                        // The spaces around ASC and DESC let the pieces be joined directly into
                        // ORDER BY text. The result alternates field name and direction, for
                        // example "date_time", " DESC ", so its length is twice the criteria
                        // count.
                        arrayList.Add((criteria.IsAscending()) ? " ASC " : " DESC ");
                        }
                    }
                catch
                    {
                    throw;
                    }
                returnVariant = arrayList.ToArray();
                }
            }

        /// <summary>
        /// Copy Sort Criteria To Safe ArrayFree Safe Array
        /// </summary>
        /// <param name="parameterCondition"></param>
        /// <param name="parameterSortCriteria"></param>
        public static void CopyToSortCriteriaArrayFreeSafeArray (object[] parameterCondition, 
            SortCriteriaCollection parameterSortCriteria)
                  {
            if (parameterCondition != null)
                {
                int iSize = parameterCondition.Length;
                if (parameterSortCriteria != null)
                    {
                    for (int index = 0; index < iSize; index++)
                        {
                        // Entries that are null or are not SortCriteria are skipped without error.
                        // The valid ones are appended to the existing collection, not put in place
                        // of it.
                        SortCriteria sortCriteria = parameterCondition[index] as SortCriteria;
                        if (sortCriteria != null)
                            {
                            parameterSortCriteria.Add(sortCriteria);
                            }
                        }
                    }
                }
            }

        }

    /// <summary>
    /// Class for event recordsets
    /// </summary>
    [Serializable]
    public class DBEventRecord : CDBCommonItems
        {
        /// <summary>
        /// number of event fields
        /// </summary>
        private const long cnNumEventFields = 3;
        /// <summary>
        /// number of event fields for record
        /// </summary>
        private const long cnDBEventRecordSize = 11;

        /// <summary>
        /// Event name 
        /// </summary>
        private string m_sEvent = string.Empty;
        /// <summary>
        /// user response
        /// </summary>
        private string m_sUserResponse = string.Empty;
        /// <summary>
        ///  comments
        /// </summary>
        private string m_sComments = string.Empty;
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DBEventRecord()
            {
            }


        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="eventRecord"></param>
        public DBEventRecord (DBEventRecord eventRecord)
            {
            // The copy constructor goes through CopyObject, so it carries over only the event
            // fields of the source.
            CopyObject(eventRecord);
            }

        /// <summary>
        /// Event record size.
        /// </summary>
        public int EventRecordSize
            {
            get
                {
                // The record size of 11 matches the 11 values each row gets in
                // CopyEventQueryResultsToSafeArray: 8 common columns plus event, response and
                // comments.
                return (int)cnDBEventRecordSize;
                }
            }

        /// <summary>
        /// The description of the event logged.
        /// </summary>
        public string Event
            {
            get
                {
                return m_sEvent;
                }
            set
                {
                m_sEvent = value;
                }
            }

        /// <summary>
        /// Response to a dialog for starting or stopping an acquisition.
        /// this is the user response for the event.
        /// </summary>
        public string UserResponse
            {
            set
                {
                m_sUserResponse = value;
                }
            get
                {
                return m_sUserResponse;
                }
            }

        /// <summary>
        /// Comments.
        /// </summary>
        public string Comments
            {
            set
                {
                m_sComments = value;
                }
            get
                {
                return m_sComments;
                }
            }

        /// <summary>
        /// Get the number of fields for the event record
        /// </summary>
        public int GetNumberOfFieldsInRecord
            {
            get
                {
                return EventRecordSize;
                }
            }

        /// <summary>
        /// Copy the event fields from another event record.
        /// </summary>
        /// <param name="eventRecord"></param>
        public void CopyObject (DBEventRecord eventRecord)
            {
            // A null source leaves this record unchanged.
            if (eventRecord != null)
                {
                // Only the three event fields are copied here; the common fields inherited from
                // CDBCommonItems are not touched.
                m_sEvent = eventRecord.m_sEvent;
                m_sUserResponse = eventRecord.m_sUserResponse;
                m_sComments = eventRecord.m_sComments;
                }
            }

        /// <summary>
        /// Check Each Text Field Length
        /// </summary>
        /// <returns></returns>
        public string VerifyTextFieldLengthLimits()
            {
            // Some std::strings are rather long
            base.VerifyTextFieldLengthLimits();
            // The limits are 255 characters for Event and User Response and 512 for Comments. A
            // string exactly at the limit passes. Names are appended to Error, so calling this
            // twice on a failing record lists the field twice.
            if (m_sEvent != null && m_sEvent.Length > CFRDBDeclarations.MaxEvent)
                {
                Error += "Event\n";
                }
            if (m_sUserResponse != null && m_sUserResponse.Length > CFRDBDeclarations.MaxUserResponse)
                {
                Error += "User Response\n";
                }
            if (m_sComments != null && m_sComments.Length > CFRDBDeclarations.MaxComment)
                {
                Error += "Comment\n";
                }
            return Error;
            }

        /// <summary>
        /// Enforce Max Text Field Lengths
        /// </summary>
        /// <returns></returns>
        public string EnforceMaxTextFieldLengths()
            {
            // The base class enforces the common field limits first, so Error may already hold
            // their entries before the event entries are added.
            base.EnforceMaxTextFieldLengths();

            // A zero result from EnforceMaxStringLen adds the field name and its value to Error.
            // The value is read after the call, so it is the string as that call left it.
            if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sEvent, CFRDBDeclarations.MaxEvent) == 0)
                {
                Error = Error + "Event: " + m_sEvent + "\n";
                }
            if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sUserResponse, CFRDBDeclarations.MaxUserResponse) == 0)
                {
                Error = Error + "User Response: " + m_sUserResponse + "\n";
                }
            if (CFRDBDeclarations.EnforceMaxStringLen(ref m_sComments, CFRDBDeclarations.MaxComment) == 0)
                {
                Error = Error + "Comment: " + m_sComments + "\n";
                }
            return Error;
            }

        /// <summary>
        /// Copy from safe array
        /// </summary>
        /// <param name="eventElement"></param>
        /// <param name="eventDefaults"></param>
        /// <returns></returns>
        [CLSCompliant(false)]
        public uint CopyFromSafeArray(object[] eventElement, CDBCommonItems eventDefaults)
            {
            // A null element array or null defaults changes nothing and still returns the record
            // size of 11.
            if ((eventDefaults == null) || (eventElement == null))
                {
                return (uint)cnDBEventRecordSize;
                }
            object[] Fields = eventElement;

            // The to copy the safe array into is really just an event record that is passed
            // as a array element in the variable. Cast and verify. If this fails, someone 
            // is using this contract incorrectly.
            DBEventRecord eventRecord = (DBEventRecord)Fields[0];

            base.CopyFromSafeArray(Fields, eventDefaults);
            m_sEvent = eventRecord.Event;
            m_sUserResponse = eventRecord.UserResponse;
            m_sComments = eventRecord.Comments;
            return (uint)cnDBEventRecordSize;
            }

        /// <summary>
        /// Put the record contents into the destination safe array.
        /// </summary>
        /// <param name="parameterElement">Destination parameter.</param>
        /// <param name="parameterEnd">Ending parameter.</param>
        /// <returns>Current state of operation.</returns>
        public long CopyToSafeArray(ref object[] parameterElement, ref object[] parameterEnd)
            {
            // Both arrays are pre-sized with placeholder values before the base call, which
            // receives them by reference and may fill or replace them. The event fields are
            // written only afterwards, into whatever parameterElement then refers to.
            parameterElement = new object[3] { 1, 1, 1 };
            parameterEnd = new object[6] { 1, 1, 1, 1, 1, 1 };

            // A zero state from the base copy skips the event fields, but the method still reports
            // the full record size.
            uint unState = base.CopyToSafeArray(ref parameterElement, ref parameterEnd);
            if ((unState != 0) && (parameterEnd != null) && (parameterElement != null))
                {
                // The gap between the two arrays decides whether the event fields are written.
                // With the 6- and 3-element arrays set up above and left at those lengths by the
                // base call, 6 - 3 = 3, so the three event fields are stored. A smaller gap leaves
                // parameterElement as the base call left it. A negative gap wraps around when cast
                // to uint and passes the check.
                uint unSize = (uint)(parameterEnd.Length - parameterElement.Length);
                if (unSize >= 3)
                    {
                    parameterElement[0] = m_sEvent;
                    parameterElement[1] = m_sUserResponse;
                    parameterElement[2] = m_sComments;
                    }
                }
            // This always returns 11, whether or not the event fields were copied, so callers
            // cannot use it to detect a partial copy.
            return cnDBEventRecordSize;
            }
        }   // End of Class
    }   // End of Namespace
