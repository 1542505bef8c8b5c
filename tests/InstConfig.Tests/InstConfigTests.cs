using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Configuration;
using BrimerelFisher.Foundation.InstConfig;
using BrimerelFisher.Foundation.InstConfig.Classes;
using BrimerelFisher.Foundation.InstConfig.Properties;
using Microsoft.Win32;
using Xunit;
using static InstConfig.Tests.TestEnvironment;

namespace InstConfig.Tests
{
    public class InstConfigTests
    {
        private static string[] Names(DeviceInfo[] devices)
        {
            return devices.Select(device => device.Name).ToArray();
        }

        private static string[] Names(InstrumentCollection instruments)
        {
            return Enumerable.Range(0, instruments.Count).Select(index => instruments[index].Name.ToLowerInvariant()).ToArray();
        }

        [Fact]
        public void ListsTheInstalledDevicesAndKeepsTheInstrumentsAsEditedForTheNextStart()
        {
            Seed();
            using (var devices = new InterfacesToInstalledDevices(new string[0]))
            {
                Assert.Equal(new[] { AsDevice, MsDevice }, devices.Devices.Select(device => device.Name));
            }
            using (var form = new frmInstrumentConfiguration())
            {
                // The first start makes one instrument of the installed devices, the default
                Assert.Equal(new[] { AsDevice, MsDevice }, Names(form.Instruments.DefaultInstrument.Devices));
                Instrument instrument = form.CreateInstrument("LC-MS One", "first");
                form.AddDevices(new[] { MsDevice, AsDevice });
                form.RemoveDevices(new[] { AsDevice });
                form.ModifyInstrument(instrument, "LC-MS Two", "serial 42");
                form.SetDefaultInstrument(instrument);
            }

            var instruments = new InstrumentCollection();
            Assert.Equal(new[] { "exactive hcd orbitrap", "lc-ms two" }, Names(instruments));
            Assert.Equal("lc-ms two", instruments.DefaultInstrument.Name, ignoreCase: true);
            Assert.Equal("serial 42", instruments.DefaultInstrument.Description);
            Assert.Equal(new[] { MsDevice }, Names(instruments.DefaultInstrument.Devices));
            // The default instrument's devices are the current configuration
            Assert.Equal(new[] { MsDevice }, ConfigInfo.GetConfiguredDeviceNames());
        }

