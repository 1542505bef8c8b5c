/*
 * Wraps a private ArrayList as an IList<Object> and forwards every operation to it. The public
 * members are virtual, and the explicit IList<Object> and ICollection<Object> members call those
 * members rather than the list. A subclass override therefore also takes effect when the object is
 * used through the generic interfaces. Items are untyped, so lookups rely on each item's own
 * Equals.
 */
using System;

using System.Collections;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
  public class DBXcaliburFileCArrayCollection : IList<Object>
	{
		#region Constructors

		/// <summary>
		/// This is the only storage, and it is assigned only here, so IsReadOnly stays false for
		/// the life of the object.
		/// </summary>
		ArrayList dbXcaliburFile=new ArrayList();

		public DBXcaliburFileCArrayCollection()
		{
		}
		
		#endregion

		#region IList Members
		public virtual int IndexOf( Object item )
		{
			// Returns -1 when no stored item is equal to the argument.
			return dbXcaliburFile.IndexOf( item );
		}

		public virtual void Insert( int index, Object item )
		{
			dbXcaliburFile.Insert( index, ( Object )item );
		}

		public virtual void RemoveAt( int index )
		{
			dbXcaliburFile.RemoveAt( index );
		}
		#endregion

		#region Indexer

		public virtual Object this[ int index ]
		{
			get{ return ( Object )dbXcaliburFile[ index ]; }
			set{ dbXcaliburFile[ index ] = value; }
		}
		#endregion

		#region ICollection Members

		public virtual void Add( Object item )
		{
			dbXcaliburFile.Add(item);
		}

		public virtual void Clear()
		{
			dbXcaliburFile.Clear();
		}

        public virtual bool Contains( Object item )
		{
			return dbXcaliburFile.Contains(item);
		}

        public virtual void CopyTo( Object[] array, int arrayIndex )
		{
			dbXcaliburFile.CopyTo(array, arrayIndex);
		}

        public virtual int Count
		{
			get { 
				return dbXcaliburFile.Count; 
			}
		}

		public virtual bool IsReadOnly
		{
			get { 
				return dbXcaliburFile.IsReadOnly; 
			}
		}

		public virtual bool Remove( Object item )
		{
			// The result reflects whether the item was present before removal. ArrayList.Remove
			// deletes only the first equal occurrence, so duplicates remain, and removing an
			// absent item does nothing.
			bool containsItem = dbXcaliburFile.Contains(item);
			dbXcaliburFile.Remove(item);
			
			return containsItem;
		}
		#endregion

		#region Array Members
		public virtual object[] ToArray()
		{
			// Returns a new object[] snapshot, so later changes to the collection do not show in
			// it.
			return dbXcaliburFile.ToArray();
		}

		public virtual void AddRange( ICollection items )
		{
			// Items are appended in the enumeration order of the given collection; a null argument
			// makes ArrayList throw ArgumentNullException.
			dbXcaliburFile.AddRange( items );
		}
		#endregion

		#region IEnumerable Members
		IEnumerator IEnumerable.GetEnumerator()
		{
			return dbXcaliburFile.GetEnumerator();
		}
		#endregion

        #region IEnumerable<Object> Members
		public IEnumerator<Object> GetEnumerator()
		{
			// The iterator body runs lazily on the first MoveNext. Enumerating the ArrayList
			// throws InvalidOperationException if the collection changes during enumeration.
			foreach( Object item in dbXcaliburFile )
				yield return item;
		}
        #endregion

        #region IList<Object> Members

        int IList<Object>.IndexOf( Object item )
        {
            return IndexOf( item );
        }

        void IList<Object>.Insert( int index, Object item )
        {
            Insert( index, item );
        }

        void IList<Object>.RemoveAt( int index )
        {
            RemoveAt( index );
        }

        Object IList<Object>.this[ int index ]
        {
            get
            {
                return this[ index ];
            }
            set
            {
                this[ index ] = value;
            }
        }

        #endregion

        #region ICollection<Object> Members

        void ICollection<Object>.Add(Object item)
        {
            Add( item );
        }

        void ICollection<Object>.Clear()
        {
            Clear();
        }

        bool ICollection<Object>.Contains( Object item )
        {
            return Contains( item );
        }

        void ICollection<Object>.CopyTo( Object[] array, int arrayIndex )
        {
            CopyTo( array, arrayIndex );
        }

        int ICollection<Object>.Count
        {
            get { return Count; }
        }

        bool ICollection<Object>.IsReadOnly
        {
            get { return IsReadOnly; }
        }

        bool ICollection<Object>.Remove( Object item )
        {
            return Remove( item );
        }

        #endregion
    }
}
