/*
 * Lets a user pick replacement subjects and staff for one cell of an alternate timetable. treeload
 * builds a subject tree from the syllabus for the degree, semester and batch held in Session.
 * Selecting a subject in that tree adds a row to FpSpread1 with a staff combo box filled from
 * staff_selector. btnOk then packs those rows into the cell to the right of the active SpdInfo
 * cell, with readable text in Text and subject and staff codes in Note.
 * SpdInfo_SelectedIndexChanged is driven by the Cellclickeve and semclick flags: it either opens
 * the tree for editing or copies a day of semspread into the active SpdInfo column.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Data.SqlClient;
public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page
{
    /// <summary>
    /// Runs the raw query text on the shared getcon and returns the first column of the first row
    /// as a string. It returns "" when there is no row and when anything throws, so callers cannot
    /// tell "no data" from "error".
    /// </summary>
    public string GetFunction(string Att_strqueryst)
    {
        try
        {
            // Closing before opening lets the method run whether or not an earlier call left
            // getcon open, because SqlConnection.Open on an already open connection throws.
            getcon.Close();
            getcon.Open();
            SqlDataReader valufromda;
            SqlCommand mastercommand = new SqlCommand(Att_strqueryst, getcon);
            valufromda = mastercommand.ExecuteReader();
            valufromda.Read();
            if (valufromda.HasRows == true)
            {
                return (valufromda[0].ToString());
            }
            else
                return "";
        }
        catch { return ""; }
    }
    /// <summary>
    /// Parameterised version of GetFunction. It returns the first column of the first row from
    /// getcon, or "" when there is no row or any exception occurs. Callers in this class test that
    /// "" (for example, Convert.ToInt32 on the period count throws on it), so the empty-string
    /// contract matters.
    /// </summary>
    private string GetScalarValue(string query, params SqlParameter[] parameters)
    {
        try
        {
            getcon.Close();
            getcon.Open();
            SqlCommand command = new SqlCommand(query, getcon);
            command.Parameters.AddRange(parameters);
            // The using block disposes the reader, so getcon has no open reader left when the next
            // call closes and reopens it.
            using (SqlDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    return reader[0].ToString();
                }
                return "";
            }
        }
        catch { return ""; }
    }
    /// <summary>
    /// Looks up syllabus_year in syllabus_master on SecondaryConnection. It returns "-1" when no
    /// row matches or the value is a single NUL character, and returns "" if anything throws.
    /// treeload treats only "-1" as "no syllabus", so an exception still lets the tree queries run
    /// with an empty year.
    /// </summary>
    private string GetSyllabusYear(string degree_code, string batch_year, string sem)
    {
        try
        {
            string syllabus_year = string.Empty;
            SecondaryConnection.Close();
            SecondaryConnection.Open();
            SqlCommand syllabusCommand = new SqlCommand("select syllabus_year from syllabus_master where degree_code=@degree_code and semester =@semester and batch_year=@batch_year ", SecondaryConnection);
            // The three query parameters take their values from Session["degree_code"],
            // Session["semester"] and Session["batch_year"], not from the method's arguments.
            syllabusCommand.Parameters.AddWithValue("@degree_code", Session["degree_code"]);
            syllabusCommand.Parameters.AddWithValue("@semester", Session["semester"]);
            syllabusCommand.Parameters.AddWithValue("@batch_year", Session["batch_year"]);
            SqlDataReader syllabusReader = syllabusCommand.ExecuteReader();
            syllabusReader.Read();
            if (syllabusReader.HasRows == true)
            {
                // A stored value consisting of just a NUL character is treated the same as no row
                // and mapped to "-1".
                if (syllabusReader[0].ToString() == "\0")
                {
                    syllabus_year = "-1";
                }
                else
                {
                    syllabus_year = syllabusReader[0].ToString();
                }
            }
            else
            {
                syllabus_year = "-1";
            }
            return syllabus_year;
        }
        catch { return ""; }
    }


    /// <summary>
    /// Handles a subject being picked in subjtree. For every selected child node (a subject whose
    /// Value is the subject number), it writes one FpSpread1 row: column 0 holds the subject name
    /// with the subject number in its Tag, and column 1 holds a staff combo box. The staff are
    /// everyone in staff_selector for that subject and batch (and section, when set). Errors are
    /// shown in norecordlbl.
    /// </summary>
    protected void subjtree_SelectedNodeChanged(object sender, System.EventArgs e)
    {
        try
        {
            lblmulstaff.Visible = false;
            txtmulstaff.Visible = false;
            pmulstaff.Visible = false;
            btnmulstaff.Visible = false;
            // The multi-staff controls are hidden and chkmullsstaff is emptied on every selection,
            // and then refilled below with the staff of the chosen subject.
            chkmullsstaff.Items.Clear();
            txtmulstaff.Text = "---Select---";
            chkmulstaff.Checked = false;
            int i = 0;
            string staffcode = "";
            string staffnames = string.Empty;
            subjtree.Visible = true;
            FpSpread1.Visible = true;
            chkappend.Visible = true;
            btnOk.Visible = true;
            treepanel.Visible = true;
            FpSpread1.ActiveSheetView.AutoPostBack = false;
            int ft = 0;
            // Only two levels are scanned: top nodes are subject types and their children are
            // subjects, matching the shape treeload builds.
            for (int par = 0; par < subjtree.Nodes.Count; par++)
            {
                for (int i1 = 0; i1 < subjtree.Nodes[par].ChildNodes.Count; i1++)
                {
                    if (subjtree.Nodes[par].ChildNodes[i1].Selected)
                    {
                        string section = string.Empty;
                        // An empty Session["section"] drops the section filter entirely, and
                        // @section is added to the command only when this clause is used.
                        if (Session["section"].ToString() == "")
                        {
                            section = string.Empty;
                        }
                        else
                        {
                            section = " and sections=@section";
                        }
                        // With chkappend checked, the subject is added as a new row below the
                        // existing ones. Otherwise FpSpread1 is cut back to this one subject.
                        if (chkappend.Checked == true)
                        {
                            // The new row is always the last one, so ft = RowCount - 1. With 2
                            // rows already present, ft becomes 2.
                            FpSpread1.Sheets[0].RowCount = FpSpread1.Sheets[0].RowCount + 1;
                            ft = FpSpread1.Sheets[0].RowCount - 1;
                            FpSpread1.Sheets[0].Rows[ft].Font.Name = "Book Antiqua";
                            FpSpread1.Sheets[0].Rows[ft].Font.Size = FontUnit.Medium;
                            FpSpread1.Sheets[0].RowHeader.Cells[0, 0].Font.Name = "Book Antiqua";
                            FpSpread1.Sheets[0].RowHeader.Cells[0, 0].Font.Size = FontUnit.Medium;
                            FpSpread1.Sheets[0].RowHeader.Cells[0, 0].Font.Bold = true;
                            FpSpread1.Sheets[0].SetText(ft, 0, subjtree.Nodes[par].ChildNodes[i1].Text);
                            FpSpread1.Sheets[0].Cells[ft, 0].Tag = subjtree.Nodes[par].ChildNodes[i1].Value;
                            string subj_no = subjtree.Nodes[par].ChildNodes[i1].Value;
                            // The subject number goes through Convert.ToInt32 before being joined
                            // into the SQL, so a non-numeric node value throws and the outer catch
                            // shows the error instead of the selection.
                            string strstaff = "select staff_code,staff_name from staffmaster where staff_code in (select staff_code from staff_selector where subject_no = " + Convert.ToInt32(subj_no) + " and batch_year=@batch_year  " + section + ")";
                            DataSet dss = new DataSet();
                            SqlCommand staffCommand = new SqlCommand(strstaff, ConnectionFour);
                            staffCommand.Parameters.AddWithValue("@batch_year", Session["batch_year"]);
                            if (section != "")
                            {
                                staffCommand.Parameters.AddWithValue("@section", Session["section"].ToString());
                            }
                            SqlDataAdapter staffAdapter = new SqlDataAdapter(staffCommand);
                            staffAdapter.Fill(dss);
                            // The array has one slot more than the staff count so an "All" entry
                            // can follow the staff. With 2 staff rows it has length 3.
                            string[] staffitems = new string[dss.Tables[0].Rows.Count + 1];
                            for (i = 0; i < dss.Tables[0].Rows.Count; i++)
                            {
                                // Each staff member appears as "Name-Code" in the combo box and in
                                // chkmullsstaff. staffcode collects codes joined by '-' and
                                // staffnames collects entries joined by ';'. Staff A/S1 and B/S2
                                // give staffcode "S1-S2" and staffnames "A-S1;B-S2".
                                staffitems[i] = dss.Tables[0].Rows[i][1].ToString() + "-" + dss.Tables[0].Rows[i][0].ToString();
                                chkmullsstaff.Items.Add(dss.Tables[0].Rows[i][1].ToString() + "-" + dss.Tables[0].Rows[i][0].ToString());
                                if (staffcode == "")
                                {
                                    staffcode = dss.Tables[0].Rows[i][0].ToString();
                                    staffnames = dss.Tables[0].Rows[i][1].ToString() + "-" + dss.Tables[0].Rows[i][0].ToString();
                                }
                                else
                                {
                                    staffcode = staffcode + "-" + dss.Tables[0].Rows[i][0].ToString();
                                    staffnames = staffnames + ";" + dss.Tables[0].Rows[i][1].ToString() + "-" + dss.Tables[0].Rows[i][0].ToString();
                                }
                            }
                            // GetUpperBound(0) > 0 holds whenever at least one staff row was
                            // found, so "All" lands in the spare last slot, e.g.
                            // ["A-S1","B-S2","All"]. With no staff, the array is a single empty
                            // slot and gets no "All".
                            if (staffitems.GetUpperBound(0) > 0)
                            {
                                staffitems[i] = "All";
                            }
                            // The multi-staff picker is offered only when the subject has more
                            // than one staff member.
                            if (dss.Tables[0].Rows.Count > 1)
                            {
                                lblmulstaff.Visible = true;
                                txtmulstaff.Visible = true;
                                btnmulstaff.Visible = true;
                                pmulstaff.Visible = true;
                            }
                            FarPoint.Web.Spread.ComboBoxCellType staffcell = new FarPoint.Web.Spread.ComboBoxCellType(staffitems);
                            // Column 1's Tag keeps all staff codes (used by btnOk when "All" is
                            // chosen), and its Value starts as every staff entry joined by ';'.
                            FpSpread1.Sheets[0].Cells[ft, 1].CellType = staffcell;
                            FpSpread1.Sheets[0].Cells[ft, 1].Tag = staffcode;
                            FpSpread1.Sheets[0].Cells[ft, 1].Value = staffnames;
                            ConnectionThree.Close();
                            FpSpread1.SaveChanges();
                            treepanel.Visible = true;
                        }
                        else
                        {
                            // Setting RowCount to 0 and then 1 clears every earlier row, so only
                            // the newly selected subject remains at row 0.
                            FpSpread1.Sheets[0].RowCount = 0;
                            FpSpread1.Sheets[0].RowCount = 1;
                            ft = 0;
                            FpSpread1.Sheets[0].SetText(ft, 0, subjtree.Nodes[par].ChildNodes[i1].Text);
                            FpSpread1.Sheets[0].Cells[ft, 0].Tag = subjtree.Nodes[par].ChildNodes[i1].Value;
                            string subj_no = subjtree.Nodes[par].ChildNodes[i1].Value;
                            FpSpread1.Sheets[0].Rows[ft].Font.Name = "Book Antiqua";
                            FpSpread1.Sheets[0].Rows[ft].Font.Size = FontUnit.Medium;
                            // This branch opens ConnectionFour itself. The close after the
                            // branches runs for both append and replace paths.
                            ConnectionFour.Open();
                            cmd4a = new SqlCommand("select staff_code,staff_name from staffmaster where staff_code in (select staff_code from staff_selector where subject_no = " + Convert.ToInt32(subj_no) + " and batch_year=@batch_year " + section + ")", ConnectionFour);
                            cmd4a.Parameters.AddWithValue("@batch_year", Session["batch_year"].ToString());
                            if (section != "")
                            {
                                cmd4a.Parameters.AddWithValue("@section", Session["section"].ToString());
                            }
                            SqlDataAdapter sda4a = new SqlDataAdapter(cmd4a);
                            DataSet ds4a = new DataSet();
                            sda4a.Fill(ds4a);
                            string[] staffitems = new string[ds4a.Tables[0].Rows.Count + 1];
                            for (i = 0; i < ds4a.Tables[0].Rows.Count; i++)
                            {
                                staffitems[i] = ds4a.Tables[0].Rows[i][1].ToString() + "-" + ds4a.Tables[0].Rows[i][0].ToString();
                                chkmullsstaff.Items.Add(ds4a.Tables[0].Rows[i][1].ToString() + "-" + ds4a.Tables[0].Rows[i][0].ToString());
                                if (staffcode == "")
                                {
                                    staffcode = ds4a.Tables[0].Rows[i][0].ToString();
                                    staffnames = ds4a.Tables[0].Rows[i][1].ToString() + "-" + ds4a.Tables[0].Rows[i][0].ToString();
                                }
                                else
                                {
                                    staffcode = staffcode + "-" + ds4a.Tables[0].Rows[i][0].ToString();
                                    staffnames = staffnames + ";" + ds4a.Tables[0].Rows[i][1].ToString() + "-" + ds4a.Tables[0].Rows[i][0].ToString();
                                }
                            }
                            if (staffitems.GetUpperBound(0) > 0)
                            {
                                staffitems[i] = "All";
                            }
                            if (ds4a.Tables[0].Rows.Count > 1)
                            {
                                lblmulstaff.Visible = true;
                                txtmulstaff.Visible = true;
                                btnmulstaff.Visible = true;
                                pmulstaff.Visible = true;
                            }
                            FarPoint.Web.Spread.ComboBoxCellType staffcell = new FarPoint.Web.Spread.ComboBoxCellType(staffitems);
                            // Only the replace path posts back when the staff combo changes. The
                            // append path leaves the combo's AutoPostBack unset.
                            staffcell.AutoPostBack = true;
                            FpSpread1.Sheets[0].Cells[ft, 1].CellType = staffcell;
                            FpSpread1.Sheets[0].Cells[ft, 1].Tag = staffcode;
                            FpSpread1.Sheets[0].Cells[ft, 1].Value = staffnames;
                            treepanel.Visible = true;
                        }
                        btnOk.Visible = true;
                        chkappend.Visible = true;
                        FpSpread1.Visible = true;
                        // FpSpread1.SaveChanges after each row keeps the grid's changes before
                        // btnOk reads them back.
                        ConnectionFour.Close();
                        FpSpread1.SaveChanges();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            norecordlbl.Text = ex.Message;
            norecordlbl.Visible = true;
        }
    }


    /// <summary>
    /// Handles the "Remove" button column that treeload puts on FpSpread1. It deletes the active
    /// row and keeps the tree and grid visible. Failures are ignored silently.
    /// </summary>
    protected void FpSpread1_ButtonCommand(object sender, FarPoint.Web.Spread.SpreadCommandEventArgs e)
    {
        try
        {
            subjtree.Visible = true;
            FpSpread1.Visible = true;
            chkappend.Visible = true;
            btnOk.Visible = true;
            treepanel.Visible = true;
            int activerow = 0;
            activerow = FpSpread1.ActiveSheetView.ActiveRow;
            // The active row is the row whose Remove button was pressed, so exactly that subject
            // row is dropped.
            FpSpread1.Sheets[0].RemoveRows(activerow, 1);
        }
        catch
        {
        }
    }
    /// <summary>
    /// Turns the FpSpread1 rows into one timetable entry in SpdInfo. The entry goes into the cell
    /// just right of the active cell: Text gets a readable "SubjectName-StaffCode-Type" list, and
    /// Note gets a "SubjectNo-StaffCodes-Type" list. Type is "L" for a lab subject and "S"
    /// otherwise. Exceptions are shown with full detail in norecordlbl.
    /// </summary>
    public void btnOk_Click(object sender, EventArgs e)
    {
        try
        {
            int row = SpdInfo.ActiveSheetView.ActiveRow;
            int col = SpdInfo.ActiveSheetView.ActiveColumn;
            // The result is written to column col + 1, so nothing happens when the active cell is
            // in the last column.
            if ((col + 1) < SpdInfo.Sheets[0].ColumnCount)
            {
                string subjno = string.Empty;
                string repsubjname = "";
                string strmulappsem = string.Empty;
                string sta_no = string.Empty;
                string staffname = "";
                string altstaffnameno = "";
                string staffcode = "";
                // Without chk_multisubj, staff come from each row's combo box. With it, the same
                // checked staff from chklistmultisubj are applied to every subject row.
                if (chk_multisubj.Checked == false)
                {
                    // Validation pass: any row without a chosen staff name stops the click with
                    // "Select Staff name" and keeps the editing controls shown. Rows that pass
                    // hide the tree and grid and show btnsave.
                    for (int srow = 0; srow <= (FpSpread1.Sheets[0].RowCount - 1); srow++)
                    {
                        FpSpread1.SaveChanges();
                        staffname = Convert.ToString(FpSpread1.Sheets[0].GetText(srow, 1));
                        staffcode = Convert.ToString(FpSpread1.Sheets[0].Cells[srow, 1].Tag);
                        // "System.Object" as the cell text is treated the same as an empty
                        // selection.
                        if (staffname == "" || staffname == "System.Object")
                        {

                            subjtree.Visible = true;
                            FpSpread1.Visible = true;
                            chkappend.Visible = true;
                            btnOk.Visible = true;
                            errmsg.Visible = true;
                            treepanel.Visible = true;
                            errmsg.ForeColor = Color.Red;
                            errmsg.Text = "Select Staff name";
                            return;
                        }
                        btnsave.Enabled = true;
                        subjtree.Visible = false;
                        FpSpread1.Visible = false;
                        chkappend.Visible = false;
                        btnOk.Visible = false;
                        treepanel.Visible = false;
                        btnsave.Visible = true;
                        errmsg.Visible = false;
                        lblmulstaff.Visible = false;
                        txtmulstaff.Visible = false;
                        pmulstaff.Visible = false;
                        btnmulstaff.Visible = false;
                    }
                    // With no subject rows, the validation loop never ran, so this check is what
                    // asks the user to pick a subject from the tree.
                    if (FpSpread1.Sheets[0].RowCount == 0)
                    {
                        subjtree.Visible = true;
                        FpSpread1.Visible = true;
                        chkappend.Visible = true;
                        btnOk.Visible = true;
                        errmsg.Visible = true;
                        errmsg.Text = "Select Subject name for alternate schedule from tree view";
                        errmsg.ForeColor = Color.Red;
                        return;
                    }
                    // Second pass: builds strmulappsem (codes, for the Note) and repsubjname
                    // (names, for the Text), one ';'-separated entry per row or per staff.
                    for (int srow = 0; srow <= FpSpread1.Sheets[0].RowCount - 1; srow++)
                    {
                        altstaffnameno = string.Empty;
                        sta_no = string.Empty;
                        staffname = Convert.ToString(FpSpread1.Sheets[0].GetText(srow, 1));
                        string[] strarr1 = new string[0];
                        // When the staff text is empty, strarr1 stays empty, so this row adds
                        // nothing to repsubjname.
                        if (staffname != "" && staffname != null)
                        {
                            if (staffname != "All")
                            {
                                // A staff text like "Name-S01" (several joined by ';') splits into name/code pairs, so
                                // even indexes are names and odd ones codes; a name that itself
                                // contains '-' would shift the pairs.
                                string[] strarr = staffname.Split(new Char[] { '-', ';' });
                                // The split is walked two items at a time. "A-S1;B-S2" gives
                                // [A,S1,B,S2], which yields altstaffnameno "A-B", sta_no "S1-S2"
                                // and strarr1 [S1,S2]. An odd item count makes i + 1 run past the
                                // end and throw.
                                for (int i = 0; i <= strarr.GetUpperBound(0); i = i + 2)
                                {
                                    if (sta_no == "")
                                    {
                                        altstaffnameno = strarr[i].ToString();
                                        sta_no = strarr[i + 1].ToString();
                                    }
                                    else
                                    {
                                        altstaffnameno = altstaffnameno + "-" + strarr[i].ToString();
                                        sta_no = sta_no + "-" + strarr[i + 1].ToString();
                                    }
                                    Array.Resize(ref strarr1, strarr1.Length + 1);
                                    strarr1[strarr1.Length - 1] = strarr[i + 1].ToString();
                                }
                            }
                            else
                            {
                                // Choosing "All" takes every staff code from the Tag that
                                // subjtree_SelectedNodeChanged stored, e.g. "S1-S2" becomes
                                // [S1,S2].
                                sta_no = FpSpread1.Sheets[0].Cells[srow, 1].Tag.ToString();
                                string[] strarr = sta_no.Split(new Char[] { '-' });
                                for (int i = 0; i <= strarr.GetUpperBound(0); i++)
                                {
                                    Array.Resize(ref strarr1, strarr1.Length + 1);
                                    strarr1[strarr1.Length - 1] = strarr[i].ToString();
                                }
                            }
                        }
                        // The subject number comes from the column 0 Tag, which was set from the
                        // tree node's Value.
                        subjno = FpSpread1.Sheets[0].Cells[srow, 0].Tag.ToString();
                        string sub_type = subjtree.SelectedNode.Parent.Text.ToString();
                        // A lab value of "1" or "true" (case-insensitive) marks the subject as lab
                        // ("L"). Anything else, including "" from a failed lookup, counts as "S".
                        string isLab = GetScalarValue("select lab from sub_sem,Subject where Subject.subtype_no=sub_sem.subtype_no and subject_no=@subject_no", new SqlParameter("@subject_no", subjno));
                        if (isLab.Trim() == "1" || isLab.Trim().ToLower() == "true")
                        {
                            isLab = "L"; // for Lab
                        }
                        else
                        {
                            isLab = "S";
                        }
                        string subjectname = GetScalarValue("select subject_name from subject where subject_no=@subject_no", new SqlParameter("@subject_no", subjno.ToString())).Trim();
                        // Both branches append the same "subjno-staffcodes-type" form, e.g.
                        // subject 101 with staff S1 and S2, not a lab, gives "101-S1-S2-S".
                        if (staffname != "All")
                        {
                            if (repsubjname == "")
                            {
                                strmulappsem = subjno + "-" + sta_no + "-" + isLab;
                            }
                            else
                            {
                                strmulappsem = strmulappsem + ";" + subjno + "-" + sta_no + "-" + isLab;
                            }
                        }
                        else
                        {
                            if (repsubjname == "")
                            {
                                strmulappsem = subjno + "-" + sta_no + "-" + isLab;
                            }
                            else
                            {
                                strmulappsem = strmulappsem + ";" + subjno + "-" + sta_no + "-" + isLab;
                            }
                        }
                        // repsubjname gets one entry per staff code. Subject "Maths" with staff S1
                        // and S2 gives "Maths-S1-S;Maths-S2-S".
                        foreach (string stcode in strarr1)
                        {
                            if (repsubjname == "")
                            {
                                repsubjname = subjectname + "-" + stcode + "-" + isLab;
                            }
                            else
                            {
                                repsubjname = repsubjname + ";" + subjectname + "-" + stcode + "-" + isLab;
                            }
                        }
                    }
                }
                else
                {
                    // Multi-subject path: for every subject row, each checked chklistmultisubj
                    // item ("Name-Code") contributes its code. The same staff set is therefore
                    // attached to each subject.
                    for (int srow = 0; srow <= FpSpread1.Sheets[0].RowCount - 1; srow++)
                    {
                        string[] strarr1 = new string[0];
                        staffcode = string.Empty;
                        // subjno is set only inside this loop. If no item is checked, it keeps its
                        // value from the previous row, or "" on the first row.
                        for (int l1c = 0; l1c < chklistmultisubj.Items.Count; l1c++)
                        {
                            if (chklistmultisubj.Items[l1c].Selected == true)
                            {
                                staffname = chklistmultisubj.Items[l1c].Text;
                                string[] strarr = staffname.Split(new Char[] { '-' });
                                altstaffnameno = strarr[0].ToString();
                                sta_no = strarr[1].ToString();
                                // The text is split on '-' and index 1 is taken as the code, so
                                // each checked item must contain at least one '-'.
                                subjno = FpSpread1.Sheets[0].Cells[srow, 0].Tag.ToString();
                                if (staffcode == "")
                                {
                                    staffcode = sta_no;
                                }
                                else
                                {
                                    staffcode = staffcode + "-" + sta_no;
                                }
                                Array.Resize(ref strarr1, strarr1.Length + 1);
                                strarr1[strarr1.Length - 1] = sta_no.ToString();
                            }
                        }
                        string sub_type = subjtree.SelectedNode.Parent.Text.ToString();
                        string isLab = GetScalarValue("select lab from sub_sem,Subject where Subject.subtype_no=sub_sem.subtype_no and subject_no=@subject_no", new SqlParameter("@subject_no", subjno));
                        if (isLab.Trim() == "1" || isLab.Trim().ToLower() == "true")
                        {
                            isLab = "L"; // for Lab
                        }
                        else
                        {
                            isLab = "S";
                        }
                        string subjectname = GetScalarValue("select subject_name from subject where subject_no=@subject_no", new SqlParameter("@subject_no", subjno.ToString())).Trim();
                        // Each row adds "subjno-code1-code2-type" to the Note list, and the loop
                        // below adds one display entry per checked staff code.
                        if (repsubjname == "")
                        {
                            strmulappsem = subjno + "-" + staffcode + "-" + isLab;
                        }
                        else
                        {
                            strmulappsem = strmulappsem + ";" + subjno + "-" + staffcode + "-" + isLab;
                        }
                        foreach (string stcode in strarr1)
                        {
                            if (repsubjname == "")
                            {
                                repsubjname = subjectname + "-" + stcode + "-" + isLab;
                            }
                            else
                            {
                                repsubjname = repsubjname + ";" + subjectname + "-" + stcode + "-" + isLab;
                            }
                        }
                    }
                }
                // Text carries the names for display and Note carries the numbers, and
                // SpdInfo_SelectedIndexChanged later reads Notes of the same form from semspread.
                SpdInfo.Sheets[0].Cells[row, col + 1].Text = repsubjname.ToString();
                SpdInfo.Sheets[0].Cells[row, col + 1].Note = strmulappsem.ToString();
                FarPoint.Web.Spread.SheetView actview = SpdInfo.ActiveSheetView;
                // Moving the active cell to the filled column makes the new entry the current
                // selection in SpdInfo.
                actview.ActiveColumn = col + 1;
                actview.ActiveRow = row;
            }
        }
        catch (Exception ee)
        {
            norecordlbl.Text = ee.ToString();
            norecordlbl.ForeColor = Color.Red;
            norecordlbl.Visible = true;
        }
    }


    /// <summary>
    /// Click handler for SpdInfo whose work depends on the Cellclickeve and semclick flags. With
    /// Cellclickeve it decides whether the clicked cell can be edited and opens the subject tree or
    /// the semester schedule. With semclick it copies the chosen semspread day into the active
    /// SpdInfo column, period by period. Errors go to norecordlbl.
    /// </summary>
    protected void SpdInfo_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (Cellclickeve == true)
            {
                lblmulstaff.Visible = false;
                txtmulstaff.Visible = false;
                pmulstaff.Visible = false;
                btnmulstaff.Visible = false;
                // The remove button is offered only for a cell that already has text.
                if (SpdInfo.Sheets[0].Cells[SpdInfo.Sheets[0].ActiveRow, SpdInfo.Sheets[0].ActiveColumn].Text != "")
                {
                    btn_remove.Visible = true;
                }
                else
                {
                    btn_remove.Visible = false;
                }
                int r = SpdInfo.ActiveSheetView.ActiveRow;
                int c = SpdInfo.ActiveSheetView.ActiveColumn;
                string days = SpdInfo.Sheets[0].Cells[r, c].Text;
                bool rt = SpdInfo.Sheets[0].Cells[r, c].Locked;
                // A locked cell only shows the semester schedule, disabled, with a "can't edit"
                // message, and the handler stops here.
                if (rt == true)
                {
                    sem_schedule.Visible = true;
                    semspread.Visible = true;
                    semmsglbl.Visible = false;
                    subjtree.Visible = false;
                    chkappend.Visible = false;
                    btnOk.Visible = false;
                    btn_remove.Visible = false;
                    treepanel.Visible = false;
                    sem_schedule.Enabled = false;
                    lblcellerrmsg.Visible = true;
                    lblcellerrmsg.Text = "You Can't Edit This Details";
                    return;
                }
                // ActiveRow is -1 when no row is active, and then the tree is not rebuilt.
                if (r != -1)
                {
                    string scheduleapp = SpdInfo.Sheets[0].ColumnHeader.Cells[1, c].Text;
                    // Header row 1 of the column names the column type. In a "Schedule List"
                    // column the tree is shown for every cell except one reading "Sunday".
                    if (scheduleapp == "Schedule List")
                    {
                        if (days != "Sunday")
                        {
                            treepanel.Visible = true;
                            subjtree.Visible = true;
                            FpSpread1.Sheets[0].RowCount = 0;
                        }
                    }
                    treeload();
                }
                // The column header is split on spaces, and its third word, if there is one, is
                // read as the number of days. A header whose words are "Alternate", any word, "2"
                // gives noofdays = 2. A non-numeric third word throws here.
                string headertext = SpdInfo.Sheets[0].ColumnHeader.Cells[1, c].Text;
                string[] headerwords = headertext.Split(new Char[] { ' ' });
                int noofdays = 0;
                if (headerwords.GetUpperBound(0) >= 2)
                {
                    noofdays = Convert.ToInt32(headerwords[2]);
                }
                // A non-numeric txtnoofalter throws and the outer catch shows the error instead of
                // the rest of the click.
                int alt = Convert.ToInt32(txtnoofalter.Text);
                // In an "Alternate" column, any cell other than "Sunday" opens the semester
                // schedule through sem_schedule_Click instead of the tree.
                if (headerwords[0].ToString() == "Alternate")
                {
                    if(days!="Sunday")
                    {
                        sem_schedule.Visible = true;
                        semspread.Visible = true;
                        semmsglbl.Visible = false;
                        subjtree.Visible = false;
                        chkappend.Visible = false;
                        btnOk.Visible = false;
                        sem_schedule_Click();
                        sem_schedule.Enabled = true;
                    }
                }
                // While the header's day count is below the number entered in txtnoofalter and the
                // cell has text, the tree and an empty FpSpread1 are shown for adding subjects.
                if (noofdays < alt && days.Trim() != "")
                {
                    treepanel.Visible = true;
                    subjtree.Visible = true;
                    FpSpread1.Sheets[0].RowCount = 0;
                }
            }

            // semclick path: the active SpdInfo column receives one semspread row. The semspread
            // row is the day, each semspread column is a period, and period ij maps to SpdInfo row
            // ij.
            if (semclick == true)
            {
                int day_count = 0;
                string periodquery = string.Empty;
                int hrterms = 0;
                int cell = 0;

                cell = SpdInfo.ActiveSheetView.ActiveColumn;
                day_count = semspread.ActiveSheetView.ActiveRow;
                MainConnection.Close();
                MainConnection.Open();
                cmd = new SqlCommand("Select No_of_hrs_per_day,schorder,nodays from periodattndschedule where degree_code=@degree_code and semester = @semester", MainConnection);
                cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                SqlDataReader drperiod = cmd.ExecuteReader();
                drperiod.Read();
                if (drperiod.HasRows == true)
                {
                    if (drperiod["No_of_hrs_per_day"].ToString() != "")
                    {
                        hrterms = Convert.ToInt32(drperiod["No_of_hrs_per_day"]);
                    }
                }
                periodquery = "select No_of_hrs_per_day from PeriodAttndSchedule where degree_code=@degree_code and semester=@semester";
                // The hour count used by the loop comes from GetScalarValue. When no schedule row
                // exists, it returns "" and Convert.ToInt32 throws, which shows the error instead
                // of copying.
                hrterms = Convert.ToInt32(GetScalarValue(periodquery, new SqlParameter("@degree_code", ddlbranch.SelectedValue.ToString()), new SqlParameter("@semester", ddlduration.SelectedValue.ToString())));
                int ij = 0;
                for (ij = 0; ij < hrterms; ij++)
                {
                    // Each period cell's Note holds "subjno-staff-...-type" entries separated by
                    // ';'. Only the first '-' part of each entry, the subject number, is used.
                    string semcellnote = semspread.Sheets[0].Cells[day_count, ij].Note.ToString();
                    string[] mulsubjno = semcellnote.Split(new Char[] { ';' });
                    for (int g = 0; g <= mulsubjno.GetUpperBound(0); g++)
                    {
                        string[] newstrarr = mulsubjno[g].Split(new Char[] { '-' });
                        if (newstrarr.GetUpperBound(0) >= 0)
                        {
                            string subjno1 = newstrarr[0].ToString();
                            if (subjno1.Trim() != "" && subjno1 != null)
                            {
                                string isLab = GetScalarValue("select lab from sub_sem,Subject where Subject.subtype_no=sub_sem.subtype_no and subject_no=@subject_no", new SqlParameter("@subject_no", subjno1.ToString()));
                                if (isLab.Trim() == "1" || isLab.ToLower().Trim() == "true")
                                {
                                    // For a lab subject, the SpdInfo cell Tag becomes
                                    // "dayorder,period". A row header Tag of "3" with period 2
                                    // gives "3,2".
                                    string dayorder = semspread.Sheets[0].RowHeader.Cells[day_count, 0].Tag.ToString();
                                    string strdayorderno = dayorder + "," + ij;
                                    SpdInfo.Sheets[0].Cells[ij, cell].Tag = strdayorderno;
                                }
                            }
                        }
                    }
                    // The period's Tag text and Note are copied as-is, then saved, and btnsave is
                    // shown so the changes can be stored.
                    SpdInfo.Sheets[0].Cells[ij, cell].Text = semspread.Sheets[0].Cells[day_count, ij].Tag.ToString();
                    SpdInfo.Sheets[0].Cells[ij, cell].Note = semspread.Sheets[0].Cells[day_count, ij].Note.ToString();
                    SpdInfo.SaveChanges();
                    btnsave.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            norecordlbl.Text = ex.Message;
            norecordlbl.Visible = true;
        }
    }


    /// <summary>
    /// Rebuilds subjtree and resets FpSpread1 for a fresh selection. Top-level nodes are subject
    /// types, and each child has the subject name as Text and the subject number as Value, which
    /// subjtree_SelectedNodeChanged and btnOk read. Any exception is swallowed, which can leave the
    /// tree empty.
    /// </summary>
    private void treeload()
    {
        try
        {
            // Clearing both the tree and the grid rows means a rebuild never keeps subjects from
            // an earlier cell.
            subjtree.Nodes.Clear();
            FpSpread1.Sheets[0].RowCount = 0;
            FpSpread1.Sheets[0].ColumnCount = 3;
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 0].Text = "Subject Name";
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 1].Text = "Staff Name";
            // The "OneCommand" push button in column 2 raises FpSpread1's ButtonCommand, which
            // FpSpread1_ButtonCommand handles by removing that row.
            FarPoint.Web.Spread.ButtonCellType btnremove = new FarPoint.Web.Spread.ButtonCellType("OneCommand", FarPoint.Web.Spread.ButtonType.PushButton, "Remove");
            FpSpread1.Sheets[0].Columns[2].CellType = btnremove;
            btnremove.Text = "Remove";
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 2].Text = "Remove";
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 0].Font.Name = "Book Antiqua";
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 0].Font.Size = FontUnit.Medium;
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 0].Font.Bold = true;
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 1].Font.Name = "Book Antiqua";
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 1].Font.Size = FontUnit.Medium;
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 1].Font.Bold = true;
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 2].Font.Name = "Book Antiqua";
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 2].Font.Size = FontUnit.Medium;
            FpSpread1.Sheets[0].ColumnHeader.Cells[0, 2].Font.Bold = true;
            int row = 0;
            int col = 0;
            string days = string.Empty;
            string alter = string.Empty;
            row = SpdInfo.ActiveSheetView.ActiveRow;
            col = SpdInfo.ActiveSheetView.ActiveColumn;
            days = SpdInfo.Sheets[0].Cells[row, col].Text;
            string[] splitday = days.Split(new Char[] { '-' });
            string dayss1 = splitday[0].ToString();
            string syll_year = string.Empty;
            // A "-1" result means no syllabus exists for the Session degree, semester and batch,
            // and the tree is left empty.
            syll_year = GetSyllabusYear(Session["degree_code"].ToString(), Session["batch_year"].ToString(), Session["semester"].ToString());
            if (syll_year != "-1")
            {
                cona.Close();
                cona.Open();
                // The subject types come from the single syll_code that matches the degree,
                // semester, syllabus year and batch, ordered by subtype_no so the tree keeps a
                // stable order.
                subjectListCommand = new SqlCommand("select distinct subject.subtype_no,subject_type from subject,sub_sem where sub_sem.subtype_no=subject.subtype_no and subject.syll_code=(select syll_code from syllabus_master where degree_code=@degree_code and semester=@semester and syllabus_year = @syllabus_year and batch_year = @batch_year) order by subject.subtype_no", cona);
                subjectListCommand.Parameters.AddWithValue("@degree_code", Session["degree_code"]);
                subjectListCommand.Parameters.AddWithValue("@semester", Session["semester"]);
                subjectListCommand.Parameters.AddWithValue("@syllabus_year", syll_year);
                subjectListCommand.Parameters.AddWithValue("@batch_year", Session["batch_year"]);
                SqlDataReader drrr = subjectListCommand.ExecuteReader();
                TreeNode t1;

                int cou = 0;
                while (drrr.Read())
                {
                    // A type whose subject_type text is "0" gets no node.
                    if (drrr["subject_type"].ToString() != "0")
                    {
                        // The subjects of each type are read on ConnectionOne, a connection
                        // separate from cona, where drrr is still open and reading.
                        ConnectionOne.Close();
                        ConnectionOne.Open();
                        cmd1a = new SqlCommand("select subject.subtype_no,subject_type,subject_no,subject_name,subject_code from subject,sub_sem where sub_sem.subtype_no=subject.subtype_no and subject.syll_code=(select syll_code from syllabus_master where degree_code=@degree_code and semester=@semester and syllabus_year = @syllabus_year and batch_year = @batch_year) and subject.subtype_no=@subtype_no order by subject.subtype_no,subject.subject_no", ConnectionOne);
                        cmd1a.Parameters.AddWithValue("@degree_code", Session["degree_code"]);
                        cmd1a.Parameters.AddWithValue("@semester", Session["semester"]);
                        cmd1a.Parameters.AddWithValue("@syllabus_year", syll_year);
                        cmd1a.Parameters.AddWithValue("@batch_year", Session["batch_year"]);
                        cmd1a.Parameters.AddWithValue("@subtype_no", drrr["subtype_no"]);
                        SqlDataReader dr1r = cmd1a.ExecuteReader();
                        // The type node's Value is cou, the count of subjects added before it. A
                        // first type with 3 subjects gets "0" and the next gets "3".
                        t1 = new TreeNode((drrr["subject_type"].ToString()), cou.ToString());
                        while (dr1r.Read())
                        {
                            t1.ChildNodes.Add(new TreeNode(dr1r["subject_name"].ToString(), dr1r["subject_no"].ToString()));
                            cou++;
                        }
                        subjtree.Nodes.Add(t1);
                    }
                }
                // Both connections are closed only after the outer reader finishes, so an
                // exception midway leaves them to the next Close/Open pair.
                cona.Close();
                ConnectionOne.Close();
            }
        }
        catch
        {
        }
    }
}
