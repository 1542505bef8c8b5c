using System;
using System.Collections;
using System.Collections.Generic;
using LevelCollectionList = System.Collections.Generic.List<BrimerelFisher.Foundation.IO.XcaliburCalibrationLevel>;

namespace BrimerelFisher.Foundation.IO
{
  /// <summary>
  /// Represents a collection of Quan calibration <see cref="T:BrimerelFisher.Foundation.IO.XcaliburCalibrationLevel">XcaliburCalibrationLevel</see> objects.
  /// </summary>
  public class XcaliburCalibrationLevelCollection : IEnumerable<XcaliburCalibrationLevel>, ICloneable
  {
    #region Member fields

    /// <summary>
    /// Order matters: levels are addressed by zero-based position in every accessor.
    /// </summary>
    private LevelCollectionList m_CalibrationLevel;
    #endregion

    #region Construction

    /// <summary>
    /// Private so instances come only from the internal factory, which starts them empty.
    /// </summary>
    private XcaliburCalibrationLevelCollection()
    {
      m_CalibrationLevel = new List<XcaliburCalibrationLevel>();
    }

    #endregion

    #region Public API

    /// <summary>
    /// Add a calibration level to the collection.
    /// </summary>
    /// <param name="index">The (zero-based) index that represents the position where calibration level should be added.
    /// If the index is negative, then its automatically set to 0.
    /// Specifying the index greater than the valid index range of items already stored
    /// will result in adding this to the end of collection</param>
    /// <param name="calibrationLevel">The calibrationLevel object that needs to be added.</param>
    /// <returns>
    /// Returns the calibration level that has been added.
    /// </returns>
    public XcaliburCalibrationLevel Add(int index, XcaliburCalibrationLevel calibrationLevel)
    {
      // Negative indexes are clamped to 0. An index above Count is clamped to Count,
      // so the level is appended; Count itself appends.
      index = index >= 0 ? index : 0;
      index = index <= m_CalibrationLevel.Count ? index : m_CalibrationLevel.Count;
      // Insert shifts later levels up by one. Inserting at 1 into [A,B] gives [A,new,B].
      m_CalibrationLevel.Insert(index, calibrationLevel);
      // Returns the inserted object itself, read back from the same position.
      return m_CalibrationLevel[index];
    }

    /// <summary>
    /// Gets a calibration level to the collection.
    /// </summary>
    /// <param name="index">The (zero-based) index that represents the position of calibration level to be returned.</param>
    /// <returns>
    /// Returns the requested calibration level.
    /// </returns>
    public XcaliburCalibrationLevel Item(int index)
    {
      // Unlike the range selector, a bad index throws rather than returning a default.
      return m_CalibrationLevel[index];
    }

    /// <summary>
    /// Removes a calibration level from the collection.
    /// </summary>
    /// <param name="index">The (zero-based) index that represents the position of calibration level to be removed.</param>
    public void Remove(int index)
    {
      // Removing shifts later levels down, so stored indexes become stale.
      m_CalibrationLevel.RemoveAt(index);
    }

    /// <summary>
    /// Returns a calibration level object assigned to the index provided.
    /// </summary>
    /// <param name="index">(zero-based) Index that represents the position of calibration level to be returned.</param>
    /// <returns>
    /// Returns the requested calibration level.
    /// </returns>
    public XcaliburCalibrationLevel GetAt(int index)
    {
      return m_CalibrationLevel[index];
    }

    /// <summary>
    /// Assigns the newly provided calibration level to the position specified.
    /// </summary>
    /// <param name="index">(Zero-based) Index that represents the position of calibration level to be set.</param>
    /// <param name="calibrationLevel">Calibration level object that needs to be assigned.</param>
    internal void SetAt(int index, XcaliburCalibrationLevel calibrationLevel)
    {
      // Replaces in place without changing Count; the index must already exist.
      m_CalibrationLevel[index] = calibrationLevel;
    }

    /// <summary>
    /// Gets the count of the current collection.
    /// </summary>
    /// <returns>
    /// Returns the count of existing collection.
    /// </returns>
    public int Count
    {
      get { return m_CalibrationLevel.Count; }
    }

    #endregion

    #region IEnumerable Members

    /// <summary>
    /// Returns an enumerator that can iterate through a <see cref="T:BrimerelFisher.Foundation.IO.XcaliburCalibrationLevelCollection"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="T:BrimerelFisher.Foundation.IO.XcaliburCalibrationLevelCollection"/> that can be used to iterate through the collection.
    /// </returns>
    public virtual IEnumerator<XcaliburCalibrationLevel> GetEnumerator()
    {
      return m_CalibrationLevel.GetEnumerator();
    }

    /// <summary>
    /// Gets an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>A System.Collections.IEnumerator object that can be used to iterate through the collection.</returns>
    public virtual IEnumerator IEnumerable_GetEnumerator()
    {
      return m_CalibrationLevel.GetEnumerator();
    }

    #region IEnumerable Members

    /// <summary>
    /// The non-generic enumerator goes through the virtual method, so an override there applies to
    /// both interfaces.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return IEnumerable_GetEnumerator();
    }

    #endregion

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Clones the current <see cref="T:BrimerelFisher.Foundation.IO.XcaliburCalibrationLevelCollection">XcaliburCalibrationLevelCollection</see> instance.
    /// </summary>
    /// <returns>
    /// Returns a shallow copy of the current <see cref="T:BrimerelFisher.Foundation.IO.XcaliburCalibrationLevelCollection">XcaliburCalibrationLevelCollection</see> instance.
    /// </returns>
    public virtual object Clone()
    {
      // The shallow copy would share the list, so a new list is built. Each level is cloned too,
      // so the copy is deep despite the doc text.
      XcaliburCalibrationLevelCollection cloned = (XcaliburCalibrationLevelCollection)this.MemberwiseClone();

      if (null != this.m_CalibrationLevel)
      {
        // The new list keeps the source order.
        cloned.m_CalibrationLevel = new List<XcaliburCalibrationLevel>();

        foreach (XcaliburCalibrationLevel current in this.m_CalibrationLevel)
          cloned.m_CalibrationLevel.Add((XcaliburCalibrationLevel)current.Clone());
      }

      return cloned;

    }

    #endregion

    /// <summary>
    /// The only creator; the collection is filled afterwards through Add or SetAt.
    /// </summary>
    internal static XcaliburCalibrationLevelCollection FromXcaliburCalibrationLevelCollection()
    {
      return new XcaliburCalibrationLevelCollection();
    }
  }
}
