using System;
using System.Collections.Generic;
using System.Text;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;

namespace BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Classes
{
    /// <summary>
    /// The conditions of one audit query, unpacked from the arrays a client passes: the column
    /// filters, the system-command filters (paging commands, whose column names the table they
    /// page: history_log_id, event, file_tracking_log_id, inst_error_log_id), the date ranges, the
    /// sort keys and the record limit.
    /// </summary>
    [Serializable]
    public class QueryConditions
    {
        private readonly DBFilterCollection m_Filters = new DBFilterCollection();
        private readonly DBFilterCollection m_SystemCmd = new DBFilterCollection();
        private readonly DBFilterCollection m_DateTime = new DBFilterCollection();
        private readonly SortCriteriaCollection m_Sort = new SortCriteriaCollection();
        private readonly long m_MaxRecords;
        private readonly bool m_Ok = true;
        private readonly int m_HResult;
        private readonly string m_ErrMsg = string.Empty;

        public QueryConditions(DBProvider provider, bool uncommitted, long maxRecords, object[] filters, object[] sort, object[] dateTime, object[] results)
        {
            m_MaxRecords = maxRecords;
            try
            {
                DBFilterCollection all = Prepared(filters);
                CFRDBServiceResources.CopyToFilterArrayFreeSafeArray(filters, ref all);
                foreach (DatabaseFilter filter in all)
                {
                    if (!string.IsNullOrEmpty(filter.SystemCmd))
                    {
                        m_SystemCmd.Add(filter);
                    }
                }
                RemoveSystemCmdFilters(ref all);
                foreach (DatabaseFilter filter in all)
                {
                    if (!string.IsNullOrEmpty(filter.DBColumn))
                    {
                        m_Filters.Add(filter);
                    }
                }
                DBFilterCollection dates = Prepared(dateTime);
                CFRDBServiceResources.CopyToDateTimeArrayFreeSafeArray(dateTime, dates);
                foreach (DatabaseFilter filter in dates)
                {
                    if (filter.IsDateFilter())
                    {
                        m_DateTime.Add(filter);
                    }
                }
                CFRDBServiceResources.CopyToSortCriteriaArrayFreeSafeArray(sort, m_Sort);
            }
            catch (Exception e) when (e is InvalidCastException || e is NullReferenceException)
            {
                m_Ok = false;
                m_HResult = CFRDBDeclarations.DatabaseServiceInvalidInput;
                m_ErrMsg = "Invalid query conditions: " + e.Message;
            }
        }

        private static DBFilterCollection Prepared(object[] items)
        {
            var collection = new DBFilterCollection();
            for (int i = 0; items != null && i < items.Length; i++)
            {
                collection.Add(new DatabaseFilter());
            }
            return collection;
        }

        public DBFilterCollection Filters { get { return m_Filters; } }
        public DBFilterCollection SystemCmd() { return m_SystemCmd; }
        public DBFilterCollection DateTime() { return m_DateTime; }
        public SortCriteriaCollection Sort() { return m_Sort; }
        public long MaxRecords() { return m_MaxRecords; }
        public bool IsOk() { return m_Ok; }
        public int HResult() { return m_HResult; }
        public string ErrMsg() { return m_ErrMsg; }

        public bool IsHistory() { return PagedTables() == CFRDBDeclarations.DatabaseHistoryId; }
        public bool IsEvent() { return PagedTables() == CFRDBDeclarations.DatabaseEvent || PagedTables() == CFRDBDeclarations.DatabaseEventId; }
        public bool IsFileTrack() { return PagedTables() == CFRDBDeclarations.DatabaseFileTrackingId; }

        /// <summary>
        /// True unless the paging commands name exactly one table.
        /// </summary>
        public bool IsAllTables() { return PagedTables() == null; }

        private string PagedTables()
        {
            var columns = new List<string>();
            foreach (DatabaseFilter filter in m_SystemCmd)
            {
                string column = (filter.DBColumn ?? string.Empty).Trim().ToLowerInvariant();
                if (!columns.Contains(column))
                {
                    columns.Add(column);
                }
            }
            return columns.Count == 1 ? columns[0] : null;
        }

        /// <summary>
        /// The sort columns, comma separated.
        /// </summary>
        public string GetSortFieldsAsCsv
        {
            get
            {
                var fields = new StringBuilder();
                foreach (SortCriteria criteria in m_Sort)
                {
                    fields.Append(fields.Length > 0 ? "," : string.Empty).Append(criteria.GetDBSortField);
                }
                return fields.ToString();
            }
        }

        /// <summary>
        /// Copies the system-command filters on the given column into target.
        /// </summary>
        public static void SplitOutSystemCmdFilters(DBFilterCollection systemCmd, string column, ref DBFilterCollection target)
        {
            foreach (DatabaseFilter filter in systemCmd)
            {
                if (string.Equals((filter.DBColumn ?? string.Empty).Trim(), column, StringComparison.OrdinalIgnoreCase))
                {
                    target.Add(filter);
                }
            }
        }

        /// <summary>
        /// Removes the system-command filters, leaving the column filters.
        /// </summary>
        public static void RemoveSystemCmdFilters(ref DBFilterCollection filters)
        {
            for (int i = filters.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(filters[i].SystemCmd))
                {
                    filters.RemoveAt(i);
                }
            }
        }
    }
}
