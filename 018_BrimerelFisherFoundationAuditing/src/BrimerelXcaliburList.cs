using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
  /// <summary>
  /// The IList class representing a generic list of objects.
  /// </summary>
  [Serializable]
  public class BrimerelXcaliburList : IList<object>
  {
    /// <summary>
    /// Holds any object, including null and items of mixed types.
    /// </summary>
    private System.Collections.ArrayList genericList = new System.Collections.ArrayList();

    #region IList (Overrides)
    /// <summary>
    /// Returns the index of the item in the list.
    /// </summary>
    /// <param name="item">the item to search for a match.</param>
    /// <returns>The index of the item in the list.</returns>
    public virtual int IndexOf(object item)
    {
      return genericList.IndexOf(item);
    }

    /// <summary>
    /// Inserts an item at a particular slot in the list.
    /// </summary>
    /// <param name="index">The index at which to insert the item.</param>
    /// <param name="item">The item to insert.</param>
    public virtual void Insert(int index, object item)
    {
      genericList.Insert(index, item);
    }

    /// <summary>
    /// Removes an item at a given index from the list.
    /// </summary>
    /// <param name="index">The index for the item to remove.</param>
    public virtual void RemoveAt(int index)
    {
      genericList.RemoveAt(index);
    }

    /// <summary>
    /// An indexer implementation for the class list which returns an object at
    /// a given position, or has that position as one to be set.
    /// </summary>
    public virtual object this[int index]
    {
      get { return genericList[index]; }
      set { genericList[index] = value; }
    }
    #endregion

    #region ICollection (Overrides)
    /// <summary>
    /// Adds an item to the list.
    /// </summary>
    /// <param name="item">The item to add.</param>
    public virtual void Add(object item)
    {
      genericList.Add(item);
    }

    /// <summary>
    /// Clears all items in the list.
    /// </summary>
    public virtual void Clear()
    {
      genericList.Clear();
    }

    /// <summary>
    /// Returns a boolean value for whether the list contains a particular item.
    /// </summary>
    /// <param name="item">The item to search the list for.</param>
    /// <returns>A boolean value indicating whether the item is in the list or not.</returns>
    public virtual bool Contains(object item)
    {
      return genericList.Contains(item);
    }

    /// <summary>
    /// Copies the list items to a specified index in an array.
    /// </summary>
    /// <param name="array">The array containing our list items.</param>
    /// <param name="arrayIndex">The location at which we want to copy our list item.</param>
    public virtual void CopyTo(object[] array, int arrayIndex)
    {
      genericList.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Returns the count of all items in the list.
    /// </summary>
    public virtual int Count
    {
      get { return genericList.Count; }
    }

    /// <summary>
    /// Returns a boolean value indicating whether this list is read only.
    /// </summary>
    public virtual bool IsReadOnly
    {
      // Follows the ArrayList, which is always writable when it is created like this, so this
      // reports false.
      get { return genericList.IsReadOnly; }
    }

    /// <summary>
    /// Removes an item from the list.
    /// </summary>
    /// <param name="item">The item to remove from the list.</param>
    /// <returns>A boolean value indicating whether item was in the list and has been removed.</returns>
    public virtual bool Remove(object item)
    {
      bool contained = genericList.Contains(item);
      // ArrayList.Remove removes only the first equal item and does nothing when none is found.
      genericList.Remove(item);
      return contained;
    }
    #endregion

    #region IEnumerable (Overrides)
    /// <summary>
    /// Returns this class list as an array.
    /// </summary>
    /// <returns>this class list as an array.</returns>
    public virtual object[] ToArray()
    {
      // Returns a new object array, so changing it does not change the list.
      return genericList.ToArray();
    }

    /// <summary>
    /// Adds the items of a collection to the list.
    /// </summary>
    /// <param name="items">The collection of items.</param>
    public virtual void AddRange(System.Collections.ICollection items)
    {
      // Accepts any ICollection and appends its items in the collection's enumeration order; a
      // null collection throws.
      genericList.AddRange(items);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return genericList.GetEnumerator();
    }

    /// <summary>
    /// Returns an enumerator for the BrimerelXcaliburList, much like Iterator in Java.
    /// </summary>
    /// <returns>The enumerator of the Class List.</returns>
    public new IEnumerator<object> GetEnumerator()
    {
      // Yields lazily, so changing the list while iterating makes the ArrayList enumerator throw.
      foreach (object entry in genericList)
      {
        yield return entry;
      }
    }

    #endregion

    #region IList<object> Members

    /// <summary>
    /// The explicit interface members route through the public virtual ones, so overrides in a
    /// subclass also apply when the list is used through IList&lt;object&gt; or
    /// ICollection&lt;object&gt;.
    /// </summary>
    int IList<object>.IndexOf(object item)
    {
      return IndexOf(item);
    }

    void IList<object>.Insert(int index, object item)
    {
      Insert(index, item);
    }

    void IList<object>.RemoveAt(int index)
    {
      RemoveAt(index);
    }

    object IList<object>.this[int index]
    {
      get
      {
        return this[index];
      }
      set
      {
        this[index] = value;
      }
    }

    #endregion

    #region ICollection<object> Members

    void ICollection<object>.Add(object item)
    {
      Add(item);
    }

    void ICollection<object>.Clear()
    {
      Clear();
    }

    bool ICollection<object>.Contains(object item)
    {
      return Contains(item);
    }

    void ICollection<object>.CopyTo(object[] array, int arrayIndex)
    {
      CopyTo(array, arrayIndex);
    }

    int ICollection<object>.Count
    {
      get { return Count; }
    }

    bool ICollection<object>.IsReadOnly
    {
      get { return IsReadOnly; }
    }

    /// <summary>
    /// Has the same result as the public Remove, so callers using the interface get the same
    /// true-only-if-still-present rule.
    /// </summary>
    bool ICollection<object>.Remove(object item)
    {
      return Remove(item);
    }

    #endregion
  }
}
