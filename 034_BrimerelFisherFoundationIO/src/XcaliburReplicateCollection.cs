/*
 * Builds a managed list of replicates from a native calibration data object and exposes it as an
 * indexable, enumerable, cloneable collection. The private constructor reads each native item
 * once, at construction, so later changes on the native side are not reflected here. Instances are
 * created through the internal factory, and each element is wrapped by
 * XcaliburReplicate.FromXcaliburReplicate.
 */
namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public partial class XcaliburReplicateCollection : IEnumerable<XcaliburReplicate>, ICloneable
    {
        private List<XcaliburReplicate> m_Replicate;

        private unsafe XcaliburReplicateCollection(CCalibrationData* objectCalibrationData)
        {
            this.m_Replicate = new List<XcaliburReplicate>();
            // The native count is re-read on every pass. With a count of 3, the loop builds items
            // at positions 0, 1 and 2; with 0, the list stays empty.
            for (int i = 0; i < XcaliburReplicateCollection_get_Count(objectCalibrationData); i++)
            {
                XcaliburReplicate item = XcaliburReplicate.FromXcaliburReplicate(XcaliburReplicateCollection_get_Item(objectCalibrationData, i));
                // Inserting at i is the same as appending, because the list holds exactly i items
                // when position i is filled.
                this.m_Replicate.Insert(i, item);
            }
        }

        [IndexerName("Items")]
        public XcaliburReplicate this[int index]
        {
            get
            {
                return this.m_Replicate[index];
            }
            set
            {
                this.m_Replicate[index] = value;
            }
        }

        public int Count
        {
            get
            {
                // This count comes from the list itself, so it follows changes to the list, unlike
                // the stored count in XcaliburCalibrationCollection.
                return this.m_Replicate.Count;
            }
        }

        public virtual IEnumerator<XcaliburReplicate> GetEnumerator()
        {
            return this.m_Replicate.GetEnumerator();
        }

        public virtual IEnumerator IEnumerable_GetEnumerator()
        {
            return this.m_Replicate.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.IEnumerable_GetEnumerator();
        }

        public XcaliburReplicate Item(int index)
        {
            return this.m_Replicate[index];
        }

        public virtual object Clone()
        {
            // Each replicate is cloned into a new list, so replacing an element through the setter
            // on one collection leaves the other unchanged.
            XcaliburReplicateCollection collection = (XcaliburReplicateCollection) base.MemberwiseClone();
            if (this.m_Replicate != null)
            {
                collection.m_Replicate = new List<XcaliburReplicate>();
                foreach (XcaliburReplicate replicate in this.m_Replicate)
                {
                    collection.m_Replicate.Add((XcaliburReplicate)replicate.Clone());
                }
            }
            return collection;
        }

        internal static unsafe XcaliburReplicateCollection FromXcaliburReplicateCollection(CCalibrationData* objCalibrationData)
        {
            return new XcaliburReplicateCollection(objCalibrationData);
        }
    }
}