        [Fact]
        public void ConfigureOpensTheDevicesOwnDialogOnTheInstrumentsSettings()
        {
            Seed();
            using (var form = new frmInstrumentConfiguration())
            {
                form.CreateInstrument("LC-MS", string.Empty);
                form.AddDevices(new[] { AsDevice });
                int result = -1;
                var seen = Answering(() => result = form.ConfigureDevice(AsDevice), dialog =>
                {
                    var grid = dialog.Controls.OfType<DataGridView>().Single();
                    grid.Rows.Cast<DataGridViewRow>().Single(row => "VialsX".Equals(row.Cells[0].Value)).Cells[1].Value = "12";
                    dialog.DialogResult = DialogResult.OK;
                    return true;
                });

                Assert.Equal(new[] { "Form: " + AsDevice + " settings" }, seen);
                Assert.Equal(0, result);
                Assert.Equal(12, Read(InstrumentsKey + @"\LC-MS\" + AsDevice + @"\Settings", "VialsX"));
                // Not the default instrument: the device's own settings stay
                Assert.Equal(10, Read(DevicesKey + AsDevice + @"\Settings", "VialsX"));
            }
        }

        /// <summary>
        /// Stands in for the acquisition service's AcquisitionServer object; only a reload is asked
        /// of it.
        /// </summary>
        private sealed class AcquisitionServer : MarshalByRefObject, IAcquisition
        {
            public readonly ManualResetEvent Reloaded = new ManualResetEvent(false);
            public override object InitializeLifetimeService() { return null; }
            public void ReloadInstruments() { Reloaded.Set(); }
            public string ServerName { get { throw new NotSupportedException(); } }
            public string[] GetInstrumentNames() { throw new NotSupportedException(); }
            public string DefaultInstrumentName { get { throw new NotSupportedException(); } }
            public void RegisterMonitor(IMonitor monitor) { throw new NotSupportedException(); }
            public void UnregisterMonitor(IMonitor monitor) { throw new NotSupportedException(); }
            public InstrumentInfo GetInstrumentInfo(string instrumentName) { throw new NotSupportedException(); }
            public Guid[] GetSequenceQueue(string instrumentName) { throw new NotSupportedException(); }
            public SequenceStatus GetSequenceStatus(string instrumentName, Guid sequenceId) { throw new NotSupportedException(); }
            public AcquisitionSequence GetSequence(string instrumentName, Guid sequenceId) { throw new NotSupportedException(); }
            public AcquisitionSample GetSample(string instrumentName, Guid sequenceId, Guid sampleId) { throw new NotSupportedException(); }
            public RunStateInfo GetRunStateInfo(string instrumentName) { throw new NotSupportedException(); }
            public DeviceStatusInfo[] GetDeviceStatus(string instrumentName) { throw new NotSupportedException(); }
            public void SetDeviceOperatingMode(string instrumentName, DeviceOperatingMode operatingMode) { throw new NotSupportedException(); }
            public void SetDeviceOperatingMode(string instrumentName, DeviceType deviceType, DeviceOperatingMode operatingMode) { throw new NotSupportedException(); }
            public void SetDeviceOperatingMode(string instrumentName, string deviceName, DeviceOperatingMode operatingMode) { throw new NotSupportedException(); }
            public bool IsPaused(string instrumentName) { throw new NotSupportedException(); }
            public void Pause(string instrumentName) { throw new NotSupportedException(); }
            public void Resume(string instrumentName) { throw new NotSupportedException(); }
            public bool StartRun(string instrumentName) { throw new NotSupportedException(); }
            public bool StopRun(string instrumentName) { throw new NotSupportedException(); }
            public bool SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData) { throw new NotSupportedException(); }
            public bool SubmitSequence(string instrumentName, AcquisitionSequence sequence, bool isHighPriority, bool enforceUser, CfrAuditData auditData, IExtension extension) { throw new NotSupportedException(); }
            public bool RemoveSequence(string instrumentName, Guid sequenceId) { throw new NotSupportedException(); }
            public bool InsertSample(string instrumentName, Guid sequenceId, int index, AcquisitionSample acquisitionSample) { throw new NotSupportedException(); }
            public bool RemoveSample(string instrumentName, Guid sequenceId, Guid sampleId) { throw new NotSupportedException(); }
            public bool RemoveSamples(string instrumentName, Guid sequenceId, Guid[] sampleIds) { throw new NotSupportedException(); }
            public void ExecuteRegAppID(string appID) { throw new NotSupportedException(); }
            public void AddAssemblyResolvePaths(string[] paths) { throw new NotSupportedException(); }
            public void RemoveAssemblyResolvePaths(string[] paths) { throw new NotSupportedException(); }
            public void Request(VIExtensionMessage message) { throw new NotSupportedException(); }
        }

        [Fact]
        public void OnCloseTheAcquisitionServiceReloadsItsDeviceDrivers()
        {
            IDictionary properties = new Hashtable { { "name", "tcp-instconfig-test" }, { "port", AcquisitionService.Port } };
            var channel = new TcpServerChannel(properties, new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(channel, false);
            RemotingConfiguration.ApplicationName = AcquisitionService.ApplicationName;
            var server = new AcquisitionServer();
            RemotingServices.Marshal(server, AcquisitionService.ServerObjectUri, typeof(IAcquisition));
            try
            {
                Assert.True(new DeviceLoader().LoadDevices());
                Assert.True(server.Reloaded.WaitOne(10000));
            }
            finally
            {
                RemotingServices.Disconnect(server);
                ChannelServices.UnregisterChannel(channel);
            }
        }

        private static readonly MethodInfo Main = typeof(MainApp).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void WithNoDeviceInstalledItSaysSoAndEnds()
        {
            Seed();
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Finnigan\Xcalibur\Devices");
            var seen = Answering(() => Main.Invoke(null, new object[] { new string[0] }), box => { box.Close(); return true; });

            Assert.Equal(new[] { "message: " + Resources.NoInstalledDevices }, seen);
            // The configured devices that are not installed are gone too
            Assert.Empty(SubKeys(CurrentConfigKey));
        }

        [Fact]
        public void WithAnExternalDataSystemItSaysSoAndEnds()
        {
            Seed();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Brimerel Scientific\Foundation\InstConfig"))
            {
                key.SetValue("DataSystemRunning", "Xcalibur");
            }
            var seen = Answering(() => Main.Invoke(null, new object[] { new string[0] }), box => { box.Close(); return true; });

            Assert.Equal(new[] { "message: " + Resources.ErrorExternalConfigured }, seen);
        }

        [Fact]
        public void ASecondInstanceIsRefused()
        {
            Seed();
            using (Process first = Start("InstConfig.exe"))
            {
                try
                {
                    // Its window, then the second instance's message box beside it
                    Assert.True(SpinWait.SpinUntil(() => Windows(Resources.MainTitle).Count == 1, 30000));
                    using (Process second = Start("InstConfig.exe"))
                    {
                        Assert.True(SpinWait.SpinUntil(() => Windows(Resources.MainTitle).Count == 2, 30000));
                        var box = Windows(Resources.MainTitle).Single(window => window.Item2 != "720x442");
                        Run("xdotool", "key --window " + box.Item1 + " Return");
                        Assert.True(second.WaitForExit(20000));
                        Assert.Equal(1, second.ExitCode);
                    }
                    Assert.False(first.HasExited);
                }
                finally
                {
                    first.Kill();
                    first.WaitForExit();
                }
            }
        }
    }
}
