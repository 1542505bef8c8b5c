using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CRCValidation;
using BrimerelFisher.Foundation.Configuration;
using Microsoft.Win32;
using Xunit;

namespace CrcValidation.Tests
{
    [Collection("hosts")]
    public class CrcValidationTests
    {
        private static string Row(string[] row)
        {
            return row[0] + ": " + row[1];
        }

        [Fact]
        public void CheckingAFolderClassifiesEachFileByItsTrackedCrcAndSubfoldersAddTheirFiles()
        {
            string folder = Hosts.DataFolder("a.raw=alpha", "b.raw=bravo", "c.raw=charlie", "a.txt=text", "sub/d.raw=delta");
            Hosts.Track(folder, "a.raw", "b.raw", "sub/d.raw");
            File.AppendAllText(Path.Combine(folder, "b.raw"), " changed after it was recorded");
            using (var crc = new CrcForm())
            {
                crc.Get<ComboBox>("cmbCBSourceFolder").Text = folder;
                Assert.Equal(new[] { "a.raw: CRCs Match", "b.raw: CRCs Do Not Match", "c.raw: File Not in Database" }, crc.Check().Select(Row));
                Assert.Equal(new[] { "3", "1", "1", "1", "0" }, new[] { "txtFileTested", "txtFilesCRCsMatch", "txtFilesCRCsDiffer", "txtFilesnotinDatabase", "txtFilesnotinDisc" }.Select(box => crc.Get<TextBox>(box).Text));

                CrcForm.Click(crc.Get<CheckBox>("cbxSubFolder"));
                var rows = crc.Check();
                Assert.Equal(new[] { "a.raw: CRCs Match", "b.raw: CRCs Do Not Match", "c.raw: File Not in Database", "d.raw: CRCs Match" }, rows.Select(Row));
                Assert.Equal(Path.Combine(folder, "sub"), rows[3][2].TrimEnd('/'));
            }
        }

        [Fact]
        public void CheckingByADatabaseFilterFindsTheTrackedFilesAndThoseGoneFromDisc()
        {
            string folder = Hosts.DataFolder("keep.mth=one", "edit.mth=two", "gone.mth=three", "other.raw=four");
            Hosts.Track(folder, "keep.mth", "edit.mth", "gone.mth", "other.raw");
            File.WriteAllText(Path.Combine(folder, "edit.mth"), "two, edited");
            File.Delete(Path.Combine(folder, "gone.mth"));
            using (var crc = new CrcForm())
            {
                crc.Get<RadioButton>("rbtnfileMatchingFilter").PerformClick();
                crc.WhenOpen(f => f is FilterEntries, dialog =>
                {
                    CrcForm.Find<TextBox>(dialog, box => box.Name == "txtValue").Text = ".mth";
                    CrcForm.Find<Button>(dialog, button => button.Text == "Add").PerformClick();
                    ((Button)dialog.AcceptButton).PerformClick();
                });
                crc.Get<Button>("btnEditFilters").PerformClick();
                Assert.Equal(new[] { " AND  dataset_name EQUALS \"\"", " AND  file_name EQUALS \".mth\"" }, crc.Get<ListBox>("lstDatabaseFilter").Items.Cast<string>());

                var rows = crc.Check().Where(row => row[2].StartsWith(folder, StringComparison.Ordinal));
                Assert.Equal(new[] { "edit.mth: CRCs Do Not Match", "gone.mth: File Not on Disc", "keep.mth: CRCs Match" }, rows.Select(Row));
            }
        }

        [Fact]
        public void TheResultsArePrintedWithTheirHeading()
        {
            string folder = Hosts.DataFolder("p.raw=papa");
            Hosts.Track(folder, "p.raw");
            string pdfFolder = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", "PDF");
            DateTime start = DateTime.Now.AddSeconds(-1);
            using (var crc = new CrcForm())
            {
                crc.Get<ComboBox>("cmbCBSourceFolder").Text = folder;
                crc.Check();
                crc.WhenOpen(f => f.Text == "Print", dialog => CrcForm.Find<Button>(dialog, button => button.Text == "OK").PerformClick());
                crc.Get<Button>("btnPrint").PerformClick();
            }
            string text = string.Empty;
            for (int i = 0; i < 100 && !text.Contains("p.raw"); i++)
            {
                System.Threading.Thread.Sleep(200);
                foreach (string pdf in Directory.Exists(pdfFolder) ? Directory.GetFiles(pdfFolder, "*.pdf").Where(p => File.GetLastWriteTime(p) >= start) : new string[0])
                {
                    var info = new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true };
                    using (Process process = Process.Start(info))
                    {
                        text += process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                    }
                }
            }
            Assert.Contains("CRC Validation Report", text);
            Assert.Contains("FileSpec: " + folder, text);
            Assert.Contains("p.raw", text);
            Assert.Contains("CRCs Match", text);
        }

