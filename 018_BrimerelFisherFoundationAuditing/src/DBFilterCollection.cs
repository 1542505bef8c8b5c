/*
 * Keeps DatabaseFilter items in insertion order in a private untyped ArrayList and exposes them
 * through IList<DatabaseFilter>, with each typed member forwarding to that one list or casting its
 * entries back. Duplicates and null entries are accepted, and IsReadOnly always reports false.
 */
using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
  [Serializable]
  public class DBFilterCollection : IList<DatabaseFilter>
  {
    /// <summary>
    /// A null array makes ArrayList.AddRange throw ArgumentNullException; otherwise the items are
    /// appended in array order after the existing ones.
    /// </summary>
    public void AddRange(DatabaseFilter[] itemArray)
    {

      filterArray.AddRange(itemArray);
    }


    public int IndexOf(DatabaseFilter item)
    {
      return filterArray.IndexOf(item);
    }


    public void Insert(int index, DatabaseFilter item)
    {
      filterArray.Insert(index, item);
    }


    public void RemoveAt(int index)
    {
      filterArray.RemoveAt(index);
    }


    public DatabaseFilter this[int index]
    {
      get { return (DatabaseFilter)filterArray[index]; }
      set { filterArray[index] = value; }
    }


    public void Add(DatabaseFilter item)
    {
      filterArray.Add(item);
    }


    public void Clear()
    {
      filterArray.Clear();
    }


    public bool Contains(DatabaseFilter item)
    {
      return filterArray.Contains(item);
    }


    public void CopyTo(DatabaseFilter[] array, int arrayIndex)
    {
      filterArray.CopyTo(array, arrayIndex);
    }


    public int Count
    {
      get { return filterArray.Count; }
    }


    public bool IsReadOnly
    {
      get { return false; }
    }


    public bool Remove(DatabaseFilter item)
    {
      // Membership is checked first so that true is returned only when something was removed; only
      // the first equal entry goes, so [a, b, a] becomes [b, a].
      if (filterArray.Contains(item))
      {
        filterArray.Remove(item);
        return true;
      }
      return false;
    }


    public new IEnumerator<DatabaseFilter> GetEnumerator()
    {
      foreach (DatabaseFilter entry in filterArray)
      {
        yield return entry;
      }
    }


    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return filterArray.GetEnumerator();
    }


    public DatabaseFilter[] ToArray()
    {
      // The array has exactly Count slots and holds the same references, so later changes to the
      // list do not alter it.
      DatabaseFilter[] output = new DatabaseFilter[filterArray.Count];
      int idx = 0;
      foreach (DatabaseFilter entry in filterArray)
      {
        output[idx++] = entry;
      }

      return output;
    }

    private System.Collections.ArrayList filterArray = new System.Collections.ArrayList();
  }

}
