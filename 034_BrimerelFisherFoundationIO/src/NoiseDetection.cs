/*
 * Defines two cloneable holders for peak data. One carries a peak's mass, intensity, resolution,
 * baseline, noise, charge and flags, and the other carries a mass with its noise and baseline.
 * Both are plain property bags with no validation. Clone makes a memberwise copy, which copies
 * every value since all fields are value types.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.Foundation.StringUtilities;

namespace BrimerelFisher.Foundation.IO
{
    //-------------------------------------------------------------------------
    //  
    //  CLASS: LABELPEAK
    //  
    //  LabelPeak packet contains mass, intensity, resolution, baseline, noise 
    //  and flags of unthresholded peak.
    //  
    //-------------------------------------------------------------------------

    public class LABELPEAK : ICloneable
    {
        /// <summary>
        /// Mass is a double here but a single in NOISEINFOPACKET, so copying a mass from this class
        /// into that one narrows its precision.
        /// </summary>
        private Double m_Mass;
        private Single m_Intensity;
        private Single m_Resolution;
        private Single m_Baseline;
        private Single m_Noise;
        /// <summary>
        /// Charge and flags are bytes limited to 0 to 255, and no flag bit is interpreted in this
        /// code.
        /// </summary>
        private Byte m_Charge;
        private Byte m_Flags;


        /// <summary>
        /// Virtual so subclasses can extend copying; MemberwiseClone keeps the runtime type, so
        /// cloning a subclass instance yields that subclass.
        /// </summary>
        public virtual Object Clone()
        {
            return MemberwiseClone();
        }

        public Double Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public Single Intensity
        {
            get { return m_Intensity; }
            set { m_Intensity = value; }
        }

        public Single Resolution
        {
            get { return m_Resolution; }
            set { m_Resolution = value; }
        }

        public Single Baseline
        {
            get { return m_Baseline; }
            set { m_Baseline = value; }
        }

        public Single Noise
        {
            get { return m_Noise; }
            set { m_Noise = value; }
        }

        public Byte Charge
        {
            get { return m_Charge; }
            set { m_Charge = value; }
        }

        public Byte Flags
        {
            get { return m_Flags; }
            set { m_Flags = value; }
        }
    }



    //-------------------------------------------------------------------------
    //  
    //  CLASS: NOISEINFOPACKET
    //  
    //  NOISEINFOPACKET packet contains NOISEINFO data packets.
    //  NOISEINFO may be reduced to 3 points also.

    //-------------------------------------------------------------------------

    public class NOISEINFOPACKET : ICloneable
    {
        private Single m_Mass;
        private Single m_Noise;
        private Single m_Baseline;

        /// <summary>
        /// Returns a new instance with the same three values, so changing the copy leaves the
        /// source untouched.
        /// </summary>
        public virtual Object Clone()
        {
            return MemberwiseClone();
        }

        public Single Mass
        {
            get { return m_Mass; }
            set { m_Mass = value; }
        }

        public Single Noise
        {
            get { return m_Noise; }
            set { m_Noise = value; }
        }

        public Single Baseline
        {
            get { return m_Baseline; }
            set { m_Baseline = value; }
        }
    }
}
