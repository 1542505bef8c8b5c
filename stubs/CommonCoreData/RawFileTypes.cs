// Stand-in for the instrument maker's data library (BrimerelFisher.CommonCore.Data): the raw file
// types that the raw file writer (011) and the acquisition service use. Only the members the suite
// calls. The raw file is this stand-in's own plain XML form (RawFileStore.cs).
using System;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.Foundation.Data;

namespace BrimerelFisher.CommonCore.Data.Interfaces
{
    /// <summary>
    /// A raw file being made: its header (sample row, user labels, autosampler, method, creator)
    /// is written by SaveRawFile; the devices write their data through their own writers.
    /// </summary>
    public interface IRawFileWriter : IDisposable
    {
        bool IsError { get; }

        string ErrorMessage { get; }

        string WarningMessage { get; }

        string RawFileName { get; }

        bool ShouldSaveChanges { get; set; }

        bool UpdateSequenceRow(SampleInformation sampleInformation);

        bool UpdateUserLabels(string[] userLabels);

        bool UpdateUserLabel(string userLabel, int index);

        bool UpdateAutoSampler(AutoSamplerInformation autoSamplerInformation);

        bool UpdateCreationDate(DateTime creationDate);

        bool UpdateCreatorId(string creatorId);

        bool UpdateCreatorLogon(string creatorLogon);

        /// <summary>
        /// Keeps the method file's name and the devices it names in the header.
        /// </summary>
        bool StoreInstrumentMethod(string methodFileName, string[] deviceNames, string[] descriptions, bool replace);

        /// <summary>
        /// Reads again which devices have written their data to the file.
        /// </summary>
        bool RefreshViewOfFile();

        Device[] GetConnectedDevices();

        bool SaveRawFile();

        bool SaveRawFile(bool inAcquisition);
    }

    /// <summary>
    /// A mass spectrometer's writer of its data into a raw file: PrepareForRun first, then logs
    /// and scans; the data is in the file once the writer is disposed.
    /// </summary>
    public interface IMassSpecDeviceWriter : IDisposable
    {
        bool HasError { get; }

        bool PrepareForRun(InstrumentData instrumentData, MassSpecGenericHeaders genericHeaders, IMassSpecRunHeaderInfo runHeaderInfo, IScanEvent[] scanEvents);

        bool WriteStatusLog(double retentionTime, object[] values);

        bool WriteTuneData(object[] values);

        bool WriteErrorLog(float retentionTime, string message);

        /// <summary>
        /// The trailer extra values of the next scan written.
        /// </summary>
        bool WriteTrailerExtraData(object[] values);

        bool WriteInstData(IMsInstrumentData scanData);
    }

    /// <summary>
    /// A raw file opened for reading; SelectInstrument picks the device that the other members
    /// read. Scans are numbered from 1 in the order they were written.
    /// </summary>
    public interface IRawDataPlus : IDisposable
    {
        bool IsOpen { get; }

        bool IsError { get; }

        string[] UserLabel { get; }

        InstrumentSelection SelectedInstrument { get; }

        RunHeader RunHeaderEx { get; }

        IScanEvent[] ScanEvents { get; }

        void SelectInstrument(Device deviceType, int index);

        HeaderItem[] GetStatusLogHeaderInformation();

        HeaderItem[] GetTrailerExtraHeaderInformation();

        HeaderItem[] GetTuneDataHeaderInformation();

        InstrumentData GetInstrumentData();

        ScanStatistics GetScanStatsForScanNumber(int scanNumber);

        /// <summary>
        /// The last status entry at or before the time (the first one before any).
        /// </summary>
        LogEntry GetStatusLogEntry(double retentionTime);

        LogEntry GetStatusLogEntry(int index);

        object[] GetTuneDataValues(int index);

        ErrorLogItem GetErrorLogItem(int index);

        /// <summary>
        /// The scan's profile; its statistics are copied into the given object.
        /// </summary>
        SegmentedScan GetSegmentedScanFromScanNumber(int scanNumber, ScanStatistics statistics);

        IScanEvent GetScanEventForScanNumber(int scanNumber);

        AdvancedPacketData GetAdvancedPacketData(int scanNumber);

        object[] GetTrailerExtraValues(int scanNumber);
    }

    public interface IMassSpecRunHeaderInfo
    {
        double MassResolution { get; set; }

        int Precision { get; set; }

        string Comment1 { get; set; }

        string Comment2 { get; set; }

        double ExpectedRunTime { get; set; }
    }

    public interface IMsInstrumentData
    {
        IScanEvent EventData { get; }

        ScanStatistics StatisticsData { get; }

        SegmentedScan ScanData { get; }

        CentroidStream CentroidData { get; }

        double[] NoiseData { get; }

        double[] Frequencies { get; }
    }

    public interface IHeaderItem
    {
        string Label { get; }
    }

    /// <summary>
    /// How the scans were made, as the filter text that selects them.
    /// </summary>
    public interface IScanEvent
    {
        string Filter { get; }
    }

