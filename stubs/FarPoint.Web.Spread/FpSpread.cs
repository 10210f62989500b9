// Stand-in for the commercial FarPoint Web Spread grid (assembly and namespace FarPoint.Web.Spread):
// a grid WebControl with only the members the site calls. It keeps its whole model in control state
// across postbacks and renders it as <table id="{ClientID}">. Client protocol: a click on a plain cell
// posts __doPostBack('{UniqueID}','CellClick,{row},{col}') (with the sheet's AutoPostBack off it only
// stores "row,col" in the hidden field named {UniqueID} and the events come with the next postback);
// a button cell posts 'ButtonCommand,{row},{col}'; a combo cell is <select name="{UniqueID}$c{row}_{col}">
// (with AutoPostBack its change posts 'Changed,{row},{col}') whose posted choice SaveChanges() applies.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace FarPoint.Web.Spread
{
    public delegate void SpreadCommandEventHandler(object sender, SpreadCommandEventArgs e);

    /// <summary>
    /// Carries no data in this stub, unlike FarPoint's SpreadCommandEventArgs, which exposes the
    /// command name and argument. Handlers here learn the cell from ActiveRow and ActiveColumn,
    /// which are set before either event is raised.
    /// </summary>
    public class SpreadCommandEventArgs : EventArgs
    {
        internal SpreadCommandEventArgs() { }
    }

    public class FpSpread : WebControl, IPostBackEventHandler, IPostBackDataHandler
    {
        const string MarkScript = "function fpSpreadMark(td,id,rc){document.getElementById(id+'_active').value=rc;"
            + "var t=document.getElementById(id).getElementsByTagName('td');for(var i=0;i<t.length;i++)t[i].style.outline='';"
            + "td.style.outline='2px solid #36c';}";

        readonly SheetView sheet = new SheetView();
        string marked;

        /// <summary>
        /// FarPoint's Sheets is a collection that can hold any number of sheets and add more. This
        /// stub has exactly one sheet, returned in a new array on each call, whose Add throws
        /// NotSupportedException.
        /// </summary>
        public IList<SheetView> Sheets { get { return new SheetView[] { sheet }; } }
        public SheetView ActiveSheetView { get { return sheet; } }

        public event SpreadCommandEventHandler CellClick;
        public event SpreadCommandEventHandler ButtonCommand;
        public event EventHandler SelectedIndexChanged;

        /// <summary>Applies the choices posted by the combo cells to the model (Text and Value).</summary>
        public void SaveChanges()
        {
            // FarPoint's SaveChanges also commits text the user typed into cells. Here plain cells
            // render as read-only text, so only combo choices reach the model.
            sheet.ApplyPosted();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresControlState(this);
        }

        protected override object SaveControlState()
        {
            return new object[] { base.SaveControlState(), SheetState.Save(sheet) };
        }

        protected override void LoadControlState(object savedState)
        {
            object[] state = (object[])savedState;
            base.LoadControlState(state[0]);
            SheetState.Load(sheet, (object[])state[1]);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string prefix = UniqueID + "$c";
            foreach (string key in postCollection.AllKeys)
            {
                if (key == null || !key.StartsWith(prefix)) continue;
                string[] rc = key.Substring(prefix.Length).Split('_');
                int row, column;
                if (rc.Length == 2 && int.TryParse(rc[0], out row) && int.TryParse(rc[1], out column)
                    && row >= 0 && column >= 0 && row < sheet.RowCount && column < sheet.ColumnCount)
                {
                    sheet.DataCell(row, column).posted = postCollection[key];
                }
            }
            marked = postCollection[UniqueID];
            return !string.IsNullOrEmpty(marked);
        }

        /// <summary>A cell marked on the client while AutoPostBack was off: its click events now.</summary>
        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            string[] rc = marked.Split(',');
            marked = null;
            Click(int.Parse(rc[0]), int.Parse(rc[1]));
        }

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string[] parts = eventArgument.Split(',');
            int row = int.Parse(parts[1]);
            int column = int.Parse(parts[2]);
            if (parts[0] == "CellClick")
            {
                Click(row, column);
            }
            else if (parts[0] == "ButtonCommand")
            {
                sheet.ActiveRow = row;
                sheet.ActiveColumn = column;
                if (ButtonCommand != null) ButtonCommand(this, new SpreadCommandEventArgs());
            }
        }

        /// <summary>The clicked cell becomes the active cell; CellClick, then SelectedIndexChanged.</summary>
        void Click(int row, int column)
        {
            sheet.ActiveRow = row;
            sheet.ActiveColumn = column;
            if (CellClick != null) CellClick(this, new SpreadCommandEventArgs());
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterClientScriptBlock(typeof(FpSpread), "mark", MarkScript, true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            ControlStyle.AddAttributesToRender(writer, this);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Overflow, "auto");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" id=\"" + ClientID + "_active\" value=\"\" />");
            StringBuilder html = new StringBuilder();
            html.Append("<table id=\"" + ClientID + "\" border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"border-collapse:collapse\"><colgroup><col />");
            foreach (Column column in sheet.columns)
            {
                html.Append(column.Width > 0 ? "<col style=\"width:" + column.Width + "px\" />" : "<col />");
            }
            html.Append("</colgroup>");
            RenderHeader(html);
            for (int r = 0; r < sheet.RowCount; r++)
            {
                Row row = sheet.rows[r];
                html.Append("<tr>");
                Cell header = row.header;
                html.Append("<th" + CellAttributes(header, null, null) + ">" + Encode(header == null || header.Text == string.Empty ? Convert.ToString(r + 1) : header.Text) + "</th>");
                for (int c = 0; c < sheet.ColumnCount; c++)
                {
                    RenderCell(html, r, c, SheetView.Peek(row.cells, c), row);
                }
                html.Append("</tr>");
            }
            html.Append("</table>");
            writer.Write(html.ToString());
            writer.RenderEndTag();
        }

        /// <summary>The column header rows with the sheet corner on their left, spans as rowspan/colspan.</summary>
        void RenderHeader(StringBuilder html)
        {
            int rows = sheet.headerRows;
            bool[,] covered = new bool[rows, sheet.ColumnCount + 1];
            for (int r = 0; r < rows; r++)
            {
                html.Append("<tr>");
                if (!covered[r, 0])
                {
                    html.Append("<th" + Span(sheet.SheetCornerSpanModel, r, 0, rows, 1, covered, 0) + CellAttributes(SheetView.Peek(sheet.corner, r), null, null) + ">" + Text(SheetView.Peek(sheet.corner, r)) + "</th>");
                }
                for (int c = 0; c < sheet.ColumnCount; c++)
                {
                    if (covered[r, c + 1]) continue;
                    Cell cell = SheetView.Peek(sheet.columns[c].headers, r);
                    html.Append("<th" + Span(sheet.ColumnHeaderSpanModel, r, c, rows, sheet.ColumnCount, covered, 1) + CellAttributes(cell, null, null) + ">" + Text(cell) + "</th>");
                }
                html.Append("</tr>");
            }
        }

        /// <summary>rowspan/colspan of the span anchored at row, column (clipped to the area), marking the cells it covers.</summary>
        static string Span(SpanModel model, int row, int column, int rows, int columns, bool[,] covered, int offset)
        {
            int[] span = model.spans.Find(s => s[0] == row && s[1] == column);
            if (span == null) return string.Empty;
            int rowSpan = Math.Max(1, Math.Min(span[2], rows - row));
            int colSpan = Math.Max(1, Math.Min(span[3], columns - column));
            for (int r = row; r < row + rowSpan; r++)
            {
                for (int c = column; c < column + colSpan; c++) covered[r, c + offset] = true;
            }
            return " rowspan=\"" + rowSpan + "\" colspan=\"" + colSpan + "\"";
        }

        void RenderCell(StringBuilder html, int r, int c, Cell cell, Row row)
        {
            Column column = sheet.columns[c];
            BaseCellType type = cell != null && cell.CellType != null ? cell.CellType : column.CellType;
            bool locked = cell != null ? cell.Locked : column.Locked;
            string active = r == sheet.ActiveRow && c == sheet.ActiveColumn ? "outline:2px solid #36c;" : string.Empty;
            ComboBoxCellType combo = type as ComboBoxCellType;
            ButtonCellType button = type as ButtonCellType;
            if (combo != null && !locked)
            {
                string current = cell == null ? string.Empty : cell.posted ?? cell.Text;
                html.Append("<td" + CellAttributes(cell, row, column, active) + "><select name=\"" + UniqueID + "$c" + r + "_" + c + "\"");
                if (combo.AutoPostBack) html.Append(" onchange=\"" + PostBack("Changed", r, c) + "\"");
                html.Append(">");
                if (Array.IndexOf(combo.items, current) < 0) html.Append("<option selected=\"selected\">" + Encode(current) + "</option>");
                foreach (string item in combo.items)
                {
                    if (item == null) continue;
                    html.Append("<option" + (item == current ? " selected=\"selected\"" : string.Empty) + ">" + Encode(item) + "</option>");
                }
                html.Append("</select></td>");
            }
            else if (button != null && !locked)
            {
                html.Append("<td" + CellAttributes(cell, row, column, active) + "><input type=\"button\" value=\"" + Encode(button.Text) + "\" onclick=\"" + PostBack("ButtonCommand", r, c) + "\" /></td>");
            }
            else
            {
                string click = sheet.AutoPostBack ? PostBack("CellClick", r, c)
                    : HttpUtility.HtmlAttributeEncode("fpSpreadMark(this,'" + ClientID + "','" + r + "," + c + "')");
                html.Append("<td" + CellAttributes(cell, row, column, "cursor:pointer;" + active) + " onclick=\"" + click + "\">" + Text(cell) + "</td>");
            }
        }

        string PostBack(string kind, int r, int c)
        {
            return HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackEventReference(this, kind + "," + r + "," + c));
        }

        /// <summary>title (the Note) and style (font of cell, row or column; colours; alignment).</summary>
        static string CellAttributes(Cell cell, Row row, Column column, string extra = "")
        {
            StringBuilder style = new StringBuilder(extra);
            FontInfo[] fonts = new FontInfo[] { cell == null || cell.style == null ? null : cell.Font, row == null || row.style == null ? null : row.Font, column == null || column.style == null ? null : column.Font };
            foreach (FontInfo f in fonts)
            {
                if (f != null && f.Name != string.Empty) { style.Append("font-family:'" + f.Name + "';"); break; }
            }
            foreach (FontInfo f in fonts)
            {
                if (f != null && !f.Size.IsEmpty) { style.Append("font-size:" + f.Size.ToString().ToLowerInvariant() + ";"); break; }
            }
            foreach (FontInfo f in fonts)
            {
                if (f != null && f.Bold) { style.Append("font-weight:bold;"); break; }
            }
            foreach (FontInfo f in fonts)
            {
                if (f != null && f.Underline) { style.Append("text-decoration:underline;"); break; }
            }
            if (column != null && !column.ForeColor.IsEmpty) style.Append("color:" + ColorTranslator.ToHtml(column.ForeColor) + ";");
            if (cell != null && !cell.BackColor.IsEmpty) style.Append("background-color:" + ColorTranslator.ToHtml(cell.BackColor) + ";");
            if (cell != null && cell.HorizontalAlign != HorizontalAlign.NotSet) style.Append("text-align:" + cell.HorizontalAlign.ToString().ToLowerInvariant() + ";");
            string title = cell == null || string.IsNullOrEmpty(cell.Note) ? string.Empty : " title=\"" + Encode(cell.Note) + "\"";
            return title + (style.Length == 0 ? string.Empty : " style=\"" + HttpUtility.HtmlAttributeEncode(style.ToString()) + "\"");
        }

        static string Text(Cell cell)
        {
            return cell == null ? string.Empty : Encode(cell.Text);
        }

        static string Encode(string text)
        {
            return HttpUtility.HtmlEncode(text);
        }
    }
}
