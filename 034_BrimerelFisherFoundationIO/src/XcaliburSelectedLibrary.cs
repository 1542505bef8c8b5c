using System;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Immutable wrapper around one library name, created through the internal factory.
  /// </summary>
  public class XcaliburSelectedLibrary : ICloneable
  {
    #region Member fields

    private string m_LibraryName;
    #endregion

    #region Construction

    private XcaliburSelectedLibrary(string libraryname)
    {
      // Stored as given; null is not rejected.
      m_LibraryName = libraryname;
    }

    #endregion

    #region Public API

    /// <summary>
    /// Gets the selected library.
    /// </summary>
    public string LibraryName
    {
      get { return m_LibraryName; }
    }

    #endregion

    internal static XcaliburSelectedLibrary FromXcaliburSelectedLibrary(string libraryname)
    {
      return new XcaliburSelectedLibrary(libraryname);
    }

    #region ICloneable Members

    /// <summary>
    /// Clones the selected library object.
    /// </summary>
    /// <returns>
    ///     <para>
    /// A copy of the object.
    /// </para>
    /// </returns>
    public virtual object Clone()
    {
      // A shallow copy suffices since the only field is an immutable string.
      return (XcaliburSelectedLibrary)this.MemberwiseClone();
    }

    #endregion
  }
}
