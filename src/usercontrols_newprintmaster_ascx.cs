using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// The print control (UserControls/NewPrintMaster.ascx) built in code: loadspreaddetails shows a
/// print view of a grid under the college's name and the report's title lines, with a Print button
/// that prints only that view.
/// </summary>
public class usercontrols_newprintmaster_ascx : System.Web.UI.UserControl
{
    DAccess2 dacess = new DAccess2();

    /// <summary>
    /// Shows the print view of control (an FpSpread or a GridView): the college name of
    /// Session["collegecode"] from collinfo, one title line per '@'-separated part of degreedetails,
    /// then the grid's header and cell texts as a table, and a Print button; the control makes
    /// itself visible. pagename and the last two arguments (passed as 0 and null by the callers) are
    /// not used.
    /// </summary>
    public void loadspreaddetails(Control control, string pagename, string degreedetails, int option, object optionvalue)
    {
        try
        {
            string collname = string.Empty;
            Hashtable hat = new Hashtable();
            hat.Add("college_code", Convert.ToString(Session["collegecode"]));
            DataSet ds = dacess.select_method("select collname from collinfo where college_code=@college_code", hat, "Text");
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                collname = Convert.ToString(ds.Tables[0].Rows[0]["collname"]);
            }

            string divid = ClientID + "_divprint";
            StringBuilder html = new StringBuilder();
            html.Append("<div id=\"" + divid + "\">");
            html.Append("<h2 style=\"text-align:center\">" + HttpUtility.HtmlEncode(collname) + "</h2>");
            string[] titles = Convert.ToString(degreedetails).Split('@');
            for (int i = 0; i < titles.Length; i++)
            {
                if (titles[i].Trim() != "")
                {
                    html.Append("<div style=\"text-align:center;font-weight:bold\">" + HttpUtility.HtmlEncode(titles[i].Trim()) + "</div>");
                }
            }
            html.Append("<br/><table border=\"1\" cellspacing=\"0\" cellpadding=\"4\" style=\"border-collapse:collapse;margin:auto\">");
            FarPoint.Web.Spread.FpSpread spread = control as FarPoint.Web.Spread.FpSpread;
            GridView grid = control as GridView;
            if (spread != null)
            {
                html.Append(DAccess2.SpreadRows(spread));
            }
            else if (grid != null && grid.Controls.Count > 0 && grid.Controls[0] is Table)
            {
                // The grid's own table holds every row, including header rows a page adds itself.
                foreach (TableRow row in ((Table)grid.Controls[0]).Rows)
                {
                    if (!row.Visible)
                    {
                        continue;
                    }
                    GridViewRow gvrow = row as GridViewRow;
                    bool header = gvrow != null && gvrow.RowType == DataControlRowType.Header;
                    html.Append("<tr>");
                    foreach (TableCell cell in row.Cells)
                    {
                        if (!cell.Visible)
                        {
                            continue;
                        }
                        string tag = header || cell is TableHeaderCell ? "th" : "td";
                        string span = (cell.ColumnSpan > 1 ? " colspan=\"" + cell.ColumnSpan + "\"" : "") + (cell.RowSpan > 1 ? " rowspan=\"" + cell.RowSpan + "\"" : "");
                        html.Append("<" + tag + span + ">" + HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(CellText(cell))) + "</" + tag + ">");
                    }
                    html.Append("</tr>");
                }
            }
            html.Append("</table></div>");
            html.Append("<div style=\"text-align:center\"><input type=\"button\" id=\"" + ClientID + "_btnprint\" value=\"Print\" onclick=\"var w=window.open('','_blank');w.document.write('<html><body>'+document.getElementById('" + divid + "').innerHTML+'</body></html>');w.document.close();w.focus();w.print();w.close();return false;\" /></div>");

            Controls.Clear();
            Controls.Add(new LiteralControl(html.ToString()));
            Visible = true;
        }
        catch
        {
        }
    }

    /// <summary>
    /// The text a grid cell shows: its Text, or else the texts of the controls in it.
    /// </summary>
    private string CellText(Control cell)
    {
        if (cell is TableCell && Convert.ToString(((TableCell)cell).Text) != "")
        {
            return ((TableCell)cell).Text;
        }
        StringBuilder text = new StringBuilder();
        foreach (Control child in cell.Controls)
        {
            if (!child.Visible)
            {
                continue;
            }
            if (child is ITextControl)
            {
                text.Append(((ITextControl)child).Text);
            }
            else
            {
                text.Append(CellText(child));
            }
        }
        return text.ToString();
    }
}
