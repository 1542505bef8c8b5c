/*
 * Holds the values of one UV scan index entry as a plain mutable record: packet count, scan
 * number, start time, TIC, three frequencies, channel count, data offset, two packet type codes
 * and a uniform-time flag. Apart from StartTime, each property reads and writes its field directly
 * with no validation, so zero, negative or inconsistent values are kept as given. Properties may
 * be set in any order because none depends on another.
 */
namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Runtime.InteropServices;

    public class UVScanIndex
    {
        private int m_nNumberOfPackets;
        /// <summary>
        /// Always holds a value already rounded to six decimal places by the StartTime setter, so
        /// reads never return finer precision than that.
        /// </summary>
        private double m_dStartTime;
        private int m_nScanNumber;
        private double m_dTIC;
        private double m_dFrequency;
        private double m_dShortFrequency;
        private double m_dLongFrequency;
        private int m_nNumberOfChannels;
        private int m_nDataOffset;
        private int m_nPacketType;
        private int m_nProfileIndexPacketType;
        /// <summary>
        /// The constructor sets this to true, while every other field keeps the default of zero
        /// until a setter runs.
        /// </summary>
        private bool m_bUniformTime;

        public UVScanIndex()
        {
            this.m_bUniformTime = true;
        }

        public int NumberOfPackets
        {
            get
            {
                return this.m_nNumberOfPackets;
            }
            set
            {
                this.m_nNumberOfPackets = value;
            }
        }

        public int ScanNumber
        {
            get
            {
                return this.m_nScanNumber;
            }
            set
            {
                this.m_nScanNumber = value;
            }
        }

        public double StartTime
        {
            get
            {
                return this.m_dStartTime;
            }
            set
            {
                // Math.Round with no mode uses round-half-to-even, so for example 12.34567891 is
                // stored as 12.345679 and a later read returns that rounded value, not the input.
                this.m_dStartTime = Math.Round(value, 6);
            }
        }

        public double TIC
        {
            get
            {
                return this.m_dTIC;
            }
            set
            {
                this.m_dTIC = value;
            }
        }

        public double Frequency
        {
            get
            {
                return this.m_dFrequency;
            }
            set
            {
                this.m_dFrequency = value;
            }
        }

        public double ShortFrequency
        {
            get
            {
                return this.m_dShortFrequency;
            }
            set
            {
                this.m_dShortFrequency = value;
            }
        }

        public double LongFrequency
        {
            get
            {
                return this.m_dLongFrequency;
            }
            set
            {
                this.m_dLongFrequency = value;
            }
        }

        public int NumberOfChannels
        {
            get
            {
                return this.m_nNumberOfChannels;
            }
            set
            {
                this.m_nNumberOfChannels = value;
            }
        }

        public int DataOffset
        {
            get
            {
                return this.m_nDataOffset;
            }
            set
            {
                this.m_nDataOffset = value;
            }
        }

        public int PacketType
        {
            get
            {
                return this.m_nPacketType;
            }
            set
            {
                this.m_nPacketType = value;
            }
        }

        public int ProfileIndexPacketType
        {
            get
            {
                return this.m_nProfileIndexPacketType;
            }
            set
            {
                this.m_nProfileIndexPacketType = value;
            }
        }

        public bool UniformTime
        {
            // U1 marshals the bool as a single byte when this accessor is called across the
            // unmanaged boundary, instead of the default four-byte Win32 BOOL.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_bUniformTime;
            }
            // The setter uses the same single-byte form so values passed in from unmanaged code
            // match what the getter returns.
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.m_bUniformTime = value;
            }
        }
    }
}
