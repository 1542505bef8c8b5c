using System;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
  /// <summary>
  /// The sort criteria class that takes in fields and sorts by them.
  /// </summary>
  [Serializable]
    public class SortCriteria
    {
      /// <summary>
      /// Initializes a new instance of the <see cref="T:SortCriteria"/> class.
      /// </summary>
      public SortCriteria ()
      {
      }

      /// <summary>
      /// 'A' means ascending, 'D' descending and '*' inactive; a new instance from the
      /// parameterless constructor holds '\0', which also counts as inactive.
      /// </summary>
      private char m_chSortDirection;

      /// <summary>
      /// Gets or sets the sort direction.
      /// </summary>
      /// <value>The sort direction.</value>
      public char SortDirection
      {
        get
        {
          return m_chSortDirection;
        }
        set
        {
          m_chSortDirection = value;
        }
      }
      /// <summary>
      /// The field name as the user interface names it; it is kept apart from the database field so
      /// the two can differ.
      /// </summary>
      private string m_cstrUISortField;

      /// <summary>
      /// Gets or sets the UI sort field.
      /// </summary>
      /// <value>The sort field.</value>
      public string SortField
      {
        get
        {
          return m_cstrUISortField;
        }
        set
        {
          m_cstrUISortField = value;
        }
      }

      /// <summary>
      /// The column name used against the database; it stays null until one of the SetDBSortField
      /// methods or the property sets it.
      /// </summary>
      private string m_cstrLegalDBSortField;

      /// <summary>
      /// Gets or sets the sort field.
      /// </summary>
      /// <value>The sort field.</value>
      public string LegalDBSortField
      {
        get
        {
          return m_cstrLegalDBSortField;
        }
        set
        {
          m_cstrLegalDBSortField = value;
        }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="T:SortCriteria"/> class.
      /// </summary>
      /// <param name="parameterColumnName">Name of the parameter column.</param>
      /// <param name="parameterAscend">if set to <c>true</c> [parameter ascend].</param>
      public SortCriteria(string parameterColumnName, bool parameterAscend)
      {
        // Sets only the UI field and direction; the database field is left null until set
        // separately.
        SetUISortField(parameterColumnName, parameterAscend);
      }

      /// <summary>
      /// Sets the inactive.
      /// </summary>
      public void SetInactive()
      {
        // Any value other than 'A' or 'D' makes IsActive false; '*' is the marker used here.
        m_chSortDirection = '*';
      }

      /// <summary>
      /// Sets the ascending.
      /// </summary>
      public void SetAscending()
      {
        m_chSortDirection = 'A';
      }

      /// <summary>
      /// Sets the descending.
      /// </summary>
      public void SetDescending()
      {
        m_chSortDirection = 'D';
      }

      /// <summary>
      /// Sets the UI sort field.
      /// </summary>
      /// <param name="parameterColumnName">Name of the parameter column.</param>
      /// <param name="parameterAscend">if set to <c>true</c> [parameter ascend].</param>
      public void SetUISortField(string parameterColumnName, bool parameterAscend)
      {
        m_cstrUISortField = parameterColumnName;
        // For example, ("Time", false) stores "Time" with direction 'D'.
        m_chSortDirection = parameterAscend == true ? 'A' : 'D';
      }

      /// <summary>
      /// Sets the sort field to the UI sort field.
      /// </summary>
      public void SetDBSortFieldToUISortField()
      {
        // Copies the current UI name once; later changes to the UI field do not follow unless this
        // is called again.
        m_cstrLegalDBSortField = m_cstrUISortField;
      }

      /// <summary>
      /// Sets the sort field.
      /// </summary>
      /// <param name="parameterSetSortField">The sort field.</param>
      public void SetDBSortField(string parameterSetSortField)
      {
        m_cstrLegalDBSortField = parameterSetSortField;
      }

      /// <summary>
      /// Determines whether this instance is ascending.
      /// </summary>
      /// <returns>
      /// 	<c>true</c> if this instance is ascending; otherwise, <c>false</c>.
      /// </returns>
      public bool IsAscending()
      {
        // The comparison is case-sensitive, so a lower-case 'a' set through the property is not
        // ascending.
        return 'A' == m_chSortDirection;
      }

      /// <summary>
      /// Determines whether this instance is descending.
      /// </summary>
      /// <returns>
      /// 	<c>true</c> if this instance is descending; otherwise, <c>false</c>.
      /// </returns>
      public bool IsDescending()
      {
        return 'D' == m_chSortDirection;
      }

      /// <summary>
      /// Determines whether this instance is active.
      /// </summary>
      /// <returns>
      /// 	<c>true</c> if this instance is ascending or descending; otherwise, <c>false</c>.
      /// </returns>
      public bool IsActive()
      {
        // Every direction other than 'A' or 'D', including the default '\0', reads as inactive.
        return IsAscending() || IsDescending();
      }

      /// <summary>
      /// Gets the UI sort field.
      /// </summary>
      /// <value>The get UI sort field.</value>
      public string GetUISortField
      {
        get { return m_cstrUISortField; }
      }

      /// <summary>
      /// Gets the sort field.
      /// </summary>
      /// <value>The get sort field.</value>
      public string GetDBSortField
      {
        get { return m_cstrLegalDBSortField; }
      }

      /// <summary>
      /// Gets the sort field as string.
      /// </summary>
      /// <value>The get sort field as string.</value>
      public string GetDBSortFieldAsString
      {
        get
        {
          // Returns the same value as GetDBSortField without any formatting.
          return m_cstrLegalDBSortField;
        }
      }
    }
}
