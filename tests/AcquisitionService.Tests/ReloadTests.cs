using System.Linq;
using Microsoft.Win32;
using Xunit;
using static AcquisitionService.Tests.TestEnvironment;

namespace AcquisitionService.Tests
{
    public class ReloadTests
    {
        [Fact]
        public void EachCloseOfTheInstrumentConfigurationHasTheServiceLoadTheNewDevices()
        {
            Run(() =>
            {
                string instrument = Instrument;
                string[] devices = Devices;
                const string Autosampler = @"Software\Finnigan\Xcalibur\CurrentConfig\StandInAS";
                // As InstConfig closes: the default instrument's devices written, then the service
                // asked to reload them (its DeviceLoader), with no sequence run since the last load.
                Registry.LocalMachine.DeleteSubKeyTree(Autosampler);
                Acquisition.ReloadInstruments();
                Assert.True(WaitFor(() => Acquisition.GetInstrumentInfo(instrument).DeviceInfo.Select(d => d.Name).SequenceEqual(new[] { devices[0] }), 15));

                Registry.LocalMachine.CreateSubKey(Autosampler).Close();
                Acquisition.ReloadInstruments();
                Assert.True(WaitFor(() => Acquisition.GetInstrumentInfo(instrument).DeviceInfo.Select(d => d.Name).OrderBy(n => n).SequenceEqual(devices.OrderBy(n => n)), 15));
                Assert.True(WaitFor(() => IsReady(Acquisition)));
            });
        }
    }
}