        [Fact]
        public void HelpSaysThereIsNoHelpFileAndTheSystemMenuShowsAbout()
        {
            using (var crc = new CrcForm())
            {
                string shown = null;
                crc.WhenOpen(f => true, box => { shown = box.Text; box.Close(); });
                crc.Get<Button>("btnHelp").PerformClick();
                Assert.Equal("CRCValidation", shown);

                MenuItem about = crc.Form.ContextMenu.MenuItems.Cast<MenuItem>().Last();
                Assert.Equal("&About CRC Validation...", about.Text);
                crc.WhenOpen(f => true, box => { shown = box.Text; box.Close(); });
                about.PerformClick();
                Assert.Equal("About CRC Validator", shown);
            }
        }

        [Fact]
        public void StartAndStopAreRecordedInTheAuditTrail()
        {
            using (Process program = Program.Start())
            {
                string window = Program.Window("CRC Validation");
                var geometry = Program.Xdotool("getwindowgeometry --shell " + window).Split('\n').Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
                Program.Xdotool("mousemove " + (geometry["X"] + 590) + " " + (geometry["Y"] + 501) + " click 1");
                Assert.True(program.WaitForExit(30000));
                Assert.Equal(0, program.ExitCode);
            }
            var events = Hosts.AuditedEvents(last => last == "Application stopped: ");
            Assert.Equal(new[] { "Application started: ", "Application stopped: " }, events.Skip(events.Count - 2));
        }

        [Fact]
        public void AUserWithoutTheRunPermissionIsRefused()
        {
            File.WriteAllText(Path.Combine(Hosts.SecurityFolder, "xcal.outi"), "[Authorization]\nprivate\\Operators;CRCValidation=1663800\n[Private Group Members]\nOperators=" + Environment.UserName + "\n[System]\nPrivate Groups=TRUE\n");
            File.WriteAllText(Path.Combine(Hosts.SecurityFolder, "CRCValidation.ini"), string.Empty);
            try
            {
                using (Process program = Program.Start())
                {
                    Program.Confirm("CRCValidation");
                    Assert.True(program.WaitForExit(30000));
                    Assert.Equal(0, program.ExitCode);
                }
            }
            finally
            {
                File.Delete(Path.Combine(Hosts.SecurityFolder, "CRCValidation.ini"));
            }
            var events = Hosts.AuditedEvents(last => last == "Authorize Application: Disallowed");
            Assert.Equal(new[] { "Application started: ", "Authorize Application: Disallowed" }, events.Skip(events.Count - 2));
        }

        [Fact]
        public void ASecondInstanceIsRefused()
        {
            using (Process first = Program.Start())
            {
                Program.Window("CRC Validation");
                using (Process second = Program.Start())
                {
                    Program.Confirm("CRCValidation");
                    Assert.True(second.WaitForExit(30000));
                }
                Assert.False(first.HasExited);
                first.Kill();
                first.WaitForExit();
            }
        }

        [Fact]
        public void RemovingAFileListedOnceReportsItRemoved()
        {
            var files = new DBXcaliburFileCArrayCollection();
            files.Add("r.raw");
            Assert.True(files.Remove("r.raw"));
            Assert.False(files.Remove("r.raw"));
        }

        [Fact]
        public void TheLatestRecordOfAFileDecidesAndAFileIsFoundByItsExactName()
        {
            string folder = Hosts.DataFolder("r.raw=romeo", "s.raw=sierra");
            Hosts.Track(folder, "r.raw", "s.raw");
            File.WriteAllText(Path.Combine(folder, "r.raw"), "romeo, reprocessed");
            Hosts.Track(folder, "r.raw");
            File.Move(Path.Combine(folder, "s.raw"), Path.Combine(folder, "S.RAW"));
            using (var crc = new CrcForm())
            {
                crc.Get<ComboBox>("cmbCBSourceFolder").Text = folder;
                crc.Get<ComboBox>("cmbCBSourceType").Text = "*";
                Assert.Equal(new[] { "r.raw: CRCs Match", "S.RAW: File Not in Database" }, crc.Check().Select(Row));
            }
        }

