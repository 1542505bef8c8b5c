using System;
using System.Collections.Generic;
using System.IO;

namespace BrimerelFisher.Foundation.Data
{
    /// <summary>
    /// One row of a sequence: the base of the acquisition sample. It carries the sequence row's
    /// columns, twenty user texts, and the external instrument method sections that are stored
    /// into the row's method file before acquisition.
    /// </summary>
    [Serializable]
    public class Sample : ICloneable
    {
        /// <summary>
        /// Number of user text columns of a sequence row.
        /// </summary>
        public const int UserTextCount = 20;

        private string[] _userText = new string[UserTextCount];

        private List<ExternalInstrumentMethodInformation> _externalMethods = new List<ExternalInstrumentMethodInformation>();

        public Sample() : this(string.Empty)
        {
        }

        public Sample(string instrumentMethodFileName) : this(instrumentMethodFileName, string.Empty, 0)
        {
        }

        public Sample(string instrumentMethodFileName, string vial, double injectionVolume)
        {
            Id = Guid.NewGuid();
            InstrumentMethodFileName = instrumentMethodFileName;
            Vial = vial;
            InjectionVolume = injectionVolume;
        }

        /// <summary>
        /// Copies every column of the sample under the given id.
        /// </summary>
        protected Sample(Sample sample, Guid id)
        {
            Id = id;
            Barcode = sample.Barcode;
            BarcodeStatus = sample.BarcodeStatus;
            CalibrationFileName = sample.CalibrationFileName;
            Comment = sample.Comment;
            DilutionFactor = sample.DilutionFactor;
            InjectionVolume = sample.InjectionVolume;
            InstrumentMethodFileName = sample.InstrumentMethodFileName;
            IsShutDownMethod = sample.IsShutDownMethod;
            IsStartUpMethod = sample.IsStartUpMethod;
            IstdAmount = sample.IstdAmount;
            Level = sample.Level;
            Path = sample.Path;
            ProcessingMethodFileName = sample.ProcessingMethodFileName;
            RawFileName = sample.RawFileName;
            Revision = sample.Revision;
            SampleId = sample.SampleId;
            SampleName = sample.SampleName;
            SampleType = sample.SampleType;
            SampleVolume = sample.SampleVolume;
            SampleWeight = sample.SampleWeight;
            Vial = sample.Vial;
            sample._userText.CopyTo(_userText, 0);
            _externalMethods.AddRange(sample._externalMethods);
        }

        public Guid Id { get; set; }

        public string Barcode { get; set; } = string.Empty;

        public BarcodeStatus BarcodeStatus { get; set; }

        public string CalibrationFileName { get; set; }

        public string Comment { get; set; }

        public double DilutionFactor { get; set; }

        public double InjectionVolume { get; set; }

        public string InstrumentMethodFileName { get; set; }

        public bool IsShutDownMethod { get; set; }

        public bool IsStartUpMethod { get; set; }

        public double IstdAmount { get; set; }

        public string Level { get; set; }

        /// <summary>
        /// Folder of the raw file.
        /// </summary>
        public string Path { get; set; }

        public string ProcessingMethodFileName { get; set; }

        /// <summary>
        /// Raw file name as entered in the sequence row, with or without folder and extension.
        /// </summary>
        public string RawFileName { get; set; }

        /// <summary>
        /// The raw file's full path: RawFileName under Path, with the raw file extension.
        /// </summary>
        public string RawFileNameFull
        {
            get
            {
                if (string.IsNullOrEmpty(RawFileName))
                {
                    return string.Empty;
                }
                string name = RawFileName.EndsWith(RawFileExtension, StringComparison.OrdinalIgnoreCase) ? RawFileName : RawFileName + RawFileExtension;
                return string.IsNullOrEmpty(Path) ? name : System.IO.Path.Combine(Path, name);
            }
        }

        /// <summary>
        /// Extension of a raw data file.
        /// </summary>
        public const string RawFileExtension = ".raw";

        public int Revision { get; set; }

        public string SampleId { get; set; }

        public string SampleName { get; set; }

        public SampleType SampleType { get; set; }

        public double SampleVolume { get; set; }

        public double SampleWeight { get; set; }

        public string Vial { get; set; }

        /// <summary>
        /// The twenty user text columns.
        /// </summary>
        public string[] UserText
        {
            get { return _userText; }
        }

        /// <summary>
        /// The instrument method sections that external programs attached to this row.
        /// </summary>
        public ExternalInstrumentMethodInformation[] GetExternalInstrumentMethodInformationArray()
        {
            return _externalMethods.ToArray();
        }

        /// <summary>
        /// A copy with the same id and its own user texts.
        /// </summary>
        public virtual object Clone()
        {
            var clone = (Sample)MemberwiseClone();
            clone._userText = (string[])_userText.Clone();
            clone._externalMethods = new List<ExternalInstrumentMethodInformation>(_externalMethods);
            return clone;
        }

        public void AddExternalInstrumentMethodInformation(ExternalInstrumentMethodInformation information)
        {
            _externalMethods.Add(information);
        }
    }

    /// <summary>
    /// An instrument method section from outside the instrument configuration: the section's
    /// device name, its text form and its binary data.
    /// </summary>
    [Serializable]
    public sealed class ExternalInstrumentMethodInformation
    {
        private readonly byte[] _data;

        public ExternalInstrumentMethodInformation(string name, string text, byte[] data)
        {
            Name = name;
            Text = text;
            _data = data ?? new byte[0];
        }

        public string Name { get; private set; }

        public string Text { get; private set; }

        /// <summary>
        /// Writes the section's binary data to the stream.
        /// </summary>
        public void GetBinaryData(Stream stream)
        {
            stream.Write(_data, 0, _data.Length);
        }
    }
}
