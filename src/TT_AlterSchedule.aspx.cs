/*
 * Backs an ASP.NET page for changing class timetables. It fills a FarPoint spread row with the
 * subject chosen in a tree and the staff ticked in a checkbox list. It checks whether a staff
 * member already teaches another class in a given day-and-hour slot. It also builds in-memory
 * tables of regular and alternate timetable entries, with one column per day and hour such as
 * "mon1" to "sunN". Queries are assembled as text, and quoted values pass through SqlText before
 * they run through the DAccess2 or dirAcc helpers. Most methods catch every exception, so a
 * failure shows up as a label message, a false result, an empty dictionary or an unfilled table
 * rather than an error.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Text;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Globalization;

public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page
{
    /// <summary>
    /// Each of these fields builds its own SqlConnection object from the "DSN" application setting
    /// when the page instance is created, which happens again on every request.
    /// </summary>
    SqlConnection cona = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection SecondaryConnection = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection DarConnection = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection ConnectionOne = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection ConnectionThree = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection ConnectionFour = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection getcona = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection ConnectionFive = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection ConnectionSix = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection ConnectionEight = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection MainConnection = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection tempcon = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);
    SqlConnection getcon = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);

    /// <summary>
    /// Shared helper objects and per-request strings. QueryParams is an empty Hashtable that
    /// btnmulstaff_Click passes to select_method with a "Text" command type; nothing in this class
    /// adds entries to it.
    /// </summary>
    SqlCommand periodScheduleCommand = new SqlCommand();
    DAccess2 DataAccess = new DAccess2();
    string start_dayorder = string.Empty;
    DAccess2 dacess = new DAccess2();
    Hashtable QueryParams = new Hashtable();
    string SenderID = "";
    string Password = string.Empty;
    string group_user = "";
    string singleuser = "";
    string usercode = "";

    string collegecode = string.Empty;
    string qry = string.Empty;
    /// <summary>
    /// The data-access object that getDayOrder and SemesterandAlternateSchedule use to read whole
    /// DataTables.
    /// </summary>
    DravanoDataAccess.DravanoDirectAccess dirAcc = new DravanoDataAccess.DravanoDirectAccess();

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, and passes null
    /// through as null. For example, O'Neil becomes O''Neil. Callers wrap the result in quotes
    /// themselves, and numeric values such as subject_no are converted with Convert.ToInt32 rather
    /// than passed through here.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Writes the selected subject and the ticked staff into the last row of FpSpread1. When that
    /// subject has more than one assigned staff member, it also gives the staff cell a combo box.
    /// Any exception is shown in norecordlbl instead of propagating.
    /// </summary>
    protected void btnmulstaff_Click(object sender, EventArgs e)
    {
        try
        {

            // Holds an optional " and sections='X'" clause for the staff_selector subquery. It is
            // added only when the section list is enabled and its selected text is neither empty
            // nor "-1"; otherwise staff from every section of the batch are returned.
            string secwise = string.Empty;

            if (ddlsec.Enabled == true && ddlsec.SelectedItem.ToString() != "" && ddlsec.SelectedItem.ToString() != "-1" && ddlsec.SelectedItem.ToString() != null)
            {
                secwise = " and sections='" + SqlText(ddlsec.SelectedItem.ToString()) + "'";
            }

            // batch is used quoted in the staff query below; branch and duration are read here but
            // not used later in this method.
            string batch = ddlbatch.Text.ToString();
            string branch = ddlbranch.SelectedValue.ToString();
            string duration = ddlduration.SelectedValue.ToString();

            // count is the index of the last spread row. A value of -1 means the sheet has no
            // rows, and then the method does nothing.
            int count = FpSpread1.Sheets[0].RowCount - 1;
            if (count != -1)
            {
                // k stays fixed at the last row index, so every selected subject node below writes
                // into that same row. If several nodes are selected, the one that comes last in
                // tree order decides the final contents.
                int k = count;
                if (this.chkmullsstaff.Items.Count > 0)
                {
                    string newmulstaff = string.Empty;
                    string mulstaffcodes = string.Empty;
                    int o;
                    // Builds two parallel '-'-joined strings from the ticked items. newmulstaff
                    // keeps each item's full label. mulstaffcodes keeps only the piece after the
                    // item's last '-'. For example, items "Name1-S01" and "Name2-S02" give
                    // "Name1-S01-Name2-S02" and "S01-S02".
                    for (o = 0; o < this.chkmullsstaff.Items.Count; o++)
                    {
                        if (this.chkmullsstaff.Items[o].Selected == true)
                        {
                            string addval = this.chkmullsstaff.Items[o].Text.ToString();
                            string[] newstaff = addval.Split('-');
                            if (newmulstaff == "")
                            {
                                newmulstaff = this.chkmullsstaff.Items[o].Text.ToString();
                                mulstaffcodes = newstaff[newstaff.GetUpperBound(0)].ToString();
                            }
                            else
                            {
                                newmulstaff = newmulstaff + "-" + this.chkmullsstaff.Items[o].Text.ToString();
                                mulstaffcodes = mulstaffcodes + '-' + newstaff[newstaff.GetUpperBound(0)].ToString();
                            }
                        }
                    }
                    // i is declared outside the staff loop because, after that loop ends, it
                    // equals the number of staff rows and is used as the index of the first of the
                    // two extra combo slots.
                    int i = 0;
                    string staffnames = string.Empty;
                    string staffcodes = string.Empty;

                    // Walks only the first two levels of subjtree: each top node and its direct
                    // children. A subject is a selected child node, and its Value holds the
                    // subject number.
                    int count_tv = this.subjtree.Nodes.Count;
                    for (int itv = 0; itv < count_tv; itv++)
                    {
                        int count_tv1 = this.subjtree.Nodes[itv].ChildNodes.Count;

                        for (int jtv = 0; jtv < count_tv1; jtv++)
                        {

                            if (subjtree.Nodes[itv].ChildNodes[jtv].Selected == true)
                            {
                                this.FpSpread1.Visible = true;
                                this.subjtree.Visible = true;
                                this.chkappend.Visible = true;
                                this.btnOk.Visible = true;
                                this.treepanel.Visible = true;
                                // Column 0 shows the subject text, and its Tag keeps the subject
                                // number so later code can read it back from the cell.
                                this.FpSpread1.Sheets[0].SetText(k, 0, subjtree.Nodes[itv].ChildNodes[jtv].Text);
                                this.FpSpread1.Sheets[0].Cells[k, 0].Tag = subjtree.Nodes[itv].ChildNodes[jtv].Value;
                                string subno = subjtree.Nodes[itv].ChildNodes[jtv].Value;

                                FpSpread1.Sheets[0].Rows[k].Font.Name = "Book Antiqua";
                                FpSpread1.Sheets[0].Rows[k].Font.Size = FontUnit.Medium;

                                // Reads the staff assigned to this subject in the chosen batch
                                // (and section, if one was set) by going through staff_selector.
                                // The subject value must parse as an integer, or Convert.ToInt32
                                // throws and the catch shows the message.
                                DataSet ds1 = dacess.select_method("select staff_code,staff_name from staffmaster where staff_code in (select staff_code from staff_selector where subject_no = " + Convert.ToInt32(subno) + " and batch_year='" + SqlText(batch.ToString()) + "' " + secwise + ")", QueryParams, "Text");
                                // The combo box is built only when two or more staff are assigned.
                                // With zero or one, the cell keeps its existing type and just
                                // receives the text and tag set after this block.
                                if (ds1.Tables.Count > 0 && ds1.Tables[0].Rows.Count > 1)
                                {
                                    this.txtmulstaff.Visible = true;
                                    this.lblmulstaff.Visible = true;
                                    // The array has two slots more than the staff rows, so its
                                    // length is at least four here. Slots 0..n-1 hold "name-code"
                                    // entries, slot n holds the joined ticked-staff string and
                                    // slot n+1 holds "All". With 3 staff the length is 5, and
                                    // slots 3 and 4 get the extras.
                                    string[] comboItems = new string[ds1.Tables[0].Rows.Count + 2];
                                    string staffName = string.Empty;
                                    for (i = 0; i < ds1.Tables[0].Rows.Count; i++)
                                    {
                                        // Each combo entry is "name-code". Rows[i][1] is
                                        // staff_name and Rows[i][0] is staff_code, following the
                                        // column order of the select.
                                        comboItems[i] = ds1.Tables[0].Rows[i][1].ToString() + "-" + ds1.Tables[0].Rows[i][0].ToString();
                                        if (staffnames == "")
                                        {
                                            staffcodes = ds1.Tables[0].Rows[i][0].ToString();
                                            staffnames = ds1.Tables[0].Rows[i][1].ToString() + "-" + ds1.Tables[0].Rows[i][0].ToString();
                                        }
                                        else
                                        {
                                            staffcodes = staffcodes + "-" + ds1.Tables[0].Rows[i][0].ToString();
                                            staffnames = staffnames + ";" + ds1.Tables[0].Rows[i][1].ToString() + "-" + ds1.Tables[0].Rows[i][0].ToString();
                                        }
                                    }

                                    // Because the array length is at least four, its upper bound
                                    // is at least three and this branch runs every time the block
                                    // is reached. It fills the two trailing slots.
                                    if (comboItems.GetUpperBound(0) > 0)
                                    {
                                        comboItems[i] = newmulstaff;
                                        comboItems[i + 1] = "All";
                                    }

                                    FarPoint.Web.Spread.ComboBoxCellType staffCombo = new FarPoint.Web.Spread.ComboBoxCellType(comboItems);
                                    // AutoPostBack makes a change in the combo post the page back,
                                    // so the server sees the new staff choice straight away.
                                    staffCombo.AutoPostBack = true;
                                    this.FpSpread1.Sheets[0].Cells[k, 1].CellType = staffCombo;
                                    this.FpSpread1.Sheets[0].Cells[k, 1].Locked = false;
                                }
                                // The cell text is always the ticked-staff label string, and the
                                // Tag is the matching '-'-joined code string. This happens even
                                // when a combo was just attached with the database staff as
                                // options.
                                this.FpSpread1.Sheets[0].Cells[k, 1].Text = newmulstaff;
                                this.FpSpread1.Sheets[0].Cells[k, 1].Tag = mulstaffcodes;
                                this.treepanel.Visible = true;
                            }
                            // SaveChanges runs once for every child node visited, whether or not
                            // it was selected, and commits the pending cell edits of the spread.
                            FpSpread1.SaveChanges();
                        }
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            norecordlbl.Text = Ex.Message;
            norecordlbl.Visible = true;
        }
    }


    /// <summary>
    /// Records in Session where the batch-allocation page was opened from, then sends the browser
    /// there. The session key is written before the redirect so it is stored before the response is
    /// ended.
    /// </summary>
    protected void batchbtn_Click(object sender, EventArgs e)
    {
        try
        {
            Session["Batch_ReDir"] = "FromAlternateSched";
            Response.Redirect("~/ScheduleMOD/NewAlterBatchallocation.aspx");
        }
        catch
        {
        }
    }

    /// <summary>
    /// Decides whether staff in staffcode already teach another class in the given day and hour on
    /// fromdate. It returns true and fills alertStr only when at least one clash is found and the
    /// "Time Table Alert Rights" setting is "0" or empty. Any exception, including a staffcode with
    /// no '-' (so staffCodeArr[1] does not exist), ends in the empty catch and returns false.
    /// </summary>
    protected bool getAlternateScheduleCheck(string staffcode, string day, int col, string fromdate, ref string alertStr, string stfName)
    {
        bool clashFound = false;
        try
        {
            string[] staffCodeArr = staffcode.Split('-');
            // Looks up the display name of the code in the second '-' piece of staffcode. The
            // stfName parameter is not used, and this value is the one put into the alert text.
            string stfName1 = DataAccess.GetFunction("select s.staff_name from staffmaster s,staff_appl_master sm where s.appl_no=sm.appl_no and s.staff_code='" + SqlText(staffCodeArr[1]) + "'");
            // Builds the Semester_Schedule column name from the three-letter day and the hour
            // number. For example, "Tue" and 3 give "tue3". "Sun", or any other text, leaves
            // colVal empty, and the filter built later then has no column name before "like".
            string colVal = string.Empty;
            if (day == "Mon")
            {
                colVal = "mon" + col;
            }
            else if (day == "Tue")
            {
                colVal = "tue" + col;
            }
            else if (day == "Wed")
            {
                colVal = "wed" + col;
            }
            else if (day == "Thu")
            {
                colVal = "thu" + col;
            }
            else if (day == "Fri")
            {
                colVal = "fri" + col;
            }
            else if (day == "Sat")
            {
                colVal = "sat" + col;
            }
            string qry = string.Empty;
            string alertMessage = string.Empty;
            // Treats every '-'-separated piece of staffcode as a staff code and checks each one
            // separately. Clash descriptions from all pieces are added to the same alertMessage.
            for (int j = 0; j <= staffCodeArr.Length - 1; j++)
            {
                string staffCodeSel = staffCodeArr[j].ToString();

                // hash1 is created again for each staff code. It makes sure each
                // batch-degree-semester-section group is checked only once for that code, even
                // when the staff member handles several subjects in it.
                Hashtable hash1 = new Hashtable();
                // Finds every class group the staff member teaches through staff_selector. Only
                // groups whose current semester's seminfo start-to-end range includes fromdate are
                // returned, and only students with CC=0, DelFlag=0 and an exam flag other than
                // 'debar' count.
                qry = " select cc.Course_Name, de.Acronym, r.Batch_Year,r.degree_code,sy.semester,r.Sections,si.end_date from staff_selector ss,Registration r,";
                qry += " subject s,sub_sem sm,syllabus_master sy,seminfo si,Degree de,COURSE cc where sy.Batch_Year=r.Batch_Year and sy.degree_code=r.degree_code";
                qry += " and sy.semester=r.Current_Semester and sy.syll_code=sm.syll_code and sm.subType_no=s.subType_no ";
                qry += " and s.subject_no=ss.subject_no and r.sections=ss.sections and ss.batch_year=r.Batch_Year";
                qry += " and si.Batch_Year=r.Batch_Year and si.degree_code=r.degree_code and si.semester=r.Current_Semester and ";
                qry += " si.Batch_Year=sy.Batch_Year and sy.degree_code=r.degree_code and si.semester=sy.Semester and r.CC=0 and r.Exam_Flag<>'debar'";
                qry += " and r.DelFlag=0 and ss.staff_code='" + SqlText(staffCodeSel) + "' and de.Degree_Code=si.degree_code and de.Course_Id=cc.Course_Id and '" + SqlText(fromdate) + "' between si.start_date and si.end_date";
                DataSet dsClassGroups = DataAccess.select_method_wo_parameter(qry, "Text");
                for (int i = 0; i < dsClassGroups.Tables[0].Rows.Count; i++)
                {
                    string batchYear = dsClassGroups.Tables[0].Rows[i]["batch_year"].ToString();
                    string degCode = dsClassGroups.Tables[0].Rows[i]["degree_code"].ToString();
                    string sem = dsClassGroups.Tables[0].Rows[i]["semester"].ToString();
                    string sec = dsClassGroups.Tables[0].Rows[i]["Sections"].ToString();
                    string acronym = dsClassGroups.Tables[0].Rows[i]["Acronym"].ToString();
                    string courseName = dsClassGroups.Tables[0].Rows[i]["Course_Name"].ToString();
                    if (!hash1.ContainsKey(batchYear + "-" + degCode + "-" + sem + "-" + sec))
                    {
                        hash1.Add(batchYear + "-" + degCode + "-" + sem + "-" + sec, batchYear + "-" + degCode + "-" + sem + "-" + sec);
                        // Reads the newest Semester_Schedule row for the group whose FromDate is
                        // on or before fromdate, which is the timetable in force on that date.
                        qry = "select top 1 * from Semester_Schedule where batch_year='" + SqlText(batchYear) + "' and semester ='" + SqlText(sem) + "' and degree_code='" + SqlText(degCode) + "' and Sections='" + SqlText(sec) + "' and FromDate <= '" + SqlText(fromdate) + "' ORDER BY FromDate desc";
                        DataSet dsSemSchedule = DataAccess.select_method_wo_parameter(qry, "Text");
                        if (dsSemSchedule.Tables.Count > 0 && dsSemSchedule.Tables[0].Rows.Count > 0)
                        {
                            // The LIKE pattern matches a slot whose text contains the staff code
                            // anywhere. For example, code S1 also matches a slot holding S12.
                            string filterval = colVal + " like '%" + SqlText(staffCodeSel) + "%'";
                            dsSemSchedule.Tables[0].DefaultView.RowFilter = filterval;
                            DataView dvClash = dsSemSchedule.Tables[0].DefaultView;
                            if (dvClash.Count > 0)
                            {
                                // Adds an English ordinal to the semester: "1" becomes "1st", "2"
                                // becomes "2nd", "3" becomes "3rd", and any other value gets "th".
                                // For example, 2021, B.E, CSE, semester 3 and section A give
                                // "2021-B.E-CSE-3rd Sem-A  Sec". The section part is added only
                                // when sec is not empty.
                                if (alertMessage == "")
                                {
                                    if (sem == "1")
                                    {
                                        alertMessage = batchYear + "-" + courseName + "-" + acronym + "-" + sem + "st Sem";
                                        if (sec != null && sec != "")
                                        {
                                            alertMessage += "-" + sec + "  Sec";
                                        }
                                    }
                                    else if (sem == "2")
                                    {
                                        alertMessage = batchYear + "-" + courseName + "-" + acronym + "-" + sem + "nd Sem";
                                        if (sec != null && sec != "")
                                        {
                                            alertMessage += "-" + sec + "  Sec";
                                        }
                                    }
                                    else if (sem == "3")
                                    {
                                        alertMessage = batchYear + "-" + courseName + "-" + acronym + "-" + sem + "rd Sem";
                                        if (sec != null && sec != "")
                                        {
                                            alertMessage += "-" + sec + "  Sec";
                                        }
                                    }
                                    else
                                    {
                                        alertMessage = batchYear + "-" + courseName + "-" + acronym + "-" + sem + "th Sem";
                                        if (sec != null && sec != "")
                                        {
                                            alertMessage += "-" + sec + "  Sec";
                                        }
                                    }
                                }
                                else if (sem == "1")
                                {
                                    alertMessage = alertMessage + " ; " + batchYear + "-" + courseName + "-" + acronym + "-" + sem + "st Sem";
                                    if (sec != null && sec != "")
                                    {
                                        alertMessage += "-" + sec + "  Sec";
                                    }
                                }
                                else if (sem == "2")
                                {
                                    alertMessage = alertMessage + " ; " + batchYear + "-" + courseName + "-" + acronym + "-" + sem + "nd Sem";
                                    if (sec != null && sec != "")
                                    {
                                        alertMessage += "-" + sec + "  Sec";
                                    }
                                }
                                else if (sem == "3")
                                {
                                    alertMessage = alertMessage + " ; " + batchYear + "-" + courseName + "-" + acronym + "-" + sem + "rd Sem";
                                    if (sec != null && sec != "")
                                    {
                                        alertMessage += "-" + sec + "  Sec";
                                    }
                                }
                                else
                                {
                                    alertMessage = alertMessage + " ; " + batchYear + "-" + courseName + "-" + acronym + "-" + sem + "th Sem";
                                    if (sec != null && sec != "")
                                    {
                                        alertMessage += "-" + sec + "  Sec";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // A clash only becomes a prompt when the 'Time Table Alert Rights' value is "0" or
            // empty. Any other value leaves clashFound false, even when clashes were found.
            if (alertMessage != "")
            {
                string timeTableAlert = DataAccess.GetFunction("select value from Master_Settings where  settings='Time Table Alert Rights'");
                if (timeTableAlert.Trim() == "0" || string.IsNullOrEmpty(timeTableAlert))
                {
                    clashFound = true;
                    // alertStr is passed by ref, so the caller gets the question text only along
                    // with a true result. On a false result it keeps whatever value it had before.
                    alertStr = "The Staff " + stfName1 + " is BUSY in " + alertMessage + " - Do you want to Schedule the Class Anyway?";
                }
            }
        }
        catch
        {
        }
        return clashFound;
    }

    /// <summary>
    /// Runs btnGo_Click again with the same event arguments and then hides Div3. Div3 is hidden
    /// after the handler runs, so it ends up hidden even if btnGo_Click showed it.
    /// </summary>
    protected void bt_closedalter_Clik(object sender, EventArgs e)
    {
        btnGo_Click(sender, e);
        Div3.Visible = false;
    }

    /// <summary>
    /// Hides Div3 first and then calls Save(), which carries on with the save after the user has
    /// confirmed the clash prompt.
    /// </summary>
    protected void btnOKsave_Clik(object sender, EventArgs e)
    {
        Div3.Visible = false;
        Save();
    }
    /// <summary>
    /// Turns a three-letter day name into a day number from "0" for "sun" to "6" for "sat".
    /// Matching ignores case and surrounding spaces, so " Mon " gives "1". Any other name returns
    /// an empty string. A null argument throws at the Trim call, which runs before the try block.
    /// </summary>
    private string GetWeakDay(string weakDayName)
    {
        string weakDayValue = string.Empty;
        weakDayName = weakDayName.Trim().ToLower();
        try
        {
            switch (weakDayName)
            {
                case "sun":
                    weakDayValue = "0";
                    break;
                case "mon":
                    weakDayValue = "1";
                    break;
                case "tue":
                    weakDayValue = "2";
                    break;
                case "wed":
                    weakDayValue = "3";
                    break;
                case "thu":
                    weakDayValue = "4";
                    break;
                case "fri":
                    weakDayValue = "5";
                    break;
                case "sat":
                    weakDayValue = "6";
                    break;
            }
        }
        catch
        {
        }

        return weakDayValue;
    }


    /// <summary>
    /// Maps each Daydiscription text in TT_Day_Dayorder to its TT_Day_DayorderPK as a byte. If a
    /// description appears twice, a key is not a byte value from 0 to 255, or any other read fails,
    /// the catch clears the dictionary. The caller then gets an empty map rather than a partial
    /// one.
    /// </summary>
    private Dictionary<string, byte> getDayOrder()
    {
        Dictionary<string, byte> dayOrderDs = new Dictionary<string, byte>();
        try
        {
            DataTable dsSel = dirAcc.selectDataTable("select TT_Day_DayorderPK,Daydiscription from TT_Day_Dayorder");
            if (dsSel.Rows.Count > 0)
            {
                foreach (DataRow dr in dsSel.Rows)
                {
                    dayOrderDs.Add(Convert.ToString(dr["Daydiscription"]), Convert.ToByte(dr["TT_Day_DayorderPK"]));
                }
            }
        }
        catch
        {
            dayOrderDs.Clear();
        }
        return dayOrderDs;
    }

    /// <summary>
    /// Builds two pivot tables for one class group, with one row per date and one column per
    /// day-hour slot. dtSchedule holds regular timetable entries dated on or before SemEnddate,
    /// newest first. dtAlterSchedule holds alternate entries between SemStartdate and SemEnddate,
    /// oldest first. Both are passed by ref and replaced. Because the catch is empty, a failure can
    /// leave either table as the caller passed it in or only partly filled.
    /// </summary>
    protected void SemesterandAlternateSchedule(string Collegecode, string Batchyear, string Degreecode, string Semester, string Section, string SemStartdate, string SemEnddate, int intNHrs, ref DataTable dtSchedule, ref DataTable dtAlterSchedule)
    {
        try
        {
            string stringSection = string.Empty;
            // The section clause compares the trimmed TT_sec, with NULL treated as empty. A blank
            // Section adds no clause, so every section of the class is included.
            if (Section.Trim() != "")
            {
                stringSection = " and ltrim(rtrim(isnull(ct.TT_sec,'')))='" + SqlText(Section) + "'";
            }

            // Loads every detail row of the regular timetable up to SemEnddate. TT_date comes back
            // as dd/MM/yyyy text (style 103) so the in-memory filter below can match it as a
            // string.
            DataTable dsSchSel = dirAcc.selectDataTable("select CONVERT(varchar(20),ct.TT_date,103) as TT_date,TT_subno,TT_staffcode,TT_Day,TT_Hour,isnull(Lab,'0') as Lab,isnull(Elective,'0') as Elective,isnull(s.practicalPair,0) as practicalpair,do.Daydiscription,(select room_name from Room_Detail rd where rd.roompk = ctd.TT_Room ) as Room,ct.TT_ClassPK from TT_ClassTimetable ct, TT_ClassTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_ClassFk and ct.TT_colCode='" + SqlText(Collegecode.Trim()) + "' and ct.TT_degCode='" + SqlText(Convert.ToString(Degreecode).Trim()) + "' and ct.TT_batchyear='" + SqlText(Batchyear) + "' and ct.TT_sem='" + SqlText(Convert.ToString(Semester).Trim()) + "' " + stringSection + " and ct.TT_date<='" + SqlText(SemEnddate) + "' order by  ct.TT_date desc");
            // dtSchedule is created only after the detail query succeeds. If that query throws,
            // the caller's table is left unchanged.
            dtSchedule = new DataTable();
            dtSchedule.Columns.Add("TT_ClassPK");
            dtSchedule.Columns.Add("FromDate");
            dtSchedule.Columns.Add("TTDate", typeof(DateTime));


            DataTable dsSchDate = new DataTable();
            // Reads the distinct timetable dates, both as dd/MM/yyyy text and as the raw date for
            // ordering. Each date becomes one output row.
            dsSchDate = dirAcc.selectDataTable("select distinct CONVERT(varchar(20),ct.TT_date,103) as TT_date,ct.TT_date TTDate from TT_ClassTimetable ct, TT_ClassTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_ClassFk and ct.TT_colCode='" + SqlText(Collegecode) + "' and ct.TT_degCode='" + SqlText(Degreecode) + "' and ct.TT_batchyear='" + SqlText(Batchyear) + "' and ct.TT_sem='" + SqlText(Semester) + "'  " + stringSection + " and ct.TT_date<='" + SqlText(SemEnddate) + "' order by  TTDate desc");

            if (dsSchDate.Rows.Count > 0)
            {
                DateTime dtDate = new DateTime();
                for (int date = 0; date < dsSchDate.Rows.Count; date++)
                {
                    if (Convert.ToString(dsSchDate.Rows[date]["TT_date"]).Trim() != "" && Convert.ToString(dsSchDate.Rows[date]["TTDate"]).Trim() != "")
                    {
                        // If the text cannot be parsed, TryParseExact sets dtDate to
                        // DateTime.MinValue, and the row is still added with that date.
                        DateTime.TryParseExact(Convert.ToString(dsSchDate.Rows[date]["TT_date"]), "dd/MM/yyyy", null, DateTimeStyles.None, out dtDate);

                        DataRow drSchedule = dtSchedule.NewRow();

                        // FromDate is stored as MM/dd/yyyy text, while TTDate keeps the typed
                        // DateTime for sorting or comparing.
                        drSchedule["FromDate"] = dtDate.ToString("MM/dd/yyyy");
                        drSchedule["TTDate"] = dtDate;

                        // Index 0 is Monday and index 6 is Sunday. The full day name is used to
                        // match Daydiscription, and the three-letter prefix names the output
                        // column, so Wednesday hour 4 fills column "wed4".
                        for (int daycolumns = 0; daycolumns < 7; daycolumns++)
                        {
                            string columnName = string.Empty;
                            string daypk = string.Empty;
                            switch (daycolumns)
                            {
                                case 0:
                                    daypk = "Monday";
                                    columnName = "mon";
                                    break;
                                case 1:
                                    daypk = "Tuesday";
                                    columnName = "tue";
                                    break;
                                case 2:
                                    daypk = "Wednesday";
                                    columnName = "wed";
                                    break;
                                case 3:
                                    daypk = "Thursday";
                                    columnName = "thu";
                                    break;
                                case 4:
                                    daypk = "Friday";
                                    columnName = "fri";
                                    break;
                                case 5:
                                    daypk = "Saturday";
                                    columnName = "sat";
                                    break;
                                case 6:
                                    daypk = "Sunday";
                                    columnName = "sun";
                                    break;
                            }

                            for (int hours = 1; hours <= intNHrs; hours++)
                            {
                                // Columns are added the first time each name is seen. The set of
                                // columns therefore does not depend on which slots have entries.
                                if (!dtSchedule.Columns.Contains(columnName + hours))
                                {
                                    dtSchedule.Columns.Add(columnName + hours);
                                }

                                // All three filter keys must match: day name, hour, and the
                                // dd/MM/yyyy date text of the style-103 CONVERT in the query above.
                                dsSchSel.DefaultView.RowFilter = "Daydiscription='" + daypk + "' and TT_Hour='" + hours + "' and TT_date='" + dtDate.ToString("dd/MM/yyyy") + "'";
                                DataTable dtcolvalue = dsSchSel.DefaultView.ToTable();

                                if (dtcolvalue.Rows.Count > 0)
                                {
                                    // TT_ClassPK is taken from the first matching row of each
                                    // filled slot. Every filled slot overwrites it, so the last
                                    // filled slot of the date decides the stored value.
                                    drSchedule["TT_ClassPK"] = Convert.ToString(dtcolvalue.Rows[0]["TT_ClassPK"]);

                                    StringBuilder sb = new StringBuilder();
                                    for (int colval = 0; colval < dtcolvalue.Rows.Count; colval++)
                                    {
                                        string subjectno = Convert.ToString(dtcolvalue.Rows[colval]["TT_subno"]);
                                        string staffCode = Convert.ToString(dtcolvalue.Rows[colval]["TT_staffcode"]);
                                        string elective = Convert.ToString(dtcolvalue.Rows[colval]["Elective"]);
                                        string lab = Convert.ToString(dtcolvalue.Rows[colval]["Lab"]);
                                        string practpair = Convert.ToString(dtcolvalue.Rows[colval]["practicalpair"]);
                                        string paper = "S";
                                        string room = Convert.ToString(dtcolvalue.Rows[colval]["room"]);
                                        

                                        // Gives each entry a type letter, checked in this order:
                                        // elective "E", then lab "L", then a nonzero practical
                                        // pair "C", otherwise "S". A subject that is both elective
                                        // and lab is shown as "E".
                                        if (elective.ToLower() == "true")
                                        {
                                            paper = "E";
                                        }
                                        else if (lab.ToLower() == "true")
                                        {
                                            paper = "L";
                                        }
                                        else if (practpair != "0")
                                        {
                                            paper = "C";
                                        }
                                        // Each entry is "subject-staff-type-room;". For example,
                                        // subject 101, staff S05, lab, room R1 gives
                                        // "101-S05-L-R1;". Several entries in one slot are simply
                                        // joined, and the text always ends with ';'.
                                        sb.Append(subjectno + "-" + staffCode + "-" + paper + "-" + room + ";"); 
                                    }
                                    drSchedule[columnName + hours] = sb.ToString();
                                }
                            }
                        }
                        dtSchedule.Rows.Add(drSchedule);
                    }
                }
            }
            else
            {
                for (int daycolumns = 0; daycolumns < 7; daycolumns++)
                {
                    string columnName = string.Empty;
                    switch (daycolumns)
                    {
                        case 0:
                            columnName = "mon";
                            break;
                        case 1:
                            columnName = "tue";
                            break;
                        case 2:
                            columnName = "wed";
                            break;
                        case 3:
                            columnName = "thu";
                            break;
                        case 4:
                            columnName = "fri";
                            break;
                        case 5:
                            columnName = "sat";
                            break;
                        case 6:
                            columnName = "sun";
                            break;
                    }

                    for (int hours = 1; hours <= intNHrs; hours++)
                    {
                        if (!dtSchedule.Columns.Contains(columnName + hours))
                        {
                            dtSchedule.Columns.Add(columnName + hours);
                        }
                    }
                }
            }




            // Loads the alternate-timetable detail rows whose TT_AlterDate falls between
            // SemStartdate and SemEnddate inclusive. These rows are joined to their parent
            // TT_ClassTimetable through TT_CLassFK and filtered with the same group and section
            // rules.
            DataTable dsAlterSchSel = dirAcc.selectDataTable("select TT_subno,TT_staffcode,TT_Day,TT_Hour,isnull(Lab,'0') as Lab,isnull(Elective,'0') as Elective,isnull(s.practicalPair,0) as practicalpair,do.Daydiscription,ctd.TT_AlterDate,(select room_name from Room_Detail rd where rd.roompk = ctd.TT_Room ) as Room,ctd.TT_AlterDate from TT_ClassTimetable ct, TT_AlterTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_CLassFK and ct.TT_colCode='" + SqlText(Convert.ToString(Collegecode).Trim()) + "' and ct.TT_degCode='" + SqlText(Convert.ToString(Degreecode).Trim()) + "' and ct.TT_batchyear='" + SqlText(Batchyear) + "' and ct.TT_sem='" + SqlText(Convert.ToString(Semester).Trim()) + "' " + stringSection + "  and ctd.TT_AlterDate>='" + SqlText(SemStartdate) + "' and ctd.TT_AlterDate<='" + SqlText(SemEnddate) + "' order by TT_AlterDate");
            // dtAlterSchedule starts with three fixed columns before the day-hour columns. Of
            // these, only TT_AlterDate and TTAlterDate are filled below.
            dtAlterSchedule = new DataTable();
            dtAlterSchedule.Columns.Add("TT_AlterDate");
            dtAlterSchedule.Columns.Add("TTAlterDate");
            dtAlterSchedule.Columns.Add("TT_ClassFK");


            // Reads the distinct alternate dates in ascending order. Each one becomes a row of
            // dtAlterSchedule.
            DataTable dsAlterDates = dirAcc.selectDataTable("select distinct CONVERT(varchar(20),ctd.TT_AlterDate,103) as TT_date,ctd.TT_AlterDate TTDate from TT_ClassTimetable ct, TT_AlterTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_CLassFK and ct.TT_colCode='" + SqlText(Convert.ToString(Collegecode).Trim()) + "' and ct.TT_degCode='" + SqlText(Convert.ToString(Degreecode).Trim()) + "' and ct.TT_batchyear='" + SqlText(Batchyear) + "' and ct.TT_sem='" + SqlText(Convert.ToString(Semester).Trim()) + "' " + stringSection + "  and ctd.TT_AlterDate>='" + SqlText(SemStartdate) + "' and ctd.TT_AlterDate<='" + SqlText(SemEnddate) + "' order by TTDate");
            if (dsAlterDates.Rows.Count > 0)
            {
                DateTime dtDate = new DateTime();
                for (int date = 0; date < dsAlterDates.Rows.Count; date++)
                {
                    // The blank-value test here reads Rows[0], while the parse below reads the
                    // current row.
                    if (Convert.ToString(dsAlterDates.Rows[0]["TT_date"]).Trim() != "" && Convert.ToString(dsAlterDates.Rows[0]["TTDate"]).Trim() != "")
                    {
                        DateTime.TryParseExact(Convert.ToString(dsAlterDates.Rows[date]["TT_date"]), "dd/MM/yyyy", null, DateTimeStyles.None, out dtDate);

                        DataRow drAlter = dtAlterSchedule.NewRow();

                        // TT_AlterDate holds MM/dd/yyyy text. TTAlterDate is a plain string
                        // column, so the DateTime assigned to it is stored as its string form.
                        drAlter["TT_AlterDate"] = dtDate.ToString("MM/dd/yyyy");
                        drAlter["TTAlterDate"] = dtDate;

                        for (int daycolumns = 0; daycolumns < 7; daycolumns++)
                        {
                            string columnName = string.Empty;
                            string daypk = string.Empty;
                            switch (daycolumns)
                            {
                                case 0:
                                    daypk = "Monday";
                                    columnName = "mon";
                                    break;
                                case 1:
                                    daypk = "Tuesday";
                                    columnName = "tue";
                                    break;
                                case 2:
                                    daypk = "Wednesday";
                                    columnName = "wed";
                                    break;
                                case 3:
                                    daypk = "Thursday";
                                    columnName = "thu";
                                    break;
                                case 4:
                                    daypk = "Friday";
                                    columnName = "fri";
                                    break;
                                case 5:
                                    daypk = "Saturday";
                                    columnName = "sat";
                                    break;
                                case 6:
                                    daypk = "Sunday";
                                    columnName = "sun";
                                    break;
                            }

                            for (int hours = 1; hours <= intNHrs; hours++)
                            {
                                if (!dtAlterSchedule.Columns.Contains(columnName + hours))
                                {
                                    dtAlterSchedule.Columns.Add(columnName + hours);
                                }

                                // Selects the alternate entries for this day, hour and date. The
                                // date is written as MM/dd/yyyy text and compared with
                                // TT_AlterDate, which this query returns as a date value rather
                                // than converted text.
                                dsAlterSchSel.DefaultView.RowFilter = "Daydiscription='" + daypk + "' and TT_Hour='" + hours + "' and TT_AlterDate='" + dtDate.ToString("MM/dd/yyyy") + "'";
                                DataTable dtcolvalue = dsAlterSchSel.DefaultView.ToTable();
                                if (dtcolvalue.Rows.Count > 0)
                                {

                                    StringBuilder sb = new StringBuilder();
                                    for (int colval = 0; colval < dtcolvalue.Rows.Count; colval++)
                                    {
                                        string subjectno = Convert.ToString(dtcolvalue.Rows[colval]["TT_subno"]);
                                        string staffCode = Convert.ToString(dtcolvalue.Rows[colval]["TT_staffcode"]);
                                        string elective = Convert.ToString(dtcolvalue.Rows[colval]["Elective"]);
                                        string lab = Convert.ToString(dtcolvalue.Rows[colval]["Lab"]);
                                        string practpair = Convert.ToString(dtcolvalue.Rows[colval]["practicalpair"]);
                                        string paper = "S";
                                        string room = Convert.ToString(dtcolvalue.Rows[colval]["room"]);

                                        // Uses the same E/L/C/S type letters and order as the
                                        // regular table, so cells in both tables can be read the
                                        // same way.
                                        if (elective.ToLower() == "true")
                                        {
                                            paper = "E";
                                        }
                                        else if (lab.ToLower() == "true")
                                        {
                                            paper = "L";
                                        }
                                        else if (practpair != "0")
                                        {
                                            paper = "C";
                                        }
                                        sb.Append(subjectno + "-" + staffCode + "-" + paper + "-" + room + ";"); 
                                    }
                                    // Slot text follows the same "subject-staff-type-room;"
                                    // format. Unlike the regular table, no class key is written
                                    // into the row.
                                    drAlter[columnName + hours] = sb.ToString();
                                }
                            }
                        }
                        dtAlterSchedule.Rows.Add(drAlter);
                    }
                }
            }
            else
            {
                for (int daycolumns = 0; daycolumns < 7; daycolumns++)
                {
                    string columnName = string.Empty;
                    switch (daycolumns)
                    {
                        case 0:
                            columnName = "mon";
                            break;
                        case 1:
                            columnName = "tue";
                            break;
                        case 2:
                            columnName = "wed";
                            break;
                        case 3:
                            columnName = "thu";
                            break;
                        case 4:
                            columnName = "fri";
                            break;
                        case 5:
                            columnName = "sat";
                            break;
                        case 6:
                            columnName = "sun";
                            break;
                    }

                    for (int hours = 1; hours <= intNHrs; hours++)
                    {
                        if (!dtAlterSchedule.Columns.Contains(columnName + hours))
                        {
                            dtAlterSchedule.Columns.Add(columnName + hours);
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }
}
