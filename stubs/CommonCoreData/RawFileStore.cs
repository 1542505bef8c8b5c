// Stand-in for the instrument maker's data library (BrimerelFisher.CommonCore.Data): the raw file
// itself, in this stand-in's own plain XML form. A RawFile element holds the Header that the raw
// file writer saves (creator, user labels, sequence row, autosampler, instrument method) and a
// section per device (MS) that its device writer saves: run header, instrument, log headers, scan
// events, status, tune and error logs, and the scans with their profile, centroids and trailer
// extra values. Each writer replaces only its own element of the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;

namespace BrimerelFisher.CommonCore.Data
{
    internal static class RawFileXml
    {
        internal const int UserLabelCount = 20;

        /// <summary>
        /// Puts the element in the file in place of the one of the same name; fresh starts a new
        /// file.
        /// </summary>
        internal static void Replace(string file, XElement element, bool fresh)
        {
            XDocument document = fresh ? new XDocument(new XElement("RawFile")) : XDocument.Load(file);
            document.Root.Elements(element.Name).Remove();
            document.Root.Add(element);
            document.Save(file);
        }

        internal static bool IsFileError(Exception exception)
        {
            return exception is IOException || exception is UnauthorizedAccessException || exception is XmlException;
        }

        internal static XElement Values(string name, IEnumerable<object> values)
        {
            return new XElement(name, (values ?? new object[0]).Select(value => value == null
                ? new XElement("Value")
                : new XElement("Value", new XAttribute("Type", value.GetType().FullName), Text(value))));
        }

        internal static object[] Values(XElement element)
        {
            return element?.Elements("Value").Select(value => value.Attribute("Type") == null
                ? null
                : Convert.ChangeType(value.Value, Type.GetType((string)value.Attribute("Type")), CultureInfo.InvariantCulture)).ToArray();
        }

        internal static XElement Numbers(string name, double[] numbers)
        {
            return numbers == null ? null : new XElement(name, string.Join(" ", numbers.Select(number => Text(number))));
        }

        internal static double[] Numbers(XElement element)
        {
            return element?.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(number => double.Parse(number, CultureInfo.InvariantCulture)).ToArray();
        }

        internal static XElement Labels(string name, IEnumerable<IHeaderItem> items)
        {
            return new XElement(name, (items ?? new IHeaderItem[0]).Select(item => new XElement("Item", item.Label)));
        }

