/*
 * Exports a DataTable to a file the user picks, either as an HTML table saved under an .xls name
 * or as a PDF. Both paths show an info box and stop when the table is null or has no rows. Both
 * stop silently if the save dialog is cancelled. The PDF path prints through the Microsoft Print
 * to PDF printer with print-to-file on. A nested PdfTablePrinter draws a landscape table page by
 * page, keeping the next row index and the column widths between PrintPage calls so rows carry on
 * across pages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace RentRoomVs2026_01
{
    public static class DataExportService
    {
        public static void ExportToExcel(IWin32Window owner, DataTable dataTable, string reportTitle)
        {
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                MessageBox.Show(owner, "ไม่มีข้อมูลสำหรับส่งออก", reportTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (SaveFileDialog save = new SaveFileDialog())
            {
                // The file content is HTML table markup, not a binary workbook; only the file name
                // says .xls.
                save.Filter = "Excel 97-2003 (*.xls)|*.xls";
                save.FileName = BuildDefaultFileName(reportTitle, "xls");

                if (save.ShowDialog(owner) != DialogResult.OK)
                {
                    return;
                }

                StringBuilder builder = new StringBuilder();
                // The UTF-8 meta tag, together with the byte order mark written at save time, lets
                // Thai text in titles and cells decode correctly.
                builder.AppendLine("<html><head><meta charset=\"utf-8\" /></head><body>");
                builder.AppendLine("<h2>" + EscapeHtml(reportTitle) + "</h2>");
                builder.AppendLine("<div>วันที่ส่งออก: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + "</div>");
                builder.AppendLine("<table border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
                builder.AppendLine("<tr style=\"background-color:#1f4e79;color:white;font-weight:bold;\">");

                foreach (DataColumn column in dataTable.Columns)
                {
                    builder.AppendLine("<th>" + EscapeHtml(column.ColumnName) + "</th>");
                }

                builder.AppendLine("</tr>");

                foreach (DataRow row in dataTable.Rows)
                {
                    builder.AppendLine("<tr>");
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        // DBNull becomes an empty cell; other values go through Convert.ToString
                        // with the current culture, so numbers and dates follow the machine's
                        // format.
                        string value = Convert.ToString(row[column] == DBNull.Value ? string.Empty : row[column]);
                        builder.AppendLine("<td>" + EscapeHtml(value) + "</td>");
                    }
                    builder.AppendLine("</tr>");
                }

                builder.AppendLine("</table></body></html>");

                // UTF8Encoding(true) writes a byte order mark at the start of the file.
                File.WriteAllText(save.FileName, builder.ToString(), new UTF8Encoding(true));
                MessageBox.Show(owner, "ส่งออก Excel สำเร็จ", reportTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        public static void ExportToPdf(IWin32Window owner, DataTable dataTable, string reportTitle)
        {
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                MessageBox.Show(owner, "ไม่มีข้อมูลสำหรับส่งออก", reportTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Only this exact printer name, compared ignoring case, is accepted; no other PDF
            // printer is looked for.
            string printerName = PrinterSettings.InstalledPrinters
                .Cast<string>()
                .FirstOrDefault(name => string.Equals(name, "Microsoft Print to PDF", StringComparison.OrdinalIgnoreCase));

            if (string.IsNullOrWhiteSpace(printerName))
            {
                MessageBox.Show(owner, "ไม่พบเครื่องพิมพ์ Microsoft Print to PDF ในเครื่องนี้" , reportTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using (SaveFileDialog save = new SaveFileDialog())
            {
                save.Filter = "PDF (*.pdf)|*.pdf";
                save.FileName = BuildDefaultFileName(reportTitle, "pdf");

                if (save.ShowDialog(owner) != DialogResult.OK)
                {
                    return;
                }

                // Disposing the printer releases its three fonts. An exception from Print passes
                // up to the caller and skips the success box.
                using (PdfTablePrinter printer = new PdfTablePrinter(dataTable, reportTitle, save.FileName, printerName))
                    printer.Print();
                MessageBox.Show(owner, "ส่งออก PDF สำเร็จ", reportTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static string BuildDefaultFileName(string title, string extension)
        {
            // Invalid file-name characters are removed by splitting on them and joining the pieces
            // with underscores, then spaces become underscores too. For example, "Rent report:
            // May" gives "Rent_report__May", which is followed by _yyyyMMdd_HHmmss and the
            // extension.
            string safeTitle = string.Join("_", title.Split(Path.GetInvalidFileNameChars())).Replace(' ', '_');
            return safeTitle + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "." + extension;
        }

        private static string EscapeHtml(string value)
        {
            // The ampersand is replaced first, so the entities added by the later replacements are
            // not escaped a second time. Environment.NewLine sequences become <br/>, so multi-line
            // values stay inside one cell.
            return (value ?? string.Empty)
                .Replace("&", "&amp;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;")
                .Replace("\"", "&quot;")
                .Replace("'", "&#39;")
                .Replace(Environment.NewLine, "<br/>");
        }

        /// <summary>
        /// Draws the table through a PrintDocument bound to a named printer, writing to the given
        /// file path instead of paper. It owns its three fonts, which Dispose releases.
        /// </summary>
        private sealed class PdfTablePrinter : IDisposable
        {
            private readonly DataTable _dataTable;
            private readonly string _title;
            private readonly string _outputPath;
            private readonly string _printerName;
            /// <summary>
            /// Index of the next row to draw. It survives between PrintPage calls, so each page
            /// continues where the previous one stopped.
            /// </summary>
            private int _currentRowIndex;
            /// <summary>
            /// One width per column, in page units. Filled on the first page and reused on every
            /// later page, so columns line up across pages.
            /// </summary>
            private List<int> _columnWidths;
            /// <summary>
            /// These fonts are disposed with the printer.
            /// </summary>
            private readonly Font _titleFont = new Font("Segoe UI", 14f, FontStyle.Bold);
            private readonly Font _headerFont = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            private readonly Font _bodyFont = new Font("Segoe UI", 8f, FontStyle.Regular);

            public PdfTablePrinter(DataTable dataTable, string title, string outputPath, string printerName)
            {
                _dataTable = dataTable;
                _title = title;
                _outputPath = outputPath;
                _printerName = printerName;
            }

            public void Dispose()
            {
                _titleFont.Dispose();
                _headerFont.Dispose();
                _bodyFont.Dispose();
            }

            public void Print()
            {
                using (PrintDocument document = new PrintDocument())
                {
                    document.DocumentName = _title;
                    document.DefaultPageSettings.Landscape = true;
                    document.PrinterSettings.PrinterName = _printerName;
                    document.PrinterSettings.PrintToFile = true;
                    document.PrinterSettings.PrintFileName = _outputPath;
                    // StandardPrintController prints without the progress dialog that the default
                    // controller shows.
                    document.PrintController = new StandardPrintController();
                    // BeginPrint runs once before the first page and resets the row index and the
                    // widths.
                    document.BeginPrint += PrintDocument_BeginPrint;
                    document.PrintPage += PrintDocument_PrintPage;
                    document.Print();
                }
            }

            private void PrintDocument_BeginPrint(object sender, PrintEventArgs e)
            {
                _currentRowIndex = 0;
                _columnWidths = new List<int>();
            }

            private void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
            {
                Rectangle bounds = e.MarginBounds;
                Graphics graphics = e.Graphics;
                // Every page repeats the title, the export time and the header row before its data
                // rows.
                int y = bounds.Top;

                graphics.DrawString(_title, _titleFont, Brushes.Black, bounds.Left, y);
                // Vertical steps are fixed in hundredths of an inch, the unit PrintPage uses: 28
                // below the title, 24 below the date, and 24 per row whatever the font height.
                y += 28;
                graphics.DrawString("วันที่ส่งออก: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm"), _bodyFont, Brushes.Black, bounds.Left, y);
                y += 24;

                EnsureColumnWidths(graphics, bounds.Width);
                int rowHeight = 24;
                DrawHeader(graphics, bounds.Left, y, rowHeight);
                y += rowHeight;

                while (_currentRowIndex < _dataTable.Rows.Count)
                {
                    // A row that would cross the bottom margin is left for the next page. Setting
                    // HasMorePages makes PrintPage run again with _currentRowIndex unchanged.
                    if (y + rowHeight > bounds.Bottom)
                    {
                        e.HasMorePages = true;
                        return;
                    }

                    DrawRow(graphics, _dataTable.Rows[_currentRowIndex], bounds.Left, y, rowHeight);
                    y += rowHeight;
                    _currentRowIndex++;
                }

                e.HasMorePages = false;
            }

            private void EnsureColumnWidths(Graphics graphics, int availableWidth)
            {
                // Widths are measured once per print; BeginPrint empties the list so a new print
                // measures again.
                if (_columnWidths.Count > 0)
                {
                    return;
                }

                int columnCount = _dataTable.Columns.Count;
                // The page width, less 2 per column, is shared evenly, with a floor of 300 on the
                // total; Math.Max(columnCount, 1) avoids dividing by zero when there are no
                // columns. Example: 1000 wide with 5 columns gives (1000 - 10) / 5 = 198, which
                // the cap then cuts to 180, for a total of 900 that fits.
                int fallbackWidth = Math.Max(availableWidth - (columnCount * 2), 300) / Math.Max(columnCount, 1);

                foreach (DataColumn column in _dataTable.Columns)
                {
                    // Takes the larger of the even share and the header text width plus 16 of
                    // padding, so the header width only matters when it exceeds the share.
                    int measured = Math.Max(fallbackWidth, (int)graphics.MeasureString(column.ColumnName, _headerFont).Width + 16);
                    // Each column is capped at 180.
                    measured = Math.Min(measured, 180);
                    _columnWidths.Add(measured);
                }

                // Columns widened for their headers are scaled back together when they would run
                // past the page, so the rightmost ones are not cut off.
                int totalWidth = _columnWidths.Sum();
                // Example: widths totalling 1200 on a page 1000 wide are each multiplied by 1000
                // and then divided by 1200, so a width of 150 becomes 125. Multiplying before the
                // integer division keeps precision, though the total can land a few units under
                // the page width.
                if (totalWidth > availableWidth)
                {
                    for (int index = 0; index < _columnWidths.Count; index++)
                        _columnWidths[index] = _columnWidths[index] * availableWidth / totalWidth;
                }
            }

            private void DrawHeader(Graphics graphics, int left, int top, int rowHeight)
            {
                int x = left;
                for (int index = 0; index < _dataTable.Columns.Count; index++)
                {
                    // The x position advances by each column's width, so header and body cells
                    // share the same left edges.
                    Rectangle cellRect = new Rectangle(x, top, _columnWidths[index], rowHeight);
                    graphics.FillRectangle(Brushes.Gainsboro, cellRect);
                    graphics.DrawRectangle(Pens.DimGray, cellRect);
                    DrawText(graphics, _dataTable.Columns[index].ColumnName, _headerFont, cellRect);
                    x += _columnWidths[index];
                }
            }

            private void DrawRow(Graphics graphics, DataRow row, int left, int top, int rowHeight)
            {
                int x = left;
                for (int index = 0; index < _dataTable.Columns.Count; index++)
                {
                    Rectangle cellRect = new Rectangle(x, top, _columnWidths[index], rowHeight);
                    graphics.DrawRectangle(Pens.LightGray, cellRect);
                    // Columns are read by position in the same order as the header; DBNull prints
                    // as empty text.
                    string value = Convert.ToString(row[index] == DBNull.Value ? string.Empty : row[index]);
                    DrawText(graphics, value, _bodyFont, cellRect);
                    x += _columnWidths[index];
                }
            }

            private void DrawText(Graphics graphics, string text, Font font, Rectangle bounds)
            {
                // A 4-unit inset on every side keeps text off the cell border. Text that does not
                // fit is cut with an ellipsis, and vertical centring fits the line inside the
                // 24-high row.
                RectangleF layoutRect = new RectangleF(bounds.Left + 4, bounds.Top + 4, bounds.Width - 8, bounds.Height - 8);
                using (StringFormat format = new StringFormat())
                {
                    format.Alignment = StringAlignment.Near;
                    format.LineAlignment = StringAlignment.Center;
                    format.Trimming = StringTrimming.EllipsisCharacter;
                    graphics.DrawString(text ?? string.Empty, font, Brushes.Black, layoutRect, format);
                }
            }
        }
    }
}
