/*
 * Holds per-event settings kept beside the base scan-event data: an accurate-mass mode, valid and
 * custom flags, and three resizable arrays of isolation widths, source fragmentation mass ranges
 * and mass calibrators. Each array starts empty, and callers size it before writing values by
 * index, through the count setters or, for isolation widths, the mass-array initialize override.
 * The index accessors never throw on a bad index: Get returns zero or an empty range, and Set
 * returns false and drops the value. ScanFilter.ScanEventToFilter reads this type's AccurateMass
 * when building a filter from an event.
 */
namespace BrimerelFisher.Foundation.IO {
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    public class ScanEvent : ScanEventBase
    {
        /// <summary>
        /// Members are numbered 0, 1 and 2 in order; ScanEventToFilter maps Internal and External
        /// to the FilterAccurateMass members of the same name, and maps Off to
        /// FilterAccurateMass.Any.
        /// </summary>
        public enum EventAccurateMass
        {
            Internal = 0,	// Use the internal lock masses.
            External,		// Use the external lock masses.
            Off				// No accurate mass support.
        } // end of enum EventAccurateMass

        private EventAccurateMass accurateMass;
        private bool isValid;
        private bool isCustom;
        private Double[] isolationWidths;
        private Range[] sourceFragmentationMassRanges;
        private Double[] massCalibrators;

        /// <summary>
        /// Leaves all three arrays zero-length rather than null, so the Length checks in the index
        /// accessors and count getters work before any sizing call.
        /// </summary>
        public ScanEvent()
        {
            if (this.sourceFragmentationMassRanges == null)
            {
                this.sourceFragmentationMassRanges = new Range[0];
            }
            else
            {
                Array.Resize(ref this.sourceFragmentationMassRanges, 0);
            }
            if (this.massCalibrators == null)
            {
                this.massCalibrators = new double[0];
            }
            else
            {
                Array.Resize(ref this.massCalibrators, 0);
            }
            if (this.isolationWidths == null)
            {
                this.isolationWidths = new double[0];
            }
            else
            {
                Array.Resize(ref this.isolationWidths, 0);
            }
        }

        public EventAccurateMass AccurateMass
        {
            get { return this.accurateMass; }
            set { this.accurateMass = value; }
        }

        public bool IsValid
        {
            // MarshalAs U1 makes the boolean marshal as a single byte across interop instead of
            // the default four-byte form.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.isValid; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.isValid = value; }
        }

        public bool IsCustom
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.isCustom; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.isCustom = value; }
        }

        //---------------------------------------------------
        // Index methods for local arrays
        //---------------------------------------------------

        public Double GetIsolationWidth(int index)
        {
            // Any index that is negative or at or above Length yields 0, so a caller cannot tell a
            // stored 0 from a missing slot.
            if (index >= 0 && index < this.isolationWidths.Length)
            {
                return (this.isolationWidths[index]);
            }
            return 0;
        }

        /// <summary>
        /// Returns false and stores nothing when the index is outside the current array; nothing
        /// here grows the array, so it must be sized first.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetIsolationWidth(int index, Double value)
        {
            if (index >= 0 && index < this.isolationWidths.Length)
            {
                this.isolationWidths[index] = value;
                return (true);
            }
            return (false);
        }

        // Source Fragmentation Range
        public Int32 SourceFragmentationMassRangeCount
        {
            get { return this.sourceFragmentationMassRanges.Length; }
            // Negative counts are ignored. Array.Resize keeps the first entries up to the new
            // length and fills added slots with Range's default value; for example, growing from 2
            // to 3 keeps ranges 0 and 1, and shrinking drops the tail.
            set
            {
                if (value >= 0)
                {
                    if (this.sourceFragmentationMassRanges == null)
                    {
                        this.sourceFragmentationMassRanges = new Range[value];
                    }
                    else
                    {
                        Array.Resize(ref this.sourceFragmentationMassRanges, value);
                    }
                }
            }
        }

        public Range GetSourceFragmentationMassRange(int index)
        {
            if (index >= 0 && index < this.sourceFragmentationMassRanges.Length)
            {
                return (this.sourceFragmentationMassRanges[index]);
            }
            // A missing index returns a new 0 to 0 range instead of throwing.
            return new Range(0d, 0d);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetSourceFragmentationMassRange(int index, Range value)
        {
            if (index >= 0 && index < this.sourceFragmentationMassRanges.Length)
            {
                this.sourceFragmentationMassRanges[index] = value;
                return (true);
            }
            return (false);
        }

        //---------------------------------------------------
        // Mass Calibrator array methods
        //---------------------------------------------------

        public Int32 MassCalibratorCount
        {
            get { return this.massCalibrators.Length; }
            // Follows the same sizing rule as the fragmentation range count: negative values are
            // ignored, existing calibrators up to the new length are kept, and new slots are zero.
            set
            {
                if (value >= 0)
                {
                    if (this.massCalibrators == null)
                    {
                        this.massCalibrators = new Double[value];
                    }
                    else
                    {
                        Array.Resize(ref this.massCalibrators, value);
                    }
                }
            }
        }

        public Double GetMassCalibrator(int index)
        {
            if (index >= 0 && index < this.massCalibrators.Length)
            {
                return (this.massCalibrators[index]);
            }
            return 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetMassCalibrator(int index, Double value)
        {
            if (index >= 0 && index < this.massCalibrators.Length)
            {
                this.massCalibrators[index] = value;
                return (true);
            }
            return (false);
        }

        //---------------------------------------------------
        // Initialize methods
        //---------------------------------------------------
        protected override void OnInitializeMassArrays(int count)
        {
            // Only isolationWidths follows the mass count passed in by the base; a negative count
            // leaves the array unchanged. Resizing keeps earlier widths, so growing from 1 to 3
            // keeps width 0 and adds two zeros.
            if (count >= 0)
            {
                if (this.isolationWidths == null)
                {
                    this.isolationWidths = new Double[count];
                }
                else
                {
                    Array.Resize(ref this.isolationWidths, count);
                }
            }
        }

        /// <summary>
        /// This type keeps no array tied to the fragmentation info count, so nothing is resized
        /// here.
        /// </summary>
        protected override void OnInitializeFragmentationInfoArrays(int count)
        {
        }



        //---------------------------------------------------
        // Private methods
        //---------------------------------------------------
        private void ResizeLocalMassArrays(int size)
        {
            // Applies the same non-negative resize of isolationWidths as OnInitializeMassArrays.
            if (size >= 0)
            {
                if (this.isolationWidths == null)
                {
                    this.isolationWidths = new Double[size];
                }
                else
                {
                    Array.Resize(ref this.isolationWidths, size);
                }
            }
        }
    }
}
