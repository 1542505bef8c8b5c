using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.FinSSClientLibForm;
using BrimerelFisher.Foundation.Auditing.RemoteObjectLayer;
using Microsoft.Win32;
using OleDbStandIn;
using Xunit;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Security.Tests
{
    /// <summary>
    /// This machine as the tests see it: registry, sign-in accounts and security folder in a fresh
    /// folder, the audit service hosted in this process as its service hosts it, the security
    /// service (020) under mono-service.
    /// </summary>
    public sealed class Hosts : IDisposable
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "bf-security-" + Guid.NewGuid().ToString("N"));
        public static readonly string SecurityFolder = Path.Combine(Folder, "system", "security");
        private static readonly string AuditDatabase = Path.Combine(Folder, "central.mdb");
        private static readonly string SecurityLock = Path.Combine(Path.GetTempPath(), "DaltelixSecurityService.lock");

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Directory.CreateDirectory(SecurityFolder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Folder);
            Environment.SetEnvironmentVariable("SIGNIN_USERS", Path.Combine(Folder, "users"));
            File.WriteAllLines(Path.Combine(Folder, "users"), new[] { Environment.UserName + "=userpw", "super1=boss", "signer1=sign1" });
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Daltelix\Xcalibur\Global"))
            {
                key.SetValue("Xcalibur Path", Folder);
            }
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

            Process.Start(new ProcessStartInfo("mono-service", "-l:" + SecurityLock + " -d:" + AppDomain.CurrentDomain.BaseDirectory + " FinSecurityService.exe") { UseShellExecute = false }).WaitForExit();
            for (int i = 0; i < 100 && !(FinSSClient.IsServiceRunning() && File.Exists(Path.Combine(Path.GetTempPath(), "Daltelix"))); i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            Process.Start("kill", File.ReadAllText(SecurityLock).Trim()).WaitForExit();
        }

        /// <summary>
        /// Writes the security settings as the authorization manager (002) writes them, and the
        /// application's .ini file that marks it as secured.
        /// </summary>
        public static void WriteSettings(string application, string outi)
        {
            File.WriteAllText(Path.Combine(SecurityFolder, "xcal.outi"), outi);
            File.WriteAllText(Path.Combine(SecurityFolder, application + ".ini"), string.Empty);
        }

        /// <summary>
        /// The audit trail's event comments (the item changed) of an application, oldest first.
        /// </summary>
        public static List<string> AuditedEvents(string application)
        {
            var events = new List<string>();
            using (var connection = new OleDbConnection("Data Source=" + AuditDatabase))
            {
                connection.Open();
                var command = new OleDbCommand("SELECT e.comments, u.user_name FROM Event_log e, User_info u, Application_type a WHERE e.user_info_id = u.user_info_id AND e.application_type_id = a.application_type_id AND a.application_name = '" + application + "' ORDER BY e.event_log_id", connection);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        events.Add(reader.GetString(1) + ": " + reader.GetString(0));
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
    /// Answers the security dialogs as a user would, in turn: a name and password (null: Cancel);
    /// message boxes are closed.
    /// </summary>
    public sealed class DialogAnswers : IDisposable
    {
        private readonly Queue<string[]> answers;
        private readonly Thread thread;
        private volatile bool stop;

        public DialogAnswers(params string[][] answers)
        {
            this.answers = new Queue<string[]>(answers);
            thread = new Thread(Answer) { IsBackground = true };
            thread.Start();
        }

        private void Answer()
        {
            var handled = new HashSet<Form>();
            while (!stop)
            {
                Thread.Sleep(300);
                Form[] forms;
                try
                {
                    forms = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.IsHandleCreated).ToArray();
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                foreach (Form form in forms)
                {
                    lock (handled)
                    {
                        if (!handled.Add(form))
                        {
                            continue;
                        }
                    }
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        lock (handled)
                        {
                            handled.Remove(form);
                        }
                        if (!(form is FinSSDialog))
                        {
                            form.Close();
                            return;
                        }
                        string[] answer = answers.Count > 0 ? answers.Dequeue() : null;
                        if (answer == null)
                        {
                            form.DialogResult = DialogResult.Cancel;
                            return;
                        }
                        var boxes = form.Controls.OfType<TextBox>().ToArray();
                        boxes[0].Text = answer[0];
                        boxes[1].Text = answer[1];
                        ((Button)form.AcceptButton).PerformClick();
                    });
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
