using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Classes;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;
using Microsoft.Win32;
using OleDbStandIn;
using Xunit;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Auditing.Tests
{
    /// <summary>
    /// The audit database service hosted as the service hosts it (IPC port ServiceManager,
    /// Instance.rem), with its registry and database in a
    /// fresh folder.
    /// </summary>
    public static class AuditService
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "bf-audit-" + Guid.NewGuid().ToString("N"));
        private static CFRUtility utility;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
        }

        /// <summary>
        /// A client of the running service, as a program makes one.
        /// </summary>
        public static CFRUtility Client
        {
            get
            {
                if (utility == null)
                {
                    string central = Path.Combine(Folder, "central.mdb");
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xcalibur Database Template.sql"), Path.ChangeExtension(central, ".sql"));
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CFRDBDeclarations.RegistryKeyPath))
                    {
                        key.SetValue("Provider", "MicrosoftJetOleDbProvider");
                        key.SetValue("DataSource", central);
                        key.SetValue("BackupDataSource", "CFRBackup.mdb");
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
                    string lockFile = Path.Combine(Path.GetTempPath(), "DaltelixDatabaseService.lock");
                    File.WriteAllText(lockFile, System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(lockFile);
                    utility = new CFRUtility();
                    Assert.Equal(0, utility.RegisterAppSession(Environment.MachineName, "analyst", "Ann Analyst", "Tests"));
                }
                return utility;
            }
        }

        public static object[] Rows(BrimerelXcaliburList list)
        {
            return ((object[])list[0]).ToArray();
        }
    }

    public class AuditServiceTests
    {
        private static DBHistoryCollection History(params string[] items)
        {
            var records = new DBHistoryCollection();
            foreach (string item in items)
            {
                records.Add(new DBHistoryRecord { DateTime = DateTime.Now, ChangeType = "Modified", ItemChanged = item, OldValue = "1", NewValue = "2", DataSetName = "Vail" });
            }
            return records;
        }

        private static DatabaseFilter Dates(string logicalOperator, int fromHours, int toHours = 0)
        {
            return new DatabaseFilter(logicalOperator, "date_time", string.Empty, string.Empty) { FromDateTime = DateTime.Now.AddHours(fromHours), ToDateTime = DateTime.Now.AddHours(toHours) };
        }

        private static int Query(CFRUtility client, string item, out object[] rows, params DatabaseFilter[] ranges)
        {
            var filters = new DBFilterCollection { new DatabaseFilter(" AND ", "item_changed", item, " = ") };
            var sort = new SortCriteriaCollection { new SortCriteria("Item", true) };
            sort[0].SetDBSortField("item_changed");
            var dates = new DBFilterCollection();
            foreach (DatabaseFilter range in ranges.Length > 0 ? ranges : new[] { Dates(" BETWEEN ", -1, 1) })
            {
                dates.Add(new DatabaseFilter());
                dates[dates.Count - 1].CopyDateTimeFromSafeArray(new object[] { range });
            }
            var list = new BrimerelXcaliburList { null };
            long count = 0;
            string sql = string.Empty;
            int rc = client.QueryHistoryTable(100, filters, sort, dates, ref list, ref count, ref sql);
            rows = AuditService.Rows(list);
            return rc;
        }

        [Fact]
        public void CommittedHistoryIsWrittenAndFoundByFilterSortAndDateWhileDiscardedHistoryIsNot()
        {
            CFRUtility client = AuditService.Client;
            Assert.Equal(0, client.AddHistoryRecords(History("pump flow A", "pump flow B"), 2));
            var list = new BrimerelXcaliburList { null };
            long count = 0;
            string sql = string.Empty;
            Assert.Equal(0, client.QueryUncommittedHistoryTable(100, new DBFilterCollection(), new SortCriteriaCollection(), new DBFilterCollection(), ref list, ref count, ref sql));
            Assert.Equal(2, count);
            Assert.Equal(0, client.CommitHistory("run1.raw", "/data/"));
            Assert.Equal(0, client.AddHistoryRecords(History("pump flow discarded", "pump flow discarded too"), 2));
            Assert.Equal(0, client.DiscardHistory());

            object[] rows = null;
            for (int i = 0; i < 50 && (rows == null || rows.Length < 2); i++)
            {
                Thread.Sleep(200);
                Assert.Equal(0, Query(client, "PUMP FLOW", out rows));
            }
            Assert.Equal(new[] { "pump flow A", "pump flow B" }, rows.Select(r => ((object[])r)[12].ToString()));
            Assert.Equal("run1.raw", ((object[])rows[0])[7]);
            // One-sided date filters: after an hour ago and before in an hour, or after in a year.
            Assert.Equal(0, Query(client, "PUMP FLOW", out rows, Dates(" >= ", -1), Dates("AND <= ", 1), Dates("OR >= ", 9000)));
            Assert.Equal(2, rows.Length);
            Assert.Equal(0, Query(client, "no such change", out rows));
            Assert.Empty(rows);

            list = new BrimerelXcaliburList { null };
            count = 1;
            Assert.Equal(0, client.GetDBUserNames(ref list, ref count));
            Assert.Contains("analyst", (string[])list[0]);
        }

        [Fact]
        public void HistoryOfADataSetAndFileNamedWithAnApostropheIsWrittenOnce()
        {
            CFRUtility client = AuditService.Client;
            var records = new DBHistoryCollection { new DBHistoryRecord { DateTime = DateTime.Now, ChangeType = "Modified", ItemChanged = "oven of o'neil", OldValue = "1", NewValue = "2", DataSetName = "O'Neil's set" } };
            Assert.Equal(0, client.AddHistoryRecords(records, 1));
            Assert.Equal(0, client.CommitHistory("o'neil.raw", "/data/"));

            object[] rows = null;
            for (int i = 0; i < 50 && (rows == null || rows.Length < 1); i++)
            {
                Thread.Sleep(200);
                Assert.Equal(0, Query(client, "OVEN OF", out rows));
            }
            Assert.Single(rows);
            Assert.Equal("O'Neil's set", ((object[])rows[0])[2]);
            Assert.Equal("o'neil.raw", ((object[])rows[0])[7]);
        }

        [Fact]
        public void UncommittedTasksCopiedForANewWorkbookStayQueuedForTheOldOne()
        {
            Assert.NotNull(AuditService.Client);
            IServiceManager manager = CCFRRecords.GetServiceManager();
            string instance = "workbook", oldSource = Path.Combine(AuditService.Folder, "old.mdb"), newSource = Path.Combine(AuditService.Folder, "new.mdb");
            manager.AddToTaskQueue(new CFRRecordTask(DBServiceTableType.HistoryTable, 0, ref instance, oldSource));
            manager.DuplicateUncommittedTasksForNewWorkbook(ref instance, ref oldSource, ref newSource);
            Assert.Contains(manager.AuditTaskQueue.Cast<CFRRecordTask>(), task => task.DBSource == oldSource && !task.HasCommitted);
        }

        [Fact]
        public void AChosenDatabaseThatCannotBeReadIsRefusedWithItsErrorText()
        {
            Assert.NotNull(AuditService.Client);
            var client = new CFRUtility();
            client.SetDBSource((long)DBProvider.eProviderMicrosoftAccess, Path.Combine(AuditService.Folder, "gone", "chosen.mdb"), string.Empty, string.Empty);
            string error = string.Empty;
            Assert.Equal(1, client.VerifyDatabaseIsValid(ref error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void JetSqlIsTranslatedOutsideQuotedText()
        {
            int markers;
            Assert.Equal("SELECT  * FROM t WHERE d >= '2024-03-07 14:05:09' AND n = 'a #1/2/2003# ?' AND UPPER(x) = @oledb0 LIMIT 5",
                JetSql.Translate("SELECT TOP 5  * FROM t WHERE d >= # 03/07/2024 14:05:09# AND n = 'a #1/2/2003# ?' AND UCASE(x) = ?", out markers));
            Assert.Equal(1, markers);
            Assert.Equal("SELECT * FROM (SELECT * FROM ( SELECT a FROM t) ORDER BY a) LIMIT 10",
                JetSql.Translate("SELECT * FROM (SELECT * FROM ( SELECT a FROM t) ORDER BY a)WHERE ROWNUM<=10", out markers));
            Assert.Equal("DELETE FROM t where (c IS NULL) AND d >= '2024-03-07 14:05:09'",
                JetSql.Translate("Delete * FROM t where IsNull(c) AND d >= to_timestamp('03/07/2024 14:05:09', 'MM/dd/yyyy hh24:mi:ss')", out markers));
            Assert.Equal("Create Table T(id INTEGER PRIMARY KEY AUTOINCREMENT,n Text)", JetSql.Translate("Create Table T(id AUTOINCREMENT PRIMARY KEY,n Text)", out markers));
            Assert.Throws<OleDbException>(() => JetSql.Translate("SELECT * FROM t WHERE d = #not a date#", out markers));
        }

        [Fact]
        public void QueryConditionsSeparatePagingCommandsFromColumnFiltersAndRejectBadInput()
        {
            var page = new DatabaseFilter(" AND ", "history_log_id", "5", " > ") { SystemCmd = CFRDBDeclarations.PageDownSystemCmd };
            var user = new DatabaseFilter(" AND ", "user_name", "ann", " = ");
            var conditions = new QueryConditions(DBProvider.AccessDb, false, 10, new object[] { page, user }, new object[0], new object[0], null);
            Assert.True(conditions.IsOk());
            Assert.Equal(new[] { "user_name" }, conditions.Filters.Select(f => f.DBColumn));
            Assert.True(conditions.IsHistory());
            Assert.False(conditions.IsAllTables());

            var bad = new QueryConditions(DBProvider.AccessDb, false, 10, new object[] { "user_name" }, null, null, null);
            Assert.False(bad.IsOk());
            Assert.Equal(CFRDBDeclarations.DatabaseServiceInvalidInput, bad.HResult());
        }
    }
}
