// Short callers of the devices (028) driving the stand-in instrument and autosampler, of the
// autosampler information (024) and of the raw file writer (011), as the acquisition service and
// the tray program call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BrimerelFisher.CommonCore.Data;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.CommonCore.RawFileReader;
using BrimerelFisher.CommonCore.RawFileWriter;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Autosampler;
using BrimerelFisher.Foundation.Data;
using BrimerelFisher.Foundation.Devices;
using Microsoft.Win32;

namespace DevicesExample
{
    internal static class Program
    {
        private const string Instrument = "StandInMS";

        private const string Autosampler = "StandInAS";

        private static int Main(string[] args)
        {
            switch (args.FirstOrDefault())
            {
                case "install":
                    Install();
                    return 0;
                case "device":
                    return RunDevices(args.Length > 1 ? args[1] : Path.GetTempPath());
                case "autosampler":
                    return AskAutosampler();
                case "rawfile":
                    return ExportRawFiles(args.Length > 1 ? args[1] : Path.GetTempPath());
                default:
                    Console.WriteLine("DevicesExample install | device [folder] | autosampler | rawfile [folder]");
                    return 1;
            }
        }

        /// <summary>
        /// Installs and configures the stand-in instrument and autosampler.
        /// </summary>
        private static void Install()
        {
            foreach (string[] device in new[] { new[] { Instrument, "MS", "StandIn.Instrument" }, new[] { Autosampler, "Autosampler", "StandIn.Autosampler" } })
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + device[0]))
                {
                    key.SetValue("Description", "Stand-in " + device[1]);
                    key.SetValue("DeviceType", device[1]);
                    key.SetValue("VirtualDeviceProgId", device[2]);
                    key.SetValue("ConfigUIProgId", device[2] + "Config");
                }
                Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\CurrentConfig\" + device[0]).Close();
                // Every installed device has its Settings: an instrument keeps its devices as copies of them.
                Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + device[0] + @"\Settings").Close();
            }
            using (RegistryKey settings = Registry.LocalMachine.CreateSubKey(@"Software\Finnigan\Xcalibur\Devices\" + Autosampler + @"\Settings"))
            {
                settings.SetValue("Trays", "Tray1;Tray2");
                settings.SetValue("VialsX", 10);
                settings.SetValue("VialsY", 5);
                settings.SetValue("TrayShape", "Rectangular");
                settings.SetValue("InjectionVolumeMin", "0.5");
                settings.SetValue("InjectionVolumeMax", "50");
                settings.SetValue("InjectionVolumeDefault", "5");
                using (RegistryKey barcodes = settings.CreateSubKey("Barcodes"))
                {
                    barcodes.SetValue("Tray1:1", "SAMPLE-0001");
                }
            }
            Console.WriteLine("Installed " + Instrument + " and " + Autosampler);
        }

        /// <summary>
        /// One run: initialize, prepare (the autosampler starts, the instrument waits for its
        /// contact closure), start, wait until both are ready again; then a bad operating mode.
        /// </summary>
        private static int RunDevices(string folder)
        {
            string method = Path.Combine(folder, "StandIn.meth");
            IInstrumentMethodWriter writer = InstrumentMethodWriterFactory.CreateInstrumentMethodWriter(method);
            writer.WriteSection(new byte[0], "RunTime=0.05", Instrument);
            writer.WriteSection(new byte[0], "RunTime=0.02", Autosampler);
            writer.Save();
            using (var instrument = new DeviceEx(Instrument, null))
            using (var autosampler = new DeviceEx(Autosampler, null))
            {
                foreach (DeviceEx device in new[] { instrument, autosampler })
                {
                    device.OnSendEvents += (sender, e) => Console.WriteLine("{0} event {1}", ((DeviceEx)sender).Name, (DeviceStatus)e.EventCode);
                    device.OnSendMessage += (sender, e) => Console.WriteLine("{0} message: {1}", ((DeviceEx)sender).Name, e.Message);
                }
                bool isStorageFound;
                Console.WriteLine("Method check: \"{0}\"", instrument.ValidateMethod2(Instrument, "seq.sld", method, 1, out isStorageFound));
                Console.WriteLine("Initialize: {0} {1}", instrument.Initialize(), autosampler.Initialize());
                WaitUntilReady(instrument, autosampler);
                Console.WriteLine("PrepareForRun: {0} {1}",
                    instrument.PrepareForRun(Path.Combine(folder, "s1.raw"), method, "seq.sld", 1, StartMode.Subordinate, "Tray1:1", 5, RunOptions.None),
                    autosampler.PrepareForRun(Path.Combine(folder, "s1.raw"), method, "seq.sld", 1, StartMode.Normal, "Tray1:1", 5, RunOptions.None));
                WaitUntilReady(instrument, autosampler);
                Console.WriteLine("StartRun: {0} {1}", instrument.StartRun(), autosampler.StartRun());
                Thread.Sleep(500);
                WaitUntilReady(instrument, autosampler);
                Console.WriteLine("ChangeOperatingMode(42): {0}, detached: {1}", instrument.ChangeOperatingMode((DeviceOperatingMode)42), instrument.IsDetached);
                Thread.Sleep(200);
            }
            return 0;
        }

        private static void WaitUntilReady(params DeviceEx[] devices)
        {
            while (devices.Any(device => device.Status != DeviceStatus.Ready))
            {
                Thread.Sleep(50);
            }
        }

        private static int AskAutosampler()
        {
            using (var autosampler = new AutosamplerInfo(Autosampler))
            {
                Tray[] trays = null;
                int current = 0;
                autosampler.GetTrays(ref trays, ref current);
                Console.WriteLine("Trays: {0}, in use: {1}", string.Join(", ", trays.Select(tray => tray.Name)), trays[current].Name);
                string next = null;
                autosampler.GetNextVial(ref next, "Tray1:49", null);
                Console.WriteLine("Next vial after Tray1:49: {0}", next);
                foreach (string vial in new[] { "Tray1:12", "Tray1:51", "Tray3:1" })
                {
                    Console.WriteLine("ValidateVial {0}: {1}", vial, autosampler.ValidateVial(vial, null, false));
                }
                double lower = 0, upper = 0;
                autosampler.GetInjectionVolumeLimits(ref lower, ref upper);
                Console.WriteLine("Injection volume limits: {0} to {1}, default {2}", lower, upper, autosampler.InjectionVolumeDefault);
                foreach (double volume in new[] { 5.0, 80.0 })
                {
                    string reason = string.Empty;
                    Console.WriteLine("ValidateInjectionVolume {0}: {1} {2}", volume, autosampler.ValidateInjectionVolume(volume, "StandIn.meth", ref reason), reason);
                }
            }
            using (var device = new DeviceEx(Autosampler, null))
            {
                string tray = null;
                AutoSamplerInfo info;
                device.GetAutoSamplerInfo("2:13", ref tray, out info);
                Console.WriteLine("Vial 2:13: tray {0} (index {1}), vial index {2}, {3} x {4} vials", tray, info.TrayIndex, info.VialIndex, info.VialsPerTrayX, info.VialsPerTrayY);
            }
            return 0;
        }

        /// <summary>
        /// Writes a raw file of four scans as an instrument does, exports scans 2 and 4, and the
        /// average of scans 1 and 2, and reads both back.
        /// </summary>
        private static int ExportRawFiles(string folder)
        {
            string source = Path.Combine(folder, "StandIn.raw");
            using (IRawFileWriter writer = RawFileWriterFactory.GetRawFileWriter(source, false))
            {
                writer.SaveRawFile(true);
                using (IMassSpecDeviceWriter ms = DeviceWriterFactory.CreateMassSpecWriter(writer.RawFileName))
                {
                    var headers = new MassSpecGenericHeaders { StatusLogHeader = new IHeaderItem[] { new HeaderItem("Spray voltage") } };
                    ms.PrepareForRun(new InstrumentData { Name = "Stand-in MS" }, headers, new MassSpecRunHeaderInfo { MassResolution = 0.5, Precision = 2 },
                        new IScanEvent[] { new ScanEvent("FTMS + p ESI Full ms") });
                    for (int scan = 1; scan <= 4; scan++)
                    {
                        ms.WriteStatusLog(0.1 * scan, new object[] { 3.5 });
                        ms.WriteInstData(new MsInstrumentData
                        {
                            EventData = new ScanEvent("FTMS + p ESI Full ms"),
                            StatisticsData = new ScanStatistics { StartTime = 0.1 * scan },
                            ScanData = new SegmentedScan { Positions = new[] { 100.0, 200.0 }, Intensities = new[] { 10.0 * scan, 20.0 * scan } }
                        });
                    }
                }
                writer.SaveRawFile();
            }
            string exported = Path.Combine(folder, "StandIn-scans.raw"), averaged = Path.Combine(folder, "StandIn-average.raw");
            File.Delete(exported);
            File.Delete(averaged);
            using (IRawDataPlus raw = RawFileReaderAdapter.FileFactory(source))
            {
                Console.WriteLine("ExportToRawFile scans 2, 4: {0}", raw.ExportToRawFile(exported, new[] { 2, 4 }));
                Console.WriteLine("ExportAveragedScansToRawFile scans 1, 2: {0}", raw.ExportAveragedScansToRawFile(averaged, new List<int> { 1, 2 }));
            }
            foreach (string file in new[] { exported, averaged })
            {
                using (IRawDataPlus raw = RawFileReaderAdapter.FileFactory(file))
                {
                    raw.SelectInstrument(BrimerelFisher.CommonCore.Data.Business.Device.MS, 1);
                    for (int scan = raw.RunHeaderEx.FirstSpectrum; scan <= raw.RunHeaderEx.LastSpectrum; scan++)
                    {
                        var statistics = new ScanStatistics();
                        SegmentedScan profile = raw.GetSegmentedScanFromScanNumber(scan, statistics);
                        Console.WriteLine("{0} scan {1} at {2} min: {3}", Path.GetFileName(file), scan, statistics.StartTime,
                            string.Join(", ", profile.Positions.Zip(profile.Intensities, (mass, intensity) => mass + "=" + intensity)));
                    }
                }
            }
            return 0;
        }
    }
}
