using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.CRCValidation;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;
using Microsoft.Win32;
using OleDbStandIn;
using Xunit;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace CrcValidation.Tests
{
    /// <summary>
    /// This machine as the CRC validation program sees it: registry and security folder in a
    /// fresh folder, the audit service hosted in this process as its service hosts it, and a
    /// folder of data files.
    /// </summary>
    public sealed class Hosts
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "bf-crc-" + Guid.NewGuid().ToString("N"));
        public static readonly string SecurityFolder = Path.Combine(Folder, "system", "security");
        private static readonly string AuditDatabase = Path.Combine(Folder, "central.mdb");
        private static CFRUtility recorder;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(SecurityFolder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
            // Mono keeps HKCU under the home folder whatever MONO_REGISTRY_PATH says: start without
            // the folder history and choices that earlier runs left there.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Brimerel Scientific\Foundation\Auditing\CRCValidation", false);
            Registry.LocalMachine.CreateSubKey(@"Software\Brimerel Scientific\Foundation\Auditing").Close();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltelix\Xcalibur\Global"))
            {
                key.SetValue("Xcalibur Path", Folder);
            }
        }

        public Hosts()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xcalibur Database Template.sql"), Path.ChangeExtension(AuditDatabase, ".sql"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CFRDBDeclarations.RegistryKeyPath))
            {
                key.SetValue("Provider", "MicrosoftJetOleDbProvider");
                key.SetValue("DataSource", AuditDatabase);
                key.SetValue("BackupDataSource", Path.Combine(Folder, "backup.mdb"));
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
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "DaltelixDatabaseService.lock"), Process.GetCurrentProcess().Id.ToString());
            recorder = new CFRUtility();
            Assert.Equal(0, recorder.RegisterAppSession(Environment.MachineName, Environment.UserName, "Ann Analyst", "Recorder"));
        }

        /// <summary>
        /// A fresh folder with the given files ("name=text", subfolders with '/').
        /// </summary>
        public static string DataFolder(params string[] files)
        {
            string folder = Path.Combine(Folder, "data-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            foreach (string file in files)
            {
                string path = Path.Combine(folder, file.Split('=')[0]);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file.Split('=')[1]);
            }
            return folder;
        }

        /// <summary>
        /// Records files of a folder in the file-tracking table, as an instrument program does
        /// (the service computes their CRCs), and waits until they are in the database.
        /// </summary>
        public static void Track(string folder, params string[] names)
        {
            var records = new DBFileTrackingCollection();
            foreach (string name in names)
            {
                string path = Path.Combine(folder, name);
                records.Add(new DBFileTrackingRecord { FileName = Path.GetFileName(path), FilePath = Path.GetDirectoryName(path) + "/", FileStatusLong = 1, DataSetName = "Vail", Comments = "acquired" });
            }
            int before = Count("SELECT COUNT(*) FROM File_tracking_log");
            Assert.Equal(0, recorder.AddFileTrackingRecord(records));
            Assert.Equal(0, recorder.CommitFileTracking());
            for (int i = 0; i < 100 && Count("SELECT COUNT(*) FROM File_tracking_log") < before + names.Length; i++)
            {
                Thread.Sleep(100);
            }
        }

        private static int Count(string sql)
        {
            using (var connection = new OleDbConnection("Data Source=" + AuditDatabase))
            {
                connection.Open();
                return Convert.ToInt32(new OleDbCommand(sql, connection).ExecuteScalar());
            }
        }

        /// <summary>
        /// The CRC validation program's events in the audit trail, "event: comments", oldest first,
        /// once the last one is as expected (or 10 s have passed).
        /// </summary>
        public static List<string> AuditedEvents(Func<string, bool> last)
        {
            var events = new List<string>();
            for (int i = 0; i < 50 && (i == 0 || !last(events.LastOrDefault() ?? string.Empty)); i++)
            {
                Thread.Sleep(i == 0 ? 0 : 200);
                events.Clear();
                using (var connection = new OleDbConnection("Data Source=" + AuditDatabase))
                {
                    connection.Open();
                    var command = new OleDbCommand("SELECT e.event, e.comments FROM Event_log e, Application_type a WHERE e.application_type_id = a.application_type_id AND a.application_name = 'CRCValidation' ORDER BY e.event_log_id", connection);
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            events.Add(reader.GetString(0) + ": " + reader.GetString(1));
                        }
                    }
                }
            }
            return events;
        }
    }

    [CollectionDefinition("hosts")]
    public class HostsCollection : ICollectionFixture<Hosts>
    {
    }

    /// <summary>
    /// The program's window in this process, driven through its controls.
    /// </summary>
    public sealed class CrcForm : IDisposable
    {
        public readonly FormCrcValidation Form;

        public CrcForm()
        {
            Form = new FormCrcValidation();
            Form.Show();
            Pump(() => Get<Control>("lstPrint") != null);
        }

        public T Get<T>(string field)
        {
            return (T)typeof(FormCrcValidation).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        public static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 1500 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Presses Check and waits for the check to end; the rows are file, status, folder.
        /// </summary>
        public List<string[]> Check()
        {
            Button check = Get<Button>("btnCheck");
            check.PerformClick();
            Pump(() => check.Enabled);
            return Get<ListView>("lstView").Items.Cast<ListViewItem>()
                .Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray()).ToList();
        }

        /// <summary>
        /// Runs answer on the first visible form other than the program's window that matches, once
        /// it is open (a modal dialog the program opens after this call).
        /// </summary>
        public void WhenOpen(Func<Form, bool> match, Action<Form> answer)
        {
            Form.BeginInvoke((MethodInvoker)delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible && match(f));
                if (dialog == null)
                {
                    Thread.Sleep(50);
                    WhenOpen(match, answer);
                    return;
                }
                answer(dialog);
            });
        }

        /// <summary>
        /// A click on a control that has no PerformClick (a check box toggles as it is clicked).
        /// </summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                T found = control as T != null && match((T)control) ? (T)control : Find(control, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }

    /// <summary>
    /// The program run as its user starts it, in its own process, and seen through the X server.
    /// </summary>
    public static class Program
    {
        public static Process Start()
        {
            return Process.Start(new ProcessStartInfo("mono", "CRCValidation.exe")
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            });
        }

        public static string Xdotool(string arguments)
        {
            var info = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>
        /// The X window of the given title, once it is shown (30 s at most).
        /// </summary>
        public static string Window(string title)
        {
            string id = string.Empty;
            for (int i = 0; i < 150 && id.Length == 0; i++)
            {
                Thread.Sleep(200);
                id = Xdotool("search --onlyvisible --name \"^" + title + "$\"").Split('\n')[0];
            }
            Assert.NotEqual(string.Empty, id);
            return id;
        }

        /// <summary>
        /// Answers a message box with its default button.
        /// </summary>
        public static void Confirm(string title)
        {
            Xdotool("windowfocus " + Window(title) + " key Return");
        }
    }
}
