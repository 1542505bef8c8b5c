using System;
using BrimerelFisher.Foundation.Generic;

namespace BrimerelFisher.Foundation.IO
{
    /// <summary>
    /// This is the chromatogram object that is received from the RAW data interface.  
    /// It contains only the data useful to a Chromatogram.  It does not contain any 
    /// trailer records.  
    /// </summary>

    [Serializable]
    public class ChromatogramSettings : ICloneable
    {
        // Trace type
        public enum TraceType
        {
            // Mass spec trace        
            StartMSChromatogramTraces = -1,
            /// <summary>
            /// MassRange is 0 and TIC is 1, so the order of the values does not follow the order of
            /// declaration. A default-initialized TraceType is MassRange, not TIC.
            /// </summary>
            TIC = 1,
            MassRange = 0,
            BasePeak = 2,
            Fragment = 3,
            EndMSChromatogramTraces = 4,

            // Analog trace
            StartAnalogChromatogramTraces = 10,
            Analog1 = 11,
            Analog2 = 12,
            Analog3 = 13,
            Analog4 = 14,
            EndAnalogChromatogramTraces = 15,

            // PDA (Photodiode Array) trace
            StartPDAChromatogramTraces = 20,
            WavelengthRange = 21,
            TotalAbsorbance = 22,
            SpectrumMax = 23,
            EndPDAChromatogramTraces = 24,

            // UV trace
            StartUVChromatogramTraces = 30,
            ChannelA = 31,
            ChannelB = 32,
            ChannelC = 33,
            ChannelD = 34,
            EndUVChromatogramTraces = 35,

            // PCA2D trace
            StartPCA2DChromatogramTraces = 40,
            A2DChannel1 = 41,
            A2DChannel2 = 42,
            ChromatogramA2DChannel3 = 43,
            ChromatogramA2DChannel4 = 44,
            EndPCA2DChromatogramTraces = 45,

            // All traces
            EndAllChromatogramTraces = 46
        }

        // Private variables.
        private TraceType trace;
        private ScanFilter filter;
        private Range[] massRanges;
        private double delayInMin;
        private double fragmentMass;
        private bool includeReference;
        private string[] compoundNames;

        /// <summary>
        /// This constructor creates the ChromatogramSettings object using the passed TraceType
        /// and scan filter.  
        /// </summary>
        /// <param name="traceType">Type of trace to be retrieved</param>
        /// <param name="scanFilter">Filter Criteria</param>
        public ChromatogramSettings(TraceType traceType, ScanFilter scanFilter)
        {
            this.trace = traceType;
            this.filter = scanFilter;
            // Compound names stay null until they are set.
            this.compoundNames = null;
        }

        /// <summary>
        /// This constructor creates the ChromatogramSettings object using the passed TraceType.  
        /// </summary>
        /// <param name="traceType">Type of trace to be retrieved</param>
        public ChromatogramSettings(TraceType traceType)
        {
            this.trace = traceType;
            this.compoundNames = null;
        }

        /// <summary>
        /// This constructor creates the ChromatogramSettings object using default values (TraceType equals TIC, ScanFilter equals null).
        /// </summary>
        public ChromatogramSettings()
        {
            // The filter is left null in this constructor, and Clone copies it only when it is not
            // null.
            this.trace = TraceType.TIC;
            this.compoundNames = null;
        }

        /// <summary>
        /// Gets or sets the Trace
        /// </summary>
        public TraceType Trace
        {
            get { return this.trace; }
            set { this.trace = value; }
        }

        /// <summary>
        /// Gets or sets the IncludeReference flag
        /// </summary>
        public bool IncludeReference
        {
            get { return this.includeReference; }
            set { this.includeReference = value; }
        }

        /// <summary>
        /// Gets or sets the Filter
        /// </summary>
        public ScanFilter Filter
        {
            get { return this.filter; }
            set { filter = value; }
        }