        private static string Text(object value)
        {
            return value is double || value is float ? ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture)
                                                      : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    internal sealed class RawFileWriter : IRawFileWriter
    {
        private readonly XElement _header = new XElement("Header");

        private readonly string[] _userLabels = new string[RawFileXml.UserLabelCount];

        private bool _isSaved;

        private Device[] _devices = new Device[0];

        /// <summary>
        /// With permitRenaming, an existing file keeps its name and this one is numbered
        /// (name_1.raw …); without it, the existing file is overwritten.
        /// </summary>
        internal RawFileWriter(string fileName, bool permitRenaming)
        {
            ErrorMessage = WarningMessage = string.Empty;
            RawFileName = fileName;
            for (int number = 1; permitRenaming && File.Exists(RawFileName); number++)
            {
                RawFileName = Path.Combine(Path.GetDirectoryName(fileName),
                    Path.GetFileNameWithoutExtension(fileName) + "_" + number + Path.GetExtension(fileName));
                WarningMessage = "The raw file is renamed to " + RawFileName;
            }
            string folder = Path.GetDirectoryName(Path.GetFullPath(RawFileName));
            if (!Directory.Exists(folder))
            {
                ErrorMessage = "The raw file's folder does not exist: " + folder;
            }
        }

        public bool IsError
        {
            get { return ErrorMessage.Length != 0; }
        }

        public string ErrorMessage { get; private set; }

        public string WarningMessage { get; private set; }

        public string RawFileName { get; private set; }

        /// <summary>
        /// The header is saved once more when the writer is disposed.
        /// </summary>
        public bool ShouldSaveChanges { get; set; }

        public bool UpdateSequenceRow(SampleInformation sampleInformation)
        {
            var row = new XElement("SequenceRow", SequenceFile.Columns.Select(column => column.GetValue(sampleInformation))
                .Zip(SequenceFile.Columns, (value, column) => value == null ? null : new XElement(column.Name, SequenceFile.ToText(value))));
            row.Add(sampleInformation.UserText.Select((text, index) => text == null ? null : new XElement("UserText", new XAttribute("Index", index), text)));
            return Update(row);
        }

        public bool UpdateUserLabels(string[] userLabels)
        {
            if (userLabels == null)
            {
                return false;
            }
            Array.Copy(userLabels, _userLabels, Math.Min(userLabels.Length, _userLabels.Length));
            return !IsError;
        }

        public bool UpdateUserLabel(string userLabel, int index)
        {
            if (index < 0 || index >= _userLabels.Length)
            {
                return false;
            }
            _userLabels[index] = userLabel;
            return !IsError;
        }

        public bool UpdateAutoSampler(AutoSamplerInformation autoSamplerInformation)
        {
            return Update(new XElement("AutoSampler", typeof(AutoSamplerInformation).GetProperties()
                .Select(property => new XAttribute(property.Name, Convert.ToString(property.GetValue(autoSamplerInformation), CultureInfo.InvariantCulture) ?? string.Empty))));
        }

        public bool UpdateCreationDate(DateTime creationDate)
        {
            _header.SetAttributeValue("CreationDate", creationDate.ToString("o", CultureInfo.InvariantCulture));
            return !IsError;
        }

        public bool UpdateCreatorId(string creatorId)
        {
            _header.SetAttributeValue("CreatorId", creatorId);
            return !IsError;
        }

        public bool UpdateCreatorLogon(string creatorLogon)
        {
            _header.SetAttributeValue("CreatorLogon", creatorLogon);
            return !IsError;
        }

        public bool StoreInstrumentMethod(string methodFileName, string[] deviceNames, string[] descriptions, bool replace)
        {
            if (!File.Exists(methodFileName) || (!replace && _header.Element("InstrumentMethod") != null))
            {
                return false;
            }
            return Update(new XElement("InstrumentMethod", new XAttribute("File", methodFileName),
                (deviceNames ?? new string[0]).Select((name, index) => new XElement("Device", new XAttribute("Name", name),
                    new XAttribute("Description", descriptions != null && index < descriptions.Length ? descriptions[index] ?? string.Empty : string.Empty)))));
        }

        public bool RefreshViewOfFile()
        {
            try
            {
                _devices = XDocument.Load(RawFileName).Root.Elements()
                    .Select(element => { Device device; return Enum.TryParse(element.Name.LocalName, out device) ? (Device?)device : null; })
                    .Where(device => device != null).Select(device => device.Value).ToArray();
                return true;
            }
            catch (Exception exception) when (RawFileXml.IsFileError(exception))
            {
                ErrorMessage = exception.Message;
                return false;
            }
        }

        public Device[] GetConnectedDevices()
        {
            return (Device[])_devices.Clone();
        }

        public bool SaveRawFile()
        {
            return SaveRawFile(false);
        }

        public bool SaveRawFile(bool inAcquisition)
        {
            if (IsError)
            {
                return false;
            }
            var header = new XElement(_header);
            header.Add(_userLabels.Select((label, index) => label == null ? null : new XElement("UserLabel", new XAttribute("Index", index), label)));
            try
            {
                RawFileXml.Replace(RawFileName, header, !_isSaved);
                _isSaved = true;
                return true;
            }
            catch (Exception exception) when (RawFileXml.IsFileError(exception))
            {
                ErrorMessage = exception.Message;
                return false;
            }
        }

        public void Dispose()
        {
            if (ShouldSaveChanges)
            {
                SaveRawFile();
            }
        }

        private bool Update(XElement element)
        {
            _header.Elements(element.Name).Remove();
            _header.Add(element);
            return !IsError;
        }
    }

    internal sealed class MassSpecDeviceWriter : IMassSpecDeviceWriter
    {
        private readonly string _rawFileName;

        private readonly XElement _section = new XElement(Device.MS.ToString());

        private bool _isPrepared;

        private object[] _trailerExtra;

        internal MassSpecDeviceWriter(string rawFileName)
        {
            _rawFileName = rawFileName;
            HasError = !File.Exists(rawFileName);
        }

        public bool HasError { get; private set; }

        public bool PrepareForRun(InstrumentData instrumentData, MassSpecGenericHeaders genericHeaders, IMassSpecRunHeaderInfo runHeaderInfo, IScanEvent[] scanEvents)
        {
            if (HasError || _isPrepared)
            {
                return false;
            }
            _section.Add(
                new XElement("RunHeader", new XAttribute("MassResolution", runHeaderInfo.MassResolution), new XAttribute("Precision", runHeaderInfo.Precision),
                    new XAttribute("Comment1", runHeaderInfo.Comment1 ?? string.Empty), new XAttribute("Comment2", runHeaderInfo.Comment2 ?? string.Empty),
                    new XAttribute("ExpectedRunTime", runHeaderInfo.ExpectedRunTime)),
                new XElement("Instrument", new XAttribute("Name", instrumentData.Name ?? string.Empty),
                    new XAttribute("Model", instrumentData.Model ?? string.Empty), new XAttribute("SerialNumber", instrumentData.SerialNumber ?? string.Empty)),
                RawFileXml.Labels("StatusLogHeader", genericHeaders.StatusLogHeader),
                RawFileXml.Labels("TrailerExtraHeader", genericHeaders.TrailerExtraHeader),
                RawFileXml.Labels("TuneHeader", genericHeaders.TuneHeader),
                (scanEvents ?? new IScanEvent[0]).Select(scanEvent => new XElement("ScanEvent", scanEvent.Filter)));
            _isPrepared = true;
            return Save();
        }

