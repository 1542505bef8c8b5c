using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BrimerelFisher.Foundation.Auditing.AuditViewer;
using BrimerelFisher.Foundation.Auditing.CFRDBResources;
using BrimerelFisher.Foundation.Auditing.CFRUtil;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
using Xunit;

namespace AuditViewer.Tests
{
    /// <summary>
    /// The viewer's jobs, each through the form as Program.Main creates it, against the hosted
    /// audit service; its dialogs are driven where they open.
    /// </summary>
    public class ViewerJobTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        private static void Click(object owner, string button)
        {
            Field<Button>(owner, button).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Runs job on a UI thread with the form that Main would show.
        /// </summary>
        private static void WithViewer(string[] args, Action<AuditViewerForm> job)
        {
            AuditHost.Start();
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var form = new AuditViewerForm(args))
                    {
                        form.Show();
                        Application.DoEvents();
                        job(form);
                        if (DialogFailure != null)
                        {
                            throw DialogFailure;
                        }
                        form.Close();
                    }
                }
                catch (Exception e)
                {
                    failure = DialogFailure ?? e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                throw new Exception(failure.Message, failure);
            }
        }

        /// <summary>
        /// What went wrong while a dialog was driven.
        /// </summary>
        [ThreadStatic]
        private static Exception DialogFailure;

        /// <summary>
        /// Drives the dialog of type T once it is open (the call that opens it comes next).
        /// </summary>
        private static void WhenShown<T>(Action<T> drive) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    try
                    {
                        drive(dialog);
                    }
                    catch (Exception failure)
                    {
                        dialog.Close();
                        DialogFailure = failure;
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Closes the next message box; its text is added to the list returned.
        /// </summary>
        private static List<string> CloseMessageBoxes()
        {
            var texts = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box != null)
                {
                    timer.Stop();
                    texts.Add(string.Join(" ", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Select(f => f.GetValue(box)).OfType<string>()));
                    box.Close();
                }
            };
            timer.Start();
            return texts;
        }

        private static void ShowTab(AuditViewerForm form, int tab)
        {
            Field<TabControl>(form, "tabAudit").SelectedIndex = tab;
            Application.DoEvents();
        }

        private static string Range(AuditViewerForm form)
        {
            return Field<Label>(form, "lblRecRange").Text;
        }

        private static List<string> Column(AuditViewerForm form, string grid, string column)
        {
            var table = (DataTable)Field<DataGridView>(form, grid).DataSource;
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToList();
        }

        [Fact]
        public void TabsShowTheirRecordsAndTheButtonsPageThroughThem()
        {
            WithViewer(new string[0], form =>
            {
                Assert.Equal(new[] { "E", "H", "IE" }, Column(form, "dgvAll", "Type").Distinct().OrderBy(t => t));
                ShowTab(form, 1);
                Assert.EndsWith("1 - 50 of " + AuditHost.History, Range(form));
                Assert.Equal("pump flow 000", Column(form, "dgvHistory", "item_changed")[0]);
                Click(form, "btnFwd");
                Assert.EndsWith("51 - 100 of 125", Range(form));
                Assert.Equal("pump flow 050", Column(form, "dgvHistory", "item_changed")[0]);
                Click(form, "btnEnd");
                Assert.EndsWith("101 - 125 of 125", Range(form));
                Assert.False(Field<Button>(form, "btnFwd").Enabled);
                Click(form, "btnBack");
                Assert.EndsWith("51 - 100 of 125", Range(form));
                Click(form, "btnStart");
                Assert.EndsWith("1 - 50 of 125", Range(form));
                Assert.False(Field<Button>(form, "btnBack").Enabled);

                ShowTab(form, 2);
                Assert.Contains("Acquisition started 0", Column(form, "dgvEvent", "event"));
                ShowTab(form, 3);
                Assert.Equal("No record found.", Range(form));
                ShowTab(form, 4);
                Assert.Equal(new[] { "Information", "Warning", "Error", "Fatal" }, Column(form, "dgvInstError", "inst_error_severity"));
                Assert.Equal(new[] { "Running", "Error", "NotConnected", "Off" }, Column(form, "dgvInstError", "acquire_mode"));
            });
        }

        [Fact]
        public void FilterOnAColumnAndADateRangeNarrowsTheGridRefusesAnEmptyValueAndMayMatchNothing()
        {
            WithViewer(new string[0], form =>
            {
                ShowTab(form, 1);
                List<string> refusals = null;
                WhenShown<FilterEntries>(filter =>
                {
                    Field<ComboBox>(filter, "cmbDBColumns").SelectedItem = "ItemChanged";
                    refusals = CloseMessageBoxes();
                    Click(filter, "btnAddNonDate");
                    Assert.Empty(Field<ListBox>(filter, "lstFilterConditions").Items);
                    Field<ComboBox>(filter, "cmbDBColumns").SelectedItem = "ItemChanged";
                    Field<TextBox>(filter, "txtValue").Text = "pump flow 00";
                    Click(filter, "btnAddNonDate");
                    Field<DateTimePicker>(filter, "dateFrom").Value = AuditHost.Noon.AddHours(-5.5);
                    Field<DateTimePicker>(filter, "dateTo").Value = AuditHost.Noon.AddMinutes(30);
                    Click(filter, "btnAddDate");
                    Click(filter, "btnOk");
                });
                Click(form, "btnFilter");
                Assert.Contains("A filter string must be entered.", refusals.Single());
                Assert.EndsWith("1 - 6 of 6", Range(form));
                Assert.Equal(Enumerable.Range(0, 6).Select(i => "pump flow 00" + i), Column(form, "dgvHistory", "item_changed"));

                WhenShown<FilterEntries>(filter =>
                {
                    Field<ComboBox>(filter, "cmbDBColumns").SelectedItem = "User Name";
                    Field<TextBox>(filter, "txtValue").Text = "nobody";
                    Click(filter, "btnAddNonDate");
                    Click(filter, "btnOk");
                });
                Click(form, "btnFilter");
                Assert.Equal("No record found.", Range(form));
                Assert.Empty(Column(form, "dgvHistory", "item_changed"));
            });
        }

        [Fact]
        public void SortOrdersTheRecordsByUpToThreeFields()
        {
            WithViewer(new string[0], form =>
            {
                ShowTab(form, 1);
                WhenShown<SortEntries>(sort =>
                {
                    var fields = Field<ComboBox[]>(sort, "cmbFields");
                    var ascending = Field<RadioButton[]>(sort, "rbtnAscending");
                    fields[0].SelectedItem = "Application Name";
                    fields[1].SelectedItem = "ChangeType";
                    fields[2].SelectedItem = "ItemChanged";
                    ascending[2].Parent.Controls.OfType<RadioButton>().Last().Checked = true;
                    Click(sort, "btnOk");
                });
                Click(form, "btnSort");
                Assert.Equal(new[] { "group 4", "group 3", "group 2", "group 1", "group 0", "pump flow 119" }, Column(form, "dgvHistory", "item_changed").Take(6));
            });
        }

        [Fact]
        public void PrintPutsTheHeadingAndEveryRecordOnPagesOfTheChosenFontAndOrientation()
        {
            WithViewer(new string[0], form =>
            {
                ShowTab(form, 1);
                string heading = null;
                int pages = 0;
                WhenShown<PrintEntries>(print =>
                {
                    Field<RadioButton>(print, "rbtnPortrait").Checked = true;
                    Field<RadioButton>(print, "rbtnLarge").Checked = true;
                    // The printer dialog and Print need an installed printer; past them, the code's
                    // own steps draw the pages on images.
                    var document = Field<PrintDocument>(print, "docPrintEntries");
                    typeof(PrintEntries).GetMethod("UpdateTheFilterConditionsString", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(print, null);
                    heading = (string)typeof(PrintEntries).GetMethod("CreateTabHeading", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(print, null);
                    var printer = Field<DataGridViewPrinter>(print, "objDataGridViewPrinter");
                    printer.PrepareForPrintingToStart(document, heading, Field<RadioButton>(print, "rbtnLandscape").Checked, new System.Drawing.Font("Tahoma", 12));
                    MethodInfo printPage = typeof(PrintEntries).GetMethod("docPrintEntries_PrintPage", BindingFlags.Instance | BindingFlags.NonPublic);
                    PageSettings settings = document.DefaultPageSettings;
                    PrintPageEventArgs page;
                    do
                    {
                        using (var image = new System.Drawing.Bitmap(settings.PaperSize.Width, settings.PaperSize.Height))
                        using (var graphics = System.Drawing.Graphics.FromImage(image))
                        {
                            page = new PrintPageEventArgs(graphics, settings.Bounds, settings.Bounds, settings);
                            printPage.Invoke(print, new object[] { document, page });
                            pages++;
                        }
                    }
                    while (page.HasMorePages && pages < 100);
                    Assert.False(document.DefaultPageSettings.Landscape);
                    Assert.Equal(AuditHost.History, Field<int>(printer, "recordsPrinted"));
                    Click(print, "btnCancel");
                });
                Click(form, "btnPrint");
                Assert.StartsWith("History Log,", heading);
                Assert.EndsWith(",SORT KEYS: Date/Time Descend ", heading);
                Assert.InRange(pages, 3, 125);
            });
        }

        [Fact]
        public void DatabaseSelectionReadsTheChosenMdbAndRefusesAnUnreachableServerAboutAndAutoWidthWork()
        {
            string other = Path.Combine(AuditHost.Folder, "other.mdb");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xcalibur Database Template.sql"), Path.ChangeExtension(other, ".sql"), true);
            WithViewer(new string[0], form =>
            {
                WhenShown<DatabaseSelection>(selection =>
                {
                    Field<TextBox>(selection, "txtDatabaseFile").Text = other;
                    Field<TextBox>(selection, "txtAccessPassword").Text = "secret";
                    Click(selection, "btnOk");
                });
                form.GetType().GetMethod("dbSelectionToolStripMenu_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal("No record found.", Range(form));

                WhenShown<DatabaseSelection>(selection =>
                {
                    Field<RadioButton>(selection, "rbtnOracle").Checked = true;
                    Field<TextBox>(selection, "txtServer").Text = "labserver";
                    Field<TextBox>(selection, "txtInstance").Text = "audit";
                    Click(selection, "btnOk");
                });
                List<string> errors = CloseMessageBoxes();
                form.GetType().GetMethod("dbSelectionToolStripMenu_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Contains("labserver/audit", errors.Single());
                Click(form, "btnRefresh");
                Assert.Equal("No record found.", Range(form));

                string about = null;
                WhenShown<AboutAuditViewer>(dialog => { about = string.Join(" ", dialog.Controls.Cast<Control>().Select(c => c.Text)); dialog.Close(); });
                form.GetType().GetMethod("abtToolStripMenu_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Contains("Audit Viewer Version", about);
            });
            WithViewer(new string[0], form =>
            {
                DataGridViewColumn date = Field<DataGridView>(form, "dgvAll").Columns["date_time"];
                int narrow = date.Width = 20;
                Click(form, "btnAutoWidth");
                Assert.True(date.Width > narrow);
            });
        }

        [Fact]
        public void StartedForAnApplicationItShowsThatApplicationsRecords()
        {
            WithViewer(new[] { "/App ", "Authorization Manager" }, form =>
            {
                ShowTab(form, 1);
                Assert.EndsWith("1 - 5 of 5", Range(form));
                Assert.All(Column(form, "dgvHistory", "application_name"), name => Assert.Equal("Authorization Manager", name));
                ShowTab(form, 2);
                Assert.Equal(new[] { "Authorization Manager closed", "Authorization Manager started" }, Column(form, "dgvEvent", "event"));
            });
        }
    }
}
