// Stand-in for the commercial FarPoint Web Spread grid: the sheet model (cells, headers, columns,
// rows, spans, active cell) with only the members the site calls. FpSpread.cs renders it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI.WebControls;

namespace FarPoint.Web.Spread
{
    /// <summary>One sheet: data cells, column header rows, row header column and sheet corner.</summary>
    public class SheetView
    {
        internal readonly List<Row> rows = new List<Row>();
        internal readonly List<Column> columns = new List<Column>();
        internal readonly List<Cell> corner = new List<Cell>();
        internal int headerRows = 1;

        internal SheetView()
        {
            AutoPostBack = true;
            ColumnHeaderSpanModel = new SpanModel();
            SheetCornerSpanModel = new SpanModel();
            Cells = new CellGrid(DataCell);
            Columns = new Items<Column>(i => columns[i]);
            Rows = new Items<Row>(i => rows[i]);
            ColumnHeader = new Header(new CellGrid(HeaderCell), () => headerRows, n => headerRows = n);
            RowHeader = new Header(new CellGrid(RowHeaderCell), () => rows.Count, n => RowCount = n);
            SheetCorner = new Header(new CellGrid(CornerCell), () => headerRows, n => headerRows = n);
        }

        public CellGrid Cells { get; private set; }
        public Items<Column> Columns { get; private set; }
        public Items<Row> Rows { get; private set; }
        public Header ColumnHeader { get; private set; }
        public Header RowHeader { get; private set; }
        public Header SheetCorner { get; private set; }
        public SpanModel ColumnHeaderSpanModel { get; private set; }
        public SpanModel SheetCornerSpanModel { get; private set; }
        public int ActiveRow { get; set; }
        public int ActiveColumn { get; set; }
        /// <summary>When false, a click only marks the active cell and its events come with the next postback.</summary>
        public bool AutoPostBack { get; set; }

        /// <summary>Growing adds empty rows; shrinking drops the rows past the new count.</summary>
        public int RowCount
        {
            get { return rows.Count; }
            set
            {
                if (value < rows.Count) rows.RemoveRange(value, rows.Count - value);
                while (rows.Count < value) rows.Add(new Row());
            }
        }

        /// <summary>Growing adds empty columns; shrinking drops the columns (cells, headers, spans) past the new count.</summary>
        public int ColumnCount
        {
            get { return columns.Count; }
            set
            {
                if (value < columns.Count)
                {
                    columns.RemoveRange(value, columns.Count - value);
                    foreach (Row row in rows)
                    {
                        if (row.cells.Count > value) row.cells.RemoveRange(value, row.cells.Count - value);
                    }
                    ColumnHeaderSpanModel.spans.RemoveAll(s => s[1] >= value);
                }
                while (columns.Count < value) columns.Add(new Column());
            }
        }

        public void SetText(int row, int column, string text)
        {
            DataCell(row, column).Text = text;
        }

        public string GetText(int row, int column)
        {
            return DataCell(row, column).Text;
        }

        public void RemoveRows(int row, int count)
        {
            rows.RemoveRange(row, count);
        }

        /// <summary>Applies the values posted by the combo cells (FpSpread.SaveChanges).</summary>
        internal void ApplyPosted()
        {
            foreach (Row row in rows)
            {
                foreach (Cell cell in row.cells)
                {
                    if (cell != null && cell.posted != null) cell.Text = cell.posted;
                }
            }
        }

        internal Cell DataCell(int row, int column)
        {
            CheckColumn(column);
            if (row < 0 || row >= rows.Count) throw new ArgumentOutOfRangeException("row");
            List<Cell> cells = rows[row].cells;
            while (cells.Count <= column) cells.Add(null);
            return cells[column] ?? (cells[column] = new Cell { column = columns[column] });
        }

        Cell HeaderCell(int row, int column)
        {
            CheckColumn(column);
            if (row < 0) throw new ArgumentOutOfRangeException("row");
            if (row >= headerRows) headerRows = row + 1;
            return Grow(columns[column].headers, row);
        }

        Cell RowHeaderCell(int row, int column)
        {
            if (row < 0 || row >= rows.Count || column != 0) throw new ArgumentOutOfRangeException("row");
            return rows[row].header ?? (rows[row].header = new Cell());
        }

        Cell CornerCell(int row, int column)
        {
            if (row < 0 || column != 0) throw new ArgumentOutOfRangeException("column");
            if (row >= headerRows) headerRows = row + 1;
            return Grow(corner, row);
        }