        public bool WriteStatusLog(double retentionTime, object[] values)
        {
            return Write(RawFileXml.Values("StatusLog", values), new XAttribute("Time", retentionTime));
        }

        public bool WriteTuneData(object[] values)
        {
            return Write(RawFileXml.Values("Tune", values));
        }

        public bool WriteErrorLog(float retentionTime, string message)
        {
            return Write(new XElement("Error", message), new XAttribute("Time", retentionTime));
        }

        public bool WriteTrailerExtraData(object[] values)
        {
            _trailerExtra = values;
            return _isPrepared && !HasError;
        }

        public bool WriteInstData(IMsInstrumentData scanData)
        {
            ScanStatistics statistics = scanData.StatisticsData ?? new ScanStatistics();
            var scan = new XElement("Scan",
                new XAttribute("StartTime", statistics.StartTime), new XAttribute("TIC", statistics.TIC),
                new XAttribute("Event", scanData.EventData?.Filter ?? string.Empty),
                RawFileXml.Numbers("Positions", scanData.ScanData?.Positions),
                RawFileXml.Numbers("Intensities", scanData.ScanData?.Intensities),
                RawFileXml.Numbers("CentroidMasses", scanData.CentroidData?.Masses),
                RawFileXml.Numbers("CentroidIntensities", scanData.CentroidData?.Intensities),
                RawFileXml.Numbers("Noise", scanData.NoiseData),
                RawFileXml.Numbers("Frequencies", scanData.Frequencies),
                _trailerExtra == null ? null : RawFileXml.Values("TrailerExtra", _trailerExtra));
            _trailerExtra = null;
            return Write(scan);
        }

        public void Dispose()
        {
            if (_isPrepared)
            {
                Save();
                _isPrepared = false;
            }
        }

        private bool Write(XElement element, XAttribute time = null)
        {
            if (!_isPrepared || HasError)
            {
                return false;
            }
            element.Add(time);
            _section.Add(element);
            return true;
        }

        private bool Save()
        {
            try
            {
                RawFileXml.Replace(_rawFileName, _section, false);
            }
            catch (Exception exception) when (RawFileXml.IsFileError(exception))
            {
                HasError = true;
            }
            return !HasError;
        }
    }

    internal sealed class RawFileReader : IRawDataPlus
    {
        private readonly XElement _root;

        private XElement _device;

        internal RawFileReader(string fileName)
        {
            try
            {
                _root = XDocument.Load(fileName).Root;
            }
            catch (Exception exception) when (RawFileXml.IsFileError(exception))
            {
            }
            IsOpen = _root != null && _root.Name == "RawFile";
        }

        public bool IsOpen { get; private set; }

        public bool IsError
        {
            get { return !IsOpen; }
        }

        public string[] UserLabel
        {
            get
            {
                var labels = new string[RawFileXml.UserLabelCount];
                foreach (XElement label in _root.Elements("Header").Elements("UserLabel"))
                {
                    labels[(int)label.Attribute("Index")] = label.Value;
                }
                return labels;
            }
        }

        public InstrumentSelection SelectedInstrument { get; private set; }

        public RunHeader RunHeaderEx
        {
            get
            {
                XElement runHeader = Selected.Element("RunHeader");
                int scans = Selected.Elements("Scan").Count();
                return new RunHeader
                {
                    FirstSpectrum = Math.Min(1, scans),
                    LastSpectrum = scans,
                    StatusLogCount = Selected.Elements("StatusLog").Count(),
                    TrailerExtraCount = Selected.Elements("Scan").Elements("TrailerExtra").Count(),
                    TuneDataCount = Selected.Elements("Tune").Count(),
                    ErrorLogCount = Selected.Elements("Error").Count(),
                    MassResolution = (double)runHeader.Attribute("MassResolution"),
                    FilterMassPrecision = (int)runHeader.Attribute("Precision")
                };
            }
        }

        public IScanEvent[] ScanEvents
        {
            get { return Selected.Elements("ScanEvent").Select(scanEvent => (IScanEvent)new ScanEvent(scanEvent.Value)).ToArray(); }
        }

