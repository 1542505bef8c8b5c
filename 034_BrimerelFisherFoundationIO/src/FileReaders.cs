using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;

namespace BrimerelFisher.Foundation.IO
{
    // The constructors behind the FromFile readers: each opens its file through the native file
    // library and builds the parts that have their own readers. The native library is the maker's
    // and is gone, so opening stops at its stand-in.
    public partial class XcaliburXQN
    {
        internal unsafe XcaliburXQN(string fileName, [MarshalAs(UnmanagedType.U1)] bool readOnly)
        {
            m_FileName = fileName;
            m_IsNewFile = !File.Exists(fileName);
            pXcaliburQuanFile = Module1.OpenQuanSequenceFile(fileName, readOnly);
            if (pXcaliburQuanFile == null)
            {
                throw new IOException("Cannot read " + fileName + ".");
            }
            m_bracketColl = XcaliburBracketGroupCollection.FromXcaliburBracketGroupCollection(pXcaliburQuanFile);
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            CXQNFile* file = pXcaliburQuanFile;
            if (file != null)
            {
                Module1.DestroyQuanSequenceFile(file);
                Module1.delete(file);
                pXcaliburQuanFile = null;
            }
        }
    }

    public partial class XcaliburProcessingMethod
    {
        internal unsafe XcaliburProcessingMethod(string fileName, [MarshalAs(UnmanagedType.U1)] bool readOnly)
        {
            m_FileName = fileName;
            m_ReadOnly = readOnly;
            m_IsNewFile = !File.Exists(fileName);
            m_ProcFile = Module1.OpenProcessingMethod(fileName, readOnly);
            if (m_ProcFile == null)
            {
                throw new IOException("Cannot read " + fileName + ".");
            }
            m_Quan = XcaliburQuan.FromXcaliburQuan(m_ProcFile);
            m_Qual = XcaliburQual.FromXcaliburQual(m_ProcFile);
        }
    }

    public partial class XcaliburResults
    {
        internal unsafe XcaliburResults(string fileName, [MarshalAs(UnmanagedType.U1)] bool readOnly)
        {
            m_FileName = fileName;
            m_ReadOnly = readOnly;
            m_NewFile = !File.Exists(fileName);
            pRsltFile = Module1.OpenResultFile(fileName, readOnly);
            if (pRsltFile == null)
            {
                throw new IOException("Cannot read " + fileName + ".");
            }
            m_DetectedQuanPeaks = XcaliburDetectedQuanPeakCollection.FromXcaliburDetectedQuanPeakCollection(pRsltFile);
            m_DetectedQualPeaks = XcaliburDetectedQualPeakCollection.FromXcaliburDetectedQualPeakCollection(pRsltFile);
        }
    }

    public partial class XcaliburCalibrationCollection
    {
        internal unsafe XcaliburCalibrationCollection(string fileName, [MarshalAs(UnmanagedType.U1)] bool readOnly)
        {
            m_FileName = fileName;
            m_ReadOnly = readOnly;
            m_NewFile = !File.Exists(fileName);
            pCalibrationFile = Module1.OpenCalibrationFile(fileName, readOnly);
            if (pCalibrationFile == null)
            {
                throw new IOException("Cannot read " + fileName + ".");
            }
        }
    }

    internal partial class Resources
    {
        private static readonly ResourceManager StringTable = new ResourceManager("BrimerelFisher.Foundation.IO.StringTable", typeof(Resources).Assembly);

        /// <summary>
        /// A string of the string table that ships in this assembly (StringTable.resx, keyed by
        /// id), null when it has none.
        /// </summary>
        internal static string LoadStringW(uint id)
        {
            return StringTable.GetString(id.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }
    }
}
