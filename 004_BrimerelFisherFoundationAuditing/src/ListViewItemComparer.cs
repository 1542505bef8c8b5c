using System;
using System.Windows.Forms;
using System.Collections;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    class ListViewItemComparer : IComparer
    {
        /// <summary>
        /// Zero-based sub-item index. Every item compared must have a sub-item at this index, or
        /// SubItems throws.
        /// </summary>
        private int col;

        /// <summary>
        /// Constructor taking the column to compare
        /// </summary>
        public ListViewItemComparer(int column)
        {
            col = column;
        }

        /// <summary>
        /// This method compares the items in the Listview
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(object x, object y)
        {
            // Culture-sensitive text comparison, so numeric columns sort as text, e.g. "10" before
            // "9".
            return String.Compare(((ListViewItem)x).SubItems[col].Text,
                                ((ListViewItem)y).SubItems[col].Text);
        }
    }
}
