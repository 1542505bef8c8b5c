using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security;
using Microsoft.VisualC;

namespace BrimerelFisher.Foundation.IO
{
    /// <summary>
    /// This external class exposes a C# version of the InternalCIonRatioData class (i.e., 
    /// it provides a wrapper around the methods and properties of that class).
    /// </summary>
    public partial class XcaliburTargetIonRatio : System.ICloneable
    {
        #region Public Properties

        /// <summary>
        /// Retrieve the amount of each calibration standard for the 
        /// corresponding ion ratio. The input is 1-based.
        /// </summary>
        [IndexerName("Amount")]
        public unsafe double this[int index]
        {
            get
            {
                // Only indices 1 through MAX_ION_RATIO_AMOUNTS (1 to 5) trigger a lookup. Zero,
                // negative or larger indices return whatever amount an earlier valid call cached,
                // or 0 if none has run yet.
                if (index > 0 &&
                    index <= MAX_ION_RATIO_AMOUNTS)
                {
                    // The result is stored in m_Amount, so each valid call overwrites the value
                    // that later out-of-range calls will return.
                    if (m_Amounts != null && index <= m_Amounts.Length)
                    {
                        m_Amount = m_Amounts[index - 1];
                    }
                }

                return m_Amount;
            }
        }

        /// <summary>
        /// Retrieve the amount of calibration.
        /// </summary>
        public int AmountCount
        {
            get
            {
                return m_AmountCount;
            }
        }

        /// <summary>
        /// Retrieve the ion ratio's date time.
        /// </summary>
        public ValueType Datetime
        {
            get { return m_DateTime; }
        }

        /// <summary>
        /// Retrieve the ion ratio's identifier.
        /// </summary>
        public string Id
        {
            get { return m_Id; }
        }

        /// <summary>
        /// Retrieve the ion ratio's logOn,
        /// </summary>
        public string LogOn
        {
            get { return m_LogOn; }
        }