        /// <summary>
        /// Gets or sets the Delay in Min to be applied to the retention time values returned.
        /// This calue is specified in minutes and will be added to the original retention
        /// times.  If a negative value is specified, the value will subtracted from the 
        /// original retention times.  The default value is zero (0), this valis, no delay.
        /// </summary>
        public double DelayInMin
        {
            // Minutes added to each retention time. For example, 0.5 turns 3.0 into 3.5, and -0.5
            // turns it into 2.5.
            get { return this.delayInMin; }
            set { this.delayInMin = value; }
        }

        /// <summary>
        /// Gets or sets the Fragment Mass to be used for Fragment chromatogram traces.
        /// </summary>
        public double FragmentMass
        {
            get { return this.fragmentMass; }
            set { this.fragmentMass = value; }
        }

        /// <summary>
        /// Returns the mass range at a specified index.
        /// </summary>
        public Range GetMassRange(int index)
        {
            if (this.massRanges != null && index >= 0 && index < this.massRanges.Length)
            {
                return this.massRanges[index];
            }
            // An index outside the array, or no array at all, gives the range (-1.0, -1.0) instead
            // of throwing. Callers must treat negative bounds as "no range here".
            return new Range(-1.0, -1.0);
        }

        /// <summary>
        /// Sets the mass range at a specified index.
        /// </summary>
        public void SetMassRange(int index, Range range)
        {
            // An out-of-range index, or an array that has not been allocated, is silently ignored.
            // Set MassRangeCount or MassRanges first so there is a slot to write into.
            if (this.massRanges != null && index >= 0 && index < this.massRanges.Length)
            {
                this.massRanges[index] = range;
            }
        }

        /// <summary>
        /// Gets or sets the number of mass ranges in the trace.
        /// </summary>
        public int MassRangeCount
        {
            get
            {
                // A null array counts as zero ranges, so callers never need to check for null
                // before looping.
                if (this.massRanges == null)
                {
                    return 0;
                }
                else
                {
                    return this.massRanges.Length;
                }
            }

            set
            {
                if (this.massRanges == null)
                {
                    // With no array yet, every entry starts as a default Range.
                    this.massRanges = new Range[value];
                }
                else
                {
                    // Array.Resize keeps the existing entries up to the new length. Growing from 2
                    // to 4 keeps ranges 0 and 1 and adds two default ranges. Shrinking to 1 drops
                    // every entry after the first.
                    Array.Resize(ref this.massRanges, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the mass ranges.
        /// </summary>
        public Range[] MassRanges
        {
            get { return this.massRanges; }
            // The caller's array is stored as is, not copied, so later edits to that array change
            // these settings.
            set { this.massRanges = value; }
        }

        /// <summary>
        /// Gets or sets the list of Compound Name.
        /// </summary>
        public string[] CompoundNames
        {
            get { return this.compoundNames; }

            set
            {
                // A null value throws here before anything is stored.
                int count = value.Length;
                this.compoundNames = new string[count];

                for (int i = 0; i < count; i++)
                {
                    this.compoundNames[i] = value[i];
                }
                // The field ends up holding the caller's own array, not the copy built in the
                // loop.
                this.compoundNames = value;
            }
        }

        #region ICloneable Members

        /// <summary>
        /// This member allows you to clone the class.
        /// </summary>
        /// <returns>A clone of this class.</returns>
        public virtual Object Clone()
        {
            // MemberwiseClone copies every field, so the clone shares the massRanges and
            // compoundNames arrays with this instance. An element changed through SetMassRange on
            // either object is seen by both.
            ChromatogramSettings data = (ChromatogramSettings)this.MemberwiseClone();

            ScanFilter filter = this.filter;
            if (filter != null)
            {
                // Only the filter gets its own copy, so changing the clone's filter leaves this
                // instance's filter as it was.
                data.filter = (ScanFilter)filter.Clone();
            }

            return data;
        }

        #endregion
    }
}
