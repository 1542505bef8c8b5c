namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// This type supports the Xcalibur infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public class XcaliburBracketGroupCollection : ICloneable, IEnumerable<XcaliburBracketGroup>
    {
        private List<XcaliburBracketGroup> m_BracketGroups;

        /// <summary>
        /// The bracket count is read once before the loop. Brackets are fetched at 0 to count-1 in
        /// order, so list position equals the native bracket index. A zero or negative count leaves
        /// the list empty, and the guard keeps the do-while from fetching bracket 0 in that case.
        /// </summary>
        unsafe private XcaliburBracketGroupCollection(CXQNFile* pXcaliburQuanFile)
        {
            m_BracketGroups = new List<XcaliburBracketGroup>();
            int index;
            int numberOfBrackets = HelpTitanRunTimeMethods.getNumberOfBrackets(pXcaliburQuanFile);
            index = 0;
            if (0 < numberOfBrackets)
            {
                do
                {
                    XcaliburBracketGroup bracketGroup;
                    bracketGroup = XcaliburBracketGroup.FromXcaliburBracketGroup(HelpTitanRunTimeMethods.getBracket(pXcaliburQuanFile, index));
                    m_BracketGroups.Add(bracketGroup);
                    ++index;
                }
                while (index < numberOfBrackets);
            }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.IndexerName("Items")]
        public XcaliburBracketGroup this[int index]
        {
            get { return m_BracketGroups[index]; }
            // Replaces the entry with no check on where it came from. Null is stored as given.
            set { m_BracketGroups[index] = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public int Count
        {
            get { return m_BracketGroups.Count; }
        }

        public virtual IEnumerator<XcaliburBracketGroup> GetEnumerator()
        {
            return m_BracketGroups.GetEnumerator();
        }

        /// <summary>
        /// The explicit IEnumerable.GetEnumerator forwards here, so an override of this method also
        /// changes non-generic enumeration.
        /// </summary>
        public virtual IEnumerator IEnumerable_GetEnumerator()
        {
            return m_BracketGroups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.IEnumerable_GetEnumerator();
        }

        public XcaliburBracketGroup Item(int index)
        {
            return m_BracketGroups[index];
        }

        /// <summary>
        /// Builds a new list of cloned bracket groups in the same order. The nested reports and
        /// results are cloned with them.
        /// </summary>
        public virtual object Clone()
        {
            XcaliburBracketGroupCollection clone;
            clone = (XcaliburBracketGroupCollection)this.MemberwiseClone();
            if (m_BracketGroups != null)
            {
                clone.m_BracketGroups = new List<XcaliburBracketGroup>();
                foreach (XcaliburBracketGroup bg in m_BracketGroups)
                {
                    clone.m_BracketGroups.Add((XcaliburBracketGroup)bg.Clone());
                }
            }
            return clone;
        }

        /// <summary>
        /// The file pointer is used only while the constructor runs.
        /// </summary>
        internal static unsafe XcaliburBracketGroupCollection FromXcaliburBracketGroupCollection(CXQNFile* pXcaliburQuanFile)
        {
            return new XcaliburBracketGroupCollection(pXcaliburQuanFile);
        }
    }
}
