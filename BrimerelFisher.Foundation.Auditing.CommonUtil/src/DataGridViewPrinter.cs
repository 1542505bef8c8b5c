using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BrimerelFisher.Foundation.Auditing.CommonUtil
{
    /// <summary>
    /// Prints the records behind a DataGridView: a heading on the first page, the grid's visible
    /// columns under their header texts, and every one of the query's records, which it fetches
    /// from the database block by block through the caller's delegate.
    /// </summary>
    public class DataGridViewPrinter
    {
        /// <summary>
        /// Returns up to numberOfRecords records of the query, starting at the 0-based startIndex.
        /// </summary>
        public delegate DataTable delegateToRetrieveRecordsFromDatabase(int startIndex, int numberOfRecords);

        private const int BlockSize = 500;

        private readonly delegateToRetrieveRecordsFromDatabase retrieveRecords;
        private readonly int totalNumberOfRecords;
        private readonly DataTable sampleTable;
        private readonly DataGridView dataGridView;
        private readonly bool centerOnPage;
        private readonly bool printHeading;
        private readonly Color headingColor;

        private PrintDocument document;
        private string[] headingLines = new string[0];
        private Font printFont;
        private List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
        private float[] columnWidths;
        private DataTable block;
        private int blockStart;
        private int recordsPrinted;
        private int pageNumber;
        private int firstPageRows;

        /// <param name="methodToRetrieveRecords">Fetches the records to print.</param>
        /// <param name="totalNumberOfRecords">The number of records the query has.</param>
        /// <param name="dataTable">Records of the query, used to size the columns.</param>
        /// <param name="dataGridView">The grid whose visible columns are printed.</param>
        /// <param name="centerOnPage">Centers the heading and the table on the page.</param>
        /// <param name="printHeading">Prints the heading on the first page.</param>
        /// <param name="headingColor">The colour of the heading.</param>
        public DataGridViewPrinter(delegateToRetrieveRecordsFromDatabase methodToRetrieveRecords, int totalNumberOfRecords,
            DataTable dataTable, DataGridView dataGridView, bool centerOnPage, bool printHeading, Color headingColor)
        {
            this.retrieveRecords = methodToRetrieveRecords;
            this.totalNumberOfRecords = totalNumberOfRecords;
            this.sampleTable = dataTable;
            this.dataGridView = dataGridView;
            this.centerOnPage = centerOnPage;
            this.printHeading = printHeading;
            this.headingColor = headingColor;
        }

        /// <summary>
        /// The number of records a page without the heading holds (known once a page is drawn).
        /// </summary>
        public int RowsPerPage { get; private set; }

        /// <summary>
        /// Starts a print: the document's orientation, the heading (its parts separated by commas
        /// not followed by a space) and the font.
        /// </summary>
        public void PrepareForPrintingToStart(PrintDocument printDocument, string heading, bool landscape, Font font)
        {
            document = printDocument;
            document.DefaultPageSettings.Landscape = landscape;
            headingLines = Regex.Split(heading ?? string.Empty, ",(?=\\S)");
            printFont = font;
            columns = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in dataGridView.Columns)
            {
                if (column.Visible)
                {
                    columns.Add(column);
                }
            }
            columns.Sort((a, b) => a.DisplayIndex.CompareTo(b.DisplayIndex));
            columnWidths = null;
            block = null;
            blockStart = 0;
            recordsPrinted = 0;
            pageNumber = 0;
            firstPageRows = 0;
            RowsPerPage = 0;
        }

        /// <summary>
        /// Draws the next page; true while records are left for another page.
        /// </summary>
        public bool DrawDataGridView(Graphics g)
        {
            PageSettings settings = document.DefaultPageSettings;
            Rectangle bounds = PageBounds(settings);
            float left = bounds.Left + settings.Margins.Left;
            float top = bounds.Top + settings.Margins.Top;
            float width = bounds.Width - settings.Margins.Left - settings.Margins.Right;
            float bottom = bounds.Bottom - settings.Margins.Bottom;
            float lineHeight = printFont.GetHeight(g) + 4;
            float y = top;
            pageNumber++;

            if (pageNumber == 1 && printHeading)
            {
                using (Font titleFont = new Font(printFont.FontFamily, printFont.Size + 4, FontStyle.Bold))
                using (Brush brush = new SolidBrush(headingColor))
                {
                    for (int i = 0; i < headingLines.Length; i++)
                    {
                        Font font = i == 0 ? titleFont : printFont;
                        SizeF size = g.MeasureString(headingLines[i].Trim(), font, (int)width);
                        float x = centerOnPage ? left + (width - size.Width) / 2 : left;
                        g.DrawString(headingLines[i].Trim(), font, brush, x, y);
                        y += size.Height + 2;
                    }
                }
                y += lineHeight / 2;
            }

            if (columnWidths == null)
            {
                MeasureColumns(g, width);
            }
            float tableWidth = 0;
            foreach (float columnWidth in columnWidths)
            {
                tableWidth += columnWidth;
            }
            float tableLeft = centerOnPage ? left + (width - tableWidth) / 2 : left;

            string[] headers = new string[columns.Count];
            for (int i = 0; i < columns.Count; i++)
            {
                headers[i] = columns[i].HeaderText;
            }
            using (Font headerFont = new Font(printFont, FontStyle.Bold))
            {
                DrawRow(g, headers, headerFont, tableLeft, y, lineHeight, Brushes.LightGray);
            }
            y += lineHeight;

            // One line stays free at the bottom for the footer.
            int rows = Math.Max(1, (int)((bottom - lineHeight - y) / lineHeight));
            if (pageNumber == 1)
            {
                firstPageRows = rows;
                RowsPerPage = Math.Max(1, (int)((bottom - top - 2 * lineHeight) / lineHeight));
            }
            for (int i = 0; i < rows && recordsPrinted < totalNumberOfRecords; i++)
            {
                DataRow row = NextRow();
                if (row == null)
                {
                    recordsPrinted = totalNumberOfRecords;
                    break;
                }
                string[] values = new string[columns.Count];
                for (int c = 0; c < columns.Count; c++)
                {
                    values[c] = CellText(row, columns[c]);
                }
                DrawRow(g, values, printFont, tableLeft, y, lineHeight, null);
                y += lineHeight;
                recordsPrinted++;
            }
            return recordsPrinted < totalNumberOfRecords;
        }

        /// <summary>
        /// Draws "Page n of m" at the bottom of the page.
        /// </summary>
        public void DrawFooter(PrintPageEventArgs e, int rowsPerPage)
        {
            int pages = 1;
            if (totalNumberOfRecords > firstPageRows && rowsPerPage > 0)
            {
                pages += (totalNumberOfRecords - firstPageRows + rowsPerPage - 1) / rowsPerPage;
            }
            string footer = string.Format(CultureInfo.CurrentCulture, "Page {0} of {1}", pageNumber, pages);
            Rectangle bounds = PageBounds(e.PageSettings);
            SizeF size = e.Graphics.MeasureString(footer, printFont);
            float y = bounds.Bottom - e.PageSettings.Margins.Bottom - size.Height;
            e.Graphics.DrawString(footer, printFont, Brushes.Black, bounds.Left + (bounds.Width - size.Width) / 2, y);
        }

        /// <summary>
        /// The paper, turned for landscape, in hundredths of an inch.
        /// </summary>
        private static Rectangle PageBounds(PageSettings settings)
        {
            PaperSize paper = settings.PaperSize;
            return settings.Landscape ? new Rectangle(0, 0, paper.Height, paper.Width) : new Rectangle(0, 0, paper.Width, paper.Height);
        }

        private DataRow NextRow()
        {
            if (block == null || recordsPrinted - blockStart >= block.Rows.Count)
            {
                blockStart = recordsPrinted;
                block = retrieveRecords(recordsPrinted, BlockSize);
                if (block == null || block.Rows.Count == 0)
                {
                    return null;
                }
            }
            return block.Rows[recordsPrinted - blockStart];
        }

        private static string CellText(DataRow row, DataGridViewColumn column)
        {
            string name = column.DataPropertyName;
            if (string.IsNullOrEmpty(name) || !row.Table.Columns.Contains(name))
            {
                return string.Empty;
            }
            object value = row[name];
            string format = column.DefaultCellStyle.Format;
            if (value is IFormattable && !string.IsNullOrEmpty(format))
            {
                return ((IFormattable)value).ToString(format, CultureInfo.CurrentCulture);
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Each column as wide as its header or its widest value in the sample records, all
        /// narrowed alike when they are wider than the page.
        /// </summary>
        private void MeasureColumns(Graphics g, float pageWidth)
        {
            columnWidths = new float[columns.Count];
            float total = 0;
            using (Font headerFont = new Font(printFont, FontStyle.Bold))
            {
                for (int c = 0; c < columns.Count; c++)
                {
                    float widest = g.MeasureString(columns[c].HeaderText, headerFont).Width;
                    for (int r = 0; sampleTable != null && r < sampleTable.Rows.Count && r < 100; r++)
                    {
                        widest = Math.Max(widest, g.MeasureString(CellText(sampleTable.Rows[r], columns[c]), printFont).Width);
                    }
                    columnWidths[c] = widest + 8;
                    total += columnWidths[c];
                }
            }
            if (total > pageWidth)
            {
                for (int c = 0; c < columnWidths.Length; c++)
                {
                    columnWidths[c] *= pageWidth / total;
                }
            }
        }

        private void DrawRow(Graphics g, string[] texts, Font font, float x, float y, float height, Brush background)
        {
            for (int c = 0; c < texts.Length; c++)
            {
                RectangleF cell = new RectangleF(x, y, columnWidths[c], height);
                if (background != null)
                {
                    g.FillRectangle(background, cell);
                }
                g.DrawRectangle(Pens.Black, cell.X, cell.Y, cell.Width, cell.Height);
                // Text is drawn at a point (Mono's printing drops text laid out in a rectangle),
                // cut to the cell's width.
                string text = texts[c] ?? string.Empty;
                while (text.Length > 0 && g.MeasureString(text, font).Width > cell.Width - 2)
                {
                    text = text.Substring(0, text.Length - 1);
                }
                g.DrawString(text, font, Brushes.Black, cell.X + 1, cell.Y + 2);
                x += columnWidths[c];
            }
        }
    }
}
