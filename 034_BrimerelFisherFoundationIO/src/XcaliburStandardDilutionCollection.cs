using System;
using System.Collections;
using System.Collections.Generic;
using XcaliburStandardDilutionList = System.Collections.Generic.List<BrimerelFisher.Foundation.IO.XcaliburStandardDilution>;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Represents a collection of Quan standard preparation <see cref="T:BrimerelFisher.Foundation.IO.XcaliburStandardDilution">XcaliburStandardDilution</see> objects.
  /// </summary>
  public class XcaliburStandardDilutionCollection : ICloneable, IEnumerable<XcaliburStandardDilution>
  {
    #region Member fields

    /// <summary>
    /// Items are addressed by position; Add and Remove shift the indexes of later items.
    /// </summary>
    private XcaliburStandardDilutionList m_StandardDilution;
    #endregion

    #region Construction

    /// <summary>
    /// Private so instances come only from the factory, empty at first.
    /// </summary>
    private XcaliburStandardDilutionCollection()
    {
      m_StandardDilution = new XcaliburStandardDilutionList();
    }

    #endregion

    #region Public API

    /// <summary>
    /// Gets or sets a standard dilution level of the collection.
    /// </summary>
    /// <param name="index">The (zero-based) index that represents the position of standard dilution to be returned.</param>
    /// <returns>
    /// Returns the requested standard dilution level.
    /// </returns>
    [System.Runtime.CompilerServices.IndexerName("Items")]
    public XcaliburStandardDilution this[int index]
    {
      get { return m_StandardDilution[index]; }
      // The setter is public here, unlike the internal SetAt in the sibling collections. It
      // replaces only an existing index and throws otherwise.
      set { m_StandardDilution[index] = value; }
    }

    /// <summary>
    /// Gets the count of the current collection.
    /// </summary>
    /// <returns>
    /// Returns the count of existing collection.
    /// </returns>
    public int Count
    {
      get { return m_StandardDilution.Count; }
    }

    #endregion

    #region IEnumerable Members

    /// <summary>
    /// Returns an enumerator that can iterate through a <see cref="T:BrimerelFisher.Foundation.IO.XcaliburStandardDilutionCollection"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="T:BrimerelFisher.Foundation.IO.XcaliburStandardDilutionCollection"/> that can be used to iterate through the collection.
    /// </returns>
    public virtual IEnumerator<XcaliburStandardDilution> GetEnumerator()
    {
      return m_StandardDilution.GetEnumerator();
    }

    /// <summary>
    /// Gets an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator object that can be used to iterate through the collection.</returns>
    public virtual IEnumerator IEnumerable_GetEnumerator()
    {
      return m_StandardDilution.GetEnumerator();
    }

    #region IEnumerable Members

    /// <summary>
    /// The non-generic enumerator goes through the virtual method so overrides apply to both
    /// interfaces.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return IEnumerable_GetEnumerator();
    }

    #endregion

    #endregion

    /// <summary>
    /// Add a standard dilution level to the collection.
    /// </summary>
    /// <param name="index">The (zero-based) index that represents the position where standard dilution level should be added.
    /// If the index is negative, then its automatically set to 0.
    /// Specifying the index greater than the valid index range of items already stored
    /// will result in adding this to the end of collection</param>
    /// <param name="standardDilution">The standard dilution level that needs to be added.</param>
    /// <returns>
    /// Returns the standard dilution level that has been added.
    /// </returns>
    public XcaliburStandardDilution Add(int index, XcaliburStandardDilution standardDilution)
    {
      // Negative indexes clamp to 0. Indexes above Count become Count, so the level is
      // appended.
      index = index >= 0 ? index : 0;
      index = index <= m_StandardDilution.Count ? index : m_StandardDilution.Count;
      m_StandardDilution.Insert(index, standardDilution);

      // Returns the inserted item from its clamped position.
      return m_StandardDilution[index];
    }

    /// <summary>
    /// Returns a certain method level object assigned to the index provided.
    /// </summary>
    /// <param name="index">(Zero-based) Index that represents the position of the requesting level item to be returned.</param>
    /// <returns>
    /// Returns the requested item.
    /// </returns>
    public XcaliburStandardDilution Item(int index)
    {
      return m_StandardDilution[index];
    }

    /// <summary>
    /// Remove a standard level from the collection.
    /// </summary>
    /// <param name="index">(Zero based)Index that represents the position of standard dilution
    /// to be removed.</param>
    public void Remove(int index)
    {
      // A bad index throws; remaining items shift down by one.
      m_StandardDilution.RemoveAt(index);
    }

    #region ICloneable Members

    /// <summary>
    /// Clones the current <see cref="T:BrimerelFisher.Foundation.IO.XcaliburStandardDilutionCollection">XcaliburStandardDilutionCollection</see> instance.
    /// </summary>
    /// <returns>
    /// Returns a copy of the current <see cref="T:BrimerelFisher.Foundation.IO.XcaliburStandardDilutionCollection">XcaliburStandardDilutionCollection</see> instance.
    /// </returns>
    public virtual object Clone()
    {
      // Each dilution is cloned into a new list in the same order, so the clone shares nothing
      // mutable with its source.
      XcaliburStandardDilutionCollection cloned = (XcaliburStandardDilutionCollection)this.MemberwiseClone();
      
      if (null != this.m_StandardDilution)
      {
        cloned.m_StandardDilution = new XcaliburStandardDilutionList();

        for (int i = 0; i < m_StandardDilution.Count; i++)
          cloned.m_StandardDilution.Add((XcaliburStandardDilution)m_StandardDilution[i].Clone());
      }

      return cloned;
    }

    #endregion

    /// <summary>
    /// The only creator of the collection.
    /// </summary>
    internal static XcaliburStandardDilutionCollection FromXcaliburStandardDilutionCollection()
    {
      return new XcaliburStandardDilutionCollection();
    }
  }
}
