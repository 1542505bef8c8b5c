using System;
using System.Diagnostics;
using System.IO;
using BrimerelFisher.Foundation.Configuration;
using Xunit;

namespace AcquisitionMonitor.Tests
{
    /// <summary>
    /// The acquisition monitor (015) and RegisterConfiguredDevicesApp (010) with the acquisition
    /// service (016), each started as its user starts it, one at a time.
    /// </summary>
    public sealed class MonitorTests : IDisposable
    {
        public void Dispose()
        {
            TestEnvironment.Kill(TestEnvironment.Monitor);
            TestEnvironment.Kill(TestEnvironment.AcquisitionService);
        }

        private static void StartMonitor()
        {
            // The monitor clears the request as it starts: what an earlier monitor left there
            // would look the same.
            ConfigInfo.RequestOperationToAcquisitionService = string.Empty;
            TestEnvironment.Start(TestEnvironment.Monitor, "BrimerelFisher.Foundation.AcquisitionMonitor.exe");
            Assert.True(TestEnvironment.WaitFor(() => ConfigInfo.RequestOperationToAcquisitionService == "Invalid"));
        }

        private static bool StatusBecomes(string status)
        {
            return TestEnvironment.WaitFor(() => ConfigInfo.RegAcqSvcOperationStatus == status, 150);
        }

        /// <summary>
        /// The monitor's registry watches take their first reading just after its start, and it acts
        /// on a change: a value written before that is no change. Writes the value until the
        /// monitor has taken it, clearing it between writes.
        /// </summary>
        private static void WriteUntilTaken(Action write, Func<bool> taken, Action clear, int seconds)
        {
            Assert.True(TestEnvironment.WaitFor(() =>
            {
                write();
                if (TestEnvironment.WaitFor(taken, 2))
                {
                    return true;
                }
                clear();
                System.Threading.Thread.Sleep(1000);
                return false;
            }, seconds));
        }

        private static void RequestStart()
        {
            WriteUntilTaken(() => ConfigInfo.RequestOperationToAcquisitionService = "Start",
                () => ConfigInfo.RequestOperationToAcquisitionService == "Invalid",
                () => ConfigInfo.RequestOperationToAcquisitionService = "Invalid", 30);
            Assert.True(StatusBecomes("Open"));
        }

        [Fact]
        public void StartAndStopRequestsStartAndStopTheAcquisitionServiceAndTheStatusIsWrittenBack()
        {
            StartMonitor();
            TestEnvironment.TakeRegisteredAppIds();
            RequestStart();
            Process service = TestEnvironment.ServiceProcess(TestEnvironment.AcquisitionService);
            Assert.NotNull(service);
            Assert.Equal("Invalid", ConfigInfo.RequestOperationToAcquisitionService);
            Assert.Equal(new[] { TestEnvironment.MsAppId, TestEnvironment.AsAppId }, TestEnvironment.TakeRegisteredAppIds());

            ConfigInfo.RequestOperationToAcquisitionService = "Stop";
            Assert.True(StatusBecomes("Closed"));
            Assert.True(service.HasExited);
        }

        [Fact]
        public void AStopRequestStopsTheServiceOnceItsLastClientHasDisconnected()
        {
            StartMonitor();
            RequestStart();
            Process service = TestEnvironment.ServiceProcess(TestEnvironment.AcquisitionService);
            var client = new BrimerelFisher.Foundation.Acquisition.AcquisitionMonitor();
            Assert.True(TestEnvironment.WaitFor(() => client.Connect(TestEnvironment.Server, false)));
            Assert.True(StatusBecomes("Running"));
            client.Disconnect();

            Assert.True(StatusBecomes("Open"));
            ConfigInfo.RequestOperationToAcquisitionService = "Stop";
            Assert.True(StatusBecomes("Closed"));
            Assert.True(service.HasExited);
        }

        [Fact]
        public void RegisterConfiguredDevicesAppHasTheServiceRegisterEachConfiguredDeviceWithAnAppId()
        {
            TestEnvironment.Start(TestEnvironment.AcquisitionService, TestEnvironment.AcquisitionService + ".exe");
            Assert.True(StatusBecomes("AcqSvcStarted"));
            TestEnvironment.TakeRegisteredAppIds();
            var app = Process.Start(new ProcessStartInfo("mono", "RegisterConfiguredDevicesApp.exe")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            });
            string output = app.StandardOutput.ReadToEnd();
            app.WaitForExit();

            Assert.Equal(
                "Calling RegAppId on standinas\nReturned from call to RegAppId standinas\n" +
                "Calling RegAppId on standinms\nReturned from call to RegAppId standinms\n",
                output);
            Assert.Equal(new[] { TestEnvironment.MsAppId, TestEnvironment.AsAppId }, TestEnvironment.TakeRegisteredAppIds());
        }

        [Fact]
        public void AStopWaitsUntilNoClientIsCountedAndTheQueueIsEmptyWhileTheStatusTellsWhich()
        {
            // The acquisition service as the ServiceController stand-in sees it: a lock file that
            // names a live process.
            Process service = Process.Start("sleep", "600");
            File.WriteAllText(Path.Combine(TestEnvironment.Folder, TestEnvironment.AcquisitionService + ".lock"), service.Id.ToString());
            StartMonitor();
            Assert.True(StatusBecomes("Open"));
            WriteUntilTaken(() => ConfigInfo.XCaliburClientsCount = 1,
                () => ConfigInfo.RegAcqSvcOperationStatus == "Running",
                () => ConfigInfo.XCaliburClientsCount = 0, 150);
            ConfigInfo.RequestOperationToAcquisitionService = "Stop";
            Assert.True(TestEnvironment.WaitFor(() => ConfigInfo.RequestOperationToAcquisitionService == "Invalid"));
            ConfigInfo.XCaliburClientsCount = 0;
            ConfigInfo.AcqSvcAcquisitionQueueSize = 2;
            Assert.True(StatusBecomes("Queued"));
            ConfigInfo.RequestOperationToAcquisitionService = "Stop";
            Assert.True(TestEnvironment.WaitFor(() => ConfigInfo.RequestOperationToAcquisitionService == "Invalid"));
            Assert.False(service.HasExited);

            ConfigInfo.AcqSvcAcquisitionQueueSize = 0;
            Assert.True(StatusBecomes("Open"));
            ConfigInfo.RequestOperationToAcquisitionService = "Stop";
            Assert.True(StatusBecomes("Closed"));
            Assert.True(service.HasExited);
        }
    }
}
