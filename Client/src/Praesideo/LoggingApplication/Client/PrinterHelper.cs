using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Data;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
    /// <summary>
    /// Helper class for doing various things to the printer
    /// </summary>
    internal class PrinterHelper
    {
        private float yPosition;
        private Graphics graphics;
        private float topMargin;
        private float initialYOffset;
        private RectangleF visibleClipBounds;

        /// <summary>
        /// Constructor
        /// Initialization
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="topMargin"></param>
        /// <param name="initialYOffset"></param>
        /// <param name="pageBounds">The page, in 1/100 inch</param>
        public PrinterHelper(Graphics graphics, float topMargin, float initialYOffset, Rectangle pageBounds)
        {
            this.graphics = graphics;
            this.visibleClipBounds = graphics.VisibleClipBounds;
            if (this.visibleClipBounds.IsEmpty)
            {
                // Mono's printer Graphics has no visible clip bounds and draws in points whatever its
                // PageUnit; set to points, it also clips text in them. The whole page is printable.
                graphics.PageUnit = GraphicsUnit.Point;
                this.visibleClipBounds = new RectangleF(0, 0, pageBounds.Width * 0.72F, pageBounds.Height * 0.72F);
            }
            // Drawing starts below the top margin, measured from the top of the printable area.
            this.yPosition = this.visibleClipBounds.Top + topMargin;
            this.topMargin = topMargin;
            this.initialYOffset = initialYOffset;
        }

        /// <summary>
        /// Increment the yPosition pointer by the speciifed amount
        /// </summary>
        /// <param name="increment"></param>
        public void IncrementYPosition(float increment)
        {
            this.yPosition += increment;
        }

        /// <summary>
        /// Returns the current yPosition
        /// </summary>
        public float YPosition { get { return this.yPosition; } }

        /// <summary>
        /// Draws a string to the printer at the current yPosition
        /// Increments the yPosition by the height of the printed string
        /// If the string does not fit at the current position it will be wrapped
        /// to the next page.
        /// </summary>
        /// <param name="text">Text string to print</param>
        /// <param name="font">Font to print the string in</param>
        /// <param name="fieldNumber">Page field number for setting the x position</param>
        /// <param name="fieldWidths">Array of page field widths</param>
        /// <param name="wrapping">Whether to wordwrap the text if it does not fit in the available space</param>
        /// <returns>The size of the printed string</returns>
        public SizeF DrawStringToPrinter(
            string text, Font font, int fieldNumber, float[] fieldWidths, bool wrapping)
        {
            return DrawStringToPrinterInternal(text, font, fieldNumber, fieldWidths, true, false, wrapping);
        }
        /// <summary>
        /// Draws the page numner to the printer
        /// </summary>
        /// <param name="pageNumber">The page number to print</param>
        /// <param name="font">DataGrid header font</param>
        public void PrintPageNumber(int pageNumber, Font font)
        {
            float width = this.visibleClipBounds.Width;
            // Example: page 3 prints as "-3-".
            string sNumber = string.Format("-{0}-", pageNumber.ToString());
            SizeF size = this.graphics.MeasureString(sNumber, font);
            // Centred within the printable width, with x measured from the left of the graphics
            // origin.
            float x = (width - size.Width) / 2;
            // Placed just above the top margin, in the band that row drawing leaves free.
            float y = this.visibleClipBounds.Top + this.topMargin - size.Height;
            RectangleF layOutRectangle = new RectangleF(x, y, size.Width, size.Height);
            this.graphics.DrawString(sNumber, font, System.Drawing.Brushes.Black, layOutRectangle);
        }

        /// <summary>
        /// Draws an array of strings to the printer at the current yPosition.
        /// Increments the yPosition by the maximum height of the printed strings.
        /// Each string is printed at specific x positions (page columns)
        /// </summary>
        /// <param name="textArray">Text string to print</param>
        /// <param name="font">Font to print the string in</param>
        /// <param name="fieldWidths">Array of page field widths</param>
        /// <param name="wrapping">Whether to wordwrap the text if it does not fit in the available space</param>
        /// <returns>The size of the printed string</returns>
        public SizeF DrawStringArrayToPrinter(
            string[] textArray, Font font, float[] fieldWidths, bool wrapping)
        {
            SizeF maxSize = SizeF.Empty;
            // The count comes from fieldWidths, so textArray must have at least as many entries.
            for (int i = 0; i < fieldWidths.Length; i++)
			{
                // Single cells do not move the position; the row advances once by its tallest cell
                // so that cells line up.
                SizeF size = DrawStringToPrinterInternal(textArray[i], font, i, fieldWidths, false, false, wrapping);
                if (size.Height > maxSize.Height)
                {
                    maxSize.Height = size.Height;
                }
			}
            this.yPosition += maxSize.Height;
            return maxSize;
        }

        /// <summary>
        /// Draws a DataGrid to the printer.
        /// </summary>
        /// <param name="grid">The data grid to print</param>
        /// <param name="headerFont">Font to use for printing grid headers</param>
        /// <param name="dataFont">Font to use for printing grid data rows</param>
        /// <param name="tableStyle">The grid's tablestyle</param>
        /// <param name="pageNumber">Page number to print</param>
        /// <param name="printRange">Whether to print the printRows or the selected rows only</param>
        public void DrawGridToPrinter(DataGrid grid, Font headerFont, Font dataFont, 
            DataGridTableStyle tableStyle, int pageNumber, PrintRange printRange)
        {
            // The first page records where the grid starts (below any text printed earlier), so
            // later page-break measurements begin from the same offset.
            if (pageNumber == 1)
            {
                this.initialYOffset = this.yPosition;
            }

            // Pagination is recomputed from the first row on every page, so the cost grows with
            // the page number. It counts from the offset saved on page one, as
            // GetRowIndexAtStartOfPage does, not from the top margin of a later page.
            float yPositionOnPage = this.yPosition;
            this.yPosition = this.initialYOffset;
            int requiredPages = CalculateGridRequiredPages(grid, headerFont, dataFont, tableStyle, printRange);
            this.yPosition = yPositionOnPage;

            int nrColumns = tableStyle.GridColumnStyles.Count;
            float[] fieldWidths = GetRelativeFieldWidths(grid, tableStyle);
            
            /// Print the headers
                DataView dataView = (DataView)grid.DataSource;
                string[] headersText = new string[nrColumns];
                for (int i = 0; i < nrColumns; i++)
                {
                    headersText[i] = tableStyle.GridColumnStyles[i].HeaderText;
                }
                // Headers are repeated at the top of every page, unwrapped, so long headers are
                // clipped to their column.
                DrawStringArrayToPrinter(headersText, headerFont, fieldWidths, false);

            /// Get the row index range for the current page being printed
            int idxStartPage = GetRowIndexAtStartOfPage(
                grid, headerFont, dataFont, tableStyle, pageNumber, printRange);
            int idxEndPage;
            // Each page ends where the next one starts, by the same algorithm, so no row is
            // printed twice or skipped.
            if (pageNumber < requiredPages)
            {
                idxEndPage = GetRowIndexAtStartOfPage(
                    grid, headerFont, dataFont, tableStyle, pageNumber+1, printRange);
            }
            else
            {
                idxEndPage = dataView.Count;
            }

            for (int indexDataView = idxStartPage; indexDataView < idxEndPage; indexDataView++)
            {
                // In selection mode, unselected rows inside the range are skipped and do not use
                // page height.
                if (MustPrint(grid, indexDataView, printRange))
                {
                        {
                            DataRow dataRow = dataView[indexDataView].Row;
                            string[] values = GetRowValues(tableStyle, nrColumns, dataRow);
                            DrawStringArrayToPrinter(values, dataFont, fieldWidths, true);
                        }
                }
            }
        }

        /// <summary>
        /// Calculates the number pages required to print it
        /// </summary>
        /// <param name="grid">The data grid to print</param>
        /// <param name="headerFont">Font to use for printing grid headers</param>
        /// <param name="dataFont">Font to use for printing grid data rows</param>
        /// <param name="tableStyle">The grid's tablestyle</param>
        /// <param name="printRange">Whether to print the printRows or the selected rows only</param>
        /// <returns>The number of printer pages required to print the grid</returns>
        public int CalculateGridRequiredPages(DataGrid grid, Font headerFont, Font dataFont, 
            DataGridTableStyle tableStyle, PrintRange printRange)
        {
            // This starts from the current position, so it must be called before anything is drawn
            // on the page, or the count shifts.
            float height = this.yPosition;
            float[] fieldWidths = this.GetRelativeFieldWidths(grid, tableStyle);
            int nrColumns = tableStyle.GridColumnStyles.Count;
            SizeF maxSize;
            int i=0;
            int page = 1;
            DataView dataView = (DataView)grid.DataSource;
            bool firstPage = true;
            // A later page that holds no row yet; a row that does not fit on it is printed there,
            // cut off at the bottom, as no page would hold it.
            bool emptyPage = false;

            while(i < dataView.Count)
            {
                DataRow dataRow = dataView[i].Row;

                /// Print the headers on the first page
                if (firstPage)
                {
                    firstPage = false;
                    string[] headersText = new string[nrColumns];
                    for (int j=0; j< nrColumns; j++)
                    {
                        headersText[j] = tableStyle.GridColumnStyles[j].HeaderText;
                    }
                    // The header height is added at the start of every new page, matching the
                    // printing in DrawGridToPrinter.
                    maxSize = MeasureStringArrayOnPrinter(headersText, headerFont, fieldWidths, false);
                    height += maxSize.Height;
                }
            
            if (MustPrint(grid, i, printRange))
            {
                string[] values = GetRowValues(tableStyle, nrColumns, dataRow);
                maxSize = MeasureStringArrayOnPrinter(values, dataFont, fieldWidths, true);
                // The row is compared with the page height, not its bottom. A row that does not
                // fit is measured again on a fresh page without moving i.
                if (height + maxSize.Height > this.visibleClipBounds.Height && !emptyPage)
                {
                    firstPage = true;
                    emptyPage = true;
                    // A later page starts from the top margin, while page one started from the
                    // starting offset.
                    height = this.visibleClipBounds.Top + this.topMargin;
                    page++;
                }
                else
                {
                    height += maxSize.Height;
                    i++;
                    emptyPage = false;
                }
            }
            else
            {
                i++;
            }
            }
            return page;
        }

        /// <summary>
        /// Draws a string to the printer at the current yPosition
        /// Increments the yPosition by the height of the printed string depending on a parameter.
        /// If the string does not fit at the current position it will be wrapped
        /// to the next page.
        /// </summary>
        /// <param name="text">Text string to print</param>
        /// <param name="font">Font to print the string in</param>
        /// <param name="fieldNumber">Page field number for setting x position</param>
        /// <param name="fieldWidths">Array of page field widths</param>
        /// <param name="incrementYPos">Whether to increment the yPosition</param>
        /// <param name="measureOnly">Only measure, no print</param>
        /// <param name="wrapping">Whether to wordwrap the text if it does not fit in the available space</param>
        /// <returns>The size of the printed string</returns>
        private SizeF DrawStringToPrinterInternal(
            string text, Font font, int fieldNumber, float[] fieldWidths, 
            bool incrementYPos, bool measureOnly, bool wrapping)
        {
            float pageWidth = this.visibleClipBounds.Width;
            // fieldWidths holds fractions of the page. Example: 0.25 on an 800-unit-wide page
            // gives a 200-unit column.
            float fieldWidth = pageWidth * fieldWidths[fieldNumber];
            SizeF stringSize = new SizeF(0,0);
            // A column with zero width is neither drawn nor measured and reports size 0,0.
            if (fieldWidth != 0)
            {
                float xPosition = 0;
                if (fieldNumber > 0)
                {
                    for (int i=0; i < fieldNumber; i++)
                    {
                        // The x position is the sum of the widths of the columns before this one.
                        xPosition += fieldWidths[i] * pageWidth;
                    }
                }
                // A height of zero lets MeasureString grow the height to fit the wrapped lines.
                SizeF layOutSize =new SizeF(fieldWidth, (float)0);
                if (wrapping)
                {
                    stringSize = this.graphics.MeasureString(text, font, layOutSize);
                }
                else
                {
                    using (StringFormat format = new StringFormat())
                    {
                        format.FormatFlags = StringFormatFlags.NoWrap;
                        stringSize = this.graphics.MeasureString(text, font, layOutSize, format);
                    }
                }
                // The drawing rectangle uses the measured size, so a NoWrap string wider than its
                // column is clipped to the measured width.
                RectangleF layOutRectangle = new RectangleF(xPosition, yPosition, stringSize.Width, stringSize.Height);
                if (!measureOnly)
                {
                    this.graphics.DrawString(text, font, System.Drawing.Brushes.Black, layOutRectangle);
                }
                if (incrementYPos)
                {
                    this.yPosition += stringSize.Height;
                }
            }
            return stringSize;
         }

        /// <summary>
        /// Measures a string on the printer without printing it
        /// </summary>
        /// <param name="text">Text string to print</param>
        /// <param name="font">Font to print the string in</param>
        /// <param name="fieldNumber">Page field number for setting x position</param>
        /// <param name="fieldWidths">Array of page field widths</param>
        /// <param name="wrapping">Whether to wordwrap the text if it does not fit in the available space</param>
        /// <returns>The size of the measured string</returns>
        private SizeF MeasureStringOnPrinter(
            string text, Font font, int fieldNumber, float[] fieldWidths, bool wrapping)
        {
            return DrawStringToPrinterInternal(text, font, fieldNumber, fieldWidths, false, true, wrapping);
        }

        /// <summary>
        /// Measures an array of strings on printer (for increment of y only)
        /// </summary>
        /// <param name="textArray">Text strings to measure</param>
        /// <param name="font">Font to print the string in</param>
        /// <param name="fieldWidths">Array of page field widths</param>
        /// <param name="wrapping">Whether to wordwrap the text if it does not fit in the available space</param>
        /// <returns>The size of the printed string</returns>
        private SizeF MeasureStringArrayOnPrinter(
            string[] textArray, Font font, float[] fieldWidths, bool wrapping)
        {
            SizeF maxSize = SizeF.Empty;
            for (int i = 0; i < fieldWidths.Length; i++)
			{
			    SizeF size = DrawStringToPrinterInternal(textArray[i], font, i, fieldWidths, false, true, wrapping);
                if (size.Height > maxSize.Height)
                {
                    maxSize.Height = size.Height;
                }
            }
            return maxSize;
       }

        /// <summary>
        /// Gets the calculated relative column width
        /// </summary>
        /// <param name="grid">The data grid to print</param>
        /// <param name="tableStyle">The grid's tablestyle</param>
        /// <returns>A float array of relative column widths</returns>
        private float[] GetRelativeFieldWidths(DataGrid grid, DataGridTableStyle tableStyle)
        {
            int nrColumns = tableStyle.GridColumnStyles.Count;
                /// Calculate the print column widths
            float[] fieldWidths = new float[nrColumns];
            float totalWidth = 0;
            for (int columnNumber = 0; columnNumber < nrColumns; columnNumber++)
            {
                fieldWidths[columnNumber] = tableStyle.GridColumnStyles[columnNumber].Width;
                totalWidth += fieldWidths[columnNumber];	
            }
            for (int columnNumber = 0; columnNumber < nrColumns; columnNumber++)
            {
                // Example: widths 100, 300 give 0.25, 0.75. If the total is 0, every fraction
                // becomes NaN.
                fieldWidths[columnNumber] = fieldWidths[columnNumber] / totalWidth;	
            }
            return fieldWidths;
        }

        /// <summary>
        /// Copies dataRow values to a string array.
        /// </summary>
        /// <param name="tableStyle">The grid's tablestyle</param>
        /// <param name="nrColumns">The number of columns</param>
        /// <param name="dataRow">The dataRow to copy from</param>
        /// <returns></returns>
        private string[] GetRowValues(DataGridTableStyle tableStyle, int nrColumns, DataRow dataRow)
        {
            string[] values = new string[nrColumns];
            for (int j = 0; j < nrColumns; j++)
            {
                DataGridColumnStyle columnStyle = tableStyle.GridColumnStyles[j];
                // DBNull prints as an empty cell instead of its text form.
                if (Convert.IsDBNull(dataRow[columnStyle.MappingName]))
                {
                    values[j] = "";
                }
                else
                {
                    values[j] = dataRow[columnStyle.MappingName].ToString();
                }
            }
            return values;
        }

        /// <summary>
        /// Determines the row index of the requested page
        /// Assumes page 1 is line 0 in the datagrid
        /// Subsequent pages are determined by pagination algorithm.
        /// </summary>
        private int GetRowIndexAtStartOfPage(DataGrid grid, Font headerFont, Font dataFont, 
            DataGridTableStyle tableStyle, int pageNumber, PrintRange printRange)
        {
            // This must start from the offset saved on page one, not the current position, to
            // match the breaks counted during printing.
            float height = initialYOffset;
            int indexDataView;
            if (pageNumber == 1)
            {
                // Page one always starts at row 0, even when that row is not selected.
                return 0;
            }
            float[] fieldWidths = this.GetRelativeFieldWidths(grid, tableStyle);
            int nrColumns = tableStyle.GridColumnStyles.Count;
            SizeF maxSize;
            indexDataView = 0;
            int page = 1;
            DataView dataView = (DataView)grid.DataSource;
            bool firstPage = true;
            // As in CalculateGridRequiredPages: a row that does not fit on an empty later page
            // stays on it.
            bool emptyPage = false;
            do
            {
                // This assumes the view has at least one row. An empty view throws here for any
                // page after the first.
                DataRow dataRow = dataView[indexDataView].Row;

                /// Print the headers on the first page
                if (firstPage)
                {
                    firstPage = false;
                    string[] headersText = new string[nrColumns];
                    for (int i = 0; i < nrColumns; i++)
                    {
                        headersText[i] = tableStyle.GridColumnStyles[i].HeaderText;
                    }
                    maxSize = MeasureStringArrayOnPrinter(headersText, headerFont, fieldWidths, false);
                    height += maxSize.Height;
                }

                if (MustPrint(grid, indexDataView, printRange))
                {
                    string[] values = GetRowValues(tableStyle, nrColumns, dataRow);
                    maxSize = MeasureStringArrayOnPrinter(values, dataFont, fieldWidths, true);
                    if (height + maxSize.Height > this.visibleClipBounds.Height && !emptyPage)
                    {
                        firstPage = true;
                        emptyPage = true;
                        height = this.visibleClipBounds.Top + this.topMargin;
                        page++;
                        // Returns the row that did not fit, which becomes the first row on the
                        // requested page.
                        if (page == pageNumber)
                        {
                            /// Page found
                            return indexDataView;
                        }
                    }
                    else
                    {
                        height += maxSize.Height;
                        indexDataView++;
                        emptyPage = false;
                    }
                }
                else
                {
                    indexDataView++;
                }
            } while (indexDataView < dataView.Count);
            // Returned when the requested page is past the last break.
            return -1;
         }

        /// <summary>
        /// Determines whether a dataSet row must be printed
        /// </summary>
        /// <param name="grid">The data grid to print</param>
        /// <param name="rowIndex">The index of the row in the dataGrid DataView</param>
        /// <param name="printRange">Whether to print ALL rows or SELECTED rows only</param>
        /// <returns>Whether the row must be printed according to the settings</returns>
        private bool MustPrint(DataGrid grid, int rowIndex, PrintRange printRange)
        {
            bool bPrint = true;
            if (printRange == PrintRange.Selection)    // Only print selected rows
            {
                // IsSelected refers to the grid's row index, which assumes grid rows and DataView
                // indexes line up.
                if (!grid.IsSelected(rowIndex))
                {
                    bPrint = false;
                }
            }
            return bPrint;
        }


    }
}
