/*
 * A dialog that lets the user pick page orientation and font size, then prints audit entries
 * through a DataGridViewPrinter. Callers set TabPageIndex, Conditions and Filters before OK is
 * pressed. OK opens the system print dialog and rewrites the filter text into a readable form. It
 * then builds a heading from the tab name, the current time, the filters and the sort keys, and
 * hands the document, heading, orientation and font to the printer object. The PrintDocument then
 * raises PrintPage, and each call passes drawing and the footer to that same object.
 */
namespace BrimerelFisher.Foundation.Auditing.AuditViewer
{
    using System;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using BrimerelFisher.Foundation.Auditing.CommonUtil;

    public partial class PrintEntries : Form
    {
        private int tabIndexPage;
        /// <summary>
        /// Created once in the constructor and shared by SetupThePrinting and every PrintPage call.
        /// </summary>
        private DataGridViewPrinter objDataGridViewPrinter;
        /// <summary>
        /// Sort text for the heading; when empty, the heading reports the default Date/Time
        /// descending order.
        /// </summary>
        private string sortConditions = string.Empty;
        /// <summary>
        /// Filter text; SetupThePrinting rewrites this field in place before the heading reads it.
        /// </summary>
        private string filterConditions = string.Empty;

        #region Properties
        /// <summary>
        /// Picks the heading label in CreateTabHeading, so it must be 0 through 4.
        /// </summary>
        public int TabPageIndex
        {
            get { return tabIndexPage; }
            set { tabIndexPage = value; }
        }

        /// <summary>
        /// Exposes the sort text, not a filter; it backs the SORT KEYS part of the heading.
        /// </summary>
        public string Conditions
        {
            get { return sortConditions; }
            set { sortConditions = value; }
        }

        public string Filters
        {
            get { return filterConditions; }
            set { filterConditions = value; }
        }
        #endregion Properties

        public PrintEntries( DataGridViewPrinter.delegateToRetrieveRecordsFromDatabase methodToRetrieveRecords,
                                int totalNumberOfRecords, DataGridView dataGridViewSelection,
                                DataTable printDataTable, int tabIndexPage )
        {
            InitializeComponent();
            this.TabPageIndex = tabIndexPage;
            this.objDataGridViewPrinter = new DataGridViewPrinter( methodToRetrieveRecords, totalNumberOfRecords, printDataTable,
                                            dataGridViewSelection, true, true, Color.Black );
        }

        #region Event Handling Routines
        private void btnOk_Click(object sender, EventArgs e) // Ok button press event handler
        {
            // Any failure in setup or printing is wrapped in an AuditViewerException, and the
            // outer handler shows the original message. The form closes whether printing ran, was
            // cancelled or failed.
            try
            {
                try
                {
                    if ( this.SetupThePrinting( ) )
                    {
                        this.docPrintEntries.Print();
                    }
                    Close();
                }
                catch ( Exception ex )
                {
                    throw new AuditViewerException( Convert.ToString
                    ( "AuditViewerForm Exception", Thread.CurrentThread.CurrentCulture ), ex );
                }
            }
            catch ( AuditViewerException avex )
            {
                MessageBox.Show( avex.InnerException.Message,
                    Convert.ToString( "Audit Viewer", Thread.CurrentThread.CurrentCulture ),
                    MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0 );
                Close();
            }
        }

        private void docPrintEntries_PrintPage(object sender, PrintPageEventArgs e) // Called for each page to be printed
        {
            // PrintDocument raises PrintPage again while HasMorePages is true, so the printer's
            // return value sets the page count.
            e.HasMorePages = this.objDataGridViewPrinter.DrawDataGridView( e.Graphics );
            this.objDataGridViewPrinter.DrawFooter(e,this.objDataGridViewPrinter.RowsPerPage);
        }

        /// <summary>
        /// Returns false when the user cancels the print dialog, so btnOk_Click prints nothing.
        /// </summary>
        private bool SetupThePrinting( ) // Opens up the print dialog
        {
            PrintDialog objPrintDialog = new PrintDialog();

            // Page ranges, selection and current page are all turned off, so the whole job is
            // printed.
            objPrintDialog.AllowCurrentPage = false;
            objPrintDialog.AllowPrintToFile = false;
            objPrintDialog.AllowSelection = false;
            objPrintDialog.AllowSomePages = false;
            objPrintDialog.PrintToFile = false;
            objPrintDialog.ShowHelp = false;
            objPrintDialog.ShowNetwork = false;

            if( objPrintDialog.ShowDialog() != DialogResult.OK )
            {
                return false;
            }

            this.docPrintEntries.DocumentName = "Audit Entries Report";
            this.docPrintEntries.PrinterSettings = objPrintDialog.PrinterSettings;
            this.docPrintEntries.DefaultPageSettings = objPrintDialog.PrinterSettings.DefaultPageSettings;
            // Margins are in hundredths of an inch, so 40 gives 0.4 inch on each side.
            this.docPrintEntries.DefaultPageSettings.Margins = new Margins(40, 40, 40, 40); //Adding margins around the border of the page

            // Must run before CreateTabHeading, because the heading reads the rewritten filter
            // text.
            this.UpdateTheFilterConditionsString( ); // Complexity Reducer

            // The point size follows the checked button: small 8, medium 10, large 12; it stays 8
            // if none is checked.
            float flFontSize = 8;  //default size
            if(this.rbtnSmall.Checked)
            {
                flFontSize=8;
            }
            else if(this.rbtnMedium.Checked)
            {
                flFontSize=10;
            }
            else if(this.rbtnLarge.Checked)
            {
                flFontSize=12;
            }
            string strTabHeading = this.CreateTabHeading();
            this.objDataGridViewPrinter.PrepareForPrintingToStart( this.docPrintEntries, strTabHeading, this.rbtnLandscape.Checked,
                                                                    new Font( "Tahoma", flFontSize, FontStyle.Regular, GraphicsUnit.Point ) );
            return true;
        }

