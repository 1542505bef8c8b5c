/*
 * Holds one scan as three parallel arrays (positions, intensities and per-point PeakOptions flags)
 * plus a scan number. The Length setter keeps all three arrays the same size. Both constructors go
 * through Length, so the arrays are never null after construction.
 */
namespace BrimerelFisher.Foundation.IO
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    public class ScanData
    {
        /// <summary>
        /// Mirrors the length of all three arrays and is only updated after they have been resized.
        /// </summary>
        private int arrayLength;
        private int scan;

        private double[] positionsArray;
        private double[] intensitiesArray;

        private PeakOptions[] flagsArray;

        public ScanData(int length)
        {
            Length = length;
        }

        public ScanData()
        {
            Length = 0;
        }

        public int Length
        {
            get
            {
                return arrayLength;
            }

            set
            {
                // A negative length is ignored, leaving the arrays and Length unchanged.
                if (value >= 0)
                {
                    if (positionsArray == null)
                    {
                        positionsArray = new double[value];
                    }
                    else
                    {
                        // Array.Resize keeps existing elements up to the new size, pads with zeros
                        // or default flags, and allocates a new array when the size changes. For
                        // example, going from 3 to 5 keeps the first three values and adds two
                        // zeros.
                        Array.Resize(ref positionsArray, value);
                    }

                    if (intensitiesArray == null)
                    {
                        intensitiesArray = new double[value];
                    }
                    else
                    {
                        Array.Resize(ref intensitiesArray, value);
                    }

                    if (flagsArray == null)
                    {
                        flagsArray = new PeakOptions[value];
                    }
                    else
                    {
                        Array.Resize(ref flagsArray, value);
                    }

                    arrayLength = value;
                }
            }
        }

        public int ScanNumber
        {
            get
            {
                return scan;
            }

            set
            {
                // Zero and negative values are ignored, so ScanNumber stays 0 until a positive
                // number is set.
                if (value > 0)
                {
                    scan = value;
                }
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public double[] PositionsArray
        {
            get
            {
                // Returns the live internal array, so callers can fill it in place; a later Length
                // change replaces it with a new array.
                return positionsArray;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public double[] IntensitiesArray
        {
            get
            {
                return intensitiesArray;
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public PeakOptions[] FlagsArray
        {
            get
            {
                return flagsArray;
            }
        }
    }
}
