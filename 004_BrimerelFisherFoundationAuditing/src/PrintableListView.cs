/*
 * Extends ListView so its rows can be printed or previewed as a report. One PrintDocument is
 * shared by the page setup, preview and print dialogs. Print and PrintPreview set per-job flags,
 * then BeginPrint resets the paging counters and measures the columns. Each PrintPage event draws
 * one page, starting from the saved row, column and serial-number positions. The first page also
 * carries a header block built from the public text properties, and a wide list is either shrunk
 * to fit or split across pages by column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Collections.Specialized;
using System.Threading;

namespace BrimerelFisher.Foundation.Auditing.CRCValidation
{
    public class PrintableListView : ListView
    {
        #region Variables

        private PrintDocument		m_printDoc = new PrintDocument();
        /// <summary>
        /// Index of the first row for the next page. It advances only after every column of the
        /// current rows has been printed.
        /// </summary>
        private int                 m_nStartRow;
        /// <summary>
        /// First column for the next page. A nonzero value means the same rows are printed again
        /// with the remaining columns.
        /// </summary>
        private int                 m_nStartCol;
        /// <summary>
        /// Only page 1 gets the header block and column titles. The value is reset to 1 at the
        /// start and end of every job.
        /// </summary>
        private int                 m_nPageNumber = 1;

        /// <summary>
        /// Serial number printed in the first column in place of the item's own text; it counts
        /// from 1 in each job.
        /// </summary>
        private int                 iCounter;

        /// <summary>
        /// Screen DPI, refreshed by PreparePrint and used to convert pixel sizes to hundredths of
        /// an inch.
        /// </summary>
        private float               m_fDpi = 96;
        private PageSetupDialog		m_setupDlg = new PageSetupDialog();
        private PrintPreviewDialog	m_previewDlg = new PrintPreviewDialog();
        private PrintDialog			m_printDlg = new PrintDialog();

        private System.ComponentModel.Container components;

        /// <summary>
        /// True only when the user chose Selection in the print dialog; GetItemsCount and GetItem
        /// then read SelectedItems instead of Items.
        /// </summary>
        private bool                m_bPrintSel;

        public bool FitToPage
        {
            get
            {
                return m_bFitToPage;
            }
            set
            {
                m_bFitToPage = value;
            }
        }
        private bool                m_bFitToPage;
        private float               m_fListWidth;
        /// <summary>
        /// Holds one width per column in hundredths of an inch. PreparePrint refills it at the
        /// start of each job, and page drawing indexes it by column number.
        /// </summary>
        private float[]             m_arColsWidth;
        private string              m_strTitle = "";

        public string Title
        {
            get
            {
                return m_strTitle;
            }
            set
            {
                m_strTitle = value;
            }
        }

        private string m_strVersion = string.Empty;
        private string m_searchPath = string.Empty;
        private string m_Includesubfolders = string.Empty;
        private string m_itemsTested = string.Empty;

        /// <summary>
        /// Filter lines for the first-page header. OnPrintPage clears this collection after every
        /// page, so it must be filled again before each print or preview.
        /// </summary>
        private StringCollection Filters = new StringCollection();

        public StringCollection FiltersArray
        {
            get
            {
                return this.Filters;
            }
        }

        public void SetFiltersArray(String[] items)
        {
            this.FiltersArray.Clear();
            this.FiltersArray.AddRange(items);
        }

        public string DateTime
        {
            get
            {
                return _mDatetime;
            }
            set
            {
                _mDatetime = value;
            }
        }
        
        public string Version
        {
            get
            {
                return m_strVersion;
            }
            set
            {
                m_strVersion = value;
            }
        }

        public string Path
        {
            get
            {
                return m_searchPath;
            }
            set
            {
                m_searchPath = value;
            }
        }

        public string Subfolders
        {
            get
            {
                return m_Includesubfolders;
            }
            set
            {
                m_Includesubfolders = value;
            }
        }

        public string NumberOfItemsTested
        { get { return m_itemsTested.ToString(); } set { m_itemsTested = value; } }

        private String _mDatetime = string.Empty;

        #endregion

       
        #region Constructors

        /// <summary>
        /// Wires the print events and points all three dialogs at the same document, so page setup
        /// changes reach both preview and print. AllowSomePages is false, so page ranges are not
        /// offered.
        /// </summary>
        public PrintableListView()
        {
            InitializeComponent();

            m_printDoc.BeginPrint += new PrintEventHandler( OnBeginPrint );
            m_printDoc.PrintPage += new PrintPageEventHandler(OnPrintPage);

            m_setupDlg.Document = m_printDoc;
            m_previewDlg.Document = m_printDoc;
            m_printDlg.Document = m_printDoc;

            m_printDlg.AllowSomePages = false;
        }
        #endregion

        #region Methods

        protected override void Dispose( bool disposing )
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// Called when user selects Page Setup option from context menu.
        /// Shows PageSetupDialog - the way to customize PrinterSettings 
        /// and do basic manipulations with PrintDocument.
        /// </summary>
        public void PageSetup()
        {
            m_setupDlg.ShowDialog();
        }

        /// <summary>
        /// Called when user selects Print Preview option from context menu.
        /// Sets document name, clears "print selected" flag and shows PrintPreviewDialog.
        /// </summary>
        public void PrintPreview()
        {
            // Clearing the selection flag makes a preview always cover every item. The document
            // name here is fixed, while Print uses Title.
            m_printDoc.DocumentName = "List View";
            m_nPageNumber = 1;
            m_bPrintSel = false;
            m_previewDlg.ShowDialog( this );
        }
      
        /// <summary>
        /// Called when user selects Print option from context menu.
        /// Shows PrintDialog and if user press OK it sets a few other printer
        /// settings (document name, print selected flag) calls Print method.
        /// </summary>
        public void Print()
        {
            // The Selection option is offered only when some items are selected.
            m_printDlg.AllowSelection = ( SelectedItems.Count > 0 );
            if( m_printDlg.ShowDialog( this ) == DialogResult.OK )
            {
                iCounter = 1;

                m_printDoc.DocumentName = m_strTitle;
                // Must be set before Print, because BeginPrint and every page read it through
                // GetItemsCount.
                m_bPrintSel = ( m_printDlg.PrinterSettings.PrintRange == PrintRange.Selection );
                m_nPageNumber = 1;
                m_printDoc.Print();
            }
        }
       
        private void OnBeginPrint( object sender, PrintEventArgs e )
        {
            // Runs once per job before the first page, for preview and print alike. A print that
            // follows a preview therefore restarts at row 0 with re-measured widths.
            m_nStartRow = 0;
            m_nStartCol = 0;
            iCounter = 1;
            PreparePrint();
        }

        private void OnPrintPage( object sender, PrintPageEventArgs e )
        {
            int itemsCount = GetItemsCount();
            // Saved so that rows reprinted for spilled columns on another page get the same
            // numbers.
            int nStartCounter = iCounter;
            // Nothing to print, or the saved start row lies past the end, so the job ends without
            // drawing.
            if( itemsCount == 0 || m_nStartRow >= itemsCount )
            {
                e.HasMorePages = false;
                return;
            }

            int nNextCol = 0;
            float			colX = 0;
            float			rowY = 0;
            const float		xPad = 2;
            float			fScale = 1;
            float			fHeight = 0;
            float			fColWidth = 0;
            RectangleF		marginBounds, pageHeaderBounds;
            Brush			brHeader = new SolidBrush( Color.LightGray );
            bool			nc0 = false;

            Graphics gfx = e.Graphics;

            RectangleF rcVisClip = gfx.VisibleClipBounds;
            // Mono's printer graphics reports no visible area (and so clips text laid out in a
            // rectangle away, hence NoClip below): the whole page is printable.
            if( rcVisClip.IsEmpty )
                rcVisClip = e.PageBounds;
            // A negative clip origin makes the margin bounds be divided by DPI and scaled to
            // hundredths of an inch. For example, a left margin of 100 at 96 DPI becomes about
            // 104.2.
            if( rcVisClip.X < 0 )
            {
                marginBounds = e.MarginBounds;
                marginBounds = new RectangleF( marginBounds.X / m_fDpi * 100,
                    marginBounds.Y / m_fDpi * 100, marginBounds.Width / m_fDpi * 100,
                    marginBounds.Height / m_fDpi * 100 );
            }
            else
            {
                // Otherwise the margins shift left and up by half the difference between the page
                // and the visible area. For example, a page width of 850 and a clip width of 800
                // move the left edge by (850 - 800 + 1) / 2 = 25.5.
                marginBounds = new RectangleF( e.MarginBounds.Left -
                    ( e.PageBounds.Width - rcVisClip.Width + 1 ) / 2,
                    e.MarginBounds.Top - ( e.PageBounds.Height - rcVisClip.Height ) / 2,
                    e.MarginBounds.Width, e.MarginBounds.Height );
            }

            // Shrinks the area by two list-font line heights at the top and two at the bottom; the
            // width is unchanged.
            pageHeaderBounds = RectangleF.Inflate( marginBounds, 0, -2 * this.Font.GetHeight( gfx ) );

            StringFormat stringFormat = new StringFormat();
            stringFormat.LineAlignment = StringAlignment.Near;
            stringFormat.Alignment = StringAlignment.Near;

            // The header block is drawn at fixed offsets left of and above the margin, before the
            // scale and unit change below, so FitToPage does not affect it.
            Font fnt = new Font("Arial", 6, FontStyle.Bold);
            int x = e.MarginBounds.Left - 18;
            int y = 0;
            int idx = e.MarginBounds.Top - 15;
            float pos = 0;
            int additionalRows = 5;


            pos = idx + fnt.Height;

            // Header lines are stacked below idx. Title and date text use multiples of the bold
            // font's height, and the later lines use af.Height: version on row 3 and path on row
            // 4. After the path come one row per filter and then the items-tested text. With two
            // filters, the filters take rows 5 and 6 and the items-tested text takes row 7.
            if (m_nPageNumber == 1)
            {
                gfx.DrawString(m_strTitle, fnt, Brushes.Black, x, pos, stringFormat);
                x = e.MarginBounds.Left - 18;
                y = 0;
                idx = e.MarginBounds.Top - 15;
                pos = 0;

                pos = idx + (fnt.Height * 2);
                Font af = new Font("Arial", 6);
                gfx.DrawString(_mDatetime, af, Brushes.Black, x, pos, stringFormat);

                pos = idx + (af.Height * 3);
                gfx.DrawString(m_strVersion, af, Brushes.Black, x, pos, stringFormat);
                if (Filters.Count > 0)
                {
                    pos = idx + (af.Height * 4);
                    gfx.DrawString(m_searchPath, af, Brushes.Black, x, pos, stringFormat);
                    for (int i = 0; i < Filters.Count; i++)
                    {
                        pos = idx + (af.Height * additionalRows);
                        gfx.DrawString(Filters[i], af, Brushes.Black, x, pos, stringFormat);
                        additionalRows++;
                    }

                    pos = idx + (af.Height * additionalRows);
                    gfx.DrawString(m_itemsTested.ToString(), af, Brushes.Black, x, pos, stringFormat);
                }
                else
                {
                    pos = idx + (af.Height * 4);
                    gfx.DrawString(m_searchPath, af, Brushes.Black, x, pos, stringFormat);
                    int idxRow = 5;
                    // Subfolder text appears only in the no-filter layout and only when non-empty;
                    // without it the items-tested text moves up to row 5.
                    if (!string.IsNullOrEmpty(m_Includesubfolders))
                    {
                        pos = idx + (af.Height * idxRow);
                        gfx.DrawString(m_Includesubfolders, af, Brushes.Black, x, pos, stringFormat);
                        idxRow++;
                    }
                    pos = idx + (af.Height * idxRow);
                    gfx.DrawString(m_itemsTested.ToString(), af, Brushes.Black, x, pos, stringFormat);

                }
            } 


            stringFormat.LineAlignment = StringAlignment.Far;

            // Scaling is decided only on pages that begin at column 0, and it can only shrink. For
            // example, a list 1000 wide on a 650-wide area gives fScale 0.65.
            if( m_nStartCol == 0 && m_bFitToPage && m_fListWidth > pageHeaderBounds.Width )
                fScale = pageHeaderBounds.Width / m_fListWidth;

            // Bounds are divided by the scale so that after ScaleTransform they cover the same
            // physical area. With fScale 0.65, a width of 650 becomes 1000 scaled units.
            marginBounds = new RectangleF( marginBounds.X / fScale,
                marginBounds.Y / fScale, marginBounds.Width / fScale,
                marginBounds.Height / fScale );

            pageHeaderBounds = new RectangleF( pageHeaderBounds.X / fScale,
                    pageHeaderBounds.Y / fScale, pageHeaderBounds.Width / fScale,
                    pageHeaderBounds.Height / fScale );

            gfx.ScaleTransform( fScale, fScale );
            // From here on, one unit is a hundredth of an inch, the same unit as m_arColsWidth and
            // the converted row heights.
            gfx.PageUnit = GraphicsUnit.Inch;
            gfx.PageScale = .01f;

           		
		    // Print the header row
            nNextCol = 0;
            // On the first page the table starts above pageHeaderBounds.Top. It moves 85 units up
            // without filters, or 95 minus 15 per filter with them, e.g. 65 with two filters. On
            // later pages rowY stays 0.
            if( m_nPageNumber == 1 )
            {
                if (Filters.Count > 0)
                    rowY = pageHeaderBounds.Top - (95 - Filters.Count * 15);
                else
                    rowY = pageHeaderBounds.Top - 85;
        	    
            }

            if( m_nPageNumber == 1 )
            {
                Font fontHdr = new Font( this.Font, FontStyle.Bold );
                // The header row height is thirteen bold line heights. Titles are drawn 75 units
                // below rowY and centred vertically within that height.
                fHeight = fontHdr.GetHeight( gfx ) * 13;
                colX = pageHeaderBounds.Left;


                for( int i = m_nStartCol; i < Columns.Count; i++ )
                {
                    ColumnHeader col = Columns[i];
                    fColWidth = m_arColsWidth[i];

                    // The fit test uses the measured column width; the width actually used is
                    // adjusted afterwards.
                    if( colX + fColWidth <= pageHeaderBounds.Right )
                    {
                        // Print the column's header
                        StringFormat stringFormat1 = new StringFormat();
                        if (col.TextAlign == HorizontalAlignment.Left)
                            stringFormat1.Alignment = StringAlignment.Near;
                        else if (col.TextAlign == HorizontalAlignment.Center)
                            stringFormat1.Alignment = StringAlignment.Center;
                        else
                            stringFormat1.Alignment = StringAlignment.Far;

                        stringFormat1.LineAlignment = StringAlignment.Center;
                        stringFormat1.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                        stringFormat1.Trimming = StringTrimming.EllipsisCharacter;

                        float locRowY = 0;
                        
                        locRowY = rowY + 75f;

                        // Column 0 is drawn at half its width and column 3 at one and a half times
                        // its width, e.g. 80 becomes 40 and 120. The data rows apply the same
                        // changes, so cells line up under their titles.
                        if (i == 0) //Sl. No
                            fColWidth = fColWidth / 2;
                        else if (i == 3) //Size
                        {
                            fColWidth = fColWidth + fColWidth / 2;
                        }

                        RectangleF textRect = new RectangleF(colX, locRowY,
                                                             fColWidth - 1 - 2 * xPad,
                                                             fHeight);

                        gfx.DrawString(col.Text, fontHdr, Brushes.Black, textRect, stringFormat1);
                        colX += fColWidth;
                    }
                    else
                    {
                        //
                        // Put as many columns into one page as we can,
                        // save the next page printing position
                        //
                        if( i == m_nStartCol )
                            nc0 = true;

                        // nc0, set just above when not even this page's first column fits, later
                        // keeps the job from continuing with further rows.
                        nNextCol = i;
                        break;
                    }
                }
            }

            // On later pages fHeight is still 0 here, so rows start directly at rowY.
            rowY += fHeight;

            int nRow = 0;
            nRow = m_nStartRow;
            bool bPageFull = false;

            while( !bPageFull && nRow < itemsCount )
            {
                ListViewItem li = GetItem( nRow );
                // Converts the on-screen item height to hundredths of an inch and adds 5. For
                // example, 17 pixels at 96 DPI gives about 22.7.
                fHeight = li.Bounds.Height / m_fDpi * 100 + 5;

                // A row that does not fit ends the page, and nRow stays on it so that it becomes
                // the next page's first row.
                if (rowY + fHeight > pageHeaderBounds.Bottom)
                {
                    bPageFull = true;
                }
                else
                {
                    colX = pageHeaderBounds.Left;
                    for( int i = m_nStartCol; i < Columns.Count; i++)
                    {
                        ColumnHeader col = Columns[i];
                        fColWidth = m_arColsWidth[i];

                        if( colX + fColWidth <= pageHeaderBounds.Right )
                        {
                            StringFormat stringFormat2 = new StringFormat();
                            // Print the cell
                            if (col.TextAlign == HorizontalAlignment.Left)
                                stringFormat2.Alignment = StringAlignment.Near;
                            else if (col.TextAlign == HorizontalAlignment.Center)
                                stringFormat2.Alignment = StringAlignment.Center;
                            else
                                stringFormat2.Alignment = StringAlignment.Far;

                            stringFormat2.LineAlignment = StringAlignment.Far;
                            stringFormat2.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
                            stringFormat2.Trimming = StringTrimming.EllipsisCharacter;

                            String drawStr = String.Empty;
                            Font whichFont = new Font("Arial", 6);
                            int nSubCount = 0;

                            nSubCount = li.SubItems.Count;

                            if (i == 0) //Sl. No
                                fColWidth = fColWidth / 2;
                            else if (i == 3) //Size
                            {
                                fColWidth = fColWidth + fColWidth/2;
                            }

                            RectangleF textRect = new RectangleF(colX + xPad, rowY,
                                                                 fColWidth - 1 - 2 * xPad,
                                                                 fHeight);


                            // Only columns 0 to 3 get text, and column 0 shows the serial number
                            // formatted with the current culture. A row with no more subitems than
                            // the column index stops drawing its cells there. Columns after 3 draw
                            // an empty string.
                            if (i <= 3)
                            {
                                if (nSubCount == i)
                                    break;
                                drawStr = (i == 0)
                                              ? iCounter.ToString(Thread.CurrentThread.CurrentCulture)
                                              : li.SubItems[i].Text;
                                whichFont = (i == 0) ? li.Font : li.SubItems[i].Font;
                            }


                            gfx.DrawString(drawStr, whichFont, Brushes.Black, textRect, stringFormat2);
                            colX += fColWidth;
                        }
                        else
                        {
                            //
                            // Put as many columns into one page as we can,
                            // save the next page printing position
                            //
                            nNextCol = i;
                            break;
                        }
                    }
                    rowY += fHeight;
                    // Increment the row
                    nRow++;
                }
                // Runs on every pass, including the one that finds the page full, and stops at
                // itemsCount. The correction after the page undoes the extra step.
                if (iCounter < itemsCount)
                    iCounter++;
            }

            
            

            if( nNextCol == 0 )
            {
                // If we didn't advance through columns (m_arColsWidth are 
                // all smaller then pageHeaderBounds.Width) then set the printing
                // mark at the beginning
                m_nStartRow = nRow;
            }
            // When nNextCol is nonzero, m_nStartRow was left unchanged above, so the same rows are
            // printed for the remaining columns.
            m_nStartCol = nNextCol;
            m_nPageNumber++;

            // Another page follows if columns remain, or if rows remain and the page's first
            // column fitted.
            e.HasMorePages = ( ( !nc0 && m_nStartRow > 0 && m_nStartRow < itemsCount ) ||
                m_nStartCol > 0 );

            if( !e.HasMorePages ) // End of printing
            {
                // Resets the state so the next preview or print starts at page 1, row 0.
                m_nPageNumber = 1;
                m_nStartRow = 0;
                m_nStartCol = 0;


            }
            else
            {
                // Worked case: rows numbered 1 to 10 fit and the eleventh does not. iCounter
                // reaches 12 and drops back to 11 for the next page. When columns spill, the saved
                // start number is restored so the repeated rows keep their numbers.
                iCounter = ( nNextCol == 0 ) ? iCounter - 1 : nStartCounter;
            }
            // Because of this clear, filters appear only in the first job after they are set.
            Filters.Clear();
            brHeader.Dispose();
        }
        #endregion

        #region Helper methods

        private int GetItemsCount()
        {
            // Both helpers pick between all items and the selected items with the same flag, so
            // counts and indices agree.
            if( !m_bPrintSel )
                return Items.Count;
            else
                return SelectedItems.Count;
        }

        private ListViewItem GetItem( int index )
        {
            if( !m_bPrintSel )
                return Items[index];
            else
                return SelectedItems[index];
        }

        private void PreparePrint()
        {
            m_fListWidth = 0;
            m_arColsWidth = new float[Columns.Count];

            // DPI is taken from the control's screen graphics because ColumnHeader widths are in
            // screen pixels.
            Graphics gfx = CreateGraphics();
            m_fDpi = gfx.DpiX;
            gfx.Dispose();

            for( int i=0; i<Columns.Count; i++ )
            {
                ColumnHeader col = Columns[i];
                // Converts the pixel width to hundredths of an inch and adds one. For example, 100
                // pixels at 96 DPI gives about 105.2.
                float   fColWidth = ( col.Width / m_fDpi * 100 + 1 );
                m_fListWidth += fColWidth;
                m_arColsWidth[i] = fColWidth;
            }
            m_fListWidth += 1;
        }
        #endregion
    }
}
