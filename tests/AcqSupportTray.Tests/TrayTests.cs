using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.SyncLaunch;
using Microsoft.Win32;
using Xunit;

namespace AcqSupportTray.Tests
{
    /// <summary>
    /// The acquisition support tray (013) started as its user starts it, one at a time: its
    /// autosampler accessor's address is fixed.
    /// </summary>
    public sealed class TrayTests : IDisposable
    {
        private readonly Process tray;

        public TrayTests()
        {
            TestEnvironment.SetServiceRunning(true);
            Registry.LocalMachine.CreateSubKey(TestEnvironment.ConfiguredAutosampler).Close();
            tray = TestEnvironment.StartTray();
        }

        public void Dispose()
        {
            if (!tray.HasExited)
            {
                tray.Kill();
                tray.WaitForExit();
            }
        }

        private static string DeviceName()
        {
            return TestEnvironment.Ask(client => client.HasAutoSampler() + " " + client.GetAutoSamplerDeviceName().ToLowerInvariant());
        }

        [Fact]
        public void TheTrayHostsTheAccessorOnceTheAcquisitionServiceRuns()
        {
            TestEnvironment.SetServiceRunning(false);
            Dispose();
            Process waiting = TestEnvironment.StartTray();
            try
            {
                Thread.Sleep(5000);
                Assert.Null(DeviceName());
                TestEnvironment.SetServiceRunning(true);
                Assert.True(TestEnvironment.WaitFor(() => DeviceName() != null));
                Assert.Equal("True standinas", DeviceName());
            }
            finally
            {
                waiting.Kill();
            }
        }

        [Fact]
        public void AClientAsksForTheAutosamplerItsTraysVialsAndVolumes()
        {
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() != null));
            AutoSamplerAccessorClient client = new AutoSamplerAccessorClient();
            Assert.True(client.HasAutoSampler());
            Assert.Equal("standinas", client.GetAutoSamplerDeviceName(), StringComparer.OrdinalIgnoreCase);
            Assert.Equal(new[] { "Tray1", "Tray2" }, client.GetAutoSamplerTrayNames());
            Assert.Equal("Tray1", client.GetAutoSamplerDefaultTrayName());
            Assert.Equal("Tray1:13", client.GetNextAutoSamplerVial("Tray1:12", "Tray1"));
            Assert.Equal(5.0, client.GetInjectionVolumeDefault());
            Limits limits = client.GetInjectionVolumeLimits();
            Assert.Equal(new[] { 0.5, 50.0 }, new[] { limits.LowerLimit, limits.UpperLimit });
            Assert.Equal(ValidationResult.Valid, client.ValidateVial("Tray1:50", "Tray1", false));
            Assert.Equal(ValidationResult.InvalidVial, client.ValidateVial("Tray1:51", "Tray1", false));
            Assert.Equal(string.Empty, client.ValidateInjectionVolume(50, "run.meth"));
            Assert.Equal(ValidationResult.UnknownError.ToString(), client.ValidateInjectionVolume(50.5, "run.meth"));
            client.Close();
        }

        [Fact]
        public void AChangedDeviceConfigurationRestartsTheTrayWhichServesIt()
        {
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() == "True standinas"));
            Registry.LocalMachine.DeleteSubKeyTree(TestEnvironment.ConfiguredAutosampler);
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() == "False "));
            Registry.LocalMachine.CreateSubKey(TestEnvironment.ConfiguredAutosampler).Close();
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() == "True standinas"));
            // Restarted inside the program, not as another process.
            Assert.False(tray.HasExited);
        }

        [Fact]
        public void ALaunchRequestOfAnotherProcessIsStartedByTheTray()
        {
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() != null));
            Process started = LaunchRequest.Start("sleep", "30");
            try
            {
                Assert.NotNull(started);
                // Its parent process (field 4 of /proc/<pid>/stat) is the tray.
                Assert.Equal(tray.Id.ToString(), File.ReadAllText("/proc/" + started.Id + "/stat").Split(' ')[3]);
            }
            finally
            {
                started?.Kill();
            }
        }

        [Fact]
        public void WhileTheServiceIsStoppedTheTrayWaitsForIt()
        {
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() != null));
            TestEnvironment.SetServiceRunning(false);
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() == null));
            TestEnvironment.SetServiceRunning(true);
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() != null));
            Assert.False(tray.HasExited);
        }

        [Fact]
        public void TheConfigurationProgramPostponesTheRestartUntilItEnds()
        {
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() == "True standinas"));
            string instConfig = Path.Combine(TestEnvironment.Folder, "InstConfig");
            File.Copy("/bin/sleep", instConfig, true);
            Process configuring = Process.Start(instConfig, "60");
            try
            {
                Registry.LocalMachine.DeleteSubKeyTree(TestEnvironment.ConfiguredAutosampler);
                Thread.Sleep(4000);
                Assert.Equal("True standinas", DeviceName());
            }
            finally
            {
                configuring.Kill();
            }
            Assert.True(TestEnvironment.WaitFor(() => DeviceName() == "False "));
        }
    }
}