        void CheckColumn(int column)
        {
            if (column < 0 || column >= columns.Count) throw new ArgumentOutOfRangeException("column");
        }

        internal static Cell Grow(List<Cell> cells, int index)
        {
            while (cells.Count <= index) cells.Add(null);
            return cells[index] ?? (cells[index] = new Cell());
        }

        /// <summary>Cell at row, column that is already stored, or null (for rendering without creating cells).</summary>
        internal static Cell Peek(List<Cell> cells, int index)
        {
            return index < cells.Count ? cells[index] : null;
        }
    }

    /// <summary>Cells[row, column] of the data area or of a header.</summary>
    public class CellGrid
    {
        readonly Func<int, int, Cell> get;
        internal CellGrid(Func<int, int, Cell> get) { this.get = get; }
        public Cell this[int row, int column] { get { return get(row, column); } }
    }

    /// <summary>Columns[i] and Rows[i].</summary>
    public class Items<T>
    {
        readonly Func<int, T> get;
        internal Items(Func<int, T> get) { this.get = get; }
        public T this[int index] { get { return get(index); } }
    }

    /// <summary>ColumnHeader, RowHeader and SheetCorner: their cells and row count.</summary>
    public class Header
    {
        readonly Func<int> getCount;
        readonly Action<int> setCount;
        internal Header(CellGrid cells, Func<int> getCount, Action<int> setCount)
        {
            Cells = cells;
            this.getCount = getCount;
            this.setCount = setCount;
        }
        public CellGrid Cells { get; private set; }
        public int RowCount { get { return getCount(); } set { setCount(value); } }
    }

    /// <summary>Cell spans of the column header or the sheet corner (row, column, row count, column count).</summary>
    public class SpanModel
    {
        internal readonly List<int[]> spans = new List<int[]>();
        public void Add(int row, int column, int rowCount, int columnCount)
        {
            spans.RemoveAll(s => s[0] == row && s[1] == column);
            spans.Add(new int[] { row, column, rowCount, columnCount });
        }
    }

    public class Cell
    {
        internal Column column;
        internal string posted;
        internal bool? locked;
        internal Style style;
        string text = string.Empty;
        object value;

        /// <summary>Text and Value stay in step.</summary>
        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; this.value = value; posted = null; }
        }

        public object Value
        {
            get { return value; }
            set { this.value = value; text = Convert.ToString(value); posted = null; }
        }

        public object Tag { get; set; }
        public string Note { get; set; }

        /// <summary>The cell's own Locked when set, else its column's.</summary>
        public bool Locked
        {
            get { return locked ?? (column != null && column.Locked); }
            set { locked = value; }
        }

        BaseCellType cellType;
        public BaseCellType CellType
        {
            get { return cellType; }
            set { cellType = value; posted = null; }
        }

        public FontInfo Font { get { return (style ?? (style = new Style())).Font; } }
        public HorizontalAlign HorizontalAlign { get; set; }
        public Color BackColor { get; set; }
    }

    public class Column
    {
        internal readonly List<Cell> headers = new List<Cell>();
        internal Style style;
        public int Width { get; set; }
        public bool Locked { get; set; }
        public FontInfo Font { get { return (style ?? (style = new Style())).Font; } }
        public Color ForeColor { get; set; }
        public BaseCellType CellType { get; set; }
    }

    public class Row
    {
        internal readonly List<Cell> cells = new List<Cell>();
        internal Cell header;
        internal Style style;
        public FontInfo Font { get { return (style ?? (style = new Style())).Font; } }
    }

    /// <summary>Base of the cell types a cell or column can take.</summary>
    public abstract class BaseCellType
    {
    }

    /// <summary>A drop-down of items; the posted choice becomes the cell's Text/Value through FpSpread.SaveChanges().</summary>
    public class ComboBoxCellType : BaseCellType
    {
        internal readonly string[] items;
        public ComboBoxCellType(string[] items) { this.items = items ?? new string[0]; }
        /// <summary>Posts back ('Changed,row,column') when the choice changes.</summary>
        public bool AutoPostBack { get; set; }
    }

    public enum ButtonType { PushButton }

    /// <summary>A push button that raises FpSpread.ButtonCommand for its row.</summary>
    public class ButtonCellType : BaseCellType
    {
        public ButtonCellType(string commandName, ButtonType buttonType, string text) { Text = text; }
        public string Text { get; set; }
    }
}
