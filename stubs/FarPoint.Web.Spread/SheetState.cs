// Stand-in for the commercial FarPoint Web Spread grid: saves a sheet's whole model into control
// state (object arrays of strings, numbers and booleans) and loads it back on the next postback.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web.UI.WebControls;

namespace FarPoint.Web.Spread
{
    internal static class SheetState
    {
        internal static object Save(SheetView s)
        {
            return new object[]
            {
                s.rows.Count, s.columns.Count, s.headerRows, s.AutoPostBack, s.ActiveRow, s.ActiveColumn,
                s.columns.Select(c => (object)new object[] { c.Width, c.Locked, SaveFont(c.style), ToHtml(c.ForeColor), SaveType(c.CellType), SaveCells(c.headers) }).ToArray(),
                s.rows.Select(r => (object)new object[] { SaveFont(r.style), SaveCell(r.header), SaveCells(r.cells) }).ToArray(),
                SaveCells(s.corner), SaveSpans(s.ColumnHeaderSpanModel), SaveSpans(s.SheetCornerSpanModel)
            };
        }

        internal static void Load(SheetView s, object[] state)
        {
            s.RowCount = 0;
            s.ColumnCount = 0;
            s.headerRows = (int)state[2];
            s.AutoPostBack = (bool)state[3];
            s.ActiveRow = (int)state[4];
            s.ActiveColumn = (int)state[5];
            foreach (object[] c in (object[])state[6])
            {
                Column column = new Column { Width = (int)c[0], Locked = (bool)c[1], ForeColor = FromHtml(c[3]), CellType = LoadType(c[4]) };
                column.style = LoadFont(c[2]);
                LoadCells(column.headers, c[5], null);
                s.columns.Add(column);
            }
            foreach (object[] r in (object[])state[7])
            {
                Row row = new Row { style = LoadFont(r[0]), header = LoadCell(r[1], null) };
                LoadCells(row.cells, r[2], s.columns);
                s.rows.Add(row);
            }
            LoadCells(s.corner, state[8], null);
            LoadSpans(s.ColumnHeaderSpanModel, state[9]);
            LoadSpans(s.SheetCornerSpanModel, state[10]);
        }

        static object SaveCells(List<Cell> cells)
        {
            return cells.Select(c => SaveCell(c)).ToArray();
        }

        static void LoadCells(List<Cell> cells, object state, List<Column> columns)
        {
            object[] saved = (object[])state;
            for (int i = 0; i < saved.Length; i++)
            {
                cells.Add(LoadCell(saved[i], columns == null ? null : columns[i]));
            }
        }

        static object SaveCell(Cell c)
        {
            if (c == null) return null;
            return new object[] { SaveType(c.CellType), c.Value, c.Tag, c.Note, c.locked, SaveFont(c.style), (int)c.HorizontalAlign, ToHtml(c.BackColor) };
        }

        static Cell LoadCell(object state, Column column)
        {
            object[] s = (object[])state;
            if (s == null) return null;
            Cell c = new Cell { column = column, CellType = LoadType(s[0]), Value = s[1], Tag = s[2], Note = (string)s[3], locked = (bool?)s[4] };
            c.style = LoadFont(s[5]);
            c.HorizontalAlign = (HorizontalAlign)(int)s[6];
            c.BackColor = FromHtml(s[7]);
            return c;
        }

        static object SaveType(BaseCellType type)
        {
            ComboBoxCellType combo = type as ComboBoxCellType;
            if (combo != null) return new object[] { "combo", combo.items.Cast<object>().ToArray(), combo.AutoPostBack };
            ButtonCellType button = type as ButtonCellType;
            if (button != null) return new object[] { "button", button.Text };
            return null;
        }

        static BaseCellType LoadType(object state)
        {
            object[] s = (object[])state;
            if (s == null) return null;
            if ((string)s[0] == "button") return new ButtonCellType(string.Empty, ButtonType.PushButton, (string)s[1]);
            return new ComboBoxCellType(((object[])s[1]).Cast<string>().ToArray()) { AutoPostBack = (bool)s[2] };
        }

        static object SaveFont(Style style)
        {
            if (style == null) return null;
            FontInfo f = style.Font;
            return new object[] { f.Name, f.Size.ToString(), f.Bold, f.Underline };
        }

        static Style LoadFont(object state)
        {
            object[] s = (object[])state;
            if (s == null) return null;
            Style style = new Style();
            if ((string)s[0] != string.Empty) style.Font.Name = (string)s[0];
            if ((string)s[1] != string.Empty) style.Font.Size = FontUnit.Parse((string)s[1]);
            if ((bool)s[2]) style.Font.Bold = true;
            if ((bool)s[3]) style.Font.Underline = true;
            return style;
        }

        static object SaveSpans(SpanModel model)
        {
            return model.spans.Select(s => (object)string.Join(",", s)).ToArray();
        }

        static void LoadSpans(SpanModel model, object state)
        {
            model.spans.Clear();
            foreach (string s in (object[])state)
            {
                model.spans.Add(s.Split(',').Select(int.Parse).ToArray());
            }
        }

        static string ToHtml(Color color)
        {
            return ColorTranslator.ToHtml(color);
        }

        static Color FromHtml(object html)
        {
            return ColorTranslator.FromHtml((string)html);
        }
    }
}
