using System;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
  /// <summary>
  /// The database providers.
  /// </summary>
  [Serializable]
  public class CFRDBSource
  {
    private DBProvider m_eProvider;
    /// <summary>
    /// Gets or sets the database provider that is publicly exposed for this class.
    /// </summary>
    /// <value>The database provider.</value>
    public DBProvider Provider
    {
      get
      {
        return m_eProvider;
      }
      set
      {
        m_eProvider = value;
      }
    }

    private string m_sDataSource;
    /// <summary>
    /// Gets or sets the data source that is publicly exposed for this class.
    /// </summary>
    /// <value>The data source.</value>
    public string DataSource
    {
      get
      {
        return m_sDataSource;
      }
      set
      {
        m_sDataSource = value;
      }
    }

    private string m_sUserName;
    /// <summary>
    /// Gets or sets the name of the user that is publicly exposed for this class.
    /// </summary>
    /// <value>The name of the user.</value>
    public string UserName
    {
      get
      {
        return m_sUserName;
      }
      set
      {
        m_sUserName = value;
      }
    }

    private string m_sPassword;

    /// <summary>
    /// Gets or sets the password that is publicly exposed for this class.
    /// </summary>
    /// <value>The password.</value>
    public string Password
    {
      get
      {
        return m_sPassword;
      }
      set
      {
        m_sPassword = value;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CFRDBSource"/> class.
    /// </summary>
    public CFRDBSource()
    {
      m_eProvider = DBProvider.DatabaseNone;
    }

    /// <summary>
    /// Copies the object.
    /// </summary>
    /// <param name="initializeSource">The initialize source.</param>
    public void CopyObject(CFRDBSource initializeSource)
    {
      // A null source is ignored, so this instance keeps its current values instead of being
      // cleared.
      if (null != initializeSource)
      {
        // Copies field by field, so the two sources stay independent after the call; the strings
        // are shared references, but strings are immutable.
        m_eProvider = initializeSource.m_eProvider;
        m_sDataSource = initializeSource.m_sDataSource;
        m_sUserName = initializeSource.m_sUserName;
        m_sPassword = initializeSource.m_sPassword;
      }
    }

    /// <summary>
    /// Gets the DB provider.
    /// </summary>
    /// <value>The get DB provider.</value>
    public DBProvider GetDBProvider { get { return m_eProvider; } }

    /// <summary>
    /// Determines whether the source is an empty source.
    /// </summary>
    /// <returns><c>True</c> if the string pertaining to the datasoruce is empty, <c>false</c> otherwise.</returns>
    public bool IsEmptySource()
    {
      // Only the data source decides emptiness; a provider, user name or password set without a
      // data source still counts as empty.
      return string.IsNullOrEmpty(m_sDataSource);
    }

    /// <summary>
    /// Resets the values that represent the database provider, the datasource, the username and the password.
    /// </summary>
    public void Reset ()
    {
      // Returns the object to the same provider state the constructor sets, with all strings null
      // rather than empty.
      m_eProvider = DBProvider.DatabaseNone;
      m_sDataSource = null;
      m_sUserName = null;
      m_sPassword = null;
    }
  }
}
