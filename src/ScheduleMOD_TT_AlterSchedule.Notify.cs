/*
 * Sends the SMS and email notices about a changed timetable period, then provides a helper that
 * records SMS delivery rows. sendsms parses the substitute entries passed in alterperiod and the
 * regular entries read from Semester_Schedule into comma-joined lists of subject codes, staff
 * codes and staff names, sharing a code-to-name dictionary. It texts the regular staff, then the
 * substitutes, through the college's configured SMS account, and then emails the same two groups
 * over SMTP. The SMS and email stages sit in nested try blocks, so an error in the SMS stage skips
 * all email, while an email error only stops the remaining mail. smsreport calls a URL and writes
 * one delivery-tracking row per mobile number with the reply stored as the group message id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.SqlClient;
using System.Net;
using System.Web.Security;
using System.Drawing.Imaging;
using System.Net.Mail;
using System.Security.Cryptography;

public partial class ScheduleMOD_TT_AlterSchedule : System.Web.UI.Page
{
    /// <summary>
    /// Makes a value safe to place inside a single-quoted SQL literal by doubling each quote, so
    /// "it's" becomes "it''s"; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return (value ?? "").Replace("'", "''");
    }

    /// <summary>
    /// Wraps a column name in square brackets and doubles any closing bracket inside it, so "a]b"
    /// becomes "[a]]b]"; null gives "[]".
    /// </summary>
    private static string QuoteIdentifier(string name)
    {
        return "[" + (name ?? "").Replace("]", "]]") + "]";
    }

    /// <summary>
    /// The day argument is both the schedule column to read and the source of the period number,
    /// and date must hold three slash-separated parts, or the later indexing throws into the outer
    /// catch and nothing is sent.
    /// </summary>
    public void sendsms(string day, string batch, string degree, string sem, string sec, string date, string alterperiod)
    {
        try
        {
            // Shared by both the SMS and email stages: a staff code is only messaged if its name
            // was stored here, and the first name stored for a code is kept when the code repeats.
            Dictionary<string, string> hsstaffname = new Dictionary<string, string>();
            string hstaffcode = "";
            string Msubject = "";
            string tstaffname = string.Empty;
            string TA_staff = "";
            string TA_sub = "";
            string stname = string.Empty;
            string ts = string.Empty;
            string hs = string.Empty;
            // A blank section or "-1" means no section filter: ts stays empty, so the schedule
            // query matches all sections, and hs stays empty, so messages carry no section label.
            if (sec.Trim() != "" && sec != null && sec != "-1")
            {
                ts = "and sections='" + EscapeSql(sec) + "'";
                hs = " Sec-" + sec;
            }


            // A blank or "0" SMS user id means no SMS account, which skips the whole SMS stage and
            // also the building of the staff lists, leaving the email stage with nothing to send.
            string api = dacess.GetFunction("select SMS_User_ID from Track_Value where college_code = '" + Session["collegecode"].ToString() + "'");
            if (api.Trim() != "" && api.Trim() != "0" && api != null)
            {
                string apival = dacess.GetUserapi(api);
                string[] spret = apival.Split('-');
                // The account string must split into exactly two dash-separated parts to replace
                // SenderID and Password; otherwise those fields keep whatever values they already
                // held.
                if (spret.GetUpperBound(0) == 1)
                {
                    SenderID = spret[0].ToString();
                    Password = spret[1].ToString();
                    Session["api"] = api;
                    Session["senderid"] = SenderID;
                }

                if (SenderID.Trim() != "" && Password.Trim() != "")
                {
                    if (alterperiod.Trim() != "")
                    {
                        // Each ';'-separated entry is dash-separated: subject number first, then
                        // staff codes. The inner loop stops before the last field, so "S1-T1-T2-X"
                        // yields subject S1 and staff T1 and T2, and X is not read.
                        string[] altstaffsubjectsplit = alterperiod.Split(';');
                        for (int j = 0; j <= altstaffsubjectsplit.GetUpperBound(0); j++)
                        {
                            string[] splitstaffcode = altstaffsubjectsplit[j].Split('-');

                            // Entries without any dash carry no staff and are skipped.
                            if (splitstaffcode.GetUpperBound(0) > 0)
                            {
                                string altsubjectcode = dacess.GetFunction("Select Subject_code from subject where subject_no='" + EscapeSql(splitstaffcode[0].ToString()) + "'");
                                if (TA_sub == "")
                                {
                                    TA_sub = altsubjectcode;
                                }
                                else
                                {
                                    TA_sub = TA_sub + ',' + altsubjectcode;
                                }
                                for (int s = 1; s < splitstaffcode.GetUpperBound(0); s++)
                                {
                                    string altstaffcode = splitstaffcode[s];
                                    string altstaffname = dacess.GetFunction("Select staff_name from staffmaster where staff_code='" + EscapeSql(altstaffcode) + "'");

                                    if (!hsstaffname.ContainsKey(altstaffcode))
                                    {
                                        hsstaffname.Add(altstaffcode, altstaffname);
                                    }

                                    // Unlike the dictionary, TA_staff keeps repeated codes, so a
                                    // substitute listed twice is messaged twice.
                                    if (TA_staff == "")
                                    {
                                        TA_staff = altstaffcode;
                                        stname = altstaffname;
                                    }
                                    else
                                    {
                                        TA_staff = TA_staff + ',' + altstaffcode;
                                        stname = stname + ',' + altstaffname;
                                    }
                                }
                            }
                        }
                    }

                    // The column name comes from the caller and cannot be escaped like a value, so
                    // it is bracket-quoted instead. Rows are sorted by FromDate descending, so "top
                    // 1" picks the schedule in force: the latest one starting on or before the date.
                    string regularslot = dacess.GetFunction("select top 1 " + QuoteIdentifier(day) + " from Semester_Schedule where batch_year='" + EscapeSql(batch) + "' and degree_code = '" + EscapeSql(degree) + "' and semester = '" + EscapeSql(sem) + "' and FromDate<='" + EscapeSql(date) + "' " + ts + " order by FromDate desc");
                    // The regular slot uses the same entry format as alterperiod; a blank or "0"
                    // cell leaves the regular lists empty.
                    if (regularslot.Trim() != "" && regularslot != "0" && regularslot != null)
                    {
                        string[] staffsubjectsplit = regularslot.Split(';');
                        for (int j = 0; j <= staffsubjectsplit.GetUpperBound(0); j++)
                        {
                            string[] splitstaffcode = staffsubjectsplit[j].Split('-');

                            if (splitstaffcode.GetUpperBound(0) > 0)
                            {
                                string subjectcode = dacess.GetFunction("Select Subject_code from subject where subject_no='" + EscapeSql(splitstaffcode[0].ToString()) + "'");
                                if (Msubject == "")
                                {
                                    Msubject = subjectcode;
                                }
                                else
                                {
                                    Msubject = Msubject + ',' + subjectcode;
                                }
                                for (int s = 1; s < splitstaffcode.GetUpperBound(0); s++)
                                {
                                    string staffcodebat = splitstaffcode[s].ToString();
                                    string stafname = dacess.GetFunction("Select staff_name from staffmaster where staff_code='" + EscapeSql(splitstaffcode[s].ToString()) + "'");

                                    if (!hsstaffname.ContainsKey(staffcodebat))
                                    {
                                        hsstaffname.Add(staffcodebat, stafname);
                                    }

                                    if (hstaffcode == "")
                                    {
                                        hstaffcode = staffcodebat;
                                        tstaffname = stafname;
                                    }
                                    else
                                    {
                                        hstaffcode = hstaffcode + ',' + staffcodebat;
                                        tstaffname = tstaffname + ',' + stafname;
                                    }
                                }
                            }
                        }
                    }



                    // The period number is the fourth character of the column name, so a column
                    // named "Mon4" gives '4'; a shorter name throws.
                    char period = day[3];
                    // Replaces the degree code with a course name and department acronym for the
                    // message text; the email stage reuses this value, which it only gets when the
                    // SMS stage reached this line.
                    degree = dacess.GetFunction("select c.Course_Name+'-'+de.dept_acronym as degree from Degree d,course c,Department de where d.Dept_Code=de.Dept_Code and d.Course_Id=c.Course_Id and d.college_code=c.college_code and c.college_code=de.college_code and d.Degree_Code='" + EscapeSql(degree) + "'");
                    string[] split = date.Split('/');
                    // Swaps the first two date fields, so a/b/c is shown as b/a/c.
                    string dtstr = split[1] + '/' + split[0] + '/' + split[2];
                    // The regular staff are notified before the substitutes, with the totals built above:
                    // Msubject, stname and TA_sub for the regular staff, TA_sub and tstaffname for the
                    // substitutes. An empty hstaffcode still gives one empty code, and that code fails the
                    // lookup check below.
                    string[] staffcodes = hstaffcode.Split(',');

                    for (int i = 0; i <= staffcodes.GetUpperBound(0); i++)
                    {
                        string staffcode = staffcodes[i].ToString();

                        // A code gets an SMS only when a mobile number exists, is not "0", and its
                        // name was collected above.
                        string mobileno = GetFunction("select per_mobileno from staff_appl_master a,staffmaster m where m.appl_no = a.appl_no and m.college_code = a.college_code and m.staff_code = '" + EscapeSql(staffcode) + "'");

                        if (mobileno != null && mobileno.Trim() != "0" && mobileno.Trim() != "" && hsstaffname.ContainsKey(staffcode))
                        {
                            string staffname = hsstaffname[staffcode];
                            string sex = dacess.GetFunction("select sa.sex from staffmaster sm,staff_appl_master sa where sa.appl_no=sm.appl_no and sm.staff_code='" + EscapeSql(staffcode) + "'");
                            // Only "male" and "female" map to a title; any other stored value,
                            // including blank, is used as the prefix unchanged.
                            if (sex.Trim().ToLower() == "male")
                            {
                                sex = "Mr ";
                            }
                            else if (sex.Trim().ToLower() == "female")
                            {
                                sex = "Mrs/Ms ";
                            }

                            string strmsg = sex + staffname + " your schedule on " + dtstr + " period-" + period + " Batch Year " + batch + "-" + degree + "-Sem " + sem + " " + hs + " Subject-" + Msubject + " has been altered to staff name-" + stname + " subject code-" + TA_sub;

                            DataAccess.send_sms(api, Session["collegecode"].ToString(), usercode, mobileno, strmsg, "1", null, null, null);
                        }
                    }

                    // Substitutes get the reverse message: their subject codes and the names of
                    // the regular staff they replace.
                    string[] altstaffcodes = TA_staff.Split(',');

                    for (int i = 0; i <= altstaffcodes.GetUpperBound(0); i++)
                    {
                        string staffcode = altstaffcodes[i].ToString();

                        string mobileno = GetFunction("select per_mobileno from staff_appl_master a,staffmaster m where m.appl_no = a.appl_no and m.college_code = a.college_code and m.staff_code = '" + EscapeSql(staffcode) + "'");

                        if (mobileno != null && mobileno.Trim() != "0" && mobileno.Trim() != "" && hsstaffname.ContainsKey(staffcode))
                        {
                            string staffname = hsstaffname[staffcode];
                            string sex = dacess.GetFunction("select sa.sex from staffmaster sm,staff_appl_master sa where sa.appl_no=sm.appl_no and sm.staff_code='" + EscapeSql(staffcode) + "'");
                            if (sex.Trim().ToLower() == "male")
                            {
                                sex = "Mr ";
                            }
                            else if (sex.Trim().ToLower() == "female")
                            {
                                sex = "Mrs/Ms ";
                            }

                            string strmsg = sex + staffname + " your schedule Alterde on " + dtstr + " period-" + period + " Batch Year " + batch + "-" + degree + "-Sem " + sem + " " + hs + " Subject-" + TA_sub + " altered from staff name-" + tstaffname;

                            DataAccess.send_sms(api, Session["collegecode"].ToString(), usercode, mobileno, strmsg, "1", null, null, null);
                        }
                    }
                }
            }

            // Email runs whether or not SMS was sent, using the staff lists built above; if the
            // SMS stage never ran they are empty and no mail matches.
            try
            {
                // The college code is placed unquoted, so the column is compared as a number.
                string massemail1 = "select massemail,masspwd from collinfo where college_code = " + Session["collegecode"].ToString() + " ";
                string SenderID1 = "";
                string Password1 = "";
                string stmail = "";
                string ssubject = "";
                string strmsg1 = string.Empty;
                DataSet ds1 = dacess.select_method(massemail1, QueryParams, "Text");
                // With no collinfo row the sender stays empty, so MailAddress throws on the first
                // mail and the catch below ends all emailing.
                if (ds1.Tables[0].Rows.Count > 0)
                {
                    SenderID1 = Convert.ToString(ds1.Tables[0].Rows[0]["massemail"]);
                    Password1 = Convert.ToString(ds1.Tables[0].Rows[0]["masspwd"]);
                }

                char period = day[3];
                string[] split = date.Split('/');
                string dtstr = split[1] + '/' + split[0] + '/' + split[2];
                string[] staffcodes = hstaffcode.Split(',');

                for (int i = 0; i <= staffcodes.GetUpperBound(0); i++)
                {
                    string staffcode = staffcodes[i].ToString();

                    stmail = dacess.GetFunction("select email from staff_appl_master sa,staffmaster sm where sm.staff_code='" + EscapeSql(staffcode) + "' and sm.appl_no=sa.appl_no");

                    if (stmail != null && stmail.Trim() != "0" && stmail.Trim() != "" && hsstaffname.ContainsKey(staffcode))
                    {
                        string staffname = hsstaffname[staffcode];
                        string sex = dacess.GetFunction("select sa.sex from staffmaster sm,staff_appl_master sa where sa.appl_no=sm.appl_no and sm.staff_code='" + EscapeSql(staffcode) + "'");
                        if (sex.Trim().ToLower() == "male")
                        {
                            sex = "Mr ";
                        }
                        else if (sex.Trim().ToLower() == "female")
                        {
                            sex = "Mrs/Ms ";
                        }
                        // Same wording as the regular staff SMS, but without the salutation, which
                        // the body adds separately.
                        strmsg1 = " your schedule on " + dtstr + " period-" + period + " Batch Year " + batch + "-" + degree + "-Sem " + sem + " " + hs + " Subject-" + Msubject + " has been altered to staff name-" + stname + " subject code-" + TA_sub;

                        // A new client is built per message on port 587 with SSL, using the host
                        // named by the SmtpHost app setting and the college's mass-mail
                        // credentials.
                        SmtpClient SMTPServer = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpHost"], 587);
                        MailMessage mailMsg = new MailMessage();

                        MailAddress mfrom = new MailAddress(SenderID1);
                        mailMsg.From = mfrom;
                        mailMsg.To.Add(stmail);
                        mailMsg.Subject = "Report";

                        mailMsg.IsBodyHtml = true;
                        mailMsg.Body = sex + " " + staffname;
                        // ssubject is never assigned, so this adds nothing to the body.
                        mailMsg.Body = mailMsg.Body + ssubject;
                        mailMsg.Body = mailMsg.Body + strmsg1;
                        mailMsg.Body = mailMsg.Body + "<br><br>Thank You...";
                        SMTPServer.EnableSsl = true;

                        NetworkCredential NetworkCred = new NetworkCredential(SenderID1, Password1);
                        SMTPServer.UseDefaultCredentials = false;
                        SMTPServer.Credentials = NetworkCred;
                        SMTPServer.Send(mailMsg);
                        // The message and client are disposed only after a successful send; a
                        // failed send jumps straight to the catch.
                        mailMsg.Dispose();
                        SMTPServer.Dispose();
                    }
                }


                // Substitute emails mirror the substitute SMS text and are sent after all the
                // regular staff emails.
                string[] altstaffcodes = TA_staff.Split(',');

                for (int i = 0; i <= altstaffcodes.GetUpperBound(0); i++)
                {
                    string staffcode = altstaffcodes[i].ToString();

                    stmail = dacess.GetFunction("select email from staff_appl_master sa,staffmaster sm where sm.staff_code='" + EscapeSql(staffcode) + "' and sm.appl_no=sa.appl_no");

                    if (stmail != null && stmail.Trim() != "0" && stmail.Trim() != "" && hsstaffname.ContainsKey(staffcode))
                    {
                        string staffname = hsstaffname[staffcode];
                        string sex = dacess.GetFunction("select sa.sex from staffmaster sm,staff_appl_master sa where sa.appl_no=sm.appl_no and sm.staff_code='" + EscapeSql(staffcode) + "'");
                        if (sex.Trim().ToLower() == "male")
                        {
                            sex = "Mr ";
                        }
                        else if (sex.Trim().ToLower() == "female")
                        {
                            sex = "Mrs/Ms ";
                        }
                        strmsg1 = " your schedule Alterde on " + dtstr + " period-" + period + " Batch Year " + batch + "-" + degree + "-Sem " + sem + " " + hs + " Subject-" + TA_sub + " altered from staff name-" + tstaffname;

                        SmtpClient SMTPServer = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpHost"], 587);
                        MailMessage mailMsg = new MailMessage();

                        MailAddress mfrom = new MailAddress(SenderID1);
                        mailMsg.From = mfrom;
                        mailMsg.To.Add(stmail);
                        mailMsg.Subject = "Report";

                        mailMsg.IsBodyHtml = true;
                        mailMsg.Body = sex + " " + staffname;
                        mailMsg.Body = mailMsg.Body + ssubject;
                        mailMsg.Body = mailMsg.Body + strmsg1;
                        mailMsg.Body = mailMsg.Body + "<br><br>Thank You...";
                        SMTPServer.EnableSsl = true;

                        NetworkCredential NetworkCred = new NetworkCredential(SenderID1, Password1);
                        SMTPServer.UseDefaultCredentials = false;
                        SMTPServer.Credentials = NetworkCred;
                        SMTPServer.Send(mailMsg);
                        mailMsg.Dispose();
                        SMTPServer.Dispose();
                    }
                }
            }
            catch
            {
            }
          
        }
        catch
        {
        }
    }

    /// <summary>
    /// Calls the given URL once and treats the trimmed response body as the group message id, then
    /// records one row per comma-separated number in mobilenos; any failure is swallowed, so rows
    /// already inserted remain.
    /// </summary>
    public void smsreport(string url, string mobilenos, string strmsg)
    {
        try
        {
            // Stored as text in month/day/year order, taken from the server clock.
            string date = DateTime.Now.ToString("MM/dd/yyyy");
            System.Net.WebRequest request = System.Net.WebRequest.Create(url);
            System.Net.WebResponse response = request.GetResponse();
            System.IO.Stream resStream = response.GetResponseStream();
            System.IO.StreamReader reader = new System.IO.StreamReader(resStream);

            string groupMessageId = reader.ReadToEnd();
            reader.Close();
            response.Close();
            string finalGroupMessageId = groupMessageId.Trim();

            string insertquery = string.Empty;

            string[] mobileSplit = mobilenos.Split(',');
            for (int i = 0; i <= mobileSplit.GetUpperBound(0); i++)
            {
                // Each row is marked isstaff '1' and attributed to the session's UserCode as
                // sender_id; both session values must be set or the call throws into the catch.
                insertquery = "insert into smsdeliverytrackmaster (mobilenos,groupmessageid,message,college_code,isstaff,date,sender_id)values( '" + EscapeSql(mobileSplit[i]) + "','" + EscapeSql(finalGroupMessageId) + "','" + EscapeSql(strmsg) + "','" + Session["collegecode"].ToString() + "','1','" + date + "','" + Session["UserCode"].ToString() + "')";
                dacess.insert_method(insertquery, QueryParams, "Text");
            }

        }
        catch
        {

        }
    }
}
