// Short callers of the sequence extensions, run on the acquisition service's stand-in devices (see
// Devices in the README): a sequence submitted with a processing model through the legacy server
// interface (012), which the service runs with 031's IntamsExtension and the stand-in INTAMS
// processor; and a sequence handed 033's IntamsProcessorExtension. Each is watched as it runs.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BrimerelFisher.CommonCore.Data.Business;
using BrimerelFisher.CommonCore.Data.Interfaces;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Acquisition.AcquisitionServer.Adapter;
using BrimerelFisher.Foundation.IntamsExtensions;

namespace SequenceExtensionsExample
{
    internal static class Program
    {
        /// <summary>
        /// The stand-in processor's rules: after row 1 duplicate row 3 to position 1 and give row 4
        /// another vial; after row 2 delete row 5 and insert a blank as row 3.
        /// </summary>
        private const string IntamsRules = "1: DUPROW 3 1\n1: MODIFY 4 Vial=Tray1:9 Comment=modified\n2: DELETE 5\n2: INSERT 3 Name=Blank Vial=Tray1:10 InjVol=5 Raw=blank Path={0} Inst={1}";

        private static int Main(string[] args)
        {
            string folder = Directory.CreateDirectory(args.Length > 1 ? args[1] : Path.GetTempPath()).FullName;
            IAcquisition server = AcquisitionService.GetServer();
            string[] devices = server.GetDeviceStatus(null).Select(device => device.Name).ToArray();
            string method = Path.Combine(folder, "StandIn.meth");
            IInstrumentMethodWriter writer = InstrumentMethodWriterFactory.CreateInstrumentMethodWriter(method);
            foreach (string device in devices)
            {
                writer.WriteSection(new byte[0], "RunTime=0.02", device);
            }
            writer.Save();
            switch (args.FirstOrDefault())
            {
                case "intams":
                    return SubmitWithProcessingModel(server, folder, method);
                case "extension":
                    return SubmitWithExtension(server, devices, folder, method);
                default:
                    Console.WriteLine("SequenceExtensionsExample intams [folder] | extension [folder]");
                    return 1;
            }
        }

        /// <summary>
        /// A sequence file of four rows submitted as Xcalibur does, late-bound through the COM
        /// interface, with the stand-in processor's ProgID and its rules as processing data.
        /// </summary>
        private static int SubmitWithProcessingModel(IAcquisition server, string folder, string method)
        {
            string sequenceFile = Path.Combine(folder, "intams.sld");
            using (ISequenceFileWriter sequence = SequenceFileWriterFactory.CreateSequenceFileWriter(sequenceFile, false))
            {
                for (int row = 1; row <= 4; row++)
                {
                    sequence.Samples.Add(new SampleInformation { RowNumber = row, SampleName = "S" + row, RawFileName = "s" + row, Path = folder, InstrumentMethodFile = method, Vial = "Tray1:" + row, InjectionVolume = 5 });
                }
                sequence.Save();
            }
            var provider = new XCaliburInterfaceProvider();
            object deviceDescriptions = server.GetDeviceStatus(null).Select(device => device.Description).ToArray();
            string startDevice = server.GetDeviceStatus(null).First(device => device.DeviceType == BrimerelFisher.Foundation.Configuration.DeviceType.AS).Description;
            var arguments = new object[] { Environment.UserName, sequenceFile, (short)1, (short)4, false, true, "", "", "", "", false, false, deviceDescriptions,
                startDevice, (short)DeviceOperatingMode.On, string.Format(IntamsRules, folder, method), "StandIn.IntamsProcessor" };
            object submissionId = typeof(XCaliburInterfaceProvider).GetInterface("IXAcqServer").GetMethod("SubmitSequenceWithPModel").Invoke(provider, arguments);
            Console.WriteLine("Submitted {0}, submission {1}", sequenceFile, submissionId);
            return Watch(server, server.GetSequenceQueue(null).Last());
        }

        /// <summary>
        /// A sequence of four rows handed to the service with 033's extension.
        /// </summary>
        private static int SubmitWithExtension(IAcquisition server, string[] devices, string folder, string method)
        {
            var samples = new AcquisitionSampleCollection();
            for (int row = 1; row <= 4; row++)
            {
                samples.Add(new AcquisitionSample(method, "Tray1:" + row, 5) { SampleName = "S" + row, RawFileName = "e" + row, Path = folder, Comment = "row " + row });
            }
            int startDevice = Array.FindIndex(server.GetDeviceStatus(null), device => device.DeviceType == BrimerelFisher.Foundation.Configuration.DeviceType.AS);
            var sequence = new AcquisitionSequence("Extension", samples, new AcquisitionParameters(Environment.UserName, true, DeviceOperatingMode.On, devices, startDevice, "Tray1", null), BracketType.None);
            Console.WriteLine("Submitted: {0}", server.SubmitSequence(null, sequence, false, false, null, new IntamsProcessorExtension()));
            return Watch(server, sequence.Id);
        }

        /// <summary>
        /// Prints the sequence's rows whenever they change, until it leaves the queue.
        /// </summary>
        private static int Watch(IAcquisition server, Guid sequenceId)
        {
            string shown = null;
            while (server.GetSequenceQueue(null).Contains(sequenceId))
            {
                AcquisitionSequence sequence = server.GetSequence(null, sequenceId);
                string rows = sequence == null ? string.Empty : string.Join("  ", sequence.AcquisitionSamples.Cast<AcquisitionSample>().Select(sample => sample.SampleName + " " + sample.Vial + " " + sample.Status));
                if (rows != shown)
                {
                    Console.WriteLine(rows);
                    shown = rows;
                }
                Thread.Sleep(200);
            }
            Console.WriteLine("Sequence done");
            return 0;
        }
    }
}
