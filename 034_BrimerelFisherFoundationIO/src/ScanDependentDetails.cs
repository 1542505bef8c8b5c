namespace BrimerelFisher.Foundation.IO
{
    /// <summary>
    /// This is a data structure to define the scan dependent information.
    /// </summary>
    public class ScanDependentDetails
    {
        private int _scanIndex;
        private string _filterString;
        private double[] _precursorArray;
        private double[] _isolationWidthArray;

        /// <summary>
        /// Constructor for ScanDependentDetails structure
        /// </summary>
        /// <param name="scanIndex">The scan number</param>
        /// <param name="filterString">the filterString of the scan</param>
        /// <param name="precursorArray">The precursor charge array information</param>
        /// <param name="isolationWidthArray">The multiple isolation width array information</param>
        public ScanDependentDetails(int scanIndex, string filterString, double[] precursorArray, double[] isolationWidthArray)
        {
            _scanIndex = scanIndex;
            _filterString = filterString;
            _precursorArray = precursorArray;
            _isolationWidthArray = isolationWidthArray;
        }

        /// <summary>
        /// Default constructor for ScanDependentDetails structure
        /// </summary>
        public ScanDependentDetails()
        {
        }

        /// <summary>
        /// Gets or sets the scan index.
        /// </summary>
        /// <value>The scan index.</value>
        public int ScanIndex
        {
            get { return _scanIndex; }
            set { _scanIndex = value; }
        }

        /// <summary>
        /// Gets or sets the filter string.
        /// </summary>
        /// <value>The filter string.</value>
        public string FilterString
        {
            get { return _filterString; }
            set { _filterString = value; }
        }

        /// <summary>
        /// Gets or sets the precursor array.
        /// </summary>
        /// <value>The precursor array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591
        public double[] PrecursorArray
        {
            get { return _precursorArray; }
            set { _precursorArray = value; }
        }

        /// <summary>
        /// Gets or sets the isolation width array.
        /// </summary>
        /// <value>The isolation width array.</value>
#pragma warning disable 1591
#if CODE_ANALYSIS
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
#endif
#pragma warning restore 1591
        public double[] IsolationWidthArray
        {
            get { return _isolationWidthArray; }
            set { _isolationWidthArray = value; }
        }
    }
}
