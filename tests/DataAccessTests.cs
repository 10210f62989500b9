/*
 * End-to-end tests of the alternate schedule page, run against the shared running site and
 * database. Go performs the common steps: it logs in, picks the batch, degree, branch and semester
 * lists, and loads the grid for a date range. Each test then alters the grid, reads it or exports
 * it. Results are checked in the rendered table, in the HTTP response, in the files the stack
 * writes under StateDir, and by querying the database directly.
 */
using System.Text.Json;
using Xunit;

// Through the alternate schedule page: SMS and mail notices of a saved alteration (DAccess2.send_sms, the SMS
// gateway and mail stand-ins), day orders after a holiday (DAccess2.findday) and the Excel export (printexcelreport).
// Data: tests/data/alter.sql (class 610, weekday timetable) and tests/data/dataaccess.sql (SMS setting, accounts,
// day-order class 612).
[Collection("stack")]
public class DataAccessTests(StackFixture fx)
{
    /// <summary>
    /// Each list choice is posted back before the next one is set. Because Load rebuilds fields
    /// from each response, every Set applies to the page returned by the previous postback.
    /// </summary>
    async Task<Browser> Go(string branch, string from, string to)
    {
        var b = new Browser(fx.BaseUrl);
        await b.Login("admin", "admin");
        await b.Get("ScheduleMOD/TT_AlterSchedule.aspx");
        b.Set("ddlbatch", "2025"); await b.PostBack("ddlbatch");
        b.Set("ddldegree", "61"); await b.PostBack("ddldegree");
        b.Set("ddlbranch", branch); await b.PostBack("ddlbranch");
        b.Set("ddlduration", "3"); await b.PostBack("ddlduration");
        b.Set("txtFromDate", from); b.Set("txtToDate", to); b.Set("txtnoofalter", "1");
        await b.Click("btnGo");
        return b;
    }

    /// <summary>
    /// Only rows that contain td cells are counted, so header rows made of th cells are skipped.
    /// Row and column are both zero-based.
    /// </summary>
    static string Cell(Browser b, int row, int col) =>
        b.Doc.QuerySelectorAll("table#SpdInfo tr").Where(tr => tr.QuerySelector("td") != null)
            .ElementAt(row).QuerySelectorAll("td").ElementAt(col).TextContent.Trim();

    [Fact]
    public async Task SavingAnAlterationTextsAndMailsTheRegularAndTheSubstituteStaff()
    {
        var b = await Go("610", "05/04/2027", "05/04/2027");
        // Posts a cell click on the first row and first column of the grid, the way the grid's own
        // script would.
        await b.PostBack("SpdInfo", "CellClick,0,0");                               // Monday hour 1: DS/ST61 (Arun)
        var link = b.Doc.QuerySelectorAll("a").First(a => a.TextContent.Trim() == "Operating Systems").GetAttribute("href");
        // The tree has no name attribute of its own. Setting one lets the postback lookup resolve
        // it under the plain name.
        b.Doc.QuerySelector("#subjtree").SetAttribute("name", "subjtree");
        // The regex takes the second argument of the link's __doPostBack call and sends it as the
        // event argument, selecting that subject node.
        await b.PostBack("subjtree", System.Text.RegularExpressions.Regex.Match(link, @"__doPostBack\('subjtree','(.*)'\)").Groups[1].Value);
        await b.Click("btnOk");                                                     // to OS/ST62 (Bala)
        await b.Click("btnsave");

        // Each line of sms.jsonl is one JSON object. Filtering on the alteration date keeps
        // messages left by other tests out of the result.
        var sms = File.ReadAllLines(Path.Combine(fx.StateDir, "sms.jsonl")).Select(l => JsonSerializer.Deserialize<Dictionary<string, string>>(l))
            .Where(m => m["text"].Contains("05/04/2027")).ToList();
        // Order matters: the regular staff member is texted first, then the substitute.
        Assert.Equal(["9000061001", "9000061002"], sms.Select(m => m["number"]));
        Assert.All(sms, m => Assert.Equal("college13", m["account"]));
        Assert.Equal("Mr Arun your schedule on 05/04/2027 period-1 Batch Year 2025-B.E-CSE-Sem 3  Sec-A Subject-CS301 has been altered to staff name-Bala subject code-CS302", sms[0]["text"]);
        Assert.StartsWith("Mr Bala your schedule Alterde on 05/04/2027 period-1", sms[1]["text"]);
        foreach (var m in sms)
            Assert.Equal(1, fx.Query($"select 1 from smsdeliverytrackmaster where mobilenos='{m["number"]}' and groupmessageid='{m["id"]}' and college_code=13").Rows.Count);

        // Each mail is a separate file in the mail/new directory. The files are read as raw text
        // so that the headers can be checked.
        var mails = Directory.GetFiles(Path.Combine(fx.StateDir, "mail", "new")).Select(File.ReadAllText).Where(t => t.Contains("05/04/2027")).ToList();
        Assert.Equal(2, mails.Count);
        Assert.Contains(mails, t => t.Contains("To: arun@example.org") && t.Contains("From: notices@modelcollege.example") && t.Contains("altered to staff name-Bala"));
        Assert.Contains(mails, t => t.Contains("To: bala@example.org") && t.Contains("altered from staff name-Arun"));
    }

    [Fact]
    public async Task DayOrderClassSkipsTheHolidayAndSundayWhenCountingDayOrders()
    {
        // The range starts on a holiday and includes a Sunday. Neither is given a day order, so
        // the next working day takes the following order.
        var b = await Go("612", "02/03/2027", "08/03/2027");
        Assert.Equal("Pongal Holiday", Cell(b, 0, 0));                              // Tue 02/03
        Assert.Equal("Operating Systems-ST62-S;", Cell(b, 0, 2));                   // Wed 03/03: day order 2, not 3
        Assert.Equal("Data Structures-ST61-S;", Cell(b, 1, 6));                     // Fri 05/03: day order 1
        Assert.Equal("Networks-ST63-S;", Cell(b, 0, 12));                           // Mon 08/03: day order 3
    }

    [Fact]
    public async Task ExportExcelDownloadsTheGridAsAnXlsFileNamedAfterTheReport()
    {
        var b = await Go("610", "01/03/2027", "01/03/2027");
        b.Set("txtexcelname", "march alterations");
        await b.Click("btnxl");
        Assert.Equal("application/vnd.ms-excel", b.LastResponse.Content.Headers.ContentType.MediaType);
        Assert.Equal("march alterations.xls", b.LastResponse.Content.Headers.ContentDisposition.FileName);
        var file = await b.LastResponse.Content.ReadAsStringAsync();
        // The export contains only the grid's markup: its header cells and lab cell appear, but
        // the page's view state does not.
        Assert.Contains("<th>Schedule List</th><th>Alternate Schedule 1</th>", file);
        Assert.Contains("<td>DS Lab-ST61-L;</td>", file);
        Assert.DoesNotContain("__VIEWSTATE", file);
    }
}
