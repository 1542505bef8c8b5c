using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using ServiceProcessStandIn;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;

namespace BrimerelFisher.Foundation.Auditing.CFRUtil
{
    /// <summary>
    /// Util provides interfaces to manage a daltelix
    /// database
    /// </summary>
    /// <since>Xcalibur 1.1</since>
    public class CFRUtility
    {


        /// <summary>
        /// Windows service name used by every status check and start request in this class.
        /// StartService also falls back to it when given no name.
        /// </summary>
        private const String DaltelixDatabaseServiceName = "DaltelixDatabaseService";
        /// <summary>
        /// Stays null when the service could not be brought up at construction. Most methods test
        /// for this before calling through.
        /// </summary>
        private CCFRRecords remoteObject = null;
        /// <summary>
        /// Shared across all methods and overwritten at the start of each call. Calls on one
        /// instance from several threads can therefore see each other's codes in this field. Each
        /// method returns its own value before another call can reset it only when calls are
        /// serialized.
        /// </summary>
        private int result = -1;

        #region Constructor

        /// <summary>
        /// The remote object is created only when the service is running or can be brought up. If
        /// IsServiceRunning returns false, remoteObject stays null. Every guarded method then
        /// returns eUnexpectedError without touching the service.
        /// </summary>
        public CFRUtility()
        {
            // Passing true means a stopped service is started and waited for. The constructor
            // therefore blocks while the service status reads as pending.
            if (CFRUtility.IsServiceRunning(DaltelixDatabaseServiceName, true))
            {
                remoteObject = new CCFRRecords();
            }
        }

        #endregion Constructor

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function is to be called at the start of each session to register the
        /// user and computer machine where the session is started.  This call
        /// creates unique ids for the computer,  user and instrument.  In addition,  it
        /// creates a session id for the instrument.  This session id is a GUID.
        /// </summary>
        /// <param name=" computerName	     "> The computer name.</param>
        /// <param name=" userName           "> The user name</param>
        /// <param name=" fullName	         "> The full name of the user</param>
        /// <param name=" appName	         "> The application name</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int RegisterAppSession(string computerName, string userName, string fullName, string appName)
        {
            // Preset so that a null remote object or a skipped call reports eUnexpectedError
            // rather than a code left over from an earlier call.
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Registration returns the service's own code. No ids are passed back in this
                    // overload.
                    result = remoteObject.RegisterAppSession(computerName, userName, fullName, appName);
                }

            }


