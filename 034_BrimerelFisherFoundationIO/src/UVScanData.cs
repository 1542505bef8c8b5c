namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This type supports the Xcalibur infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public class UVScanData
    {
        private double[] m_pdData;
        private int m_nDataSize;

        public int DataSize
        {
            get { return m_nDataSize; }
        }

        /// <summary>
        /// Uses the array's own length. A null array throws NullReferenceException here.
        /// </summary>
        public void WriteData(double[] data)
        {
            WriteData(data.Length, data);
        }

        /// <summary>
        /// Array.Resize keeps old values up to the new size, and CopyTo then overwrites from index
        /// 0. Example: after a 5-value write, WriteData(8, three values) leaves indices 0-2 new,
        /// 3-4 from the earlier write and 5-7 zero. CopyTo throws if data is longer than dataSize.
        /// DataSize is set before the copy, so a failed copy still leaves the array resized and
        /// DataSize changed.
        /// </summary>
        public void WriteData(int dataSize, double[] data)
        {
            if (m_pdData == null)
            {
                m_pdData = new double[dataSize];
            }
            else
            {
                Array.Resize<double>(ref m_pdData, dataSize);
            }
            m_nDataSize = dataSize;
            data.CopyTo(m_pdData, 0);
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public double[] Data
        {
            // Returns the stored array itself, so writes through it change this object. Null until
            // the first WriteData.
            get { return m_pdData; }
        }
    }

    /// <summary>
    /// This type supports the Xcalibur infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public class StatusLog
    {
        /// <summary>
        /// labelsArray, valuesArray and dataTypeArray are resized together, and arrayLength tracks
        /// their common length, so one index addresses one record across all three.
        /// </summary>
        private int arrayLength;
        private double rt;
        private String[] labelsArray;
        private Object[] valuesArray;

        private GenericDataTypes[] dataTypeArray;


        /// <summary>
        /// rt stays 0 here but starts at -1 from the parameterless constructor. A negative length
        /// leaves all three arrays null and Length 0.
        /// </summary>
        public StatusLog(int length)
        {
            this.Length = length;
        }
        public StatusLog()
        {
            this.Length = 0;
            // The RT setter accepts only positive values, so it can never restore this value.
            rt = -1;

        }


        public int Length
        {
            get { return arrayLength; }
            // A negative value is ignored with no error. Resizing keeps existing records up to the
            // new length. Example: going from 3 to 5 keeps records 0-2, and 3-4 get null labels
            // and values and default(GenericDataTypes). A change to a different size puts new
            // arrays in place, so arrays fetched earlier through the getters no longer reflect
            // this object.
            set
            {
                if (value >= 0)
                {
                    if (labelsArray == null)
                    {
                       labelsArray = new string[value];
                    }
                    else
                    {
                        Array.Resize<String>(ref labelsArray, value);
                    }
                    
                    if (valuesArray == null)
                    {
                        valuesArray = new Object[value];
                    }
                    else
                    {
                        Array.Resize<Object>(ref valuesArray, value);
                    }

                    if (dataTypeArray == null)
                    {
                        dataTypeArray = new GenericDataTypes[value];
                    }
                    else
                    {
                        Array.Resize<GenericDataTypes>(ref dataTypeArray, value);
                    }

                    arrayLength = value;

                }
            }
        }

        public double RT
        {
            get { return rt; }
            // Zero and negative values are ignored with no error, so RT keeps its previous value.
            set { if (value > 0.0) { rt = value; } }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public string[] LabelsArray
        {
            // Returns the stored array, not a copy.
            get { return labelsArray; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public Object[] ValuesArray
        {
            get { return valuesArray; }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public GenericDataTypes[] DataTypeArray
        {
            get { return dataTypeArray; }
        }

        /// <summary>
        /// An index at or past Length is ignored with no error. A negative index passes the check,
        /// and the array access then throws IndexOutOfRangeException.
        /// </summary>
        public void AddRecord(int index, String label, GenericDataTypes type, Object value)
        {
            if (index < arrayLength)
            {
                labelsArray[index] = label;
                dataTypeArray[index] = type;
                valuesArray[index] = value;
            }
        }

        /// <summary>
        /// Maps each managed type to the native member of the same kind, one for one. Any value not
        /// listed falls to gdtvt_None.
        /// </summary>
        internal eGenericDataTypes headerDataType(GenericDataTypes data)
        {
            eGenericDataTypes genType = eGenericDataTypes.gdtvt_None;

            switch (data)
            {
                case GenericDataTypes.NONE:
                    genType = eGenericDataTypes.gdtvt_None;
                    break;
                case GenericDataTypes.CHAR:
                    genType = eGenericDataTypes.gdtvt_Char;
                    break;
                case GenericDataTypes.TRUEFALSE:
                    genType = eGenericDataTypes.gdtvt_TrueFalse;
                    break;
                case GenericDataTypes.YESNO:
                    genType = eGenericDataTypes.gdtvt_YesNo;
                    break;
                case GenericDataTypes.ONOFF:
                    genType = eGenericDataTypes.gdtvt_OnOff;
                    break;
                case GenericDataTypes.UCHAR:
                    genType = eGenericDataTypes.gdtvt_UChar;
                    break;
                case GenericDataTypes.SHORT:
                    genType = eGenericDataTypes.gdtvt_Short;
                    break;
                case GenericDataTypes.USHORT:
                    genType = eGenericDataTypes.gdtvt_UShort;
                    break;
                case GenericDataTypes.LONG:
                    genType = eGenericDataTypes.gdtvt_Long;
                    break;
                case GenericDataTypes.ULONG:
                    genType = eGenericDataTypes.gdtvt_ULong;
                    break;
                case GenericDataTypes.FLOAT:
                    genType = eGenericDataTypes.gdtvt_Float;
                    break;
                case GenericDataTypes.DOUBLE:
                    genType = eGenericDataTypes.gdtvt_Double;
                    break;
                case GenericDataTypes.STRING:
                    genType = eGenericDataTypes.gdtvt_String;
                    break;
                case GenericDataTypes.WSTRING:
                    genType = eGenericDataTypes.gdtvt_WString;
                    break;
                default:
                    break;
            }
            return genType;
        }

    }

    /// <summary>
    /// Plain holder of values. The uint and double wavelength properties are separate fields, and
    /// no setter keeps them consistent with each other.
    /// </summary>
    public class PROF_INDEX_DATA_PKT
    {

        bool m_bValidScan;
        uint m_nWavStart;
        uint m_nWavEnd;
        uint m_nWavStep;
        double m_dWavStart;
        double m_dWavEnd;
        double m_dWavStep;
        double m_dWavExpected;
        double m_dAUOffset;
        double m_dAUScale;
        uint m_nNumberOfPackets;
        int m_nDataPos;

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public bool ValidScan
        {
            // The U1 attributes marshal the flag as a one-byte boolean instead of the default
            // four-byte form.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bValidScan; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_bValidScan = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public uint UIntWavStart
        {
            get { return m_nWavStart; }
            set { m_nWavStart = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public uint UIntWavEnd
        {
            get { return m_nWavEnd; }
            set { m_nWavEnd = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public uint UIntWavStep
        {
            get { return m_nWavStep; }
            set { m_nWavStep = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public double DoubleWavStart
        {
            get { return m_dWavStart; }
            set { m_dWavStart = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public double DoubleWavEnd
        {
            get { return m_dWavEnd; }
            set { m_dWavEnd = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public double DoubleWavStep
        {
            get { return m_dWavStep; }
            set { m_dWavStep = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public double WavExpected
        {
            get { return m_dWavExpected; }
            set { m_dWavExpected = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public double AUOffset
        {
            get { return m_dAUOffset; }
            set { m_dAUOffset = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public double AUScale
        {
            get { return m_dAUScale; }
            set { m_dAUScale = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public uint NumberOfPackets
        {
            get { return m_nNumberOfPackets; }
            set { m_nNumberOfPackets = value; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        public int DataPos
        {
            get { return m_nDataPos; }
            set { m_nDataPos = value; }
        }
    }
}
