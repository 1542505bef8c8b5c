using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;
using Microsoft.Win32;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace AuditViewer.Tests
{
    /// <summary>
    /// The audit database service hosted as its program hosts it (IPC port ServiceManager,
    /// Instance.rem), its registry and database in a fresh folder, with the records the tests
    /// read: 125 history records (120 of "Tests", one an hour back from noon, 5 of
    /// "Authorization Manager"), 32 events, 4 instrument errors.
    /// </summary>
    public static class AuditHost
    {
        public const int TestsHistory = 120;
        public const int History = 125;
        public const int Events = 32;
        public const int InstErrors = 4;
        public static readonly DateTime Noon = DateTime.Today.AddHours(12);
        public static string Folder = Path.GetTempPath();
        private static bool started;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Folder = Path.Combine(Path.GetTempPath(), "bf-viewer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("TMPDIR", Folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
        }

        /// <summary>
        /// Starts the service with a database at central.mdb and puts the records there.
        /// </summary>
        public static void Start()
        {
            if (started)
            {
                return;
            }
            started = true;
            string central = Path.Combine(Folder, "central.mdb");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xcalibur Database Template.sql"), Path.ChangeExtension(central, ".sql"), true);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CFRDBDeclarations.RegistryKeyPath))
            {
                key.SetValue("Provider", "MicrosoftJetOleDbProvider");
                key.SetValue("DataSource", central);
                key.SetValue("BackupDataSource", Path.Combine(Folder, "CFRBackup.mdb"));
            }
            var provider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            ChannelServices.RegisterChannel(new IpcServerChannel(new Hashtable { { "portName", "ServiceManager" } }, provider), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ServiceManagerClass), "Instance.rem", WellKnownObjectMode.Singleton);
            IServiceManager manager = CCFRRecords.GetServiceManager();
            manager.ExecuteMessageLoop();
            manager.StartRun();
            for (int i = 0; i < 100 && !manager.ConnectionOk(); i++)
            {
                Thread.Sleep(100);
            }
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "DaltelixDatabaseService.lock"), System.Diagnostics.Process.GetCurrentProcess().Id.ToString());

            CFRUtility tests = Session("Tests", "analyst");
            var history = new DBHistoryCollection();
            for (int i = 0; i < TestsHistory; i++)
            {
                history.Add(new DBHistoryRecord { DateTime = Noon.AddHours(-i), ChangeType = "Modified", ItemChanged = "pump flow " + i.ToString("000"), OldValue = "1", NewValue = "2", DataSetName = "Vail" });
            }
            Expect(tests.AddHistoryRecords(history, history.Count));
            Expect(tests.CommitHistory("run1.raw", "/data/"));
            var events = new DBEventCollection();
            for (int i = 0; i < Events - 2; i++)
            {
                events.Add(new DBEventRecord { DateTime = Noon.AddMinutes(-i), Event = "Acquisition started " + i, UserResponse = "OK", DataSetName = "Vail" });
            }
            Expect(tests.AddEventRecords(events, events.Count));
            Expect(tests.CommitEvent());
            var errors = new DBInstErrorCollection();
            for (int i = 0; i < InstErrors; i++)
            {
                errors.Add(new DBInstErrorRecord { DateTime = Noon.AddMinutes(-i), ErrorCode = 100 + i, ErrorSeverity = i, AcquireMode = 6 + 2 * i, ErrorString = "Pump pressure " + i, InstName = "LC pump", FileName = "run1.raw", FilePath = "/data/", DataSetName = "Vail" });
            }
            Expect(tests.AddInstErrorRecords(errors, errors.Count, null));

            CFRUtility manager2 = Session("Authorization Manager", "admin");
            history = new DBHistoryCollection();
            for (int i = 0; i < History - TestsHistory; i++)
            {
                history.Add(new DBHistoryRecord { DateTime = Noon.AddDays(-10).AddMinutes(-i), ChangeType = "Permission", ItemChanged = "group " + i, OldValue = "Allow", NewValue = "Disallow", DataSetName = "Security" });
            }
            Expect(manager2.AddHistoryRecords(history, history.Count));
            Expect(manager2.CommitHistory("xcal.outi", "/security/"));
            events = new DBEventCollection
            {
                new DBEventRecord { DateTime = Noon.AddDays(-10), Event = "Authorization Manager started", UserResponse = "OK", DataSetName = "Security" },
                new DBEventRecord { DateTime = Noon.AddDays(-10).AddMinutes(5), Event = "Authorization Manager closed", UserResponse = "OK", DataSetName = "Security" }
            };
            Expect(manager2.AddEventRecords(events, events.Count));
            Expect(manager2.CommitEvent());

            for (int i = 0; i < 300 && (Count(tests, "history_log_id") < History || Count(tests, "event_log_id") < Events || Count(tests, "inst_error_log_id") < InstErrors); i++)
            {
                Thread.Sleep(200);
            }
        }

        private static CFRUtility Session(string application, string user)
        {
            var client = new CFRUtility();
            Expect(client.RegisterAppSession(Environment.MachineName, user, user + " full name", application));
            return client;
        }

        private static long Count(CFRUtility client, string table)
        {
            long max = 0, count = 0;
            string sql = string.Empty;
            var list = new BrimerelXcaliburList { new object[0] };
            var filters = new DBFilterCollection { new DatabaseFilter(" AND ", table, "0", " > ", CFRDBDeclarations.PageDownSystemCmd) };
            client.QueryForPagingIDs(ref max, filters, new SortCriteriaCollection(), new DBFilterCollection(), ref list, ref count, ref sql);
            return count;
        }

        private static void Expect(int rc)
        {
            if (rc != 0)
            {
                throw new InvalidOperationException("audit service call failed: " + rc);
            }
        }
    }
}
