using System;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    #region Enum EnumColumnType
    /// <summary>
    /// The kinds of values that can be stored in the columns of the audit trail tables.
    /// </summary>
    public enum EnumColumnType
    {
        /// <summary>
        /// Returned by LookupColumnType when a name matches no entry, so callers can tell an
        /// unknown column apart from a string column, whose value is zero.
        /// </summary>
        NoneColumnType = -1,
        StringColumnType = 0,
        IntegerColumnType = 1,
        LongColumnType = 2,
        DateTimeColumnType = 3
    }
    #endregion

    #region Class ColumnType
    /// <summary>
    /// A dictionary of all the tables columns and how the values are to be stored when being inserted into the database
    /// by the method FormattedDatabaseString which converts a value of the approptiate type to a string that can be inserted into
    /// the database.
    /// </summary>
    public class ColumnType
    {
        /// <summary>
        /// The name must match the database column, although LookupColumnType compares it without
        /// regard to case.
        /// </summary>
        private string m_sColumnName;  // these describe the column exactly as defined in the database tables
        private EnumColumnType m_eType;
        /// <summary>
        /// Each entry pairs a column name with its value type. The numbered comments only count
        /// positions; lookup is by name, so reordering entries changes nothing. If a name appears
        /// twice, the first entry wins.
        /// </summary>
        static readonly ColumnType[] ColumnLookupTable = new ColumnType[]
                                                      {
                /* 0 */         new ColumnType("computer_name", EnumColumnType.StringColumnType),
                /* 1 */         new ColumnType("user_name", EnumColumnType.StringColumnType),
                /* 2 */         new ColumnType("full_name", EnumColumnType.StringColumnType),
                /* 3 */         new ColumnType("application_name", EnumColumnType.StringColumnType),
                /* 4 */         new ColumnType("dataset_name", EnumColumnType.StringColumnType),
                /* 5 */         new ColumnType("file_name", EnumColumnType.StringColumnType),
                /* 6 */         new ColumnType("path", EnumColumnType.StringColumnType),
                /* 7 */         new ColumnType("instance_name", EnumColumnType.StringColumnType),
                /* 8 */         new ColumnType("Response", EnumColumnType.StringColumnType),
                /* 9 */         new ColumnType("comments", EnumColumnType.StringColumnType),
                /* 10 */        new ColumnType("event", EnumColumnType.StringColumnType),
                /* 11 */        new ColumnType("change_type", EnumColumnType.StringColumnType),
                /* 12 */        new ColumnType("item_changed", EnumColumnType.StringColumnType),
                /* 13 */        new ColumnType("old_row", EnumColumnType.StringColumnType),
                /* 14 */        new ColumnType("new_row", EnumColumnType.StringColumnType),
                /* 15 */        new ColumnType("old_value", EnumColumnType.StringColumnType),
                /* 16 */        new ColumnType("new_value", EnumColumnType.StringColumnType),
                /* 17 */        new ColumnType("user_data_1", EnumColumnType.StringColumnType),
                /* 18 */        new ColumnType("user_data_2", EnumColumnType.StringColumnType),
                /* 19 */        new ColumnType("user_data_3", EnumColumnType.StringColumnType),
                /* 20 */        new ColumnType("user_data_4", EnumColumnType.StringColumnType),
                /* 21 */        new ColumnType("user_data_5", EnumColumnType.StringColumnType),
                /* 22 */        new ColumnType("crc", EnumColumnType.LongColumnType),
                /* 23 */        new ColumnType("file_status", EnumColumnType.LongColumnType),
                /* 24 */        new ColumnType("date_time", EnumColumnType.DateTimeColumnType),
                /* 25 */        new ColumnType("history_log_id", EnumColumnType.LongColumnType),
                /* 26 */        new ColumnType("event_log_id", EnumColumnType.LongColumnType),
                /* 27 */        new ColumnType("file_tracking_log_id", EnumColumnType.LongColumnType),
                /* 28 */        new ColumnType("computer_info_id", EnumColumnType.LongColumnType),
                /* 29 */        new ColumnType("user_info_id", EnumColumnType.LongColumnType),
                /* 30 */        new ColumnType("application_type_id", EnumColumnType.LongColumnType),
                /* 31 */        new ColumnType("dataset_identifier_id", EnumColumnType.LongColumnType),
                /* 32 */        new ColumnType("file_id", EnumColumnType.LongColumnType),
                /* 33 */        new ColumnType("Inst_Error_code", EnumColumnType.LongColumnType),
                /* 34 */        new ColumnType("Inst_Error_Severity", EnumColumnType.LongColumnType),
                /* 35 */        new ColumnType("Inst_Error_String", EnumColumnType.StringColumnType),
                /* 36 */        new ColumnType("Acquire_Mode", EnumColumnType.LongColumnType),
                /* 37 */        new ColumnType("Time_Offset", EnumColumnType.LongColumnType)
                                                      };

        /// <summary>
        /// Set once from the table's length, so adding an entry widens the lookup loop with no
        /// other change. Here the table holds 38 entries, indexes 0 to 37.
        /// </summary>
        static readonly int cnTotNumQuerytableColumns = ColumnLookupTable.Length;

        /// <summary>
        /// Performs no validation, so a null or misspelled name is stored as it stands and will
        /// simply never match in LookupColumnType.
        /// </summary>
        public ColumnType(string columnName, EnumColumnType enumeratorColumnType)
        {
            m_sColumnName = columnName;
            m_eType = enumeratorColumnType;
        }

        /// <summary>
        /// Get the enumerator that tells us the type of data in the column.
        /// </summary>
        /// <param name="columnName">The name of the column in the audit trail database.</param>
        /// <returns>The enumerator that describes the column type.</returns>
        public static EnumColumnType LookupColumnType(string columnName)
        {
            for (int index = 0; index < cnTotNumQuerytableColumns; index++)
            {
                // A case-insensitive compare, so "response" and "Response" both match entry 8. A
                // null columnName matches no entry, because a null string compares as less than
                // any entry name.
                if (string.Compare(ColumnLookupTable[index].m_sColumnName, columnName, true) == 0)
                {
                    return ColumnLookupTable[index].m_eType;
                }
            }
            // Reached for null, empty or unknown names. Callers must handle NoneColumnType rather
            // than assume the column holds strings.
            return EnumColumnType.NoneColumnType;
        }

    }
    #endregion
}
