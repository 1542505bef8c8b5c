namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// This type supports the Xcalibur infrastructure and is not intended to be used directly from your code.
    /// </summary>
    public class PDAScanData
    {
        private double[] m_pdData;
        private PROF_INDEX_DATA_PKT[] m_pasrProfIndexDataPkt;
        private int m_nDataSize;
        /// <summary>
        /// Holds the packetSize last passed, which the one-argument overload sets to the array
        /// length.
        /// </summary>
        private int m_nProfileIndexBlockSize;

        public int DataSize
        {
            get { return m_nDataSize; }
        }

        public int ProfileIndexBlockSize
        {
            get { return m_nProfileIndexBlockSize; }
        }

        public void WriteData(double[] data)
        {
            WriteData(data.Length, data);
        }

        /// <summary>
        /// Same rules as UVScanData.WriteData: values left over from an earlier, longer write stay
        /// past the copied range, and DataSize is updated before the copy can throw.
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

        public void WriteProfIndexDataPackets(PROF_INDEX_DATA_PKT[] packets)
        {
            WriteProfIndexDataPackets(packets.Length, packets);
        }

        /// <summary>
        /// CopyTo copies references, so the stored array shares packet objects with the caller's
        /// array. Later changes to a packet show here. The copy throws if packets is longer than
        /// packetSize, after the array and ProfileIndexBlockSize have already changed.
        /// </summary>
        public void WriteProfIndexDataPackets(int packetSize, PROF_INDEX_DATA_PKT[] packets)
        {
            if (m_pasrProfIndexDataPkt == null)
            {
                m_pasrProfIndexDataPkt = new PROF_INDEX_DATA_PKT[packetSize];
            }
            else
            {
                Array.Resize<PROF_INDEX_DATA_PKT>(ref m_pasrProfIndexDataPkt, packetSize);
            }
            m_nProfileIndexBlockSize = packetSize;
            packets.CopyTo(m_pasrProfIndexDataPkt, 0);
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public double[] Data
        {
            get { return m_pdData; }
        }

        /// <summary>
        /// This member supports the Xcalibur infrastructure, and is not intended to be used directly from your code.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public PROF_INDEX_DATA_PKT[] ProfileIndexDataPackets
        {
            // Returns the stored array, not a copy. Null until the first packet write.
            get { return m_pasrProfIndexDataPkt; }
        }
    }
}
