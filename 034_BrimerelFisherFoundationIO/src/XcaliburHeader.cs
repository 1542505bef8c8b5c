using System;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Represents the Xcalibur header.
  /// </summary>
  public partial class XcaliburHeader : ICloneable
  {
    #region Member fields

    /// <summary>
    /// Filled by the constructor in the other part of this class from a native CHeader.
    /// </summary>
    internal DateTime m_ChangedDateTime;
    internal string m_ChangedId;
    internal string m_ChangedLogOn;
    internal DateTime m_CreatedDateTime;
    internal string m_CreatedId;
    internal string m_CreatedLogOn;
    internal string m_Description;
    internal int m_Revision;
    internal int m_TimesCalibrated;
    internal int m_TimesEdited;
    #endregion

    #region Public API

    /// <summary>
    /// Gets the date and time when the method was last changed.
    /// </summary>
    public DateTime ChangedDateTime
    {
      get { return m_ChangedDateTime; }
    }

    /// <summary>
    /// Gets the name of the user who logged on when the method was last changed.
    /// </summary>
    public string ChangedId
    {
      get { return m_ChangedId; }
    }

    /// <summary>
    /// Gets the logon name of the account under which the software was running when the method was last changed.
    /// </summary>
    public string ChangedLogOn
    {
      get { return m_ChangedLogOn; }
    }

    /// <summary>
    /// Gets the date and time when the method was created.
    /// </summary>
    public DateTime CreatedDateTime
    {
      get { return m_CreatedDateTime; }
    }

    /// <summary>
    /// Gets the name of the user who logged on when the method was created.
    /// </summary>
    public string CreatedId
    {
      get { return m_CreatedId; }
    }

    /// <summary>
    /// Gets the logon name of the account under which the software was running when the method was created.
    /// </summary>
    public string CreatedLogOn
    {
      get { return m_CreatedLogOn; }
    }

    /// <summary>
    /// Gets a user-defined description of the Xcalibur method.
    /// </summary>
    public string Description
    {
      get { return m_Description; }
    }

    /// <summary>
    /// Gets the revision number of the Xcalibur method.
    /// </summary>
    public int Revision
    {
      get { return m_Revision; }
    }

    /// <summary>
    /// Gets the number of times the Xcalibur method has been calibrated since it was created.
    /// </summary>
    public int TimesCalibrated
    {
      get { return m_TimesCalibrated; }
    }

    /// <summary>
    /// Gets the number of times the Xcalibur method has been edited since it was created.
    /// </summary>
    public int TimesEdited
    {
      get { return m_TimesEdited; }
    }

    #endregion

    /// <summary>
    /// The header pointer is read during construction only.
    /// </summary>
    internal static unsafe XcaliburHeader FromXcaliburHeader(CHeader* header)
    {
      return new XcaliburHeader(header);
    }

    /// <summary>
    /// Increment the TimesCalibrated count by one
    /// </summary>
    public void IncrementTimesCalibrated()
    {
      // These counters change only this managed copy; nothing shown writes them back to native
      // data. Unchecked arithmetic wraps at int.MaxValue.
      m_TimesCalibrated++;
    }

    /// <summary>
    /// Increment the TimesEdited count by one
    /// </summary>
    public void IncrementTimesEdited()
    {
      // The same rules apply as for TimesCalibrated; a clone taken earlier keeps its old count.
      m_TimesEdited++;
    }

    #region ICloneable Members
    /// <summary>
    /// Clones the Header object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // A shallow copy is enough: DateTime and int are values, and the strings are immutable.
      return (XcaliburHeader)this.MemberwiseClone();
    }

    #endregion
  }
}