        /// <summary>
        /// Throws when the file has no such device.
        /// </summary>
        public void SelectInstrument(Device deviceType, int index)
        {
            _device = _root.Elements(deviceType.ToString()).ElementAtOrDefault(index - 1);
            if (_device == null)
            {
                throw new ArgumentException("The raw file has no " + deviceType + " device " + index, "index");
            }
            SelectedInstrument = new InstrumentSelection(deviceType, index);
        }

        public HeaderItem[] GetStatusLogHeaderInformation()
        {
            return Labels("StatusLogHeader");
        }

        public HeaderItem[] GetTrailerExtraHeaderInformation()
        {
            return Labels("TrailerExtraHeader");
        }

        public HeaderItem[] GetTuneDataHeaderInformation()
        {
            return Labels("TuneHeader");
        }

        public InstrumentData GetInstrumentData()
        {
            XElement instrument = Selected.Element("Instrument");
            return new InstrumentData
            {
                Name = (string)instrument.Attribute("Name"),
                Model = (string)instrument.Attribute("Model"),
                SerialNumber = (string)instrument.Attribute("SerialNumber")
            };
        }

        public ScanStatistics GetScanStatsForScanNumber(int scanNumber)
        {
            XElement scan = Scan(scanNumber);
            return new ScanStatistics { ScanNumber = scanNumber, StartTime = (double)scan.Attribute("StartTime"), TIC = (double)scan.Attribute("TIC") };
        }

        public LogEntry GetStatusLogEntry(double retentionTime)
        {
            XElement[] entries = Selected.Elements("StatusLog").ToArray();
            return Entry(entries.LastOrDefault(entry => (double)entry.Attribute("Time") <= retentionTime) ?? entries.FirstOrDefault());
        }

        public LogEntry GetStatusLogEntry(int index)
        {
            return Entry(Selected.Elements("StatusLog").ElementAt(index));
        }

        public object[] GetTuneDataValues(int index)
        {
            return RawFileXml.Values(Selected.Elements("Tune").ElementAt(index));
        }

        public ErrorLogItem GetErrorLogItem(int index)
        {
            XElement error = Selected.Elements("Error").ElementAt(index);
            return new ErrorLogItem { RetentionTime = (double)error.Attribute("Time"), Message = error.Value };
        }

        public SegmentedScan GetSegmentedScanFromScanNumber(int scanNumber, ScanStatistics statistics)
        {
            ScanStatistics read = GetScanStatsForScanNumber(scanNumber);
            if (statistics != null)
            {
                statistics.ScanNumber = read.ScanNumber;
                statistics.StartTime = read.StartTime;
                statistics.TIC = read.TIC;
            }
            XElement scan = Scan(scanNumber);
            return new SegmentedScan { Positions = RawFileXml.Numbers(scan.Element("Positions")), Intensities = RawFileXml.Numbers(scan.Element("Intensities")) };
        }

        public IScanEvent GetScanEventForScanNumber(int scanNumber)
        {
            return new ScanEvent((string)Scan(scanNumber).Attribute("Event"));
        }

        public AdvancedPacketData GetAdvancedPacketData(int scanNumber)
        {
            XElement scan = Scan(scanNumber);
            return new AdvancedPacketData
            {
                CentroidData = scan.Element("CentroidMasses") == null ? null : new CentroidStream
                {
                    Masses = RawFileXml.Numbers(scan.Element("CentroidMasses")),
                    Intensities = RawFileXml.Numbers(scan.Element("CentroidIntensities"))
                },
                NoiseData = RawFileXml.Numbers(scan.Element("Noise")),
                Frequencies = RawFileXml.Numbers(scan.Element("Frequencies"))
            };
        }

        public object[] GetTrailerExtraValues(int scanNumber)
        {
            return RawFileXml.Values(Scan(scanNumber).Element("TrailerExtra")) ?? new object[0];
        }

        public void Dispose()
        {
        }

        private XElement Selected
        {
            get
            {
                if (_device == null)
                {
                    throw new InvalidOperationException("No instrument is selected");
                }
                return _device;
            }
        }

        private XElement Scan(int scanNumber)
        {
            XElement scan = scanNumber < 1 ? null : Selected.Elements("Scan").ElementAtOrDefault(scanNumber - 1);
            if (scan == null)
            {
                throw new ArgumentOutOfRangeException("scanNumber", scanNumber, "No such scan");
            }
            return scan;
        }

        private HeaderItem[] Labels(string name)
        {
            return Selected.Elements(name).Elements("Item").Select(item => new HeaderItem(item.Value)).ToArray();
        }

        private static LogEntry Entry(XElement entry)
        {
            return entry == null ? null : new LogEntry { Time = (double)entry.Attribute("Time"), Values = RawFileXml.Values(entry) };
        }
    }
}
