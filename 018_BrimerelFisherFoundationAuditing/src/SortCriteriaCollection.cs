/*
 * Holds SortCriteria entries in insertion order in a private ArrayList, with each
 * IList<SortCriteria> member forwarding to it. Enumeration, indexing and ToArray all follow that
 * same order.
 */
using System;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.CFRDBResources
{
  [Serializable]
  public class SortCriteriaCollection : IList<SortCriteria>
  {
    public void AddRange(SortCriteria[] itemArray)
    {

      sortArray.AddRange(itemArray);
    }


    public int IndexOf(SortCriteria item)
    {
      return sortArray.IndexOf(item);
    }


    public void Insert(int index, SortCriteria item)
    {
      sortArray.Insert(index, item);
    }


    public void RemoveAt(int index)
    {
      sortArray.RemoveAt(index);
    }


    /// <summary>
    /// The getter's cast holds because the typed setter, Add, Insert and AddRange only let
    /// SortCriteria references or null into the list.
    /// </summary>
    public SortCriteria this[int index]
    {
      get { return (SortCriteria)sortArray[index]; }
      set { sortArray[index] = value; }
    }


    public void Add(SortCriteria item)
    {
      sortArray.Add(item);
    }


    public void Clear()
    {
      sortArray.Clear();
    }


    public bool Contains(SortCriteria item)
    {
      return sortArray.Contains(item);
    }


    public void CopyTo(SortCriteria[] array, int arrayIndex)
    {
      sortArray.CopyTo(array, arrayIndex);
    }


    public int Count
    {
      get { return sortArray.Count; }
    }


    public bool IsReadOnly
    {
      get { return false; }
    }


    /// <summary>
    /// Contains and Remove each scan the list using Equals; a true result means the first matching
    /// entry was removed.
    /// </summary>
    public bool Remove(SortCriteria item)
    {
      if (sortArray.Contains(item))
      {
        sortArray.Remove(item);
        return true;
      }
      return false;
    }


    /// <summary>
    /// Yields lazily from the ArrayList, so adding or removing entries while a foreach runs makes
    /// the underlying enumerator throw InvalidOperationException.
    /// </summary>
    public new IEnumerator<SortCriteria> GetEnumerator()
    {
      foreach (SortCriteria entry in sortArray)
      {
        yield return entry;
      }
    }


    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return sortArray.GetEnumerator();
    }


    public SortCriteria[] ToArray()
    {
      SortCriteria[] output = new SortCriteria[sortArray.Count];
      int idx = 0;
      foreach (SortCriteria entry in sortArray)
      {
        output[idx++] = entry;
      }

      return output;
    }

    private System.Collections.ArrayList sortArray = new System.Collections.ArrayList();

  }
}
