using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Autosampler;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Devices;
using Xunit;

namespace Devices.Tests
{
    public class AutosamplerTests
    {
        [Fact]
        public void AnswersTraysVialsAndVolumesFromItsSettings()
        {
            using (var autosampler = new AutosamplerInfo(TestEnvironment.Autosampler))
            {
                Tray[] trays = null;
                int current = -1;
                Assert.True(autosampler.GetTrays(ref trays, ref current));
                Assert.Equal(new[] { "Tray1", "Tray2" }, System.Array.ConvertAll(trays, tray => tray.Name));
                Assert.Equal(0, current);

                string next = null;
                Assert.True(autosampler.GetNextVial(ref next, "Tray2:7", null));
                Assert.Equal("Tray2:8", next);
                Assert.Equal(ValidationResult.Valid, autosampler.ValidateVial("Tray2:50", null, false));
                Assert.Equal(ValidationResult.InvalidVial, autosampler.ValidateVial("Tray2:51", null, false));

                double lower = 0, upper = 0;
                Assert.True(autosampler.GetInjectionVolumeLimits(ref lower, ref upper));
                Assert.Equal(5, autosampler.InjectionVolumeDefault);
                string reason = string.Empty;
                Assert.True(autosampler.ValidateInjectionVolume(upper, "method.meth", ref reason));
                Assert.False(autosampler.ValidateInjectionVolume(upper + 0.1, "method.meth", ref reason));
                Assert.Equal("The injection volume 50.1 µL is outside 0.5 to 50 µL", reason);
            }
        }

        [Fact]
        public void TheDeviceGivesTheVialsPlaceOnItsTray()
        {
            using (var device = new DeviceEx(TestEnvironment.Autosampler, null))
            {
                Assert.True(device.IsAutoSampler);
                string tray = null;
                AutoSamplerInfo info;
                Assert.True(device.GetAutoSamplerInfo("2:13", ref tray, out info));
                Assert.Equal("Tray2", tray);
                Assert.Equal(new[] { 1, 12, 10, 5, 50 }, new[] { info.TrayIndex, info.VialIndex, info.VialsPerTrayX, info.VialsPerTrayY, info.VialsPerTray });
                Assert.Equal(TrayShape.Rectangular, info.TrayShape);

                Assert.True(device.ValidateVial("13", "Tray2", true));
                Assert.False(device.ValidateVial("0", "Tray2", true));
                string reason;
                Assert.False(device.ValidateInjectionVolume(0.4, "method.meth", out reason));
                Assert.NotEmpty(reason);
            }
        }

        [Theory]
        [InlineData("Tray3:1", ValidationResult.InvalidTray)]
        [InlineData("3:1", ValidationResult.InvalidTray)]
        [InlineData("Tray1:0", ValidationResult.InvalidVial)]
        [InlineData("Tray1:A1", ValidationResult.InvalidVial)]
        [InlineData("2:1", ValidationResult.Valid)]
        [InlineData("50", ValidationResult.Valid)]
        public void AVialIsOnAConfiguredTrayWithinItsPositions(string vial, ValidationResult expected)
        {
            using (var autosampler = new AutosamplerInfo(TestEnvironment.Autosampler))
            {
                Assert.Equal(expected, autosampler.ValidateVial(vial, null, false));
            }
        }

        [Fact]
        public void NextVialStartsAtTheFirstAndEndsAtTheLast()
        {
            using (var autosampler = new AutosamplerInfo(TestEnvironment.Autosampler))
            {
                string next = null;
                Assert.True(autosampler.GetNextVial(ref next, string.Empty, "Tray1"));
                Assert.Equal("1", next);
                Assert.False(autosampler.GetNextVial(ref next, "Tray1:50", null));
                Assert.Equal(string.Empty, next);
            }
        }

        [Fact]
        public void TheAutosamplerRefusesARunFromAVialItCannotReachAndReadsLabels()
        {
            string method = TestEnvironment.MethodFile(1, 0.01);
            using (var device = new DeviceEx(TestEnvironment.Autosampler, null))
            {
                string barcode;
                Assert.Equal(BarcodeStatus.Ok, device.ReadBarcode("Tray1:3", out barcode));
                Assert.Equal("BC-0003", barcode);
                Assert.Equal(BarcodeStatus.NoData, device.ReadBarcode("Tray1:4", out barcode));

                device.Initialize();
                Assert.True(TestEnvironment.WaitFor(() => device.Status == DeviceStatus.Ready));
                Assert.False(device.PrepareForRun("s.raw", method, "seq.sld", 1, StartMode.Normal, "Tray1:51", 5, RunOptions.None));
                Assert.False(device.PrepareForRun("s.raw", method, "seq.sld", 1, StartMode.Normal, "Tray1:5", 60, RunOptions.None));
                Assert.True(device.PrepareForRun("s.raw", method, "seq.sld", 1, StartMode.Normal, "Tray1:5", 50, RunOptions.None));
            }
        }

        [Fact]
        public void TheDriverIsMadeWithTheInstrumentsSavedSettingsAndTheDevicesOwnComeBack()
        {
            const string Saved = @"Software\Brimerel Scientific\Foundation\Instruments\Bench\" + TestEnvironment.Autosampler + @"\Settings";
            using (var settings = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Saved))
            {
                settings.SetValue("Trays", "Rack");
                settings.SetValue("VialsX", 2);
                settings.SetValue("VialsY", 2);
            }
            string method = TestEnvironment.MethodFile(1, 0.01);
            using (var device = new DeviceEx(TestEnvironment.Autosampler, "Bench"))
            {
                device.Initialize();
                Assert.True(TestEnvironment.WaitFor(() => device.Status == DeviceStatus.Ready));
                Assert.False(device.PrepareForRun("s.raw", method, "seq.sld", 1, StartMode.Normal, "Rack:5", 5, RunOptions.None));
                Assert.True(device.PrepareForRun("s.raw", method, "seq.sld", 1, StartMode.Normal, "Rack:4", 5, RunOptions.None));
                // The autosampler information is asked after the device's own settings are back.
                Assert.True(device.ValidateVial("Tray1:5", null, true));
            }
            using (var own = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Finnigan\Xcalibur\Devices\" + TestEnvironment.Autosampler + @"\Settings"))
            {
                Assert.Equal(10, own.GetValue("VialsX"));
            }
            Assert.Null(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\BrimerelFisher\Foundation\AcquisitionServer\TempSettings"));
        }

        [Fact]
        public void ADeviceThatIsNotAnAutosamplerHasNoAutosamplerInfo()
        {
            Assert.Throws<System.ArgumentException>(() => new AutosamplerInfo(TestEnvironment.Instrument));
        }
    }
}
