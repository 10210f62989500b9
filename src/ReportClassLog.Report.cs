/*
 * Builds the absentee report tables when Go is pressed. btnGo_Click checks the dates and
 * selections, then LoadClass fills the shared fields: the class's students, every mark in the
 * range keyed by roll number, date and hour, the subject of each date and hour, the periods per
 * day and the holidays by date. General, Daywise and Hourwise read only those fields and the
 * page's check boxes, so LoadClass must run first. Each result goes to Session as AbsenteeRt2,
 * AbsenteeRt1 or AbsenteeRt3, where paging, export and print find it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;

// The absentee report's Go: reads the class's students, marks, hours and holidays and builds the kept result tables.
public partial class ReportClassLog
{
    DataTable students;
    /// <summary>
    /// Key "roll|yyyyMMdd|hour"; a second mark for the same key replaces the first.
    /// </summary>
    Dictionary<string, DataRow> marks = new Dictionary<string, DataRow>();
    /// <summary>
    /// Key "yyyyMMdd|hour" to subject_no, taken from whichever student's mark was read last for
    /// that hour.
    /// </summary>
    Dictionary<string, string> hourSubject = new Dictionary<string, string>();
    Dictionary<DateTime, DataRow> holidays = new Dictionary<DateTime, DataRow>();
    /// <summary>
    /// hours is the periods per day, from the schedule or else the highest marked hour; halfHours
    /// is the periods in the first half, used to split half-day holidays.
    /// </summary>
    int hours, halfHours;
    DateTime fromDate, toDate;

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            // Clearing first keeps an earlier result from showing when a check below fails.
            HideResult();
            if (!CheckDates())
                return;
            // Codes are kept as the report shows them (CodeText), so they compare directly with
            // what Code returns.
            List<string> chosen = new List<string>();
            foreach (ListItem li in ddlreport.Items)
                if (li.Selected)
                    chosen.Add(CodeText(li.Value));
            Dictionary<string, string> subjects = new Dictionary<string, string>();
            foreach (ListItem li in ddlsubject.Items)
                if (li.Selected)
                    subjects[li.Value] = li.Text;
            bool countOnly = rdiobtndetailornot.SelectedValue == "Count";
            if (chosen.Count == 0)
            {
                norecordlbl.Text = "Please Select The Criteria";
                return;
            }
            if (ddlformat.SelectedValue == "Hourwise Absentees" && subjects.Count == 0)
            {
                norecordlbl.Text = "Please Select The Subject";
                return;
            }
            if (ddlformat.SelectedValue == "Absentees" && !optradio.Items[0].Selected && !optradio.Items[1].Selected)
            {
                norecordlbl.Text = "Please Select Daywise List Or Hourwise List";
                return;
            }
            // NE is added after the empty check, so ticking Display NE alone is not enough
            // criteria.
            if (cbdispne.Checked)
                chosen.Add("NE");
            LoadClass();
            if (ddlformat.SelectedValue == "General")
                Session["AbsenteeRt2"] = General(chosen, countOnly);
            if (ddlformat.SelectedValue == "Absentees" && optradio.Items[0].Selected)
                Session["AbsenteeRt1"] = Daywise(chosen, countOnly);
            // Absentees with both list types ticked builds both tables; subjects narrow the hours
            // only in the Hourwise Absentees format, null meaning every hour.
            if (ddlformat.SelectedValue == "Hourwise Absentees" || (ddlformat.SelectedValue == "Absentees" && optradio.Items[1].Selected))
                Session["AbsenteeRt3"] = Hourwise(chosen, countOnly, ddlformat.SelectedValue == "Hourwise Absentees" ? subjects : null);
            // Rows are summed over whichever tables were built; when all are empty the message is
            // shown instead of empty grids.
            int rows = 0;
            for (int i = 1; i <= 3; i++)
                if (Session["AbsenteeRt" + i] != null)
                    rows += ((DataTable)Session["AbsenteeRt" + i]).Rows.Count;
            if (rows == 0)
            {
                HideResult();
                norecordlbl.Text = "No Record(s) Found";
                return;
            }
            ShowResult(0);
        }
        catch { }
    }

    void LoadClass()
    {
        // The parse results are ignored because CheckDates has already passed in btnGo_Click.
        ParseDate(txtFromDate.Text, out fromDate);
        ParseDate(txtToDate.Text, out toDate);
        // The same class clause serves the student list and the marks subquery, so both select the
        // same students; the section filter applies only when a section is chosen.
        string cls = " from Registration r where r.batch_year=@batch and r.degree_code=@degree and r.current_semester=@sem and r.cc=0 and r.delflag=0 and r.exam_flag<>'debar'"
            + (ddlsec.SelectedValue != string.Empty ? " and r.sections=@sec" : string.Empty);
        students = Select("select r.roll_no, r.stud_name" + cls + " order by r.roll_no");
        foreach (DataRow dr in Select("select m.roll_no, m.att_date, m.hour_no, m.subject_no, m.mark from attendance_mark m where m.att_date between @from and @to and m.roll_no in (select r.roll_no" + cls + ")").Rows)
        {
            string key = Convert.ToDateTime(dr["att_date"]).ToString("yyyyMMdd") + "|" + Convert.ToString(dr["hour_no"]);
            marks[Convert.ToString(dr["roll_no"]).Trim() + "|" + key] = dr;
            hourSubject[key] = Convert.ToString(dr["subject_no"]);
            // Tracks the highest marked hour, which is kept only when the schedule gives no hours
            // per day.
            hours = Math.Max(hours, Convert.ToInt32(dr["hour_no"]));
        }
        DataTable dt = Select("select No_of_hrs_per_day, no_of_hrs_I_half_day from PeriodAttndSchedule where degree_code=@degree and semester=@sem");
        if (dt.Rows.Count > 0 && Convert.ToString(dt.Rows[0]["No_of_hrs_per_day"]) != string.Empty)
            hours = Convert.ToInt32(dt.Rows[0]["No_of_hrs_per_day"]);
        // Without a first-half count the day splits at hours / 2, e.g. 7 hours give a first half
        // of 3.
        halfHours = hours / 2;
        if (dt.Rows.Count > 0 && Convert.ToString(dt.Rows[0]["no_of_hrs_I_half_day"]) != string.Empty)
            halfHours = Convert.ToInt32(dt.Rows[0]["no_of_hrs_I_half_day"]);
        // One row per date; a later row for the same date replaces an earlier one.
        foreach (DataRow dr in Select("select holiday_date, holiday_desc, halforfull, morning, evening from holidaystudents where degree_code=@degree and semester=@sem and holiday_date between @from and @to").Rows)
            holidays[Convert.ToDateTime(dr["holiday_date"]).Date] = dr;
    }

    static bool IsTrue(object value)
    {
        // Null or DBNull becomes "" and so false; "1" and "true" in any letter case are true.
        string text = Convert.ToString(value).Trim().ToLower();
        return text == "1" || text == "true";
    }

    // "<description> Holiday" when that hour of the date is a holiday (a half day leaves the other half working), else null.
    string Holiday(DateTime date, int hour)
    {
        DataRow dr;
        if (!holidays.TryGetValue(date, out dr))
            return null;
        // A full day (halforfull false) covers every hour. A half day covers the first-half hours
        // when morning is set and the later hours when evening is set; e.g. with halfHours 4 and
        // morning set, hour 3 is a holiday and hour 5 is not.
        if (IsTrue(dr["halforfull"]) && !(IsTrue(dr["morning"]) && hour <= halfHours) && !(IsTrue(dr["evening"]) && hour > halfHours))
            return null;
        return Convert.ToString(dr["holiday_desc"]) + " Holiday";
    }

    // The code of a mark value as the report shows it (absent as AB).
    string CodeText(string mark)
    {
        ListItem li = ddlreport.Items.FindByValue(mark);
        string code = li == null ? string.Empty : li.Text;
        // A mark value that is not in the report list gives "", and the list's "A" is shown as
        // "AB".
        return code == "A" ? "AB" : code;
    }

    // The student's code for a working hour: the mark's code, NE when unmarked and Display NE is ticked, else empty.
    string Code(DataRow student, DateTime date, int hour)
    {
        DataRow dr;
        if (marks.TryGetValue(Convert.ToString(student["roll_no"]).Trim() + "|" + date.ToString("yyyyMMdd") + "|" + hour, out dr))
            return CodeText(Convert.ToString(dr["mark"]));
        // NE only appears when Display NE is ticked, the same case in which btnGo_Click adds NE to
        // the chosen codes.
        return cbdispne.Checked ? "NE" : string.Empty;
    }

    static DataTable NewTable(params string[] columns)
    {
        // Every column gets the default string type.
        DataTable dt = new DataTable();
        foreach (string column in columns)
            dt.Columns.Add(column);
        return dt;
    }

    // One row per date and student with a chosen code in some hour (or per date, the number of such students).
    DataTable Daywise(List<string> chosen, bool countOnly)
    {
        DataTable dt = countOnly ? NewTable("Date", "No of Students") : NewTable("Date", "Roll No", "Student Name", "Hours");
        for (DateTime d = fromDate; d <= toDate; d = d.AddDays(1))
        {
            string date = d.ToString("dd/MM/yyyy");
            // Hour 0 falls in the first half, so it finds a full day or a morning holiday; hours,
            // the last hour, finds an evening one. The holiday row comes before that date's
            // students, who are still listed for the working half of a half day.
            if (holidays.ContainsKey(d) && cbldisholy.Checked)
                dt.Rows.Add(countOnly ? new object[] { date, Holiday(d, 0) ?? Holiday(d, hours) } : new object[] { date, string.Empty, Holiday(d, 0) ?? Holiday(d, hours), string.Empty });
            int marked = 0;
            foreach (DataRow st in students.Rows)
            {
                string list = string.Empty;
                for (int h = 1; h <= hours; h++)
                {
                    // A holiday hour gets the empty code instead of its mark; matching hours build
                    // a list such as "2(AB), 5(NE)" for hours 2 and 5.
                    string code = Holiday(d, h) == null ? Code(st, d, h) : string.Empty;
                    if (chosen.Contains(code))
                        list += (list == string.Empty ? string.Empty : ", ") + h + "(" + code + ")";
                }
                if (list == string.Empty)
                    continue;
                marked++;
                if (!countOnly)
                    dt.Rows.Add(date, Convert.ToString(st["roll_no"]), Convert.ToString(st["stud_name"]), list);
            }
            // Count mode adds a row only for dates with at least one matching student.
            if (countOnly && marked > 0)
                dt.Rows.Add(date, marked);
        }
        return dt;
    }

    // One row per date and hour with the students marked with a chosen code (or their number); with subjects, only their hours.
    DataTable Hourwise(List<string> chosen, bool countOnly, Dictionary<string, string> subjects)
    {
        DataTable dt = subjects == null ? NewTable("Date", "Hour", countOnly ? "No of Students" : "Roll No")
            : NewTable("Date", "Hour", "Subject", countOnly ? "No of Students" : "Roll No");
        for (DateTime d = fromDate; d <= toDate; d = d.AddDays(1))
        {
            for (int h = 1; h <= hours; h++)
            {
                // Date and hour come first; the rest of the row depends on holiday, subject filter
                // and mode.
                List<object> row = new List<object> { d.ToString("dd/MM/yyyy"), h };
                string holiday = Holiday(d, h), subjectNo, subject = string.Empty;
                if (holiday != null)
                {
                    if (cbldisholy.Checked)
                    {
                        // The empty subject cell keeps the holiday text in the same column as the
                        // roll list or count.
                        if (subjects != null)
                            row.Add(string.Empty);
                        row.Add(holiday);
                        dt.Rows.Add(row.ToArray());
                    }
                    continue;
                }
                if (subjects != null)
                {
                    // With a subject filter, an hour is left out unless its recorded subject is
                    // one of the chosen subjects; an hour with no marks has no subject and is left
                    // out too.
                    if (!hourSubject.TryGetValue(d.ToString("yyyyMMdd") + "|" + h, out subjectNo) || !subjects.TryGetValue(subjectNo, out subject))
                        continue;
                    row.Add(subject);
                }
                List<string> rolls = new List<string>();
                foreach (DataRow st in students.Rows)
                    if (chosen.Contains(Code(st, d, h)))
                        rolls.Add(Convert.ToString(st["roll_no"]));
                if (rolls.Count == 0)
                    continue;
                // Roll numbers are joined with ", ", e.g. "101, 105".
                row.Add(countOnly ? (object)rolls.Count : string.Join(", ", rolls.ToArray()));
                dt.Rows.Add(row.ToArray());
            }
        }
        return dt;
    }

    // One row per student with a chosen code: the code of every date and hour (or the number of hours of each chosen code).
    DataTable General(List<string> chosen, bool countOnly)
    {
        DataTable dt = NewTable("Roll No", "Student Name");
        // Count mode gets no date columns, because the loop condition stops at once when countOnly
        // is set.
        for (DateTime d = fromDate; d <= toDate && !countOnly; d = d.AddDays(1))
            for (int h = 1; h <= hours; h++)
                if (Holiday(d, h) == null || cbldisholy.Checked)
                    dt.Columns.Add(d.ToString("dd/MM/yyyy") + " - " + h);
        if (countOnly)
            foreach (string code in chosen)
                dt.Columns.Add(code);
        // Each row's values must line up with the columns: a holiday hour adds its text exactly
        // when its column exists (cbldisholy ticked, not count mode), and any other hour adds its
        // code.
        foreach (DataRow st in students.Rows)
        {
            List<object> row = new List<object> { Convert.ToString(st["roll_no"]), Convert.ToString(st["stud_name"]) };
            Dictionary<string, int> counts = new Dictionary<string, int>();
            for (DateTime d = fromDate; d <= toDate; d = d.AddDays(1))
            {
                for (int h = 1; h <= hours; h++)
                {
                    string holiday = Holiday(d, h);
                    if (holiday != null)
                    {
                        if (cbldisholy.Checked && !countOnly)
                            row.Add(holiday);
                        continue;
                    }
                    string code = Code(st, d, h);
                    if (chosen.Contains(code))
                        counts[code] = (counts.ContainsKey(code) ? counts[code] : 0) + 1;
                    if (!countOnly)
                        row.Add(code);
                }
            }
            // Students without any chosen code are left out in both modes.
            if (counts.Count == 0)
                continue;
            // Counts follow chosen's order, with zero where there are none; e.g. chosen AB, NE
            // with three AB hours gives 3, 0.
            if (countOnly)
                foreach (string code in chosen)
                    row.Add(counts.ContainsKey(code) ? counts[code] : 0);
            dt.Rows.Add(row.ToArray());
        }
        return dt;
    }
}