        [Fact]
        public void TheFilterDialogBuildsColumnAndWholeDayDateFiltersAndClosingWithoutOkKeepsTheFormersFilters()
        {
            var original = new DBFilterCollection { new DatabaseFilter(" AND ", "dataset_name", "Vail") };
            using (var dialog = new FilterEntries())
            {
                dialog.SetListOfFilterValues(new ArrayList());
                dialog.SetFilterArray(original);
                Assert.Equal(new[] { " AND  dataset_name EQUALS \"Vail\"" }, dialog.FilterValues.Cast<string>());
                dialog.Show();
                CrcForm.Find<ComboBox>(dialog, box => box.Items.Contains("OR")).Text = "OR";
                CrcForm.Find<ComboBox>(dialog, box => box.Items.Contains("path")).Text = "path";
                CrcForm.Find<TextBox>(dialog, box => box.Name == "txtValue").Text = " /data ";
                CrcForm.Find<Button>(dialog, button => button.Text == "Add").PerformClick();
                CrcForm.Find<DateTimePicker>(dialog, picker => true).Value = new DateTime(2024, 3, 7, 14, 5, 9);
                CrcForm.Find<Button>(dialog, button => button.Text == "Add" && button.Parent.Text.StartsWith("Date")).PerformClick();

                DatabaseFilter[] filters = dialog.DBFilterList.ToArray();
                Assert.Equal(3, filters.Length);
                Assert.Equal(new[] { " OR ", "path", "/data" }, new[] { filters[1].LogicalOperator, filters[1].DBColumn, filters[1].FilterValue });
                Assert.True(filters[2].IsDateFilter());
                Assert.Equal("Date_Time", filters[2].DBColumn);
                Assert.Equal(new DateTime(2024, 3, 7), filters[2].FromDateTime);
                Assert.Equal(DateTime.Today.AddDays(1).AddSeconds(-1), filters[2].ToDateTime);
                Assert.Equal(" OR  path EQUALS \"/data\"", dialog.FilterValues[1]);
                Assert.StartsWith("AND From 03", (string)dialog.FilterValues[2]);

                dialog.Close();
                Assert.Equal(new[] { "dataset_name" }, dialog.DBFilterList.ToArray().Select(f => f.DBColumn));
                Assert.Equal(new[] { " AND  dataset_name EQUALS \"Vail\"" }, dialog.FilterValues.Cast<string>());
                Assert.Single(original);
            }
        }

        [Fact]
        public void ADateFilterRestrictsTheFilesTakenFromTheDatabase()
        {
            string folder = Hosts.DataFolder("t.dat=tango");
            Hosts.Track(folder, "t.dat");
            using (var crc = new CrcForm())
            {
                crc.Get<RadioButton>("rbtnfileMatchingFilter").PerformClick();
                crc.Form.SetFilterArray(new DBFilterCollection { FilterEntries.ColumnFilter("AND", "file_name", "t.dat"), FilterEntries.DateFilter(DateTime.Today, DateTime.Today) });
                Assert.Equal(new[] { "t.dat: CRCs Match" }, crc.Check().Where(row => row[2].StartsWith(folder, StringComparison.Ordinal)).Select(Row));

                crc.Form.SetFilterArray(new DBFilterCollection { FilterEntries.ColumnFilter("AND", "file_name", "t.dat"), FilterEntries.DateFilter(new DateTime(2001, 1, 1), new DateTime(2001, 12, 31)) });
                Assert.Equal(new[] { "No files found using current filter" }, crc.Check().Select(row => row[0]));
            }
        }

        [Fact]
        public void AMachineKeyWhoseParentIsMissingIsMadeWithItsParent()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Brimerel Scientific\Foundation\Auditing\DataSetList", false);
            using (RegistryKey key = PlatformRegistry.GetLocalMachineRegistryKey(AuditingLocalMachineRegistryKey.DataSetVals, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue))
            {
                Assert.NotNull(key);
            }
        }
    }
}