            return result;
        }

        /// <summary> 
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function is to be called at the start of each session to register the
        /// user and computer machine where the session is started.  This call
        /// creates unique ids for the computer,  user and instrument.  In addition,  it
        /// creates a session id for the instrument.  This session id is a GUID.
        ///
        /// This Method is left for Backward compatibility. It is not used by C# Applications.
        /// </summary>
        /// <param name=" computerName	"> The computer name.</param>
        /// <param name=" userName      "> The user name</param>
        /// <param name=" fullName   	"> The full name of the user</param>
        /// <param name=" appName	    "> name of the application </param>
        /// ///  <param name=" ref/out listLabels "> list of strings to store Computer Id, User Id, 
        ///  ///  Instrument Id, Session Id, App Id in the same sequence in that order</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        [Obsolete("Method is left for backward Compatibility from C++")]
        public int RegisterAppSession(String computerName,
                                       String userName,
                                       String fullName,
                                       String appName,
                                       ref BrimerelXcaliburList listLabels)
        {

            // Only the list is checked. The name strings go to the service as given, null
            // included.
            if (listLabels == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                // The list is expected to hold the label container at index 0. An empty list makes
                // this indexer access fail before any remote call.
                Object arrayLabels = listLabels[0];
                // This overload skips the per-call service check that the four-argument overload
                // makes. It relies only on the check done at construction.
                result = remoteObject.RegisterAppSession(
                    computerName,
                    userName,
                    fullName,
                    appName,
                    ref arrayLabels);

                // The remote call may replace the boxed container through the ref argument.
                // Clearing and re-adding keeps exactly one element, the returned container, at
                // index 0 for the caller.
                listLabels.Clear(); listLabels.Add(arrayLabels);
            }

            return result;
        }

        /// <summary>
        /// This function returns the number of records available per Table, for Missing and Local.
        /// </summary>
        /// <param name="id">Session Id</param>
        /// <param name="tableName">History/Event</param>
        /// <param name="appName">Application Name</param>
        /// <returns>Returns the number of records currently available.</returns>
        public int GetRecordCount(string id, string tableName,string appName)
        {
            // Unlike the other wrappers, this calls the remote object with no null check and no
            // service check. When construction left remoteObject null, this throws instead of
            // returning an error code.
            return remoteObject.GetRecordCount(id, tableName,appName);
        }
        /// <summary>
        /// Same call without the application name. It likewise has no null or service guard.
        /// </summary>
        public int GetRecordCount(string id, string tableName)
        {
            return remoteObject.GetRecordCount(id, tableName);
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function is used to add a history record.  It should be called after
        /// the sample information has been added but prior to calling the 
        /// commit function.  It appends to the end of the uncommitted records.
        /// </summary>
        /// <param name=" historyRecords	"> DBHistory Collection</param>
        /// <param name="length"> Length of the list.</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int AddHistoryRecords(
                                        DBHistoryCollection historyRecords,
                                        long length)
        {
            if (historyRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The collection is copied to an array and boxed as object, which is the form
                    // the remote interface takes by ref.
                    Object arrHisRecords = historyRecords.ToArray();
                    // The length is passed through as supplied and is not compared with the
                    // collection's count here. A caller must keep the two consistent.
                    result = remoteObject.AddHistoryRecords(ref arrHisRecords, length);
                }

            }

            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This  function is used to add event log records.  They can occur independently, e.g., at
        /// login or during system initialization. A commit call is made function 
        /// when the session ends to commit all records.
        /// </summary>
        /// <param name=" eventRecords	"> List of event collection.</param>
        ///   <param name="length"> Length of the list.</param>
        /// <returns>
        ///  eCFRErrorCode
        /// </returns>
        public int AddEventRecords(DBEventCollection eventRecords, long length)
        {
            if (eventRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrEvtRecords = eventRecords.ToArray();
                    // Event records follow the same pattern as history records: an array copy
                    // boxed for the ref parameter, with the caller's length passed through.
                    result = remoteObject.AddEventRecords(ref arrEvtRecords, length);
                }

            }


            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This  function is used to add file tracking records. Insert file name and CRC separated
        /// by a tab (if available) on each line.
        /// </summary>
        /// <param name=" fileTrackRecords	"> collection containing file names and its CRC separated by tab</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int AddFileTrackingRecord(DBFileTrackingCollection fileTrackRecords)
        {

            if (fileTrackRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFtRecords = fileTrackRecords.ToArray();
                    // File tracking takes no length argument. The service sees the whole array.
                    result = remoteObject.AddFileTrackingRecord(ref arrFtRecords);
                }

            }


            return result;
        }

        /// <summary>
        /// This  function is used to add instrument error records.
        /// </summary>
        /// <param name=" instrumentErrorRecords	"> List of instrument error message</param>
        /// <param name=" length	    "> Length of the list.</param>
        /// <param name=" localDBFileName	"> local database file name</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int AddInstErrorRecords(DBInstErrorCollection instrumentErrorRecords,
                                       long length, string localDBFileName)
        {

            if (instrumentErrorRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Argument was null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrInstErrRecords = instrumentErrorRecords.ToArray();
                    // The local database file name travels with the records. Null is passed
                    // through unchecked.
                    result = remoteObject.AddInstErrorRecords(ref arrInstErrRecords, length, localDBFileName);
                }

            }

            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the commit of history and event records to
        /// the shared database.
        /// </summary>
        /// <param name=" fileName	    "> file name</param>
        /// <param name=" filePath	"> file path</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int CommitHistory(string fileName, string filePath)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The file name and path go to the service unchecked. Their meaning for the
                    // commit is defined there.
                    result = remoteObject.CommitHistory(fileName, filePath);
                }

            }

            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party.
        /// This function performs the commit of history and event records to
        /// the shared database.
        /// </summary>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int CommitEvent()
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.CommitEvent();
                }

            }


            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and 3d party.
        /// This function performs the commit of history and event records to
        /// the shared database.
        /// </summary>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int CommitFileTracking()
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.CommitFileTracking();
                }

            }

            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This is used to commit the records added the individual tables.
        /// The commit call does the local write and sends a message to the database
        /// to write the records to the database.
        /// This function returns without waiting for the database.
        /// </summary>
        /// <param name=" fileName"> file name</param>
        /// <param name=" filePath"> file path</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int CommitAll(string fileName, string filePath)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Per the summary above, this returns once the local write is done and the
                    // message is sent, not when the database has stored the records. A success
                    // code does not mean the rows are queryable yet.
                    result = remoteObject.CommitAll(fileName, filePath);
                }

            }


            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function returns a delimited list of computer names that are
        /// recognized by the database.
        /// The length of the string is also returned.  This is to allow the
        /// caller to allocate a sufficiently sized buffer.
        /// </summary>
        /// <param name=" listDBComputerNames"> The database computer names list</param>
        /// <param name=" namesLength"> The length of the computer names</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int GetDBComputerNames(ref BrimerelXcaliburList listDBComputerNames,
                                      ref long namesLength)
        {
            if (listDBComputerNames == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The caller must supply a one-element list whose element index 0 is the slot
                    // the service fills. An empty list throws here.
                    Object arrNameCollection = listDBComputerNames[0];
                    // namesLength is a ref value written by the service. It is only meaningful
                    // when the returned code indicates success.
                    result = remoteObject.GetDBComputerNames(ref arrNameCollection, ref namesLength);
                    // The list is rebuilt to hold only the returned container, so any extra
                    // elements the caller put in are dropped.
                    listDBComputerNames.Clear(); listDBComputerNames.Add(arrNameCollection);
                }

            }

            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function returns a delimited list of user names that are
        /// recognized by the database.
        /// The length of the string is also returned.  This is to allow the
        /// caller to allocate a sufficiently sized buffer.
        /// </summary>
        /// <param name=" listDBUserNames"> The database user names</param>
        /// <param name=" namesLength"> The length of the user names</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int GetDBUserNames(ref BrimerelXcaliburList listDBUserNames,
                                  ref long namesLength)
        {
            if (listDBUserNames == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrNameCollection = listDBUserNames[0];
                    // Same single-slot exchange as for computer names. The list must not be empty,
                    // and it holds one element on return.
                    result = remoteObject.GetDBUserNames(ref arrNameCollection, ref namesLength);
                    listDBUserNames.Clear(); listDBUserNames.Add(arrNameCollection);
                }

            }

            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function returns a delimited list of application names that are
        /// recognized by the database.
        /// The length of the string is also returned.  This is to allow the
        /// caller to allocate a sufficiently sized buffer.
        /// </summary>
        /// <param name=" listDBApplicationNames"> The database application names</param>
        /// <param name=" namesLength"> The length of the application names</param>
        /// <returns> errorCode </returns>

        public int GetDBApplicationNames(ref BrimerelXcaliburList listDBApplicationNames,
                                         ref long namesLength)
        {
            if (listDBApplicationNames == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrNameCollection = listDBApplicationNames[0];
                    // Same single-slot exchange: index 0 goes out, and the result comes back as
                    // the sole element.
                    result = remoteObject.GetDBApplicationNames(ref arrNameCollection, ref namesLength);
                    listDBApplicationNames.Clear(); listDBApplicationNames.Add(arrNameCollection);
                }

            }


            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function returns instrument name 
        /// </summary>
        /// <param name=" listInstanceName"> The database instrument name</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int GetInstanceName(ref BrimerelXcaliburList listInstanceName)
        {
            if (listInstanceName == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;


            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // This method sends the whole list as an array, whereas the others send
                    // element 0. For example, a list with two entries goes out as a two-element
                    // array and comes back as a single element.
                    Object arrNameCollection = listInstanceName.ToArray();
                    result = remoteObject.GetInstanceName(ref arrNameCollection);
                    // After the call, the list holds one element, whatever the service returned
                    // through the ref argument.
                    listInstanceName.Clear(); listInstanceName.Add(arrNameCollection);
                }

            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of any or all records in the Daltelix
        /// history database
        /// </summary>
        /// <param name=" maxRecords"> Max number of records</param>
        /// <param name=" filterCollection	"> collection of search conditions</param>
        /// <param name=" sortConditions"> collection of sort condition</param>
        /// <param name=" dateTimeCondition"> collection of combined date time condition</param>
        /// <param name=" historyRecords"> return record set list</param>
        /// <param name=" recordsEffected	"> return number of records</param>
        /// <param name=" sqlQuery	"> return sql query</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int QueryHistoryTable(long maxRecords,
                                                             DBFilterCollection filterCollection,
                                                             SortCriteriaCollection sortConditions,
                                                             DBFilterCollection dateTimeCondition,
                                                             ref BrimerelXcaliburList historyRecords,
                                                             ref long recordsEffected,
                                                             ref string sqlQuery)
        {

            // All collections must be non-null even when no filtering or sorting is wanted.
            // Callers pass empty collections in that case.
            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || historyRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Each collection is copied to an array. The service can reassign the boxed
                    // arrays through ref without changing the caller's collections.
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    // Index 0 must exist. An empty result list throws before the query is sent.
                    Object arrHistRecords = historyRecords[0];


                    // recordsEffected and sqlQuery are written by the service. sqlQuery returns
                    // the statement it built.
                    result = remoteObject.QueryHistoryTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrHistRecords,
                                                                 ref recordsEffected, ref sqlQuery);

                    // Only the record list is written back. The filter, sort and date arrays the
                    // service may have changed are discarded.
                    historyRecords.Clear(); historyRecords.Add(arrHistRecords);
                }

            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of any or all records in the daltelix
        /// history database
        /// This is the function that is called from the outside world.
        /// </summary>
        /// <param name=" maxRecords"> Max number of records</param>
        /// <param name=" filterCollection	"> collection of search conditions</param>
        /// <param name=" sortConditions"> collection of sort condition</param>
        /// <param name=" dateTimeCondition"> collection of combined date time condition</param>
        /// <param name=" historyRecords"> return record set list</param>
        /// <param name=" recordsEffected	"> return number of records</param>
        /// <param name=" sqlQuery	"> return sql query</param>
        /// <param name=" historyDS	"> return dataset</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int QueryHistoryTable(long maxRecords,
                                                             DBFilterCollection filterCollection,
                                                             SortCriteriaCollection sortConditions,
                                                             DBFilterCollection dateTimeCondition,
                                                             ref BrimerelXcaliburList historyRecords,
                                                             ref long recordsEffected,
                                                             ref string sqlQuery,
                                                             ref DataSet historyDS,
                                                             int startIndex,
                                                             int endIndex)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || historyRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrHistRecords = historyRecords[0];

                    // The paged form also fills the caller's DataSet. startIndex and endIndex are
                    // passed through without range checks, so their valid range and order are
                    // defined by the service.
                    result = remoteObject.QueryHistoryTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrHistRecords,
                                                                 ref recordsEffected, ref sqlQuery,ref historyDS,startIndex,endIndex);
                    // The list is rebuilt with the returned container as its only element, as in
                    // the unpaged form.
                    historyRecords.Clear(); historyRecords.Add(arrHistRecords);
                }
            }

            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of any or all records in the daltelix
        /// event database
        /// This is the function that is called from the MSInstSummary.
        /// </summary>
        /// <param name=" maxRecords"> Max number of records</param>
        /// <param name=" filterCollection	"> collection of search conditions</param>
        /// <param name=" sortConditions"> collection of sort condition</param>
        /// <param name=" dateTimeCondition"> collection of combined date time condition</param>
        /// <param name=" eventRecords"> return record set list</param>
        /// <param name=" recordsEffected	"> return number of records</param>
        /// <param name=" sqlQuery	"> return query</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int QueryEventTable(long maxRecords,
                                                           DBFilterCollection filterCollection,
                                                           SortCriteriaCollection sortConditions,
                                                           DBFilterCollection dateTimeCondition,
                                                           ref BrimerelXcaliburList eventRecords,
                                                           ref long recordsEffected,
                                                           ref string sqlQuery)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || eventRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrEventRecords = eventRecords[0];

                    // This follows the same exchange as the history query, but against the event
                    // table.
                    result = remoteObject.QueryEventTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrEventRecords,
                                                                 ref recordsEffected, ref sqlQuery);

                    eventRecords.Clear(); eventRecords.Add(arrEventRecords);
                }


            }

            return result;
        }
        public int QueryEventTable(long maxRecords,
                                                           DBFilterCollection filterCollection,
                                                           SortCriteriaCollection sortConditions,
                                                           DBFilterCollection dateTimeCondition,
                                                           ref BrimerelXcaliburList eventRecords,
                                                           ref long recordsEffected,
                                                           ref string sqlQuery,
                                                           ref DataSet eventDS,
                                                           int startIndex,
                                                           int endIndex)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || eventRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrEventRecords = eventRecords[0];

                    // This is the paged event query. The DataSet comes back through ref, and the
                    // indexes are passed unchecked.
                    result = remoteObject.QueryEventTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrEventRecords,
                                                                 ref recordsEffected, ref sqlQuery,ref eventDS,startIndex,endIndex);

                    eventRecords.Clear(); eventRecords.Add(arrEventRecords);
                }


            }

            return result;
        }
        public int QueryFileTrackingTable(long maxRecords,
                                                          DBFilterCollection filterCollection,
                                                          SortCriteriaCollection sortConditions,
                                                          DBFilterCollection dateTimeCondition,
                                                          ref BrimerelXcaliburList fileTrackRecords,
                                                          ref long recordsEffected,
                                                          ref string sqlQuery)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || fileTrackRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {

                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    // The variable name says event, but this slot holds file-tracking records for
                    // this query.
                    Object arrEventRecords = fileTrackRecords[0];

                    result = remoteObject.QueryFileTrackingTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrEventRecords,
                                                                 ref recordsEffected, ref sqlQuery);

                    fileTrackRecords.Clear(); fileTrackRecords.Add(arrEventRecords);
                }

            }

            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of file tracking table
        /// </summary>
        /// <param name=" maxRecords	"> max records</param>
        /// <param name=" filterCollection	"> Filter Collection</param>
        /// <param name=" sortConditions"> sort conditions</param>
        /// <param name=" dateTimeCondition"> date time conditions</param>
        /// <param name=" fileTrackRecords"> list for collection</param>
        /// <param name=" recordsEffected"> list for collection</param>
        /// <param name=" sqlQuery"> list for collection</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int QueryFileTrackingTable(long maxRecords,
                                                    DBFilterCollection filterCollection,
                                                    SortCriteriaCollection sortConditions,
                                                    DBFilterCollection dateTimeCondition,
                                                    ref BrimerelXcaliburList fileTrackRecords,
                                                    ref long recordsEffected,
                                                    ref string sqlQuery,
                                                    ref DataSet fileTrackDS,
                                                    int startIndex,
                                                    int endIndex)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || fileTrackRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {

                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrEventRecords = fileTrackRecords[0];

                    // This is the paged file-tracking query, with the same DataSet and index
                    // handling as the other paged queries.
                    result = remoteObject.QueryFileTrackingTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrEventRecords,
                                                                 ref recordsEffected, ref sqlQuery,ref fileTrackDS,startIndex,endIndex);

                    fileTrackRecords.Clear(); fileTrackRecords.Add(arrEventRecords);
                }

            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of instrument error table
        /// </summary>
        /// <param name=" maxRecords	"> max records</param>
        /// <param name=" filterCollection	"> Filter Collection</param>
        /// <param name=" sortConditions"> sort conditions</param>
        /// <param name=" dateTimeCondition"> date time conditions</param>
        /// <param name=" fileTrackRecords"> list for collection</param>
        /// <param name=" recordsEffected"> list for collection</param>
        /// <param name=" sqlQuery"> list for collection</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int QueryInstErrorTable(long maxRecords,
                                                        DBFilterCollection filterCollection,
                                                        SortCriteriaCollection sortConditions,
                                                        DBFilterCollection dateTimeCondition,
                                                        ref BrimerelXcaliburList fileTrackRecords,
                                                        ref long recordsEffected,
                                                        ref string sqlQuery)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || fileTrackRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {
                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    // The parameter and variable names refer to file tracking and events, but this
                    // call targets the instrument error table.
                    Object arrEventRecords = fileTrackRecords[0];

                    result = remoteObject.QueryInstErrorTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrEventRecords,
                                                                 ref recordsEffected, ref sqlQuery);

                    fileTrackRecords.Clear(); fileTrackRecords.Add(arrEventRecords);
                }
            }
            return result;
        }

        public int QueryInstErrorTable(long maxRecords,
                                                        DBFilterCollection filterCollection,
                                                        SortCriteriaCollection sortConditions,
                                                        DBFilterCollection dateTimeCondition,
                                                        ref BrimerelXcaliburList fileTrackRecords,
                                                        ref long recordsEffected,
                                                        ref string sqlQuery,
                                                        ref DataSet instDS,int startIndex, int endIndex)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || fileTrackRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {
                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrEventRecords = fileTrackRecords[0];

                    // This is the paged instrument-error query. The DataSet is written by the
                    // service.
                    result = remoteObject.QueryInstErrorTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrEventRecords,
                                                                 ref recordsEffected, ref sqlQuery,ref instDS,startIndex,endIndex);

                    fileTrackRecords.Clear(); fileTrackRecords.Add(arrEventRecords);
                }
            }

            return result;
        }


        /// <summary>
        /// Note the parameter order: date-time conditions come before sort conditions here, unlike
        /// the single-table queries. Callers must match this order.
        /// </summary>
        public int QueryAllTables(long maxRecords,
                                                 DBFilterCollection filterCollection,
                                                 DBFilterCollection dateTimeCondition,
                                                 SortCriteriaCollection sortConditions,
                                                 ref BrimerelXcaliburList allRecordSet,
                                                 ref long recordsEffected)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || allRecordSet == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {

                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrAllRecordsSet = allRecordSet[0];

                    // The remote signature takes the same order, filters then date conditions then
                    // sorts, so the arrays are passed in that sequence.
                    result = remoteObject.QueryAllTables(maxRecords, ref arrFilters, ref arrDtCond,
                                                                           ref arrSorts, ref arrAllRecordsSet,
                                                                           ref recordsEffected);

                    allRecordSet.Clear(); allRecordSet.Add(arrAllRecordsSet);

                }
            }

            return result;
        }

        /// <summary>
        /// This paged form has no maxRecords and no count. The range is set only by startIndex and
        /// endIndex.
        /// </summary>
        public int QueryAllTables(DBFilterCollection filterCollection,
                                                 DBFilterCollection dateTimeCondition,
                                                 SortCriteriaCollection sortConditions,
                                                 ref BrimerelXcaliburList allRecordSet,
                                                 ref DataSet allTabDS,
                                                 int startIndex,
                                                 int endIndex)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || allRecordSet == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {


                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrAllRecordsSet = allRecordSet[0];

                    // Results come back both in the list slot and in the DataSet.
                    result = remoteObject.QueryAllTables( ref arrFilters, ref arrDtCond,
                                                                          ref arrSorts, ref arrAllRecordsSet,
                                                                           ref allTabDS, startIndex, endIndex);

                    allRecordSet.Clear(); allRecordSet.Add(arrAllRecordsSet);
                }

            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function returns a delimited list of all the filter label names.
        /// The length of the string is also returned.  This is to allow the
        /// caller to allocate a sufficiently sized buffer.
        /// </summary>
        /// <param name=" appName"> apllication name</param>
        /// <param name=" listDBApplicationLabels"> delimited list of all filter label names.</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>

        public int GetDBApplicationLabels(string appName, ref BrimerelXcaliburList listDBApplicationLabels)
        {

            if (listDBApplicationLabels == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The label container goes out from index 0 and returns as the only element of
                    // the list.
                    Object arrLabels = listDBApplicationLabels[0];
                    result = remoteObject.GetDBApplicationLabels(appName, ref arrLabels);
                    listDBApplicationLabels.Clear(); listDBApplicationLabels.Add(arrLabels);
                }

            }


            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function returns a delimited list of all the existing dataset names.
        /// The length of the string is also returned.  This is to allow the
        /// caller to allocate a sufficiently sized buffer.
        /// </summary>
        /// <param name=" maxDataSetCount"> The maximum dataset counts.</param>
        /// <param name=" listDBDataSetNames"> List of dataset names in delimited sequence</param>
        /// <returns>
        ///  eCFRErrorCode
        /// </returns>
        public int GetDBDataSetNames(ref long maxDataSetCount, ref BrimerelXcaliburList listDBDataSetNames)
        {

            if (listDBDataSetNames == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrDsNames = listDBDataSetNames[0];
                    // maxDataSetCount is a ref value that the service may change. Read it after
                    // the call, not before.
                    result = remoteObject.GetDBDataSetNames(ref maxDataSetCount, ref arrDsNames);
                    listDBDataSetNames.Clear(); listDBDataSetNames.Add(arrDsNames);
                }

            }

            return result;
        }


        /// <summary>
        /// Fills errorMessage with the service's last error. It is only reached when the remote
        /// object exists, so a failed construction yields no message.
        /// </summary>
        public int GetLastDBServiceError(ref string errorMessage)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.GetLastDBServiceError(ref errorMessage);
                }

            }

            return result;
        }


        /// <summary>
        /// This function call the remote dll and function to remove all local
        /// records and empties all queues.
        /// </summary>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int DiscardHistory()
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Per the summary above, this removes uncommitted local records. Records
                    // already committed are not affected.
                    result = remoteObject.DiscardHistory();
                }

            }


            return result;
        }



        /// <summary>
        /// This function call the remote dll and function to remove all local
        /// records and empties all queues.
        /// </summary>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int DiscardEvent()
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.DiscardEvent();
                }

            }


            return result;
        }

        public int DiscardFileTracking()
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {
                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.DiscardFileTracking();
                }
            }


            return result;
        }

        public int DiscardAll()
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Discards across all record types in one remote call.
                    result = remoteObject.DiscardAll();
                }

            }


            return result;
        }


        /// <summary>
        /// This function calculates CRC value of the given file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="crcValue">Calculated CRC value.</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int CalculateFileCRC(string fileName, ref long crcValue)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The checksum is returned through crcValue. It holds a meaningful value only
                    // when the returned code indicates success.
                    result = remoteObject.CalculateFileCRC(fileName, ref crcValue);
                }

            }


            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function gets the CRC value of given file, only for 3.0
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="crcValue">Calculated CRC value.</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>
        public int GetFileCRC(string fileName, ref long crcValue)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Separate remote entry point from CalculateFileCRC. The summary above
                    // restricts it to one file format version.
                    result = remoteObject.GetFileCRC(fileName, ref crcValue);
                }

            }

            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// </summary>
        /// <param name="parameterPath"></param>
        /// <param name="fileCrcDataSet"></param>
        /// <returns></returns>
        public int GetFileCRC(string parameterPath, ref DataSet fileCrcDataSet)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {
                if (this.IsDBServiceRunning())
                {
                    // This overload returns its results as a DataSet keyed by a parameter path
                    // rather than a single value.
                    result = remoteObject.GetFileCRC(parameterPath, ref fileCrcDataSet);
                }
            }

            return result;
        }

        public int AddDataSetName(string dataSetName)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.AddDataSetName(dataSetName);
                }

            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of any or all records in the daltelix
        /// history database
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="sortConditions"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="historyRecordCollection"></param>
        /// <param name="recordsEffected"></param>
        /// <param name="sqlQuery"></param>
        /// <returns></returns>
        public int QueryUncommittedHistoryTable(long maxRecords,
                                   DBFilterCollection filterCollection,
                                   SortCriteriaCollection sortConditions,
                                   DBFilterCollection dateTimeCondition,
                                   ref BrimerelXcaliburList historyRecordCollection,
                                   ref long recordsEffected,
                                   ref string sqlQuery)
        {

            // Unlike the committed-table queries, this also rejects a null sqlQuery. A caller must
            // pass an initialised string, even an empty one, to receive the built statement.
            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || historyRecordCollection == null || sqlQuery == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;

            if (remoteObject != null)
            {
                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrDBHistoryRecords = historyRecordCollection[0];

                    result = remoteObject.QueryUncommittedHistoryTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrDBHistoryRecords,
                                                                 ref recordsEffected, ref sqlQuery);

                    historyRecordCollection.Clear(); historyRecordCollection.Add(arrDBHistoryRecords);
                }
            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of any or all records in the daltelix
        /// event message database
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="sortConditions"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="eventRecords"></param>
        /// <param name="recordsEffected"></param>
        /// <param name="sqlQuery"></param>
        /// <returns></returns>
        public int QueryUncommittedEventTable(long maxRecords,
                                   DBFilterCollection filterCollection,
                                   SortCriteriaCollection sortConditions,
                                   DBFilterCollection dateTimeCondition,
                                   ref BrimerelXcaliburList eventRecords,
                                   ref long recordsEffected,
                                   ref string sqlQuery)
        {

            // sqlQuery must be non-null here as well, for the same reason.
            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || eventRecords == null || sqlQuery == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrDBEventRecords = eventRecords[0];

                    result = remoteObject.QueryUncommittedEventTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrDBEventRecords,
                                                                 ref recordsEffected, ref sqlQuery);

                    eventRecords.Clear(); eventRecords.Add(arrDBEventRecords);
                }

            }

            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of file tracking table
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="sortConditions"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="fileTrackRecords"></param>
        /// <param name="recordsEffected"></param>
        /// <param name="sqlQuery"></param>
        /// <returns></returns>
        public int QueryUncommittedFileTrackingTable(long maxRecords,
                                                    DBFilterCollection filterCollection,
                                                    SortCriteriaCollection sortConditions,
                                                    DBFilterCollection dateTimeCondition,
                                                    ref BrimerelXcaliburList fileTrackRecords,
                                                    ref long recordsEffected,
                                                    ref string sqlQuery)
        {

            // This check omits sqlQuery, so a null string is accepted here, unlike the history and
            // event variants.
            if (filterCollection == null || fileTrackRecords == null || sortConditions == null || dateTimeCondition == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrFileTrackRecords = fileTrackRecords[0];

                    result = remoteObject.QueryUncommittedFileTrackingTable(maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrFileTrackRecords,
                                                                 ref recordsEffected, ref sqlQuery);

                    fileTrackRecords.Clear(); fileTrackRecords.Add(arrFileTrackRecords);
                }

            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function performs the query of uncommitted records of all tables
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="sortConditions"></param>
        /// <param name="allRecordSet"></param>
        /// <param name="recordsEffected"></param>
        /// <returns></returns>
        public int QueryUncommittedAllTable(long maxRecords,
                                                 DBFilterCollection filterCollection,
                                                 DBFilterCollection dateTimeCondition,
                                                 SortCriteriaCollection sortConditions,
                                                 ref BrimerelXcaliburList allRecordSet,
                                                 ref long recordsEffected)
        {

            // The parameter order is again filters, then date conditions, then sorts, matching
            // QueryAllTables.
            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || allRecordSet == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrAllRecordsSet = allRecordSet[0];

                    result = remoteObject.QueryUncommittedAllTable(maxRecords, ref arrFilters, ref arrDtCond,
                                                                           ref arrSorts, ref arrAllRecordsSet,
                                                                           ref recordsEffected);

                    allRecordSet.Clear(); allRecordSet.Add(arrAllRecordsSet);
                }

            }

            return result;
        }



        /// <summary>
        /// This function checks for the availability of a file in 
        /// the database and returns the most recent record.
        /// </summary>
        /// <param name=" fileName"> file name</param>
        /// <param name=" path"> file path</param>
        /// <param name=" listDBLatestFileRecords"> list of latest records</param>
        /// <param name=" recordsEffected	"> records counted</param>
        /// <returns>
        /// eCFRErrorCode
        /// </returns>

        public int GetDBLatestFileRecord(string fileName, string path, ref BrimerelXcaliburList listDBLatestFileRecords, ref long recordsEffected)
        {

            if (listDBLatestFileRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrLatestFileRecords = listDBLatestFileRecords[0];
                    // Returns the most recent record for the given file name and path.
                    // recordsEffected gives the count found.
                    result = remoteObject.GetDBLatestFileRecord(fileName, path, ref arrLatestFileRecords, ref recordsEffected);

                    listDBLatestFileRecords.Clear(); listDBLatestFileRecords.Add(arrLatestFileRecords);
                }

            }


            return result;
        }



        /// <summary>
        /// This function allows to retrieve the maxRecords instances of the subject for which the corresponding CRCs were not found in the database.
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="sortConditions"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="listResults"></param>
        /// <param name="recordsEffected"></param>
        /// <returns></returns>

        public int GetFileNamePathFromFileTrackingTable(long maxRecords,
                                                    DBFilterCollection filterCollection,
                                                    SortCriteriaCollection sortConditions,
                                                    DBFilterCollection dateTimeCondition,
                                                    ref BrimerelXcaliburList listResults,
                                                    long recordsEffected)
        {

            // recordsEffected is passed by value in this method. Any count the service computes is
            // not returned to the caller.
            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || listResults == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrListResults = listResults[0];
                    // The arrays are passed by value here. Only the result slot is exchanged by
                    // ref.
                    result = remoteObject.GetFileNamePathFromFileTrackingTable(maxRecords, arrFilters, arrSorts,
                                                                     arrDtCond, ref arrListResults,
                                                                    recordsEffected);

                    listResults.Clear(); listResults.Add(arrListResults);
                }

            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function logs the system event in the database.
        /// </summary>
        /// <param name="objRecords"></param>
        /// <returns></returns>

        public int LogSystemEvent(DBEventCollection objRecords)
        {

            if (objRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrRecords = objRecords.ToArray();
                    // The system event goes through its own remote call. No commit call follows it
                    // here.
                    result = remoteObject.LogSystemEvent(ref arrRecords);
                }

            }


            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function sets the Database source.
        /// </summary>
        /// <param name="enumDBProvider"></param>
        /// <param name="dataSourceName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        /// 

        public int SetDBSource(long enumDBProvider,
                               string dataSourceName,
                               string userName,
                               string password)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The password is forwarded as given. enumDBProvider is a raw long whose
                    // values are defined by the service.
                    result = remoteObject.SetDBSource(enumDBProvider, dataSourceName, userName, password);
                }

            }
            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// Gets the currently active database and returns the string
        /// </summary>
        /// <param name="activeDatabase"></param>
        /// <returns></returns>
        public int GetActiveDatabase(ref string activeDatabase)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.GetActiveDatabase(ref activeDatabase);
                }

            }

            return result;
        }



        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This functions verifies the database being used.
        /// </summary>
        /// <param name="errorMessage"></param>
        /// <returns></returns>

        public int VerifyDatabaseIsValid(ref string errorMessage)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.VerifyDatabaseIsValid(ref errorMessage);
                }

            }

            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function queries the database to identify the IDs to
        /// a result set of history records.
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="sortConditions"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="listResults"></param>
        /// <param name="recordsEffected"></param>
        /// <param name="sqlQuery"></param>
        /// <returns></returns>

        public int QueryForPagingIDs(ref long maxRecords,
                                     DBFilterCollection filterCollection,
                                     SortCriteriaCollection sortConditions,
                                     DBFilterCollection dateTimeCondition,
                                     ref BrimerelXcaliburList listResults,
                                     ref long recordsEffected,
                                     ref string sqlQuery)
        {
            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || listResults == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {
                if (this.IsDBServiceRunning())
                {
                    Object arrFilters = filterCollection.ToArray();
                    Object arrSorts = sortConditions.ToArray();
                    Object arrDtCond = dateTimeCondition.ToArray();
                    Object arrListResults = listResults[0];
                    // maxRecords is ref in this method, so the service may adjust the limit the
                    // caller passed in.
                    result = remoteObject.QueryForPagingIDs(ref maxRecords, ref arrFilters, ref arrSorts,
                                                                 ref arrDtCond, ref arrListResults,
                                                                 ref recordsEffected, ref sqlQuery);

                    listResults.Clear(); listResults.Add(arrListResults);
                }

            }

            return result;

        }



        /// <summary>
        /// This function should be checks if the remote object has been created
        /// </summary>
        /// <returns></returns>

        public int IsDatabaseConfigured()
        {
            // This is the only remote wrapper besides RegisterAppSession with labels that skips
            // the per-call service check. It asks the remote object directly whenever it exists.
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {
                result = remoteObject.IsDatabaseConfigured();
            }

            return result;

        }


        /// <summary>
        /// This function checks if the file has been copied to the database service load folders.
        /// </summary>
        /// <param name="localDBFileName"></param>
        /// <param name="newDBFileCreated"></param>
        /// <returns></returns>
        public int SetLocalDBFile(string localDBFileName, ref int newDBFileCreated)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // newDBFileCreated is written by the service as a flag. Read it only on a
                    // success code.
                    result = remoteObject.SetLocalDBFile(localDBFileName, ref newDBFileCreated);
                }

            }

            return result;

        }


        /// <summary>
        /// This file will copy the emptyfnfg.dat file to the localdbfile.dat 
        /// </summary>
        /// <returns></returns>
        public int RemoveLocalDBFile()
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Per its summary, this method resets the local file by copying an empty
                    // template over it rather than deleting it.
                    result = remoteObject.RemoveLocalDBFile();
                }

            }

            return result;

        }



        /// <summary>
        /// This function gets the WBFileTracking records from the DB
        /// </summary>
        /// <param name="listWBFileTrackRecords"></param>
        /// <returns></returns>
        public int GetWorkbookFileTrackRecords(ref BrimerelXcaliburList listWBFileTrackRecords)
        {
            if (listWBFileTrackRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));
            }

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Single-slot exchange: index 0 must exist on entry, and it is the only
                    // element on return.
                    Object wbFileTrackRecords = listWBFileTrackRecords[0];
                    result = remoteObject.GetWorkbookFileTrackRecords(ref wbFileTrackRecords);
                    listWBFileTrackRecords.Clear(); listWBFileTrackRecords.Add(wbFileTrackRecords);
                }
            }


            return result;
        }

        public int DeleteWorkbookFileTrackingRecords(ref BrimerelXcaliburList listWBFileTrackRecords)
        {
            if (listWBFileTrackRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));
            }

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The records to delete come from index 0. The service's updated container
                    // replaces the list contents afterwards.
                    Object wbFileTrackRecords = listWBFileTrackRecords[0];
                    result = remoteObject.DeleteWorkbookFileTrackingRecords(ref wbFileTrackRecords);
                    listWBFileTrackRecords.Clear(); listWBFileTrackRecords.Add(wbFileTrackRecords);
                }
            }

            return result;
        }



        public int CalculateFileCRC2(string fileName, ref long value, ref string fileReference)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Returns both the checksum and a file reference string through ref. Both are
                    // set by the service.
                    result = remoteObject.CalculateFileCRC2(fileName, ref value, ref fileReference);
                }

            }

            return result;
        }



        public int AddFileTrackingRecordRelativePath(DBFileTrackingCollection fileTrackRecords)
        {
            if (fileTrackRecords == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrFtRecords = fileTrackRecords.ToArray();
                    // Same array-boxing pattern as AddFileTrackingRecord, but sent to the
                    // relative-path entry point.
                    result = remoteObject.AddFileTrackingRecordRelativePath(ref arrFtRecords);
                }

            }


            return result;

        }


        public int GetLocalDBFile(ref string dataFileName)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;

            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The service writes the current local database file name into dataFileName.
                    result = remoteObject.GetLocalDBFile(ref dataFileName);
                }

            }

            return result;
        }


        public int GetTaskStatus(string callerIdentity, ref int status)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The status value is written by the service for the task named by
                    // callerIdentity. Its meaning is defined there.
                    result = remoteObject.GetTaskStatus(callerIdentity, ref status);
                }

            }

            return result;
        }



        public int ConvertExistingHistoryRecords(string taskIdentifier)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The task identifier can later be passed to GetTaskStatus to follow this
                    // conversion.
                    result = remoteObject.ConvertExistingHistoryRecords(taskIdentifier);
                }

            }

            return result;


        }

        public int ConvertExistingEventRecords(string taskIdentifier)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.ConvertExistingEventRecords(taskIdentifier);
                }

            }

            return result;
        }

        public int ConvertExistingFTRecords(string taskIdentifier)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;

            if (remoteObject != null)
            {
                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.ConvertExistingFTRecords(taskIdentifier);
                }
            }

            return result;
        }

        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function has to called after creating a new workbook session
        /// </summary>
        /// <param name="computerName"></param>
        /// <param name="userName"></param>
        /// <param name="fullName"></param>
        /// <param name="appName"></param>
        /// <param name="listLabels"></param>
        /// <returns></returns>
        [Obsolete("Method is left for backward compatibility from c++ applications.")]
        public int RegisterWorkbookSession(string computerName,
                                      string userName,
                                      string fullName,
                                      string appName,
                                      ref BrimerelXcaliburList listLabels)
        {
            // Only the label list is checked. An empty list fails at index 0 below.
            if (listLabels == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "Arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;

            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // The label container goes out from index 0. After the call it is the list's
                    // only element.
                    Object arrayLabels = listLabels[0];
                    result = remoteObject.RegisterWorkbookSession(computerName,
                        userName,
                        fullName,
                        appName,
                        ref arrayLabels);

                    listLabels.Clear(); listLabels.Add(arrayLabels);
                }

            }
            return result;
        }

        public int RegisterWorkbookSession(string computerName,
                                           string userName,
                                           string fullName,
                                           string appName)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // This overload passes back no labels and returns only the service code.
                    result = remoteObject.RegisterWorkbookSession(computerName,
                        userName,
                        fullName,
                        appName);
                }

            }
            return result;
        }


        /// <summary>
        /// This function should be available for both MSDaltelix and
        /// 3d Party
        /// This function is used to pass the MSInstSummary process identifier to DaltelixDatabaseService.
        /// </summary>
        /// <param name="processIdentifier"></param>
        /// <returns></returns>
        public int SetClientProcessId(int processIdentifier)
        {
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // Forwards the calling process id to the service.
                    result = remoteObject.SetClientProcessId(processIdentifier);
                }
            }
            return result;

        }






        public int DuplicateUncommittedRecordsForNewWorkbook(String oldDBSource)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    // oldDBSource names the source whose uncommitted records are duplicated. It is
                    // passed through unchecked.
                    result = remoteObject.DuplicateUncommittedRecordsForNewWorkbook(oldDBSource);
                }
            }
            return result;
        }



        public int CopyHistoryRecordsToCurrentWorkbook(string oldDBSource)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.CopyHistoryRecordsToCurrentWorkbook(oldDBSource);
                }
            }
            return result;
        }




        public int CopyEventRecordsToCurrentWorkbook(String oldDBSource)
        {

            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    result = remoteObject.CopyEventRecordsToCurrentWorkbook(oldDBSource);
                }

            }

            return result;
        }

        public int NotUsingAlternateDatabase(ref bool flag)
        {

            // Uses a local instead of the shared result field, so this call does not overwrite
            // result for the other methods. The flag is written by the service.
            var hr = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    hr = remoteObject.NotUsingAlternateDatabase(ref flag);
                }

            }

            return hr;
        }

        #region Service Controllers

        /// <summary>
        /// Per-call guard used by nearly every wrapper below. If the service is not Running it
        /// starts a stopped service and waits while the status is pending. It returns true only
        /// once the status reads Running, so the wrappers call the remote object only then.
        /// </summary>
        public bool IsDBServiceRunning()
        {
            bool bReturn;
            // A new controller is created on each call, so Status reflects the state at this
            // moment. It is not a value remembered from an earlier call.
            ServiceController sController = new ServiceController(DaltelixDatabaseServiceName);

            if (sController.Status == ServiceControllerStatus.Running)
            {
                bReturn = true;
            }
            else
            {
                // Start is issued only for a stopped service. A service that fails to start or
                // stays paused yields false.
                bReturn = StartAndWait(sController);
            }
            return bReturn;
        }

        /// <summary>
        /// Static check used by the constructor before the remote object is created. If the service
        /// is running it returns true at once. If it is not running and start is true, it starts a
        /// stopped service and polls every 100 ms while the status is pending. It returns true only
        /// once the status reads Running, and false when the service stops or stays paused.
        /// </summary>
        public static bool IsServiceRunning(string serviceName, bool start)
        {
            try
            {
                ServiceController sc = new ServiceController(serviceName);
                if (sc.Status == ServiceControllerStatus.Running)
                {
                    return true;
                }
                else if (start == true)
                {
                    // StartAndWait refreshes the status on each pass, so every poll reads the
                    // current status rather than a cached one. At 100 ms per pass, a service
                    // that takes 3 seconds to come up costs about 30 polls.
                    return StartAndWait(sc);
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception from ServiceController is rethrown unchanged. Examples are an
                // unknown service name or a start that is not permitted. From the constructor it
                // propagates to whoever wrote new CFRUtility().
                throw;
            }
        }

        private static bool StartAndWait(ServiceController sc)
        {
            sc.Refresh();
            while (sc.Status == ServiceControllerStatus.StopPending)
            {
                Thread.Sleep(100);
                sc.Refresh();
            }
            if (sc.Status == ServiceControllerStatus.Stopped)
            {
                sc.Start();
                sc.Refresh();
            }
            while (sc.Status == ServiceControllerStatus.StartPending ||
                   sc.Status == ServiceControllerStatus.ContinuePending)
            {
                Thread.Sleep(100);
                sc.Refresh();
            }
            return sc.Status == ServiceControllerStatus.Running;
        }

        /// <summary>
        /// Despite its name, this method only reads the status and never issues a start. A null or
        /// empty name falls back to the database service name. It returns true only when the status
        /// is Running at the moment of the call.
        /// </summary>
        public static bool StartService(string serviceName)
        {
            if (string.IsNullOrEmpty(serviceName))
            {
                serviceName = DaltelixDatabaseServiceName;
            }

            ServiceController sc = new ServiceController(serviceName);
            return (sc.Status == ServiceControllerStatus.Running);
        }

        #endregion


        #region OBSOLETE methods

        /// <summary>
        /// This function performs the query of any or all records in the daltelix
        /// history database
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="sortConditions"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="historyRecordCollection"></param>
        /// <param name="recordsEffected"></param>
        /// <param name="sqlQuery"></param>
        /// <param name="historyDT"></param>
        /// <returns></returns>
        public int QueryUncommittedHistoryTable(long maxRecords,
                                                   DBFilterCollection filterCollection,
                                                   SortCriteriaCollection sortConditions,
                                                   DBFilterCollection dateTimeCondition,
                                                   ref BrimerelXcaliburList historyRecordCollection,
                                                   ref long recordsEffected,
                                                   ref string sqlQuery,
                                                   ref DataTable historyDT)
        {

            // This DataTable overload also requires a non-null sqlQuery.
            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || historyRecordCollection == null || sqlQuery == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrDBHistoryRecords = historyRecordCollection[0];

                    // Here the collections are passed as they are, not copied to arrays, because
                    // this remote overload takes them directly.
                    result = remoteObject.QueryUncommittedHistoryTable(maxRecords, filterCollection, sortConditions,
                                                                 dateTimeCondition, ref arrDBHistoryRecords,
                                                                 ref recordsEffected, ref sqlQuery, ref historyDT);

                    historyRecordCollection.Clear(); historyRecordCollection.Add(arrDBHistoryRecords);
                }

            }

            return result;
        }


        /// <summary>
        /// This function performs the query of any or all records in the daltelix
        /// event message database
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="sortConditions"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="eventRecords"></param>
        /// <param name="recordsEffected"></param>
        /// <param name="sqlQuery"></param>
        /// <param name="eventTable"></param>
        /// <returns></returns>
        public int QueryUncommittedEventTable(long maxRecords,
                                             DBFilterCollection filterCollection,
                                             SortCriteriaCollection sortConditions,
                                             DBFilterCollection dateTimeCondition,
                                             ref BrimerelXcaliburList eventRecords,
                                             ref long recordsEffected,
                                             ref string sqlQuery,
                                             ref DataTable eventTable)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || eventRecords == null || sqlQuery == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrDBEventRecords = eventRecords[0];

                    // The event collections are passed directly as well. The DataTable is filled
                    // through ref.
                    result = remoteObject.QueryUncommittedEventTable(maxRecords, filterCollection, sortConditions,
                                                                 dateTimeCondition, ref arrDBEventRecords,
                                                                 ref recordsEffected, ref sqlQuery, ref eventTable);

                    eventRecords.Clear(); eventRecords.Add(arrDBEventRecords);
                }

            }

            return result;
        }


        /// <summary>
        /// This function performs the query of uncommitted records of all tables
        /// </summary>
        /// <param name="maxRecords"></param>
        /// <param name="filterCollection"></param>
        /// <param name="dateTimeCondition"></param>
        /// <param name="sortConditions"></param>
        /// <param name="allRecordSet"></param>
        /// <param name="recordsEffected"></param>
        /// <param name="allDS"></param>
        /// <returns></returns>
        public int QueryUncommittedAllTable(long maxRecords,
                                                 DBFilterCollection filterCollection,
                                                 DBFilterCollection dateTimeCondition,
                                                 SortCriteriaCollection sortConditions,
                                                 ref BrimerelXcaliburList allRecordSet,
                                                 ref long recordsEffected,
                                                 ref DataSet allDS)
        {

            if (filterCollection == null || sortConditions == null || dateTimeCondition == null || allRecordSet == null)
            {
                throw new ArgumentException(
                        Convert.ToString(
                            "One or more arguments are null",
                            CultureInfo.CurrentUICulture));

            }
            result = (int)eCFRErrorCode.eUnexpectedError;
            if (remoteObject != null)
            {

                if (this.IsDBServiceRunning())
                {
                    Object arrAllRecordsSet = allRecordSet[0];


                    // Again the order is filters, then date conditions, then sorts. The DataSet is
                    // filled by the service.
                    result = remoteObject.QueryUncommittedAllTable(maxRecords, filterCollection, dateTimeCondition,
                                                                           sortConditions, ref arrAllRecordsSet,
                                                                           ref recordsEffected, ref allDS);
                    allRecordSet.Clear(); allRecordSet.Add(arrAllRecordsSet);
                }

            }

            return result;
        }

        /// <summary>
        /// Needs neither the service nor the remote object. It reports only whether the registry
        /// key exposed by CommonUtils.OpenDataBaseKey is present.
        /// </summary>
        public bool IsConfigured()
        {
            // To support backward compatibility, check if the registry is configured.
            if (CommonUtils.OpenDataBaseKey == null)
            {
                return false;
            }
            return true;

        }

        #endregion Methods

    }
}
