using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.Foundation.Acquisition
{
    /// <summary>
    /// A sequence submitted for acquisition: its samples (rows, with any startup and shutdown
    /// method rows) and the parameters of the acquisition. The serialized form is
    /// DataContractAcquisitionSequence.
    /// </summary>
    [Serializable]
    public sealed class AcquisitionSequence : ICloneable
    {
        private AcquisitionSampleCollection _samples;

        private AcquisitionParameters _parameters;

        public AcquisitionSequence(string name, AcquisitionSampleCollection samples, AcquisitionParameters parameters, BracketType bracketType)
        {
            Id = Guid.NewGuid();
            Name = name;
            ApplicationName = AppDomain.CurrentDomain.FriendlyName;
            BracketType = bracketType;
            _samples = samples ?? new AcquisitionSampleCollection();
            _parameters = parameters;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The submitting application; the legacy server reports it as the client's name.
        /// </summary>
        public string ApplicationName { get; set; }

        public BracketType BracketType { get; private set; }

        public AcquisitionParameters AcquisitionParameters
        {
            get { return _parameters; }
        }

        public AcquisitionSampleCollection AcquisitionSamples
        {
            get { return _samples; }
        }

        public bool IsEmpty
        {
            get { return 0 == _samples.Count; }
        }

        public bool HasError
        {
            get { return _samples.Any(sample => sample.HasError); }
        }

        public bool HasPreAcquisitionProgram
        {
            get { return !string.IsNullOrEmpty(_parameters.PreAcquisitionProgram.CommandLine); }
        }

        public bool HasPostAcquisitionProgram
        {
            get { return !string.IsNullOrEmpty(_parameters.PostAcquisitionProgram.CommandLine); }
        }

        /// <summary>
        /// A copy with the same id whose parameters and samples can be changed independently.
        /// </summary>
        public object Clone()
        {
            var clone = (AcquisitionSequence)MemberwiseClone();
            clone._parameters = (AcquisitionParameters)_parameters.Clone();
            clone._samples = new AcquisitionSampleCollection();
            foreach (AcquisitionSample sample in _samples)
            {
                clone._samples.Add((AcquisitionSample)sample.Clone());
            }
            return clone;
        }

        public string SerializedWcfDataContract
        {
            get
            {
                var dc = new DataContractAcquisitionSequence
                {
                    Id = Id,
                    Name = Name,
                    ApplicationName = ApplicationName,
                    BracketType = BracketType,
                    AcquisitionParameters = new DataContractAcquisitionParameters(_parameters),
                    IsEmpty = IsEmpty,
                    HasError = HasError,
                    HasPreAcquisitionProgram = HasPreAcquisitionProgram,
                    HasPostAcquisitionProgram = HasPostAcquisitionProgram
                };
                foreach (AcquisitionSample sample in _samples)
                {
                    dc.AcquisitionSamples.Add(DataContractSerializationHelper.FromXml<DataContractAcquisitionSample>(sample.SerializedWcfDataContract));
                }
                return DataContractSerializationHelper.ToXml(dc);
            }
        }

        /// <summary>
        /// Rebuilds a sequence, with its id, from SerializedWcfDataContract's text; null for null or
        /// empty text.
        /// </summary>
        public static AcquisitionSequence Create(string serializedWcfDataContract)
        {
            if (string.IsNullOrEmpty(serializedWcfDataContract))
            {
                return null;
            }
            var dc = DataContractSerializationHelper.FromXml<DataContractAcquisitionSequence>(serializedWcfDataContract);
            var samples = new AcquisitionSampleCollection();
            foreach (DataContractAcquisitionSample dcSample in dc.AcquisitionSamples)
            {
                samples.Add(AcquisitionSample.Create(DataContractSerializationHelper.ToXml(dcSample)));
            }
            return new AcquisitionSequence(dc.Name, samples, dc.AcquisitionParameters.ToAcquisitionParameters(), dc.BracketType)
            {
                Id = dc.Id,
                ApplicationName = dc.ApplicationName
            };
        }
    }

    /// <summary>
    /// The samples of a sequence in run order, also found by their id.
    /// </summary>
    [Serializable]
    public sealed class AcquisitionSampleCollection : Collection<AcquisitionSample>
    {
        public AcquisitionSample this[Guid id]
        {
            get { return this.FirstOrDefault(sample => sample.Id == id); }
        }

        public bool Contains(Guid id)
        {
            return 0 <= IndexOf(id);
        }

        /// <summary>
        /// The position of the sample with this id; -1 when there is none.
        /// </summary>
        public int IndexOf(Guid id)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Removes the sample with this id; false when there is none.
        /// </summary>
        public bool Remove(Guid id)
        {
            int index = IndexOf(id);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }
    }

    /// <summary>
    /// Wire form of AcquisitionParameters.
    /// </summary>
    [DataContract]
    public class DataContractAcquisitionParameters
    {
        public DataContractAcquisitionParameters()
        {
        }

        public DataContractAcquisitionParameters(AcquisitionParameters parameters)
        {
            UserName = parameters.UserName;
            ShouldStartWhenReady = parameters.ShouldStartWhenReady;
            PostRunMode = parameters.PostRunMode;
            DeviceNames = parameters.DeviceNames;
            StartDeviceIndex = parameters.StartDeviceIndex;
            TrayName = parameters.TrayName;
            UserLabels = parameters.UserLabels;
            PreAcquisitionProgram = parameters.PreAcquisitionProgram;
            PostAcquisitionProgram = parameters.PostAcquisitionProgram;
            FinalDestinationFolder = parameters.FinalDestinationFolder;
            BarcodeErrorAction = parameters.BarcodeErrorAction;
            OriginalSequenceFileName = parameters.OriginalSequenceFileName;
            WorkingSequenceFileName = parameters.WorkingSequenceFileName;
        }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public bool ShouldStartWhenReady { get; set; }

        [DataMember]
        public DeviceOperatingMode PostRunMode { get; set; }

        [DataMember]
        public string[] DeviceNames { get; set; }

        [DataMember]
        public int StartDeviceIndex { get; set; }

        [DataMember]
        public string TrayName { get; set; }

        [DataMember]
        public string[] UserLabels { get; set; }

        [DataMember]
        public Program PreAcquisitionProgram { get; set; }

        [DataMember]
        public Program PostAcquisitionProgram { get; set; }

        [DataMember]
        public string FinalDestinationFolder { get; set; }

        [DataMember]
        public BarcodeErrorAction BarcodeErrorAction { get; set; }

        [DataMember]
        public string OriginalSequenceFileName { get; set; }

        [DataMember]
        public string WorkingSequenceFileName { get; set; }

        public AcquisitionParameters ToAcquisitionParameters()
        {
            return new AcquisitionParameters(UserName, ShouldStartWhenReady, PostRunMode, DeviceNames, StartDeviceIndex, TrayName,
                UserLabels, PreAcquisitionProgram, PostAcquisitionProgram, FinalDestinationFolder)
            {
                BarcodeErrorAction = BarcodeErrorAction,
                OriginalSequenceFileName = OriginalSequenceFileName,
                WorkingSequenceFileName = WorkingSequenceFileName
            };
        }
    }

    /// <summary>
    /// Wire form of AcquisitionSample.
    /// </summary>
    [DataContract]
    public class DataContractAcquisitionSample
    {
        public DataContractAcquisitionSample()
        {
            Initialize();
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            Initialize();
        }

        void Initialize()
        {
            if (UserText == null)
            {
                UserText = new List<string>();
            }
        }

        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Barcode { get; set; }
        [DataMember] public BarcodeStatus BarcodeStatus { get; set; }
        [DataMember] public string CalibrationFileName { get; set; }
        [DataMember] public string Comment { get; set; }
        [DataMember] public bool RequiresRun { get; set; }
        [DataMember] public bool RequiresInjection { get; set; }
        [DataMember] public bool RequiresAcquisition { get; set; }
        [DataMember] public SampleStatus Status { get; set; }
        [DataMember] public bool HasError { get; set; }
        [DataMember] public double DilutionFactor { get; set; }
        [DataMember] public double InjectionVolume { get; set; }
        [DataMember] public string InstrumentMethodFileName { get; set; }
        [DataMember] public bool IsShutDownMethod { get; set; }
        [DataMember] public bool IsStartUpMethod { get; set; }
        [DataMember] public double IstdAmount { get; set; }
        [DataMember] public string Level { get; set; }
        [DataMember] public string Path { get; set; }
        [DataMember] public string ProcessingMethodFileName { get; set; }
        [DataMember] public string RawFileName { get; set; }
        [DataMember] public string RawFileNameFull { get; set; }
        [DataMember] public int Revision { get; set; }
        [DataMember] public string SampleId { get; set; }
        [DataMember] public string SampleName { get; set; }
        [DataMember] public SampleType SampleType { get; set; }
        [DataMember] public double SampleVolume { get; set; }
        [DataMember] public double SampleWeight { get; set; }
        [DataMember] public string Vial { get; set; }
        [DataMember] public List<string> UserText { get; set; }
    }
}
