/*
 * Saves schedule alterations from a grid in which each date column is followed by txtnoofalter
 * alteration columns. The save button runs getAlert. For each date column, getAlert first loads
 * the hours per day, the day-order setting and the semester start. It then works out the day
 * prefix that names the hour columns, and walks that column's alteration columns one by one.
 * Page-level connections (ConnectionEight, MainConnection), the start_dayorder field and a
 * hashtable of day-hour entries carry state from one column to the next. AddScheduleParameters
 * binds the batch, degree, semester, date and section values shared by the schedule queries.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page
{
    /// <summary>
    /// Handles a save for every date column in the grid. Each date column is followed by
    /// txtnoofalter alteration columns. For each alteration, the method collects the subjects
    /// entered in the unlocked cells, runs the clash check, and then either shows the clash message
    /// and stops, or deletes any stored row for that date and alteration number and calls Save().
    /// </summary>
    protected void getAlert()
    {
        // Any exception below lands in the catch, including a header note with fewer than three
        // parts or non-numeric alteration text. Deletes and saves already run for earlier
        // alterations are not undone, since no transaction is opened here.
        try
        {
            string headerdate;
            int i = 0, j = 0;
            string secs = string.Empty;
            // These counters are declared outside the column loop. If the period schedule has no
            // usable row, the values read for an earlier column carry over. With no row at all,
            // no_hrs stays 0 and every column is skipped.
            int no_hrs = 0, order_day = 0;

            string ttfdate = string.Empty;
            int nodays = 0;
            string actday = string.Empty;

            string batch, degree, sem;
            string modday = "";
            string date, day;
            string dday = string.Empty;
            string defstrength = string.Empty;
            batch = ddlbatch.SelectedValue.ToString();
            degree = ddlbranch.SelectedValue.ToString();
            sem = ddlduration.SelectedItem.ToString();
            // con1 is reused for the alternate timetable read in each date column, closed and
            // reopened every time.
            SqlConnection con1 = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DSN"]);
            dacess.GetFunction("select value from Master_Settings where settings='Alternatesms'");

            // With no grid rows there are no hours to read, so nothing is checked or saved.
            if (SpdInfo.Sheets[0].RowCount > 0)
            {
                // secs adds the section filter to the Semester_Schedule and
                // tbl_alter_schedule_Details queries whenever the section list has any items.
                // AddScheduleParameters binds @sections under the same condition, so the
                // placeholder and its value appear together.
                if (ddlsec.Items.Count == 0)
                    secs = string.Empty;
                else
                    secs = " and sections=@sections";

                //To Bind Selected Section Name
                string checksec = string.Empty;
                // checksec and checksecnew filter the class timetable and its MAX(TT_date)
                // subquery by section. They stay empty, and @ttsec is not bound, when the chosen
                // section text is empty, "all" or "-1".
                string checksecnew = string.Empty;
                string ttsec = string.Empty;
                if (ddlsec.Items.Count > 0)
                {
                    string clsval = Convert.ToString(ddlsec.SelectedItem.Text).Trim();
                    if (!string.IsNullOrEmpty(clsval) && clsval.Trim().ToLower() != "all" && clsval.Trim().ToLower() != "-1")
                    {
                        ttsec = Convert.ToString(clsval).Trim();
                        checksec = " and ct.TT_sec=@ttsec";
                        checksecnew = " and nct.TT_sec=@ttsec";
                    }
                }

                // Throws on text that is not a number. The catch below shows the error, and
                // nothing is saved.
                int noalt = Convert.ToInt32(txtnoofalter.Text);
                // ht maps a day-and-hour key such as Mon3 to the cell's subject note, plus "/" and
                // the cell tag when one is set. It lives across every date column and alteration,
                // so a later cell with the same key overwrites an earlier one.
                Hashtable ht = new Hashtable();
                // i is the 1-based position of the current date column, so i - 1 is its 0-based
                // grid index.
                i = 1;

                // Each pass handles one date column and the noalt columns that follow it. The step
                // at the end of the loop jumps to the next date column.
                while (i <= SpdInfo.Sheets[0].ColumnCount)
                {
                    headerdate = SpdInfo.Sheets[0].ColumnHeader.Cells[0, i - 1].Note;
                    string[] fromdate = headerdate.Split('/');
                    // The first header row's note is split on '/' and its first two parts are
                    // swapped, so a note a/b/c becomes b/a/c. Convert.ToDateTime then parses it
                    // with the current culture.
                    date = fromdate[1].ToString() + "/" + fromdate[0].ToString() + "/" + fromdate[2].ToString();
                    DateTime fd = Convert.ToDateTime(date.ToString());

                    //Period Attend Schedule
                    ConnectionEight.Close();
                    // Closing first keeps Open from throwing when this shared connection is still
                    // open from an earlier column.
                    ConnectionEight.Open();
                    periodScheduleCommand = new SqlCommand("Select No_of_hrs_per_day,schorder,nodays from periodattndschedule where degree_code=@degreecode and semester = @semester", ConnectionEight);
                    periodScheduleCommand.Parameters.AddWithValue("@degreecode", ddlbranch.SelectedValue.ToString());
                    periodScheduleCommand.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                    SqlDataReader dr1 = periodScheduleCommand.ExecuteReader();
                    // Only the first row is read. When there is no row or the hour count is empty,
                    // the three values keep what they held before.
                    dr1.Read();
                    if (dr1.HasRows && dr1["No_of_hrs_per_day"].ToString() != "")
                    {
                        no_hrs = Convert.ToInt32(dr1["No_of_hrs_per_day"]);
                        order_day = Convert.ToInt32(dr1["schorder"]);
                        nodays = Convert.ToInt32(dr1["nodays"]);
                    }
                    // MainConnection is closed before reopening for the same reason as
                    // ConnectionEight.
                    MainConnection.Close();

                    //SemInfo Date
                    MainConnection.Open();
                    cmd = new SqlCommand("select * from seminfo where degree_code=@degreecode and semester=@semester and batch_year=@batchyear ", MainConnection);
                    cmd.Parameters.AddWithValue("@degreecode", ddlbranch.SelectedValue.ToString());
                    cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                    cmd.Parameters.AddWithValue("@batchyear", ddlbatch.Text.ToString());
                    SqlDataReader dr = cmd.ExecuteReader();
                    dr.Read();
                    if (dr.HasRows)
                    {
                        // Only the text before the first space of start_date is kept as ttfdate.
                        // starting_dayorder falls back to "1" when empty and is stored in the page
                        // field start_dayorder for the day lookup.
                        if (dr["start_date"].ToString() != "" && dr["start_date"].ToString() != "\0")
                        {
                            string[] valstr = dr["start_date"].ToString().Split(' ');
                            ttfdate = valstr[0].ToString();
                            if (Convert.ToString(dr["starting_dayorder"]) != "")
                            {
                                start_dayorder = dr["starting_dayorder"].ToString();
                            }
                            else
                            {
                                start_dayorder = "1";
                            }
                        }
                        else
                        {
                            // Missing semester information only shows a message; the loop goes on
                            // with whatever ttfdate holds.
                            norecordlbl.Visible = true;
                            norecordlbl.Text = "Update semester Information";
                            norecordlbl.ForeColor = Color.Red;
                        }
                    }
                    else
                    {
                        norecordlbl.Visible = true;
                        norecordlbl.Text = "Update semester Information";
                        norecordlbl.ForeColor = Color.Red;
                    }

                    // A date column whose hours per day is 0 is passed over with no check and no
                    // save.
                    if (no_hrs > 0)
                    {
                        // With a nonzero schorder, the prefix is the abbreviated day name from the
                        // "ddd" format, such as Mon under an English culture. Otherwise
                        // dacess.findday computes it from the second header row's note, reordered
                        // the same way, plus the semester start, day count and starting day order.
                        if (order_day != 0)
                        {
                            dday = fd.ToString("ddd");
                        }
                        else
                        {
                            day = SpdInfo.Sheets[0].ColumnHeader.Cells[1, i].Note;
                            string[] valstr = day.ToString().Split('/');
                            string dyval = valstr[1].ToString() + '/' + valstr[0].ToString() + '/' + valstr[2].ToString();
                            dday = dacess.findday(dyval.ToString(), ddlbranch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString(), ddlbatch.Text.ToString(), ttfdate.ToString(), nodays.ToString(), start_dayorder.ToString());
                        }
                        string ttname;
                        // The first query takes the timetable name in effect on this date. The
                        // second runs on the same connection and its result replaces the first:
                        // the TT_name of the class timetable with the latest TT_date.
                        // ExecuteScalar gives null when nothing matches, and Convert.ToString
                        // turns that into an empty string.
                        using (SqlConnection ttcon = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DSN"]))
                        {
                            ttcon.Open();
                            SqlCommand ttcmd = new SqlCommand("select  top 1 ttname from Semester_Schedule where batch_year=@batchyear and degree_code = @degreecode and semester = @semester and FromDate <=@fromdate" + secs + " order by FromDate desc", ttcon);
                            AddScheduleParameters(ttcmd, date);
                            ttname = Convert.ToString(ttcmd.ExecuteScalar());

                            SqlCommand ctcmd = new SqlCommand("select top 1 ct.TT_name from TT_ClassTimetable ct, TT_ClassTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_ClassFk and ct.TT_colCode=@collegecode and ct.TT_degCode=@degreecode and ct.TT_batchyear=@batchyear and ct.TT_sem=@semester " + checksec + " and ct.TT_date=(select MAX(nct.TT_date) from TT_ClassTimetable nct where nct.TT_colCode=@collegecode and nct.TT_degCode=@degreecode and nct.TT_batchyear=@batchyear and nct.TT_sem=@semester " + checksecnew + " ) ", ttcon);
                            ctcmd.Parameters.AddWithValue("@collegecode", Convert.ToString(Session["collegecode"]).Trim());
                            ctcmd.Parameters.AddWithValue("@degreecode", Convert.ToString(ddlbranch.SelectedValue).Trim());
                            ctcmd.Parameters.AddWithValue("@batchyear", Convert.ToString(ddlbatch.SelectedValue));
                            ctcmd.Parameters.AddWithValue("@semester", Convert.ToString(ddlduration.SelectedValue).Trim());
                            if (checksec != "")
                                ctcmd.Parameters.AddWithValue("@ttsec", ttsec);
                            ttname = Convert.ToString(ctcmd.ExecuteScalar());
                        }
                        // The name becomes a filter clause only when it is neither blank nor "0".
                        if (ttname.Trim() != "" && ttname != null && ttname.Trim() != "0")
                        {
                            ttname = " and Timetablename='" + ttname + "'";
                        }

                        modday = string.Empty;
                        // modday becomes the head of a select with one column per hour, named by
                        // the day prefix and hour number. With prefix Mon and 3 hours it reads
                        // "select top 1 Mon1,Mon2,Mon3,"; the trailing comma lets modhr append the
                        // remaining column names.
                        modday = "select top 1 ";
                        string modday2 = string.Empty;
                        for (int k = 1; k <= no_hrs; k++)
                        {
                            modday = modday + dday + k.ToString() + ",";
                            if (modday2 == "")
                            {
                                modday2 = dday + k.ToString();
                            }
                            else
                            {
                                modday2 = modday2 + "," + dday + k.ToString();
                            }
                        }
                        ConnectionEight.Close();

                        con1.Close();
                        con1.Open();

                        string strorderbysubject = " order by ctd.TT_Hour ";

                        // This read fetches stored alterations for this class and date, joined
                        // with subject, day-order and room details. ct.TT_sec is bound only when
                        // checksec is set. Only the first row is advanced to, and con1 is closed
                        // right after.
                        string strquery = "select TT_subno,TT_staffcode,TT_Day,TT_Hour,isnull(Lab,'0') as Lab,isnull(Elective,'0') as Elective,isnull(s.practicalPair,0) as practicalpair,do.Daydiscription,ctd.TT_AlterDate,(select room_name from Room_Detail rd where rd.roompk = ctd.TT_Room ) as Room,ctd.TT_AlterDate from TT_ClassTimetable ct, TT_AlterTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_CLassFK and ct.TT_colCode=@collegecode and ct.TT_degCode=@degreecode and ct.TT_batchyear=@batchyear and ct.TT_sem=@semester " + checksec + "  and ctd.TT_AlterDate =@alterdate ";
                        SqlCommand cmddt = new SqlCommand(strquery, con1);
                        cmddt.Parameters.AddWithValue("@collegecode", Convert.ToString(Session["collegecode"]).Trim());
                        cmddt.Parameters.AddWithValue("@degreecode", Convert.ToString(ddlbranch.SelectedValue).Trim());
                        cmddt.Parameters.AddWithValue("@batchyear", ddlbatch.SelectedValue);
                        cmddt.Parameters.AddWithValue("@semester", Convert.ToString(ddlduration.SelectedValue).Trim());
                        cmddt.Parameters.AddWithValue("@alterdate", date);
                        if (checksec != "")
                            cmddt.Parameters.AddWithValue("@ttsec", ttsec);
                        SqlDataReader dr3;
                        dr3 = cmddt.ExecuteReader();
                        dr3.Read();
                        con1.Close();
                        string lastrec = string.Empty;
                        string lastcelltext = string.Empty;
                        string lastsubject = string.Empty;
                        string desc = string.Empty;

                        if (ddlsec.Text.ToString().Trim() != "" && ddlsec.Text.ToString().ToLower().Trim() != "all")
                        {
                            string sec = ddlsec.Text.ToString();
                        }

                        // Alteration numbers run from 1 to noalt. A clash at any of them returns
                        // from the whole method, so later alterations and later date columns are
                        // neither checked nor saved.
                        for (int altv = 1; altv <= noalt; altv++)
                        {
                            // modhr reads the stored row for this date and alteration number, hour
                            // columns first. ds1 is used only to decide whether an old row must be
                            // deleted before saving.
                            string modhr = modday + " degree_code , semester , batch_year,lastrec,sections,TTName,Fromdate,No_of_Alter" +
                                 " from tbl_alter_schedule_Details where batch_year=@batchyear" +
                                 " and degree_code = @degreecode and semester = @semester" +
                                 " and FromDate =@fromdate" + secs + " and No_of_Alter=@noalter order by FromDate";
                            DataSet ds1 = new DataSet();
                            using (SqlConnection altcon = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DSN"]))
                            {
                                altcon.Open();
                                SqlCommand altcmd = new SqlCommand(modhr, altcon);
                                AddScheduleParameters(altcmd, date);
                                altcmd.Parameters.AddWithValue("@noalter", altv.ToString());
                                SqlDataAdapter altda = new SqlDataAdapter(altcmd);
                                altda.Fill(ds1);
                            }

                            // lastrec1 collects one quoted entry per hour. lastrec, lablastrec and
                            // lastcelltext track the last editable filled hour and are reset for
                            // each alteration.
                            string lastrec1 = string.Empty;
                            int lablastrec = 0;
                            lastrec = string.Empty;
                            lastcelltext = string.Empty;

                            // With i at 1 and noalt 2, alteration 1 reads grid column 1 and
                            // alteration 2 reads column 2, right after the date column at index 0.
                            int altcol = (altv + i) - 1;
                            for (j = 0; j < no_hrs; j++)
                            {
                                string hrval = SpdInfo.Sheets[0].Cells[j, altcol].Text;
                                string subno1 = SpdInfo.Sheets[0].Cells[j, altcol].Note;
                                string day1 = dday + (j + 1);
                                string tag = string.Empty;
                                // A cell counts as filled only when both its text and its note are
                                // non-empty and the text is not "Sunday".
                                if (hrval != "" && subno1 != "" && hrval != "Sunday")
                                {
                                    // Locked cells are handled like empty ones: they add an empty
                                    // entry to lastrec1 and leave ht and the last-hour values
                                    // untouched.
                                    if (SpdInfo.Sheets[0].Cells[j, altcol].Locked == false)
                                    {
                                        // day1 joins the prefix and the 1-based hour, so row index
                                        // 1 under prefix Mon gives the key Mon2.
                                        if (!ht.Contains(day1))
                                        {
                                            if (SpdInfo.Sheets[0].Cells[j, altcol].Tag != null)
                                            {
                                                tag = "/" + SpdInfo.Sheets[0].Cells[j, altcol].Tag.ToString();
                                            }
                                            ht.Add(day1, subno1 + tag);
                                        }
                                        else
                                        {
                                            if (SpdInfo.Sheets[0].Cells[j, altcol].Tag != null)
                                            {
                                                tag = "/" + SpdInfo.Sheets[0].Cells[j, altcol].Tag.ToString();
                                            }
                                            ht[day1] = subno1 + tag;
                                        }

                                        // Hours holding an editable note S1, then a locked cell,
                                        // then an empty cell give lastrec1 = 'S1','',''.
                                        if (lastrec1 == "")
                                        {
                                            lastrec1 = "'" + subno1 + "'";
                                        }
                                        else
                                        {
                                            lastrec1 = lastrec1 + ",'" + subno1 + "'";
                                        }
                                        // lablastrec is 1-based, so the cell at row index 2 is
                                        // reported as hour 3.
                                        lablastrec = j + 1;
                                        lastrec = subno1;
                                        lastcelltext = hrval;
                                    }
                                    else
                                    {
                                        if (lastrec1 == "")
                                        {
                                            lastrec1 = "''";
                                        }
                                        else
                                        {
                                            lastrec1 = lastrec1 + ",''";
                                        }
                                    }
                                }
                                else
                                {
                                    if (lastrec1 == "")
                                    {
                                        lastrec1 = "''";
                                    }
                                    else
                                    {
                                        lastrec1 = lastrec1 + ",''";
                                    }
                                }
                            }

                            // msg12 is filled by the check through ref and shown only on a clash.
                            // If no editable cell was filled, the check receives empty lastrec and
                            // lastcelltext and hour 0.
                            string msg12 = string.Empty;
                            bool durflag = false;

                            // The check only gets the last editable filled hour: its cell note
                            // in lastrec, its 1-based hour in lablastrec and its cell text in
                            // lastcelltext. Hours filled earlier in the same column are not passed in.
                            durflag = getAlternateScheduleCheck(lastrec, dday, lablastrec, date, ref msg12, lastcelltext);
                            // Div3 holds the clash message in Label12. Returning here leaves any
                            // alterations saved earlier in this pass in place.
                            if (durflag == true)
                            {
                                Div3.Visible = true;
                                Label12.Text = msg12;
                                return;
                            }
                            else
                            {
                                // Removes the previously stored alteration for this date and
                                // number once the check has passed, before the new one is saved.
                                // Saving again therefore replaces the row rather than adding a
                                // duplicate, and a clash keeps the stored row.
                                if (ds1.Tables[0].Rows.Count > 0)
                                {
                                    using (SqlConnection altcon = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DSN"]))
                                    {
                                        altcon.Open();
                                        // The delete uses the same filter as modhr, so it removes
                                        // every row that query matched for this date and
                                        // alteration number.
                                        string dt = "delete from tbl_alter_schedule_Details where batch_year=@batchyear" +
                                            " and degree_code = @degreecode and semester = @semester" +
                                            " and FromDate =@fromdate" + secs + " and No_of_Alter=@noalter";
                                        SqlCommand delcmd = new SqlCommand(dt, altcon);
                                        AddScheduleParameters(delcmd, date);
                                        delcmd.Parameters.AddWithValue("@noalter", altv.ToString());
                                        delcmd.ExecuteNonQuery();
                                    }
                                }
                                // Save runs once for each alteration that passes the check, so a
                                // date column with noalt 2 can call it twice.
                                Save();
                            }
                        }
                    }
                    // This skips past the alteration columns to the next date column. With noalt
                    // 2, i goes 1, 4, 7, matching grid indexes 0, 3, 6.
                    i = i + noalt + 1;
                }
            }
        }
        catch (Exception ex)
        {
            // The exception message replaces the label text and is not rethrown, so the page still
            // renders.
            norecordlbl.Text = ex.Message;
            norecordlbl.Visible = true;
        }
    }

    protected void btnsave_Click(object sender, EventArgs e)
    {
        // The save button runs the whole check-and-save pass over the grid.
        getAlert();
    }

    private void AddScheduleParameters(SqlCommand command, string date)
    {
        command.Parameters.AddWithValue("@batchyear", ddlbatch.SelectedValue.ToString());
        command.Parameters.AddWithValue("@degreecode", ddlbranch.SelectedValue.ToString());
        command.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
        command.Parameters.AddWithValue("@fromdate", date);
        // This mirrors the condition that sets secs, so @sections is added exactly when the query
        // text refers to it.
        if (ddlsec.Items.Count > 0)
            command.Parameters.AddWithValue("@sections", ddlsec.SelectedValue.ToString());
    }
}
