using System;

namespace BrimerelFisher.Foundation.IO
{
    ///<summary>
    /// This class stores to corresponding noise and baseline value at a given mass
    /// </summary>
    public class NoiseData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseData"/> class.
        /// </summary>
        /// <param name="length">The length.</param>
        public NoiseData(int length)
        {
            Length = length;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseData"/> class.
        /// </summary>
        public NoiseData()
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
                        baselineArray = new double[value];
                        noiseArray = new double[value];
                    }
                    else
                    {
                        Array.Resize(ref massArray, value);
                        Array.Resize(ref baselineArray, value);
                        Array.Resize(ref noiseArray, value);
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
        /// <returns><c>true</c> if the mass is OK <c>false</c> otherwise</returns>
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
        /// Sets the noise.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the noise OK <c>false</c> otherwise</returns>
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
        /// Sets the baseline.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the baseline OK <c>false</c> otherwise</returns>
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
        /// Determines whether the specified index is valid index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>
        ///   <c>true</c> if the specified index is valid index; otherwise,<c>false</c> .
        /// </returns>
        private bool IsValidIndex(int index)
        {
            return (0 <= index) && (index < arrayLength);
        }

        private int arrayLength;
        private double[] massArray;
        private double[] baselineArray;
        private double[] noiseArray;
    }
}
