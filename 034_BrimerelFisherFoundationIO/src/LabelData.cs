using System;

namespace BrimerelFisher.Foundation.IO
{
    ///<summary>
    /// This class contains the label data for a scan
    ///</summary>
    public class LabelData
    {
        /// <summary>
        /// Flags describing a label peak.
        /// </summary>
        [Flags]
        public enum LabelOptions : byte
        {
            None = 0x00,

            Fragmented = 0x01,

            Merged = 0x02,

            Reference = 0x04,

            Exception = 0x08,

            Modified = 0x10,

            Saturated = 0x20
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelData"/> class.
        /// </summary>
        /// <param name="length">The length.</param>
        public LabelData(int length)
        {
            Length = length;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelData"/> class.
        /// </summary>
        public LabelData()
        {
            Length = 0;
        }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length
        {
            get
            {
                return arrayLength;
            }

            set
            {
                if (value >= 0)
                {
                    arrayLength = value;

                    if (null == massArray)
                    {
                        massArray = new double[value];
                        intensityArray = new double[value];
                        resolutionArray = new double[value];
                        baselineArray = new double[value];
                        noiseArray = new double[value];
                        chargeArray = new double[value];
                        flagsArray = new LabelOptions[value];
                    }
                    else
                    {
                        Array.Resize(ref massArray, value);
                        Array.Resize(ref intensityArray, value);
                        Array.Resize(ref resolutionArray, value);
                        Array.Resize(ref baselineArray, value);
                        Array.Resize(ref noiseArray, value);
                        Array.Resize(ref chargeArray, value);
                        Array.Resize(ref flagsArray, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the mass array.
        /// </summary>
        /// <value>The mass array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591
        public double[] MassArray
        {
            get { return massArray; }
        }

        /// <summary>
        /// Gets the intensity array.
        /// </summary>
        /// <value>The intensity array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591
        public double[] IntensityArray
        {
            get { return intensityArray; }
        }

        /// <summary>
        /// Gets the resolution array.
        /// </summary>
        /// <value>The resolution array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591
        public double[] ResolutionArray
        {
            get { return resolutionArray; }
        }

        /// <summary>
        /// Gets the baseline array.
        /// </summary>
        /// <value>The baseline array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591
        public double[] BaselineArray
        {
            get { return baselineArray; }
        }

        /// <summary>
        /// Gets the noise array.
        /// </summary>
        /// <value>The noise array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591
        public double[] NoiseArray
        {
            get { return noiseArray; }
        }

        /// <summary>
        /// Gets the charge array.
        /// </summary>
        /// <value>The charge array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591
        public double[] ChargeArray
        {
            get { return chargeArray; }
        }

        /// <summary>
        /// Gets the flags array.
        /// </summary>
        /// <value>The flags array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591

        public LabelOptions[] FlagsArray
        {
            get { return flagsArray; }
        }

        /// <summary>
        /// Gets the mass.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The mass.</returns>
        public double GetMass(int index)
        {
            if (IsValidIndex(index))
            {
                return massArray[index];
            }

            return 0.0;
        }

        /// <summary>
        /// Sets the mass.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns>True - return ok.</returns>
        public bool SetMass(int index, double value)
        {
            if (IsValidIndex(index))
            {
                massArray[index] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the intensity.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The intensity.</returns>
        public double GetIntensity(int index)
        {
            if (IsValidIndex(index))
            {
                return intensityArray[index];
            }

            return 0.0;
        }

        /// <summary>
        /// Sets the intensity.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the returned value is ok <c>false</c> otherwise.
        /// </returns>
        public bool SetIntensity(int index, double value)
        {
            if (IsValidIndex(index))
            {
                intensityArray[index] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the resolution.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The resolution.</returns>
        public double GetResolution(int index)
        {
            if (IsValidIndex(index))
            {
                return resolutionArray[index];
            }

            return 0.0;
        }

        /// <summary>
        /// Sets the resolution.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the resolution OK <c>false</c> otherwise.
        /// </returns>
        public bool SetResolution(int index, double value)
        {
            if (IsValidIndex(index))
            {
                resolutionArray[index] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the baseline.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The baseline.</returns>
        public double GetBaseline(int index)
        {
            if (IsValidIndex(index))
            {
                return baselineArray[index];
            }

            return 0.0;
        }

        /// <summary>
        /// Sets the baseline.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the baseline is OK <c>false</c> otherwise.
        /// </returns>
        public bool SetBaseline(int index, double value)
        {
            if (IsValidIndex(index))
            {
                baselineArray[index] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the noise.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The noise.</returns>
        public double GetNoise(int index)
        {
            if (IsValidIndex(index))
            {
                return noiseArray[index];
            }

            return 0.0;
        }

        /// <summary>
        /// Sets the noise.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the noise OK <c>false</c> otherwise.
        /// </returns>
        public bool SetNoise(int index, double value)
        {
            if (IsValidIndex(index))
            {
                noiseArray[index] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the charge.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The charge.</returns>
        public double GetCharge(int index)
        {
            if (IsValidIndex(index))
            {
                return chargeArray[index];
            }

            return 0.0;
        }

        /// <summary>
        /// Sets the charge.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns>
        ///   <c>true</c> if the charge OK <c>false</c> otherwise.
        /// </returns>
        public bool SetCharge(int index, double value)
        {
            if (IsValidIndex(index))
            {
                chargeArray[index] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The <see cref="LabelOptions"/>.</returns>
        public LabelOptions GetOptions(int index)
        {
            if (IsValidIndex(index))
            {
                return flagsArray[index];
            }

            return LabelOptions.None;
        }

        /// <summary>
        /// Sets the options.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="flags">The flags.</param>
        /// <returns>
        ///   <c>true</c> if the options OK <c>false</c> otherwise.
        /// </returns>
        public bool SetOptions(int index, LabelOptions flags)
        {
            if (IsValidIndex(index))
            {
                flagsArray[index] = flags;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is fragmented.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if the data is fragmented <c>false</c> otherwise.
        /// </returns>
        public bool IsFragmented(int index)
        {
            if (IsValidIndex(index))
            {
                return (flagsArray[index] & LabelOptions.Fragmented) != 0;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is merged.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if the dat is merged <c>false</c> otherwise.
        /// </returns>
        public bool IsMerged(int index)
        {
            if (IsValidIndex(index))
            {
                return ((flagsArray[index] & LabelOptions.Merged) != 0);
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified index is reference.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if the specified index is reference; otherwise, <c>false</c>.
        /// </returns>
        public bool IsReference(int index)
        {
            if (IsValidIndex(index))
            {
                return ((flagsArray[index] & LabelOptions.Reference) != 0);
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is exception.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if the data is exception <c>false</c> otherwise.
        /// </returns>
        public bool IsException(int index)
        {
            if (IsValidIndex(index))
            {
                return (flagsArray[index] & LabelOptions.Exception) != 0;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is modified.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if the data is modified <c>false</c> otherwise.
        /// </returns>
        public bool IsModified(int index)
        {
            if (IsValidIndex(index))
            {
                return ((flagsArray[index] & LabelOptions.Modified) != 0);
            }

            return false;
        }

        /// <summary>
        /// Determines whether this instance is saturated.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if the data is saturated <c>false</c> otherwise.
        /// </returns>
        public bool IsSaturated(int index)
        {
            if (IsValidIndex(index))
            {
                return ((flagsArray[index] & LabelOptions.Saturated) != 0);
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified index is valid index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if the specified index is valid index; otherwise,<c>false</c> .
        /// </returns>
        private bool IsValidIndex(int index)
        {
            return (index >= 0 && index < arrayLength);
        }

        /// <summary>
        /// Sets all the values in the SetAllValues.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="mass">The mass.</param>
        /// <param name="intensity">The intensity.</param>
        /// <param name="resolution">The resolution.</param>
        /// <param name="baseline">The baseline.</param>
        /// <param name="noise">The noise.</param>
        /// <param name="charge">The charge.</param>
        /// <param name="flags">The flags.</param>
        internal void
        SetAllValues(int index, double mass, double intensity, double resolution, double baseline, double noise, double charge, LabelOptions flags)
        {
            massArray[index] = mass;
            intensityArray[index] = intensity;
            resolutionArray[index] = resolution;
            baselineArray[index] = baseline;
            noiseArray[index] = noise;
            chargeArray[index] = charge;
            flagsArray[index] = flags;
        }

        private int arrayLength;
        private double[] massArray;
        private double[] intensityArray;
        private double[] resolutionArray;
        private double[] baselineArray;
        private double[] noiseArray;
        private double[] chargeArray;
        private LabelOptions[] flagsArray;
    }
}
