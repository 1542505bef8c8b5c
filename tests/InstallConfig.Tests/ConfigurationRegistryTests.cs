using System;
using System.Linq;
using BrimerelFisher.Foundation.Configuration;
using Microsoft.Win32;
using Xunit;

namespace InstallConfig.Tests
{
    public class ConfigurationRegistryTests
    {
        private const string Devices = @"Software\Finnigan\Xcalibur\Devices";
        private const string CurrentConfig = @"Software\Finnigan\Xcalibur\CurrentConfig";

        private static void InstallDevice(string name, string description, object deviceType, string appId)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Devices + @"\" + name))
            {
                key.SetValue("Description", description);
                key.SetValue("DeviceType", deviceType);
                key.SetValue("AppID", appId);
                key.SetValue("VirtualDeviceProgId", name + ".VirtualDevice");
                using (RegistryKey settings = key.CreateSubKey(@"Settings\Method"))
                {
                    settings.SetValue("Flow", 250);
                }
            }
        }

        public ConfigurationRegistryTests()
        {
            InstallDevice("pump1", "LC Pump", (int)DeviceType.LC, "{11111111-2222-3333-4444-555555555555}");
            InstallDevice("sampler1", "Autosampler", "AS", string.Empty);
            Registry.LocalMachine.CreateSubKey(CurrentConfig + @"\pump1").Close();
            Registry.LocalMachine.CreateSubKey(CurrentConfig + @"\sampler1").Close();
        }

        [Fact]
        public void InstalledAndConfiguredDevicesAreReadWithTheirDriverValues()
        {
            var info = new DeviceConfigInfo("pump1");
            Assert.Equal("LC Pump", info.Description);
            Assert.Equal(DeviceType.LC, info.DeviceType);
            Assert.Equal("pump1.VirtualDevice", info.VirtualDeviceProgId);
            Assert.Equal(DeviceType.Autosampler, new DeviceInfo("sampler1").DeviceType);
            Assert.Equal("sampler1", ConfigInfo.GetDeviceInfoFromDescription("Autosampler").Name);

            var current = new InstrumentInfo(null);
            Assert.Equal(new[] { "LC Pump", "Autosampler" }, current.GetDeviceDescriptions().OrderByDescending(d => d));
            Assert.Throws<ArgumentException>(() => new DeviceInfo("nosuchdevice"));
        }

        [Fact]
        public void AnInstrumentKeepsItsOwnCopyOfTheDeviceSettings()
        {
            ConfigInfo.AddInstrument2InstrumentsRoot("bench", "Bench LC");
            ConfigInfo.CopyDevice2InstrumentsRoot("bench", "pump1");

            var instrument = new InstrumentInfo("bench");
            Assert.Equal("Bench LC", instrument.Description);
            Assert.Equal(new[] { "pump1" }, instrument.GetDeviceNames());
            Assert.Equal(250, Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Brimerel Scientific\Foundation\Instruments\bench\pump1\Settings\Method", "Flow", null));

            // A live edit is undone by restoring the copy kept before it.
            Assert.True(ConfigInfo.CopyDeviceSettings2TempLocation("pump1"));
            using (RegistryKey method = Registry.LocalMachine.OpenSubKey(Devices + @"\pump1\Settings\Method", true))
            {
                method.SetValue("Flow", 999);
            }
            ConfigInfo.RestoreDefaultSettings("pump1");
            Assert.Equal(250, Registry.LocalMachine.OpenSubKey(Devices + @"\pump1\Settings\Method").GetValue("Flow"));
            Assert.Throws<ArgumentException>(() => new InstrumentInfo("nosuchinstrument"));
        }
    }
}
