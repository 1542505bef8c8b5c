using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Devices;
using Xunit;

namespace Devices.Tests
{
    public class DeviceTests
    {
        private static bool IsIn(DeviceEx device, DeviceStatus status)
        {
            return TestEnvironment.WaitFor(() => device.Status == status);
        }

        [Fact]
        public void RunsThroughItsStatesAsTheServiceDrivesIt()
        {
            string method = TestEnvironment.MethodFile(1, 0.005);
            using (var instrument = new DeviceEx(TestEnvironment.Instrument, null))
            using (var autosampler = new DeviceEx(TestEnvironment.Autosampler, null))
            {
                var events = new List<DeviceStatus>();
                instrument.OnSendEvents += (sender, args) => { lock (events) events.Add((DeviceStatus)args.EventCode); };
                Assert.False(instrument.IsDetached);
                Assert.Equal(DeviceStatus.NotReady, instrument.Status);

                Assert.True(instrument.Initialize());
                Assert.True(autosampler.Initialize());
                Assert.True(IsIn(instrument, DeviceStatus.Ready) && IsIn(autosampler, DeviceStatus.Ready));

                Assert.True(instrument.PrepareForRun("s1.raw", method, "seq.sld", 1, StartMode.Subordinate, "Tray1:3", 5, RunOptions.None));
                Assert.True(autosampler.PrepareForRun("s1.raw", method, "seq.sld", 1, StartMode.Normal, "Tray1:3", 5, RunOptions.None));
                Assert.True(IsIn(instrument, DeviceStatus.Ready) && IsIn(autosampler, DeviceStatus.Ready));

                // The subordinate waits for the start device's contact closure, then runs.
                Assert.True(instrument.StartRun());
                Assert.Equal(DeviceStatus.WaitingForContactClosure, instrument.Status);
                Assert.True(autosampler.StartRun());
                Assert.Equal(DeviceStatus.Running, instrument.Status);

                // The autosampler's run ends by itself; the instrument's is stopped.
                Assert.True(IsIn(autosampler, DeviceStatus.PostRun) && IsIn(autosampler, DeviceStatus.Ready));
                Assert.Equal(DeviceStatus.Running, instrument.Status);
                Assert.True(instrument.StopRun());
                Assert.Equal(DeviceStatus.PostRun, instrument.Status);
                Assert.True(IsIn(instrument, DeviceStatus.Ready));
                Assert.True(instrument.InstrumentHasStopped(BrimerelFisher.Foundation.Configuration.DeviceType.MS));

                lock (events)
                {
                    Assert.Equal(new[] { DeviceStatus.Initializing, DeviceStatus.Ready, DeviceStatus.Downloading, DeviceStatus.Ready,
                        DeviceStatus.WaitingForContactClosure, DeviceStatus.Running, DeviceStatus.PostRun, DeviceStatus.Ready }, events.ToArray());
                }
            }
        }

        [Fact]
        public void AnOperatingModeTheDeviceDoesNotKnowDetachesIt()
        {
            using (var device = new DeviceEx(TestEnvironment.Instrument, null))
            {
                string message = null;
                device.OnSendMessage += (sender, args) => message = args.Message;
                Assert.True(device.ChangeOperatingMode(DeviceOperatingMode.Standby));
                Assert.Equal(DeviceStatus.Standby, device.Status);

                Assert.False(device.ChangeOperatingMode((DeviceOperatingMode)42));
                Assert.True(device.IsDetached);
                Assert.Equal(DeviceStatus.Error, device.Status);
                Assert.True(TestEnvironment.WaitFor(() => message != null));
                Assert.Contains("42", message);
            }
        }

        [Fact]
        public void ARunStartsOnlyWhenPreparedAndReady()
        {
            string method = TestEnvironment.MethodFile(1, 0);
            using (var device = new DeviceEx(TestEnvironment.Instrument, null))
            {
                string records = null;
                device.OnAddErrorRecords += (sender, args) => records = args.Records;
                Assert.False(device.PrepareForRun("s.raw", method, "seq.sld", 1, StartMode.Normal, null, 0, RunOptions.None));
                Assert.True(TestEnvironment.WaitFor(() => records != null));
                Assert.Contains("<ErrorString>PrepareForRun: the device is NotReady</ErrorString>", records);

                device.Initialize();
                Assert.True(IsIn(device, DeviceStatus.Ready));
                Assert.False(device.StartRun());
                Assert.True(device.PrepareForRun("s.raw", method, "seq.sld", 1, StartMode.Normal, null, 0, RunOptions.None));
                Assert.False(device.Initialize());
                Assert.True(IsIn(device, DeviceStatus.Ready));
                Assert.True(device.StartRun());
                Assert.Equal(DeviceStatus.Running, device.Status);
                Assert.False(device.ChangeOperatingMode(DeviceOperatingMode.Off));
                Assert.False(device.PrepareForRun("s.raw", method, "seq.sld", 1, StartMode.Normal, null, 0, RunOptions.None));
                Assert.False(device.IsDetached);
            }
        }

        [Fact]
        public void TheMethodCheckOpensTheMethodFileAndAsksTheDevice()
        {
            using (var device = new DeviceEx(TestEnvironment.Instrument, null))
            {
                bool isStorageFound;
                Assert.Equal(string.Empty, device.ValidateMethod2(TestEnvironment.Instrument, "seq.sld", TestEnvironment.MethodFile(0.5, 0), 1, out isStorageFound));
                Assert.True(isStorageFound);

                Assert.Equal(string.Empty, device.ValidateMethod2(TestEnvironment.Autosampler, "seq.sld", TestEnvironment.MethodFile(0.5, 0), 1, out isStorageFound));
                Assert.False(isStorageFound);

                Assert.Equal("The method section of StandInMS has no run time",
                    device.ValidateMethod2(TestEnvironment.Instrument, "seq.sld", TestEnvironment.MethodFile(0, 0), 1, out isStorageFound), ignoreCase: true);
                Assert.True(isStorageFound);
            }
        }

        [Fact]
        public void ADeviceWhoseDriverCannotBeFoundIsDetached()
        {
            using (var device = new DeviceEx("Missing", null))
            {
                Assert.True(device.IsDetached);
                Assert.False(device.Initialize());
                Assert.Equal(DeviceStatus.Error, device.Status);
            }
        }
    }
}
