/*
 * Builds the quantitation result for one sequence row by reading, through a native quan file
 * pointer, four component collections and the row's sample, and gives Clone a deep copy of them.
 * The constructor is private, so FromXcaliburQuanResult is the only way in.
 * XcaliburQuanResultCollection calls it once for each row index. Each component collection is
 * sized by a count query on the same file and row before it is filled. The peak-type argument
 * picks the set: -1 for Selected, 2 for Manual, 0 for Method and 1 for User.
 */
using BrimerelFisher.Foundation.IO;

namespace BrimerelFisher.Foundation.IO
{
    using System;

    /// <summary>
    /// This type supports the Xcalibur infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public partial class XcaliburQuanResult : ICloneable
    {
        internal XcaliburQuanComponentCollection m_Selected;

        internal XcaliburQuanComponentCollection m_Manual;

        internal XcaliburQuanComponentCollection m_Method;

        internal XcaliburSample m_Sample;

        internal XcaliburQuanComponentCollection m_User;

        /// <summary>
        /// Every step reads the same native file at the same row index. The count returned by each
        /// query becomes the size passed to the collection factory called right after it.
        /// </summary>
        unsafe private XcaliburQuanResult(CQuanFile* pLCQuanFile, int nSeqRowIndex)
        {
            int nQuantResultsUser;
            int nQuantResultsManual;
            int nQuantResultsMethod;
            int nQuantResultsSelected;
            // The selected set is counted without a peak type, and -1 goes to the factory in place
            // of one.
            nQuantResultsSelected = GetNumberQuanComponents(pLCQuanFile, nSeqRowIndex);
            this.m_Selected = XcaliburQuanComponentCollection.FromXcaliburQuanComponentCollection(nQuantResultsSelected, pLCQuanFile, -1, nSeqRowIndex);
            nQuantResultsManual = GetNumberQuanComponentsForPeakType(pLCQuanFile, 2, nSeqRowIndex);
            this.m_Manual = XcaliburQuanComponentCollection.FromXcaliburQuanComponentCollection(nQuantResultsManual, pLCQuanFile, 2, nSeqRowIndex);
            nQuantResultsMethod = GetNumberQuanComponentsForPeakType(pLCQuanFile, 0, nSeqRowIndex);
            this.m_Method = XcaliburQuanComponentCollection.FromXcaliburQuanComponentCollection(nQuantResultsMethod, pLCQuanFile, 0, nSeqRowIndex);
            // The sample is read for this row through getSample and wrapped by XcaliburSample's
            // own factory.
            this.m_Sample = XcaliburSample.FromXcaliburSample(HelpTitanRunTimeMethods.getSample(pLCQuanFile, nSeqRowIndex));
            nQuantResultsUser = GetNumberQuanComponentsForPeakType(pLCQuanFile, 1, nSeqRowIndex);
            this.m_User = XcaliburQuanComponentCollection.FromXcaliburQuanComponentCollection(nQuantResultsUser, pLCQuanFile, 1, nSeqRowIndex);
        }

        public XcaliburQuanComponentCollection Selected
        {
            get { return m_Selected; }
        }

        public XcaliburQuanComponentCollection Manual
        {
            get { return m_Manual; }
        }

        public XcaliburQuanComponentCollection Method
        {
            get { return m_Method; }
        }

        public XcaliburSample Sample
        {
            get { return m_Sample; }
        }

        public XcaliburQuanComponentCollection User
        {
            get { return m_User; }
        }

        public virtual object Clone()
        {
            XcaliburQuanResult clone;
            // MemberwiseClone copies only references. Each non-null member is then swapped for its
            // own Clone, so the copy shares no collection or sample with the original, while null
            // members stay null.
            clone = (XcaliburQuanResult)this.MemberwiseClone();
            XcaliburSample sample;
            XcaliburQuanComponentCollection user, manual, method, selected;
            selected = this.m_Selected;
            if (selected != null)
            {
                clone.m_Selected = (XcaliburQuanComponentCollection)selected.Clone();
            }
            manual = this.m_Manual;
            if (manual != null)
            {
                clone.m_Manual = (XcaliburQuanComponentCollection)manual.Clone();
            }
            method = this.m_Method;
            if (method != null)
            {
                clone.m_Method = (XcaliburQuanComponentCollection)method.Clone();
            }
            sample = this.m_Sample;
            if (sample != null)
            {
                clone.m_Sample = (XcaliburSample)sample.Clone();
            }
            user = this.m_User;
            if (user != null)
            {
                clone.m_User = (XcaliburQuanComponentCollection)user.Clone();
            }
            return clone;
        }

        /// <summary>
        /// XcaliburQuanResultCollection calls this with row indices 0 through rows - 1, one result
        /// per row.
        /// </summary>
        internal static unsafe XcaliburQuanResult FromXcaliburQuanResult(CQuanFile* pLCQuanFile, int nSeqRowIndex)
        {
            return new XcaliburQuanResult(pLCQuanFile, nSeqRowIndex);
        }
    }
}