        /// <summary>
        /// Retrieve the ion ratio's raw file name.
        /// </summary>
        public string RawFileName
        {
            get { return m_RawFileName; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clone the XcaliburTargetIonRatio.
        /// </summary>
        /// <returns>
        /// Returns a clone of the XcaliburTargetIonRatio.
        /// </returns>
        public virtual object Clone()
        {
            // This is a shallow copy. The strings are immutable, and the boxed m_DateTime
            // reference is shared with the copy.
            return (XcaliburTargetIonRatio)this.MemberwiseClone();
        }
        #endregion

        #region Internal Methods

        internal static unsafe XcaliburTargetIonRatio
                FromXcaliburTargetIonRatio(CIonRatioTable* oldObject)
        {
            XcaliburTargetIonRatio ratio = new XcaliburTargetIonRatio(oldObject);
            ratio.m_Amounts = new double[MAX_ION_RATIO_AMOUNTS];
            for (int i = 1; i <= MAX_ION_RATIO_AMOUNTS; i++)
            {
                ratio.m_Amounts[i - 1] = oldObject->getAmount(i);
            }
                return ratio;
        }
        #endregion

        #region Private : Data Members

        /// <summary>
        /// This is the upper bound for the 1-based Amount indexer. Because it is static and not
        /// readonly, changing it affects every instance.
        /// </summary>
        private static int MAX_ION_RATIO_AMOUNTS = 5;

        internal double m_Amount;
        internal double[] m_Amounts;
        internal int m_AmountCount;
        internal ValueType m_DateTime;
        internal string m_Id;
        internal string m_LogOn;
        internal string m_RawFileName;
        #endregion
    }


    /// <summary>
    /// This class repesents XcaliburTargetIonRatio collection.
    /// </summary>
    public class XcaliburTargetIonRatioCollection :
                                IEnumerable<XcaliburTargetIonRatio>, ICloneable
    {
        #region Public Properties

        [IndexerName("Element")]
        public XcaliburTargetIonRatio this[int index]
        {
            // This indexer is 0-based, unlike the 1-based Amount indexer on
            // XcaliburTargetIonRatio.
            get { return m_targetIonRatio[index]; }
            set { m_targetIonRatio[index] = value; }
        }

        public int Count
        {
            get { return m_targetIonRatio.Count; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Indexed access to elements.
        /// </summary>
        /// <param name="index">
        /// index is the 0 based element to get
        /// </param>
        /// <returns>
        /// Returns the requested element in the collection
        /// </returns>
        public XcaliburTargetIonRatio Item(int index)
        {
            return m_targetIonRatio[index];
        }

        /// <summary>
        /// Clone the XcaliburTargetIonRatioCollection.
        /// </summary>
        /// <returns>
        /// Returns a clone of this XcaliburTargetIonRatioCollection.
        /// </returns>
        public virtual object Clone()
        {
            // MemberwiseClone would share the list, so the list is rebuilt below. Without that,
            // adding to or replacing items in the clone would also change the original.
            XcaliburTargetIonRatioCollection collection =
                                (XcaliburTargetIonRatioCollection)this.MemberwiseClone();

            //Make a clone of the m_targetIonRatio member
            if (m_targetIonRatio != null)
            {
                collection.m_targetIonRatio = new List<XcaliburTargetIonRatio>();

                foreach (XcaliburTargetIonRatio ratio in m_targetIonRatio)
                {
                    // Each element is cloned as well. Replacing the list alone would still leave
                    // both collections pointing at the same ratio objects.
                    collection.m_targetIonRatio.Add((XcaliburTargetIonRatio)ratio.Clone());
                }
            }

            return collection;
        }

        #region IEnumerable Implementation

        public virtual IEnumerator<XcaliburTargetIonRatio> GetEnumerator()
        {
            return m_targetIonRatio.GetEnumerator();
        }

        public virtual IEnumerator IEnumerable_GetEnumerator()
        {
            return m_targetIonRatio.GetEnumerator();
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator goes through the virtual IEnumerable_GetEnumerator, so a
            // subclass that overrides that method changes foreach over the plain IEnumerable too.
            return IEnumerable_GetEnumerator();
        }
        #endregion
        #endregion

        #region Internal Methods

        internal static unsafe XcaliburTargetIonRatioCollection
                                FromXcaliburTargetIonRatioCollection(CCalibrationData* objCalibData)
        {
            XcaliburTargetIonRatioCollection objCol = new XcaliburTargetIonRatioCollection(objCalibData);
            return objCol;
        }
        #endregion

        #region Constructor

        private unsafe XcaliburTargetIonRatioCollection(CCalibrationData* objectCalibrationData)
        {
            m_targetIonRatio = new List<XcaliburTargetIonRatio>();

            // getIonRatioCount() is evaluated on every pass, so the native count is re-read each
            // iteration. A count of zero leaves an empty but non-null list.
            for (int i = 0; i < objectCalibrationData->getIonRatioCount(); i++)
            {
                XcaliburTargetIonRatio objRatio =
                    XcaliburTargetIonRatio.FromXcaliburTargetIonRatio(objectCalibrationData->getIonRatio(i));

                // Inserting at i on a list that already holds i items appends, so list position
                // matches the native 0-based ion ratio index.
                m_targetIonRatio.Insert(i, objRatio);
            }
        }
        #endregion

        #region Data member

        private List<XcaliburTargetIonRatio> m_targetIonRatio;

        #endregion
    }
    /// <summary>
    /// This class is the Xcalibur calibration data class.
    /// </summary>
    public partial class XcaliburCalibrationData : System.ICloneable
    {
        #region Public Properties

        public string ComponentName
        {
            get { return m_ComponentName; }
        }

        public XcaliburReplicateCollection Replicates
        {
            get { return m_ReplicateCollection; }
        }

        public XcaliburTargetIonRatioCollection TargetIonRatios
        {
            get { return m_TargetIonRatios; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Clone the XcaliburCalibrationData
        /// </summary>
        /// <returns>
        /// Returns a clone of this XcaliburCalibrationData
        /// </returns>
        public virtual object Clone()
        {
            XcaliburCalibrationData objData = (XcaliburCalibrationData)this.MemberwiseClone();

            // The replicate and ion-ratio collections are cloned separately because
            // MemberwiseClone would otherwise leave them shared between the copy and the original.
            if (m_ReplicateCollection != null)
            {
                objData.m_ReplicateCollection =
                                    (XcaliburReplicateCollection)m_ReplicateCollection.Clone();
            }

            // A null collection stays null in the clone. No empty collection is created in its
            // place.
            if (m_TargetIonRatios != null)
            {
                objData.m_TargetIonRatios =
                                    (XcaliburTargetIonRatioCollection)m_TargetIonRatios.Clone();
            }

            return objData;
        }
        #endregion

        #region Internal Methods

        internal static unsafe XcaliburCalibrationData
                FromXcaliburCalibrationData(CCalibrationData* oldObject)
        {
            XcaliburCalibrationData objData = new XcaliburCalibrationData(oldObject);
            return objData;
        }
        #endregion

        #region  Data member

        internal string m_ComponentName;
        internal XcaliburReplicateCollection m_ReplicateCollection;
        internal XcaliburTargetIonRatioCollection m_TargetIonRatios;
        #endregion
    }
    
    public class StructureInfo
    {
        #region "Line Information"
        // Line

        // Start and end points of line segments.
        private ValueType[] m_xl;
        /// <summary>
        /// These getters return the internal array itself, not a copy, so writes by a caller change
        /// this object's data.
        /// </summary>
        public ValueType[] Xl
        {
            get { return m_xl; }
        }
        private ValueType[] m_yl;
        public ValueType[] Yl
        {
            get { return m_yl; }
        }

        // Number of points allocated for the line segments.
        private int num_line_points;

        /// <summary>
        /// The setter does not resize or check Xl, Yl or BondType, so callers must keep this count
        /// consistent with those arrays.
        /// </summary>
        public int NumberofLinePoints
        {
            get { return num_line_points; }
            set
            {
                num_line_points = value;
            }
        }

        //Number of points allocated for the text.
        private int num_points;

        /// <summary>
        /// Like the other counts here, this value is stored independently of the coordinate arrays
        /// and is never validated against their lengths.
        /// </summary>
        public int NumberofPoints
        {
            get { return num_points; }
            set
            {
                num_points = value;
            }
        }

        // Specifies the type of bond represented by the line segment.
        private ValueType[] m_bond_type;
        public ValueType[] BondType
        {
            get { return m_bond_type; }
        }

        #endregion

        #region "Circle Information"

        // Circles

        // Center of circles.

        private ValueType[] m_xc;
        public ValueType[] XC
        {
            get { return m_xc; }
        }
        private ValueType[] m_yc;
        public ValueType[] YC
        {
            get { return m_yc; }
        }

        // Number of circles allocated.
        private int num_circs;
        /// <summary>
        /// Setting this does not resize XC or YC. The count and the arrays can disagree.
        /// </summary>
        public int NumberofCircles
        {
            get { return num_circs; }
            set
            {
                num_circs = value;
            }
        }

        #endregion

        #region "String Information"

        // Strings

        private ValueType[] m_xs;
        public ValueType[] XS
        {
            get { return m_xs; }
        }

        private ValueType[] m_ys;
        public ValueType[] YS
        {
            get { return m_ys; }
        }

        private int num_strs;
        /// <summary>
        /// This count is not tied to the lengths of XS, YS, StringPoint or StringValues. Indexing
        /// those arrays by this count is only valid when the two are consistent.
        /// </summary>
        public int NumberofStrings
        {
            get { return num_strs; }
            set
            {
                num_strs = value;
            }
        }

        private ValueType[] m_str_point;
        public ValueType[] StringPoint
        {
            get { return m_str_point; }
        }


        private string[] m_str;
        public string[] StringValues
        {
            get { return m_str; }
        }

        #endregion
    }
}
