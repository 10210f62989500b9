/*
 * Loads and edits a class's alternate timetable in FarPoint spreadsheet grids for the branch,
 * semester, batch and section picked in the drop-downs. loadschedule reads the semester start and
 * the period settings, then builds the rows of semspread either as weekday names or as day orders.
 * It then packs the newest saved class timetable into one DataRow with a column per weekday and
 * hour, and writes subject acronyms, names and raw slot codes into the grid cells.
 * btn_remove_Click clears the selected SpdInfo cell and writes the change back to
 * tbl_alter_schedule_Details, alternate_schedule and TT_AlterTimetableDet. The other handlers
 * toggle panels, count checkbox selections, export, print or log out. Most commands share
 * MainConnection, which CreateCommand closes and reopens before each one, and the page fields cmd,
 * start_dayorder, intNHrs, SchOrder, nodays and cellclick1 carry values between steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Rebuilds semspread as a day-by-period grid for the selected branch, semester and batch. The
    /// grid is emptied first, so any exception caught below leaves it empty or half filled, with
    /// the full error text shown in lblnoofalter.
    /// </summary>
    public void loadschedule()
    {
        try
        {
            string start_date = string.Empty;
            int hourday = 0;
            int schoolorder = 0;
            int nofday = 0;

            string day_order = string.Empty;
            int row_cnt = 0;

            int column_cnt = 0;
            string Columns = string.Empty;
            int subno = 0;
            string subject_code = string.Empty, subject_name = string.Empty;
            string subjectcode = string.Empty;
            string subjectname = string.Empty;
            // The active column of SpdInfo is read now but only used in day-order mode, where the
            // date comes from the Note in that column's header.
            int activecol = 0;
            semspread.Sheets[0].RowCount = 0;
            semspread.Sheets[0].ColumnCount = 0;
            activecol = SpdInfo.ActiveSheetView.ActiveColumn;

            semspread.Sheets[0].SheetCorner.Cells[0, 0].Text = "Day/Week Order";

            string from_date = Convert.ToString(txtFromDate.Text);
            string date1 = from_date;

            // The first two slash-separated parts of txtFromDate are swapped, so text a/b/c
            // becomes b/a/c before Convert.ToDateTime parses it in the server's current culture.
            // Text with fewer than three parts throws IndexOutOfRangeException into the catch.
            string[] splitdate = date1.Split(new char[] { '/' });
            string dummy_frmdate = splitdate[1].ToString() + "/" + splitdate[0].ToString() + "/" + splitdate[2].ToString();

            string to_date = Convert.ToString(txtToDate.Text);
            date1 = to_date;

            splitdate = date1.Split(new char[] { '/' });
            string dummy_todate = splitdate[1] + '/' + splitdate[0] + '/' + splitdate[2];

            DateTime dt = Convert.ToDateTime(dummy_frmdate);
            DateTime dt2 = Convert.ToDateTime(dummy_todate);

            // Closing and then opening runs the command on a freshly opened MainConnection,
            // whatever state an earlier call left it in.
            MainConnection.Close();
            MainConnection.Open();
            cmd = new System.Data.SqlClient.SqlCommand("select start_date from seminfo where degree_code=@degree_code and semester=@semester and batch_year=@batch_year", MainConnection);
            cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@batch_year", ddlbatch.SelectedValue.ToString());
            System.Data.SqlClient.SqlDataReader dr_date;
            dr_date = cmd.ExecuteReader();
            // Only the first seminfo row is read. With no row, start_date stays empty and is
            // passed to findday as an empty string.
            dr_date.Read();
            if (dr_date.HasRows == true)
            {
                start_date = Convert.ToString(dr_date["start_date"]);
            }
            semspread.Sheets[0].ColumnCount = 0;
            semspread.Sheets[0].RowCount = 0;
            MainConnection.Close();
            MainConnection.Open();
            cmd = new System.Data.SqlClient.SqlCommand("Select No_of_hrs_per_day,schorder,nodays from periodattndschedule where degree_code=@degree_code and semester = @semester", MainConnection);
            cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
            System.Data.SqlClient.SqlDataReader dr_type;
            dr_type = cmd.ExecuteReader();
            dr_type.Read();
            // The empty-text test skips a NULL hour count. With no row or a NULL count, hourday
            // stays 0, no row headers are built, and the grid ends with no rows or columns.
            if (dr_type.HasRows == true && dr_type["No_of_hrs_per_day"].ToString() != "")
            {
                hourday = Convert.ToInt32(dr_type["No_of_hrs_per_day"]);
                schoolorder = Convert.ToInt32(dr_type["schorder"]);
                nofday = Convert.ToInt32(dr_type["nodays"]);
            }

            if (hourday > 0)
            {

                // A nonzero schorder means weekday mode: one row per day, Monday first, each
                // tagged with its three-letter id. A nofday above 6 gives extra rows that get no
                // header text.
                if (schoolorder != 0)
                {
                    day_order = dt.ToString("ddd");
                    semspread.Sheets[0].RowCount = nofday;

                    if (nofday >= 1)
                    {
                        semspread.Sheets[0].RowHeader.Cells[0, 0].Text = "Monday";
                        semspread.Sheets[0].RowHeader.Cells[0, 0].Tag = "mon";
                        semspread.Sheets[0].RowHeader.Cells[0, 0].HorizontalAlign = HorizontalAlign.Left;
                    }
                    if (nofday >= 2)
                    {
                        semspread.Sheets[0].RowHeader.Cells[1, 0].Text = "Tueday";
                        semspread.Sheets[0].RowHeader.Cells[1, 0].Tag = "tue";
                        semspread.Sheets[0].RowHeader.Cells[1, 0].HorizontalAlign = HorizontalAlign.Left;
                    }
                    if (nofday >= 3)
                    {
                        semspread.Sheets[0].RowHeader.Cells[2, 0].Text = "Wednesday";
                        semspread.Sheets[0].RowHeader.Cells[2, 0].Tag = "wed";
                        semspread.Sheets[0].RowHeader.Cells[2, 0].HorizontalAlign = HorizontalAlign.Left;
                    }
                    if (nofday >= 4)
                    {
                        semspread.Sheets[0].RowHeader.Cells[3, 0].Text = "Thursday";
                        semspread.Sheets[0].RowHeader.Cells[3, 0].Tag = "thu";
                        semspread.Sheets[0].RowHeader.Cells[3, 0].HorizontalAlign = HorizontalAlign.Left;
                    }
                    if (nofday >= 5)
                    {
                        semspread.Sheets[0].RowHeader.Cells[4, 0].Text = "Friday";
                        semspread.Sheets[0].RowHeader.Cells[4, 0].Tag = "fri";
                        semspread.Sheets[0].RowHeader.Cells[4, 0].HorizontalAlign = HorizontalAlign.Left;
                    }
                    if (nofday >= 6)
                    {
                        semspread.Sheets[0].RowHeader.Cells[5, 0].Text = "Saturday";
                        semspread.Sheets[0].RowHeader.Cells[5, 0].Tag = "sat";
                        semspread.Sheets[0].RowHeader.Cells[5, 0].HorizontalAlign = HorizontalAlign.Left;
                    }
                }

                else
                {
                    // In day-order mode the date is the Note of SpdInfo's column header row 1 at
                    // the active column. Its first two parts are swapped as above. A null Note
                    // throws at ToString and ends in the catch.
                    string columnvalue = SpdInfo.Sheets[0].ColumnHeader.Cells[1, activecol].Note;
                    string columnvalue1 = columnvalue.ToString();
                    string[] columsplit = columnvalue1.Split(new char[] { '/' });

                    string fromdate = columsplit[1] + '/' + columsplit[0] + '/' + columsplit[2];



                    // findday turns the date into the day order that becomes the Tag of every row.
                    // start_dayorder is the page field and is not read from the database in this
                    // method.
                    day_order = dacess.findday(Convert.ToString(fromdate), ddlbranch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString(), Convert.ToString(ddlbatch.Text.ToString()), Convert.ToString(start_date), Convert.ToString(nofday), Convert.ToString(start_dayorder));
                    // Rows are appended one at a time and labelled Dayorder1 up to
                    // Dayorder{nofday}, so a nofday of 5 gives five rows that all carry the same
                    // Tag.
                    for (int i = 1; i <= nofday; i++)
                    {


                        semspread.Sheets[0].RowCount = semspread.Sheets[0].RowCount + 1;

                        semspread.Sheets[0].RowHeader.Cells[i - 1, 0].Text = "Dayorder" + i;
                        semspread.Sheets[0].RowHeader.Cells[i - 1, 0].Tag = day_order;
                    }
                }
            }
            // Maps the grid row index to the column prefix used in dtprocessed. In day-order mode
            // too, row i reads the slots of weekday i, so Dayorder1 shows the Monday entries. Row
            // 6 would look for "sun" columns, which are never added, and the DataRow indexer then
            // throws into the catch.
            string[] day = { "mon", "tue", "wed", "thu", "fri", "sat", "sun" };
            string subordercode = string.Empty;
            string chlsubcodes = string.Empty;

            string ddlsecvalue = string.Empty;
            // Only a real section adds the filter, and it is added to both the outer query and the
            // MAX(date) subquery so both look at the same section. "all" and "-1" mean no filter.
            // @section is bound either way, and the text decides whether it is used.
            if (ddlsec.Items.Count > 0)
            {
                ddlsecvalue = Convert.ToString(ddlsec.SelectedItem.Text).Trim();
                if (!string.IsNullOrEmpty(ddlsecvalue) && ddlsecvalue.Trim().ToLower() != "all" && ddlsecvalue.Trim().ToLower() != "-1")
                {
                    subordercode = " and ct.TT_sec=@section";
                    chlsubcodes = " and nct.TT_sec=@section";
                }
            }

            // Returns every subject, staff and hour row of the class timetable for the college in
            // session, with the degree, batch and semester. Each row carries the day's description
            // text, lab and elective flags, practical pair, room name and class key. The subquery
            // picks a single MAX(TT_date), so only the newest saved timetable date is shown.
            cmd = CreateCommand("select TT_subno,TT_staffcode,TT_Day,TT_Hour,isnull(Lab,'0') as Lab,isnull(Elective,'0') as Elective,isnull(s.practicalPair,0) as practicalpair,do.Daydiscription,(select room_name from Room_Detail rd where rd.roompk = ctd.TT_Room ) as Room,ct.TT_ClassPK from TT_ClassTimetable ct, TT_ClassTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_ClassFk and ct.TT_colCode=@collegecode and ct.TT_degCode=@degree_code and ct.TT_batchyear=@batch_year and ct.TT_sem=@semester " + subordercode + " and ct.TT_date=(select MAX(nct.TT_date) from TT_ClassTimetable nct where nct.TT_colCode=@collegecode and nct.TT_degCode=@degree_code and nct.TT_batchyear=@batch_year and nct.TT_sem=@semester " + chlsubcodes + ") ");
            cmd.Parameters.AddWithValue("@collegecode", Convert.ToString(Session["collegecode"]).Trim());
            cmd.Parameters.AddWithValue("@degree_code", Convert.ToString(ddlbranch.SelectedValue).Trim());
            cmd.Parameters.AddWithValue("@batch_year", ddlbatch.SelectedValue);
            cmd.Parameters.AddWithValue("@semester", Convert.ToString(ddlduration.SelectedValue).Trim());
            cmd.Parameters.AddWithValue("@section", ddlsecvalue);
            DataTable dtclasstimetable = new DataTable();
            new System.Data.SqlClient.SqlDataAdapter(cmd).Fill(dtclasstimetable);
            // dtprocessed holds one row: TT_ClassPK plus one column per weekday and hour, such as
            // mon1 to sat{hourday}. Each filled cell holds every entry for that slot.
            DataTable dtprocessed = new DataTable();
            dtprocessed.Columns.Add("TT_ClassPK");
            DataRow rowadd = dtprocessed.NewRow();
            // Only Monday to Saturday are scanned. Sunday is never put into dtprocessed, even
            // though the day array above lists it.
            for (int dayval = 0; dayval < 6; dayval++)
            {
                string dayid = string.Empty;
                string dayname = string.Empty;
                switch (dayval)
                {
                    case 0:
                        dayname = "Monday";
                        dayid = "mon";
                        break;
                    case 1:
                        dayname = "Tuesday";
                        dayid = "tue";
                        break;
                    case 2:
                        dayname = "Wednesday";
                        dayid = "wed";
                        break;
                    case 3:
                        dayname = "Thursday";
                        dayid = "thu";
                        break;
                    case 4:
                        dayname = "Friday";
                        dayid = "fri";
                        break;
                    case 5:
                        dayname = "Saturday";
                        dayid = "sat";
                        break;
                }
                // Columns are created on demand, so hours with no entries still get a column and
                // read back as DBNull.
                for (int hourval = 1; hourval <= hourday; hourval++)
                {
                    if (!dtprocessed.Columns.Contains(dayid + hourval))
                    {
                        dtprocessed.Columns.Add(dayid + hourval);
                    }
                    // The filter matches Daydiscription against the full day name exactly and
                    // compares TT_Hour as text. A description spelt any other way never matches,
                    // and that slot stays empty.
                    dtclasstimetable.DefaultView.RowFilter = "Daydiscription='" + dayname + "' and TT_Hour='" + hourval + "'";
                    DataTable dtclasstimetablerowcopy = dtclasstimetable.DefaultView.ToTable();
                    if (dtclasstimetablerowcopy.Rows.Count > 0)
                    {
                        // TT_ClassPK is overwritten by each slot that has entries, so the row
                        // keeps the key of the last filled slot scanned: the latest day, then the
                        // latest hour.
                        rowadd["TT_ClassPK"] = Convert.ToString(dtclasstimetablerowcopy.Rows[0]["TT_ClassPK"]);
                        StringBuilder sbsubcodes = new StringBuilder();
                        for (int subj = 0; subj < dtclasstimetablerowcopy.Rows.Count; subj++)
                        {
                            string subjectno = Convert.ToString(dtclasstimetablerowcopy.Rows[subj]["TT_subno"]);
                            string staffcode = Convert.ToString(dtclasstimetablerowcopy.Rows[subj]["TT_staffcode"]);
                            string electve = Convert.ToString(dtclasstimetablerowcopy.Rows[subj]["Elective"]);
                            string lab = Convert.ToString(dtclasstimetablerowcopy.Rows[subj]["Lab"]);
                            string practicalpair = Convert.ToString(dtclasstimetablerowcopy.Rows[subj]["practicalpair"]);
                            // The type letter follows a fixed priority: elective E, then lab L,
                            // then practical pair C, else S. A row flagged both elective and lab
                            // gets E. Bit values convert to "True", hence the lower-case
                            // comparison.
                            string type = "S";
                            if (electve.ToLower() == "true")
                            {
                                type = "E";
                            }
                            else if (lab.ToLower() == "true")
                            {
                                type = "L";
                            }
                            else if (practicalpair != "0")
                            {
                                type = "C";
                            }
                            // Each entry is subjectno-staffcode-type, joined by ';' with the
                            // trailing ';' trimmed. Two entries give text such as "12-A-S;15-B-L".
                            // A staff code that contains '-' shifts the parts that are split out
                            // later.
                            sbsubcodes.Append(subjectno + "-" + staffcode + "-" + type + ";");
                        }
                        rowadd[dayid + hourval] = sbsubcodes.ToString().Trim(';');
                    }
                }
            }
            // The single row is added once after the whole scan, so the Rows.Count test below
            // holds and the foreach runs exactly once.
            dtprocessed.Rows.Add(rowadd);
            if (dtprocessed.Rows.Count > 0)
            {
                foreach (DataRow dr in dtprocessed.Rows)
                {
                    // The grid gets hourday columns. Cell (row_cnt, column_cnt-1) is filled from
                    // column day[row_cnt]+column_cnt, so row 2, column 3 reads "wed3".
                    semspread.Sheets[0].ColumnCount = hourday;
                    for (row_cnt = 0; row_cnt < nofday; row_cnt++)
                    {
                        for (column_cnt = 1; column_cnt <= hourday; column_cnt++)
                        {
                            semspread.Sheets[0].ColumnHeader.Cells[0, column_cnt - 1].Text = "Period" + column_cnt.ToString();
                            subjectcode = string.Empty;
                            subjectname = string.Empty;
                            Columns = day[row_cnt] + column_cnt.ToString();
                            // subordercode is reused here as the slot's packed string. A DBNull
                            // slot gives "", whose split yields one empty part. The Trim check
                            // skips that part, so the cell gets empty text, tag and note.
                            subordercode = dr[Columns].ToString();
                            string[] subordersplit = subordercode.Split(';');
                            for (int ssplt = 0; ssplt <= subordersplit.GetUpperBound(0); ssplt++)
                            {
                                if (subordersplit.GetUpperBound(0) >= 0)
                                {
                                    chlsubcodes = subordersplit[ssplt];
                                    if (chlsubcodes.Trim() != "")
                                    {
                                        string[] subsplit = chlsubcodes.Split('-');
                                        // The first part must be a whole number. Anything else
                                        // makes Convert.ToInt32 throw, and the catch abandons the
                                        // rest of the grid.
                                        subno = Convert.ToInt32(subsplit[0].ToString());
                                        // The subject name is read on SecondaryConnection and
                                        // joined with the staff code and type letter into
                                        // "name-staff-type". subject_name is declared outside the
                                        // loops, so when no subject row is found it keeps the
                                        // value from the previous entry.
                                        SecondaryConnection.Close();
                                        SecondaryConnection.Open();
                                        System.Data.SqlClient.SqlCommand cmdsubname = new System.Data.SqlClient.SqlCommand("select subject_name from subject where subject_no=" + subno + "", SecondaryConnection);
                                        System.Data.SqlClient.SqlDataReader drsubname;
                                        drsubname = cmdsubname.ExecuteReader();
                                        drsubname.Read();
                                        if (drsubname.HasRows == true)
                                        {
                                            subject_name = drsubname[0].ToString() + "-" + subsplit[1].ToString() + "-" + subsplit[2].ToString();
                                        }
                                        cona.Close();
                                        cona.Open();
                                        // The acronym is read on a third connection, cona. isnull
                                        // falls back to subject_code when the acronym is NULL.
                                        // Codes and names are only collected when this row exists.
                                        cmd = new System.Data.SqlClient.SqlCommand("select isnull(acronym,subject_code) acronym from subject where subject_no=" + subno + " ", cona);
                                        System.Data.SqlClient.SqlDataReader dracronym;
                                        dracronym = cmd.ExecuteReader();
                                        dracronym.Read();
                                        if (dracronym.HasRows == true)
                                        {
                                            subject_code = Convert.ToString(dracronym["acronym"]);
                                            // Acronyms are joined with ',' and names with ';'. Two
                                            // entries give text "A1,A2" and a Tag such as
                                            // "N1-A-S;N2-B-L".
                                            if (subjectcode == "")
                                            {
                                                subjectcode += subject_code;
                                            }
                                            else
                                            {
                                                subjectcode = subjectcode + "," + subject_code;
                                            }
                                            if (subjectname == "")
                                            {
                                                subjectname += subject_name;
                                            }
                                            else
                                            {
                                                subjectname = subjectname + ";" + subject_name;
                                            }
                                        }
                                    }
                                }



                            }
                            // Text shows the acronyms for display, Tag keeps the full names, and
                            // Note keeps the raw packed slot string.
                            semspread.Sheets[0].Cells[row_cnt, column_cnt - 1].Text = subjectcode.ToString();
                            semspread.Sheets[0].Cells[row_cnt, column_cnt - 1].Font.Name = "Book Antiqua";
                            semspread.Sheets[0].Cells[row_cnt, column_cnt - 1].Font.Size = FontUnit.Medium;
                            semspread.Sheets[0].Cells[row_cnt, column_cnt - 1].Tag = subjectname;
                            semspread.Sheets[0].Cells[row_cnt, column_cnt - 1].Note = subordercode;
                        }

                    }
                    // Runs once, because dtprocessed always has exactly one row.
                    semspread.SaveChanges();
                }

            }
        }

        catch (Exception ex)
        {
            // ex.ToString() shows the exception type, message and stack trace, not just the
            // message.
            lblnoofalter.Visible = true;
            lblnoofalter.Text = ex.ToString();

        }
    }

    /// <summary>
    /// Clears the chosen alternate-schedule cell in SpdInfo and writes the removal to the database
    /// for each column of the cell's alter group. Any exception shows its message in norecordlbl.
    /// Steps after the failing one do not run, but cells already cleared on screen stay cleared.
    /// </summary>
    protected void btn_remove_Click(object sender, EventArgs e)
    {
        try
        {
            int activerow = 0;
            int activecol = 0;
            int tempcol = 0;
            activerow = SpdInfo.Sheets[0].ActiveRow;
            activecol = SpdInfo.Sheets[0].ActiveColumn;
            string colheadertext = SpdInfo.Sheets[0].ColumnHeader.Cells[1, activecol].Text.Trim();
            // When the active column is the "Schedule List" column, the cell to its right is the
            // one cleared. tempcol then points at the alter column itself in both cases.
            if (colheadertext == "Schedule List")
            {
                SpdInfo.Sheets[0].Cells[activerow, activecol + 1].Text = string.Empty;
                SpdInfo.Sheets[0].Cells[activerow, activecol + 1].Note = string.Empty;
                SpdInfo.Sheets[0].Cells[activerow, activecol + 1].Tag = string.Empty;
                tempcol = activecol + 1;
            }
            else
            {
                SpdInfo.Sheets[0].Cells[activerow, activecol].Text = string.Empty;
                SpdInfo.Sheets[0].Cells[activerow, activecol].Note = string.Empty;
                SpdInfo.Sheets[0].Cells[activerow, activecol].Tag = string.Empty;
                tempcol = activecol;
            }

            string getfromdate = "";
            string strsec = "";
            string datetext = string.Empty;

            // An empty or "-1" section means no section filter in the detail-table queries below.
            if (ddlsec.Text.ToString() == "" || ddlsec.Text.ToString() == "-1")
            {
                strsec = "";
            }
            else
            {
                strsec = " and sections=@sections";
            }

            // The date is taken from header row 0 of the active column. When that is blank, the
            // Note of the column to its left is used instead. At column 0 that index is -1 and
            // throws.
            datetext = SpdInfo.Sheets[0].ColumnHeader.Cells[0, activecol].Text;
            if (datetext == "")
            {
                datetext = SpdInfo.Sheets[0].ColumnHeader.Cells[0, activecol - 1].Note;
            }
            string[] datesplit = datetext.Split(new Char[] { '/' });
            // Swaps the first two parts and joins them with '-', so a/b/c becomes b-a-c. This
            // string is the fromdate parameter for every query below and is parsed again in
            // weekday mode.
            getfromdate = datesplit[1] + '-' + datesplit[0] + '-' + datesplit[2];

            cmd = CreateCommand("select start_date from seminfo where degree_code=@degree_code and semester=@semester and batch_year=@batch_year");
            cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@batch_year", ddlbatch.Text.ToString());
            // ExecuteScalar returns null when there is no seminfo row, and converting that empty
            // string to a date throws. The catch then shows the error and nothing is removed.
            DateTime startdate = Convert.ToDateTime(Convert.ToString(cmd.ExecuteScalar()));
            // start_dayorder is the page field. It is set here from seminfo as text, with a
            // missing row giving "", and is passed to findday.
            cmd = CreateCommand("select starting_dayorder from seminfo where degree_code=@degree_code and semester=@semester and batch_year=@batch_year");
            cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@batch_year", ddlbatch.Text.ToString());
            start_dayorder = Convert.ToString(cmd.ExecuteScalar());

            string startday = string.Empty;

            MainConnection.Close();
            MainConnection.Open();
            cmd = new System.Data.SqlClient.SqlCommand("Select No_of_hrs_per_day,schorder,nodays from periodattndschedule where degree_code=@degree_code and semester = @semester", MainConnection);
            cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
            cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
            System.Data.SqlClient.SqlDataReader dr_type;
            dr_type = cmd.ExecuteReader();
            dr_type.Read();
            // These assign the page fields intNHrs, SchOrder and nodays. When no row or a NULL
            // hour count comes back, they are not assigned here.
            if (dr_type.HasRows == true && dr_type["No_of_hrs_per_day"].ToString() != "")
            {
                intNHrs = Convert.ToInt32(dr_type["No_of_hrs_per_day"]);
                SchOrder = Convert.ToInt32(dr_type["schorder"]);
                nodays = Convert.ToInt32(dr_type["nodays"]);

            }
            if (intNHrs > 0)
            {
                // In weekday mode startday is the abbreviated day name of getfromdate, such as
                // "Mon" in an English culture. Joined with the hour, it becomes the column name,
                // for example Mon3.
                if (SchOrder != 0)
                {
                    DateTime dt = Convert.ToDateTime(getfromdate);
                    startday = dt.ToString("ddd");
                }
                else
                {
                    // In day-order mode the date text is swapped with '/' separators, and findday
                    // supplies startday. startdate is passed as text formatted in the current
                    // culture.
                    string[] dateparts;
                    dateparts = datetext.ToString().Split(new Char[] { '/' });
                    string fromdate = dateparts[1] + '/' + dateparts[0] + '/' + dateparts[2];
                    startday = dacess.findday(Convert.ToString(fromdate), ddlbranch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString(), Convert.ToString(ddlbatch.Text.ToString()), Convert.ToString(startdate), Convert.ToString(nodays), Convert.ToString(start_dayorder));

                }

            }
            // The button is hidden before any write, so it also stays hidden when a later step
            // throws.
            btn_remove.Visible = false;
            string[] day = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
            // GetWeakDay's result indexes this Sunday-first array to get a full day name, which
            // dayOrder maps to the byte key stored in TT_Day. A name missing from the dictionary
            // throws KeyNotFoundException into the catch.
            Dictionary<string, byte> dayOrder = getDayOrder();
            // An empty startday, such as when intNHrs is 0, skips every database write even though
            // the cell is already cleared on screen.
            if (startday != "")
            {
                string lastnote = string.Empty; string headertext = string.Empty;
                headertext = SpdInfo.Sheets[0].ColumnHeader.Cells[1, tempcol].Text;
                string[] headerwords;
                headerwords = headertext.Split(new Char[] { ' ' });
                // The header text in row 1 must have at least three space-separated words, with
                // the third being the number of alter columns n. The loop covers the n+1 columns
                // from tempcol-n+1 to tempcol+1, and i numbers them 1, 2 and so on as
                // No_of_Alter.
                int n = Convert.ToInt32(headerwords[2].ToString());

                // With tempcol 7 and n 3, actcol1 is 5 and actcol2 is 8, so j runs over columns 5
                // to 8 and i takes the values 1 to 4.
                int actcol1 = (tempcol - n) + 1;
                int actcol2 = actcol1 + n;
                string qry = startday;
                int i = 0;
                // Grid row 0 is hour 1. The hour number is joined to startday to name the hour
                // column in both tables.
                int hourno = activerow + 1;
                for (int j = actcol1; j <= actcol2; j++)
                {
                    i++;
                    // A column index at or past ColumnCount skips only the detail-table write. The
                    // alternate_schedule update and the delete below still run for that i.
                    if (j < SpdInfo.Sheets[0].ColumnCount)
                    {
                        string getval = SpdInfo.Sheets[0].Cells[activerow, j].Text; string getval1 = SpdInfo.Sheets[0].Cells[activerow, j].Note;
                        string altervalue = string.Empty;
                        // altervalue is set only when both Text and Note are non-empty, so the
                        // just-cleared cell writes "". lastnote keeps the Note of the last
                        // non-empty column seen so far. qry is the same in both branches.
                        if (getval.Trim() != "" && (getval1.Trim() != ""))
                        {
                            lastnote = getval1;
                            altervalue = getval1;
                            qry = startday + hourno + "=@value";
                        }
                        else
                        {
                            qry = startday + hourno + "=@value";
                        }
                        // Counts detail rows for this date and alter number i. strsec adds the
                        // section filter, while @sections is bound either way.
                        cmd = CreateCommand("select COUNT(*) from tbl_alter_schedule_Details where degree_code=@degree_code and batch_year=@batch_year " + strsec + " and semester=@semester and fromdate=@fromdate and No_of_Alter=@no_of_alter ");
                        cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                        cmd.Parameters.AddWithValue("@batch_year", ddlbatch.SelectedItem.ToString());
                        cmd.Parameters.AddWithValue("@sections", ddlsec.Text.ToString());
                        cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedItem.ToString());
                        cmd.Parameters.AddWithValue("@fromdate", getfromdate);
                        cmd.Parameters.AddWithValue("@no_of_alter", i);
                        string existingcount = Convert.ToString(cmd.ExecuteScalar());
                        // Any nonzero count updates the hour column of the existing row. Otherwise
                        // a new row is inserted with only the key columns and this hour's value.
                        if (existingcount.Trim() != "" && existingcount.Trim() != null && existingcount.Trim() != "0")
                        {
                            cmd = CreateCommand("update tbl_alter_schedule_Details set " + qry + " where degree_code=@degree_code and batch_year=@batch_year " + strsec + " and semester=@semester and fromdate=@fromdate and No_of_Alter=@no_of_alter");
                            cmd.Parameters.AddWithValue("@value", altervalue);
                            cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                            cmd.Parameters.AddWithValue("@batch_year", ddlbatch.SelectedItem.ToString());
                            cmd.Parameters.AddWithValue("@sections", ddlsec.Text.ToString());
                            cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedItem.ToString());
                            cmd.Parameters.AddWithValue("@fromdate", getfromdate);
                            cmd.Parameters.AddWithValue("@no_of_alter", i);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            string secvalue = string.Empty;
                            if (ddlsec.Text.ToString() == "" || ddlsec.Text.ToString() == "-1")
                            {
                                secvalue = "";
                            }
                            else
                            {
                                secvalue = ddlsec.Text.ToString();
                            }
                            // The insert stores the raw Note getval1. The update above stores
                            // altervalue, which is empty unless the cell also has text.
                            cmd = CreateCommand("insert into " +
                                " tbl_alter_schedule_Details(batch_year,degree_code,semester,sections,fromdate,No_of_Alter," + startday + "" + hourno + ") values(@batch_year,@degree_code ,@semester ,@sections,@fromdate ,@no_of_alter,@value)");
                            cmd.Parameters.AddWithValue("@batch_year", ddlbatch.SelectedValue.ToString());
                            cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                            cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedItem.ToString());
                            cmd.Parameters.AddWithValue("@sections", secvalue);
                            cmd.Parameters.AddWithValue("@fromdate", getfromdate);
                            cmd.Parameters.AddWithValue("@no_of_alter", i);
                            cmd.Parameters.AddWithValue("@value", getval1);
                            cmd.ExecuteNonQuery();
                        }

                    }
                    MainConnection.Close();
                    MainConnection.Open();
                    // Sets alternate_schedule's hour column to lastnote on every pass. The value
                    // left at the end is the Note of the last non-empty column in the group, or ""
                    // if none had both text and note.
                    cmd = new System.Data.SqlClient.SqlCommand("update alternate_schedule set " + startday + (activerow + 1) + "=@value where degree_code=@degree_code and batch_year=@batch_year " + (strsec == "" ? "" : " and sections=@sections") + " and semester=@semester and fromdate=@fromdate ", MainConnection);
                    cmd.Parameters.AddWithValue("@value", lastnote);
                    cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                    cmd.Parameters.AddWithValue("@batch_year", ddlbatch.SelectedItem.ToString());
                    cmd.Parameters.AddWithValue("@sections", ddlsec.Text.ToString());
                    cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedItem.ToString());
                    cmd.Parameters.AddWithValue("@fromdate", getfromdate);
                    cmd.ExecuteReader();
                    // The class timetable key is read from the Tag of the cell left of tempcol in
                    // the same row.
                    string clschedfk = Convert.ToString(SpdInfo.Sheets[0].Cells[activerow, (tempcol - 1)].Tag).Trim();
                    string grabdaystring = day[Convert.ToInt32(GetWeakDay(startday))];
                    byte daypk = dayOrder[grabdaystring];
                    // Deletes the altered-timetable detail for this date, class, hour and day key.
                    // Every pass uses the same values, so passes after the first find nothing more
                    // to delete.
                    cmd = CreateCommand(" delete from TT_AlterTimetableDet where  TT_AlterDate=@alterdate and TT_ClassFk=@classfk and TT_Hour =@hour and TT_Day=@day and TT_ClassFK=@classfk");
                    cmd.Parameters.AddWithValue("@alterdate", getfromdate);
                    cmd.Parameters.AddWithValue("@classfk", clschedfk);
                    cmd.Parameters.AddWithValue("@hour", Convert.ToString(activerow + 1));
                    cmd.Parameters.AddWithValue("@day", daypk.ToString());
                    cmd.ExecuteNonQuery();
                    // Registration uses the same type and key on every pass, so the page gets a
                    // single alert.
                    ScriptManager.RegisterStartupScript(Page, typeof(Page), this.UniqueID, "alert('Removed successfully')", true);

                }
            }
        }

        catch (Exception ex)
        {
            // Only the message is shown here, unlike loadschedule, which shows the full exception
            // text.
            norecordlbl.Text = ex.Message;
            norecordlbl.Visible = true;
        }
    }

    /// <summary>
    /// A click in semspread shows SpdInfo with the save, batch and print controls, hides the print
    /// control and tree panel, and sets semclick. Exceptions are swallowed.
    /// </summary>
    protected void semspread_CellClick(object sender, FarPoint.Web.Spread.SpreadCommandEventArgs e)
    {
        try
        {
            SpdInfo.Visible = true;
            batchbtn.Visible = true;
            btnprintmaster.Visible = true;
            Printcontrol.Visible = false;
            lblrptname.Visible = true;
            txtexcelname.Visible = true;
            semclick = true;
            batchbtn.Visible = true;
            treepanel.Visible = false;
            btnsave.Enabled = true;
            btnsave.Visible = true;
        }
        catch
        {
        }
    }

    protected void TextBox1_TextChanged(object sender, EventArgs e)
    {
        // Any text change leaves this page for the batch allocation page.
        Response.Redirect("~/ScheduleMOD/NewAlterBatchallocation.aspx");
    }

    /// <summary>
    /// When checked, shows the multi-staff panel and fills its checkbox list from the active
    /// FpSpread1 row. When unchecked, it only hides the panel. A null cell Value throws and the
    /// empty catch swallows it, leaving the panel visible with its old items.
    /// </summary>
    protected void chk_multisubj_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chk_multisubj.Checked == true)
            {
                txtmultisubj.Visible = true;
                pnlmultisubj.Visible = true;
                string staffnames = string.Empty;
                // Column 1 of the active FpSpread1 row holds a ';'-joined list. Each part becomes
                // one checkbox item; the list is cleared first, so no item of an earlier row stays.
                staffnames = FpSpread1.Sheets[0].Cells[FpSpread1.Sheets[0].ActiveRow, 1].Value.ToString();
                string[] splitstaff = staffnames.Split(new char[] { ';' });
                chklistmultisubj.Items.Clear();
                for (int l = 0; l <= splitstaff.GetUpperBound(0); l++)
                {
                    chklistmultisubj.Items.Add(splitstaff[l]);
                }
            }
            else
            {
                txtmultisubj.Visible = false;
                pnlmultisubj.Visible = false;
            }
        }
        catch
        {
        }
    }
    protected void chklistmultisubj_selectedindetxchange(object sender, EventArgs e)
    {
        try
        {
            // Counts the ticked items and shows the count, so 2 ticked out of 5 displays "2
            // Staff(s)".
            int cnt = 0;
            for (int i = 0; i < chklistmultisubj.Items.Count; i++)
            {
                if (chklistmultisubj.Items[i].Selected == true)
                {
                    cnt++;
                }
            }
            txtmultisubj.Text = Convert.ToString(cnt) + " Staff(s)";
        }
        catch
        {
        }
    }
    protected void FpSpread1_CellClick(object sender, FarPoint.Web.Spread.SpreadCommandEventArgs e)
    {
        // Marks that a cell was clicked, which FpSpread1_SelectedIndexChanged requires before it
        // rebuilds the list.
        cellclick1 = true;
    }
    /// <summary>
    /// Acts only after a cell click, which clears the list. On column 0 the list is rebuilt from
    /// column 1 of the clicked row.
    /// </summary>
    protected void FpSpread1_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (cellclick1 == true)
            {
                chklistmultisubj.Items.Clear();
                string staffnames = string.Empty;
                if (FpSpread1.Sheets[0].ActiveColumn == 0)
                {
                    // The panel is hidden only when multi-subject is unchecked, but the list is
                    // rebuilt either way.
                    if (chk_multisubj.Checked == false)
                    {
                        txtmultisubj.Visible = false;
                        pnlmultisubj.Visible = false;
                    }
                    staffnames = FpSpread1.Sheets[0].Cells[FpSpread1.Sheets[0].ActiveRow, 1].Value.ToString();
                    string[] splitstaff = staffnames.Split(new char[] { ';' });
                    for (int l = 0; l <= splitstaff.GetUpperBound(0); l++)
                    {
                        chklistmultisubj.Items.Add(splitstaff[l]);
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Abandon ends the session after this request, while Clear and RemoveAll empty it at once.
    /// SignOut drops the forms ticket. Passing false to Redirect lets the request finish instead of
    /// aborting the thread.
    /// </summary>
    protected void lb2_Click(object sender, EventArgs e)
    {
        try
        {
            Session.Abandon();
            Session.Clear();
            Session.RemoveAll();
            System.Web.Security.FormsAuthentication.SignOut();
            Response.Redirect("~/Default.aspx", false);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Finds a Hashtable entry by comparing the key text, so 5 and "5" match. Returns null when
    /// nothing matches and throws when key is null and the table is not empty.
    /// </summary>
    public object GetCorrespondingKey(object key, System.Collections.Hashtable hashTable)
    {
        // A linear scan in enumeration order. If two keys have the same text, whichever comes
        // first in that order is returned.
        System.Collections.IDictionaryEnumerator ide = hashTable.GetEnumerator();

        while (ide.MoveNext())
        {
            if (ide.Key.ToString() == key.ToString())
                return ide.Value;
        }
        return null;
    }

    /// <summary>
    /// Every call closes and reopens MainConnection, so a reader opened earlier on that connection
    /// can no longer be read once the next command is created.
    /// </summary>
    private System.Data.SqlClient.SqlCommand CreateCommand(string query)
    {
        MainConnection.Close();
        MainConnection.Open();
        return new System.Data.SqlClient.SqlCommand(query, MainConnection);
    }

    protected void btnxl_Click(object sender, EventArgs e)
    {
        try
        {
            string xlname = txtexcelname.Text;
            if (xlname.ToString().Trim() != "")
            {
                // Exports SpdInfo only when a non-blank report name is entered. Errors are
                // swallowed.
                dacess.printexcelreport(SpdInfo, xlname);
            }
            else
            {
                norecordlbl.Text = "Please Enter Your Report Name";
                norecordlbl.Visible = true;
            }


        }
        catch
        {

        }
    }

    protected void btnprintmaster_Click(object sender, EventArgs e)
    {
        try
        {
            norecordlbl.Visible = false;
            if (SpdInfo.Visible == true)
            {
                // Stored in session before the print control loads SpdInfo.
                Session["column_header_row_count"] = 2;

                string secvalue = string.Empty;
                if (ddlsec.Text.ToString() == "" || ddlsec.Text.ToString() == "-1")
                {
                    secvalue = "";
                }
                else
                {
                    // The section appears in the printed title only when one is selected. The
                    // title's parts are separated by '@'.
                    secvalue = " @ sections=" + ddlsec.Text.ToString();
                }

                string degreedetails = "Alternate Schedule Change @ Batch : " + ddlbatch.SelectedValue.ToString() + " @ Degree : " + ddldegree.SelectedItem.ToString() + " @ Branch : " + ddlbranch.SelectedItem.ToString() + " @ Sem : " + ddlduration.SelectedItem.ToString() + " " + secvalue + " @ Date : " + txtFromDate.Text + " to " + txtToDate.Text;
                string pagename = "Alternatesched.aspx";

                Printcontrol.loadspreaddetails(SpdInfo, pagename, degreedetails, 0, null);
                Printcontrol.Visible = true;
            }
            else
            {
                norecordlbl.Visible = true;
                norecordlbl.Text = "Please Click Go Button Before Print";
            }

        }
        catch
        {

        }

    }
    protected void chkmulstaff_ChekedChange(object sender, EventArgs e)
    {
        // Checking selects every staff item and shows "Staff (n)", so 6 items give "Staff (6)".
        // Unchecking clears every selection and leaves "---Select---".
        txtmulstaff.Text = "---Select---";
        if (chkmulstaff.Checked == true)
        {
            if (chkmullsstaff.Items.Count > 0)
            {
                for (int i = 0; i < chkmullsstaff.Items.Count; i++)
                {
                    chkmullsstaff.Items[i].Selected = true;
                }
                txtmulstaff.Text = "Staff (" + chkmullsstaff.Items.Count + ")";
            }
        }
        else
        {
            for (int i = 0; i < chkmullsstaff.Items.Count; i++)
            {
                chkmullsstaff.Items[i].Selected = false;
            }
        }
    }
    protected void chkmullsstaff_SelectedIndexChanged(object sender, EventArgs e)
    {
        txtmulstaff.Text = "---Select---";
        // The select-all box is cleared first and rechecked only when every item is selected, such
        // as 4 of 4. With none selected, the text stays "---Select---".
        chkmulstaff.Checked = false;
        int cout = 0;
        for (int i = 0; i < chkmullsstaff.Items.Count; i++)
        {
            if (chkmullsstaff.Items[i].Selected == true)
            {
                cout++;
            }
        }
        if (cout > 0)
        {
            txtmulstaff.Text = "Staff (" + cout + ")";
            if (chkmullsstaff.Items.Count == cout)
            {
                chkmulstaff.Checked = true;
            }
        }
    }
}
