#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using BrimerelFisher.Foundation.Auditing.AuditViewer.Resources;
using BrimerelFisher.Foundation.Auditing.CommonUtil;
#endregion

namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    #region [ Class FilterEntries ]
    /// <summary>
    /// Represents a popup Form that contains all the necessary Database fields
    /// for a particular tabpage in the Viewer. All the Filtering is performed in this class.
    /// </summary>
    /// 
    public class FilterEntries : Form
    {
        #region Class Constants


        #endregion Class Constants


        #region Member Variables

        /// <summary>
        /// filterValues contains the databasecolumn values in the form of ArrayList.
        /// </summary>

        ArrayList filterValues = new ArrayList();

        /// <summary>
        /// Boolean value to check whether the Filter Values needs to be filled.
        /// </summary>
        bool IsInstanceMethod = true;

        /// <summary>
        /// The Filter Conditins to be Send back for the Database Query.
        /// </summary>
        String filterConditions = string.Empty;

        /// <summary>
        /// The all column names in the db.
        /// </summary>
        ArrayList allColumnNames = new ArrayList();
        /// <summary>
        /// The history column names in the db.
        /// </summary>
        ArrayList historyColumnNames = new ArrayList();

        /// <summary>
        /// The event column names in the db.
        /// </summary>
        ArrayList eventColumnNames = new ArrayList();


        /// <summary>
        /// The File Tracking column names in the db.
        /// </summary>
        ArrayList ftColumnNames = new ArrayList();

        /// <summary>
        /// The inst Error Col Names
        /// </summary>
        ArrayList instErrorColumnNames = new ArrayList();

        /// <summary>
        /// indicates the tabpage index in the viewer.
        /// </summary>
        int tabPageIndex = AuditViewerConstant.MINUS_ONE;

        /// <summary>
        /// The Filter Conditions to be Print in the Header.
        /// </summary>
        String printFilterConditions = string.Empty;

        /// <summary>
        /// The Filtered Values from the Lost box. this used for further adding.
        /// </summary>
        ArrayList m_ArrFilters = new ArrayList();

        /// <summary>
        /// The print filters
        /// </summary>
        ArrayList printFilters = new ArrayList();

        /// <summary>
        /// The temp added filters will be stored before processing.
        /// </summary>
        ArrayList m_TempAddedFilters = new ArrayList();


        /// <summary>
        /// The temp removed filters will be stored before processing.
        /// </summary>
        ArrayList m_TempRemovedFilters = new ArrayList();


        /// <summary>
        /// The string filters
        /// </summary>
        System.Collections.Generic.List<string> stringFilters = new System.Collections.Generic.List<string>();

        /// <summary>
        /// The date filters
        /// </summary>
        System.Collections.Generic.List<string> dateFilters = new System.Collections.Generic.List<string>();


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private GroupBox gbxNonDate;
        private GroupBox gbxDate;
        private Button btnRemoveFilter;
        private Button btnOk;
        private Button btnCancel;
        private Button btnHelp;
        private ComboBox cmbAnd;
        private Label lblEquals;
        private Button btnAddNonDate;
        private Label lblFrom;
        private DateTimePicker dateFrom;
        private DateTimePicker dateTo;
        private Label lblTo;
        private Button btnAddDate;
        private ComboBox cmbDBColumns;
        private TextBox txtValue;
        private ComboBox cmbFileStatus;
        private ListBox lstFilterConditions;


        #endregion Members

        #region Overriden Properties

        /// <summary>
        /// Gets and Sets the Filter Values from the Main Viewer Class.
        /// </summary>

        public ArrayList FilterValues
        {
            get
            {
                return filterValues;
            }
            set
            {
                // The list is cleared and refilled rather than replaced, so references handed out
                // earlier stay valid. Passing this same instance back leaves it empty, because it
                // is cleared before the copy.
                FilterValues.Clear();
                FilterValues.AddRange(value);
            }
        }

        /// <summary>
        /// Gets the m_ arr filters.
        /// </summary>
        /// <value>
        /// The m_ arr filters.
        /// </value>
        public ArrayList FiltersList
        {
            get { return m_ArrFilters; }
        }
        /// <summary>
        /// Gets and Sets the Filter conditions.
        /// </summary>
        /// <value>
        /// The filter conditions.
        /// </value>
        public string FilterConditions
        {
            get { return filterConditions; }
            set { filterConditions = value; }
        }
        /// <summary>
        /// Gets and Sets the Audit Column (s) Names.
        /// </summary>
        /// <value>
        /// The all column names.
        /// </value>
        public ArrayList AllColumnNames
        {
            get
            {
                return allColumnNames;
            }
            set
            {
                AllColumnNames.Clear();
                AllColumnNames.AddRange(value);
            }
        }
        /// <summary>
        /// Gets and Sets the History Column (s) Names.
        /// </summary>
        /// <value>
        /// The history column names.
        /// </value>
        public ArrayList HistoryColumnNames
        {
            get
            {
                return historyColumnNames;
            }
            set
            {
                HistoryColumnNames.Clear();
                HistoryColumnNames.AddRange(value);
            }
        }
        /// <summary>
        /// Gets and Sets the Event Column (s) Names.
        /// </summary>
        /// <value>
        /// The event column names.
        /// </value>
        /// 
        public ArrayList EventColumnNames
        {
            get
            {
                return eventColumnNames;
            }
            set
            {
                EventColumnNames.Clear();
                EventColumnNames.AddRange(value);
            }
        }
        /// <summary>
        /// Gets the file tracking column names.
        /// </summary>
        /// <value>
        /// The file tracking column names.
        /// </value>
        public ArrayList FirstColumnNames
        {
            get { return ftColumnNames; }
        }

        /// <summary>
        /// Gets and sets the inst Error column names.
        /// </summary>
        /// <value>
        /// The inst Error column names.
        /// </value>
        public ArrayList InstErrorColumnNames
        {
            get
            {
                return instErrorColumnNames;
            }
            set
            {
                InstErrorColumnNames.Clear();
                InstErrorColumnNames.AddRange(value);
            }
        }



        /// <summary>
        /// Gets and sets the index of the tab page.
        /// </summary>
        /// <value>
        /// The index of the tab page.
        /// </value>
        public int TabPageIndex
        {
            get { return tabPageIndex; }
            set { tabPageIndex = value; }
        }

        /// <summary>
        /// Gets and Sets the Filter conditions.
        /// </summary>
        /// <value>
        /// The print filter conditions.
        /// </value>
        public string PrintFilterConditions
        {
            get { return printFilterConditions; }
            set { printFilterConditions = value; }
        }

        /// <summary>
        /// Gets and sets the expose string filters.
        /// </summary>
        /// <value>
        /// The expose string filters.
        /// </value>
        public List<string> ExposeStringFilters
        {
            get { return stringFilters; }
            set { stringFilters = value; }
        }

        /// <summary>
        /// Gets and sets the expose date filters.
        /// </summary>
        /// <value>
        /// The expose date filters.
        /// </value>
        public List<string> ExposeDateFilters
        {
            get { return dateFilters; }
            set { dateFilters = value; }
        }


        /// <summary>
        /// Gets the ISCancelled.
        /// </summary>
        /// <value>
        /// When user clicks on cancel button on this popup ISCancelled will be true
        /// </value>
        public bool ISCancelled
        {
            get { return isClosed; }
        }

        #endregion Overriden Properties
        /// <summary>
        /// The is closed
        /// </summary>
        private bool isClosed = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterEntries"/> class.
        /// </summary>
        public FilterEntries()
        {
            //
            // Required for Windows Designer support.
            //
            InitializeComponent();

        }

        /// <summary>
        /// In OK button click event, conditions will be built.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            BuildConditions();
            // Close raises FormClosing, which sets isClosed to true. Resetting it afterwards makes
            // ISCancelled read false only after OK.
            this.Close();
            isClosed = false;

        }

        /// <summary>
        /// Get file status values
        /// </summary>
        /// <value>
        /// The file status.
        /// </value>
        private System.Collections.Generic.List<string> FileStatus
        {
            get
            {
                return new System.Collections.Generic.List<string>()
                    {
                    "File Is Created",
                    "File Is Locked",
                    "File Is Saved",
                    "File Was Copied",
                    "File Was Moved",
                    "File Was Deleted",
                    "File Was Modified",
                    "File Was Renamed",
                    "Result of Rename",
                    "Old Folder Name",
                    "New Folder Name",
                    "Result of File Move"
                    };
            }

        }


        /// <summary>
        /// No Filters will be processed.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Pending additions and removals are dropped first, so BuildConditions rebuilds the
            // conditions from the filters already committed in m_ArrFilters. The additions also
            // leave the header and exposed lists that btnAddNonDate and btnAddDate filled.
            foreach (string item in m_TempAddedFilters)
            {
                printFilters.Remove(item);
                dateFilters.Remove(item.Remove(0, 9).Replace(" TO ", "#"));
                stringFilters.Remove(item);
            }
            m_TempAddedFilters.Clear();
            m_TempRemovedFilters.Clear();
            BuildConditions();
            // Set after BuildConditions so Cancel always reports true, whatever else set the flag
            // during the rebuild.
            isClosed = true;
            this.Close();
        }

        /// <summary>
        /// Displays the editor help for filtering
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            String helpPath = CommonUtils.GetPlatformHelpFilePath ;

            if (File.Exists(helpPath))
            {
                Help.ShowHelp(this, helpPath, HelpNavigator.TopicId,"16867" );
            }
            else
            {
                MessageBox.Show("No Help File Found", "AuditViewer");
            }
        }

        /// <summary>
        /// Clears the Text Box and Loads the Data into the Combo Box for a Particular Column Name
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void cmbDBColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtValue.Visible = true;
            cmbFileStatus.Visible = false;
            cmbFileStatus.Items.Clear();
            bool fileStatusFlag = false;
            // Tab 3 matches the literal "File Status", while tab 4 matches resource strings.
            // Columns with a fixed set of values get a drop-down instead of the text box.
            if (tabPageIndex == AuditViewerConstant.THREE && cmbDBColumns.SelectedIndex != AuditViewerConstant.MINUS_ONE && cmbDBColumns.SelectedItem.ToString() == "File Status")
            {
                fileStatusFlag = true;
                cmbFileStatus.Items.AddRange(FileStatus.ToArray());
               
            }
            else if (tabPageIndex == AuditViewerConstant.FOUR && cmbDBColumns.SelectedIndex != AuditViewerConstant.MINUS_ONE)
            {
                Array values;
                if (cmbDBColumns.SelectedItem.ToString() == AuditViewerResource.DeviceVIState)
                {
                    fileStatusFlag = true;
                    // Enum names become the choices, so the filter compares against the name text
                    // and not the numeric value.
                    values = Enum.GetValues(typeof(AuditViewerForm.DeviceVIState));
                    foreach (object val in values)
                        cmbFileStatus.Items.Add(val.ToString());
                }
                else if (cmbDBColumns.SelectedItem.ToString() == AuditViewerResource.InstrumentErrorSeverity)
                {
                    fileStatusFlag = true;
                    values = Enum.GetValues(typeof(ErrorSeverity));
                    foreach (object val in values)
                        cmbFileStatus.Items.Add(val.ToString());
                }
            }
            if (fileStatusFlag)
            {
                // A blank first entry means no real value is preselected. btnAddNonDate rejects
                // this entry along with no selection.
                cmbFileStatus.Items.Insert(0, "");
                txtValue.Visible = false;
                cmbFileStatus.Visible = true;
                cmbFileStatus.Enabled = true;
            }


        }
        /// <summary>
        /// Will Add the Parameters. Before Adding the Parameters will be verified.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void btnAddNonDate_Click(object sender, EventArgs e)
        {
            string message = string.Empty;
            // All three checks run in turn, so one click can show more than one message box. Only
            // an empty message lets the filter be added.
            if (cmbDBColumns.SelectedIndex == AuditViewerConstant.MINUS_ONE)
            {
                message = Convert.ToString("Database field not selected",System.Globalization.CultureInfo.CurrentCulture);
                MessageBox.Show(message, Convert.ToString("Filter Problem",System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK,
                  MessageBoxIcon.Asterisk);
            }
            if (cmbFileStatus.Visible)
            {
                if (cmbFileStatus.SelectedIndex == AuditViewerConstant.MINUS_ONE || cmbFileStatus.SelectedIndex == AuditViewerConstant.ZERO)
                {
                    message = Convert.ToString("Please select the " + cmbDBColumns.SelectedItem + " String from the ComboBox to filter on.",System.Globalization.CultureInfo.CurrentCulture);
                    MessageBox.Show(message, Convert.ToString("Filter Problem",System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }

            }
            if (txtValue.Visible && txtValue.TextLength == AuditViewerConstant.ZERO)
            {
                message = Convert.ToString("A filter string must be entered.",System.Globalization.CultureInfo.CurrentCulture);
                MessageBox.Show(message, Convert.ToString("Filter Problem",System.Globalization.CultureInfo.CurrentCulture), MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);
            }
           
            
            if (message.Length == AuditViewerConstant.ZERO)
            {
                StringBuilder options = new StringBuilder();
                // The connector text from cmbAnd leads the entry. BuildConditions depends on an
                // "AND " or "OR " prefix to join the non-date filters.
                if (cmbAnd.SelectedIndex != AuditViewerConstant.MINUS_ONE)
                {
                    options.Append(" " + cmbAnd.SelectedItem + " ");
                }
                if (cmbDBColumns.SelectedIndex != AuditViewerConstant.MINUS_ONE || cmbAnd.SelectedIndex != AuditViewerConstant.ZERO)
                {
                    // The column-name lists are indexed by the position in cmbDBColumns. That
                    // combo is bound to filterValues after Sort, so each tab's name list must be
                    // in the same order as the sorted display names.
                    if (tabPageIndex == AuditViewerConstant.ZERO)
                    {
                        options.Append(allColumnNames[cmbDBColumns.SelectedIndex]);

                    }
                    else if (tabPageIndex == AuditViewerConstant.ONE)
                    {
                        options.Append(historyColumnNames[cmbDBColumns.SelectedIndex]);
                    }
                    else if (tabPageIndex == AuditViewerConstant.TWO)
                    {
                        options.Append(eventColumnNames[cmbDBColumns.SelectedIndex]);
                    }
                    else if (tabPageIndex == AuditViewerConstant.THREE)
                    {
                        options.Append(ftColumnNames[cmbDBColumns.SelectedIndex]);
                    }
                    else if (tabPageIndex == AuditViewerConstant.FOUR)
                    {
                        options.Append(instErrorColumnNames[cmbDBColumns.SelectedIndex]);
                    }
                }
                options.Append(" EQUALS ");
                if (txtValue.Visible)
                {
                    // Quotes in the entered text are doubled so they stay inside the SQL literal.
                    string filterText = txtValue.Text.Replace("'", "''").Replace("\"", "''");
                    // The value is wrapped in double quotes here, and BuildConditions turns every
                    // double quote into a single quote. For example, O'Neil is shown as "O''Neil"
                    // and reaches the query as 'O''Neil'.
                    options.Append("\"" + filterText + "\"");
                }
                if (cmbFileStatus.Visible)
                {
                    options.Append("\"" + cmbFileStatus.SelectedItem + "\"");
                }
                // The same text goes to four lists. m_TempAddedFilters is committed on OK,
                // printFilters feeds the header, and stringFilters is used by btnRemoveFilter to
                // match the entry.
                m_TempAddedFilters.Add(options.ToString());
                // The StringBuilder itself is the list item. Removal works on
                // SelectedItem.ToString(), which yields the same text as the stored strings.
                lstFilterConditions.Items.Add(options);
                printFilters.Add(options.ToString());
                stringFilters.Add(options.ToString());
                //Reset ComboBox
                if (cmbAnd.Items.Count > AuditViewerConstant.ZERO)
                {
                    cmbAnd.SelectedIndex = AuditViewerConstant.ZERO;
                }
                // Clearing the column fires cmbDBColumns_SelectedIndexChanged, which restores the
                // text box and empties the value drop-down.
                cmbDBColumns.SelectedIndex = AuditViewerConstant.MINUS_ONE;
                txtValue.Visible = true;
                txtValue.Clear();
                cmbFileStatus.Visible = false;
                cmbFileStatus.SelectedIndex = AuditViewerConstant.MINUS_ONE;
            }
            
        }

        /// <summary>
        /// Will Activate the Remove Button when some value will be selected in the list box.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void lstFilterConditions_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnRemoveFilter.Enabled = false;
            if (lstFilterConditions.SelectedIndex > -AuditViewerConstant.ONE)
            {
                btnRemoveFilter.Enabled = true;
            }
        }

        /// <summary>
        /// Popup form load.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void FilterEntries_Load_1(object sender, System.EventArgs e)
        {
            cmbAnd.SelectedIndex = AuditViewerConstant.ZERO;
            // Sorting has to happen before binding, because the column lists are indexed by the
            // sorted position. ArrayList.Sort throws if the items cannot be compared with each
            // other.
            filterValues.Sort();
            dateFrom.CustomFormat = "MM-dd-yy HH:mm:ss";
            // The range defaults to the last 24 hours.
            dateFrom.Value = DateTime.Now.AddHours(-24);
            dateTo.Value = DateTime.Now;
            cmbDBColumns.DataSource = filterValues;
            // Binding a DataSource selects the first item, so the selection is cleared to force
            // the user to pick a field.
            cmbDBColumns.SelectedIndex = AuditViewerConstant.MINUS_ONE;
        }

        /// <summary>
        /// Add the From-To Date as the Filter Condition.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void btnAddDate_Click(object sender, EventArgs e)
        {
            String message, message2, tempMsg;


            // In a custom format, "/" is the culture's date separator, so the text differs between
            // cultures.
            message = dateFrom.Value.ToString("MM/dd/yy @ HH:mm:ss",System.Globalization.CultureInfo.CurrentCulture);
            message2 = dateTo.Value.ToString("MM/dd/yy @ HH:mm:ss",System.Globalization.CultureInfo.CurrentCulture);
            if (validateDates())
            {
                // "AND FROM " is exactly 9 characters. BuildConditions strips those 9 characters
                // and turns " TO " into "#" to rebuild the dateFilters key added below. Date
                // ranges are always joined with AND, whatever cmbAnd shows.
                tempMsg = "AND FROM " + message + " TO " + message2;

                lstFilterConditions.Items.Add(tempMsg);
                printFilters.Add(tempMsg);
                m_TempAddedFilters.Add(tempMsg);
                dateFilters.Add(message + "#" + message2);
            }

            else
            {
                MessageBox.Show(Convert.ToString("Invalid Date Settings. From Date should be less than To Date",System.Globalization.CultureInfo.CurrentCulture),
                                    Convert.ToString("Filter Problem",System.Globalization.CultureInfo.CurrentCulture),
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Remove the Filter Conditions and also Verify the parameter.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">EventArgs e.</param>
        private void btnRemoveFilter_Click(object sender, EventArgs e)
        {
            int countItems = lstFilterConditions.Items.Count;
            if (countItems > AuditViewerConstant.ZERO)
            {
                int selected_index = lstFilterConditions.SelectedIndex;
                if (selected_index > -AuditViewerConstant.ONE)
                {
                    string itemToRemove = lstFilterConditions.SelectedItem.ToString();
                    // This loop runs at most once. Whenever any date filter exists, the selected
                    // item is queued for removal, whatever its kind.
                    for (int i = 0; i < dateFilters.Count; i++)
                    {
                        m_TempRemovedFilters.Add(itemToRemove);
                        break;

                    }

                    for (int i = 0; i < stringFilters.Count; i++)
                    {
                        string item = stringFilters[i].ToString();
                        string itemtoremove = itemToRemove;
                        // The comparison ignores case.
                        if (string.Compare(item, itemtoremove, true) == 0)
                        {
                            m_TempRemovedFilters.Add(itemToRemove);
                            break;
                        }
                    }

                    lstFilterConditions.Items.RemoveAt(selected_index);
                    // Only for non-EQUALS entries when filters were preloaded: double spaces are
                    // collapsed so the text can match an entry in m_TempAddedFilters.
                    if (m_ArrFilters.Count > AuditViewerConstant.ZERO && !itemToRemove.Contains("EQUALS") && itemToRemove.Contains("  "))
                    {
                        itemToRemove = itemToRemove.Replace("  ", " ");

                    }
                    // A filter added and removed in the same session is simply dropped from the
                    // pending additions.
                    if( m_TempAddedFilters.Contains(itemToRemove))
                        {
                            m_TempAddedFilters.Remove(itemToRemove);
                        }
                    
                    
                }
            }
            // After RemoveAt nothing stays selected, so the button is disabled until a new
            // selection is made.
            if (lstFilterConditions.SelectedIndex == AuditViewerConstant.MINUS_ONE)
            {
                btnRemoveFilter.Enabled = false;
            }
        }

        /// <summary>
        /// Pop up form closing.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">FormClosingEventArgs e.</param>
        private void FilterEntries_FormClosing(object sender, FormClosingEventArgs e)
        {
            isClosed = true;
           
        }

        /// <summary>
        /// Pop up form close by key press ESC.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">KeyEventArgs e.</param>
        private void FilterEntries_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue.Equals(27))//Escape
            {
                // The form is only hidden. No conditions are built, and the pending filter lists
                // keep their contents.
                this.Hide();
            }
        }


        /// <summary>
        /// Validates the dates.
        /// </summary>
        /// <returns></returns>
        bool validateDates()
        {
            // IsInstanceMethod is initialised to true, and no shown code changes it.
            if (IsInstanceMethod)
            {
                // The default DateTime text has one-second precision. Two values in the same
                // second therefore count as equal and are rejected, even if their milliseconds
                // differ.
                if ((dateFrom.Value.ToString()).Equals(dateTo.Value.ToString()))
                {
                    return false;
                }
                if (dateFrom.Value > dateTo.Value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the conditions.
        /// </summary>
        private void BuildConditions()
        {
            StringBuilder builder = new StringBuilder();
            StringBuilder dateBuilder = new StringBuilder();
            int count = AuditViewerConstant.ZERO;

            //Remove the Removed Filters.
            if (m_TempRemovedFilters.Count > AuditViewerConstant.ZERO)
            {
                // Removals are applied before pending additions are appended. ArrayList.Remove and
                // List.Remove each drop only the first matching entry.
                foreach (string item in m_TempRemovedFilters)
                {
                    m_ArrFilters.Remove(item);
                    printFilters.Remove(item);
                    // This turns "AND FROM a TO b" back into "a#b", the key format stored by
                    // btnAddDate. Items that are not dates usually match nothing in dateFilters.
                    dateFilters.Remove(item.Remove(0, 9).Replace(" TO ", "#"));
                    stringFilters.Remove(item.ToString());
                }
            }
            if (m_TempAddedFilters.Count > AuditViewerConstant.ZERO)
            {
                m_ArrFilters.AddRange(m_TempAddedFilters.ToArray());
            }

            for (int i = 0; i < m_ArrFilters.Count; i++)
            {
                String message1 = m_ArrFilters[i].ToString();
                // Display text is turned into query syntax: EQUALS becomes LIKE, double quotes
                // become single quotes, and the "@" separator is dropped.
                message1 = message1.Replace(" EQUALS ", " LIKE ");
                message1 = message1.Replace("\"", "'");
                message1 = message1.Replace("@", "");
                // Only entries already in the "date_time >=" form are grouped as ranges. Each is
                // stripped of its leading AND, wrapped in parentheses and joined with OR.
                // Everything else goes into builder in list order.
                if (message1.IndexOf("date_time >=") > AuditViewerConstant.MINUS_ONE)
                {
                    count += 1;
                    if (message1.Trim().StartsWith("AND "))
                    {
                        message1 = message1.Trim().Substring(4);
 
                    }
                    // The first range gets no OR in front, so two ranges give "(r1)  OR (r2) ".
                    if (count > AuditViewerConstant.ONE)
                    {
                        dateBuilder.Append(" OR ");
                    }
                    dateBuilder.Append("(" + message1 + ") ");
                }
                else
                {
                    builder.Append(message1 + " ");
                }
            }
            StringBuilder finalBuilder = new StringBuilder();
            finalBuilder.Append(dateBuilder.ToString());

            String tempFilterCondition = builder.ToString();
            // The non-date filters are bracketed as one group, keeping the connector of the first
            // one. For example, "AND colA LIKE 'x'  OR colB LIKE 'y' " becomes " AND (colA LIKE
            // 'x'  OR colB LIKE 'y')". If the first one has neither connector, the whole group is
            // left out.
            if (tempFilterCondition.Trim().StartsWith("AND "))
            {
                finalBuilder.Append(" AND (" + tempFilterCondition.Trim().Substring(4) + ")");
            }
            else if (tempFilterCondition.Trim().StartsWith("OR "))
            {
                finalBuilder.Append(" OR (" + tempFilterCondition.Trim().Substring(3) + ")");
            }



            if (!string.IsNullOrEmpty(finalBuilder.ToString()))
            {
                filterConditions = finalBuilder.ToString();
                // The connector in front of the first group is dropped, so the condition can start
                // the query clause directly.
                if (filterConditions.Trim().StartsWith("AND "))
                {
                    filterConditions = filterConditions.Trim().Substring(4);
                }
                else if (filterConditions.Trim().StartsWith("OR "))
                {
                    filterConditions = filterConditions.Trim().Substring(3);
                }
                string tempText = "";
                foreach (string item in printFilters)
                {
                    // Header lines are joined with a newline and a space. They are appended to the
                    // existing printFilterConditions rather than replacing it.
                    printFilterConditions = printFilterConditions + tempText + item;
                    tempText = "\n ";
                }

            }
            else
            {
                // When no filters remain, printFilterConditions is left unchanged.
                filterConditions = string.Empty;
            }

        }

        /// <summary>
        /// Fills the conditions.
        /// </summary>
        private void FillConditions()
        {
            StringBuilder tempBuilder = new StringBuilder();
            for (int i = 0; i < m_ArrFilters.Count; i++)
            {
                StringBuilder memoryBuilder = new StringBuilder();
                String filterValues = m_ArrFilters[i].ToString();
                // Stored query text is mapped back to display text, the reverse of the
                // replacements in BuildConditions.
                filterValues = filterValues.Replace(" LIKE ", " EQUALS ");
                filterValues = filterValues.Replace("date_time >= ", "FROM ");
                filterValues = filterValues.Replace("AND date_time <= ", "TO ");
                if (i == 0)
                {
                    // The first entry gets an AND prefix if it has none, so every list entry
                    // starts with a connector.
                    if (!filterValues.Trim().StartsWith("AND ") && !filterValues.Trim().StartsWith("OR "))
                    {
                        memoryBuilder.Append(" AND " + filterValues);
                    }
                    else
                    {
                        memoryBuilder.Append(filterValues);
                    }
                }
                else
                {
                    memoryBuilder.Append(filterValues);
                }
                filterValues = memoryBuilder.ToString();
                tempBuilder.Append(filterValues);
                // Entries already holding "@" are skipped. For the others, tokens 5 and 10 after
                // splitting on single spaces are taken as the times, so the text must split into
                // at least 11 tokens. Replace changes every occurrence, so when both times are
                // equal one call prefixes both, and a second call would produce "@ @ ".
                if (filterValues.Contains("FROM") && filterValues.Contains("TO") && !filterValues.Contains("@") && filterValues.Split(' ').Length > 10)
                {
                    string[] values = filterValues.Split(' ');
                    string dates = values[5];
                    if (values[5] == values[10])
                    {
                        filterValues = filterValues.Replace(values[5], "@ " + dates);
                    }
                    else
                    {
                        filterValues = filterValues.Replace(values[5], "@ " + dates);
                        dates = values[10];
                        filterValues = filterValues.Replace(values[10], "@ " + dates);
                    }
                }

                lstFilterConditions.Items.Add((filterValues));
                // The header gets the stored text, not the converted display text.
                printFilters.Add(m_ArrFilters[i].ToString());

            }
        }

        /// <summary>
        /// Sets the filters list.
        /// </summary>
        /// <param name="item">The item.</param>
        public void SetFiltersList(ArrayList item)
        {
            // The list is replaced and the list box is refilled from it. The list box is not
            // cleared first, so calling this twice shows the entries twice.
            m_ArrFilters.Clear();
            m_ArrFilters.AddRange(item);
            FillConditions();
        }

        /// <summary>
        /// Sets the first column names.
        /// </summary>
        /// <param name="item">The item.</param>
        public void SetFirstColumnNames(ArrayList item)
        {
            FirstColumnNames.Clear();
            FirstColumnNames.AddRange(item);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FilterEntries));
            this.gbxNonDate = new GroupBox();
            this.btnAddNonDate = new Button();
            this.lblEquals = new Label();
            this.cmbDBColumns = new ComboBox();
            this.cmbAnd = new ComboBox();
            this.cmbFileStatus = new ComboBox();
            this.txtValue = new TextBox();
            this.gbxDate = new GroupBox();
            this.btnAddDate = new Button();
            this.dateTo = new DateTimePicker();
            this.lblTo = new Label();
            this.dateFrom = new DateTimePicker();
            this.lblFrom = new Label();
            this.btnRemoveFilter = new Button();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.btnHelp = new Button();
            this.lstFilterConditions = new ListBox();
            this.gbxNonDate.SuspendLayout();
            this.gbxDate.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbxNonDate
            // 
            this.gbxNonDate.Controls.Add(this.btnAddNonDate);
            this.gbxNonDate.Controls.Add(this.lblEquals);
            this.gbxNonDate.Controls.Add(this.cmbDBColumns);
            this.gbxNonDate.Controls.Add(this.cmbAnd);
            this.gbxNonDate.Controls.Add(this.cmbFileStatus);
            this.gbxNonDate.Controls.Add(this.txtValue);
            resources.ApplyResources(this.gbxNonDate, "gbxNonDate");
            this.gbxNonDate.Name = "gbxNonDate";
            this.gbxNonDate.TabStop = false;
            // 
            // btnAddNonDate
            // 
            resources.ApplyResources(this.btnAddNonDate, "btnAddNonDate");
            this.btnAddNonDate.Name = "btnAddNonDate";
            this.btnAddNonDate.UseVisualStyleBackColor = true;
            this.btnAddNonDate.Click += new EventHandler(this.btnAddNonDate_Click);
            // 
            // lblEquals
            // 
            resources.ApplyResources(this.lblEquals, "lblEquals");
            this.lblEquals.Name = "lblEquals";
            // 
            // cmbDBColumns
            // 
            this.cmbDBColumns.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDBColumns.FormattingEnabled = true;
            this.cmbDBColumns.Items.AddRange(new object[] {
                resources.GetString("cmbDBColumns.Items"),
                resources.GetString("cmbDBColumns.Items1"),
                resources.GetString("cmbDBColumns.Items2"),
                resources.GetString("cmbDBColumns.Items3"),
                resources.GetString("cmbDBColumns.Items4")});
            resources.ApplyResources(this.cmbDBColumns, "cmbDBColumns");
            this.cmbDBColumns.Name = "cmbDBColumns";
            this.cmbDBColumns.SelectedIndexChanged += new EventHandler(this.cmbDBColumns_SelectedIndexChanged);
            // 
            // cmbAnd
            // 
            this.cmbAnd.DisplayMember = "AND";
            this.cmbAnd.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbAnd.FormattingEnabled = true;
            this.cmbAnd.Items.AddRange(new object[] {
                resources.GetString("cmbAnd.Items"),
                resources.GetString("cmbAnd.Items1")});
            resources.ApplyResources(this.cmbAnd, "cmbAnd");
            this.cmbAnd.Name = "cmbAnd";
            // 
            // cmbFileStatus
            // 
            this.cmbFileStatus.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbFileStatus, "cmbFileStatus");
            this.cmbFileStatus.FormattingEnabled = true;
            this.cmbFileStatus.Name = "cmbFileStatus";
            // 
            // txtValue
            // 
            resources.ApplyResources(this.txtValue, "txtValue");
            this.txtValue.Name = "txtValue";
            // 
            // gbxDate
            // 
            this.gbxDate.Controls.Add(this.btnAddDate);
            this.gbxDate.Controls.Add(this.dateTo);
            this.gbxDate.Controls.Add(this.lblTo);
            this.gbxDate.Controls.Add(this.dateFrom);
            this.gbxDate.Controls.Add(this.lblFrom);
            resources.ApplyResources(this.gbxDate, "gbxDate");
            this.gbxDate.Name = "gbxDate";
            this.gbxDate.TabStop = false;
            // 
            // btnAddDate
            // 
            resources.ApplyResources(this.btnAddDate, "btnAddDate");
            this.btnAddDate.Name = "btnAddDate";
            this.btnAddDate.UseVisualStyleBackColor = true;
            this.btnAddDate.Click += new EventHandler(this.btnAddDate_Click);
            // 
            // dateTo
            // 
            resources.ApplyResources(this.dateTo, "dateTo");
            this.dateTo.Format = DateTimePickerFormat.Custom;
            this.dateTo.Name = "dateTo";
            this.dateTo.ShowUpDown = true;
            // 
            // lblTo
            // 
            resources.ApplyResources(this.lblTo, "lblTo");
            this.lblTo.Name = "lblTo";
            // 
            // dateFrom
            // 
            resources.ApplyResources(this.dateFrom, "dateFrom");
            this.dateFrom.Format = DateTimePickerFormat.Custom;
            this.dateFrom.Name = "dateFrom";
            this.dateFrom.ShowUpDown = true;
            // 
            // lblFrom
            // 
            resources.ApplyResources(this.lblFrom, "lblFrom");
            this.lblFrom.Name = "lblFrom";
            // 
            // btnRemoveFilter
            // 
            resources.ApplyResources(this.btnRemoveFilter, "btnRemoveFilter");
            this.btnRemoveFilter.Name = "btnRemoveFilter";
            this.btnRemoveFilter.UseVisualStyleBackColor = true;
            this.btnRemoveFilter.Click += new EventHandler(this.btnRemoveFilter_Click);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new EventHandler(this.btnHelp_Click);
            // 
            // lstFilterConditions
            // 
            this.lstFilterConditions.FormattingEnabled = true;
            resources.ApplyResources(this.lstFilterConditions, "lstFilterConditions");
            this.lstFilterConditions.Name = "lstFilterConditions";
            this.lstFilterConditions.SelectedIndexChanged += new EventHandler(this.lstFilterConditions_SelectedIndexChanged);
            // 
            // FilterEntries
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lstFilterConditions);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnRemoveFilter);
            this.Controls.Add(this.gbxDate);
            this.Controls.Add(this.gbxNonDate);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterEntries";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.FilterEntries_Load_1);
            this.FormClosing += new FormClosingEventHandler(this.FilterEntries_FormClosing);
            this.KeyDown += new KeyEventHandler(this.FilterEntries_KeyDown);
            this.gbxNonDate.ResumeLayout(false);
            this.gbxNonDate.PerformLayout();
            this.gbxDate.ResumeLayout(false);
            this.gbxDate.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }

    #endregion[ Class FilterEntries ]
}
