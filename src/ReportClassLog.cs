/*
 * Runs the absentee report page. Page_Load sends a visitor without a session user code to the
 * start page, and on first load fills the dates, the batch and degree lists and, through
 * BindBranch, the branch, sem, section and subject lists in cascade. Each filter or date change
 * clears the kept result. btnGo_Click builds the result into Session AbsenteeRt1 to AbsenteeRt3,
 * and paging, colouring, Excel export and print all rebind the grids from those Session tables.
 * Every query goes through Select, which takes its parameters from the current selections.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;

// Code-behind of the absentee report AttendanceMOD/AbsenteeRt.aspx (compiled page ASP.attendancemod_absenteert_aspx, which
// gets session state through this class): the controls it builds, Page_Load and the handlers it wires.
// The report itself is in ReportClassLog.Report.cs.
public partial class ReportClassLog : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Fields for the markup's controls, bound by matching control ids.
    /// </summary>
    protected ScriptManager ScriptManager1;
    protected UpdatePanel UpdatePanel4, UpdatePanel1, UpdatePanel_Department, UpdatePanel_go;
    protected UpdateProgress UpdateProgress1;
    protected ModalPopupExtender ModalPopupExtender1;
    protected HtmlGenericControl divMainContents;
    protected Label lblbatch, lbldegree, lblbranch, lblduration, lblsec, lblFromdate, lbltodate, Label2, lblsubject, lblpage,
        norecordlbl, tofromlbl, LabelE, Buttontotal, lblrecord, lblpage_search, lblnote, lblrptname;
    protected DropDownList ddlbatch, ddldegree, ddlbranch, ddlduration, ddlsec, ddlformat, ddlpage, DropDownListpage;
    protected TextBox txtFromDate, txtToDate, TextBox1, txt_subject, TextBoxother, TextBoxpage, txtexcelname;
    protected FilteredTextBoxExtender txtFromDate_FilteredTextBoxExtender, txtToDate_FilteredTextBoxExtender, FilteredTextBoxExtender3, FilteredTextBoxExtender9, FilteredTextBoxExtender1;
    protected CalendarExtender calfromdate, caltodate;
    protected CheckBoxList optradio, ddlreport, ddlsubject;
    protected Panel pnlCustomers, panel_Department, pageset_pnl;
    protected PopupControlExtender pceSelections, PopupControlExtender2;
    protected CheckBox SelectAll, chktesr, cbldisholy, cbdispne;
    protected RadioButtonList rdiobtndetailornot;
    protected Button btnGo, btnPrint, Button1, btnxl, btnprintmaster, btnditprint;
    protected GridView GridView1, GridView2, GridView3;
    protected usercontrols_newprintmaster_ascx Printcontrol;

    // A precompiled page is not wired automatically under Mono: Page_Load is wired here, once, on every runtime.
    public ReportClassLog()
    {
        Load += Page_Load;
    }

    /// <summary>
    /// Turning off automatic event wiring keeps Page_Load from being wired a second time by name on
    /// runtimes that do wire it.
    /// </summary>
    protected override bool SupportAutoEvents
    {
        get { return false; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (Convert.ToString(Session["usercode"]) == string.Empty)
            {
                Response.Redirect("~/Default.aspx");
                // return keeps the rest of Page_Load from running after the redirect.
                return;
            }
            if (!IsPostBack)
            {
                // The format is one of those ParseDate accepts.
                txtFromDate.Text = DateTime.Today.ToString("d/MM/yyyy");
                txtToDate.Text = DateTime.Today.ToString("d/MM/yyyy");
                ClassFilter.BindBatch(ddlbatch, Convert.ToString(Session["collegecode"]));
                ClassFilter.BindDegree(ddldegree, Convert.ToString(Session["collegecode"]));
                // BindBranch cascades to sem, section and subjects, so every list is filled.
                BindBranch();
                // "Others" takes the size typed in TextBoxother.
                foreach (string size in new string[] { "10", "20", "50", "100", "Others" })
                    DropDownListpage.Items.Add(size);
                HideResult();
            }
        }
        catch { }
    }

    void BindBranch()
    {
        // The branch list is filtered by the degree's course id; its value, the degree code, feeds
        // the sem, section and subject queries.
        ClassFilter.BindBranch(ddlbranch, ddldegree.SelectedValue, Convert.ToString(Session["collegecode"]));
        BindSem();
    }

    void BindSem()
    {
        ClassFilter.BindSem(ddlduration, ddlbatch.SelectedValue, ddlbranch.SelectedValue);
        ClassFilter.BindSec(ddlsec, ddlbatch.SelectedValue, ddlbranch.SelectedValue);
        BindSubject();
    }

    void BindSubject()
    {
        ddlsubject.Items.Clear();
        DataTable dt = Select("select s.subject_no, s.subject_name from subject s, syllabus_master sy where s.syll_code=sy.syll_code and sy.degree_code=@degree and sy.semester=@sem and sy.batch_year=@batch order by s.subject_no");
        foreach (DataRow dr in dt.Rows)
            ddlsubject.Items.Add(new ListItem(Convert.ToString(dr["subject_name"]), Convert.ToString(dr["subject_no"])));
        // The ticked subjects are gone, so the select-all box and the summary text are reset.
        chktesr.Checked = false;
        txt_subject.Text = "--Select--";
    }

    protected void ddlbatch_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A kept result belongs to the previous selection, so each change hides it before
        // rebinding the lists that depend on the changed one.
        try { HideResult(); BindSem(); } catch { }
    }

    protected void ddldegree_SelectedIndexChanged(object sender, EventArgs e)
    {
        try { HideResult(); BindBranch(); } catch { }
    }

    protected void ddlbranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        try { HideResult(); BindSem(); } catch { }
    }

    protected void ddlduration_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Sem and section change only the subject list.
        try { HideResult(); BindSubject(); } catch { }
    }

    protected void ddlsec_SelectedIndexChanged(object sender, EventArgs e)
    {
        try { HideResult(); BindSubject(); } catch { }
    }

    protected void onselected_SelectedIndexChanged(object sender, EventArgs e)
    {
        try { HideResult(); } catch { }
    }

    protected void txtFromDate_TextChanged(object sender, EventArgs e)
    {
        // Shows the date message at once; the result is hidden either way.
        try { HideResult(); CheckDates(); } catch { }
    }

    protected void txtToDate_TextChanged(object sender, EventArgs e)
    {
        try { HideResult(); CheckDates(); } catch { }
    }

    static bool ParseDate(string text, out DateTime date)
    {
        // Accepts a one- or two-digit day and month with a four-digit year, under the invariant
        // culture; on failure date is DateTime.MinValue.
        return DateTime.TryParseExact(text.Trim(), new string[] { "d/MM/yyyy", "d/M/yyyy", "dd/MM/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }

    // Both dates valid and from not after to; else the message in tofromlbl.
    bool CheckDates()
    {
        DateTime from, to;
        // Cleared first so a message from an earlier check does not stay; the result is true only
        // when no check set one.
        tofromlbl.Text = string.Empty;
        if (!ParseDate(txtFromDate.Text, out from))
            tofromlbl.Text = "Enter Valid From Date";
        else if (!ParseDate(txtToDate.Text, out to))
            tofromlbl.Text = "Enter Valid To Date";
        else if (from > to)
            tofromlbl.Text = "From Date Should Not Be Greater Than To Date";
        return tofromlbl.Text == string.Empty;
    }

    protected void SelectAll_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // Every item follows the select-all box; ChosenText then sets the summary text and
            // rechecks the box.
            foreach (ListItem li in ddlreport.Items)
                li.Selected = SelectAll.Checked;
            TextBox1.Text = ChosenText(ddlreport, SelectAll, "---Select---");
        }
        catch { }
    }

    protected void ddlreport_SelectedIndexChanged(object sender, EventArgs e)
    {
        try { TextBox1.Text = ChosenText(ddlreport, SelectAll, "---Select---"); } catch { }
    }

    protected void chksubject_checkedchanged(object sender, EventArgs e)
    {
        try
        {
            foreach (ListItem li in ddlsubject.Items)
                li.Selected = chktesr.Checked;
            txt_subject.Text = ChosenText(ddlsubject, chktesr, "--Select--");
        }
        catch { }
    }

    protected void ddlsubject_selectedchanged(object sender, EventArgs e)
    {
        try { txt_subject.Text = ChosenText(ddlsubject, chktesr, "--Select--"); } catch { }
    }

    // The texts of the ticked items (or the none text), keeping the select-all box in step.
    static string ChosenText(CheckBoxList list, CheckBox all, string none)
    {
        string text = string.Empty;
        int count = 0;
        foreach (ListItem li in list.Items)
        {
            if (!li.Selected)
                continue;
            text += (count == 0 ? string.Empty : ",") + li.Text;
            count++;
        }
        // The select-all box is ticked only when every item is, so an empty list leaves it clear.
        all.Checked = count > 0 && count == list.Items.Count;
        // Texts are joined with commas, e.g. two ticked items give "A,B".
        return count == 0 ? none : text;
    }

    // Hides what only a result shows and forgets the kept result.
    void HideResult()
    {
        // Grids, paging, output and print controls are hidden together; ShowResult makes them
        // visible again.
        foreach (Control c in new Control[] { GridView1, GridView2, GridView3, pageset_pnl, lblnote, lblpage, ddlpage, LabelE, btnPrint, Button1,
            lblrptname, txtexcelname, btnxl, btnprintmaster, btnditprint, Printcontrol })
            c.Visible = false;
        norecordlbl.Text = string.Empty;
        // Nulling the tables makes PageCount, ShowResult, export and print see no result.
        for (int i = 1; i <= 3; i++)
            Session["AbsenteeRt" + i] = null;
    }

    DataTable Select(string sql)
    {
        DataTable dt = new DataTable();
        DateTime from, to;
        // The dates are parsed from the text boxes at each call; a failed parse leaves
        // DateTime.MinValue.
        ParseDate(txtFromDate.Text, out from);
        ParseDate(txtToDate.Text, out to);
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DSN"]))
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            // Every query gets the same four parameters whether it uses them or not; @degree is
            // the branch list's value.
            cmd.Parameters.AddWithValue("@batch", Convert.ToString(ddlbatch.SelectedValue));
            cmd.Parameters.AddWithValue("@degree", Convert.ToString(ddlbranch.SelectedValue));
            cmd.Parameters.AddWithValue("@sem", Convert.ToString(ddlduration.SelectedValue));
            cmd.Parameters.AddWithValue("@sec", Convert.ToString(ddlsec.SelectedValue));
            // @from and @to are added only for queries that mention @from, so a query using @to
            // must also use @from.
            if (sql.Contains("@from"))
            {
                cmd.Parameters.AddWithValue("@from", from);
                cmd.Parameters.AddWithValue("@to", to);
            }
            new SqlDataAdapter(cmd).Fill(dt);
        }
        return dt;
    }

    protected void ddlpage_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The list's index is the zero-based page.
        try { ShowResult(ddlpage.SelectedIndex); } catch { }
    }

    protected void DropDownListpage_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Clearing the typed size means a switch to Others starts at the default of 10 until a
            // size is typed.
            TextBoxother.Text = string.Empty;
            ShowResult(0);
        }
        catch { }
    }

    protected void TextBoxother_TextChanged(object sender, EventArgs e)
    {
        try { ShowResult(0); } catch { }
    }

    protected void TextBoxpage_TextChanged(object sender, EventArgs e)
    {
        try
        {
            int page;
            // Text that is not a number parses as 0 and so counts as not found.
            int.TryParse(TextBoxpage.Text.Trim(), out page);
            if (page < 1 || page > PageCount())
            {
                // Rebinds at the current page before showing the message, since ShowResult hides
                // LabelE.
                ShowResult(ddlpage.SelectedIndex);
                LabelE.Text = "Page Not Found";
                LabelE.Visible = true;
                return;
            }
            // The typed page is one-based.
            ShowResult(page - 1);
        }
        catch { }
    }

    int PageSize()
    {
        int size;
        // E.g. Others with "25" gives 25; blank, zero or negative text gives 10.
        int.TryParse(DropDownListpage.SelectedValue == "Others" ? TextBoxother.Text.Trim() : DropDownListpage.SelectedValue, out size);
        return size > 0 ? size : 10;
    }

    int PageCount()
    {
        int pages = 0;
        for (int i = 1; i <= 3; i++)
        {
            DataTable dt = Session["AbsenteeRt" + i] as DataTable;
            // The page count is that of the longest kept table, by ceiling division: 23 rows at
            // size 10 give (23 + 9) / 10 = 3. With no kept table the count is 0.
            if (dt != null)
                pages = Math.Max(pages, (dt.Rows.Count + PageSize() - 1) / PageSize());
        }
        return pages;
    }

    // Binds the kept result's grids at that page and shows the paging and output controls.
    void ShowResult(int page)
    {
        GridView[] grids = { GridView1, GridView2, GridView3 };
        // There is at least one page, so the page is clamped into 0 to pages - 1 even with no
        // result.
        int pages = Math.Max(PageCount(), 1), total = 0;
        page = Math.Max(0, Math.Min(page, pages - 1));
        for (int i = 0; i < 3; i++)
        {
            DataTable dt = Session["AbsenteeRt" + (i + 1)] as DataTable;
            grids[i].Visible = dt != null;
            if (dt == null)
                continue;
            total += dt.Rows.Count;
            grids[i].AllowPaging = true;
            // The grid's own pager is hidden; ddlpage and TextBoxpage drive the page for all grids
            // together.
            grids[i].PagerSettings.Visible = false;
            grids[i].PageSize = PageSize();
            // A shorter table stays on its own last page: 5 rows at size 10 with page 2 asked give
            // index min(2, 0) = 0.
            grids[i].PageIndex = Math.Min(page, Math.Max((dt.Rows.Count + PageSize() - 1) / PageSize() - 1, 0));
            grids[i].DataSource = dt;
            grids[i].DataBind();
        }
        // Rebuilt each time, since the page count changes with the size and the kept tables.
        ddlpage.Items.Clear();
        for (int p = 1; p <= pages; p++)
            ddlpage.Items.Add(p.ToString());
        ddlpage.SelectedIndex = page;
        Buttontotal.Text = "Total Records : " + total;
        TextBoxother.Visible = DropDownListpage.SelectedValue == "Others";
        LabelE.Visible = false;
        // The note goes with GridView2, the General table.
        lblnote.Visible = GridView2.Visible;
        foreach (Control c in new Control[] { pageset_pnl, Buttontotal, lblrecord, DropDownListpage, lblpage_search, TextBoxpage, lblpage, ddlpage,
            btnPrint, lblrptname, txtexcelname, btnxl, btnprintmaster, btnditprint })
            c.Visible = true;
    }

    protected void gridview1_DataBound(object sender, GridViewRowEventArgs e)
    {
        // GridView1 and GridView3 hold Daywise and Hourwise rows, where a holiday is a whole row;
        // GridView2 holds General rows, where a holiday is one cell among others.
        try { FormatRow(e.Row, true); } catch { }
    }

    protected void gridview2_DataBound(object sender, GridViewRowEventArgs e)
    {
        try { FormatRow(e.Row, false); } catch { }
    }

    protected void gridview3_DataBound(object sender, GridViewRowEventArgs e)
    {
        try { FormatRow(e.Row, true); } catch { }
    }

    // The date shown once for its group of rows.
    protected void gridview3_DataBound(object sender, EventArgs e)
    {
        try
        {
            // Walks from the bottom so a span already gathered below passes upward: with three
            // rows of one date, the third is hidden and the second spans 2, then the second is
            // hidden and the first spans 3. RowSpan starts at 0, hence Math.Max. Only the rows of
            // the shown page are merged.
            for (int i = GridView3.Rows.Count - 1; i > 0; i--)
            {
                TableCell cell = GridView3.Rows[i].Cells[0], above = GridView3.Rows[i - 1].Cells[0];
                if (cell.Text != above.Text)
                    continue;
                above.RowSpan = Math.Max(cell.RowSpan, 1) + 1;
                cell.Visible = false;
            }
        }
        catch { }
    }

    // Header style; AB and NE cells and holidays set apart by colour.
    static void FormatRow(GridViewRow row, bool holidayRow)
    {
        if (row.RowType == DataControlRowType.Header)
        {
            row.Font.Bold = true;
            row.HorizontalAlign = HorizontalAlign.Center;
            return;
        }
        if (row.RowType != DataControlRowType.DataRow)
            return;
        // AB and NE match a whole cell (General) or an item such as "2(AB)" inside a Daywise hours
        // list.
        foreach (TableCell cell in row.Cells)
        {
            // Holiday cells are found by the " Holiday" suffix that Holiday() gives them.
            if (cell.Text.EndsWith(" Holiday"))
            {
                if (holidayRow)
                    row.BackColor = Color.LightGreen;
                else
                    cell.BackColor = Color.LightGreen;
            }
            else if (cell.Text == "AB" || cell.Text.Contains("(AB)"))
                cell.ForeColor = Color.Red;
            else if (cell.Text == "NE" || cell.Text.Contains("(NE)"))
                cell.ForeColor = Color.Blue;
        }
    }

    /// <summary>
    /// Left empty so btnxl_Click can render the grids outside the page's form without ASP.NET
    /// raising its server-form error.
    /// </summary>
    public override void VerifyRenderingInServerForm(Control control)
    {
    }

    protected void btnxl_Click(object sender, EventArgs e)
    {
        try
        {
            string name = txtexcelname.Text.Trim();
            // The name becomes the file name, so it must not be empty.
            if (name == string.Empty)
            {
                norecordlbl.Text = "Please Enter Your Report Name";
                return;
            }
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            GridView[] grids = { GridView1, GridView2, GridView3 };
            for (int i = 0; i < 3; i++)
            {
                DataTable dt = Session["AbsenteeRt" + (i + 1)] as DataTable;
                if (dt == null)
                    continue;
                grids[i].Visible = true;
                // Paging is off so every row of each kept table goes to the file, not only the
                // shown page.
                grids[i].AllowPaging = false;
                grids[i].DataSource = dt;
                grids[i].DataBind();
                grids[i].RenderControl(hw);
            }
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.AddHeader("Content-Disposition", "attachment; filename=" + name + ".xls");
            Response.Write(sw.ToString());
            // Flushing the file and then suppressing content keeps the page's own markup out of
            // it.
            Response.Flush();
            Response.SuppressContent = true;
            Response.End();
        }
        catch { }
    }

    protected void btnprintmaster_Click(object sender, EventArgs e)
    {
        try { ShowPrint(); } catch { }
    }

    protected void Button1_Click(object sender, EventArgs e)
    {
        try { ShowPrint(); } catch { }
    }

    protected void btnPrint_Click(object sender, EventArgs e)
    {
        try { ShowPrint(); } catch { }
    }

    // The print control with the shown grid, titled with the class and dates.
    void ShowPrint()
    {
        // Rebinding first makes each grid's visibility match the kept result; the first visible
        // grid is printed, or GridView3 when none is visible.
        ShowResult(ddlpage.SelectedIndex);
        GridView grid = GridView1.Visible ? GridView1 : GridView2.Visible ? GridView2 : GridView3;
        // The title joins the report name, the class (batch, degree-branch, sem, and section when
        // chosen) and the date range, with '@' between the parts.
        string title = "Absentee Report@Batch : " + ddlbatch.SelectedValue + " Degree : " + Convert.ToString(ddldegree.SelectedItem) + "-" + Convert.ToString(ddlbranch.SelectedItem)
            + " Sem : " + ddlduration.SelectedValue + (ddlsec.SelectedValue != string.Empty ? " Sec : " + ddlsec.SelectedValue : string.Empty)
            + "@From : " + txtFromDate.Text + " To : " + txtToDate.Text;
        Printcontrol.loadspreaddetails(grid, "AbsenteeRt.aspx", title, 0, null);
        Printcontrol.Visible = true;
    }
}
