// Stand-in for the instrument maker's data library (BrimerelFisher.CommonCore.Data): a sequence
// row as sequence files and raw files store it. Only the members the suite calls.
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.CommonCore.Data.Business
{
    public class SampleInformation
    {
        public SampleInformation()
        {
            UserText = new string[20];
        }

        public int RowNumber { get; set; }

        public string SampleName { get; set; }

        public string SampleId { get; set; }

        public SampleType SampleType { get; set; }

        public string Path { get; set; }

        public string RawFileName { get; set; }

        public string InstrumentMethodFile { get; set; }

        public string ProcessingMethodFile { get; set; }

        public string CalibrationFile { get; set; }

        public string CalibrationLevel { get; set; }

        public string Vial { get; set; }

        public double InjectionVolume { get; set; }

        public double SampleWeight { get; set; }

        public double SampleVolume { get; set; }

        public double IstdAmount { get; set; }

        public double DilutionFactor { get; set; }

        public string Barcode { get; set; }

        public BarcodeStatus BarcodeStatus { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The row's twenty user text columns.
        /// </summary>
        public string[] UserText { get; private set; }
    }

    /// <summary>
    /// Kinds of instrument a raw file holds data of.
    /// </summary>
    public enum Device
    {
        MS
    }
}

namespace BrimerelFisher.CommonCore.Data.FilterEnums
{
    /// <summary>
    /// Whether a scan filter item must be on, must be off, or is not tested.
    /// </summary>
    public enum TriState
    {
        On,
        Off,
        Any
    }
}
