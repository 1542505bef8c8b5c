using System;
using System.IO;
using BrimerelFisher.Foundation.IO;
using Xunit;
using static BrimerelFisher.Foundation.IO.ScanEventBase;

namespace DataIO.Tests
{
    public class ScanFilterTests
    {
        [Fact]
        public void AScanFilterTextIsParsedIntoItsSettings()
        {
            ScanFilter filter = ScanFilter.FromString("FTMS + p ESI d Full ms2 500.30@cid35.00 [135.00-1510.00]");
            Assert.Equal(10, filter.MassPrecision);
            Assert.Equal((MassAnalyzerType.MassAnalyzerFTMS, PolarityType.Positive, ScanDataType.Profile, IonizationModeType.ElectroSpray),
                (filter.MassAnalyzer, filter.Polarity, filter.ScanData, filter.IonizationMode));
            Assert.Equal((DependencyType.On, ScanModeType.Full, MSOrderType.MS2), (filter.Dependent, filter.ScanMode, filter.MSOrder));
            Assert.Equal((1, 500.30, ActivationType.CID, 35.0, EnergyType.Valid), (filter.MassCount, filter.GetMass(0), filter.GetActivation(0), filter.GetEnergy(0), filter.GetEnergyValid(0)));
            Assert.Equal((1, 135.0, 1510.0), (filter.MassRangeCount, filter.GetMassRange(0).Low, filter.GetMassRange(0).High));
            Assert.Equal((TurboScanType.Any, CoronaType.Any, DetectorType.Any), (filter.TurboScan, filter.Corona, filter.Detector));
        }

        [Fact]
        public void FlagsRangesAndActivationsFollowTheirNotation()
        {
            ScanFilter filter = ScanFilter.FromString("ITMS - c NSI !d !t sid=35.00 det=1200.00 SIM ms3 400.00@cid30.00@hcd25.00 [300.00, 400.00-410.50]", 2);
            Assert.Equal((DependencyType.Off, TurboScanType.Off, SourceFragmentationOption.On, DetectorType.Valid, 1200.0),
                (filter.Dependent, filter.TurboScan, filter.SourceFragmentation, filter.Detector, filter.DetectorValue));
            Assert.Equal((1, 35.0), (filter.SourceFragmentationInfoCount, filter.GetSourceFragmentationInfo(0)));
            Assert.Equal((ScanModeType.SIM, MSOrderType.MS3, 2), (filter.ScanMode, filter.MSOrder, filter.MassCount));
            Assert.Equal((ActivationType.HCD, 25.0, true, false), (filter.GetActivation(1), filter.GetEnergy(1), filter.GetIsMultipleActivation(1), filter.GetIsMultipleActivation(0)));
            Assert.Equal((300.0, 300.0, 410.5), (filter.GetMassRange(0).Low, filter.GetMassRange(0).High, filter.GetMassRange(1).High));

            ScanFilter loss = ScanFilter.FromString("+ c EI cnl 150.00");
            Assert.Equal((MSOrderType.Nl, 150.0, EnergyType.Any), (loss.MSOrder, loss.GetMass(0), loss.GetEnergyValid(0)));
        }

        [Fact]
        public void TextThatIsNoFilterGivesNull()
        {
            Assert.Null(ScanFilter.FromString("FTMS + p ESI Fulll ms"));
            Assert.Null(ScanFilter.FromString("+ c ms2 500.00@xyz35.00"));
            Assert.Null(ScanFilter.FromString("+ c Full ms [100.00-200.00"));
            Assert.Null(ScanFilter.FromString("!+ c Full ms"));
            Assert.Null(ScanFilter.FromString(null));
        }

        [Fact]
        public void AScanEventBecomesAFilterThatAcceptsWhatTheEventLeavesOpen()
        {
            ScanEvent scanEvent = new ScanEvent { Polarity = PolarityType.Negative, Dependent = DependencyType.NotValid, Wideband = WidebandType.Off, MSOrder = MSOrderType.MS2, AccurateMass = ScanEvent.EventAccurateMass.Internal };
            ScanFilter filter = new ScanFilter();
            Assert.True(filter.ScanEventToFilter(scanEvent));
            Assert.Equal((PolarityType.Negative, DependencyType.Any, WidebandType.Any, MSOrderType.Any, ScanFilter.FilterAccurateMass.Internal),
                (filter.Polarity, filter.Dependent, filter.Wideband, filter.MSOrder, filter.AccurateMass));
            Assert.False(filter.ScanEventToFilter(null));
        }

        [Fact]
        public void EditingACloneLeavesTheOriginalFilterAsItWas()
        {
            ScanFilter filter = ScanFilter.FromString("ITMS - c NSI sid=35.00 Full ms [300.00-400.00]");
            ScanFilter copy = (ScanFilter)filter.Clone();
            copy.SetSourceFragmentationInfoValid(0, ScanFilter.SourceFragmentationInfoValidType.Any);
            Assert.Equal(ScanFilter.SourceFragmentationInfoValidType.Energy, filter.GetSourceFragmentationInfoValid(0));
        }

        [Fact]
        public void DataItemsFormatTheirValuesByType()
        {
            Assert.Equal("3.142", DataItemTypeConverters.ToFormattedStringValue(new DoubleDataItem { DataType = GenericDataTypes.DOUBLE, ItemValue = 3.14159, StringLengthOrPrecision = 3 }));
            Assert.Equal("1.50E+003", DataItemTypeConverters.ToFormattedStringValue(new DoubleDataItem { DataType = GenericDataTypes.DOUBLE, ItemValue = 1500, StringLengthOrPrecision = 2, IsScientificNotation = true }));
            Assert.Equal("Yes", DataItemTypeConverters.ToFormattedStringValue(new BooleanDataItem { DataType = GenericDataTypes.YESNO, ItemValue = true }));
        }

        [Fact]
        public void TheFileReadersStopAtTheMissingNativeLibrary()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".pmd");
            File.WriteAllText(path, "");
            Assert.Throws<EntryPointNotFoundException>(() => XcaliburProcessingMethod.FromFile(path));
            Assert.Throws<EntryPointNotFoundException>(() => XcaliburXQN.FromFile(path, true));
            Assert.Throws<EntryPointNotFoundException>(() => XcaliburResults.FromFile(path));
            File.Delete(path);
        }
    }
}
