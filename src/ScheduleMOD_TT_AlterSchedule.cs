/*
 * Saves alternate timetable entries edited in the SpdInfo grid for the selected batch, degree,
 * semester and section, one date at a time. The grid's columns come in groups: a base column whose
 * header note carries the date and whose cell tags carry class keys, followed by one column per
 * alternate set. For each group, Save reads hours per day and semester start data and works out
 * the day label used as a column prefix. It then rewrites tbl_alter_schedule_Details per set and
 * rebuilds the subjectChooser_New, laballoc_new, TT_AlterTimetableDet and Alternate_schedule rows
 * for that date. One Hashtable of named parameters is shared by every dacess query in every group,
 * so keys set earlier stay visible to later queries.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Data.SqlClient;
using System.Configuration;
using DravanoDataAccess;

public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page
{
    /// <summary>
    /// An exception outside the per-hour release block stops the save at that point and its message
    /// is shown in norecordlbl. Writes for groups already processed were issued as separate calls
    /// and are not undone here.
    /// </summary>
    protected void Save()
    {
        try
        {
            string strdate = String.Empty;
            int colno = 0;
            string strsec = string.Empty;
            string secParam = string.Empty;
            int noh = 0;
            int schorder = 0;
            string strday = string.Empty;
            string strqa1 = string.Empty;
            int nodays = 0;
            string strqa2ins = string.Empty;
            string attnew = string.Empty;
            string frdate = string.Empty;
            string strqa = string.Empty;
            string strstdate = string.Empty;
            string strord1 = string.Empty;
            string day = string.Empty;
            string strqa1ins = string.Empty;
            string attquery = string.Empty;
            string getTT = string.Empty;

            // Batch and branch come from SelectedValue, but sem is the selected item's display
            // text. It is stored as @sem next to @semester (the selected value). Registration and
            // subject chooser queries below filter on @sem, while the schedule tables use
            // @semester.
            string batch = ddlbatch.SelectedValue.ToString();
            string strbranch = ddlbranch.SelectedValue.ToString();
            string sem = ddlduration.SelectedItem.ToString();

            DataSet ds = new DataSet();
            bool remSubAndStafAllocForDiffCae = false;

            // Sunday sits at index 0, so the number returned by GetWeakDay picks the full day name
            // that keys the dayOrder map.
            string[] days = new string[7];
            days[0] = "Sunday";
            days[1] = "Monday";
            days[2] = "Tuesday";
            days[3] = "Wednesday";
            days[4] = "Thursday";
            days[5] = "Friday";
            days[6] = "Saturday";


            SqlConnection TimeTablecon = new SqlConnection(ConfigurationManager.AppSettings["DSN"]);

            // This setting decides later whether sendsms runs for each saved hour; an empty value
            // or "0" turns it off.
            string smssetting = dacess.GetFunction("select value from Master_Settings where settings='Alternatesms'");

            // Maps full day names to the value written as TT_Day in TT_AlterTimetableDet.
            Dictionary<string, byte> dayOrder = getDayOrder();
            // Later steps add or overwrite keys such as fromdate, no_of_alter, alterN, hourN and
            // subject_no, so each query sees whatever value was set last.
            Hashtable saveParams = new Hashtable();
            saveParams.Add("batch_year", batch);
            saveParams.Add("degree_code", strbranch);
            saveParams.Add("semester", ddlduration.SelectedValue.ToString());
            saveParams.Add("sem", sem);
            saveParams.Add("sections", ddlsec.SelectedValue.ToString());
            saveParams.Add("collegecode", Convert.ToString(Session["collegecode"]).Trim());

            // With no grid rows nothing is saved and the batch button is left as it was.
            if (SpdInfo.Sheets[0].RowCount > 0)
            {
                // Both fragments use @sections, so they only filter when the section list has
                // items; otherwise the queries match every section.
                if (this.ddlsec.Items.Count == 0)
                {
                    strsec = string.Empty;
                    secParam = string.Empty;
                }
                else
                {
                    strsec = " and sections=@sections";
                    secParam = " and sections=@sections";
                }
                string altClassFK = string.Empty;
                string altClassFKSave = string.Empty;
                // The timetable lookups filter on TT_sec only when a real section is chosen.
                // "all", "-1" or empty text leave altClassFK and altClassFKSave blank, and no
                // ttsec parameter is added.
                if (ddlsec.Items.Count > 0)
                {
                    string secValue = Convert.ToString(ddlsec.SelectedItem.Text).Trim();
                    if (!string.IsNullOrEmpty(secValue) && secValue.Trim().ToLower() != "all" && secValue.Trim().ToLower() != "-1")
                    {
                        altClassFK = " and ct.TT_sec=@ttsec";
                        altClassFKSave = " and nct.TT_sec=@ttsec";
                        saveParams.Add("ttsec", Convert.ToString(secValue).Trim());
                    }
                }
                // Sets both how many set columns follow each base column and how far colno jumps.
                // Non-numeric text throws and ends the save through the outer catch.
                int numOfSets = Convert.ToInt32(txtnoofalter.Text);
                Hashtable getHashValues = new Hashtable();
                // colno is 1-based: the group's base column is colno - 1, and its sets sit at
                // colno through colno + numOfSets - 1.
                colno = 1;
                while (colno <= SpdInfo.Sheets[0].ColumnCount)
                {
                    // The date note is split on '/' and its first two parts are swapped, so a
                    // day/month/year note becomes month/day/year before conversion. That swapped
                    // string is what @fromdate carries to every query for this group.
                    strdate = this.SpdInfo.Sheets[0].ColumnHeader.Cells[0, colno - 1].Note;
                    string[] sdate = strdate.Split(new char[]
                    {
                        '/'
                    });
                    frdate = sdate[1].ToString() + "/" + sdate[0].ToString() + "/" + sdate[2].ToString();
                    DateTime fromdt = Convert.ToDateTime(frdate.ToString());
                    saveParams["fromdate"] = frdate;
                    ConnectionEight.Close();
                    ConnectionEight.Open();
                    // Reads hours per day, schorder and nodays for this degree and semester. If
                    // the hours value is empty, noh, schorder and nodays keep their earlier values
                    // (zero on the first group), and noh 0 skips the group.
                    periodScheduleCommand = new SqlCommand("Select No_of_hrs_per_day,schorder,nodays from periodattndschedule where degree_code=@degree_code and semester = @semester", ConnectionEight);
                    periodScheduleCommand.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                    periodScheduleCommand.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                    SqlDataReader dr8;
                    dr8 = periodScheduleCommand.ExecuteReader();
                    dr8.Read();
                    if (dr8.HasRows == true)
                    {
                        if (dr8["No_of_hrs_per_day"].ToString() != "")
                        {
                            noh = Convert.ToInt32(dr8["No_of_hrs_per_day"]);
                            schorder = Convert.ToInt32(dr8["schorder"]);
                            nodays = Convert.ToInt32(dr8["nodays"]);
                        }
                    }
                    MainConnection.Close();
                    MainConnection.Open();
                    // Only the first seminfo row is read. Its start date (the part before the
                    // first space) and its starting day order feed findday. A missing row or empty
                    // start date only shows the warning label; the group still continues with
                    // whatever strstdate already held.
                    cmd = new SqlCommand("select * from seminfo where degree_code=@degree_code and semester=@semester and batch_year=@batch_year ", MainConnection);
                    cmd.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                    cmd.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                    cmd.Parameters.AddWithValue("@batch_year", ddlbatch.Text.ToString());
                    SqlDataReader dr;
                    dr = cmd.ExecuteReader();
                    dr.Read();
                    if (dr.HasRows == true)
                    {
                        if (dr["start_date"].ToString() != "" && dr["start_date"].ToString() != "\0")
                        {
                            string[] splstardate = dr["start_date"].ToString().Split(' ');
                            strstdate = splstardate[0].ToString();
                            if (Convert.ToString(dr["starting_dayorder"]) != "")
                            {
                                this.start_dayorder = dr["starting_dayorder"].ToString();
                            }
                            else
                            {
                                // A blank starting_dayorder defaults to 1.
                                this.start_dayorder = "1";
                            }
                        }
                        else
                        {
                            this.norecordlbl.Visible = true;
                            this.norecordlbl.Text = "Update semester Information";
                            this.norecordlbl.ForeColor = Color.Red;
                        }
                    }
                    else
                    {
                        this.norecordlbl.Visible = true;
                        this.norecordlbl.Text = "Update semester Information";
                        this.norecordlbl.ForeColor = Color.Red;
                    }
                    // A group is only saved when the period schedule gives at least one hour per
                    // day.
                    if (noh > 0)
                    {
                        // strday becomes the prefix of the per-hour columns in Alternate_schedule
                        // and tbl_alter_schedule_Details. A non-zero schorder uses the date's
                        // abbreviated weekday name in the current culture. Zero asks findday for a
                        // label built from the row 1 header note of column colno, with its parts
                        // swapped like the date, plus the start date, nodays and starting day
                        // order.
                        if (schorder != 0)
                        {
                            strday = fromdt.ToString("ddd");
                        }
                        else
                        {
                            strord1 = this.SpdInfo.Sheets[0].ColumnHeader.Cells[1, colno].Note;
                            string[] ordr = strord1.ToString().Split(new char[]
                            {
                                '/'
                            });
                            string strord = ordr[1] + '/' + ordr[0] + '/' + ordr[2];
                            strday = dacess.findday(strord.ToString(), ddlbranch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString(), ddlbatch.Text.ToString(), strstdate.ToString(), nodays.ToString(), this.start_dayorder.ToString());
                        }
                        getTT = GetScalarValue("select  top 1 ttname from Semester_Schedule where batch_year=@batch_year and degree_code = @degree_code and semester = @semester and FromDate <=@fromdate" + strsec + " order by FromDate desc", new SqlParameter("@batch_year", batch), new SqlParameter("@degree_code", strbranch), new SqlParameter("@semester", ddlduration.SelectedValue.ToString()), new SqlParameter("@fromdate", frdate), new SqlParameter("@sections", ddlsec.SelectedValue.ToString()));

                        // Takes the timetable name from the latest TT_ClassTimetable entry for
                        // this college, degree, batch and semester, and for the section when one
                        // is chosen. An empty result leaves getTT blank, replacing the
                        // Semester_Schedule value read just above.
                        ds = dacess.select_method("select top 1 ct.TT_name from TT_ClassTimetable ct, TT_ClassTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_ClassFk and ct.TT_colCode=@collegecode and ct.TT_degCode=@degree_code and ct.TT_batchyear=@batch_year and ct.TT_sem=@semester " + altClassFK + " and ct.TT_date=(select MAX(nct.TT_date) from TT_ClassTimetable nct where nct.TT_colCode=@collegecode and nct.TT_degCode=@degree_code and nct.TT_batchyear=@batch_year and nct.TT_sem=@semester " + altClassFKSave + " ) order by ct.TT_date desc", saveParams, "Text");
                        getTT = ds.Tables[0].Rows.Count > 0 ? Convert.ToString(ds.Tables[0].Rows[0][0]) : "";
                        dacess.select_method("select top 1 ct.TT_ClassPK from TT_ClassTimetable ct, TT_ClassTimetableDet ctd,subject s,sub_sem ss,TT_Day_Dayorder do where ctd.TT_Day =do.TT_Day_DayorderPK and  s.subject_no = ctd.TT_subno and s.syll_code=ss.syll_code and s.subType_no = ss.subType_no and ct.TT_ClassPK = ctd.TT_ClassFk and ct.TT_colCode=@collegecode and ct.TT_degCode=@degree_code and ct.TT_batchyear=@batch_year and ct.TT_sem=@semester " + altClassFK + " and ct.TT_date=(select MAX(nct.TT_date) from TT_ClassTimetable nct where nct.TT_colCode=@collegecode and nct.TT_degCode=@degree_code and nct.TT_batchyear=@batch_year and nct.TT_sem=@semester " + altClassFKSave + " ) order by ct.TT_date desc", saveParams, "Text");

                        // A usable name is kept as @ttname, and getTT becomes a SQL fragment that
                        // limits the laballoc lookup to that timetable.
                        if (getTT.Trim() != "" && getTT != null && getTT.Trim() != "0")
                        {
                            saveParams["ttname"] = getTT;
                            getTT = " and Timetablename=@ttname";
                        }
                        strqa = string.Empty;
                        strqa = "select top 1 ";
                        strqa1ins = string.Empty;
                        // For strday "Mon" and noh 3 this builds "select top 1 Mon1,Mon2,Mon3,"
                        // and the column list "Mon1,Mon2,Mon3". Both follow hour rows 0 to noh-1,
                        // the same order the insert value lists below use.
                        for (int j = 1; j <= noh; j++)
                        {
                            strqa = strqa + strday + j.ToString() + ",";
                            if (strqa1ins == "")
                            {
                                strqa1ins = strday + j.ToString();
                            }
                            else
                            {
                                strqa1ins = strqa1ins + "," + strday + j.ToString();
                            }
                        }
                        ConnectionEight.Close();
                        TimeTablecon.Close();
                        TimeTablecon.Open();
                        // The Alternate_schedule row for this date is only checked for existence
                        // here. HasRows decides below whether the old row is deleted before the
                        // new one is inserted.
                        strqa1 = strqa + " degree_code , semester , batch_year,lastrec,sections,TTName,Fromdate from Alternate_schedule where batch_year=@batch_year and degree_code = @degree_code and semester = @semester and FromDate =@fromdate" + secParam + " order by FromDate";
                        SqlCommand cmdqa1 = new SqlCommand(strqa1, TimeTablecon);
                        cmdqa1.Parameters.AddWithValue("@batch_year", ddlbatch.SelectedValue.ToString());
                        cmdqa1.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                        cmdqa1.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                        cmdqa1.Parameters.AddWithValue("@fromdate", frdate);
                        cmdqa1.Parameters.AddWithValue("@sections", ddlsec.SelectedValue.ToString());
                        SqlDataReader drqa1 = cmdqa1.ExecuteReader();
                        drqa1.Read();

                        #region New Table Save
                        string attvalues = string.Empty;
                        string attnew1 = string.Empty;
                        string strsecvalue = string.Empty;
                        bool dsProceed = false;
                        // strsecvalue stays empty when there is no section or it is "All". It is
                        // what gets stored in the sections column, and a non-empty value also
                        // switches on the section filter for the release queries.
                        if (ddlsec.Text.ToString() != "" && ddlsec.Text.ToString() != "All")
                        {
                            strsecvalue = ddlsec.Text.ToString();
                        }
                        saveParams["secvalue"] = strsecvalue;
                        saveParams["day_value"] = strday;
                        // For each hour column name, getHashValues collects the note of the last
                        // unlocked, filled cell across this date's sets, plus "/" and the tag when
                        // present. It is cleared per group so dates do not mix.
                        getHashValues.Clear();
                        // Becomes true when a tagged value is processed, or when an untagged value
                        // copies at least one subjectChooser row. While it stays false, a blanket
                        // delete of this date's subjectChooser_New rows runs at the end.
                        remSubAndStafAllocForDiffCae = false;

                        // Each set replaces its own tbl_alter_schedule_Details row: any existing
                        // row for the date, section and set number is deleted, then a fresh one is
                        // inserted.
                        for (int alterno = 1; alterno <= numOfSets; alterno++)
                        {
                            string strqa2 = strqa + " degree_code , semester , batch_year,lastrec,sections,TTName,Fromdate,No_of_Alter from tbl_alter_schedule_Details where batch_year=@batch_year and degree_code = @degree_code and semester = @semester and FromDate =@fromdate" + strsec + " and No_of_Alter=@no_of_alter order by FromDate";
                            saveParams["no_of_alter"] = alterno;
                            ds = dacess.select_method(strqa2, saveParams, "Text");
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                strqa2ins = "delete from tbl_alter_schedule_Details where batch_year=@batch_year and degree_code = @degree_code and semester = @semester and FromDate =@fromdate" + strsec + " and No_of_Alter=@no_of_alter";
                                dacess.insert_method(strqa2ins, saveParams, "Text");
                            }
                            string attqueryNew2 = string.Empty;
                            string strqa2view = string.Empty;

                            // For the first group colno is 1, so sets 1 and 2 read grid columns 1
                            // and 2; base column 0 is not stored in this table.
                            int curColumnAdd = (alterno + colno) - 1;
                            for (int i = 0; i < noh; i++)
                            {
                                string currentCellValue = this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Text;
                                string currentCellNote = this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Note;
                                string columnHeader = strday + (i + 1);

                                string strnotvalue = string.Empty;
                                // An hour counts only if the cell has both text and a note, its
                                // text is not "Sunday", and it is not locked. Anything else is
                                // written as an empty string, so the value list always has noh
                                // entries in column order.
                                if (currentCellValue != "" && currentCellNote != "" && currentCellValue != "Sunday")
                                {
                                    if (!this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Locked)
                                    {
                                        if (!getHashValues.Contains(columnHeader))
                                        {
                                            if (!string.IsNullOrEmpty(Convert.ToString(this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Tag).Trim()) && this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Tag != null)
                                            {
                                                strnotvalue = "/" + this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Tag;
                                            }
                                            // When the same hour is filled in several sets, the
                                            // later set overwrites the earlier entry. Only the
                                            // last set's value reaches the release step below.
                                            getHashValues.Add(columnHeader, currentCellNote + strnotvalue);
                                        }
                                        else
                                        {
                                            if (!string.IsNullOrEmpty(Convert.ToString(this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Tag).Trim()) && this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Tag != null)
                                            {
                                                strnotvalue = "/" + this.SpdInfo.Sheets[0].Cells[i, curColumnAdd].Tag;
                                            }
                                            getHashValues[columnHeader] = currentCellNote + strnotvalue;
                                        }
                                        // The insert text references only the @alterN names listed
                                        // in strqa2view for this set, keyed by row index.
                                        saveParams["alter" + i] = currentCellNote;
                                        if (strqa2view == "")
                                        {
                                            strqa2view = "@alter" + i;
                                        }
                                        else
                                        {
                                            strqa2view = strqa2view + ",@alter" + i;
                                        }
                                    }
                                    else
                                    {
                                        if (strqa2view == "")
                                        {
                                            strqa2view = "''";
                                        }
                                        else
                                        {
                                            strqa2view = strqa2view + ",''";
                                        }
                                    }
                                }
                                else
                                {
                                    if (strqa2view == "")
                                    {
                                        strqa2view = "''";
                                    }
                                    else
                                    {
                                        strqa2view = strqa2view + ",''";
                                    }

                                }
                            }
                            // Inside this block noh is positive and strqa2view always holds noh
                            // entries, so every set gets a row, with empty strings for hours that
                            // have no value.
                            if (strqa2view != "" && noh > 0)
                            {
                                // lastrec is written as 0 and sections as @secvalue.
                                attqueryNew2 = "insert into tbl_alter_schedule_Details(degree_code,semester,batch_year,fromdate,lastrec,sections,No_of_Alter," + strqa1ins + ") values(@degree_code,@semester,@batch_year,@fromdate,0,@secvalue,@no_of_alter," + strqa2view + ")";
                                dacess.insert_method(attqueryNew2, saveParams, "Text");
                            }
                        }
                        #endregion New Table Save

                        // When a row already existed for this date, it is deleted so the insert at
                        // the end replaces it rather than adding alongside it.
                        if (drqa1.HasRows == true)
                        {
                            string delquery = string.Empty;
                            TimeTablecon.Close();
                            TimeTablecon.Open();
                            delquery = "delete from Alternate_schedule where batch_year=@batch_year and degree_code = @degree_code and semester = @semester and FromDate =@fromdate" + secParam + "";
                            SqlCommand cmddel = new SqlCommand(delquery, TimeTablecon);
                            cmddel.Parameters.AddWithValue("@batch_year", ddlbatch.SelectedValue.ToString());
                            cmddel.Parameters.AddWithValue("@degree_code", ddlbranch.SelectedValue.ToString());
                            cmddel.Parameters.AddWithValue("@semester", ddlduration.SelectedValue.ToString());
                            cmddel.Parameters.AddWithValue("@fromdate", frdate);
                            cmddel.Parameters.AddWithValue("@sections", ddlsec.SelectedValue.ToString());
                            SqlDataReader drdel = cmddel.ExecuteReader();
                            drdel.Read();

                        }

                        string secName = string.Empty;
                        string secCondition = string.Empty;
                        // Registration, subject chooser and lab allocation queries filter on the
                        // selected item's text as @secname, and only when a specific section was
                        // chosen.
                        if (strsecvalue != "")
                        {
                            secName = ddlsec.SelectedItem.ToString();
                            secCondition = "and sections=@secname";
                            saveParams["secname"] = secName;
                        }

                        #region Subject & Staff Release
                        // Walks every hour of the day. Hours that received a value from any set
                        // are released and re-allocated for this date. Every hour adds one entry
                        // to attvalues, either @hourN or an empty string.
                        for (int i = 0; i < noh; i++)
                        {
                            attnew = String.Empty;
                            attnew1 = String.Empty;
                            day = strday + (i + 1);
                            if (getHashValues.Contains(day))
                            {
                                attnew = GetCorrespondingKey(day, getHashValues).ToString();
                                attnew1 = GetCorrespondingKey(day, getHashValues).ToString();
                            }
                            if (attnew != "" && attnew1 != "")
                            {
                                string strhour = String.Empty;
                                try
                                {
                                    string[] sp;
                                    string[] sp1;
                                    string[] sp2;
                                    string getclspan = String.Empty;
                                    string delhourquery = string.Empty;
                                    char[] splitcal = { '/' };
                                    // A stored value has the form entries[/tag]. Entries are
                                    // ';'-separated, and each one is '-'-separated with the
                                    // subject number first. The optional tag after '/' holds two
                                    // comma-separated parts used for lab allocation.
                                    sp = attnew1.Split(splitcal);
                                    strhour = sp[0].ToString();
                                    char[] splhr = { ';' };
                                    sp1 = strhour.Split(splhr, StringSplitOptions.RemoveEmptyEntries);
                                    for (int entry = 0; entry <= sp1.GetUpperBound(0); entry++)
                                    {
                                        char[] spstat = { '-' };
                                        sp2 = sp1[entry].Split(spstat);
                                        saveParams["subject_no"] = sp2[0];
                                        char[] spstat2 = { '-' };
                                        // Unlike sp2, this split drops empty parts, so doubled
                                        // dashes do not shift the staff positions read below.
                                        string[] opStaffSplit = sp1[entry].Split(spstat2, StringSplitOptions.RemoveEmptyEntries);
                                        //// To release the subject and staff allocation from TimeTable
                                        if (sp.GetUpperBound(0) > 0)
                                        {
                                            // For a tagged value, sppp[0] becomes @periodspan and
                                            // sppp[1] plus one becomes @hour_value. A tag "X,2"
                                            // therefore reads laballoc rows with day_value X and
                                            // hour_value 3. A tag with no comma or a non-numeric
                                            // second part throws, and the catch below skips the
                                            // rest of this hour's work.
                                            remSubAndStafAllocForDiffCae = true;
                                            getclspan = sp[1].ToString();
                                            string[] sppp;
                                            char[] hrspan = { ',' };
                                            sppp = getclspan.Split(hrspan);
                                            string subjquery = string.Empty;
                                            string periodspan = sppp[0].ToString();
                                            int spanhour = int.Parse(sppp[1]) + 1;
                                            saveParams["hour_value"] = spanhour;
                                            saveParams["periodspan"] = periodspan;
                                            // These deletes run only for a cell's first entry.
                                            // They remove subjectChooser_New rows for that entry's
                                            // subject, and laballoc_new rows for this day and hour
                                            // on this date. Later entries then add to what the
                                            // first entry copied.
                                            if (entry == 0)
                                            {
                                                subjquery = "delete from subjectChooser_New where subject_no=@subject_no and semester=@sem and fromdate=@fromdate and roll_no in( select roll_no from Registration where  batch_year=@batch_year and degree_code=@degree_code and semester=@sem " + secCondition + " and cc=0 and delflag=0 and exam_flag<>'debar' )";
                                                dacess.insert_method(subjquery, saveParams, "Text");

                                                string labdelquery = "delete from laballoc_new where  batch_year=@batch_year and degree_code=@degree_code and semester=@sem " + secCondition + " and day_value=@day_value and hour_value=@hour_value and fdate=@fromdate";
                                                dacess.insert_method(labdelquery, saveParams, "Text");
                                            }
                                            // The select only checks that matching active,
                                            // non-debarred registrations exist. The insert then
                                            // copies those subjectChooser rows into
                                            // subjectChooser_New, with fromdate and todate both
                                            // set to this date.
                                            subjquery = "select distinct s.subtype_no,s.Batch,r.roll_no from Registration r ,subjectChooser s where r.Roll_No=s.roll_no and r.Current_Semester=s.semester and r.CC=0 and r.DelFlag=0 and r.Exam_Flag<>'Debar' and s.subject_no=@subject_no and batch_year=@batch_year and r.degree_code=@degree_code and s.semester=@sem " + secCondition + "";
                                            ds = dacess.select_method(subjquery, saveParams, "Text");
                                            if (ds.Tables[0].Rows.Count > 0)
                                            {
                                                subjquery = "insert into subjectChooser_New (semester,roll_no,subject_no,subtype_no,Batch,fromdate,todate) ";
                                                subjquery += "(select s.semester,s.roll_no,s.subject_no,s.subtype_no,s.Batch,@fromdate as fromdate ,@fromdate as todate from Registration r ,subjectChooser s where r.Roll_No=s.roll_no and r.Current_Semester=s.semester and r.CC=0 and r.DelFlag=0 and r.Exam_Flag<>'Debar' and s.subject_no=@subject_no and batch_year=@batch_year and r.degree_code=@degree_code and s.semester=@sem " + secCondition + ")";
                                                dacess.insert_method(subjquery, saveParams, "Text");
                                            }

                                            // laballoc rows are read from the tagged day and hour,
                                            // and from the timetable when a name was found. They
                                            // are written to laballoc_new under the current day
                                            // label and @hour_value for this date only, one row
                                            // per student batch returned.
                                            subjquery = "select distinct Stu_Batch,Day_Value,Hour_Value from laballoc where batch_year=@batch_year and degree_code=@degree_code and semester=@sem " + secCondition + " and day_value=@periodspan and hour_value=@hour_value and subject_no=@subject_no " + getTT + "";
                                            ds = dacess.select_method(subjquery, saveParams, "Text");
                                            for (int z = 0; z < ds.Tables[0].Rows.Count; z++)
                                            {
                                                string Batch = ds.Tables[0].Rows[z]["Stu_Batch"].ToString();
                                                saveParams["stu_batch"] = Batch;
                                                string Day_Value = ds.Tables[0].Rows[z]["Day_Value"].ToString();
                                                string Hour_Value = ds.Tables[0].Rows[z]["Day_Value"].ToString();
                                                subjquery = "insert into laballoc_new (Batch_Year,Degree_Code,Semester,Sections,Subject_No,Stu_Batch,Day_Value,Hour_Value,fdate,tdate) ";
                                                subjquery = subjquery + "values(@batch_year,@degree_code,@sem,@secname,@subject_no,@stu_batch,@day_value,@hour_value,@fromdate,@fromdate)";
                                                dacess.insert_method(subjquery, saveParams, "Text");
                                            }
                                        }
                                        else
                                        {

                                            // Untagged values use the grid row as the hour, so row
                                            // 0 is hour 1.
                                            int hourno = i + 1;
                                            saveParams["hour_value"] = hourno;


                                            // Unlike the tagged path, these deletes run for every
                                            // entry in the cell.
                                            string subjquery = "delete from subjectChooser_New where subject_no=@subject_no and semester=@sem and fromdate=@fromdate and roll_no in( select roll_no from Registration where  batch_year=@batch_year and degree_code=@degree_code and semester=@sem " + secCondition + " and cc=0 and delflag=0 and exam_flag<>'debar' )";
                                            dacess.insert_method(subjquery, saveParams, "Text");

                                            string labdelquery = "delete from laballoc_new where  batch_year=@batch_year and degree_code=@degree_code and semester=@sem " + secCondition + " and day_value=@day_value and hour_value=@hour_value and fdate=@fromdate";
                                            dacess.insert_method(labdelquery, saveParams, "Text");

                                            subjquery = "select distinct s.subtype_no,s.Batch,r.roll_no from Registration r ,subjectChooser s where r.Roll_No=s.roll_no and r.Current_Semester=s.semester and r.CC=0 and r.DelFlag=0 and r.Exam_Flag<>'Debar' and s.subject_no=@subject_no and batch_year=@batch_year and r.degree_code=@degree_code and s.semester=@sem " + secCondition + "";
                                            ds = dacess.select_method(subjquery, saveParams, "Text");
                                            if (ds.Tables.Count > 0)
                                            {
                                                if (ds.Tables[0].Rows.Count > 0)
                                                {
                                                    subjquery = "insert into subjectChooser_New (semester,roll_no,subject_no,subtype_no,Batch,fromdate,todate) ";
                                                    subjquery += "(select s.semester,s.roll_no,s.subject_no,s.subtype_no,s.Batch,@fromdate as fromdate ,@fromdate as todate from Registration r ,subjectChooser s where r.Roll_No=s.roll_no and r.Current_Semester=s.semester and r.CC=0 and r.DelFlag=0 and r.Exam_Flag<>'Debar' and s.subject_no=@subject_no and batch_year=@batch_year and r.degree_code=@degree_code and s.semester=@sem " + secCondition + ")";
                                                    dacess.insert_method(subjquery, saveParams, "Text");
                                                    // Set only when rows were actually copied. An
                                                    // untagged hour whose subject has no matching
                                                    // registrations leaves the blanket delete below
                                                    // enabled.
                                                    remSubAndStafAllocForDiffCae = true;
                                                }
                                            }
                                        }

                                        // GetWeakDay turns strday into an index into days, and
                                        // dayOrder turns that name into the TT_Day value. A name
                                        // missing from dayOrder throws, and the catch skips the
                                        // timetable update for this hour.
                                        string currentDayName = days[Convert.ToInt32(GetWeakDay(strday))];
                                        string currentDayOrder = dayOrder[currentDayName].ToString();

                                        // The class key comes from the base column's cell tag in
                                        // the same row, not from the set column.
                                        string classFk = Convert.ToString(this.SpdInfo.Sheets[0].Cells[i, colno - 1].Tag).Trim();
                                        saveParams["tt_hour"] = i + 1;
                                        saveParams["tt_day"] = currentDayOrder;
                                        saveParams["classfk"] = classFk;

                                        // Existing alternate timetable rows for this class, day,
                                        // hour and date are removed before staff rows are written.
                                        delhourquery = " delete from TT_AlterTimetableDet where TT_Hour =@tt_hour and TT_Day=@tt_day and  TT_AlterDate=@fromdate and TT_ClassFk=@classfk";
                                        dacess.insert_method(delhourquery, saveParams, "Text");
                                        // With empty parts removed, "101-A-B-C" gives four items.
                                        // 101 is the subject, A and B are written as staff codes,
                                        // and the last item is never used as a staff code. Two
                                        // items or fewer write no staff rows.
                                        if (opStaffSplit.Length > 2)
                                        {
                                            saveParams["tt_subno"] = opStaffSplit[0];
                                            for (int w = 1; w < opStaffSplit.Length - 1; w++)
                                            {
                                                string staffcode = opStaffSplit[w];
                                                saveParams["staffcode"] = staffcode;
                                                // The existence check turns a repeated subject and
                                                // staff pair into an update instead of a second
                                                // insert. New rows get TT_Room '0'.
                                                string altcmd = " if exists ( select TT_AlterDetPK from TT_AlterTimetableDet where TT_Hour =@tt_hour and TT_Day=@tt_day and TT_ClassFK=@classfk and TT_subno=@tt_subno and TT_staffcode=@staffcode and TT_AlterDate=@fromdate) update TT_AlterTimetableDet  set TT_subno=@tt_subno,TT_staffcode=@staffcode  where TT_Hour =@tt_hour and TT_Day=@tt_day and TT_ClassFK=@classfk  and TT_subno=@tt_subno and TT_staffcode=@staffcode and TT_AlterDate=@fromdate else insert into TT_AlterTimetableDet (TT_Hour,TT_Day,TT_ClassFK,TT_subno,TT_staffcode,TT_Room,TT_AlterDate) values (@tt_hour,@tt_day,@classfk,@tt_subno,@staffcode,'0',@fromdate) ";
                                                dacess.insert_method(altcmd, saveParams, "Text");
                                            }
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                // Alternate_schedule stores only the entries part of each hour's
                                // value, without the tag.
                                saveParams["hour" + i] = strhour;
                                if (attvalues == "")
                                {
                                    attvalues = "@hour" + i;
                                    dsProceed = true;
                                }
                                else
                                {
                                    attvalues = attvalues + ",@hour" + i;
                                    dsProceed = true;
                                }
                                // sendsms is called once per filled hour when the setting is on.
                                // It receives the hour column name, the class keys, the section,
                                // the date and the stored entries.
                                if (smssetting.Trim() != "" && smssetting != null && smssetting.Trim() != "0")
                                {
                                    sendsms(day.ToString(), ddlbatch.SelectedValue.ToString(), ddlbranch.SelectedValue.ToString(), ddlduration.SelectedValue.ToString(), strsecvalue, frdate, strhour);
                                }
                            }
                            else
                            {
                                if (attvalues == "")
                                {
                                    attvalues = "''";
                                }
                                else
                                {
                                    attvalues = attvalues + ",''";
                                }
                            }
                        }
                        #endregion Subject & Staff Release

                        #region Release All Sets From This Date For Highlighted Subject And Staff

                        // When the flag was never set, every subjectChooser_New row for this
                        // semester and date that belongs to the class's active registrations is
                        // deleted, not only those for one subject.
                        if (!remSubAndStafAllocForDiffCae)
                        {
                            attquery = "delete from subjectChooser_New where semester=@sem and fromdate=@fromdate  and roll_no in(Select roll_no from registration where batch_year=@batch_year and degree_code=@degree_code and semester=@sem " + secCondition + " and cc=0 and delflag=0 and exam_flag<>'debar'  )";
                            dacess.insert_method(attquery, saveParams, "Text");
                        }
                        if (attvalues != "")
                        {
                            // dsProceed is true only if at least one hour had a value, so a date
                            // whose hours are all empty inserts no Alternate_schedule row.
                            if (dsProceed)
                            {
                                strqa2ins = "insert into Alternate_schedule(degree_code,semester,batch_year,fromdate,lastrec,sections," + strqa1ins + ") values(@degree_code,@semester,@batch_year,@fromdate,0,@secvalue," + attvalues + ")";
                                dacess.insert_method(strqa2ins, saveParams, "Text");
                                // The button is disabled and the alert registered after the first
                                // date that saves; later dates in the same call still save.
                                btnsave.Enabled = false;
                                ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, "alert('Saved successfully')", true);
                            }
                        }
                        #endregion Release All Sets From This Date For Highlighted Subject And Staff

                    }
                    // With numOfSets 2, colno goes 1, 4, 7, so base columns 0, 3 and 6 each have
                    // two set columns after them.
                    colno = colno + numOfSets + 1;
                }
                TimeTablecon.Close();
                this.batchbtn.Visible = true;
            }
        }
        catch (Exception ex)
        {
            // Only the message is shown; writes made before the failure stay in place.
            norecordlbl.Text = ex.Message;
            norecordlbl.Visible = true;
        }

    }
}
