namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// This type supports the Xcalibur infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public class XcaliburQuanResultCollection : ICloneable, IEnumerable<XcaliburQuanResult>
    {
        private List<XcaliburQuanResult> m_QuanResult;

        /// <summary>
        /// Loads one result per row, 0 to rows-1 in order, so a result's list position equals its
        /// sequence row index. The guard matters because a do-while would otherwise run once with
        /// row 0. Zero or negative rows leave the list empty.
        /// </summary>
        unsafe private XcaliburQuanResultCollection(int rows, CQuanFile* objectQuanFile)
        {
            m_QuanResult = new List<XcaliburQuanResult>();
            int index;
            index = 0;
            if (0 < rows)
            {
                do
                {
                    XcaliburQuanResult quanResult;
                    quanResult = XcaliburQuanResult.FromXcaliburQuanResult(objectQuanFile, index);
                    m_QuanResult.Add(quanResult);
                    ++index;
                }
                while (index < rows);
            }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public XcaliburQuanResult this[int index]
        {
            get { return m_QuanResult[index]; }
            // Replaces the entry with no check that the value belongs to that row. Null is stored
            // as given.
            set { m_QuanResult[index] = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public int Count
        {
            get { return m_QuanResult.Count; }
        }

        public virtual IEnumerator<XcaliburQuanResult> GetEnumerator()
        {
            return m_QuanResult.GetEnumerator();
        }

        /// <summary>
        /// The explicit IEnumerable.GetEnumerator forwards here, so an override of this method also
        /// changes non-generic enumeration.
        /// </summary>
        public virtual IEnumerator IEnumerable_GetEnumerator()
        {
            return m_QuanResult.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.IEnumerable_GetEnumerator();
        }

        /// <summary>
        /// Same as the indexer: an index outside 0 to Count-1 throws ArgumentOutOfRangeException.
        /// </summary>
        public XcaliburQuanResult Item(int index)
        {
            return m_QuanResult[index];
        }

        /// <summary>
        /// Builds a new list of cloned results in the same order, so the copy shares no result
        /// objects with this collection.
        /// </summary>
        public virtual object Clone()
        {
            XcaliburQuanResultCollection clone;
            clone = (XcaliburQuanResultCollection)this.MemberwiseClone();
            if (m_QuanResult != null)
            {
                clone.m_QuanResult = new List<XcaliburQuanResult>();
                foreach (XcaliburQuanResult qr in m_QuanResult)
                {
                    clone.m_QuanResult.Add((XcaliburQuanResult)qr.Clone());
                }
            }
            return clone;
        }

        internal static unsafe XcaliburQuanResultCollection FromXcaliburQuanResultCollection(int numberOfRows, CQuanFile* objectQuanFile)
        {
            return new XcaliburQuanResultCollection(numberOfRows, objectQuanFile);
        }
    }
}