        private string CreateTabHeading( ) // Complexity reducer
        {
            // Each label ends with a comma so the timestamp follows it directly; an index outside
            // 0 to 4 throws, and btnOk_Click reports that in a message box.
            string[] strArrayTabs ={ "ALL,", "History Log,", "Event Log,", "File Tracking Log,", "Instrument Error Log," };
            StringBuilder stringBuilderTabheading = new StringBuilder();
            stringBuilderTabheading.Append(strArrayTabs[this.TabPageIndex]
                            + DateTime.Now.ToString("dddd, MMMM dd, yyyy hh:mm:ss tt", Thread.CurrentThread.CurrentCulture));
            if (this.filterConditions.Length != 0)
            {
                stringBuilderTabheading.Append(",FILTERS: " + this.filterConditions);
            }
			stringBuilderTabheading.Append(string.IsNullOrEmpty(this.sortConditions) ? ",SORT KEYS: Date/Time Descend " : ",SORT KEYS: " + this.sortConditions);

            return stringBuilderTabheading.ToString( );
        }

        /// <summary>
        /// Commas become spaces. Only when date_time occurs, the text before its first occurrence
        /// is joined to the rest with From, later occurrences become To, and #, &lt;= and &gt;= are
        /// stripped. For example, A date_time B date_time C becomes A  From  B To C, with the
        /// doubled spaces kept.
        /// </summary>
        private void UpdateTheFilterConditionsString( ) // Complexity reducer
        {
            if (this.filterConditions.Contains( "," ) )
            {
                this.filterConditions = this.filterConditions.Replace( ',', ' ' );
            }
            StringBuilder stringBuilderFilterConditionsString = new StringBuilder();
            if (this.filterConditions.Contains("date_time"))
            {
                int intIndexOfDateTimeString;
                intIndexOfDateTimeString = this.filterConditions.IndexOf("date_time");
                string startString = this.filterConditions.Substring(0, intIndexOfDateTimeString);
                string endString = this.filterConditions.Substring(intIndexOfDateTimeString + 9);
                stringBuilderFilterConditionsString.Append(startString);
                stringBuilderFilterConditionsString.Append(" From ");
                stringBuilderFilterConditionsString.Append(endString);
                stringBuilderFilterConditionsString.Replace("date_time", "To");
                stringBuilderFilterConditionsString.Replace("#", "");
                stringBuilderFilterConditionsString.Replace("<=", "");
                stringBuilderFilterConditionsString.Replace(">=", "");

                this.filterConditions = stringBuilderFilterConditionsString.ToString();

                // Splitting on single spaces keeps empty entries from the doubled spaces, and
                // positions 8 and 15 count those entries. Word 8 needs at least nine entries, and
                // word 15, read only when word 8 holds a colon, needs sixteen.
                string[] filterConditionWords = this.filterConditions.Split(new char[] {' '});
                string appendString = filterConditionWords[8];
                // A word with a colon gets an @ prefix. Replace changes every occurrence, so when
                // words 8 and 15 are equal, one call covers both.
                if (appendString.Contains(":"))
                {
                    appendString = "@ " + appendString;

                    if (filterConditionWords[8] == filterConditionWords[15])
                    {
                        this.filterConditions = this.filterConditions.Replace(filterConditionWords[8], appendString);
                    }
                    else
                    {
                        this.filterConditions = this.filterConditions.Replace(filterConditionWords[8], appendString);
                        appendString = filterConditionWords[15];
                        appendString = "@ " + appendString;
                        this.filterConditions = this.filterConditions.Replace(filterConditionWords[15], appendString);
                    }
                }
                else
                {
                    // Otherwise every word with a colon is prefixed, and the Contains check stops
                    // a repeated word from being prefixed twice.
                    for (int i = 0; i < filterConditionWords.Length; i++)
                    {
                        if (filterConditionWords[i].Contains(":"))
                        {
                            appendString = "@ " + filterConditionWords[i];
                            if (!this.filterConditions.Contains(appendString))
                            {
                                this.filterConditions = this.filterConditions.Replace(filterConditionWords[i], appendString);
                            }
                        }
                    }
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e) // Cancel button press event handler
        {
            Close();
        }

        private void btnHelp_Click(object sender, EventArgs e) // Help button click handler
        {
            string strHelpFilePath = CommonUtils.GetPlatformHelpFilePath;
            if (File.Exists(strHelpFilePath))
            {
                // Help opens only when the platform help file exists on disk; otherwise a message
                // box says it was not found.
                Help.ShowHelp(this, strHelpFilePath, HelpNavigator.TopicId, "16868" );
            }
            else
            {
                MessageBox.Show("No Help File Found", "AuditViewer");
            }
        }

        private void PrintEntries_KeyDown(Object sender,System.Windows.Forms.KeyEventArgs e)
        {
            // The form has KeyPreview set, so Escape reaches this handler from any control; it
            // hides the form rather than closing it.
            if (e.KeyValue == (int)Keys.Escape)
            {
                this.Hide();
            }
        }
    #endregion //end of Events
    }
}