    /// <summary>
    /// Selects the scans whose event has this filter text (any case).
    /// </summary>
    public interface IScanFilter
    {
        string Filter { get; }
    }
}

namespace BrimerelFisher.CommonCore.Data.Business
{
    using BrimerelFisher.CommonCore.Data.Interfaces;

    public class InstrumentSelection
    {
        public InstrumentSelection(Device deviceType, int instrumentIndex)
        {
            DeviceType = deviceType;
            InstrumentIndex = instrumentIndex;
        }

        public Device DeviceType { get; private set; }

        public int InstrumentIndex { get; private set; }
    }

    public class RunHeader
    {
        public int FirstSpectrum { get; internal set; }

        public int LastSpectrum { get; internal set; }

        public int StatusLogCount { get; internal set; }

        public int TrailerExtraCount { get; internal set; }

        public int TuneDataCount { get; internal set; }

        public int ErrorLogCount { get; internal set; }

        public double MassResolution { get; internal set; }

        public int FilterMassPrecision { get; internal set; }
    }

    public class HeaderItem : IHeaderItem
    {
        public HeaderItem(string label)
        {
            Label = label;
        }

        public string Label { get; private set; }
    }

    public class InstrumentData
    {
        public string Name { get; set; }

        public string Model { get; set; }

        public string SerialNumber { get; set; }
    }

    public class MassSpecRunHeaderInfo : IMassSpecRunHeaderInfo
    {
        public double MassResolution { get; set; }

        public int Precision { get; set; }

        public string Comment1 { get; set; }

        public string Comment2 { get; set; }

        public double ExpectedRunTime { get; set; }
    }

    public class MassSpecGenericHeaders
    {
        public IHeaderItem[] StatusLogHeader { get; set; }

        public IHeaderItem[] TrailerExtraHeader { get; set; }

        public IHeaderItem[] TuneHeader { get; set; }
    }

    public class ScanEvent : IScanEvent, IScanFilter
    {
        public ScanEvent(string filter)
        {
            Filter = filter;
        }

        public string Filter { get; private set; }
    }

    public class ScanStatistics
    {
        public int ScanNumber { get; set; }

        public double StartTime { get; set; }

        /// <summary>
        /// The total ion current: the sum of the intensities.
        /// </summary>
        public double TIC { get; set; }
    }

    /// <summary>
    /// A profile: intensities at ascending masses.
    /// </summary>
    public class SegmentedScan
    {
        public double[] Positions { get; set; }

        public double[] Intensities { get; set; }
    }

    public class CentroidStream
    {
        public double[] Masses { get; set; }

        public double[] Intensities { get; set; }
    }

    public class AdvancedPacketData
    {
        public CentroidStream CentroidData { get; set; }

        public double[] NoiseData { get; set; }

        public double[] Frequencies { get; set; }
    }

    /// <summary>
    /// A scan made by calculation (an average), with its statistics.
    /// </summary>
    public class Scan
    {
        public ScanStatistics ScanStatistics { get; set; }

        public SegmentedScan SegmentedScan { get; set; }
    }

    public class MsInstrumentData : IMsInstrumentData
    {
        public IScanEvent EventData { get; set; }

        public ScanStatistics StatisticsData { get; set; }

        public SegmentedScan ScanData { get; set; }

        public CentroidStream CentroidData { get; set; }

        public double[] NoiseData { get; set; }

        public double[] Frequencies { get; set; }

        public static MsInstrumentData FromScanAndEvent(Scan scan, IScanEvent scanEvent)
        {
            return new MsInstrumentData { EventData = scanEvent, StatisticsData = scan.ScanStatistics, ScanData = scan.SegmentedScan };
        }
    }

    public class LogEntry
    {
        public double Time { get; internal set; }

        public object[] Values { get; internal set; }
    }

    public class ErrorLogItem
    {
        public double RetentionTime { get; internal set; }

        public string Message { get; internal set; }
    }

    /// <summary>
    /// How scans are averaged: masses within the tolerance are one mass, rounded to the precision
    /// (decimals).
    /// </summary>
    public class MassOptions
    {
        public double Tolerance { get; set; }

        public int Precision { get; set; }
    }

    public class FtAverageOptions
    {
        public bool UseNoiseTableWhenAvailable { get; set; }
    }

    public class Range
    {
        public Range(double low, double high)
        {
            Low = low;
            High = high;
        }

        public double Low { get; private set; }

        public double High { get; private set; }
    }

    /// <summary>
    /// Where the sample's vial stands, as the raw file keeps it.
    /// </summary>
    public class AutoSamplerInformation
    {
        public string TrayName { get; set; }

        public int TrayIndex { get; set; }

        public int VialIndex { get; set; }

        public int VialsPerTray { get; set; }

        public int VialsPerTrayX { get; set; }

        public int VialsPerTrayY { get; set; }

        public TrayShape TrayShape { get; set; }
    }
}
