/*
 * A read-only DataGrid text column that grows each row to fit its wrapped text. On the first paint
 * it caches the grid and its DataView, and uses reflection to cache the grid's internal row
 * objects. It rebuilds that cache when the view's rows or the grid's data source change. When it
 * paints a row that has not been sized yet, it measures every column that allows wrapping, takes
 * the tallest, writes that height into the row object and notifies the grid through EventGrid.
 * Every column style in the grid's first table style must be a MultiLineColumn.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System;
using System.Collections;
using System.Reflection;

/*  DataGridTextBoxColumn with automatic expansion to accommodate text with embedded linefeeds.

    Use MinimumColumnWidthForWrapping to expand rows by the average number of characters per column width.
*/

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
  class MultiLineColumn : DataGridTextBoxColumn
  {
    private const int TEXT_SPACE = 3;
    /// <summary>
    /// The measured width of this string, divided by its 36 characters, gives the average character
    /// width used for wrapping thresholds.
    /// </summary>
    private const string AVERAGE_CHARACTER = "abcdefghijklmnopqrstuvwxyz0123456789";
    private const int LARGE_COLUMN_WIDTH = 500;
    private const int MINIMUM_HEIGHT = 17;

    private bool adjustHeight = true;
    private HorizontalAlignment textAlignment;
    private DataGrid dataGrid; // cached for efficiency
    private ArrayList dataGridRows; // cached for efficiency
    private bool painted;
    private StringFormat textFormat = new StringFormat();
    /// <summary>
    /// The last row whose height was computed. Paint sets it on every column, so the other columns
    /// skip recomputing that row; -1 means none yet.
    /// </summary>
    private int rowNumber;
    /// <summary>
    /// Column width, in average characters, that must be exceeded before this column is measured
    /// for wrapping; 0 turns wrapping off for this column.
    /// </summary>
    private int minimumColumnWidthForWrapping;
    private DataView dataView;

    public MultiLineColumn()
    {
      textAlignment = HorizontalAlignment.Left;
      textFormat.Alignment = StringAlignment.Near;
      ReadOnly = true;
      rowNumber = -1;
      minimumColumnWidthForWrapping = 0;
    }

    public bool AutoAdjustHeight
    {
      get
      {
        return adjustHeight;
      }
      set
      {
        adjustHeight = value;
        try
        {
          dataGrid.Invalidate();
        }
        catch
        {
          // Thrown if the column has not been painted yet.
        }
      }
    }

    public int RowNumber
    {
      get
      {
        return rowNumber;
      }
      set
      {
        rowNumber = value;
      }
    }

    public int MinimumColumnWidthForWrapping
    {
      get
      {
        return minimumColumnWidthForWrapping;
      }
      set
      {
        minimumColumnWidthForWrapping = value;
      }
    }

    protected override void Edit(CurrencyManager source, int rowNum, 
      Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
    {
      TextBox.TextAlign = textAlignment;
      TextBox.Multiline = adjustHeight;
      // Editing the last row re-reads the internal rows, because the grid may have added a row
      // object for it.
      if (rowNum == source.Count - 1)
      {
        CacheDataGridRows();
      }
    }

    protected override void Paint(Graphics graphics, Rectangle bounds, CurrencyManager source,
      int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
    {
      if (!adjustHeight)
      {
        base.Paint(graphics, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
        return;
      }

      BeginUpdate();
      // The grid is only reachable through the table style at paint time, so events and the row
      // cache are hooked up here, on the first paint.
      if (!painted)
      {
        dataGrid = DataGridTableStyle.DataGrid;
        dataView = (DataView)dataGrid.DataSource;
        dataView.ListChanged += dataView_ListChanged;
        dataGrid.DataSourceChanged += dataGrid_DataSourceChanged;
        CacheDataGridRows();
        TextBox.FontChanged += TextBox_FontChanged;
      }

      // A negative value means the width has not been measured yet; a font change resets it.
      if (averageCharacterWidth < 0f)
      {
        SizeF size = graphics.MeasureString(AVERAGE_CHARACTER, TextBox.Font, LARGE_COLUMN_WIDTH, textFormat);
        averageCharacterWidth = size.Width / AVERAGE_CHARACTER.Length;
      }

      lock (dataGrid)
      {
        graphics.FillRectangle(backBrush, bounds);

        String value = GetColumnValueAtRow(source, rowNum).ToString();

        // Adjust the height if necessary.
        RectangleF drawingArea = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        drawingArea.Inflate(0, -1); // text appears better inset from line

        // Calculate the correct height for the row.
        if (rowNum != RowNumber)
        {
          // The first column to paint a row marks it in every column, so this block runs once for
          // that row.
          DataTable dataTable = dataView.Table;
          int height = MINIMUM_HEIGHT;
          for (int column = 0; column < dataTable.Columns.Count; column++)
          {
            MultiLineColumn dataGridColumnStyle = (MultiLineColumn)dataGrid.TableStyles[0].GridColumnStyles[column];
            dataGridColumnStyle.RowNumber = rowNum;
            if (dataGridColumnStyle.MinimumColumnWidthForWrapping > 0)
            {
              // For example, an average width of 7 px and a setting of 20 give 140 px. A column
              // 200 px wide is then measured, while one 120 px wide keeps the minimum height.
              int wrappingColumnWidthInPixels = (int)(averageCharacterWidth * dataGridColumnStyle.MinimumColumnWidthForWrapping);
              if (dataGridColumnStyle.Width > wrappingColumnWidthInPixels)
              {
                SizeF size = graphics.MeasureString(dataGrid[rowNum, column].ToString(),
                  dataGridColumnStyle.TextBox.Font, dataGridColumnStyle.Width, textFormat);
                // The measured text height plus a 3 px margin; the tallest column sets the row
                // height.
                int newColumnHeight = (int)size.Height + TEXT_SPACE;
                if (newColumnHeight > height)
                {
                  height = newColumnHeight;
                }
              }
            }
          }

          // Calculate new height of the row based on the max height of all columns.
          int rowHeight = height;

          // Adjust to new height if necessary.
          if (adjustHeight)
          {
            try
            {
              // Row objects are internal, so their Height is read and written by reflection, using
              // the list position in dataGridRows as the row number.
              PropertyInfo propertyInfoHeight = dataGridRows[rowNum].GetType().GetProperty("Height");
              int currentHeight = (int)propertyInfoHeight.GetValue(dataGridRows[rowNum], null);
              if (rowHeight != currentHeight)
              {
                propertyInfoHeight.SetValue(dataGridRows[rowNum], rowHeight, null);
                EventGrid eventGrid = (EventGrid)dataGrid;
                eventGrid.RowHeightChanged();
              }
            }
            catch
            {
              // Any failure here, such as an index past a stale cache, rebuilds the cache for the
              // next paint.
              CacheDataGridRows();
            }
          }
        }
      
        // Draw the text.
        graphics.DrawString(value, TextBox.Font, foreBrush, drawingArea, textFormat);
        painted = true;
      }
      EndUpdate();      
    }

    // Cache the Rows property.
    private void CacheDataGridRows()
    {
      // Dirty code for getting at the internal DataGridRows variable.
      MethodInfo mi = typeof(DataGrid).GetMethod("get_DataGridRows", BindingFlags.NonPublic
                                                            | BindingFlags.Instance
                                                            | BindingFlags.IgnoreCase
                                                            | BindingFlags.Static
                                                            | BindingFlags.Public
                                                            | BindingFlags.FlattenHierarchy);
      try
      {
        // Reads the grid's non-public DataGridRows array; if this throws, the previous cache stays
        // in place.
        Array dataGridRowsArray = (Array)mi.Invoke(dataGrid, null);

        dataGridRows = new ArrayList();
        foreach (object dataGridRow in dataGridRowsArray)
        {
          // Keeps only rows whose string form ends in DataGridRelationshipRow, and Paint indexes
          // this list by row number.
          if (dataGridRow.ToString().EndsWith("DataGridRelationshipRow"))
          {
            dataGridRows.Add(dataGridRow);
          }
        }
      }
      catch
      {
      }
    }

    private void dataView_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
    {
      // Adding, removing, moving or resetting rows changes the row objects, so the cache is
      // rebuilt; value edits leave it alone.
      switch (e.ListChangedType)
      {
      case ListChangedType.Reset:
      case ListChangedType.ItemAdded:
      case ListChangedType.ItemDeleted:
      case ListChangedType.ItemMoved:
        CacheDataGridRows();
        break;
      }
    }

    /// <summary>
    /// Static, so one measurement serves every instance; -1 makes the next Paint measure again.
    /// </summary>
    private static float averageCharacterWidth = -1f;

    private void TextBox_FontChanged(object sender, EventArgs e)
    {
      averageCharacterWidth = -1f;
    }

    void dataGrid_DataSourceChanged(object sender, EventArgs e)
    {
      // Moves the ListChanged subscription from the old view to the new one. A data source that is
      // not a DataView makes the cast throw.
      CacheDataGridRows();
      if (dataView != null)
      {
        dataView.ListChanged -= dataView_ListChanged;
      }
      dataView = (DataView)dataGrid.DataSource;
      if (dataView != null)
      {
        dataView.ListChanged += dataView_ListChanged;
      }
    }
  }
}
