using System;

namespace BrimerelFisher.Foundation.Data
{
    /// <summary>
    /// Result of reading a vial's barcode. The numbers are the barcode status codes that devices
    /// and sequence files carry (the same codes 034's XcaliburBarcodeStatus reads: 0 no read,
    /// 1 read, 2 unreadable, 3 error).
    /// </summary>
    public enum BarcodeStatus
    {
        NoData = 0,
        Ok = 1,
        Failed = 2,
        Error = 3
    }

    /// <summary>
    /// Type of a sequence row's sample, by the sample type codes of sequence files (034's
    /// XcaliburSampleType reads the same codes 0 to 8).
    /// </summary>
    public enum SampleType
    {
        Unknown = 0,
        Blank = 1,
        QC = 2,
        StdClear = 3,
        StdUpdate = 4,
        StdBracket = 5,
        StdBracketStart = 6,
        StdBracketEnd = 7,
        Program = 8
    }

    /// <summary>
    /// Layout of an autosampler tray, numbered as 034's TrayShapeType (Rectangular 0, Unknown 4);
    /// none is a position without a tray.
    /// </summary>
    public enum TrayShape
    {
        Rectangular = 0,
        Unknown = 4,
        none = 5
    }

    /// <summary>
    /// An autosampler tray.
    /// </summary>
    [Serializable]
    public class Tray
    {
        public Tray(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// The file changes the acquisition service audits, under the audit database's file status
    /// (CommonDataExchange.CFRFileStatus) that each is recorded with.
    /// </summary>
    public enum CFRAuditFileStatus
    {
        Created = CommonDataExchange.CFRFileStatus.None,
        CREATED = Created,
        PROCESSING_CHANGED = CommonDataExchange.CFRFileStatus.Modified,
        WorkingCopyProgressStatusUpdated = CommonDataExchange.CFRFileStatus.Modified
    }
}
