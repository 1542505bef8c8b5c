/*
 * Holds one replicate's calibration entry in fields that the constructor fills from a native
 * replicate table row, exposed through getters and copied by a shallow Clone.
 */
namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Runtime.InteropServices;

    public partial class XcaliburReplicate : ICloneable
    {
        internal double m_CalibrationAmount;
        /// <summary>
        /// Typed as ValueType, so the date and time is stored boxed and callers must cast it back
        /// to its concrete type.
        /// </summary>
        internal ValueType m_DateTime;
        internal bool m_Exclude;
        internal string m_Id;
        internal string m_LevelName;
        internal string m_LogOn;
        internal string m_RawFileName;

        public double CalibrationAmount
        {
            get
            {
                return this.m_CalibrationAmount;
            }
        }

        public ValueType Datetime
        {
            get
            {
                return this.m_DateTime;
            }
        }

        public bool Exclude
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_Exclude;
            }
        }

        public string Id
        {
            get
            {
                return this.m_Id;
            }
        }

        public string LevelName
        {
            get
            {
                return this.m_LevelName;
            }
        }

        public string LogOn
        {
            get
            {
                return this.m_LogOn;
            }
        }

        public string RawFileName
        {
            get
            {
                return this.m_RawFileName;
            }
        }

        public virtual object Clone()
        {
            // A shallow copy is enough for independence here, because the fields are a double, a
            // bool, immutable strings and a boxed value that no member of this class changes.
            return (XcaliburReplicate) base.MemberwiseClone();
        }

        /// <summary>
        /// Internal factory that passes the native table pointer straight to the constructor.
        /// </summary>
        internal static unsafe XcaliburReplicate FromXcaliburReplicate(CReplicateTable* oldObject)
        {
            return new XcaliburReplicate(oldObject);
        }
    }
}
