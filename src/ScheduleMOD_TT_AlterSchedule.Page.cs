/*
 * Runs the alternate schedule page's class filter and Go button. On a first visit by a signed-in
 * user, Page_Load fills the batch, degree, branch, semester and section lists for the session's
 * college, sets both dates to today and the count to 1, and hides the result controls. Each filter
 * change hides old results and rebinds the lists below it. btnGo_Click checks the count, stores
 * the chosen class in Session and then calls gobutton. Page_Init must create the print control
 * first, because HideResult sets its Visible.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using FarPoint.Web.Spread;

// The alternate schedule page's controls (declared in ScheduleMOD/TT_AlterSchedule.aspx), its
// working fields, Page_Load, btnGo_Click and the class filter's list changes.
public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page
{
    protected DropDownList ddlbatch;
    protected DropDownList ddldegree;
    protected DropDownList ddlbranch;
    protected DropDownList ddlduration;
    protected DropDownList ddlsec;
    protected TextBox txtFromDate;
    protected TextBox txtToDate;
    protected TextBox txtnoofalter;
    protected TextBox txtexcelname;
    protected TextBox txtmulstaff;
    protected TextBox txtmultisubj;
    protected TextBox TextBox1;
    protected Button btnGo;
    protected Button batchbtn;
    protected Button btnsave;
    protected Button btn_remove;
    protected Button Button4;
    protected Button btnxl;
    protected Button btnprintmaster;
    protected Button btnOk;
    protected Button btnmulstaff;
    protected Button btnOKsave;
    protected Button bt_closedalter;
    protected LinkButton lb2;
    protected Label frmlbl;
    protected Label tolbl;
    protected Label tofromlbl;
    protected Label lblnoofalter;
    protected Label norecordlbl;
    protected Label lblcellerrmsg;
    protected Label lblrptname;
    protected Label lblmulstaff;
    protected Label errmsg;
    protected Label semmsglbl;
    protected Label Label12;
    protected Panel Panel3;
    protected Panel treepanel;
    protected Panel pmulstaff;
    protected Panel pnlmultisubj;
    protected Panel sem_schedule;
    protected Panel Div3;
    protected PlaceHolder phprint;
    protected TreeView subjtree;
    protected CheckBox chkappend;
    protected CheckBox chk_multisubj;
    protected CheckBox chkmulstaff;
    protected CheckBoxList chkmullsstaff;
    protected CheckBoxList chklistmultisubj;
    protected FpSpread SpdInfo;
    protected FpSpread FpSpread1;
    protected FpSpread semspread;
    protected FpSpread freestaff;
    protected usercontrols_newprintmaster_ascx Printcontrol;

    SqlCommand cmd;
    SqlCommand cmd1a;
    SqlCommand cmd4a;
    SqlCommand subjectListCommand;
    int intNHrs = 0;
    int SchOrder = 0;
    int nodays = 0;
    bool Cellclickeve = false;
    bool semclick = false;
    bool cellclick1 = false;

    protected void Page_Init(object sender, EventArgs e)
    {
        // The print control is built in code and added to phprint here, in Page_Init, so it
        // already exists when Page_Load calls HideResult.
        Printcontrol = new usercontrols_newprintmaster_ascx();
        Printcontrol.ID = "Printcontrol";
        Printcontrol.InitializeAsUserControl(this);
        phprint.Controls.Add(Printcontrol);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // With no usercode in Session, the request is sent to ~/Default.aspx and nothing else on
        // the page runs.
        if (Session["usercode"] == null)
        {
            Response.Redirect("~/Default.aspx");
            return;
        }
        try
        {
            // collegecode is read again on every postback, not only the first visit, because
            // BindBranchAndBelow uses it when the degree changes.
            collegecode = Convert.ToString(Session["collegecode"]);
            if (!IsPostBack)
            {
                // Batch and degree are bound first, because BindBranchAndBelow reads their
                // SelectedValue to fill the branch, semester and section lists.
                ClassFilter.BindBatch(ddlbatch, collegecode);
                ClassFilter.BindDegree(ddldegree, collegecode);
                BindBranchAndBelow();
                txtFromDate.Text = DateTime.Today.ToString("dd/MM/yyyy");
                txtToDate.Text = DateTime.Today.ToString("dd/MM/yyyy");
                txtnoofalter.Text = "1";
                HideResult();
            }
        }
        catch
        {
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            int noofalter = 0;
            // The count must parse as a positive integer after trimming: " 3 " passes as 3, while
            // "0", "-2" or "abc" show the message and return before Session is touched.
            if (!int.TryParse(txtnoofalter.Text.Trim(), out noofalter) || noofalter <= 0)
            {
                lblnoofalter.Text = "Enter the number of alternate schedules";
                lblnoofalter.Visible = true;
                return;
            }
            // Session's degree_code takes the branch list's value and semester takes the duration
            // list's value; all four are set before gobutton runs.
            Session["batch_year"] = Convert.ToString(ddlbatch.SelectedValue);
            Session["degree_code"] = Convert.ToString(ddlbranch.SelectedValue);
            Session["semester"] = Convert.ToString(ddlduration.SelectedValue);
            Session["section"] = Convert.ToString(ddlsec.SelectedValue);
            gobutton();
        }
        catch
        {
        }
    }

    protected void ddlbatch_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            HideResult();
            // Semester and section depend on batch and branch, so both are rebound here; the
            // branch list depends only on degree and is kept.
            ClassFilter.BindSem(ddlduration, ddlbatch.SelectedValue, ddlbranch.SelectedValue);
            ClassFilter.BindSec(ddlsec, ddlbatch.SelectedValue, ddlbranch.SelectedValue);
        }
        catch
        {
        }
    }

    protected void ddldegree_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            HideResult();
            BindBranchAndBelow();
        }
        catch
        {
        }
    }

    protected void ddlbranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A branch change needs the same rebinding as a batch change, so it reuses that handler.
        ddlbatch_SelectedIndexChanged(sender, e);
    }

    protected void ddlduration_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            HideResult();
            // Only sections are rebound; BindSec is given batch and branch, not the chosen
            // semester.
            ClassFilter.BindSec(ddlsec, ddlbatch.SelectedValue, ddlbranch.SelectedValue);
        }
        catch
        {
        }
    }

    private void BindBranchAndBelow()
    {
        // The branch list is bound first, so BindSem and BindSec read the SelectedValue of the new
        // branch list and not a stale one.
        ClassFilter.BindBranch(ddlbranch, ddldegree.SelectedValue, collegecode);
        ClassFilter.BindSem(ddlduration, ddlbatch.SelectedValue, ddlbranch.SelectedValue);
        ClassFilter.BindSec(ddlsec, ddlbatch.SelectedValue, ddlbranch.SelectedValue);
    }

    // Hides what only a result shows; runs on the first visit and whenever the class changes.
    private void HideResult()
    {
        Panel3.Visible = false;
        treepanel.Visible = false;
        sem_schedule.Visible = false;
        semspread.Visible = false;
        semmsglbl.Visible = false;
        Div3.Visible = false;
        batchbtn.Visible = false;
        btnsave.Visible = false;
        btn_remove.Visible = false;
        Printcontrol.Visible = false;
        pmulstaff.Visible = false;
        txtmulstaff.Visible = false;
        lblmulstaff.Visible = false;
        btnmulstaff.Visible = false;
    }
}
