using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using BrimerelFisher.Foundation.Auditing.XcalUserManager;
using Xunit;

namespace AuthorizationManager.Tests
{
    /// <summary>
    /// The authorization manager's jobs, each started as its user starts it, on this machine's group
    /// "root" and the two secured applications of the installation (see Hosts).
    /// </summary>
    [Collection("hosts")]
    public class AuthorizationManagerTests
    {
        private readonly string saved = Path.Combine(Hosts.Folder, Guid.NewGuid().ToString("N") + ".outi");

        public AuthorizationManagerTests()
        {
            File.Delete(Hosts.Outi);
        }

        private static string[] Section(string file, string section)
        {
            return File.ReadAllLines(file).SkipWhile(l => l != "[" + section + "]").Skip(1).TakeWhile(l => l.Length > 0 && !l.StartsWith("[")).ToArray();
        }

        private static int Image(Manager m, string path)
        {
            return m.Set(path).ImageIndex;
        }

        [Fact]
        public void TheTreeShowsTheApplicationsAndEachItemTakesAPermissionWithItsOptions()
        {
            using (var m = new Manager())
            {
                m.Secure("root");
                Assert.Equal(new[] { "Example Program", "LCquan" }, m.Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal(new[] { "File", "Tools" }, m.Tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                m.Set("Example Program/File/Open", "rdAllowed");
                m.Get<CheckBox>("chkedComments").Checked = true;
                m.Set("Example Program/File/Save", "rdPasswordRequired");
                m.Set("Example Program/File/Delete", "rdDisallowed");
                m.Get<RadioButton>("rdbGrayed").Checked = true;
                m.Click("rdbGrayed_Click", "rdbGrayed");
                m.Set("Example Program/Tools/Settings", "rdSupervisor");
                m.Set("Example Program/Tools/Sign", "rdSignatureLst");
                m.List("lbAvailableSignGroups").SelectedItem = "root";
                m.Click("btnAddSignature_Click");
                m.Get<CheckBox>("chkCurrentUser").Checked = true;

                Assert.Equal(new[] { 4, 3, 0, 1, 2 }, new[] { "File/Open", "File/Save", "File/Delete", "Tools/Sign", "Tools/Settings" }.Select(p => Image(m, "Example Program/" + p)));
                m.Form.SaveSecuritySettings(saved);
            }
            Assert.Equal(new[] { "root;Example=100141,100230,100302,100514,100420,100620", "root;LCquan=200100" }, Section(saved, "Authorization"));
            Assert.Equal(new[] { "root;1005=root" }, Section(saved, "Signature Groups"));
        }

        [Fact]
        public void CurrentUserMustSignSetOnASecondItemStaysOnTheFirst()
        {
            using (var m = new Manager())
            {
                m.Secure("root");
                foreach (string item in new[] { "Example Program/Tools/Sign", "Example Program/File/Save" })
                {
                    m.Set(item, "rdSignatureLst");
                    m.List("lbAvailableSignGroups").SelectedItem = "root";
                    m.Click("btnAddSignature_Click");
                    m.Get<CheckBox>("chkCurrentUser").Checked = true;
                }
                m.Set("Example Program/Tools/Sign");
                Assert.True(m.Get<CheckBox>("chkCurrentUser").Checked);
                m.Form.SaveSecuritySettings(saved);
            }
            Assert.Equal("root;Example=100100,100214,100300,100514,100400,100600", Section(saved, "Authorization")[0]);
        }

        [Fact]
        public void APrivateGroupIsCreatedAndItsMembersEditedAndAGroupsUsersListed()
        {
            var users = new List<string>();
            using (var m = new Manager())
            using (new Dialogs(form =>
            {
                var group = form as FormCreatePrivateGroup;
                if (group != null)
                {
                    if (group.ComboBoxGroupName.Enabled)
                    {
                        group.ComboBoxGroupName.Text = "QA";
                    }
                    Dialogs.All<ComboBox>(group).Last().SelectedItem = "root";
                    ListBox[] lists = Dialogs.All<ListBox>(group).ToArray();
                    ListBox from = lists[1].Items.Count == 0 ? lists[0] : lists[1];
                    from.SelectedItem = "root";
                    Dialogs.Button(group, lists[1].Items.Count == 0 ? ">" : "<").PerformClick();
                    Dialogs.Button(group, "OK").PerformClick();
                }
                else
                {
                    users.AddRange(Dialogs.All<ListBox>(form).Single().Items.Cast<string>());
                    form.Close();
                }
            }))
            {
                m.Get<RadioButton>("rdPrivate").Checked = true;
                m.Click("rdPrivate_Click", "rdPrivate");
                m.Click("btnCreate_Click");
                Assert.Equal(new[] { "QA" }, m.List("lstSecureGroups").Items.Cast<string>());
                var members = m.Get<Dictionary<string, List<string>>>("pvtGroupMemberCollection");
                Assert.Equal(new[] { "root" }, members["QA"]);

                m.List("lstSecureGroups").SelectedItem = "QA";
                m.Click("membersToolStripMenuItem_Click", "membersToolStripMenuItem");
                Assert.Empty(members["QA"]);

                m.Get<RadioButton>("rdDomain").Checked = true;
                m.Click("rdDomain_Click", "rdDomain");
                m.Secure("root");
                m.Click("membersToolStripMenuItem_Click", "membersToolStripMenuItem");
            }
            Assert.Contains("root", users);
        }

        [Fact]
        public void LCquanGetsWorkbookPathsAndASecureTemplateFolder()
        {
            string template = Path.Combine(Hosts.Folder, "system");
            using (var m = new Manager())
            using (new Dialogs(form => Dialogs.Button(form, "OK").PerformClick()))
            {
                m.Secure("root");
                m.Set("LCquan/Workbook/Open workbook");
                Assert.True(m.Get<GroupBox>("grpSecureFolders").Enabled);
                m.Click("btnAddFolder_Click");
                m.Get<TextBox>("editSecureTemplateFolder").Text = template;
                m.Click("btnBrowseSecureTemplateFolder_Click");
                m.Form.SaveSecuritySettings(saved);
            }
            Assert.Equal(new[] { "LCquan=" + CommonUtils.GetPlatformPath.TrimEnd('/') }, Section(saved, "WorkBook Paths").Select(l => l.TrimEnd('/')));
            Assert.Equal(new[] { "LCquan=" + template }, Section(saved, "Secure Template Path"));
        }

        [Fact]
        public void OkWritesTheSettingsAndAuditsEachChangeAndReopeningShowsThem()
        {
            using (var m = new Manager())
            {
                m.Secure("root");
                m.Set("Example Program/File/Open", "rdAllowed");
                m.Click("btnOk_Click");
            }
            Assert.Equal(new[] { "root;Example=100140,100200,100300,100500,100400,100600", "root;LCquan=200100" }, Section(Hosts.Outi, "Authorization"));
            List<string> history = Hosts.History();
            Assert.Contains("Changed domain/workstation group status|root|Non-secure|Secure|", history);
            Assert.Contains("Permission|File|Open|DisAllowed|Allowed|root", history);
            using (var m = new Manager())
            {
                Assert.Equal(new[] { "root" }, m.List("lstSecureGroups").Items.Cast<string>());
                m.Tree.ExpandAll();
                Assert.Equal(4, Image(m, "Example Program/File/Open"));
                Assert.Equal(0, Image(m, "Example Program/File/Save"));
            }
        }

        [Fact]
        public void SettingsAreExportedAndImportedPrintedAndTheHistoryLogOpensTheAuditViewer()
        {
            string export = Path.Combine(Hosts.Folder, "saved.eperm");
            string viewer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Audit_Viewer.exe");
            string arguments = Path.Combine(Hosts.Folder, "viewer-arguments");
            File.WriteAllText(viewer, "#!/bin/sh\nprintf '%s|' \"$@\" > " + arguments + "\n");
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            try
            {
                using (var m = new Manager())
                using (new Dialogs(form =>
                {
                    ComboBox name = Dialogs.All<ComboBox>(form).FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                    Button ok = Dialogs.All<Button>(form).FirstOrDefault(b => b.Text == "Save" || b.Text == "Open");
                    if (name != null && ok != null)
                    {
                        name.Text = export;
                        ok.PerformClick();
                    }
                    else
                    {
                        Dialogs.Button(form, "Cancel").PerformClick();
                    }
                }))
                {
                    m.Secure("root");
                    m.Set("Example Program/File/Open", "rdAllowed");
                    m.Click("btnExport_Click");
                    Assert.Equal(new[] { "root;Example=100140,100200,100300,100500,100400,100600", "root;LCquan=200100" }, Section(export, "Authorization"));

                    m.List("lstSecureGroups").SelectedItem = "root";
                    m.Click("btnRemoveSecureGroup_Click");
                    Assert.Empty(m.List("lstSecureGroups").Items);
                    m.Click("btnImport_Click");
                    Assert.Equal(new[] { "root" }, m.List("lstSecureGroups").Items.Cast<string>());
                    m.Tree.ExpandAll();
                    Assert.Equal(4, Image(m, "Example Program/File/Open"));

                    m.Click("btnPrint_Click");
                    string[] printed = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Permission.log"));
                    Assert.Equal("Secure group: root", printed[0]);
                    Assert.Contains(printed, l => l.StartsWith("Example Program ") && l.Contains("File|Open") && l.Contains("Allowed"));

                    m.Click("btnHistorylog_Click");
                    for (int i = 0; i < 100 && !File.Exists(arguments); i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Equal("/App |Authorization Manager|", File.ReadAllText(arguments).Trim());
                }
            }
            finally
            {
                File.Delete(viewer);
            }
        }

        [Fact]
        public void ASecondInstanceIsRefused()
        {
            var first = new NamedMutexStandIn.Mutex(false, "AuthorizationManager");
            Assert.True(first.WaitOne(0, false));
            try
            {
                using (var dialogs = new Dialogs(form => form.Close(), true))
                {
                    typeof(FormAuthorizationManager).Assembly.EntryPoint.Invoke(null, null);
                    Assert.Equal(new[] { "MessageBoxForm: Authorization Manager" }, dialogs.Seen);
                }
            }
            finally
            {
                first.ReleaseMutex();
            }
        }

        [Fact]
        public void AnOutisEntriesShowAsTheItemsPermissionsAndOptionsAndAreWrittenBackUnchanged()
        {
            File.WriteAllText(Hosts.Outi, "[Authorization]\nroot;Example=100141,100230,100302,100514,100420,100620\nroot;LCquan=200100\n"
                + "[Signature Groups]\nroot;1005=root\n[Global Flags]\nLogAllEvents=TRUE\nUse Predefined Comments=FALSE\nDefined Comments=\n[System]\nPrivate Groups=FALSE\n");
            using (var m = new Manager())
            {
                m.Tree.ExpandAll();
                Assert.Equal(new[] { 4, 3, 0, 1, 2 }, new[] { "File/Open", "File/Save", "File/Delete", "Tools/Sign", "Tools/Settings" }.Select(p => Image(m, "Example Program/" + p)));
                Func<string, string> key = p => "root:" + ((INIPermission)m.Set("Example Program/" + p).Tag).MenuId;
                Assert.Contains(key("File/Open"), m.Get<List<string>>("m_lstComments"));
                Assert.Contains(key("File/Delete"), m.Get<List<string>>("m_lstGrayed"));
                Assert.Contains(key("Tools/Sign"), m.Get<List<string>>("m_currentUserSign"));
                m.Form.SaveSecuritySettings(saved);
            }
            foreach (string section in new[] { "Authorization", "Signature Groups" })
            {
                Assert.Equal(Section(Hosts.Outi, section), Section(saved, section));
            }
            Assert.Contains("LogAllEvents=TRUE", Section(saved, "Global Flags"));
        }

        [Fact]
        public void AnItemsMenuIdComesFromItsNamesAndItsLineGivesItsIdsAndRefusedOptions()
        {
            using (var m = new Manager())
            {
                m.Secure("root");
                TreeNode settings = m.Set("Example Program/Tools/Settings");
                var log = m.Get<DataBaseEventLog>("m_dataBaseEventsLog");
                Assert.Equal(log.GenerateMenuID("Example Program", "Tools", "Settings"), ((INIPermission)settings.Tag).MenuId);
                int[] ids = m.Tree.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => ((INIPermission)n.Tag).MenuId).ToArray();
                Assert.Equal(ids.Length, ids.Distinct().Count());

                m.Set("Example Program/File/Delete");
                Assert.False(m.Get<RadioButton>("rdAllowed").Enabled);
                Assert.True(m.Get<RadioButton>("rdPasswordRequired").Enabled);
                m.Form.SaveSecuritySettings(saved);
            }
            Assert.Equal("root;Example=100100,100200,100300,100500,100400,100600", Section(saved, "Authorization")[0]);
            Assert.Contains("Example|Tools|Settings=1004", Section(saved, "Translations"));
        }
    }
}
