using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

/// <summary>
/// The project's data access helper used by the pages: queries and statements on the database in
/// appSettings "DSN", the day key of day-order timetables, the SMS account and gateway, and the
/// Excel export of a grid.
/// </summary>
public class DAccess2
{
    string[] dayorderkeys = { "mon", "tue", "wed", "thu", "fri", "sat", "sun" };

    /// <summary>
    /// Builds a command on the given connection. type "sp" runs a stored procedure, anything else
    /// text. Each Hashtable entry becomes a parameter; a key without '@' gets one.
    /// </summary>
    private SqlCommand NewCommand(string sql, Hashtable parameters, string type, SqlConnection con)
    {
        SqlCommand cmd = new SqlCommand(sql, con);
        if (Convert.ToString(type).Trim().ToLower() == "sp")
        {
            cmd.CommandType = CommandType.StoredProcedure;
        }
        if (parameters != null)
        {
            foreach (DictionaryEntry entry in parameters)
            {
                string name = Convert.ToString(entry.Key);
                if (!name.StartsWith("@"))
                {
                    name = "@" + name;
                }
                cmd.Parameters.AddWithValue(name, entry.Value ?? DBNull.Value);
            }
        }
        return cmd;
    }

    /// <summary>
    /// Runs the query (or stored procedure when type is "sp") with the parameters and returns the
    /// filled DataSet, one table per result set.
    /// </summary>
    public DataSet select_method(string sql, Hashtable parameters, string type)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DSN"]))
        {
            SqlDataAdapter da = new SqlDataAdapter(NewCommand(sql, parameters, type, con));
            da.Fill(ds);
        }
        return ds;
    }

    /// <summary>
    /// Same as select_method without parameters.
    /// </summary>
    public DataSet select_method_wo_parameter(string sql, string type)
    {
        return select_method(sql, null, type);
    }

    /// <summary>
    /// Runs the statement (or stored procedure when type is "sp") with the parameters and returns
    /// the rows affected.
    /// </summary>
    public int insert_method(string sql, Hashtable parameters, string type)
    {
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DSN"]))
        {
            con.Open();
            return NewCommand(sql, parameters, type, con).ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Same as insert_method without parameters.
    /// </summary>
    public int update_method_wo_parameter(string sql, string type)
    {
        return insert_method(sql, null, type);
    }

    /// <summary>
    /// Returns the first column of the first row as text, or "" when there is no row or on any
    /// error, so a failure and an empty value look the same.
    /// </summary>
    public string GetFunction(string sql)
    {
        try
        {
            return new DravanoDataAccess.DravanoDirectAccess().selectScalarString(sql);
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Returns the day key a date has in a day-order timetable: the working days from the semester
    /// start date up to the day before date are counted, leaving out Sundays and the full-day
    /// holidays of that degree and semester; the day order is (count + starting day order - 1) mod
    /// no_of_days + 1, returned as the slot column prefix of that position ("mon" for 1 to "sun"
    /// for 7). A Sunday returns "Sun". Dates are month/day/year. A blank start date, day count or
    /// starting day order is read from seminfo and PeriodAttndSchedule (day order 1 when none).
    /// </summary>
    public string findday(string date, string degree_code, string semester, string batch_year, string semester_start_date, string no_of_days, string starting_dayorder)
    {
        DateTime curdate = Convert.ToDateTime(date).Date;
        if (curdate.DayOfWeek == DayOfWeek.Sunday)
        {
            return "Sun";
        }
        Hashtable hat = new Hashtable();
        hat.Add("degree_code", degree_code);
        hat.Add("semester", semester);
        hat.Add("batch_year", batch_year);
        if (Convert.ToString(semester_start_date).Trim() == "" || Convert.ToString(starting_dayorder).Trim() == "")
        {
            DataSet dsseminfo = select_method("select start_date,starting_dayorder from seminfo where degree_code=@degree_code and semester=@semester and batch_year=@batch_year", hat, "Text");
            if (dsseminfo.Tables[0].Rows.Count > 0)
            {
                if (Convert.ToString(semester_start_date).Trim() == "")
                {
                    semester_start_date = Convert.ToString(dsseminfo.Tables[0].Rows[0]["start_date"]);
                }
                if (Convert.ToString(starting_dayorder).Trim() == "")
                {
                    starting_dayorder = Convert.ToString(dsseminfo.Tables[0].Rows[0]["starting_dayorder"]);
                }
            }
        }
        int nodays = 0;
        int.TryParse(Convert.ToString(no_of_days).Trim(), out nodays);
        if (nodays <= 0)
        {
            DataSet dsperiod = select_method("select nodays from PeriodAttndSchedule where degree_code=@degree_code and semester=@semester", hat, "Text");
            if (dsperiod.Tables[0].Rows.Count > 0)
            {
                int.TryParse(Convert.ToString(dsperiod.Tables[0].Rows[0]["nodays"]).Trim(), out nodays);
            }
        }
        int startorder = 1;
        if (!int.TryParse(Convert.ToString(starting_dayorder).Trim(), out startorder) || startorder <= 0)
        {
            startorder = 1;
        }
        if (nodays <= 0)
        {
            return "";
        }
        DateTime startdate = Convert.ToDateTime(semester_start_date).Date;

        // Full-day holidays: halforfull not set (or 0/false). Half-day holidays still count.
        hat.Add("start_date", startdate);
        hat.Add("end_date", curdate);
        DataSet dsholiday = select_method("select holiday_date,halforfull from holidaystudents where degree_code=@degree_code and semester=@semester and holiday_date>=@start_date and holiday_date<@end_date", hat, "Text");
        HashSet<DateTime> holidays = new HashSet<DateTime>();
        foreach (DataRow dr in dsholiday.Tables[0].Rows)
        {
            string halforfull = Convert.ToString(dr["halforfull"]).Trim().ToLower();
            if (halforfull != "1" && halforfull != "true")
            {
                holidays.Add(Convert.ToDateTime(dr["holiday_date"]).Date);
            }
        }

        int count = 0;
        for (DateTime d = startdate; d < curdate; d = d.AddDays(1))
        {
            if (d.DayOfWeek != DayOfWeek.Sunday && !holidays.Contains(d))
            {
                count++;
            }
        }
        int dayorder = (count + startorder - 1) % nodays + 1;
        if (dayorder > dayorderkeys.Length)
        {
            return "";
        }
        return dayorderkeys[dayorder - 1];
    }

    /// <summary>
    /// Returns "senderid-password" of the SMS account whose user id is smsUserId (kept in
    /// Track_Value with the college's SMS_User_ID), or "" when there is none.
    /// </summary>
    public string GetUserapi(string smsUserId)
    {
        Hashtable hat = new Hashtable();
        hat.Add("sms_user_id", Convert.ToString(smsUserId));
        DataSet ds = select_method("select SMS_SenderID,SMS_Password from Track_Value where SMS_User_ID=@sms_user_id", hat, "Text");
        if (ds.Tables[0].Rows.Count > 0)
        {
            return Convert.ToString(ds.Tables[0].Rows[0]["SMS_SenderID"]) + "-" + Convert.ToString(ds.Tables[0].Rows[0]["SMS_Password"]);
        }
        return "";
    }

    /// <summary>
    /// Sends message to the comma-separated mobileNos through the SMS gateway in appSettings
    /// "SmsGatewayUrl" with the account's sender id and password, and records each number with the
    /// message id the gateway answers in smsdeliverytrackmaster. The last three arguments are
    /// passed as null by the callers and not used. Any failure is swallowed, so the caller goes on
    /// with the next message; rows already written stay.
    /// </summary>
    public void send_sms(string smsUserId, string collegecode, string usercode, string mobileNos, string message, string isstaff, string option1, string option2, string option3)
    {
        try
        {
            string senderid = string.Empty;
            string password = string.Empty;
            string[] spret = GetUserapi(smsUserId).Split('-');
            if (spret.GetUpperBound(0) == 1)
            {
                senderid = spret[0];
                password = spret[1];
            }
            string url = ConfigurationManager.AppSettings["SmsGatewayUrl"] + "?user=" + Uri.EscapeDataString(Convert.ToString(smsUserId)) + "&password=" + Uri.EscapeDataString(password) + "&sender=" + Uri.EscapeDataString(senderid) + "&mobile=" + Uri.EscapeDataString(Convert.ToString(mobileNos)) + "&message=" + Uri.EscapeDataString(Convert.ToString(message));
            string groupmessageid = string.Empty;
            WebRequest request = WebRequest.Create(url);
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                groupmessageid = reader.ReadToEnd().Trim();
            }
            // Like the page's smsreport, the row is stamped with the session user when the caller
            // passes no user code.
            if (Convert.ToString(usercode).Trim() == "" && HttpContext.Current != null && HttpContext.Current.Session != null)
            {
                usercode = Convert.ToString(HttpContext.Current.Session["UserCode"]);
            }
            int collegeno = 0;
            int senderno = 0;
            string[] mobilesplit = mobileNos.Split(',');
            for (int i = 0; i <= mobilesplit.GetUpperBound(0); i++)
            {
                Hashtable hat = new Hashtable();
                hat.Add("mobilenos", mobilesplit[i].Trim());
                hat.Add("groupmessageid", groupmessageid);
                hat.Add("message", Convert.ToString(message));
                hat.Add("college_code", int.TryParse(Convert.ToString(collegecode), out collegeno) ? (object)collegeno : DBNull.Value);
                hat.Add("isstaff", Convert.ToString(isstaff).Trim() == "1");
                hat.Add("date", DateTime.Today);
                hat.Add("sender_id", int.TryParse(Convert.ToString(usercode), out senderno) ? (object)senderno : DBNull.Value);
                insert_method("insert into smsdeliverytrackmaster (mobilenos,groupmessageid,message,college_code,isstaff,date,sender_id) values (@mobilenos,@groupmessageid,@message,@college_code,@isstaff,@date,@sender_id)", hat, "Text");
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// The grid's column header rows (th) and data rows (td) as HTML table rows; the print control shows the same.
    /// </summary>
    public static string SpreadRows(FarPoint.Web.Spread.FpSpread spread)
    {
        StringBuilder html = new StringBuilder();
        int colcount = spread.Sheets[0].ColumnCount;
        for (int r = 0; r < spread.Sheets[0].ColumnHeader.RowCount; r++)
        {
            html.Append("<tr>");
            for (int c = 0; c < colcount; c++)
            {
                html.Append("<th>" + HttpUtility.HtmlEncode(Convert.ToString(spread.Sheets[0].ColumnHeader.Cells[r, c].Text)) + "</th>");
            }
            html.Append("</tr>");
        }
        for (int r = 0; r < spread.Sheets[0].RowCount; r++)
        {
            html.Append("<tr>");
            for (int c = 0; c < colcount; c++)
            {
                html.Append("<td>" + HttpUtility.HtmlEncode(Convert.ToString(spread.Sheets[0].Cells[r, c].Text)) + "</td>");
            }
            html.Append("</tr>");
        }
        return html.ToString();
    }

    /// <summary>
    /// Sends the grid's column header texts and cell texts to the browser as an Excel file named
    /// reportName.xls (an HTML table served as application/vnd.ms-excel), and ends the response.
    /// </summary>
    public void printexcelreport(FarPoint.Web.Spread.FpSpread spread, string reportName)
    {
        StringBuilder html = new StringBuilder();
        html.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body><table border=\"1\">");
        html.Append(SpreadRows(spread));
        html.Append("</table></body></html>");

        HttpResponse response = HttpContext.Current.Response;
        response.Clear();
        response.ContentType = "application/vnd.ms-excel";
        response.Charset = "utf-8";
        response.AddHeader("Content-Disposition", "attachment; filename=\"" + reportName.Trim() + ".xls\"");
        response.Write(html.ToString());
        // Mono does not always stop the page at End(): what the page renders after it is suppressed.
        response.Flush();
        response.SuppressContent = true;
        response.End();
    }
}
