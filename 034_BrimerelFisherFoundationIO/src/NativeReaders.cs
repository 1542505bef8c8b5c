namespace BrimerelFisher.Foundation.IO
{
    // The constructors that read a managed object out of its native counterpart. Only the maker's
    // native file library hands out such objects, and its readers are gone: each refuses.
    public partial class ScanIndex
    {
        internal unsafe ScanIndex(_fi_scan_index* scanIndex)
        {
            throw Module1.NativeObjectUnreadable("_fi_scan_index");
        }
    }

    public partial class XcaliburTargetIonRatio
    {
        internal unsafe XcaliburTargetIonRatio(CIonRatioTable* ionRatio)
        {
            throw Module1.NativeObjectUnreadable("CIonRatioTable");
        }
    }

    public partial class XcaliburCalibrationData
    {
        internal unsafe XcaliburCalibrationData(CCalibrationData* calibrationData)
        {
            throw Module1.NativeObjectUnreadable("CCalibrationData");
        }
    }

    public partial class XcaliburBracketGroup
    {
        internal unsafe XcaliburBracketGroup(CBracket* bracket)
        {
            throw Module1.NativeObjectUnreadable("CBracket");
        }
    }

    public partial class XcaliburCalibrationLevel
    {
        internal unsafe XcaliburCalibrationLevel(CLevel* level)
        {
            throw Module1.NativeObjectUnreadable("CLevel");
        }
    }

    public partial class XcaliburComponent
    {
        internal unsafe XcaliburComponent(CComponentIO* component)
        {
            throw Module1.NativeObjectUnreadable("CComponentIO");
        }
    }

    public partial class XcaliburDetectedQuanPeak
    {
        internal unsafe XcaliburDetectedQuanPeak(CRsltFile* results, CPeak* peak)
        {
            throw Module1.NativeObjectUnreadable("CRsltFile");
        }
    }

    public partial class XcaliburDetectedQuanPeak
    {
        internal unsafe XcaliburDetectedQuanPeak(CQuanResultsRow* quanResultsRow, CPeak* peak, int peakType)
        {
            throw Module1.NativeObjectUnreadable("CQuanResultsRow");
        }
    }

    public partial class XcaliburDetectedQuanPeak
    {
        internal unsafe XcaliburDetectedQuanPeak(_peak_info* peakInfo)
        {
            throw Module1.NativeObjectUnreadable("_peak_info");
        }
    }

    public partial class XcaliburDetection
    {
        internal unsafe XcaliburDetection(CComponentIO* component)
        {
            throw Module1.NativeObjectUnreadable("CComponentIO");
        }
    }

    public partial class XcaliburElementConstraint
    {
        internal unsafe XcaliburElementConstraint(CIndividualConstraint* constraint)
        {
            throw Module1.NativeObjectUnreadable("CIndividualConstraint");
        }
    }

    public partial class XcaliburHeader
    {
        internal unsafe XcaliburHeader(CHeader* header)
        {
            throw Module1.NativeObjectUnreadable("CHeader");
        }
    }

    public partial class XcaliburIdentification
    {
        internal unsafe XcaliburIdentification(CPeakDetection* peakDetection)
        {
            throw Module1.NativeObjectUnreadable("CPeakDetection");
        }
    }

    public partial class XcaliburLibrarySearchParams
    {
        internal unsafe XcaliburLibrarySearchParams(CLibrarySearchOptions* options, CConstraints* constraints)
        {
            throw Module1.NativeObjectUnreadable("CLibrarySearchOptions");
        }
    }

    public partial class XcaliburSample
    {
        internal unsafe XcaliburSample(CSeqRow* seqRow)
        {
            throw Module1.NativeObjectUnreadable("CSeqRow");
        }
    }

    public partial class XcaliburLibrarySearchResult
    {
        internal unsafe XcaliburLibrarySearchResult(CHitData* hitData)
        {
            throw Module1.NativeObjectUnreadable("CHitData");
        }
    }

    public partial class XcaliburDetectedQualPeakCollection
    {
        internal unsafe XcaliburDetectedQualPeakCollection(CRsltFile* results)
        {
            throw Module1.NativeObjectUnreadable("CRsltFile");
        }
    }

    public partial class XcaliburReplicateRow
    {
        internal unsafe XcaliburReplicateRow(CReplicate* replicate, string nameOfLevel)
        {
            throw Module1.NativeObjectUnreadable("CReplicate");
        }
    }

    public partial class XcaliburReplicateRowCollection
    {
        internal unsafe XcaliburReplicateRowCollection(CComponentIO* component)
        {
            throw Module1.NativeObjectUnreadable("CComponentIO");
        }
    }

    public partial class XcaliburQuanComponent
    {
        internal unsafe XcaliburQuanComponent(CQuanComponent* quanComponent, int peakType, int seqRowIndex)
        {
            throw Module1.NativeObjectUnreadable("CQuanComponent");
        }
    }

    public partial class XcaliburQuanComponentCollection
    {
        internal unsafe XcaliburQuanComponentCollection(int quanComponents, CQuanFile* quanFile, int peakType, int seqRowIndex)
        {
            throw Module1.NativeObjectUnreadable("CQuanFile");
        }
    }

    public partial class XcaliburDetectedQuanPeakCollection
    {
        internal unsafe XcaliburDetectedQuanPeakCollection(CRsltFile* results)
        {
            throw Module1.NativeObjectUnreadable("CRsltFile");
        }
    }

    public partial class XcaliburPeakPurity
    {
        internal unsafe XcaliburPeakPurity(CComponentIO* component)
        {
            throw Module1.NativeObjectUnreadable("CComponentIO");
        }
    }

    public partial class XcaliburProgram
    {
        internal unsafe XcaliburProgram(CProgram* program)
        {
            throw Module1.NativeObjectUnreadable("CProgram");
        }
    }

    public partial class XcaliburQCLevel
    {
        internal unsafe XcaliburQCLevel(CLevel* level)
        {
            throw Module1.NativeObjectUnreadable("CLevel");
        }
    }

    public partial class XcaliburQual
    {
        internal unsafe XcaliburQual(CProcMethod* method)
        {
            throw Module1.NativeObjectUnreadable("CProcMethod");
        }
    }

    public partial class XcaliburQuan
    {
        internal unsafe XcaliburQuan(CProcMethod* method)
        {
            throw Module1.NativeObjectUnreadable("CProcMethod");
        }
    }

    public partial class XcaliburQuanCalibration
    {
        internal unsafe XcaliburQuanCalibration(CComponentIO* component)
        {
            throw Module1.NativeObjectUnreadable("CComponentIO");
        }
    }

    public partial class XcaliburQuanIdentification
    {
        internal unsafe XcaliburQuanIdentification(CComponentIO* component)
        {
            throw Module1.NativeObjectUnreadable("CComponentIO");
        }
    }

    public partial class XcaliburReplicate
    {
        internal unsafe XcaliburReplicate(CReplicateTable* replicateTable)
        {
            throw Module1.NativeObjectUnreadable("CReplicateTable");
        }
    }

    public partial class XcaliburSampleReport
    {
        internal unsafe XcaliburSampleReport(CReport* report)
        {
            throw Module1.NativeObjectUnreadable("CReport");
        }
    }

    public partial class XcaliburStandardDilution
    {
        internal unsafe XcaliburStandardDilution(CLevel* level)
        {
            throw Module1.NativeObjectUnreadable("CLevel");
        }
    }

    public partial class XcaliburSummaryReport
    {
        internal unsafe XcaliburSummaryReport(CSummaryReport* report)
        {
            throw Module1.NativeObjectUnreadable("CSummaryReport");
        }
    }
}
