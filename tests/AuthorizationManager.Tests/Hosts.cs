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
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;
using BrimerelFisher.Foundation.Auditing.XcalUserManager;
using Microsoft.Win32;
using OleDbStandIn;
using Xunit;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace AuthorizationManager.Tests
{
    /// <summary>
    /// This machine as the tests see it: registry, temp folder and installation (two secured
    /// applications) in a fresh folder, the audit service hosted in this process as its service hosts it.
    /// </summary>
    public sealed class Hosts
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "bf-authman-" + Guid.NewGuid().ToString("N"));
        public static readonly string SecurityFolder = Path.Combine(Folder, "system", "security");
        private static readonly string AuditDatabase = Path.Combine(Folder, "central.mdb");

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(SecurityFolder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltelix\Xcalibur\Global"))
            {
                key.SetValue("Xcalibur Path", Folder);
            }
            File.WriteAllText(Path.Combine(SecurityFolder, "Example.ini"),
                "[System]\nTrue Name=Example Program\n[File]\nOpen=1001\nSave=1002\nDelete=1003.8\n[Tools]\nSign=1005\nSettings=1004,1006\n");
            File.WriteAllText(Path.Combine(SecurityFolder, "LCquan.ini"), "[Workbook]\nOpen workbook=2001\n");
        }

        public Hosts()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xcalibur Database Template.sql"), Path.ChangeExtension(AuditDatabase, ".sql"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Daltelix\Xcalibur\CFR_Database"))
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
        }

        public static string Outi
        {
            get { return Path.Combine(SecurityFolder, "xcal.outi"); }
        }

        /// <summary>
        /// The committed history records of the authorization manager: "change type|item|old|new|group".
        /// </summary>
        public static List<string> History()
        {
            var records = new List<string>();
            using (var connection = new OleDbConnection("Data Source=" + AuditDatabase))
            {
                connection.Open();
                var command = new OleDbCommand("SELECT change_type, item_changed, old_value, new_value, user_data_1 FROM History_log ORDER BY history_log_id", connection);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        records.Add(string.Join("|", Enumerable.Range(0, 5).Select(i => reader.IsDBNull(i) ? string.Empty : reader.GetString(i))));
                    }
                }
            }
            return records;
        }
    }

    [CollectionDefinition("hosts")]
    public class HostsCollection : ICollectionFixture<Hosts>
    {
    }

    /// <summary>
    /// The main form as its user sees it: shown, and its handlers called as the controls call them.
    /// </summary>
    public sealed class Manager : IDisposable
    {
        public readonly FormAuthorizationManager Form = new FormAuthorizationManager();

        public Manager()
        {
            Form.Show();
            Pump();
        }

        public static void Pump()
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public T Get<T>(string field)
        {
            return (T)typeof(FormAuthorizationManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);
        }

        /// <summary>
        /// Calls a handler of the form with the control (or menu item) that raises it.
        /// </summary>
        public void Click(string handler, string sender = null)
        {
            object source = sender == null ? (object)Form : Get<object>(sender);
            typeof(FormAuthorizationManager).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new[] { source, EventArgs.Empty });
            Pump();
        }

        public ListBox List(string name)
        {
            return Get<ListBox>(name);
        }

        public TreeView Tree
        {
            get { return Get<TreeView>("IDC_TREE"); }
        }

        /// <summary>
        /// Makes a group of the available list secure, and shows the tree.
        /// </summary>
        public void Secure(string group)
        {
            List("lstDomainUsers").SelectedItem = group;
            Click("btnAddSecureGroup_Click");
            Tree.ExpandAll();
        }

        /// <summary>
        /// Selects an item ("application/menu/item" as shown) and gives it a permission by its radio button.
        /// </summary>
        public TreeNode Set(string path, string radio = null)
        {
            string[] names = path.Split('/');
            TreeNode node = Tree.Nodes.Cast<TreeNode>().First(n => n.Text == names[0]);
            node = node.Nodes.Cast<TreeNode>().First(n => n.Text == names[1]).Nodes.Cast<TreeNode>().First(n => n.Text == names[2]);
            Tree.SelectedNode = node;
            Pump();
            if (radio != null)
            {
                Get<RadioButton>(radio).Checked = true;
                Click(radio + "_Click", radio);
            }
            return node;
        }

        public void Dispose()
        {
            if (!Form.IsDisposed)
            {
                Form.Dispose();
            }
        }
    }

    /// <summary>
    /// Answers the dialogs that the form opens, as a user would, until disposed.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly Action<Form> answer;
        private readonly bool mainForm;
        private readonly Thread thread;
        private volatile bool stop;
        public readonly List<string> Seen = new List<string>();

        public Dialogs(Action<Form> answer, bool mainForm = false)
        {
            this.answer = answer;
            this.mainForm = mainForm;
            thread = new Thread(Answer) { IsBackground = true };
            thread.Start();
        }

        private void Answer()
        {
            var handled = new HashSet<Form>();
            while (!stop)
            {
                Thread.Sleep(200);
                Form[] forms;
                try
                {
                    forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated && (mainForm || !(f is FormAuthorizationManager))).ToArray();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                foreach (Form form in forms.Where(f => handled.Add(f)))
                {
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        lock (Seen)
                        {
                            Seen.Add(form.GetType().Name + ": " + form.Text);
                        }
                        answer(form);
                    });
                }
            }
        }

        public static Button Button(Form form, string text)
        {
            return All<Button>(form).First(b => b.Text == text);
        }

        public static IEnumerable<T> All<T>(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                {
                    yield return (T)(object)control;
                }
                foreach (T inner in All<T>(control))
                {
                    yield return inner;
                }
            }
        }

        public void Dispose()
        {
            stop = true;
            thread.Join();
        }
    }
}
