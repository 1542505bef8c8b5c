/*
 * Wraps a native processing-method object, held as the pointers m_ProcFile and component, and
 * exposes its settings through read-only properties over internal fields that other code in the
 * assembly can set. Every teardown path (ReleaseProcFile, FinalizeProcFile, CloseProcessingMethod
 * and both Dispose overloads) runs the same steps: DestroyProcessingMethod, then delete, then null
 * both pointers. Because each path checks for null first, any later call finds nothing to free.
 * Clone gives a managed copy with no native handle and with its own copies of the header, program,
 * report, quan and qual objects.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
    public unsafe partial class XcaliburProcessingMethod : ICloneable, IDisposable
    {
        private static Resources ResLoader;

        /// <summary>
        /// Native handle owned by this instance; null means it was never set or has already been
        /// released.
        /// </summary>
        private CProcMethod* m_ProcFile;
        /// <summary>
        /// Never freed on its own: every release path only nulls it together with m_ProcFile.
        /// </summary>
        private CComponentIO* component;
        internal double m_BaseNoiseLimit;
        internal double m_BaseNoiseRejectionFactor;
        internal double m_SearchWindow;
        internal string m_FileName;
        internal bool m_MassInclRefAndExceptionPeaks;
        internal int m_MassPrecision;
        internal double m_MassToleranceWindow;
        internal int m_MinScansInBaseline;
        internal bool m_IsNewFile;
        internal int m_ScansInBackground;
        internal double m_VoidTimeValue;
        internal bool m_ReadOnly;
        internal XcaliburHeader m_Header;
        internal XcaliburProgramCollection m_Programs;
        internal XcaliburSummaryReportCollection m_SummaryReports;
        internal XcaliburSampleReportCollection m_SampleReports;
        internal XcaliburQuan m_Quan;
        internal XcaliburQual m_Qual;
        internal XcaliburToleranceUnit m_MassToleranceUnits;
        internal XcaliburVoidTimeType m_VoidTimeType;

        /// <summary>
        /// Repeated calls are harmless because the null check turns every call after the first into
        /// a no-op.
        /// </summary>
        private void ReleaseProcFile()
        {
            CProcMethod* procFile = m_ProcFile;
            if (procFile != null)
            {
                // DestroyProcessingMethod receives the handle before delete frees it; reversing these two calls would
                // pass it a freed pointer.
                Module1.DestroyProcessingMethod(procFile);
                Module1.delete((void*)procFile);
                // Clearing the pointer after delete is what stops a second call from destroying
                // and deleting the same memory twice.
                m_ProcFile = null;
                component = null;
            }
        }

        /// <summary>
        /// Called from Dispose(false), the finalization branch, and does the same teardown as the
        /// explicit path.
        /// </summary>
        private void FinalizeProcFile()
        {
            CProcMethod* procFile = m_ProcFile;
            if (procFile != null)
            {
                Module1.DestroyProcessingMethod(procFile);
                Module1.delete((void*)procFile);
                m_ProcFile = null;
                component = null;
            }
        }

        /// <summary>
        /// Lets derived classes free the native object early; a later Dispose then finds m_ProcFile
        /// null and does nothing.
        /// </summary>
        protected void CloseProcessingMethod()
        {
            CProcMethod* procFile = m_ProcFile;
            if (procFile != null)
            {
                Module1.DestroyProcessingMethod(procFile);
                Module1.delete((void*)procFile);
                m_ProcFile = null;
                component = null;
            }
        }

        /// <summary>
        /// Forwards the path with the second constructor argument set to true.
        /// </summary>
        public static XcaliburProcessingMethod FromFile(string fileName)
        {
            return new XcaliburProcessingMethod(fileName, true);
        }

        /// <summary>
        /// MemberwiseClone copies references, so the copy would otherwise share the sub-objects and
        /// the native pointers with this instance. Each sub-object is cloned on its own instead,
        /// while value fields and the immutable m_FileName string are carried over as they are.
        /// </summary>
        public virtual object Clone()
        {
            XcaliburProcessingMethod xcaliburProcessingMethod = (XcaliburProcessingMethod)MemberwiseClone();
            // The native object stays owned by this instance alone; the copy holds no handle.
            xcaliburProcessingMethod.m_ProcFile = null;
            xcaliburProcessingMethod.component = null;
            // A null sub-object is skipped, so the copy keeps the null it got from
            // MemberwiseClone; for example, with m_Quan null the clone's Quan is also null.
            XcaliburHeader xcaliburHeader = m_Header;
            if (xcaliburHeader != null)
            {
                xcaliburProcessingMethod.m_Header = (XcaliburHeader)xcaliburHeader.Clone();
            }
            XcaliburProgramCollection xcaliburProgramCollection = m_Programs;
            if (xcaliburProgramCollection != null)
            {
                xcaliburProcessingMethod.m_Programs = (XcaliburProgramCollection)xcaliburProgramCollection.Clone();
            }
            XcaliburSummaryReportCollection xcaliburSummaryReportCollection = m_SummaryReports;
            if (xcaliburSummaryReportCollection != null)
            {
                xcaliburProcessingMethod.m_SummaryReports = (XcaliburSummaryReportCollection)xcaliburSummaryReportCollection.Clone();
            }
            XcaliburSampleReportCollection xcaliburSampleReportCollection = m_SampleReports;
            if (xcaliburSampleReportCollection != null)
            {
                xcaliburProcessingMethod.m_SampleReports = (XcaliburSampleReportCollection)xcaliburSampleReportCollection.Clone();
            }
            XcaliburQuan xcaliburQuan = m_Quan;
            if (xcaliburQuan != null)
            {
                xcaliburProcessingMethod.m_Quan = (XcaliburQuan)xcaliburQuan.Clone();
            }
            XcaliburQual xcaliburQual = m_Qual;
            if (xcaliburQual != null)
            {
                xcaliburProcessingMethod.m_Qual = (XcaliburQual)xcaliburQual.Clone();
            }
            return xcaliburProcessingMethod;
        }

        /// <summary>
        /// Reads m_BaseNoiseLimit; the public name and the field name differ, as with
        /// BaselineNoiseWindow and m_SearchWindow below.
        /// </summary>
        public double BaselineNoiseTolerance
        {
            get
            {
                return m_BaseNoiseLimit;
            }
        }

        public double BaselineNoiseWindow
        {
            get
            {
                return m_SearchWindow;
            }
        }

        public double BaseNoiseRejectionFactor
        {
            get
            {
                return m_BaseNoiseRejectionFactor;
            }
        }

        public string FileName
        {
            get
            {
                return m_FileName;
            }
        }

        public bool MassInclRefAndExceptionPeaks
        {
            // Marks the bool for marshaling as a one-byte value when it crosses into native code.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_MassInclRefAndExceptionPeaks;
            }
        }

        public int MassPrecision
        {
            get
            {
                return m_MassPrecision;
            }
        }

        public XcaliburToleranceUnit MassToleranceUnits
        {
            get
            {
                return m_MassToleranceUnits;
            }
        }

        public double MassToleranceWindow
        {
            get
            {
                return m_MassToleranceWindow;
            }
        }

        public int MinScansInBaseline
        {
            get
            {
                return m_MinScansInBaseline;
            }
        }

        /// <summary>
        /// Reads m_IsNewFile.
        /// </summary>
        public bool NewFile
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_IsNewFile;
            }
        }

        public int ScansInBackground
        {
            get
            {
                return m_ScansInBackground;
            }
        }

        public double VoidTimeValue
        {
            get
            {
                return m_VoidTimeValue;
            }
        }

        public XcaliburVoidTimeType VoidTimeType
        {
            get
            {
                return m_VoidTimeType;
            }
        }

        /// <summary>
        /// This and the collection and quan/qual getters return the live objects, not copies, so
        /// changes a caller makes show up in this instance; Clone is the way to get an independent
        /// set.
        /// </summary>
        public XcaliburHeader Header
        {
            get
            {
                return m_Header;
            }
        }

        public XcaliburProgramCollection Programs
        {
            get
            {
                return m_Programs;
            }
        }

        public XcaliburSummaryReportCollection SummaryReports
        {
            get
            {
                return m_SummaryReports;
            }
        }

        public XcaliburSampleReportCollection SampleReports
        {
            get
            {
                return m_SampleReports;
            }
        }

        public XcaliburQuan Quan
        {
            get
            {
                return m_Quan;
            }
        }

        public XcaliburQual Qual
        {
            get
            {
                return m_Qual;
            }
        }

        /// <summary>
        /// The attribute lets this method see corrupted-state exceptions from native calls under
        /// the .NET Framework. The disposing flag only picks the route: true releases inline, false
        /// goes through FinalizeProcFile, and both run the same native teardown.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CProcMethod* procFile = m_ProcFile;
                if (procFile != null)
                {
                    Module1.DestroyProcessingMethod(procFile);
                    Module1.delete((void*)procFile);
                    m_ProcFile = null;
                    component = null;
                }
            }
            else
            {
                FinalizeProcFile();
            }
        }

        /// <summary>
        /// SuppressFinalize comes after the release so the garbage collector does not run this
        /// object's finalizer once the handle is already gone.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
