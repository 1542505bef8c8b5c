namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using BrimerelFisher.Foundation.Auditing.AuditViewer.Resources;
    using BrimerelFisher.Foundation.Auditing.CFRDBResources;
    using BrimerelFisher.Foundation.Auditing.CFRUtil;
    using BrimerelFisher.Foundation.Auditing.CommonUtil;

    /// <summary>
    /// The audit viewer: the audit trail on five tabs (All, History, Event, File Tracking,
    /// Instrument Error), a page of records at a time, each tab with its own filter and sort,
    /// read through the audit database service (CFRUtility).
    /// </summary>
    public partial class AuditViewerForm : Form
    {
        /// <summary>
        /// The state of the device's virtual instrument when an instrument error was logged
        /// (acquire_mode), as the acquisition service reports the device status.
        /// </summary>
        public enum DeviceVIState
        {
            Initializing = 0,
            ReadyToDownload = 1,
            Downloading = 2,
            PreparingForRun = 3,
            ReadyForRun = 4,
            WaitingForContactClosure = 5,
            Running = 6,
            PostRun = 7,
            Error = 8,
            Busy = 9,
            NotConnected = 10,
            Standby = 11,
            Off = 12,
            ServerFailed = 13,
            LampWarmup = 14,
            NotReady = 15,
            DirectControl = 16
        }

        /// <summary>
        /// The moves of the paging buttons Start, Back, Fwd and End.
        /// </summary>
        public enum PageMove
        {
            First,
            Previous,
            Next,
            Last
        }

        /// <summary>
        /// Records on one page of a tab.
        /// </summary>
        public const int RecordsPerPage = 50;

        private const string DateColumn = "date_time";
        private static readonly Regex DateFilterPattern = new Regex(@"^\s*AND FROM (.+) TO (.+)$");
        private static readonly Regex ValueFilterPattern = new Regex("^\\s*(AND|OR)?\\s*(\\S+) EQUALS \"(.*)\"\\s*$");

        /// <summary>
        /// The column that names each tab's table to the record count (none for All).
        /// </summary>
        private static readonly string[] TableIdColumns =
            { null, CFRDBDeclarations.DatabaseHistoryId, CFRDBDeclarations.DatabaseEventId, CFRDBDeclarations.DatabaseFileTrackingId, CFRDBDeclarations.DatabaseInstErrorId };

        private readonly TabView[] views;
        private CFRUtility cfrUtility;
        private DBProvider activeProvider = DBProvider.DatabaseNone;
        private string activeSource = string.Empty;
        private string activeUser = string.Empty;
        private string activePassword = string.Empty;

        /// <summary>
        /// The viewer; "/App" "name" among the arguments shows that application's records only.
        /// </summary>
        public AuditViewerForm(string[] args)
        {
            InitializeComponent();
            views = new[]
            {
                new TabView(dgvAll, CommonColumns()),
                new TabView(dgvHistory, CommonColumns("file_name", AuditViewerResource.FileName, "path", AuditViewerResource.Path,
                    "instance_name", AuditViewerResource.InstanceName, "old_row", AuditViewerResource.OldRow, "new_row", AuditViewerResource.NewRow,
                    "change_type", AuditViewerResource.ChangeType, "item_changed", AuditViewerResource.ItemChanged, "old_value", AuditViewerResource.OldValue,
                    "new_value", AuditViewerResource.NewValue, "user_data_1", AuditViewerResource.UserData1, "user_data_2", AuditViewerResource.UserData2,
                    "user_data_3", AuditViewerResource.UserData3, "user_data_4", AuditViewerResource.UserData4, "user_data_5", AuditViewerResource.UserData5)),
                new TabView(dgvEvent, CommonColumns("instance_name", AuditViewerResource.InstanceName, "event", AuditViewerResource.Event,
                    "response", AuditViewerResource.Response, "comments", AuditViewerResource.Comment)),
                new TabView(dgvFileTracking, CommonColumns("file_name", AuditViewerResource.FileName, "path", AuditViewerResource.Path,
                    "crc", AuditViewerResource.CRC, "file_status", AuditViewerResource.FileStatus, "comments", AuditViewerResource.Comment)),
                new TabView(dgvInstError, CommonColumns("file_name", AuditViewerResource.FileName, "path", AuditViewerResource.Path,
                    "instance_name", AuditViewerResource.InstanceName, "inst_name", AuditViewerResource.InstrumentName,
                    "inst_error_code", AuditViewerResource.InstrumentErrorCode, "inst_error_severity", AuditViewerResource.InstrumentErrorSeverity,
                    "inst_error_string", AuditViewerResource.InstrumentErrorString, "acquire_mode", AuditViewerResource.DeviceVIState,
                    "time_offset", AuditViewerResource.TimeOffset, "response", AuditViewerResource.Response, "comments", AuditViewerResource.Comment))
            };
            string application = ApplicationArgument(args);
            if (application != null)
            {
                // The application's records: a filter of every tab, which the user sees and can
                // remove in the filter dialog.
                string entry = " AND application_name EQUALS \"" + application.Replace("'", "''").Replace("\"", "''") + "\"";
                foreach (TabView view in views)
                {
                    view.Filters.Add(entry);
                    view.StringFilters.Add(entry);
                    view.FilterConditions = "application_name LIKE '" + application.Replace("'", "''") + "'";
                }
                Text = AuditViewerResource.AppName + " - " + application;
            }
            cfrUtility = new CFRUtility();
        }

        /// <summary>
        /// The application name that follows "/App" in the arguments, or null.
        /// </summary>
        public static string ApplicationArgument(string[] args)
        {
            for (int i = 0; args != null && i + 1 < args.Length; i++)
            {
                if (string.Equals(args[i].Trim(), "/App", StringComparison.OrdinalIgnoreCase))
                {
                    return args[i + 1].Trim();
                }
            }
            return null;
        }

        #region Rules

        /// <summary>
        /// The first record of the page a paging button moves to.
        /// </summary>
        public static int PageStart(PageMove move, int start, int total)
        {
            int last = total > 0 ? (total - 1) / RecordsPerPage * RecordsPerPage : 0;
            switch (move)
            {
                case PageMove.First:
                    return 0;
                case PageMove.Previous:
                    return Math.Max(0, Math.Min(start, last) - RecordsPerPage);
                case PageMove.Next:
                    return Math.Min(last, start + RecordsPerPage);
                default:
                    return last;
            }
        }

        /// <summary>
        /// Turns the filter dialog's entries into the service's query conditions: each
        /// "[AND|OR] column EQUALS "value"" into a column filter, each "AND FROM date @ time TO
        /// date @ time" into a date range. Severity and device state names become their numbers.
        /// </summary>
        public static void ToDatabaseFilters(IEnumerable entries, DBFilterCollection filters, DBFilterCollection dates)
        {
            foreach (object item in entries)
            {
                string entry = item.ToString();
                Match date = DateFilterPattern.Match(entry);
                if (date.Success)
                {
                    dates.Add(new DatabaseFilter(DateColumn, FilterDate(date.Groups[1].Value), FilterDate(date.Groups[2].Value)));
                    continue;
                }
                Match value = ValueFilterPattern.Match(entry);
                if (!value.Success)
                {
                    throw new AuditViewerException(Properties.Resources.ErrorMessageFilterProblem);
                }
                string column = value.Groups[2].Value;
                string text = value.Groups[3].Value.Replace("''", "'");
                if (column == CFRDBDeclarations.DatabaseInstErrorSeverity)
                {
                    int severity = (int)Enum.Parse(typeof(ErrorSeverity), text);
                    text = severity.ToString(CultureInfo.InvariantCulture) + " AND " + severity.ToString(CultureInfo.InvariantCulture);
                }
                else if (column == CFRDBDeclarations.DatabaseAcquireMode)
                {
                    text = ((int)Enum.Parse(typeof(DeviceVIState), text)).ToString(CultureInfo.InvariantCulture);
                }
                string logical = value.Groups[1].Success ? value.Groups[1].Value : "AND";
                filters.Add(new DatabaseFilter(" " + logical + " ", column, text, " = "));
            }
        }

        /// <summary>
        /// A date of the filter dialog ("MM/dd/yy @ HH:mm:ss" in the current culture).
        /// </summary>
        private static DateTime FilterDate(string text)
        {
            return DateTime.ParseExact(text.Trim(), "MM/dd/yy @ HH:mm:ss", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The filter dialog's conditions with its date ranges as date_time conditions, as the
        /// print heading reads them.
        /// </summary>
        public static string ToPrintFilter(string conditions)
        {
            return Regex.Replace(conditions ?? string.Empty, @"FROM (\S+  \S+) TO (\S+  \S+)", "date_time >= #$1# AND date_time <= #$2#");
        }

        #endregion Rules

        #region Records

        /// <summary>
        /// Counts the tab's records under its filters.
        /// </summary>
        private int CountRecords(int tab)
        {
            TabView view = views[tab];
            DBFilterCollection filters = new DBFilterCollection();
            DBFilterCollection dates = new DBFilterCollection();
            ToDatabaseFilters(view.Filters, filters, dates);
            if (TableIdColumns[tab] != null)
            {
                filters.Add(new DatabaseFilter(" AND ", TableIdColumns[tab], "0", " > ", CFRDBDeclarations.PageDownSystemCmd));
            }
            long maxRecords = 0;
            long count = 0;
            string sql = string.Empty;
            BrimerelXcaliburList results = new BrimerelXcaliburList { new object[0] };
            Check(cfrUtility.QueryForPagingIDs(ref maxRecords, filters, view.Sort, dates, ref results, ref count, ref sql));
            return (int)count;
        }

        /// <summary>
        /// The tab's records from the 0-based startIndex on, at most numberOfRecords, under its
        /// filters and sort, with the numbers that stand for names shown as names.
        /// </summary>
        private DataTable RetrieveRecords(int tab, int startIndex, int numberOfRecords)
        {
            TabView view = views[tab];
            DBFilterCollection filters = new DBFilterCollection();
            DBFilterCollection dates = new DBFilterCollection();
            ToDatabaseFilters(view.Filters, filters, dates);
            BrimerelXcaliburList results = new BrimerelXcaliburList { new object[0] };
            DataSet records = null;
            long count = 0;
            long maxRecords = startIndex + numberOfRecords;
            string sql = string.Empty;
            int rc;
            switch (tab)
            {
                case AuditViewerConstant.ZERO:
                    rc = cfrUtility.QueryAllTables(filters, dates, view.Sort, ref results, ref records, startIndex, numberOfRecords);
                    break;
                case AuditViewerConstant.ONE:
                    rc = cfrUtility.QueryHistoryTable(maxRecords, filters, view.Sort, dates, ref results, ref count, ref sql, ref records, startIndex, numberOfRecords);
                    break;
                case AuditViewerConstant.TWO:
                    rc = cfrUtility.QueryEventTable(maxRecords, filters, view.Sort, dates, ref results, ref count, ref sql, ref records, startIndex, numberOfRecords);
                    break;
                case AuditViewerConstant.THREE:
                    rc = cfrUtility.QueryFileTrackingTable(maxRecords, filters, view.Sort, dates, ref results, ref count, ref sql, ref records, startIndex, numberOfRecords);
                    break;
                default:
                    rc = cfrUtility.QueryInstErrorTable(maxRecords, filters, view.Sort, dates, ref results, ref count, ref sql, ref records, startIndex, numberOfRecords);
                    break;
            }
            Check(rc);
            DataTable table = records != null && records.Tables.Count > 0 ? records.Tables[0] : new DataTable();
            ShowAsText(table, "file_status", value => DBFileTrackingRecord.LookupFileStatusAction(Convert.ToInt64(value, CultureInfo.InvariantCulture)));
            ShowAsText(table, "inst_error_severity", value => Enum.GetName(typeof(ErrorSeverity), Convert.ToInt32(value, CultureInfo.InvariantCulture)) ?? Convert.ToString(value, CultureInfo.CurrentCulture));
            ShowAsText(table, "acquire_mode", value => Enum.GetName(typeof(DeviceVIState), Convert.ToInt32(value, CultureInfo.InvariantCulture)) ?? Convert.ToString(value, CultureInfo.CurrentCulture));
            return table;
        }

        private void Check(int rc)
        {
            if (rc != 0)
            {
                string error = string.Empty;
                cfrUtility.GetLastDBServiceError(ref error);
                throw new AuditViewerException(string.IsNullOrEmpty(error) ? Properties.Resources.ErrorMessageDBServiceNotRunning + rc : error);
            }
        }

        /// <summary>
        /// Replaces a column of numbers by their texts.
        /// </summary>
        private static void ShowAsText(DataTable table, string column, Func<object, string> text)
        {
            DataColumn numbers = table.Columns[column];
            if (numbers == null)
            {
                return;
            }
            DataColumn texts = table.Columns.Add(column + "_text", typeof(string));
            foreach (DataRow row in table.Rows)
            {
                row[texts] = row[numbers] == DBNull.Value ? string.Empty : text(row[numbers]);
            }
            int ordinal = numbers.Ordinal;
            table.Columns.Remove(numbers);
            texts.ColumnName = column;
            texts.SetOrdinal(ordinal);
        }

        /// <summary>
        /// Counts the tab's records and shows the page that holds its current start.
        /// </summary>
        private void LoadTab(int tab)
        {
            TabView view = views[tab];
            view.Total = CountRecords(tab);
            view.Start = Math.Min(view.Start, PageStart(PageMove.Last, 0, view.Total));
            ShowPage(tab);
        }

        private void ShowPage(int tab)
        {
            TabView view = views[tab];
            view.Table = RetrieveRecords(tab, view.Start, RecordsPerPage);
            view.Grid.DataSource = view.Table;
            foreach (DataGridViewColumn column in view.Grid.Columns)
            {
                string header;
                column.Visible = view.Headers.TryGetValue(column.DataPropertyName, out header);
                column.HeaderText = header ?? column.HeaderText;
                if (column.DataPropertyName == DateColumn)
                {
                    column.DefaultCellStyle.Format = "G";
                }
            }
            view.Loaded = true;
            ShowPaging();
        }

        private void ShowPaging()
        {
            TabView view = views[tabAudit.SelectedIndex];
            lblRecRange.Text = view.Total == 0 ? AuditViewerResource.NoRecfound
                : string.Format(CultureInfo.CurrentCulture, "{0} {1} - {2} of {3}", AuditViewerResource.lblRecRange,
                    view.Start + 1, view.Start + view.Table.Rows.Count, view.Total);
            btnStart.Enabled = btnBack.Enabled = view.Start > 0;
            btnFwd.Enabled = btnEnd.Enabled = view.Start + RecordsPerPage < view.Total;
        }

        private void MovePage(PageMove move, string error)
        {
            try
            {
                int tab = tabAudit.SelectedIndex;
                views[tab].Start = PageStart(move, views[tab].Start, views[tab].Total);
                ShowPage(tab);
            }
            catch (Exception ex)
            {
                ShowError(error, ex);
            }
        }

        private void ShowError(string message, Exception ex)
        {
            CommonUtils.WriteToLogFile(AuditViewerResource.AppName, ex.ToString());
            MessageBox.Show(this, message + ex.Message, AuditViewerResource.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion Records

        #region Event handlers

        private void AuditViewerForm_Load(object sender, EventArgs e)
        {
            try
            {
                if (cfrUtility.IsDatabaseConfigured() != 0)
                {
                    MessageBox.Show(this, AuditViewerResource.DataBaseIsNotConfigured, AuditViewerResource.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                LoadTab(tabAudit.SelectedIndex);
            }
            catch (Exception ex)
            {
                ShowError(AuditViewerResource.errLoad, ex);
            }
        }

        private void tabAudit_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (!views[tabAudit.SelectedIndex].Loaded)
                {
                    LoadTab(tabAudit.SelectedIndex);
                }
                ShowPaging();
            }
            catch (Exception ex)
            {
                ShowError(AuditViewerResource.errDataerror, ex);
            }
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            MovePage(PageMove.First, AuditViewerResource.errStartbtn);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            MovePage(PageMove.Previous, AuditViewerResource.errBackbtn);
        }

        private void btnFwd_Click(object sender, EventArgs e)
        {
            MovePage(PageMove.Next, AuditViewerResource.errNextbtn);
        }

        private void btnEnd_Click(object sender, EventArgs e)
        {
            MovePage(PageMove.Last, AuditViewerResource.errEndbtn);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                LoadTab(tabAudit.SelectedIndex);
            }
            catch (Exception ex)
            {
                ShowError(AuditViewerResource.errRefreshbtn, ex);
            }
        }

        private void btnAutoWidth_Click(object sender, EventArgs e)
        {
            views[tabAudit.SelectedIndex].Grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            try
            {
                int tab = tabAudit.SelectedIndex;
                TabView view = views[tab];
                using (FilterEntries filter = new FilterEntries())
                {
                    filter.TabPageIndex = tab;
                    ArrayList names = new ArrayList();
                    ArrayList columns = new ArrayList();
                    view.FilterColumns(names, columns);
                    filter.FilterValues = names;
                    filter.AllColumnNames = filter.HistoryColumnNames = filter.EventColumnNames = filter.InstErrorColumnNames = columns;
                    filter.SetFirstColumnNames(columns);
                    filter.ExposeStringFilters = new List<string>(view.StringFilters);
                    filter.ExposeDateFilters = new List<string>(view.DateFilters);
                    filter.SetFiltersList(view.Filters);
                    if (filter.ShowDialog(this) != DialogResult.Cancel && !filter.ISCancelled)
                    {
                        view.Filters = new ArrayList(filter.FiltersList);
                        view.StringFilters = filter.ExposeStringFilters;
                        view.DateFilters = filter.ExposeDateFilters;
                        view.FilterConditions = ToPrintFilter(filter.FilterConditions);
                        view.Start = 0;
                        LoadTab(tab);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(AuditViewerResource.errFilter, ex);
            }
        }

        private void btnSort_Click(object sender, EventArgs e)
        {
            try
            {
                int tab = tabAudit.SelectedIndex;
                TabView view = views[tab];
                using (SortEntries sort = new SortEntries(view.SortFields()))
                {
                    if (sort.ShowDialog(this) == DialogResult.OK)
                    {
                        view.Sort = sort.SortConditions.Count > 0 ? sort.SortConditions : TabView.DefaultSort();
                        view.SortText = sort.SortText;
                        view.Start = 0;
                        LoadTab(tab);
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(AuditViewerResource.errSort, ex);
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                int tab = tabAudit.SelectedIndex;
                TabView view = views[tab];
                using (PrintEntries print = new PrintEntries(
                    delegate(int startIndex, int numberOfRecords) { return RetrieveRecords(tab, startIndex, numberOfRecords); },
                    view.Total, view.Grid, view.Table, tab))
                {
                    print.Conditions = view.SortText;
                    print.Filters = view.FilterConditions;
                    print.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ShowError(AuditViewerResource.errPrint, ex);
            }
        }

        private void dbSelectionToolStripMenu_Click(object sender, EventArgs e)
        {
            try
            {
                string active = string.Empty;
                cfrUtility.GetActiveDatabase(ref active);
                using (DatabaseSelection selection = new DatabaseSelection(active))
                {
                    if (selection.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                    cfrUtility.SetDBSource((long)selection.Provider, selection.DataSource, selection.UserName, selection.Password);
                    string error = string.Empty;
                    if (cfrUtility.VerifyDatabaseIsValid(ref error) != 0)
                    {
                        cfrUtility.SetDBSource((long)activeProvider, activeSource, activeUser, activePassword);
                        MessageBox.Show(this, (selection.Provider == DBProvider.MicrosoftJetOleDbProvider ? Properties.Resources.errOpen
                            : Properties.Resources.ErrorMessageOracleDBError) + selection.DataSource, AuditViewerResource.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    activeProvider = selection.Provider;
                    activeSource = selection.DataSource;
                    activeUser = selection.UserName;
                    activePassword = selection.Password;
                }
                foreach (TabView view in views)
                {
                    view.Loaded = false;
                    view.Start = 0;
                }
                LoadTab(tabAudit.SelectedIndex);
            }
            catch (Exception ex)
            {
                ShowError(Properties.Resources.ErrorMessageSelectDBError, ex);
            }
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            string helpPath = CommonUtils.GetPlatformHelpFilePath;
            if (File.Exists(helpPath))
            {
                Help.ShowHelp(this, helpPath);
            }
            else
            {
                MessageBox.Show("No Help File Found", "AuditViewer");
            }
        }

        private void abtToolStripMenu_Click(object sender, EventArgs e)
        {
            try
            {
                using (AboutAuditViewer about = new AboutAuditViewer())
                {
                    about.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                ShowError(AuditViewerResource.errAbouAuditviewer, ex);
            }
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion Event handlers

        private static string[] CommonColumns(params string[] more)
        {
            List<string> columns = new List<string>
            {
                DateColumn, AuditViewerResource.DateTime, "computer_name", AuditViewerResource.ComputerName, "user_name", AuditViewerResource.UserName,
                "full_name", AuditViewerResource.FullName, "application_name", AuditViewerResource.ApplicationName, "dataset_name", AuditViewerResource.DatasetName
            };
            columns.AddRange(more);
            return columns.ToArray();
        }

        /// <summary>
        /// One tab: its grid and columns, the page shown, its filters and its sort.
        /// </summary>
        private sealed class TabView
        {
            public TabView(DataGridView grid, string[] columns)
            {
                Grid = grid;
                for (int i = 0; i < columns.Length; i += 2)
                {
                    Columns.Add(columns[i]);
                    Headers[columns[i]] = columns[i + 1];
                }
            }

            public readonly DataGridView Grid;
            /// <summary>The database columns shown, in order.</summary>
            public readonly List<string> Columns = new List<string>();
            /// <summary>The header of each database column shown.</summary>
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();
            public bool Loaded;
            public int Start;
            public int Total;
            public DataTable Table = new DataTable();
            public ArrayList Filters = new ArrayList();
            public List<string> StringFilters = new List<string>();
            public List<string> DateFilters = new List<string>();
            public string FilterConditions = string.Empty;
            public SortCriteriaCollection Sort = DefaultSort();
            public string SortText = string.Empty;

            /// <summary>
            /// Newest records first.
            /// </summary>
            public static SortCriteriaCollection DefaultSort()
            {
                SortCriteria byDate = new SortCriteria(AuditViewerResource.DateTime, false);
                byDate.SetDBSortField(DateColumn);
                return new SortCriteriaCollection { byDate };
            }

            /// <summary>
            /// The headers and database columns a filter can name, ordered by header as the
            /// filter dialog sorts its list, the date aside (it has its own range).
            /// </summary>
            public void FilterColumns(ArrayList names, ArrayList columns)
            {
                names.AddRange(Columns.FindAll(c => c != DateColumn).ConvertAll(c => Headers[c]));
                names.Sort();
                foreach (string name in names)
                {
                    columns.Add(Columns.Find(c => Headers[c] == name));
                }
            }

            /// <summary>
            /// The sort dialog's choices: each header with its database column.
            /// </summary>
            public KeyValuePair<string, string>[] SortFields()
            {
                return Columns.ConvertAll(c => new KeyValuePair<string, string>(Headers[c], c)).ToArray();
            }
        }
    }
}
