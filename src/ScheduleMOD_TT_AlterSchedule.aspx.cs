/*
 * Builds the alternate-schedule grid of a web page: one row per teaching period and, for each date
 * from the typed from-date to the to-date, a "Schedule List" column followed by a chosen number of
 * "Alternate Schedule" columns. gobutton first checks the schedule-lock setting and both dates. It
 * then reads the period pattern, semester dates, consider-day-order ranges and holidays, and fills
 * the FarPoint spread from two tables that SemesterandAlternateSchedule returns by reference.
 * MainConnection and tempcon are shared and reopened step by step, and members such as intNHrs,
 * SchOrder, nodays and start_dayorder are set before the grid is built.
 * AddClassTimetableParameters must get the same section value that decided whether the section
 * clause was added to a query.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Drawing;
using System.Collections.Generic;
using FarPoint.Web.Spread;
using DravanoDataAccess;

public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Runs the whole search-and-display pass: it validates the date boxes, applies the schedule
    /// lock, loads the settings and timetable data, and draws one column group per date. Each group
    /// has intcol+1 columns, with "Schedule List" first. Cell Text holds readable subject names.
    /// Cell Note holds the raw alternate value or the date, and cell Tag holds TT_ClassPK. Every
    /// failure is caught at the bottom and its message is shown in norecordlbl.
    /// </summary>
    public void gobutton()
    {
        try
        {

            // FD is the from-date in the day-first dd/MM/yyyy form of the text boxes, or today's
            // date while the lock is on. SD and ED become the month-first MM/dd/yyyy strings that
            // the code parses with Convert.ToDateTime and passes to SQL. subsecfilter is the
            // section clause for the subquery alias nct.
            string FD = string.Empty;
            string subsecfilter = string.Empty;
            string SD = string.Empty;
            string ED = string.Empty;
            string headtext = string.Empty;
            int rows = 0;
            string scheduleText = string.Empty;
            string alterText = string.Empty;
            string startdate = string.Empty;
            string alterNote = string.Empty;
            // flag_errfresh1 turns true once a date yields a usable period cell. If it is still
            // false at the end, the grid is hidden and a message is shown instead. STime lets the
            // alternate-schedule block run once per date, during the first period iteration.
            bool flag_errfresh1 = false;
            bool STime = true;

            norecordlbl.Visible = false;
            #region settings
            string getsetval = string.Empty;

            // intcol is the number of alternate columns per date. Empty or non-numeric text throws
            // a FormatException, which the outer catch shows in norecordlbl.
            int intcol = System.Convert.ToInt32(txtnoofalter.Text.ToString());

            #endregion
            MainConnection.Open();

            string getuser = string.Empty;
            string getuservalue = string.Empty;
            DataTable dta = new DataTable();

            // The lock setting is looked up per group when group_code holds a real value, meaning
            // not blank, "0" or "-1". Otherwise it is looked up per user. Both clauses bind the
            // same @usercode parameter, so only its value differs.
            if (Session["group_code"] != null && Session["group_code"].ToString().Trim() != "" && Session["group_code"].ToString().Trim() != "0" && Session["group_code"].ToString().Trim() != "-1")
            {
                getuser = " and group_code=@usercode";
                getuservalue = Session["group_code"].ToString().Trim();
            }
            else
            {
                getuser = " and usercode=@usercode";
                getuservalue = Session["usercode"].ToString().Trim();
            }

            // ExecuteScalar returns the first column of the first row. When no setting row exists,
            // strvl stays null and the page runs unlocked.
            string strlk = "select value from Master_Settings where settings='schedule_lock' " + getuser;
            SqlCommand cmdlk = new SqlCommand(strlk, MainConnection);
            cmdlk.Parameters.AddWithValue("@usercode", getuservalue);
            string strvl = (string)cmdlk.ExecuteScalar();
            // The admin user is never locked: clearing strvl skips the whole lock branch.
            if (Session["UserName"].ToString().Trim() == "admin")
            {
                strvl = null;
            }
            string holidaymsg = "";
            bool schedulelock = false;
            if (!string.IsNullOrEmpty(strvl))
            {
                // Only the value "1" turns the lock on. Any other non-empty value behaves like no
                // setting, and FD comes straight from the from-date box.
                if (strvl == "1")
                {
                    schedulelock = true;
                    // The boxes hold dd/MM/yyyy. Swapping the first two parts gives MM/dd/yyyy for
                    // Convert.ToDateTime, which parses with the current culture. A box without two
                    // slashes throws IndexOutOfRangeException, which the outer catch handles.
                    string[] sd = txtFromDate.Text.Split(new char[] { '/' });
                    string[] ed1 = txtToDate.Text.Split(new char[] { '/' });
                    string sdate = sd[1] + "/" + sd[0] + "/" + sd[2];
                    string edate = ed1[1] + "/" + ed1[0] + "/" + ed1[2];
                    DateTime dtfrom = Convert.ToDateTime(sdate);
                    DateTime dtto = Convert.ToDateTime(edate);
                    // A from-date later than the to-date stops the pass before any query runs, and
                    // the batch button is hidden.
                    if (dtfrom > dtto)
                    {
                        frmlbl.Visible = true;
                        frmlbl.Text = "Entar valid from date";
                        batchbtn.Visible = false;
                        return;
                    }
                    // While locked, FD becomes today's date. The date part before the first space
                    // of DateTime.Now's string is split on '/' and its first two parts are
                    // swapped. Under a month-first culture this yields the same day-first form as
                    // the text boxes. getsetval records the lock for the message shown when the
                    // range is refused.
                    string dt = Convert.ToString(DateTime.Now);
                    string[] spl = dt.Split(' ');
                    string dae = spl[0].ToString();
                    string[] spll = dae.Split('/');

                    FD = spll[1] + "/" + spll[0] + "/" + spll[2];
                    getsetval = "Settings_True";
                }
                else
                {
                    FD = txtFromDate.Text.ToString();
                }
            }
            else
            {
                FD = txtFromDate.Text.ToString();
            }
            // Every block below opens and closes MainConnection itself, so the connection is
            // closed between the steps.
            MainConnection.Close();

            string[] sdate1 = FD.Split(new Char[] { '/' });

            string Edate = string.Empty;
            // FD must split into exactly three parts. The first part must be at most 31, the
            // second at most 12, and the first at most the Session curr_year value. Otherwise the
            // from-date error label is shown. A non-numeric part throws and is caught.
            if (sdate1.GetUpperBound(0) == 2)
            {
                if ((Convert.ToInt32(sdate1[0].ToString()) <= 31) && (Convert.ToInt32(sdate1[1].ToString()) <= 12) && (Convert.ToInt32(sdate1[0].ToString()) <= Convert.ToInt32(Session["curr_year"])))
                {
                    // Builds the month-first SD from day-first FD, so "dd/MM/yyyy" becomes
                    // "MM/dd/yyyy".
                    SD = sdate1[1].ToString() + '/' + (sdate1[0].ToString()) + '/' + sdate1[2].ToString();
                    ED = txtToDate.Text.ToString();
                    string[] edate1 = ED.Split(new Char[] { '/' });
                    string secfilter = string.Empty;
                    string strsecval = string.Empty;
                    // A section clause is added only when a section other than blank, "all" or
                    // "-1" is selected. secfilter (alias ct) and subsecfilter (alias nct) are set
                    // together. strsecval later decides whether @sec is bound. Selecting "A" adds
                    // " and ct.TT_sec=@sec" with @sec = "A".
                    if (ddlsec.Items.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(Convert.ToString(ddlsec.SelectedItem.Text).Trim()))
                        {
                            if (Convert.ToString(ddlsec.SelectedItem.Text).Trim().Trim().ToLower() != "all")
                            {
                                if (Convert.ToString(ddlsec.SelectedItem.Text).Trim().Trim().ToLower() != "-1")
                                {
                                    strsecval = Convert.ToString(ddlsec.SelectedItem.Text).Trim();
                                    secfilter = " and ct.TT_sec=@sec";
                                    subsecfilter = " and nct.TT_sec=@sec";
                                }
                            }
                        }
                    }

                    if (edate1.GetUpperBound(0) == 2)
                    {
                        // The to-date gets the same three checks as the from-date before it is
                        // turned into month-first ED.
                        if ((Convert.ToInt32(edate1[0].ToString()) <= 31) && (Convert.ToInt32(edate1[1].ToString()) <= 12) && (Convert.ToInt32(edate1[0].ToString()) <= Convert.ToInt32(Session["curr_year"])))
                        {
                            ED = edate1[1].ToString() + '/' + (edate1[0].ToString()) + '/' + edate1[2].ToString();
                            DateTime dt1 = Convert.ToDateTime(SD.ToString());
                            DateTime dt2 = Convert.ToDateTime(ED.ToString());
                            // m is the whole number of days from SD to ED. The same day gives 0,
                            // and a four-day range gives 3, meaning three date groups after the
                            // first. A negative m leads to the refusal branch near the end.
                            TimeSpan ts = dt2.Subtract(dt1);
                            long m = ts.Days;
                            int noofHrs = 0;

                            string strday = "";

                            MainConnection.Open();

                            // Reads the period pattern of the degree and semester. intNHrs is the
                            // number of grid rows. SchOrder chooses weekday names or day orders.
                            // nodays feeds the day-order calculation, and noofHrs is the number of
                            // periods in the first half of the day.
                            cmd = new SqlCommand("Select No_of_hrs_per_day,schorder,nodays,no_of_hrs_I_half_day from periodattndschedule where degree_code=@degree_code and semester = @semester", MainConnection);
                            cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                            cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());

                            SqlDataReader dr1 = cmd.ExecuteReader();
                            dr1.Read();
                            // Read is called before HasRows, and only the first row is used. When
                            // there is no row or No_of_hrs_per_day is blank, the four members keep
                            // whatever values they held before this call.
                            if (dr1.HasRows)
                            {
                                if (dr1["No_of_hrs_per_day"].ToString() != "")
                                {
                                    intNHrs = Convert.ToInt32(dr1["No_of_hrs_per_day"]);
                                    SchOrder = Convert.ToInt32(dr1["schorder"]);
                                    nodays = Convert.ToInt32(dr1["nodays"]);
                                    noofHrs = Convert.ToInt32(dr1["no_of_hrs_I_half_day"]);
                                }
                            }
                            dr1.Close();
                            MainConnection.Close();

                            #region classpk
                            MainConnection.Open();
                            // Picks the top class PK of the latest-dated timetable for this
                            // college, degree, batch and semester, plus the section if one is set.
                            // The subquery finds the greatest TT_date under the same filters. The
                            // joins require detail rows whose subject, subject type and day order
                            // all match.
                            SqlCommand cmdclass = new SqlCommand("select top 1 ct.TT_ClassPK from TT_ClassTimetable ct, TT_ClassTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_ClassFk and ct.TT_colCode=@colcode and ct.TT_degCode=@degcode and ct.TT_batchyear=@batchyear and ct.TT_sem=@sem " + secfilter + " and ct.TT_date=(select MAX(nct.TT_date) from TT_ClassTimetable nct where nct.TT_colCode=@colcode and nct.TT_degCode=@degcode and nct.TT_batchyear=@batchyear and nct.TT_sem=@sem " + subsecfilter + " ) order by ct.TT_date desc ", MainConnection);
                            // The helper must get the same strsecval that built secfilter. That
                            // way @sec is bound exactly when the query text refers to it.
                            AddClassTimetableParameters(cmdclass, strsecval);
                            string classpk = Convert.ToString(cmdclass.ExecuteScalar());
                            #endregion 
                            #region  classtime
                            // Loads every timetable detail row dated on or before ED into dsch,
                            // newest first. It includes lab, elective and practical-pair flags,
                            // the day description and the room name found through a subquery.
                            SqlCommand cmdsch = new SqlCommand("select TT_subno,TT_staffcode,TT_Day,TT_Hour,isnull(Lab,'0') as Lab,isnull(Elective,'0') as Elective,isnull(s.practicalPair,0) as practicalpair,do.Daydiscription,(select room_name from Room_Detail rd where rd.roompk = ctd.TT_Room ) as Room,ct.TT_ClassPK from TT_ClassTimetable ct, TT_ClassTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_ClassFk and ct.TT_colCode=@colcode and ct.TT_degCode=@degcode and ct.TT_batchyear=@batchyear and ct.TT_sem=@sem " + secfilter + " and ct.TT_date<=@todate order by ct.TT_date desc", MainConnection);
                            AddClassTimetableParameters(cmdsch, strsecval);
                            cmdsch.Parameters.AddWithValue("@todate", ED);
                            DataTable dsch = new DataTable();
                            new SqlDataAdapter(cmdsch).Fill(dsch);
                            MainConnection.Close();

                            DataTable dt1t = new DataTable();
                            DataTable dt2t = new DataTable();
                            // dt1t and dt2t are filled by reference. The code below reads dt1t
                            // rows for TTDate, TT_ClassPK and one column per day and period. It
                            // reads dt2t rows for TT_AlterDate and the same period columns, with
                            // each row taken as one alternate schedule.
                            SemesterandAlternateSchedule(Convert.ToString(Session["collegecode"]).Trim(), ddlbatch.SelectedValue, Convert.ToString(ddlbranch.SelectedValue).Trim(), Convert.ToString(ddlduration.SelectedValue).Trim(), strsecval, SD, ED, intNHrs, ref dt1t, ref dt2t);
                            #endregion
                            #region schedule lock
                            if (schedulelock)
                            {
                                // Under the lock, dt1 was parsed from today's date. If today is
                                // later than the typed from-date or to-date, m is forced to -2 so
                                // the locked message appears. For example, a from-date of
                                // yesterday is refused.
                                DateTime dtAlterdate = Convert.ToDateTime(dt1.ToString("MM/dd/yyyy"));
                                string[] sdate2 = txtFromDate.Text.ToString().Split(new Char[] { '/' });
                                DateTime dtfrromdate = Convert.ToDateTime(sdate2[1] + '/' + sdate2[0] + '/' + sdate2[2]);
                                DateTime dttodate = Convert.ToDateTime(edate1[1] + '/' + edate1[0] + '/' + edate1[2]);
                                if (dtAlterdate > dtfrromdate || dtAlterdate > dttodate)
                                {
                                    m = -2;
                                }
                            }
                            #endregion
                            if (m >= 0)
                            {
                                // The grid always starts at the typed from-date, even under the
                                // lock, so FD, SD, dt1 and m are rebuilt from the box. PadLeft
                                // turns a one-digit day or month into two digits, so "3/7/yyyy"
                                // becomes "07/03/yyyy".
                                FD = txtFromDate.Text.ToString();
                                string[] fdate2 = FD.Split(new Char[] { '/' });
                                SD = fdate2[1].PadLeft(2, '0') + '/' + fdate2[0].PadLeft(2, '0') + '/' + fdate2[2];
                                dt1 = Convert.ToDateTime(SD);
                                ts = dt2.Subtract(dt1);
                                m = ts.Days;
                                tofromlbl.Visible = false;
                                // Clears the spread so nothing from an earlier search stays in its
                                // rows or columns.
                                SpdInfo.Sheets[0].ColumnCount = 0;
                                SpdInfo.Sheets[0].RowCount = 0;

                                #region seminfo
                                MainConnection.Open();
                                // seminfo supplies the semester start and end and the starting day
                                // order. Each date is cut at its first space to drop the time
                                // part. A blank day order defaults to "1". A missing row or blank
                                // start date ends the pass with "Update semester Information".
                                cmd = new SqlCommand("select * from seminfo where degree_code=@degree_code and semester=@semester and batch_year=@batch_year ", MainConnection);
                                cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                                cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                                cmd.Parameters.AddWithValue("@batch_year", ddlbatch.Text.ToString());
                                dr1 = cmd.ExecuteReader();

                                dr1.Read();
                                if (dr1.HasRows == true)
                                {
                                    if (dr1["start_date"].ToString() != "" && dr1["start_date"].ToString() != "\0")
                                    {
                                        string[] fromdate1 = dr1["start_date"].ToString().Split(new Char[] { ' ' });
                                        string[] todate = dr1["end_date"].ToString().Split(new Char[] { ' ' });
                                        startdate = fromdate1[0].ToString();
                                        Edate = todate[0].ToString();
                                        if (Convert.ToString(dr1["starting_dayorder"]) != "")
                                        {
                                            start_dayorder = dr1["starting_dayorder"].ToString();
                                        }
                                        else
                                        {
                                            start_dayorder = "1";
                                        }
                                    }
                                    else
                                    {
                                        norecordlbl.Visible = true;
                                        Panel3.Visible = false;
                                        norecordlbl.Text = "Update semester Information";
                                        norecordlbl.ForeColor = System.Drawing.Color.Red;
                                        MainConnection.Close();
                                        return;
                                    }
                                }
                                else
                                {
                                    norecordlbl.Visible = true;
                                    Panel3.Visible = false;
                                    norecordlbl.Text = "Update semester Information";
                                    norecordlbl.ForeColor = System.Drawing.Color.Red;
                                    MainConnection.Close();
                                    return;
                                }
                                #endregion
                                #region consider list
                                // The reader is closed before the adapter runs, because the
                                // connection is reused and a SqlConnection cannot run another
                                // command while a reader is open unless MARS is on.
                                dr1.Close();
                                // Selects consider-day-order ranges whose From_Date or To_Date
                                // lies inside the requested range. The dates are passed in the
                                // unambiguous yyyy-MM-dd form.
                                string strconsider = "Select * from tbl_consider_day_order where degree_code=@degree_code and semester=@semester and batch_year=@batch_year  and ((From_Date between @fromdate and @todate) or (To_Date between @fromdate and @todate))";
                                SqlCommand cmdconsider = new SqlCommand(strconsider, MainConnection);
                                cmdconsider.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                                cmdconsider.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                                cmdconsider.Parameters.AddWithValue("@batch_year", ddlbatch.Text.ToString());
                                cmdconsider.Parameters.AddWithValue("@fromdate", dt1.ToString("yyyy-MM-dd"));
                                cmdconsider.Parameters.AddWithValue("@todate", dt2.ToString("yyyy-MM-dd"));
                                DataSet dscon = new DataSet();
                                new SqlDataAdapter(cmdconsider).Fill(dscon);
                                // ht maps each single day to its Reason by walking each range one
                                // day at a time. A range three days long adds three keys. When
                                // ranges overlap, the first reason read keeps the day. For a day
                                // in ht, the reason is shown instead of subjects and the cells are
                                // locked.
                                Hashtable ht = new Hashtable();
                                for (int conr = 0; conr < dscon.Tables[0].Rows.Count; conr++)
                                {
                                    DateTime cfrmdate = Convert.ToDateTime(dscon.Tables[0].Rows[conr]["from_date"].ToString());
                                    DateTime ctodate = Convert.ToDateTime(dscon.Tables[0].Rows[conr]["to_date"].ToString());
                                    string creason = dscon.Tables[0].Rows[conr]["Reason"].ToString();
                                    for (DateTime dtcon = cfrmdate; dtcon <= ctodate; dtcon = dtcon.AddDays(1))
                                    {
                                        if (!ht.Contains(dtcon))
                                        {
                                            ht.Add(dtcon, creason);
                                        }
                                    }
                                }
                                #endregion

                                // The sheet corner has two header rows, and "Period" spans both of
                                // them.
                                SpdInfo.Sheets[0].SheetCorner.RowCount = 2;
                                SpdInfo.Sheets[0].SheetCorner.Cells[0, 0].Text = "Period";
                                SpdInfo.ActiveSheetView.SheetCornerSpanModel.Add(0, 0, 2, 1);

                                // One grid row per period, so period s is row s-1.
                                SpdInfo.Sheets[0].RowCount = SpdInfo.Sheets[0].RowCount + intNHrs;
                                // schdate holds one date string for each of the m later dates.
                                string[] schdate = new string[m];
                                SpdInfo.Sheets[0].SheetCorner.Cells[0, 0].BackColor = System.Drawing.Color.AliceBlue;
                                // The first date group is column 0 for the schedule plus columns 1
                                // to intcol for the alternates, and header row 0 spans all
                                // intcol+1 of them. With intcol = 2, the first group is columns 0,
                                // 1 and 2.
                                SpdInfo.Sheets[0].ColumnCount = SpdInfo.Sheets[0].ColumnCount + intcol + 1;
                                SpdInfo.Sheets[0].Columns[0].Width = 100;
                                SpdInfo.Sheets[0].Columns[0].Locked = true;
                                SpdInfo.Sheets[0].ColumnHeaderSpanModel.Add(0, 0, 1, intcol + 1);
                                SpdInfo.Sheets[0].ColumnHeader.Cells[0, 0].Text = FD;
                                // The date is also stored as a Note on the header cells, so each
                                // column carries its date even though only the spanning cell shows
                                // text.
                                SpdInfo.Sheets[0].ColumnHeader.Cells[0, 0].Note = FD;
                                SpdInfo.Sheets[0].ColumnHeader.Cells[1, 0].Text = "Schedule List";
                                SpdInfo.Sheets[0].Columns[0].Font.Name = "Book Antiqua";
                                SpdInfo.Sheets[0].Columns[0].Font.Size = System.Web.UI.WebControls.FontUnit.Medium;
                                SpdInfo.Sheets[0].Columns[0].ForeColor = Color.Blue;
                                SpdInfo.Sheets[0].Columns[0].Font.Underline = true;
                                // Labels each alternate column "Alternate Schedule n", with n
                                // counting from 1, and stores the date in its header Notes.
                                for (int tt = 0; tt < intcol; tt++)
                                {

                                    int allval = tt + 1;
                                    SpdInfo.Sheets[0].ColumnHeader.Cells[0, allval].Note = FD;

                                    SpdInfo.Sheets[0].ColumnHeader.Cells[1, allval].Text = "Alternate Schedule " + allval;
                                    SpdInfo.Sheets[0].ColumnHeader.Cells[1, allval].Note = FD;

                                    SpdInfo.Sheets[0].Columns[allval].Font.Name = "Book Antiqua";
                                    SpdInfo.Sheets[0].Columns[allval].Font.Size = System.Web.UI.WebControls.FontUnit.Medium;
                                    SpdInfo.Sheets[0].Columns[allval].Width = 100;

                                }
                                #region first day
                                // strday names the timetable column family. When SchOrder is
                                // non-zero, it is the abbreviated weekday from "ddd", which
                                // depends on culture ("Mon" under English). When SchOrder is zero,
                                // dacess.findday works it out from the semester start, nodays and
                                // starting day order. The header text is day-first, so its parts
                                // are swapped before the call.
                                if (intNHrs > 0)
                                {
                                    if (SchOrder != 0)
                                    {
                                        strday = dt1.ToString("ddd");
                                    }
                                    else
                                    {
                                        headtext = SpdInfo.Sheets[0].ColumnHeader.Cells[0, 0].Text;
                                        string[] headsplit = headtext.ToString().Split(new Char[] { '/' });
                                        string headdate = headsplit[1] + '/' + headsplit[0] + '/' + headsplit[2];
                                        strday = dacess.findday(headdate.ToString(), ddlbranch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString(), ddlbatch.Text.ToString(), startdate.ToString(), nodays.ToString(), start_dayorder.ToString());
                                    }
                                }
                                // Both ends of the range must lie inside the semester. Otherwise
                                // the grid and export controls are hidden and the pass stops.
                                if (dt1 >= Convert.ToDateTime(startdate) && dt1 <= Convert.ToDateTime(Edate) && dt2 >= Convert.ToDateTime(startdate) && dt2 <= Convert.ToDateTime(Edate))
                                {
                                    // A day named "Sun" skips the timetable and shows "Sunday" in
                                    // the first two columns.
                                    if (strday != "Sun")
                                    {
                                        MainConnection.Close();
                                        MainConnection.Open();
                                        string holiday = string.Empty;
                                        bool fnhalf = false;
                                        bool aftnhalf = false;
                                        // Looks up a student holiday for the first date, using
                                        // month-first SD.
                                        SqlCommand cmdholiday = new SqlCommand("select * from holidaystudents  where degree_code=@degree_code and semester=@semester and holiday_date =@holiday_date", MainConnection);
                                        cmdholiday.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                                        cmdholiday.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                                        cmdholiday.Parameters.AddWithValue("@holiday_date", SD.ToString());
                                        SqlDataReader drholiday = cmdholiday.ExecuteReader();
                                        drholiday.Read();
                                        if (drholiday.HasRows)
                                        {
                                            holiday = drholiday["holiday_desc"].ToString();
                                            // halforfull of "1" or "true" means a half-day
                                            // holiday, and the morning and evening flags choose
                                            // the half. Any other value marks both halves. With no
                                            // holiday row, both flags stay false and holiday stays
                                            // empty.
                                            if (drholiday["halforfull"].ToString().Trim() == "1" || drholiday["halforfull"].ToString().Trim().ToLower() == "true")
                                            {
                                                if (drholiday["morning"].ToString().Trim() == "1" || drholiday["morning"].ToString().Trim().ToLower() == "true")
                                                {
                                                    fnhalf = true;
                                                }
                                                if (drholiday["evening"].ToString().Trim() == "1" || drholiday["evening"].ToString().Trim().ToLower() == "true")
                                                {
                                                    aftnhalf = true;
                                                }
                                            }
                                            else
                                            {
                                                fnhalf = true;
                                                aftnhalf = true;
                                            }
                                        }
                                        tempcon.Close();
                                        tempcon.Open();
                                        dta.Clear();
                                        // Keeps the dt1t rows with TTDate on or before dt1, newest
                                        // first, so row 0 is the timetable in force on that date.
                                        // The filter embeds dt1's default string form in the
                                        // expression. An empty result leaves this date blank.
                                        if (dt1t.Rows.Count > 0)
                                        {
                                            dt1t.DefaultView.RowFilter = "TTDate<='" + dt1 + "'";
                                            dt1t.DefaultView.Sort = "TTDate desc";
                                            dta = dt1t.DefaultView.ToTable();
                                        }
                                        if (dta.Rows.Count > 0)
                                        {
                                            // holidaymsg collects "date is Holiday- description"
                                            // entries joined by commas. It is shown only if no
                                            // date produces a usable cell.
                                            if (holidaymsg == "")
                                            {
                                                holidaymsg = dt1.ToString("dd/MM/yyyy") + " is Holiday- " + holiday;
                                            }
                                            else
                                            {
                                                holidaymsg = holidaymsg + ',' + dt1.ToString("dd/MM/yyyy") + " is Holiday- " + holiday;
                                            }
                                            for (int s = 1; s <= intNHrs; s++)
                                            {
                                                string columnname = Convert.ToString(strday.Trim()) + s;
                                                SpdInfo.Sheets[0].Cells[s - 1, 1].HorizontalAlign = HorizontalAlign.Left;
                                                SpdInfo.Sheets[0].Cells[s - 1, 0].HorizontalAlign = HorizontalAlign.Left;

                                                bool boolset = false;

                                                // boolset marks a period that falls in a holiday
                                                // half. The first half is periods 1 to noofHrs. With
                                                // noofHrs = 4 and intNHrs = 7, a morning holiday
                                                // covers periods 1–4, an evening holiday covers 5–7,
                                                // and a full holiday covers all seven.
                                                if (fnhalf && s < noofHrs + 1)
                                                {
                                                    boolset = true;
                                                }
                                                if (aftnhalf && s > noofHrs)
                                                {
                                                    boolset = true;
                                                }

                                                if (boolset == true)
                                                {
                                                    // The holiday text is written only when there is a
                                                    // description and the timetable has an entry for
                                                    // that period. It goes into column 0 and into column
                                                    // 1, the first alternate column, and only column 0
                                                    // is locked.
                                                    if (holiday != "" && holiday != null && dta.Rows[0][columnname].ToString() != "" && dta.Rows[0][columnname].ToString() != "\0")
                                                    {
                                                        SpdInfo.Sheets[0].Cells[s - 1, 0].Text = Convert.ToString(holiday) + " Holiday";
                                                        SpdInfo.Sheets[0].Cells[s - 1, 1].Text = Convert.ToString(holiday) + " Holiday";
                                                        SpdInfo.Sheets[0].Cells[s - 1, 0].Locked = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // On the first date, every period outside a holiday
                                                    // half sets the flag, even when its timetable cell
                                                    // is empty.
                                                    flag_errfresh1 = true;
                                                    if (dta.Rows[0][columnname].ToString() != "" && dta.Rows[0][columnname].ToString() != "\0")
                                                    {
                                                        // On a consider day, the reason replaces the
                                                        // subjects and the cell is locked against editing.
                                                        if (ht.Contains(dt1))
                                                        {
                                                            scheduleText = Convert.ToString(ht[dt1]);
                                                            SpdInfo.Sheets[0].Cells[s - 1, 0].Locked = true;
                                                        }
                                                        else
                                                        {
                                                            // A cell value is made of entries separated by ';',
                                                            // each with at least three '-' parts whose first
                                                            // part is a subject_no. Each entry becomes "subject
                                                            // name-part2-part3;". Entries with fewer than three
                                                            // parts are left out.
                                                            string[] perio = dta.Rows[0][columnname].ToString().Split(new char[] { ';' });
                                                            for (int proval = 0; proval <= perio.GetUpperBound(0); proval++)
                                                            {
                                                                if (perio.GetUpperBound(0) >= 0)
                                                                {
                                                                    string[] split = perio[proval].Split(new char[] { '-' });
                                                                    if (split.GetUpperBound(0) >= 2)
                                                                    {
                                                                        string subname = GetFunction("select subject_name from subject where subject_no=" + split[0] + " ");
                                                                        getcon.Close();
                                                                        scheduleText = scheduleText + subname + "-" + split[1] + "-" + split[2] + ";";
                                                                    }
                                                                }
                                                            }
                                                            SpdInfo.Sheets[0].Cells[s - 1, 0].Locked = false;
                                                        }
                                                        SpdInfo.Sheets[0].Cells[s - 1, 0].Text = Convert.ToString(scheduleText);
                                                        // The Tag carries the TT_ClassPK of the timetable
                                                        // row the cell was built from.
                                                        SpdInfo.Sheets[0].Cells[s - 1, 0].Tag = Convert.ToString(dta.Rows[0]["TT_ClassPK"]).Trim();
                                                    }
                                                    else
                                                    {
                                                        SpdInfo.Sheets[0].Cells[s - 1, 0].Tag = Convert.ToString(dta.Rows[0]["TT_ClassPK"]).Trim();
                                                    }
                                                }
                                                // Resetting these stops the next period from
                                                // inheriting this period's text.
                                                scheduleText = "";
                                                alterNote = "";
                                                if (STime == true)
                                                {
                                                    STime = false;
                                                    DataSet dset = new DataSet();
                                                    DataTable strs = new DataTable();
                                                    if (dt2t.Rows.Count > 0)
                                                    {
                                                        // Takes the alternate rows for the first date,
                                                        // matched on TT_AlterDate against the month-first SD
                                                        // string.
                                                        dt2t.DefaultView.RowFilter = "TT_AlterDate= '" + SD.ToString() + "'";
                                                        strs = dt2t.DefaultView.ToTable();
                                                    }
                                                    dset.Tables.Add(strs);
                                                    if (dset.Tables[0].Rows.Count > 0)
                                                    {
                                                        for (int checkval1 = 1; checkval1 <= intNHrs; checkval1++)
                                                        {
                                                            for (int checkval = 0; checkval < dset.Tables[0].Rows.Count; checkval++)
                                                            {
                                                                // Alternate row checkval goes to column checkval+1.
                                                                // Rows beyond intcol are ignored, so with three rows
                                                                // and intcol = 2 the third row is dropped.
                                                                if ((checkval + 1) <= intcol)
                                                                {
                                                                    string period = strday + checkval1;
                                                                    string SSubno = dset.Tables[0].Rows[checkval][period].ToString().Trim();
                                                                    alterText = "";

                                                                    boolset = false;
                                                                    if (fnhalf && checkval1 < noofHrs + 1)
                                                                    {
                                                                        boolset = true;
                                                                    }
                                                                    if (aftnhalf && checkval1 > noofHrs)
                                                                    {
                                                                        boolset = true;
                                                                    }

                                                                    if (boolset == true)
                                                                    {
                                                                        // In a holiday half, an alternate with an entry
                                                                        // shows the holiday text and is locked, and the
                                                                        // batch button is made visible.
                                                                        if (holiday != "" && holiday != null && SSubno != "" && SSubno != "\0")
                                                                        {
                                                                            SpdInfo.Sheets[0].Cells[checkval1 - 1, checkval + 1].Text = holiday + " Holiday";
                                                                            SpdInfo.Sheets[0].Cells[checkval1 - 1, checkval + 1].Note = holiday + " Holiday";
                                                                            SpdInfo.Sheets[0].Cells[checkval1 - 1, checkval + 1].Locked = true;
                                                                            alterText = "";

                                                                            batchbtn.Visible = true;
                                                                        }
                                                                    }
                                                                    else if (SSubno != "" && SSubno != "\0")
                                                                    {
                                                                        // On a consider day the alternate cell is locked and
                                                                        // left without text, since alterText was just
                                                                        // cleared.
                                                                        if (ht.Contains(dt1))
                                                                        {
                                                                            SpdInfo.Sheets[0].Cells[checkval1 - 1, checkval + 1].Locked = true;
                                                                        }
                                                                        else
                                                                        {
                                                                            // The Note keeps the raw alternate value, and the
                                                                            // Text gets the readable subject names built in the
                                                                            // same format as the schedule column.
                                                                            SpdInfo.Sheets[0].Cells[checkval1 - 1, checkval + 1].Locked = false;
                                                                            alterNote = SSubno;
                                                                            string[] perio1 = SSubno.Split(new char[] { ';' });
                                                                            for (int proval = 0; proval <= perio1.GetUpperBound(0); proval++)
                                                                            {
                                                                                if (perio1.GetUpperBound(0) >= 0)
                                                                                {
                                                                                    string[] split = perio1[proval].ToString().Split(new char[] { '-' });
                                                                                    if (split.GetUpperBound(0) >= 2)
                                                                                    {
                                                                                        alterText = alterText + GetFunction("select subject_name from subject where subject_no=" + split[0].ToString() + " ") + "-" + split[1].ToString() + "-" + split[2].ToString() + ";";
                                                                                        tempcon.Close();
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        SpdInfo.Sheets[0].Cells[checkval1 - 1, checkval + 1].Text = Convert.ToString(alterText);
                                                                        SpdInfo.Sheets[0].Cells[checkval1 - 1, checkval + 1].Note = Convert.ToString(alterNote);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                rows++;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // On a Sunday the first two columns get "Sunday" as Text
                                        // and "Holiday" as Note.
                                        for (int s = 1; s <= intNHrs; s++)
                                        {
                                            SpdInfo.Sheets[0].Cells[s - 1, 0].Text = "Sunday";
                                            SpdInfo.Sheets[0].Cells[s - 1, 1].Text = "Sunday";
                                            SpdInfo.Sheets[0].Cells[s - 1, 1].Note = "Holiday";
                                            SpdInfo.Sheets[0].Cells[s - 1, 0].Note = "Holiday";
                                        }
                                    }
                                }
                                else
                                {
                                    // The message is shown and every grid and export control is
                                    // hidden when either date falls outside the semester.
                                    norecordlbl.Text = "The given date Must be between Semester day";
                                    Button4.Visible = false;
                                    batchbtn.Visible = false;
                                    norecordlbl.Visible = true;
                                    SpdInfo.Visible = false;
                                    btnprintmaster.Visible = false;
                                    lblrptname.Visible = false;
                                    txtexcelname.Visible = false;
                                    btnxl.Visible = false;
                                    Printcontrol.Visible = false;
                                    return;
                                }
                                #endregion
                                rows = 0;
                                scheduleText = "";
                                alterText = "";
                                // Adds one column group for each later date. dt1 still holds the
                                // previous date here and moves forward further down, so the
                                // semester check below tests the date before the new column's
                                // date.
                                for (int i = 1; i <= m; i++)
                                {
                                    rows = 0;
                                    schdate[i - 1] = dt1.AddDays(1).ToString();
                                    if ((dt1 >= Convert.ToDateTime(startdate)) && (dt1 <= Convert.ToDateTime(Edate)))
                                    {
                                        // The date part of dt1.AddDays(1).ToString() depends on
                                        // the culture. Its first two parts are swapped for the
                                        // header, which turns a month-first string into day-first.
                                        string[] dsplit = schdate[i - 1].Split(new Char[] { ' ' });
                                        string[] dsplit2 = dsplit[0].Split(new Char[] { '/' });
                                        string inidate = dsplit2[1] + '/' + dsplit2[0] + '/' + dsplit2[2];
                                        #region spread
                                        // col_no is the schedule column of the new group, and the
                                        // alternates follow it. With intcol = 2, the second group
                                        // uses columns 3, 4 and 5, and the third uses 6, 7 and 8.
                                        SpdInfo.Sheets[0].ColumnCount = SpdInfo.Sheets[0].ColumnCount + 1;
                                        int col_no = SpdInfo.Sheets[0].ColumnCount - 1;
                                        SpdInfo.Sheets[0].ColumnHeader.Cells[0, col_no].Text = Convert.ToString(inidate);
                                        SpdInfo.Sheets[0].ColumnHeader.Cells[0, col_no].Note = Convert.ToString(inidate);
                                        SpdInfo.Sheets[0].ColumnHeader.Cells[1, col_no].Text = "Schedule List";
                                        SpdInfo.Sheets[0].Columns[col_no].Locked = true;
                                        SpdInfo.Sheets[0].Columns[col_no].Font.Name = "Book Antiqua";
                                        SpdInfo.Sheets[0].Columns[col_no].ForeColor = Color.Blue;
                                        SpdInfo.Sheets[0].Columns[col_no].Font.Underline = true;
                                        SpdInfo.Sheets[0].Columns[col_no].Font.Size = FontUnit.Medium;
                                        SpdInfo.Sheets[0].Columns[col_no].Width = 100;
                                        for (int tt = 0; tt < intcol; tt++)
                                        {
                                            SpdInfo.Sheets[0].ColumnCount = SpdInfo.Sheets[0].ColumnCount + 1;
                                            int col_no1 = SpdInfo.Sheets[0].ColumnCount - 1;
                                            int alternate = tt + 1;
                                            SpdInfo.Sheets[0].ColumnHeader.Cells[0, col_no1].Note = inidate;
                                            SpdInfo.Sheets[0].ColumnHeader.Cells[1, col_no1].Text = "Alternate Schedule " + alternate;
                                            SpdInfo.Sheets[0].ColumnHeader.Cells[1, col_no1].Note = Convert.ToString(inidate);
                                            SpdInfo.Sheets[0].ColumnHeader.Cells[1, col_no1].Locked = true;
                                            SpdInfo.Sheets[0].Columns[col_no1].Font.Name = "Book Antiqua";
                                            SpdInfo.Sheets[0].Columns[col_no1].Font.Size = FontUnit.Medium;
                                            SpdInfo.Sheets[0].Columns[col_no1].Width = 100;
                                        }
                                        // Header row 0 spans the new group's intcol+1 columns, the
                                        // same as for the first date.
                                        SpdInfo.Sheets[0].ColumnHeaderSpanModel.Add(0, col_no, 1, intcol + 1);
                                        #endregion
                                        #region holiday
                                        MainConnection.Close();
                                        MainConnection.Open();
                                        bool fnhalf = false;
                                        bool aftnhalf = false;
                                        string holiday = string.Empty;
                                        // The holiday lookup for this date passes the
                                        // culture-formatted date part as text, and the flags
                                        // follow the same half-day rules as for the first date.
                                        SqlCommand cmdholiday = new SqlCommand("select * from holidaystudents  where degree_code=@degree_code and semester=@semester and holiday_date =@holiday_date", MainConnection);
                                        cmdholiday.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                                        cmdholiday.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                                        cmdholiday.Parameters.AddWithValue("@holiday_date", dsplit[0].ToString());
                                        SqlDataReader drholiday = cmdholiday.ExecuteReader();

                                        drholiday.Read();
                                        if (drholiday.HasRows == true)
                                        {

                                            holiday = drholiday["holiday_desc"].ToString();
                                            if (drholiday["halforfull"].ToString().Trim() == "1" || drholiday["halforfull"].ToString().Trim().ToLower() == "true")
                                            {
                                                if (drholiday["morning"].ToString().Trim() == "1" || drholiday["morning"].ToString().Trim().ToLower() == "true")
                                                {
                                                    fnhalf = true;
                                                }
                                                if (drholiday["evening"].ToString().Trim() == "1" || drholiday["evening"].ToString().Trim().ToLower() == "true")
                                                {
                                                    aftnhalf = true;
                                                }
                                            }
                                            else
                                            {
                                                fnhalf = true;
                                                aftnhalf = true;
                                            }
                                        }
                                        #endregion
                                        // Moves dt1 forward to this column's date. The weekday,
                                        // timetable and alternate lookups below all use it.
                                        dt1 = Convert.ToDateTime(dsplit[0]);
                                        #region day

                                        if (intNHrs > 0)
                                        {
                                            if (SchOrder != 0)
                                            {
                                                strday = dt1.ToString("ddd");
                                            }
                                            else
                                            {
                                                // In day-order mode, findday gets dt1's full string,
                                                // time part included. headtext is read from the
                                                // header here but is not passed on.
                                                headtext = SpdInfo.Sheets[0].ColumnHeader.Cells[0, SpdInfo.Sheets[0].ColumnCount - 2].Text;
                                                strday = dacess.findday(dt1.ToString(), ddlbranch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString(), ddlbatch.Text.ToString(), startdate.ToString(), nodays.ToString(), start_dayorder.ToString());
                                            }
                                        }
                                        #endregion
                                        if (strday != "Sun")
                                        {
                                            #region weekday

                                            // Left-aligns the last two columns of the grid for
                                            // every period row.
                                            for (int r = 1; r <= intNHrs; r++)
                                            {
                                                SpdInfo.Sheets[0].Cells[r - 1, SpdInfo.Sheets[0].ColumnCount - 1].HorizontalAlign = HorizontalAlign.Left;
                                                SpdInfo.Sheets[0].Cells[r - 1, SpdInfo.Sheets[0].ColumnCount - 2].HorizontalAlign = HorizontalAlign.Left;
                                            }
                                            // Re-arms the once-per-date alternate fill for this
                                            // date.
                                            STime = true;

                                            dr1.Close();
                                            MainConnection.Close();
                                            MainConnection.Open();
                                            #region timetable in force
                                            dta.Clear();
                                            if (dt1t.Rows.Count > 0)
                                            {
                                                dt1t.DefaultView.RowFilter = "TTDate<='" + dt1 + "'";
                                                dt1t.DefaultView.Sort = "TTDate desc";
                                                dta = dt1t.DefaultView.ToTable();
                                            }
                                            #endregion
                                            // Row 0 of dta is again the timetable in force on dt1,
                                            // chosen by the same TTDate filter and descending
                                            // sort.
                                            if (dta.Rows.Count > 0)
                                            {
                                                #region period
                                                for (int s = 1; s <= intNHrs; s++)
                                                {
                                                    string columnname = Convert.ToString(strday.Trim()) + s;

                                                    bool boolset = false;

                                                    if (fnhalf && s < noofHrs + 1)
                                                    {
                                                        boolset = true;
                                                    }
                                                    if (aftnhalf && s > noofHrs)
                                                    {
                                                        boolset = true;
                                                    }

                                                    // Unlike the first date, holiday-half periods get no
                                                    // Tag here. A usable cell sets the flag only when
                                                    // its timetable entry is non-empty.
                                                    if (boolset == true)
                                                    {
                                                        if (holiday != "" && holiday != null && dta.Rows[0][columnname].ToString() != "" && dta.Rows[0][columnname].ToString() != "\0")
                                                        {
                                                            SpdInfo.Sheets[0].Cells[s - 1, col_no].Locked = true;
                                                            SpdInfo.Sheets[0].Cells[s - 1, col_no].Text = Convert.ToString(holiday) + " Holiday";
                                                        }
                                                    }
                                                    else if (dta.Rows[0][columnname].ToString() != "" && dta.Rows[0][columnname].ToString() != "\0")
                                                    {
                                                        flag_errfresh1 = true;
                                                        if (ht.Contains(dt1))
                                                        {
                                                            scheduleText = Convert.ToString(ht[dt1]);
                                                            SpdInfo.Sheets[0].Cells[s - 1, col_no].Locked = true;
                                                        }
                                                        else
                                                        {
                                                            SpdInfo.Sheets[0].Cells[s - 1, col_no].Locked = false;
                                                            string[] perio = dta.Rows[0][columnname].ToString().Split(new char[] { ';' });
                                                            for (int proval = 0; proval <= perio.GetUpperBound(0); proval++)
                                                            {
                                                                if (perio.GetUpperBound(0) >= 0)
                                                                {
                                                                    string[] split = perio[proval].Split(new char[] { '-' });
                                                                    if (split.GetUpperBound(0) >= 2)
                                                                    {
                                                                        string subname = GetFunction("select subject_name from subject where subject_no=" + split[0] + " ");
                                                                        getcon.Close();
                                                                        scheduleText = scheduleText + subname + "-" + split[1] + "-" + split[2] + ";";
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        SpdInfo.Sheets[0].Cells[s - 1, col_no].Text = Convert.ToString(scheduleText);
                                                        SpdInfo.Sheets[0].Cells[s - 1, col_no].Tag = Convert.ToString(dta.Rows[0]["TT_ClassPK"]).Trim();
                                                    }
                                                    else
                                                    {
                                                        // A period with no entry still gets the TT_ClassPK
                                                        // Tag, so the cell stays tied to the timetable that
                                                        // is in force.
                                                        SpdInfo.Sheets[0].Cells[s - 1, col_no].Tag = Convert.ToString(dta.Rows[0]["TT_ClassPK"]).Trim();
                                                    }
                                                    scheduleText = "";
                                                    if (STime == true)
                                                    {
                                                        STime = false;
                                                        DataSet dset = new DataSet();
                                                        DataTable strs = new DataTable();
                                                        if (dt2t.Rows.Count > 0)
                                                        {
                                                            // The alternates for this date are matched on
                                                            // TT_AlterDate against dt1 in MM/dd/yyyy form.
                                                            dt2t.DefaultView.RowFilter = "TT_AlterDate= '" + dt1.ToString("MM/dd/yyyy") + "'";
                                                            strs = dt2t.DefaultView.ToTable();
                                                        }
                                                        dset.Tables.Add(strs);
                                                        // On a consider day the alternate columns are
                                                        // locked. With no alternate rows, all intcol columns
                                                        // of the group are locked. Otherwise only the column
                                                        // of each row is locked. With ColumnCount = 6 and
                                                        // intcol = 2, both cases lock columns 4 and 5.
                                                        if (ht.Contains(dt1))
                                                        {
                                                            for (int lockhr = 1; lockhr <= intNHrs; lockhr++)
                                                            {
                                                                if (dset.Tables.Count > 0 && dset.Tables[0].Rows.Count == 0)
                                                                {
                                                                    for (int lockalt = 1; lockalt <= intcol; lockalt++)
                                                                    {
                                                                        int lockcol = SpdInfo.Sheets[0].ColumnCount - lockalt;
                                                                        SpdInfo.Sheets[0].Cells[lockhr - 1, lockcol].Locked = true;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    for (int lockrow = 0; lockrow < dset.Tables[0].Rows.Count; lockrow++)
                                                                    {
                                                                        SpdInfo.Sheets[0].Cells[lockhr - 1, SpdInfo.Sheets[0].ColumnCount - (intcol - lockrow)].Locked = true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        if (dset.Tables.Count > 0 && dset.Tables[0].Rows.Count > 0)
                                                        {
                                                            for (int checkval1 = 1; checkval1 <= intNHrs; checkval1++)
                                                            {
                                                                for (int checkval = 0; checkval < dset.Tables[0].Rows.Count; checkval++)
                                                                {
                                                                    if ((checkval + 1) <= intcol)
                                                                    {
                                                                        string period = strday + checkval1;
                                                                        string SSubno = dset.Tables[0].Rows[checkval][period].ToString().Trim();
                                                                        alterText = "";
                                                                        // altcol counts back from the group's last column.
                                                                        // With ColumnCount = 6 and intcol = 2, row 0 maps to
                                                                        // column 4 and row 1 to column 5.
                                                                        int altcol = SpdInfo.Sheets[0].ColumnCount - (intcol - checkval);

                                                                        boolset = false;
                                                                        if (fnhalf && checkval1 < noofHrs + 1)
                                                                        {
                                                                            boolset = true;
                                                                        }
                                                                        if (aftnhalf && checkval1 > noofHrs)
                                                                        {
                                                                            boolset = true;
                                                                        }

                                                                        if (boolset == true)
                                                                        {
                                                                            // Holiday handling for an alternate cell matches the
                                                                            // first date, except that here the cell is locked
                                                                            // after its text is set.
                                                                            if (holiday != "" && holiday != null && SSubno != "" && SSubno != "\0")
                                                                            {
                                                                                SpdInfo.Sheets[0].Cells[checkval1 - 1, altcol].Text = holiday + " Holiday";
                                                                                SpdInfo.Sheets[0].Cells[checkval1 - 1, altcol].Note = holiday + " Holiday";
                                                                                alterText = "";

                                                                                batchbtn.Visible = true;
                                                                                SpdInfo.Sheets[0].Cells[checkval1 - 1, altcol].Locked = true;
                                                                            }
                                                                        }
                                                                        else if (SSubno != "" && SSubno != "\0")
                                                                        {
                                                                            if (ht.Contains(dt1))
                                                                            {
                                                                                SpdInfo.Sheets[0].Cells[checkval1 - 1, altcol].Locked = true;
                                                                            }
                                                                            else
                                                                            {
                                                                                // Outside consider days, the cell is unlocked, its
                                                                                // Note keeps the raw value and its Text gets the
                                                                                // subject names.
                                                                                SpdInfo.Sheets[0].Cells[checkval1 - 1, altcol].Locked = false;
                                                                                alterNote = SSubno;
                                                                                string[] perio1 = SSubno.Split(new char[] { ';' });
                                                                                for (int proval = 0; proval <= perio1.GetUpperBound(0); proval++)
                                                                                {
                                                                                    if (perio1.GetUpperBound(0) >= 0)
                                                                                    {
                                                                                        string[] split = perio1[proval].ToString().Split(new char[] { '-' });
                                                                                        if (split.GetUpperBound(0) >= 2)
                                                                                        {
                                                                                            alterText = alterText + GetFunction("select subject_name from subject where subject_no=" + split[0].ToString() + " ") + "-" + split[1].ToString() + "-" + split[2].ToString() + ";";
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                            SpdInfo.Sheets[0].Cells[checkval1 - 1, altcol].Text = Convert.ToString(alterText);
                                                                            SpdInfo.Sheets[0].Cells[checkval1 - 1, altcol].Note = Convert.ToString(alterNote);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                    rows++;
                                                }
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            #region sunday
                                            // For a Sunday, "Sunday" goes into the schedule column
                                            // and the first alternate column, each with the Note
                                            // "Holiday".
                                            for (int s = 1; s <= intNHrs; s++)
                                            {
                                                SpdInfo.Sheets[0].Cells[s - 1, col_no].Text = "Sunday";
                                                SpdInfo.Sheets[0].Cells[s - 1, col_no + 1].Text = "Sunday";
                                                SpdInfo.Sheets[0].Cells[s - 1, col_no + 1].Note = "Holiday";
                                                SpdInfo.Sheets[0].Cells[s - 1, col_no].Note = "Holiday";
                                            }
                                            #endregion
                                        }
                                        // The connection is closed after each date, because the
                                        // next date reopens it before its holiday lookup.
                                        MainConnection.Close();
                                        cmd.Dispose();
                                    }
                                }



                                tempcon.Close();
                                free_staff();
                                #region reset
                                // When no date produced a usable cell, the grid and export
                                // controls are hidden and both date boxes are reset to today. This
                                // uses the same part swap on ToShortDateString. The collected
                                // holiday text is shown if there is any, otherwise a no-record
                                // message.
                                if (flag_errfresh1 == false)
                                {
                                    SpdInfo.Visible = false;
                                    btnprintmaster.Visible = false;
                                    lblrptname.Visible = false;
                                    txtexcelname.Visible = false;
                                    btnxl.Visible = false;
                                    Printcontrol.Visible = false;
                                    Button4.Visible = false;
                                    batchbtn.Visible = false;
                                    string ss = DateTime.Today.ToShortDateString();
                                    string[] ss2 = ss.Split(new Char[] { '/' });
                                    txtToDate.Text = ss2[1].ToString() + '/' + ss2[0].ToString() + '/' + ss2[2].ToString();
                                    string ss1 = DateTime.Today.ToShortDateString();
                                    string[] ss3 = ss1.Split(new Char[] { '/' });
                                    txtFromDate.Text = ss3[1].ToString() + '/' + ss3[0].ToString() + '/' + ss3[2].ToString();
                                    norecordlbl.Visible = true;
                                    norecordlbl.ForeColor = System.Drawing.Color.Red;
                                    if (holidaymsg != "")
                                    {
                                        norecordlbl.Text = holidaymsg;
                                    }
                                    else
                                    {
                                        norecordlbl.Text = "No record found on that day";
                                    }
                                }
                                else
                                {
                                    // After a successful fill, the grid, batch, print and export
                                    // controls are shown, while Printcontrol stays hidden.
                                    SpdInfo.Visible = true;
                                    batchbtn.Visible = true;
                                    btnprintmaster.Visible = true;
                                    Printcontrol.Visible = false;
                                    lblrptname.Visible = true;
                                    txtexcelname.Visible = true;
                                    btnxl.Visible = true;
                                    Panel3.Visible = true;
                                }
                                #endregion
                            }
                            else
                            {
                                // This branch is reached when m is negative, either because the
                                // range runs backward or because the lock forced m to -2. Only the
                                // locked case gets its own message and hides the rest of the page.
                                tofromlbl.Visible = true;
                                batchbtn.Visible = false;
                                if (getsetval == "Settings_True")
                                {
                                    norecordlbl.Text = "Schedule settings is locked Please give date greater than or equal to today";
                                    norecordlbl.ForeColor = System.Drawing.Color.Red;
                                    norecordlbl.Visible = true;

                                    tofromlbl.Visible = false;
                                    btnprintmaster.Visible = false;
                                    txtexcelname.Visible = false;
                                    lblrptname.Visible = false;
                                    SpdInfo.Visible = false;
                                    Button4.Visible = false;
                                    btnxl.Visible = false;
                                    treepanel.Visible = false;
                                }
                            }
                        }
                        else
                        {
                            // Shown when the to-date has numbers out of range for the day, month
                            // or year check.
                            tolbl.Visible = true;
                            tolbl.Text = "Entar valid to date";
                        }
                    }
                    else
                    {
                        // Shown when the to-date does not split into exactly three '/' parts.
                        tolbl.Visible = true;
                        tolbl.Text = "Entar valid to date";
                    }
                }
                else
                {
                    // Shown when the from-date has numbers out of range for the day, month or year
                    // check.
                    frmlbl.Visible = true;
                    frmlbl.Text = "Entar valid from date";
                }
            }
            else
            {
                // Shown when the from-date does not split into exactly three '/' parts.
                frmlbl.Visible = true;
                frmlbl.Text = "Entar valid from date";
            }
        }
        catch (Exception ex)
        {
            // Any exception in the pass ends here. Both connections are closed, the panel is
            // hidden and the exception text is shown.
            MainConnection.Close();
            tempcon.Close();
            Panel3.Visible = false;
            norecordlbl.Text = ex.Message;
            norecordlbl.Visible = true;
        }


    }

    /// <summary>
    /// Binds the parameters shared by the class-timetable queries: college code from Session,
    /// degree, batch year and semester from the drop-downs. The batch year is not trimmed, unlike
    /// the others.
    /// </summary>
    private void AddClassTimetableParameters(SqlCommand command, string section)
    {
        command.Parameters.AddWithValue("@colcode", Convert.ToString(Session["collegecode"]).Trim());
        command.Parameters.AddWithValue("@degcode", Convert.ToString(ddlbranch.SelectedValue).Trim());
        command.Parameters.AddWithValue("@batchyear", Convert.ToString(ddlbatch.SelectedValue));
        command.Parameters.AddWithValue("@sem", Convert.ToString(ddlduration.SelectedValue).Trim());
        // @sec is added only for a non-empty section, matching the secfilter and subsecfilter
        // clauses built from the same value.
        if (!string.IsNullOrEmpty(section))
        {
            command.Parameters.AddWithValue("@sec", section);
        }
    }
}
