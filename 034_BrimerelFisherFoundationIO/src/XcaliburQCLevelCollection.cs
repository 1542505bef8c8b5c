using System;
using System.Collections;
using System.Collections.Generic;
using QCLevelCollectionList = System.Collections.Generic.List<BrimerelFisher.Foundation.IO.XcaliburQCLevel>;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Represents a collection of Quan QC level objects.
  /// </summary>
  public class XcaliburQCLevelCollection : IEnumerable<XcaliburQCLevel>, ICloneable
  {
    #region Member fields

    /// <summary>
    /// Position-addressed list; insert and remove shift the indexes of later items.
    /// </summary>
    private QCLevelCollectionList m_QCLevel;
    #endregion

    #region Construction

    /// <summary>
    /// Private constructor; instances start empty and come only from the factory.
    /// </summary>
    private XcaliburQCLevelCollection()
    {
      m_QCLevel = new QCLevelCollectionList();
    }

    #endregion

    #region Public API

    /// <summary>
    /// Add a QC level to the collection.
    /// </summary>
    /// <param name="index">The (zero-based) index that represents the position where QC level should be added.
    /// If the index is negative, then its automatically set to 0.
    /// Specifying the index greater than the valid index range of items already stored
    /// will result in adding this to the end of collection</param>
    /// <param name="qcLevel">The qcLevel object that needs to be added.</param>
    /// <returns>
    /// Returns the QC level that has been added.
    /// </returns>
    public XcaliburQCLevel Add(int index, XcaliburQCLevel qcLevel)
    {
      // Negative index becomes 0. An index greater than Count becomes Count, so the level is
      // appended to the end.
      index = index >= 0 ? index : 0;
      index = index <= m_QCLevel.Count ? index : m_QCLevel.Count;
      m_QCLevel.Insert(index, qcLevel);

      // Returns the item just inserted, which now sits at the clamped index.
      return m_QCLevel[index];
    }

    /// <summary>
    /// Gets a QC level to the collection.
    /// </summary>
    /// <param name="index">The (zero-based) index that represents the position of QC level to be returned.</param>
    /// <returns>
    /// Returns the requested QC level.
    /// </returns>
    public XcaliburQCLevel Item(int index)
    {
      // A bad index throws ArgumentOutOfRangeException.
      return m_QCLevel[index];
    }

    /// <summary>
    /// Removes a QC level from the collection.
    /// </summary>
    /// <param name="index">The (zero-based) index that represents the position of QC level to be removed.</param>
    public void Remove(int index)
    {
      m_QCLevel.RemoveAt(index);
    }

    /// <summary>
    /// Returns a QC level object assigned to the index provided.
    /// </summary>
    /// <param name="index">(zero-based) Index that represents the position of QC level to be returned.</param>
    /// <returns>
    /// Returns the requested QC level.
    /// </returns>
    public XcaliburQCLevel GetAt(int index)
    {
      return m_QCLevel[index];
    }

    /// <summary>
    /// Assigns the newly provided QC level to the position specified.
    /// </summary>
    /// <param name="index">(Zero-based) Index that represents the position of QC level to be set.</param>
    /// <param name="qcLevel">QC level object that needs to be assigned.</param>
    internal void SetAt(int index, XcaliburQCLevel qcLevel)
    {
      // Replaces in place; it cannot append, so the index must be below Count.
      m_QCLevel[index] = qcLevel;
    }

    /// <summary>
    /// Gets the count of the current collection.
    /// </summary>
    /// <returns>
    /// Returns the count of existing collection.
    /// </returns>
    public int Count
    {
      get { return m_QCLevel.Count; }
    }

    #endregion

    #region IEnumerable Members

    /// <summary>
    /// Returns an enumerator that can iterate through a <see cref="T:BrimerelFisher.Foundation.IO.XcaliburQCLevelCollection"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="T:BrimerelFisher.Foundation.IO.XcaliburQCLevelCollection"/> that can be used to iterate through the collection.
    /// </returns>
    public virtual IEnumerator<XcaliburQCLevel> GetEnumerator()
    {
      return m_QCLevel.GetEnumerator();
    }

    /// <summary>
    /// Gets an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator object that can be used to iterate through the collection.</returns>
    public virtual IEnumerator IEnumerable_GetEnumerator()
    {
      return m_QCLevel.GetEnumerator();
    }

    #region IEnumerable Members

    /// <summary>
    /// Routed through the virtual method so overrides cover both enumerator forms.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return IEnumerable_GetEnumerator();
    }

    #endregion

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Clones the current <see cref="T:BrimerelFisher.Foundation.IO.XcaliburQCLevelCollection">XcaliburQCLevelCollection</see> instance.
    /// </summary>
    /// <returns>
    /// Returns a shallow copy of the current <see cref="T:BrimerelFisher.Foundation.IO.XcaliburQCLevelCollection">XcaliburQCLevelCollection</see> instance.
    /// </returns>
    public virtual object Clone()
    {
      // Levels are cloned one by one into a new list, so the copy shares no list or level with its
      // source.
      XcaliburQCLevelCollection cloned = (XcaliburQCLevelCollection)this.MemberwiseClone();

      if (null != this.m_QCLevel)
      {
        cloned.m_QCLevel = new List<XcaliburQCLevel>();

        foreach (XcaliburQCLevel current in this.m_QCLevel)
          cloned.m_QCLevel.Add((XcaliburQCLevel)current.Clone());
      }

      return cloned;
    }

    #endregion

    /// <summary>
    /// The only way to construct the collection.
    /// </summary>
    internal static XcaliburQCLevelCollection FromXcaliburQCLevelsCollection()
    {
      return new XcaliburQCLevelCollection();
    }
  }
}
