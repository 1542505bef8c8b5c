using System;
using System.Threading;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
	/// <summary>
	/// CDatabaseFilter--Auditing filter object for post filtering Auditing database.
	/// </summary>
	/// <remarks>
	///<para> CDatabaseFilter class encapsulates a Auditing filter applied to database event and history records.</para>
	/// <para>A database filter operation will is composed with three parts:</para>
	/// <para>1) The logical operator between previous operation, this filter operation and next operation or (+) AND (+)</para>
	/// <para>2) Comparison column. One element from several. (+) NAME (+)</para>
	/// <para>3) The string of system configuration for which the event or history records reflects their changes .(+) "The string width is 1024" (+)</para>
	/// 
	/// <para> CDatabaseFilter class makes filter operations more consistent.</para>
	/// </remarks>
	[Serializable]

	public class DatabaseFilter
	{
		public DatabaseFilter() 
		{
		}
		/// <summary>
        /// <para>Initializes a new close of CDatabaseFilter using the given parameters.</para>
		/// </summary>
		/// <param name="parameterLogicalOperator">The logical operator of this filter and what's the relationship between the previous operation and this operation.</param>
        /// <param name="parameterDatabaseColumnName">The column of databse table to apply filter on.</param>
        /// <param name="parameterFilterStrings">The comparison filter strings.</param>
		public DatabaseFilter(string parameterLogicalOperator,
			string parameterDatabaseColumnName, 
			string parameterFilterStrings)
		{
			m_cstrLogicalOperator = parameterLogicalOperator;
			m_cstrDBColumn = parameterDatabaseColumnName;
			m_cstrFilterValue = parameterFilterStrings;
		}

		/// <summary>
        /// <para>Initializes a new instance of the CDatabaseFilter using the given parameters.</para>.
		/// </summary>
		/// <param name="parameterLogicalOperator">The logical operator of this filter and what's the relationship between the previous operation and this operation.</param>
		/// <param name="parameterDatabaseColumnName">The column of databse table to apply filter on.</param>
        /// <param name="parameterFilterStrings">The comparison filter strings.</param>
		/// <param name="parameterComparisonOperator">The comparison operator of this filter between the database item and filter strings.</param>
		public DatabaseFilter(string			 parameterLogicalOperator,
			string			 parameterDatabaseColumnName, 
			string			 parameterFilterStrings, 
			string			 parameterComparisonOperator)

		{
			m_cstrLogicalOperator = parameterLogicalOperator;
			m_cstrDBColumn = parameterDatabaseColumnName;
			m_cstrFilterValue = parameterFilterStrings;
			m_cstrComparisionOperator = parameterComparisonOperator;
		}

		/// <summary>
        /// Initializes a new instance of the CDatabaseFilter using the given parameters.
		/// </summary>
		/// <param name="parameterLogicalOperator">The logical operator of this filter and what's the relationship between the previous operation and this operation.</param>
		/// <param name="parameterDatabaseColumnName">The column of databse table to apply filter on.</param>
        /// <param name="parameterFilterStrings">The comparison filter strings.</param>
		/// <param name="parameterComparisonOperator">The comparison operator of this filter between the database item and filter strings.</param>
		/// <param name="parameterSystemCmd">The system command for which the event or history records reflects their changes.</param>
		public DatabaseFilter(string			 parameterLogicalOperator,
			string			 parameterDatabaseColumnName, 
			string			 parameterFilterStrings, 
			string			 parameterComparisonOperator,
			string			 parameterSystemCmd)
		{
			m_cstrLogicalOperator = parameterLogicalOperator;
			m_cstrDBColumn = parameterDatabaseColumnName;
			m_cstrFilterValue = parameterFilterStrings;
			m_cstrComparisionOperator = parameterComparisonOperator;
			m_cstrSystemCmd = parameterSystemCmd;
		}

		/// <summary>
        /// Initializes a new instance of the CDatabaseFilter using the given parameters.
		/// </summary>
        /// <param name="parameterDatabaseColumnName">The column of databse table to apply filter on.</param>
        /// <param name="fromDateTime">The beginning of time frame for comparison.</param>
        /// <param name="toDateTime">The ending of time frame for comparison</param>
        public DatabaseFilter(string parameterDatabaseColumnName, DateTime fromDateTime, DateTime toDateTime)
        {
            // The date constructor stores " BETWEEN " with surrounding spaces as the logical
            // operator and leaves the filter value null, so code that reads FilterValue on a date
            // filter gets null, not an empty string.
            m_cstrLogicalOperator = " BETWEEN ";
            m_cstrDBColumn = parameterDatabaseColumnName;
            m_FromDateTime = fromDateTime;
            m_ToDateTime = toDateTime;
            // This flag alone decides which branch ComposeFilterString takes and which copy
            // methods produce output; the other constructors never set it, so they always build
            // non-date filters.
            m_bDateTimeFilter = true;
            m_cstrFilterValue = null;
        }
        /// <summary>
        /// The strings for both are private static data member hold empty-string values.
        /// </summary>
		private static string cstrEmptystring = string.Empty;

		private string m_cstrLogicalOperator = string.Empty;
		private string m_cstrDBColumn = string.Empty;

		#region Property accessors

		/// <summary>
        /// Gets or sets the logicalOperator value used, for example =.
		/// </summary>
		public string LogicalOperator { 
            get {return m_cstrLogicalOperator;} 
            set {m_cstrLogicalOperator = value;} 
        }
		/// <summary>
        /// Gets or sets the filterValue for which the Event or History records reflects their changes.
		/// </summary>
		public string FilterValue { 
            get {return m_cstrFilterValue;} 
            set {m_cstrFilterValue = value;} 
        }
		/// <summary>
		///  Gets or sets the reviewStatusComparisionOperator.
		/// </summary>
		public string ComparisonOperator { 
            get {return m_cstrComparisionOperator;} 
            set {m_cstrComparisionOperator = value;} 
        }
		/// <summary>
		/// Gets or sets the systemCmd.
		/// </summary>
		public string SystemCmd { 
            get {return m_cstrSystemCmd;} 
            set {m_cstrSystemCmd = value;} 
        }
		/// <summary>
		/// Gets or sets the databaseColumn.
		/// </summary>
		public string DBColumn { 
            get {return m_cstrDBColumn;} 
            set {m_cstrDBColumn = value;} 
        }
        public bool IsDateFilter()
        {
            return m_bDateTimeFilter;
        }

        public bool IsNonDateFilter()
        {
            return !IsDateFilter();
        }
		#endregion


		/// <param name="filterString">The filter string.</param>

		public string ComposeFilterString(ref string filterString)
		{

			// Date filters always start with "AND" regardless of LogicalOperator. For a range from
			// 2 March 2021 14:05:09 to 3 March 2021 08:00:00 the result is "AND From 03/02/2021
			// @14:05:09 To 03/03/2021 @08:00:00".
			if (m_bDateTimeFilter )
			{
                filterString = "AND From ";
                // The explicit format fixes field order as month/day/year, but the current thread
                // culture still supplies the date separator, so the text can differ between
                // machines.
                filterString += this.m_FromDateTime.ToString("MM/dd/yyyy",Thread.CurrentThread.CurrentCulture);
                filterString += " @";
                filterString += this.m_FromDateTime.ToString("HH:mm:ss",Thread.CurrentThread.CurrentCulture);
                filterString += " To ";
                filterString += m_ToDateTime.ToString("MM/dd/yyyy", Thread.CurrentThread.CurrentCulture);
                filterString += " @";
                filterString += m_ToDateTime.ToString("HH:mm:ss", Thread.CurrentThread.CurrentCulture);
			}

			else
			{
				// A null operator, column or value is appended as empty text, so the output still
				// contains the EQUALS keyword and quotes, for example "AND NAME EQUALS \"x\"".
				filterString = LogicalOperator;
				filterString += " ";
				filterString += DBColumn;
				filterString += " EQUALS \"";
				filterString += FilterValue;
                filterString += "\"";
			}
			// The result is returned and also written to the ref argument; both hold the same
			// string.
			return filterString;

		}
        
        /// <summary>
        /// This method converts the NonDateFilter to safe array format, 
        /// </summary>
        /// <param name="stringObject">path elements</param>
        /// <returns>NumberOfNonDateTimeVariantsPerFilter = 5.</returns>
        public int CopyStringToSafeArray(ref object[] stringObject)
        {
            int r = 0;
            // Date filters leave the array untouched and return 0, so callers can tell from the
            // count whether anything was written.
            if (IsNonDateFilter())
            {
                stringObject = new object[]
        {
            this.LogicalOperator,
            DBColumn,
            FilterValue,
            ComparisonOperator,
            SystemCmd
        };
                // The returned count matches the five elements placed in the array, in the order
                // operator, column, value, comparison, command.
                r = GetNumberOfNonDateTimeVariantsPerFilter;
            }
            return r;
        }
/// <summary>
/// transform a variant array from database to a CDatabaseFilter object. 
/// </summary>
/// <param name="stringObject">object path elements</param>
/// <returns>5 elements were converted to a filter object </returns>
		public int CopyStringFromSafeArray(object[] stringObject)
		{
            int n = 0;
            if (stringObject != null && stringObject.Length > 0)
            {


                // Element zero has to be a DatabaseFilter; any other object throws
                // InvalidCastException. Only the first element is read, and the date fields and
                // date flag are left unchanged.
                DatabaseFilter p = (DatabaseFilter)stringObject[0];
                this.LogicalOperator = p.LogicalOperator;
                this.DBColumn = p.DBColumn;
                this.FilterValue = p.FilterValue;
                this.ComparisonOperator = p.ComparisonOperator;
                this.SystemCmd = p.SystemCmd;
                n = GetNumberOfNonDateTimeVariantsPerFilter;
            }

		    return n;
		}

/// <summary>
/// This internal method transforms a filter time-frame into consecutive variant elements.
/// </summary>
/// <param name="variantArray">object array to receive filter starting time.</param>
/// <returns>3 filter elements</returns>
        public int CopyBeginDateTimeToSafeArray(ref object[] variantArray)
        {
            int n = 0;
            // The begin and end arrays each hold three elements. The end array leaves operator and
            // column empty so that only the first of the pair carries them.
            if (IsDateFilter())
            {
                variantArray = new object[]
        {
            this.LogicalOperator,
            DBColumn,
            m_FromDateTime
        };
                n = GetNumberOfDateTimeVariantsPerFilter;
            }
            return n;
        }

/// <summary>
/// This internal method transform a filter time-frame into consecutive variant elements.
/// </summary>
/// <param name="variantArray">object array to receive filter ending time.</param>
/// <returns>3 filter elements</returns>
public int CopyEndDateTimeToSafeArray(ref object[] variantArray)
        {
            int n = 0;
    if (IsDateFilter())
    {
        variantArray = new object[]
        {
            cstrEmptystring,
            cstrEmptystring,
            m_ToDateTime
        };
        n = GetNumberOfDateTimeVariantsPerFilter;
    }
            
    return n;
}

        public int CopyDateTimeFromSafeArray(object[] variantArray)
        {
            // The flag is set before the null check, so even a null array turns this object into a
            // date filter and still reports three elements.
            m_bDateTimeFilter = true;
            DatabaseFilter p;
            if (variantArray != null)
            {
                // Element zero has to be a DatabaseFilter, otherwise the cast throws
                // InvalidCastException.
                p = (DatabaseFilter)variantArray[0];
                LogicalOperator = p.LogicalOperator;
                DBColumn = p.DBColumn;
                FilterValue = p.FilterValue;
                FromDateTime = p.FromDateTime;
                ToDateTime = p.ToDateTime;
            }
            return GetNumberOfDateTimeVariantsPerFilter;
        }
		private string m_cstrFilterValue = string.Empty;
		private string m_cstrComparisionOperator = string.Empty;
		private string m_cstrSystemCmd = string.Empty;

		private  bool m_bDateTimeFilter=false;

        public static int GetNumberOfNonDateTimeVariantsPerFilter
		{
            get { return 5; }
		}
        public static int GetNumberOfDateTimeVariantsPerFilter
        {
            get { return 3; }
        }

		private DateTime m_FromDateTime;
		private DateTime m_ToDateTime;
        public DateTime FromDateTime
        {
            get { return m_FromDateTime; }
            set { m_FromDateTime = value; }
        }
        public DateTime ToDateTime
        {
            get { return m_ToDateTime; }
            set { m_ToDateTime = value; }
        }
	}
}
