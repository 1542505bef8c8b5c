/*
 * Defines a file item with a name and a path, and a list of such items that implements the generic
 * IList by passing every call to an untyped ArrayList. Items are cast back to the item type on
 * read, and the generic and non-generic enumerators both walk the same backing list.
 */
using System;
using System.Collections;

using BrimerelFisher.Foundation.Auditing.SimpleRemoteDataObjects;
using BrimerelFisher.Foundation.IHelpInfo;
using System.Collections.Generic;

namespace BrimerelFisher.Foundation.Auditing.RemoteObjectLayer
{
    public class XcaliburFile
    {
        private string fileName;
        public string FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
            }
        }
        private string filePath;
        public string FilePath
        {
            get
            {
                return this.filePath;
            }
            set
            {
                this.filePath = value;
            }
        }
    }
    
    public class XcaliburFileArrayCollection : IList<XcaliburFile>
    {
        private ArrayList fileArray = new ArrayList();

        #region IList<XcaliburFile> Members

        public int IndexOf(XcaliburFile item)
        {
            // ArrayList searches with Equals, which is reference equality here because the item
            // class does not override it, so an item with the same name and path is not found.
            return fileArray.IndexOf(item);
        }

        public void Insert(int index, XcaliburFile item)
        {
            fileArray.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            fileArray.RemoveAt(index);
        }

        public XcaliburFile this[int index]
        {
            get
            {
                // The cast holds because items enter the list only through the typed members.
                return (XcaliburFile)fileArray[index];
            }
            set
            {
                fileArray[index] = value;
            }
        }

        #endregion

        #region ICollection<XcaliburFile> Members

        public void Add(XcaliburFile item)
        {
            fileArray.Add(item);
        }

        public void Clear()
        {
            fileArray.Clear();
        }

        public bool Contains(XcaliburFile item)
        {
            return fileArray.Contains(item);
        }

        public void CopyTo(XcaliburFile[] array, int arrayIndex)
        {
            // Throws if the target array is too small for every item from arrayIndex onward.
            fileArray.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return fileArray.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Contains and then Remove search the list twice, and only the first matching reference is
        /// removed.
        /// </summary>
        public bool Remove(XcaliburFile item)
        {
            if (fileArray.Contains(item))
            {
                fileArray.Remove(item);
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerable<XcaliburFile> Members

        public IEnumerator<XcaliburFile> GetEnumerator()
        {
            foreach (XcaliburFile file in fileArray)
                yield return file;
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return fileArray.GetEnumerator();
        }

        #endregion
    }
}
