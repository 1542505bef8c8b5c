namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Encapsulates information about single scan.
    /// </summary>
    [Serializable]
    public class ScanStats : ICloneable
    {
        /// <summary>
        /// Fields are plain values, so MemberwiseClone in Clone gives a fully independent copy.
        /// </summary>
        private int m_segment;
        private int m_scanEvent;
        private int m_scanNumber;
        private int m_packets;
        private double m_startTime;
        private double m_tic;
        private double m_basePeakMass;
        private double m_basePeakIntensity;
        private double m_lowMass;
        private double m_highMass;
        /// <summary>
        /// The raw packet type is kept whole; the spectrum type is in the low byte and the SI scan
        /// data in bits 16 to 23, as read by XcaliburCommon.
        /// </summary>
        private int m_packetType;
        private int m_nNumberOfChannels;
        private bool m_bUniformTime;
        private double m_dFrequency;
        private double m_dShortWavelength;
        private double m_dLongWavelength;

        /// <summary>
        /// The clone.
        /// </summary>
        /// 
        /// <returns>
        /// The System.Object.
        /// </returns>
        public virtual object Clone()
        {
            // A shallow copy is enough because the class holds only value-type fields.
            return MemberwiseClone();
        }

        /// <summary>
        /// Gets or sets the Long UV/Visible wavelength region for the scan.
        /// </summary>
        public double LongWavelength
        {
            get { return m_dLongWavelength; }
            set { m_dLongWavelength = value; }
        }

        /// <summary>
        /// Gets or sets the Short UV/Visible wavelength region for the scan.
        /// </summary>
        public double ShortWavelength
        {
            get { return m_dShortWavelength; }
            set { m_dShortWavelength = value; }
        }

        /// <summary>
        /// Gets or sets the Frequency for the scan (how many times per second the scan
        /// was completed--UV/Visible only).
        /// </summary>
        public double Frequency
        {
            get { return m_dFrequency; }
            set { m_dFrequency = value; }
        }

        /// <summary>
        /// Gets or sets the Uniform Time.
        /// </summary>
        public bool UniformTime
        {
            // U1 marshals the bool as a single byte for native callers, rather than the default
            // four-byte form.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_bUniformTime; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_bUniformTime = value; }
        }

        /// <summary>
        /// Gets or sets the Number Of Wavelength channels (UV/Visible only).
        /// </summary>
        public int NumberOfChannels
        {
            get { return m_nNumberOfChannels; }
            set { m_nNumberOfChannels = value; }
        }

        /// <summary>
        /// Gets or sets the segment number of the scan.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Integer</em>.
        /// </value>
        public int SegmentNumber
        {
            get
            {
                return m_segment;
            }

            set
            {
                m_segment = value;
            }
        }

        /// <summary>
        /// Gets or sets the scan event number of the scan.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Integer</em>.
        /// </value>
        public int ScanEventNumber
        {
            get
            {
                return m_scanEvent;
            }

            set
            {
                m_scanEvent = value;
            }
        }

        /// <summary>
        /// Gets or sets the scan number.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Integer</em>.
        /// </value>
        public int ScanNumber
        {
            get
            {
                return m_scanNumber;
            }

            set
            {
                m_scanNumber = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of data packets in the scan.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Integer</em>.
        /// </value>
        public int PacketCount
        {
            get
            {
                return m_packets;
            }

            set
            {
                m_packets = value;
            }
        }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Double</em>.
        /// </value>
        public double StartTime
        {
            get
            {
                return m_startTime;
            }

            set
            {
                m_startTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the TIC.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Double</em>.
        /// </value>
        public double TIC
        {
            get
            {
                return m_tic;
            }

            set
            {
                m_tic = value;
            }
        }

        /// <summary>
        /// Gets or sets the base peak mass.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Double</em>.
        /// </value>
        public double BasePeakMass
        {
            get
            {
                return m_basePeakMass;
            }

            set
            {
                m_basePeakMass = value;
            }
        }

        /// <summary>
        /// Gets or sets the base peak intensity.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Double</em>.
        /// </value>
        public double BasePeakIntensity
        {
            get
            {
                return m_basePeakIntensity;
            }

            set
            {
                m_basePeakIntensity = value;
            }
        }

        /// <summary>
        /// Gets or sets the low mass.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Double</em>.
        /// </value>
        public double LowMass
        {
            get
            {
                return m_lowMass;
            }

            set
            {
                m_lowMass = value;
            }
        }

        /// <summary>
        /// Gets or sets the high mass.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Double</em>.
        /// </value>
        public double HighMass
        {
            get
            {
                return m_highMass;
            }

            set
            {
                m_highMass = value;
            }
        }

        /// <summary>
        /// Gets or sets the packet type.
        /// </summary>
        /// 
        /// <value>
        /// The <em>Integer</em>.
        /// </value>
        public int PacketType
        {
            get
            {
                return m_packetType;
            }

            set
            {
                m_packetType = value;
            }
        }

        /// <summary>
        /// The is centroid scan.
        /// </summary>
        /// 
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCentroidScan()
        {
            // Only a native result of exactly 1 counts as centroid; any other value, including
            // other nonzero values, gives false.
            return ((Functions.IsCentroidScan(m_packetType) == 1) ? (true) : (false));
        }
    }
}
