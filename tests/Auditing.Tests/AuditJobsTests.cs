using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRDBService;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects;
using BrimerelFisher.Foundation.Auditing.IPCRemotableObjects.Enums;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;
using BrimerelFisher.Foundation.Data.CommonDataExchange;
using Microsoft.Win32;
using NetMQ;
using NetMQ.Sockets;
using OleDbStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Auditing.Tests
{
    /// <summary>
    /// The audit service's jobs beyond sessions and queries: the facade, the NetMQ sink, the
    /// backup database, workbook databases and file-change tracking.
    /// </summary>
    public class AuditJobsTests
    {
        private static DataTable Rows(string database, string sql)
        {
            var table = new DataTable();
            if (!File.Exists(database))
            {
                return table;
            }
            using (var connection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + database))
            using (var adapter = new OleDbDataAdapter(sql, connection))
            {
                connection.Open();
                adapter.Fill(table);
            }
            return table;
        }

        private static string[] Column(string database, string sql)
        {
            return Rows(database, sql).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToArray();
        }

        /// <summary>
        /// What read gives once it has count values (or no more than count, when less is awaited),
        /// or after 10 seconds (the database thread retries an unreachable database every 5).
        /// </summary>
        private static string[] Until(Func<string[]> read, int count, bool less = false)
        {
            string[] values = read();
            for (int i = 0; i < 100 && (less ? values.Length > count : values.Length < count); i++)
            {
                Thread.Sleep(100);
                values = read();
            }
            return values;
        }

        private static string Receive(PullSocket socket)
        {
            string text;
            Assert.True(socket.TryReceiveFrameString(TimeSpan.FromSeconds(20), out text));
            return text;
        }

        private static string Central
        {
            get { return Path.Combine(AuditService.Folder, "central.mdb"); }
        }

        private static DBHistoryCollection History(params string[] items)
        {
            var records = new DBHistoryCollection();
            foreach (string item in items)
            {
                records.Add(new DBHistoryRecord { DateTime = DateTime.Now, ChangeType = "Modified", ItemChanged = item, OldValue = "1", NewValue = "2" });
            }
            return records;
        }

        [Fact]
        public void FacadeCallsTheServiceAsComClientsDo()
        {
            Assert.NotNull(AuditService.Client);
            var records = new BrimerelFisher.Foundation.Auditing.CFRDBService.CCFRRecords();
            Assert.Equal(0, records.RegisterAppSession(Environment.MachineName, "facade", "Fay Cade", "Facade"));
            object history = History("facade oven").ToArray();
            Assert.Equal(0, records.AddHistoryRecords(ref history, 1));
            Assert.Equal(0, records.CommitHistory("run7.raw", "/data/"));
            Assert.Equal(new[] { "facade oven" }, Until(() => Column(Central, "SELECT item_changed FROM History_log WHERE item_changed = 'facade oven'"), 1));
            object users = null;
            long count = 10;
            Assert.Equal(0, records.GetDBUserNames(ref users, ref count));
            Assert.Contains("facade", (string[])users);
            records.DiscardAll();
            GC.SuppressFinalize(records);
        }

        [Fact]
        public void SinkStartsSessionsRecordsTheirMessagesAndStopsThem()
        {
            Assert.NotNull(AuditService.Client);
            var sink = new AuditingCFRSink();
            using (var replies = new PullSocket())
            using (var push = new PushSocket(">" + CFRSessionInfo.ServerAddress))
            {
                string address = "tcp://127.0.0.1:" + replies.BindRandomPort("tcp://127.0.0.1");
                foreach (string user in new[] { "Ann Sink", "Bob Sink" })
                {
                    var session = new CFRSessionInfo();
                    session.Connect(address, Environment.MachineName, user, "SinkTest");
                    session.Action = LatestOperation.Connect;
                    push.SendFrame(DCJsonSerializationHelper.ToJson(session));
                    var reply = DCJsonSerializationHelper.FromJson<CFRSessionInfo>(Receive(replies));
                    Assert.Equal(session.SessionId, reply.SessionId);
                    Assert.True(reply.AmIConnected);

                    push.SendFrame("{\"ClassId\":\"CFRUnknownKind\",\"SessionId\":\"" + session.SessionId + "\"}");
                    var errors = new List<CFRInstErrorRecord>
                    {
                        new CFRInstErrorRecord { InstName = "LTQ", ErrorCode = 7, ErrorString = user + " lamp", UserName = "sink", UserFullName = user, DateTime = DateTime.Now },
                        new CFRInstErrorRecord { InstName = "LTQ", ErrorCode = 8, ErrorString = user + " pump", UserName = "sink", UserFullName = user, DateTime = DateTime.Now },
                    };
                    push.SendFrame(DCJsonSerializationHelper.ToJson(new CFRInstErrorRecords(session.SessionId, errors, string.Empty)));
                    string raw = Path.Combine(AuditService.Folder, user.Replace(' ', '_') + ".raw");
                    File.WriteAllText(raw, user);
                    var audit = new CFRSequenceAuditData("sink", user, Environment.MachineName, "SinkTest", "Sink set", "acquired");
                    push.SendFrame(DCJsonSerializationHelper.ToJson(new CFRFileChangesRecord(session.SessionId, raw, audit, CFRFileStatus.Saved)));

                    session.Action = LatestOperation.Disconnect;
                    push.SendFrame(DCJsonSerializationHelper.ToJson(session));
                    reply = DCJsonSerializationHelper.FromJson<CFRSessionInfo>(Receive(replies));
                    Assert.Equal(SessionStatus.Stopped, reply.Status);
                    Assert.False(reply.AmIConnected);

                    // The session is over: its later records are not taken.
                    errors[0].ErrorString = user + " after stop";
                    push.SendFrame(DCJsonSerializationHelper.ToJson(new CFRInstErrorRecords(session.SessionId, errors, string.Empty)));
                }
                Assert.Equal(new[] { "Ann Sink lamp", "Ann Sink pump", "Bob Sink lamp", "Bob Sink pump" },
                    Until(() => Column(Central, "SELECT inst_error_string FROM Inst_error_log WHERE inst_error_string LIKE '% Sink %' ORDER BY inst_error_string"), 4));
                Assert.Equal(new[] { "Ann_Sink.raw", "Bob_Sink.raw" },
                    Until(() => Column(Central, "SELECT file_name FROM Xcalibur_files, File_tracking_log WHERE Xcalibur_files.file_id = File_tracking_log.file_id AND file_name LIKE '%_Sink.raw' ORDER BY file_name"), 2));
            }
            sink.Dispose();
        }

        /// <summary>
        /// A database thread of its own, as the service starts it, on the database and backup named
        /// (the backup made from the shipped script).
        /// </summary>
        private static ServiceManagerClass StartService(string database, string backup)
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CFRBackup.sql"), Path.ChangeExtension(backup, ".sql"));
            ServiceManagerClass service;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CFRDBDeclarations.RegistryKeyPath))
            {
                object central = key.GetValue("DataSource"), centralBackup = key.GetValue("BackupDataSource");
                key.SetValue("DataSource", database);
                key.SetValue("BackupDataSource", backup);
                service = new ServiceManagerClass();
                key.SetValue("DataSource", central);
                key.SetValue("BackupDataSource", centralBackup);
            }
            service.StartRun();
            return service;
        }

        /// <summary>
        /// Queues a session's history records, or its event records, and commits them as its client does.
        /// </summary>
        private static void Commit(ServiceManagerClass service, DBServiceTableType table, params string[] items)
        {
            string instance = "offline session";
            var task = new CFRRecordTask(table, items.Length, ref instance, string.Empty);
            foreach (string item in items)
            {
                if (table == DBServiceTableType.eHistoryLog)
                {
                    task.HistoryCollection.Add(History(item)[0]);
                }
                else
                {
                    task.EventCollection.Add(new DBEventRecord { DateTime = DateTime.Now, Event = item, UserResponse = "OK", Comments = "offline" });
                }
            }
            foreach (CDBCommonItems record in task.HistoryCollection.Cast<CDBCommonItems>().Concat(task.EventCollection))
            {
                record.ComputerName = Environment.MachineName;
                record.UserName = "analyst";
                record.UserFullName = "Ann Analyst";
                record.ApplicationName = "Tests";
            }
            service.AddToTaskQueue(task);
            service.AddToCommitChangeQueue(new CommitChange(true, table, ref instance, "offline.raw", "/data/", null));
        }

        [Fact]
        public void RecordsWaitInTheBackupWhileTheDatabaseIsOutOfReachAndAreReplayedInOrder()
        {
            Assert.NotNull(AuditService.Client);
            string share = Path.Combine(AuditService.Folder, "share");
            string backup = Path.Combine(AuditService.Folder, "backup.mdb");
            ServiceManagerClass service = StartService(Path.Combine(share, "audit.mdb"), backup);
            Commit(service, DBServiceTableType.eHistoryLog, "offline first", "offline second");
            Assert.Equal(new[] { "offline first", "offline second" }, Until(() => Column(backup, "SELECT item_changed FROM History_log ORDER BY history_log_id"), 2));
            Assert.False(service.ConnectionOk());

            Directory.CreateDirectory(share);
            Assert.Equal(new[] { "offline first", "offline second" },
                Until(() => Column(Path.Combine(share, "audit.mdb"), "SELECT item_changed FROM History_log ORDER BY history_log_id"), 2));
            Assert.Empty(Until(() => Column(backup, "SELECT item_changed FROM History_log"), 0, true));
            service.StopServiceThread();
        }

        [Fact]
        public void RecordsCommittedAfterTheConnectedDatabaseGoesOutOfReachAreBackedUpAndReplayedInOrder()
        {
            Assert.NotNull(AuditService.Client);
            string share = Path.Combine(AuditService.Folder, "lost share");
            string audit = Path.Combine(share, "audit.mdb");
            string backup = Path.Combine(AuditService.Folder, "lost backup.mdb");
            Directory.CreateDirectory(share);
            ServiceManagerClass service = StartService(audit, backup);
            for (int i = 0; i < 100 && !service.ConnectionOk(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(service.ConnectionOk());

            Directory.Move(share, share + " away");
            Commit(service, DBServiceTableType.eHistoryLog, "lost first", "lost second");
            Commit(service, DBServiceTableType.eEventLog, "lost event first", "lost event second");
            string[] history = { "lost first", "lost second" }, events = { "lost event first", "lost event second" };
            Assert.Equal(history, Until(() => Column(backup, "SELECT item_changed FROM History_log ORDER BY history_log_id"), 2));
            Assert.Equal(events, Until(() => Column(backup, "SELECT event FROM Event_log ORDER BY event_log_id"), 2));

            Directory.Move(share + " away", share);
            Assert.Equal(history, Until(() => Column(audit, "SELECT item_changed FROM History_log ORDER BY history_log_id"), 2));
            Assert.Equal(events, Until(() => Column(audit, "SELECT event FROM Event_log WHERE event LIKE 'lost%' ORDER BY event_log_id"), 2));
            Assert.Empty(Until(() => Column(backup, "SELECT item_changed FROM History_log UNION ALL SELECT event FROM Event_log"), 0, true));
            service.StopServiceThread();
        }

        [Fact]
        public void WorkbookDatabaseIsMadeFromTheTemplateAndTakesTheSessionsRecords()
        {
            Assert.NotNull(AuditService.Client);
            var client = new CFRUtility();
            Assert.Equal(0, client.RegisterAppSession(Environment.MachineName, "analyst", "Ann Analyst", "Workbook"));
            string workbook = Path.Combine(AuditService.Folder, "Xcalibur.mdb");
            int created = 0;
            Assert.Equal(0, client.SetLocalDBFile(workbook, ref created));
            Assert.Equal(1, created);
            Assert.Equal(0, client.AddHistoryRecords(History("workbook first", "workbook second"), 2));
            Assert.Equal(0, client.CommitHistory("wb.raw", "/data/"));
            Assert.Equal(new[] { "workbook first", "workbook second" },
                Until(() => Column(workbook, "SELECT item_changed FROM History_log ORDER BY item_changed"), 2));
            Assert.Empty(Column(Central, "SELECT item_changed FROM History_log WHERE item_changed LIKE 'workbook%'"));
        }

        [Fact]
        public void ChangesOfTrackedFilesAreRecordedButAWriteOfTheSameContentIsNot()
        {
            CFRUtility client = AuditService.Client;
            string folder = Path.Combine(AuditService.Folder, "tracked");
            Directory.CreateDirectory(folder);
            var records = new DBFileTrackingCollection();
            foreach (string name in new[] { "kept.raw", "changed.raw", "deleted.raw" })
            {
                File.WriteAllText(Path.Combine(folder, name), name);
                records.Add(new DBFileTrackingRecord { DateTime = DateTime.Now, FileName = name, FilePath = folder + "/", FileStatusLong = (long)XcaliburFileStatus.FlagFileSaved, Comments = "saved" });
            }
            Assert.Equal(0, client.AddFileTrackingRecord(records));
            Assert.Equal(0, client.CommitFileTracking());
            string sql = "SELECT file_name || ' ' || file_status FROM Xcalibur_files, File_tracking_log WHERE Xcalibur_files.file_id = File_tracking_log.file_id AND path = '" + folder + "/' ORDER BY file_tracking_log_id";
            Until(() => Column(Central, sql), 3);
            long crc = 0;
            Assert.Equal(0, client.GetFileCRC(Path.Combine(folder, "changed.raw"), ref crc));
            Assert.NotEqual(0, crc);
            Thread.Sleep(1500);

            File.WriteAllText(Path.Combine(folder, "kept.raw"), "kept.raw");
            File.AppendAllText(Path.Combine(folder, "changed.raw"), " and more");
            File.Delete(Path.Combine(folder, "deleted.raw"));
            Assert.Equal(new[] { "kept.raw 1024", "changed.raw 1024", "deleted.raw 1024", "changed.raw 16", "deleted.raw 8" },
                Until(() => Column(Central, sql), 5).Take(3).Concat(Column(Central, sql).Skip(3).OrderBy(v => v)));
            long changed = 0;
            Assert.Equal(0, client.GetFileCRC(Path.Combine(folder, "changed.raw"), ref changed));
            Assert.NotEqual(crc, changed);
        }
    }
}
