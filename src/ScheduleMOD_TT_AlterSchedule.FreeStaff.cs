/*
 * Fills a spreadsheet of free staff for the Alter Schedule page. For each date in the entered
 * range and each teaching period, it lists the staff of the selected class whose code appears in
 * no regular timetable slot valid on that date and in no alternate-schedule slot for that date; a
 * holiday shows its description instead. Inputs come from the page's drop-downs and date boxes,
 * and queries run over several shared connections that are closed and reopened before each use.
 * GetScalarText supplies single values such as the period count and staff names. Two smaller
 * handlers set a cell-click flag that shows the subject tree, and load the schedule when the
 * syllabus year is not "0".
 */
using System;

using System.Web.UI.WebControls;

using FarPoint.Web.Spread;
using System.Data;
using System.Data.SqlClient;
public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// The grid is filled with one row per date in the range and one column per period. Each cell
    /// lists the names of the selected class's staff who have no class in that period. Any
    /// exception stops filling, shows its message and keeps the rows already built.
    /// </summary>
    protected void free_staff()
    {
        try
        {
            // Clearing both counts drops any grid from an earlier call, so the column and row
            // indexes used later start at 0.
            freestaff.Sheets[0].ColumnCount = 0;
            freestaff.Sheets[0].RowCount = 0;
            string fromdate = "";
            string dt1 = "";
            string dt2 = "";
            string staffcode = string.Empty;
            string day = ""; string rowdate = "";
            freestaff.Sheets[0].SheetCorner.Cells[0, 0].Text = "Date";
            // Both dates must be present, otherwise the grid stays empty apart from the corner
            // header. A text value of "\0" also counts as missing.
            if (txtFromDate.Text.ToString() != "" && txtFromDate.Text.ToString() != "\0" && txtToDate.Text.ToString() != "" && txtToDate.Text.ToString() != "\0")
            {
                fromdate = txtFromDate.Text.ToString();
                string[] split = fromdate.Split('/');
                // Text boxes hold day/month/year. The first two parts are swapped to
                // month/day/year before Convert.ToDateTime, so parsing depends on the server
                // culture reading month first. A value without two slashes throws and ends in the
                // catch below.
                dt1 = split[1].ToString() + '/' + split[0].ToString() + '/' + split[2].ToString();

                // The to-date gets the same day/month swap as the from-date.
                string todate = txtToDate.Text.ToString();
                string[] split2 = todate.Split('/');
                dt2 = split2[1].ToString() + '/' + split2[0].ToString() + '/' + split2[2].ToString();
                DateTime dtfrom = Convert.ToDateTime(dt1.ToString());
                DateTime dtto = Convert.ToDateTime(dt2.ToString());
                // ts.Days counts whole days, so a range covering three dates gives days = 2 and
                // the date loop makes rows for col 0, 1 and 2. A to-date before the from-date
                // makes days negative, and nothing is built.
                TimeSpan ts = dtto.Subtract(dtfrom);
                long days = ts.Days;

                string hoursquery = "select No_of_hrs_per_day from PeriodAttndSchedule where degree_code=@degreecode and semester=@semester ";
                // GetScalarText returns "" when no PeriodAttndSchedule row exists.
                // Convert.ToInt32("") then throws, and the catch shows the message.
                Int32 no_of_hrs_per_day = Convert.ToInt32(GetScalarText(ConnectionOne, hoursquery, new SqlParameter("@degreecode", ddlbranch.SelectedValue.ToString()), new SqlParameter("@semester", ddlduration.SelectedValue.ToString())));
                if (days >= 0 && no_of_hrs_per_day != 0)
                {
                    for (int periodno = 1; periodno <= no_of_hrs_per_day; periodno++)
                    {
                        // Columns are appended one at a time from a count of 0, so period n lands
                        // in column n-1. That is the index the font lines below and the cell
                        // writes use.
                        freestaff.Sheets[0].ColumnCount = freestaff.Sheets[0].ColumnCount + 1; freestaff.Sheets[0].ColumnHeader.Cells[0, freestaff.Sheets[0].ColumnCount - 1].Text = "Period " + Convert.ToString(periodno); freestaff.Sheets[0].Columns[freestaff.Sheets[0].ColumnCount - 1].Width = 100; freestaff.Sheets[0].Columns[freestaff.Sheets[0].ColumnCount - 1].Locked = true;
                        freestaff.Sheets[0].Columns[periodno - 1].Font.Name = "Book Antiqua";
                        freestaff.Sheets[0].Columns[periodno - 1].Font.Size = FontUnit.Medium;
                    }
                    for (int col = 0; col <= days; col++)
                    {
                        // Row col of the grid belongs to date dtfrom + col. Each pass adds exactly
                        // one row, so the row index and col stay equal.
                        DateTime dtspread = dtfrom.AddDays(col);
                        string dtt = dtspread.ToString();
                        // dtt holds the server's date and time text. dt13[0] is its date part and
                        // is reused as the date parameter in the holiday and alternate-schedule
                        // queries. rowdate swaps the first two pieces, so a month/day/year server
                        // text shows as day/month/year in the row header.
                        string[] dt13 = dtt.Split(' ');
                        string[] dt14 = dt13[0].Split('/');
                        rowdate = dt14[1].ToString() + '/' + dt14[0].ToString() + '/' + dt14[2].ToString();
                        freestaff.Sheets[0].RowCount = freestaff.Sheets[0].RowCount + 1;
                        freestaff.Sheets[0].RowHeader.Cells[freestaff.Sheets[0].RowCount - 1, 0].Text = rowdate;

                        // Every query in this method is preceded by a close and reopen of its
                        // connection.
                        ConnectionOne.Close();
                        ConnectionOne.Open();

                        SqlCommand holidaycmd;
                        string holiday_desc;

                        holidaycmd = new SqlCommand("select holiday_desc from holidaystudents where holiday_date=@holidaydate and degree_code=@degreecode and semester=@semester", ConnectionOne);
                        holidaycmd.Parameters.AddWithValue("@holidaydate", dt13[0].ToString());
                        holidaycmd.Parameters.AddWithValue("@degreecode", ddlbranch.SelectedValue.ToString());
                        holidaycmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                        // With no holiday row, ExecuteScalar gives null, so holiday_desc stays
                        // null and the periods are checked normally.
                        holiday_desc = (string)holidaycmd.ExecuteScalar();
                        ConnectionOne.Close();
                        ConnectionOne.Open();

                        // Returns one row per distinct subject and staff pairing of the chosen
                        // class, so a staff member who takes several subjects is read several
                        // times. The name check near the end keeps each name once per cell.
                        SqlCommand subject_staff = new SqlCommand("select distinct st.subject_no,s.subject_name,st.staff_code from subject s,staff_selector st,syllabus_master sy where s.syll_code= sy.syll_code  and sy.degree_code=@degreecode and semester=@semester and sy.batch_year=@batchyear and st.batch_year=@batchyear and st.sections=@section and s.subject_no=st.subject_no order by st.subject_no,s.subject_name,st.staff_code ", ConnectionOne);
                        subject_staff.Parameters.AddWithValue("@degreecode", ddlbranch.SelectedValue.ToString());
                        subject_staff.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                        subject_staff.Parameters.AddWithValue("@batchyear", ddlbatch.SelectedValue.ToString());
                        subject_staff.Parameters.AddWithValue("@section", ddlsec.SelectedValue.ToString());

                        // ConnectionOne carries this reader until the loop ends. The loop body
                        // runs its own queries on MainConnection, SecondaryConnection and
                        // ConnectionFour.
                        SqlDataReader dr3 = subject_staff.ExecuteReader();

                        while (dr3.Read())
                        {
                            if (dr3.HasRows)
                            {
                                staffcode = dr3[2].ToString();
                                // The session value is overwritten for each row, so after the loop
                                // it holds the staff code read last.
                                Session["Staff_Code_Temp"] = staffcode.ToString();
                                if (no_of_hrs_per_day > 0)
                                {
                                    string alterdt = string.Empty;
                                    string dt = string.Empty;
                                    // day first takes the weekday abbreviation of the row's date,
                                    // for example "Mon". That abbreviation prefixes the period
                                    // column names, giving Mon1, Mon2 and so on.
                                    day = dtspread.ToString("ddd");

                                    // This value is overwritten below whenever intNHrs is
                                    // positive. semstartdate.ToString() is never empty, so the check
                                    // always passes.
                                    DateTime semstartdate = Convert.ToDateTime(GetScalarText(SecondaryConnection, "select start_date from seminfo where degree_code=@degreecode and semester=@semester and batch_year=@batchyear ", new SqlParameter("@degreecode", ddlbranch.SelectedValue.ToString()), new SqlParameter("@semester", ddlduration.SelectedValue.ToString()), new SqlParameter("@batchyear", ddlbatch.Text.ToString())));
                                    if (semstartdate.ToString() != "" && semstartdate.ToString() != null)
                                    {
                                        day = semstartdate.ToString("ddd");
                                    }

                                    // The schedule row read here sets intNHrs, SchOrder and
                                    // nodays. When no row comes back, these page members keep the
                                    // values they already held.
                                    MainConnection.Close();
                                    MainConnection.Open();

                                    cmd = new SqlCommand("Select No_of_hrs_per_day,schorder,nodays from periodattndschedule where degree_code=@degreecode and semester = @semester", MainConnection);
                                    cmd.Parameters.AddWithValue("@degreecode", ddlbranch.SelectedValue.ToString());
                                    cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());

                                    SqlDataReader dr = cmd.ExecuteReader();

                                    dr.Read();
                                    if (dr.HasRows == true)
                                    {
                                        if (dr["No_of_hrs_per_day"].ToString() != "")
                                        {
                                            intNHrs = Convert.ToInt32(dr["No_of_hrs_per_day"]);
                                            SchOrder = Convert.ToInt32(dr["schorder"]);
                                            nodays = Convert.ToInt32(dr["nodays"]);
                                        }
                                    }
                                    if (intNHrs > 0)
                                    {
                                        // A non-zero SchOrder uses the weekday of the row's own
                                        // date, parsed back from dt13[0]. Otherwise day becomes
                                        // the result of dacess.findday. That call receives the row
                                        // date in dt13[0]'s order, the semester start date, nodays
                                        // and start_dayorder.
                                        if (SchOrder != 0)
                                        {
                                            DateTime dtspread2 = Convert.ToDateTime(dt13[0].ToString());
                                            day = dtspread2.ToString("ddd");
                                        }

                                        else
                                        {
                                            // rowdate was swapped for display, so splitting and
                                            // swapping it again restores the server's date order.
                                            string[] split11 = rowdate.ToString().Split('/');
                                            string dtn = split11[1].ToString() + '/' + split11[0].ToString() + '/' + split11[2].ToString();
                                            day = dacess.findday(dtn.ToString(), ddlbranch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString(), ddlbatch.Text.ToString(), semstartdate.ToString(), nodays.ToString(), start_dayorder.ToString());
                                        }

                                    }

                                    SecondaryConnection.Close();
                                    SecondaryConnection.Open();

                                    string option = "";
                                    SqlCommand cmds;

                                    // With day "Mon" and three periods, alterdt becomes
                                    // "Mon1,Mon2,Mon3," and option becomes "(Mon1 like '%' +
                                    // @staffcode + '%' or Mon2 like ... or Mon3 like ...)". A row
                                    // therefore qualifies when any period of that day holds the
                                    // code as a substring. The trailing comma in alterdt lets the
                                    // column list run straight into " semester,...".
                                    for (int os = 1; os <= no_of_hrs_per_day; os++)
                                    {
                                        alterdt = alterdt + day + System.Convert.ToString(os) + ',';
                                        if (option == "")
                                        {
                                            option = option + day + os + " like '%' + @staffcode + '%'";
                                        }
                                        else
                                        {
                                            option = option + " or " + day + os + " like '%' + @staffcode + '%'";
                                        }

                                    }
                                    option = "(" + option + ")";

                                    // Both prefixes select degree_code, then the period count from
                                    // a subquery, then the period columns. This fixes period p at
                                    // column index p+1 in the filled tables.
                                    string query1 = "select semester_schedule.degree_code,(select No_of_hrs_per_day from PeriodAttndSchedule where degree_code=semester_schedule.degree_code and semester=semester_schedule.semester), ";
                                    string query2 = "select Alternate_schedule.degree_code,(select No_of_hrs_per_day from PeriodAttndSchedule where degree_code=Alternate_schedule.degree_code and semester=Alternate_schedule.semester), ";
                                    query1 = query1 + alterdt;
                                    query2 = query2 + alterdt;
                                    fromdate = txtFromDate.Text.ToString();
                                    string[] dsplit4 = fromdate.Split('/');
                                    dt = dsplit4[1].ToString() + '/' + dsplit4[0].ToString() + '/' + dsplit4[2].ToString();
                                    Convert.ToDateTime(dt.ToString());

                                    // Keeps only batch years that have registrations with cc=0,
                                    // delflag=0, no 'DEBAR' flag and a current semester equal to
                                    // the schedule row's semester.
                                    string semYears = "(select distinct(registration.batch_year) from registration,semester_schedule where registration.degree_code=semester_schedule.degree_code and registration.cc=0 and delflag=0 and registration.exam_flag<>'DEBAR' AND registration.current_Semester = semester_schedule.semester)";
                                    string sem_first = query1 + " semester,sections,batch_year from semester_schedule where lastrec=1 and batch_year in " + semYears + " and " + option + " and semester=1 and degree_code in (select degree_code from degree where Exam_System= 'Semester' and First_Year_Nonsemester<>0)";
                                    string sem_regular = query1 + " semester,sections,batch_year from semester_schedule where lastrec=1 and batch_year in " + semYears + " and " + option + " and degree_code in (select degree_code from degree where Exam_System='Semester' and First_Year_Nonsemester=0)";
                                    string sem_nonsem = query1 + " semester,sections,batch_year from semester_schedule where lastrec=1 and batch_year in " + semYears + " and " + option + " and degree_code in (select degree_code from degree where Exam_System='Non Semester') ";
                                    string sem_other = query1 + " semester,sections,batch_year from semester_schedule where lastrec=1 and batch_year in " + semYears + " and " + option + " and semester<>1 and semester<>-1  and degree_code in (select degree_code from degree where Exam_System= 'Semester' and First_Year_Nonsemester<>0)";
                                    // The four branches split degrees by Exam_System and
                                    // First_Year_Nonsemester: semester 1 of Semester degrees with
                                    // a non-zero flag, their other semesters except -1, Semester
                                    // degrees with a zero flag, and Non Semester degrees. Each
                                    // branch keeps only lastrec=1 rows and shares one column list,
                                    // which UNION ALL needs.
                                    string semesterquery = "(" + sem_first + ") union all (" + sem_other + ") union all (" + sem_regular + ") union all (" + sem_nonsem + ")";

                                    string altYears = "(select distinct(registration.batch_year) from registration,Alternate_schedule where registration.degree_code=Alternate_schedule.degree_code and registration.cc=0 and delflag=0 and registration.exam_flag<>'DEBAR' AND registration.current_Semester = Alternate_schedule.semester)";
                                    // These branches read only alternate rows whose FromDate
                                    // equals the row's date, because @fromdate is bound to dt13[0]
                                    // below.
                                    string alt_first = query2 + " semester,sections from Alternate_schedule where FromDate =@fromdate and batch_year in " + altYears + " and " + option + " and semester=1 and degree_code in (select degree_code from degree where Exam_System= 'Semester' and First_Year_Nonsemester<>0)";
                                    string alt_regular = query2 + " semester,sections from Alternate_schedule where  FromDate =@fromdate  and batch_year in " + altYears + " and " + option + " and degree_code in (select degree_code from degree where Exam_System='Semester' and First_Year_Nonsemester=0)";
                                    string alt_nonsem = query2 + " semester,sections from Alternate_schedule where  FromDate =@fromdate and batch_year in " + altYears + " and " + option + " and degree_code in (select degree_code from degree where Exam_System='Non Semester') ";
                                    string alt_other = query2 + " semester,sections from Alternate_schedule where  FromDate =@fromdate  and batch_year in " + altYears + " and " + option + " and semester<>1  and degree_code in (select degree_code from degree where Exam_System= 'Semester' and First_Year_Nonsemester<>0)";
                                    // Alternate branches have no batch_year column.
                                    string alterquery = "(" + alt_first + ") union all (" + alt_other + ") union all (" + alt_regular + ") union all (" + alt_nonsem + ")";

                                    ConnectionFour.Close();
                                    ConnectionFour.Open();
                                    // daalter reads every alternate row for the date, whatever
                                    // staff it holds. degree_code and semester come first, so
                                    // period p is also column p+1 here, and the class key columns
                                    // sit at the end.
                                    SqlDataAdapter daalter = new SqlDataAdapter("select degree_code,semester," + alterdt + " sections,batch_year from Alternate_schedule where fromdate=@fromdate", ConnectionFour);
                                    daalter.SelectCommand.Parameters.AddWithValue("@fromdate", dt13[0]);
                                    DataTable dtalter = new DataTable();
                                    daalter.Fill(dtalter);
                                    ConnectionFour.Close();
                                    ConnectionFour.Open();
                                    // dt1x holds regular-timetable rows that may contain this
                                    // staff code in some period of the day. The exact per-period
                                    // match is done below.
                                    cmds = new SqlCommand(semesterquery, ConnectionFour);
                                    cmds.Parameters.AddWithValue("@staffcode", staffcode);
                                    SqlDataAdapter da1 = new SqlDataAdapter(cmds);
                                    DataTable dt1x = new DataTable();
                                    da1.Fill(dt1x);
                                    cmds = new SqlCommand(alterquery, ConnectionFour);
                                    cmds.Parameters.AddWithValue("@staffcode", staffcode);
                                    cmds.Parameters.AddWithValue("@fromdate", dt13[0]);
                                    // dtix holds the same kind of candidate rows, taken from the
                                    // alternate schedule for this date.
                                    SqlDataAdapter da = new SqlDataAdapter(cmds);
                                    DataTable dtix = new DataTable();
                                    da.Fill(dtix);

                                    int lastrow = 0;
                                    string celltext = string.Empty;
                                    DateTime? semstart = null;
                                    DateTime? semend = null;
                                    // Period attndv fills column attndv - 1 of row col.
                                    for (int attndv = 1; attndv <= no_of_hrs_per_day; attndv++)
                                    {
                                        int flag = 0;

                                        int flagst = 0;
                                        string slottext = "";
                                        // A holiday replaces the staff check, so every period of
                                        // that date shows the description followed by " Holiday".
                                        if (!string.IsNullOrEmpty(holiday_desc))
                                        {
                                            freestaff.Sheets[0].Cells[col, attndv - 1].Text = holiday_desc + " Holiday";
                                        }
                                        else
                                        {
                                            // Each regular-schedule match only counts when the
                                            // row's date falls inside that class's semester start
                                            // and end dates.
                                            for (int coms = 0; coms < dt1x.Rows.Count; coms++)
                                            {
                                                // Semester dates are fetched again for every class
                                                // row, in every period.
                                                ConnectionFour.Close();
                                                ConnectionFour.Open();
                                                SqlCommand cmd1 = new SqlCommand("select start_date,end_date from seminfo where degree_code=@degreecode and semester=@semester and batch_year=@batchyear", ConnectionFour);
                                                cmd1.Parameters.AddWithValue("@degreecode", dt1x.Rows[coms]["degree_code"].ToString());
                                                cmd1.Parameters.AddWithValue("@semester", dt1x.Rows[coms]["semester"].ToString());
                                                cmd1.Parameters.AddWithValue("@batchyear", dt1x.Rows[coms]["batch_year"].ToString());
                                                SqlDataAdapter daw = new SqlDataAdapter(cmd1);
                                                DataTable dtw = new DataTable();
                                                daw.Fill(dtw);
                                                // The bounds are reset for each class so that dates
                                                // from the previous dt1x row cannot carry over when
                                                // seminfo has no row.
                                                semstart = semend = null;
                                                if (dtw.Rows.Count > 0)
                                                {
                                                    semstart = Convert.ToDateTime(dtw.Rows[0]["Start_date"].ToString());
                                                    semend = Convert.ToDateTime(dtw.Rows[0]["end_date"].ToString());
                                                }
                                                // The comparison uses the row's own date. If seminfo
                                                // has no row, both bounds are null, which makes the
                                                // test false.
                                                if (dtspread >= semstart && dtspread <= semend)
                                                {

                                                    // In dt1x, period p is column p+1, after degree_code
                                                    // and the hours subquery. Only a whole '-' or ';'
                                                    // piece of the slot text counts as the staff code.
                                                    slottext = dt1x.Rows[coms][attndv + 1].ToString();
                                                    // Splitting on '-' and ';' and testing whole pieces
                                                    // keeps code "S1" from matching a slot that holds
                                                    // "S12". The LIKE filter above would let that slot
                                                    // through.
                                                    if (Array.IndexOf(slottext.Split('-', ';'), staffcode) >= 0)
                                                    {
                                                        flag++;
                                                    }
                                                    // An alternate-schedule entry of the same class for
                                                    // this period on this date clears the regular-timetable
                                                    // match. The alternate schedule then replaces that
                                                    // class's semester one for that period.
                                                    string regularClass = dt1x.Rows[coms]["batch_year"] + "-" + dt1x.Rows[coms]["degree_code"] + "-" + dt1x.Rows[coms]["semester"] + "-" + dt1x.Rows[coms]["sections"];
                                                    // Classes are compared by a
                                                    // batch-degree-semester-section key built the same
                                                    // way on both sides. A match sets flag back to 0,
                                                    // the same counter that holds matches from every
                                                    // class row read so far in this period.
                                                    for (int alsem = 0; alsem < dtalter.Rows.Count; alsem++)
                                                    {
                                                        slottext = dtalter.Rows[alsem][attndv + 1].ToString();
                                                        string alterClass = dtalter.Rows[alsem]["batch_year"] + "-" + dtalter.Rows[alsem]["degree_code"] + "-" + dtalter.Rows[alsem]["semester"] + "-" + dtalter.Rows[alsem]["sections"];
                                                        if (!string.IsNullOrEmpty(slottext) && alterClass == regularClass)
                                                        {
                                                            flagst = 1;
                                                            flag = 0;
                                                        }


                                                    }
                                                }
                                            }
                                            // An alternate row holding the exact code for this
                                            // period both counts as a clash and sets flagst.
                                            for (int coms = 0; coms < dtix.Rows.Count; coms++)
                                            {
                                                slottext = dtix.Rows[coms][attndv + 1].ToString();
                                                if (Array.IndexOf(slottext.Split('-', ';'), staffcode) >= 0)
                                                {
                                                    flag++;
                                                    flagst = 1;
                                                }
                                            }
                                            // After these two checks, flagst is 1 whenever flag is
                                            // 0. The name is therefore added exactly when no
                                            // counted clash remains: a flag of 1 from a regular
                                            // slot adds nothing, while a flag of 0 adds the name.
                                            if (dtix.Rows.Count == 0)
                                            {
                                                flagst = 1;
                                            }
                                            if (flag == 0 && flagst == 0)
                                            {
                                                flagst = 1;
                                            }
                                            if (flag == 0 && flagst == 1)
                                            {
                                                // lastrow is RowCount - 1, which equals col, so the
                                                // cell read here is the same cell written below.
                                                lastrow = freestaff.Sheets[0].RowCount - 1;
                                                celltext = freestaff.Sheets[0].Cells[lastrow, attndv - 1].Text;

                                                // A staff code with no staffmaster row gives "".
                                                // Every text contains "", so such a staff member is
                                                // never listed.
                                                string staffname = GetScalarText(ConnectionFour, "select staff_name from staffmaster where staff_code=@staffcode", new SqlParameter("@staffcode", staffcode));
                                                if (!celltext.Contains(staffname))
                                                {
                                                    // Names are appended with a trailing ';', building
                                                    // lists such as "NameA;NameB;" as successive staff
                                                    // rows are found free.
                                                    freestaff.Sheets[0].Cells[col, attndv - 1].Text = freestaff.Sheets[0].Cells[col, attndv - 1].Text + staffname + ";";
                                                }
                                            }
                                        }
                                    }
                                }



                            }
                        }
                    }
                }

            }
        }
        catch (Exception ex)
        {
            // The message goes to norecordlbl, which this method only ever makes visible and never
            // hides.
            norecordlbl.Text = ex.Message;
            norecordlbl.Visible = true;
        }
    }
    /// <summary>
    /// Closes and reopens the given connection, runs the query and returns the first column of the
    /// first row as text. No row gives null, which maps to "", and a database NULL also prints as
    /// "". The command is disposed, but the connection is left open. Callers convert this text, so
    /// an empty result makes Convert.ToInt32 or Convert.ToDateTime throw.
    /// </summary>
    private string GetScalarText(SqlConnection connection, string query, params SqlParameter[] parameters)
    {
        connection.Close();
        connection.Open();
        using (SqlCommand command = new SqlCommand(query, connection))
        {
            command.Parameters.AddRange(parameters);
            object value = command.ExecuteScalar();
            return value == null ? "" : value.ToString();
        }
    }
    /// <summary>
    /// Records through Cellclickeve that a cell was clicked and shows the subject tree. Any
    /// exception is swallowed.
    /// </summary>
    protected void SpdInfo_CellClick(object sender, FarPoint.Web.Spread.SpreadCommandEventArgs e)
    {
        try
        {
            Cellclickeve = true;
            subjtree.Visible = true;

        }
        catch
        {

        }
    

    }
    /// <summary>
    /// Loads the schedule only when GetSyllabusYear returns something other than "0" for the
    /// selected branch, batch and duration. Exceptions from either call are swallowed.
    /// </summary>
    protected void sem_schedule_Click() 
    {
        try
        {
            string syllyear = GetSyllabusYear(ddlbranch.SelectedValue.ToString(), ddlbatch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString());
            if (syllyear.ToString() != "0")
            {
                loadschedule();
            }
        }
        catch
        {
        }
    }
}
