/*
 * Drives the absentee report page end to end, reading the report only through what the page
 * renders. Each test inserts its marks, then calls Open, which logs in and posts each class list
 * back before setting the next, and sets the dates, format and ticked criteria. The test then
 * ticks report options, presses Go, and compares whole grid rows flattened by Rows, or label
 * texts. StackFixture supplies the site address and runs SQL. The "stack" collection keeps xUnit
 * from running these tests in parallel with the others that share it.
 */
using Xunit;

// The absentee report AttendanceMOD/AbsenteeRt.aspx driven as a user does, on the class of tests/data/report.sql
// (batch 2019, degree 701, sem 5, sec A: R7010 Anu, R7011 Bala, R7012 Chitra; 4 hours a day) and marks each test inserts
// on dates of its own. Mark values are positions in the criteria list: 1 P, 2 A (shown AB), 3 OD.
[Collection("stack")]
public class AbsenteeReportTests(StackFixture fx)
{
    // Inserts marks given as "roll date hour subject mark".
    void Marks(params string[] marks) => fx.Exec("insert into attendance_mark (roll_no, att_date, hour_no, subject_no, mark) values "
        + string.Join(", ", marks.Select(m => m.Split(' ')).Select(p => $"('{p[0]}', '{p[1]}', {p[2]}, {p[3]}, {p[4]})")) + ";");

    // Logs in, opens the report and chooses the class, the dates, the format and the criteria codes.
    async Task<Browser> Open(string from, string to, string format, params int[] codes)
    {
        var b = new Browser(fx.BaseUrl);
        await b.Login("admin", "admin");
        await b.Get("AttendanceMOD/AbsenteeRt.aspx");
        b.Set("ddlbatch", "2019");
        await b.PostBack("ddlbatch");
        b.Set("ddldegree", "70");
        await b.PostBack("ddldegree");
        b.Set("ddlbranch", "701");
        await b.PostBack("ddlbranch");
        b.Set("ddlduration", "5");
        b.Set("ddlsec", "A");
        b.Set("txtFromDate", from);
        b.Set("txtToDate", to);
        b.Set("ddlformat", format);
        // Codes are 1-based mark values and list items are 0-based, so code 2 (A) ticks item 1 and
        // codes 2, 3 tick items 1 and 2.
        foreach (var code in codes) Tick(b, "ddlreport", code - 1);
        return b;
    }

    // Ticks an item of a check box list as a browser does: its field carries the item's value.
    static void Tick(Browser b, string list, int item) =>
        b.Set($"{list}${item}", b.Doc.QuerySelector($"[name$='{list}${item}']").GetAttribute("value"));

    // The data rows of a grid, each its cell texts joined by '|'.
    static string[] Rows(Browser b, string grid) => b.Doc.QuerySelectorAll($"table[id$='{grid}'] tr").Skip(1)
        .Select(tr => string.Join("|", tr.Children.Select(td => td.TextContent.Trim()))).ToArray();

    [Fact]
    public async Task DaywiseListsEachStudentsHoursWithTheChosenCodesOfTheClassOnly()
    {
        // R7013 and R7014 are outside the class, R7011 is only OD (3), and hour 4 of the 15th for
        // R7012 is absent. So only Anu's hours 1 and 3 on the 14th and Chitra's hour 4 on the 15th
        // are expected.
        Marks("R7010 2030-01-14 1 7011 2", "R7010 2030-01-14 3 7012 2", "R7011 2030-01-14 2 7011 3", "R7014 2030-01-14 1 7011 2",
            "R7013 2030-01-14 1 7011 2", "R7012 2030-01-15 4 7012 2", "R7011 2030-01-15 4 7012 3");
        var b = await Open("14/01/2030", "15/01/2030", "Absentees", 2);
        Tick(b, "optradio", 0);
        await b.Click("btnGo");
        Assert.Equal(["14/01/2030|R7010|Anu|1(AB), 3(AB)", "15/01/2030|R7012|Chitra|4(AB)"], Rows(b, "GridView1"));
        Assert.Equal("A", b.Doc.QuerySelector("[name$=TextBox1]").GetAttribute("value"));
    }

    [Fact]
    public async Task HourwiseListsTheStudentsOfEachDateAndHour()
    {
        Marks("R7010 2030-01-21 1 7011 2", "R7011 2030-01-21 1 7011 3", "R7012 2030-01-21 1 7011 2", "R7011 2030-01-21 2 7011 1");
        var b = await Open("21/01/2030", "21/01/2030", "Absentees", 2, 3);
        Tick(b, "optradio", 1);
        await b.Click("btnGo");
        // Hour 1 has R7010 A, R7011 OD and R7012 A, all chosen codes, so it lists all three; hour
        // 2 holds only a P and gives no row.
        Assert.Equal(["21/01/2030|1|R7010, R7011, R7012"], Rows(b, "GridView3"));
    }

    [Fact]
    public async Task CountGivesTheNumberOfStudentsPerDateAndPerHour()
    {
        Marks("R7010 2030-01-22 1 7011 2", "R7010 2030-01-22 2 7011 2", "R7011 2030-01-22 2 7011 2", "R7012 2030-01-23 3 7011 2");
        var b = await Open("22/01/2030", "23/01/2030", "Absentees", 2);
        Tick(b, "optradio", 0);
        Tick(b, "optradio", 1);
        b.Set("rdiobtndetailornot", "Count");
        await b.Click("btnGo");
        Assert.Equal(["22/01/2030|2", "23/01/2030|1"], Rows(b, "GridView1"));
        // On the 22nd, R7010 is absent twice but counts once, giving 2 students. Per hour, hour 1
        // has 1 student and hour 2 has 2, and the 22nd's second row carries only hour and count.
        Assert.Equal(["22/01/2030|1|1", "2|2", "23/01/2030|3|1"], Rows(b, "GridView3"));
    }

    [Fact]
    public async Task GeneralShowsEveryHoursCodeOfStudentsWithAChosenCodeOrTheirCounts()
    {
        Marks("R7010 2030-01-24 1 7011 2", "R7010 2030-01-24 2 7011 1", "R7010 2030-01-24 3 7011 2", "R7011 2030-01-24 1 7011 1");
        var b = await Open("24/01/2030", "24/01/2030", "General", 2);
        await b.Click("btnGo");
        // R7011 has no A and is left out. Anu's hour 4 has no mark and shows an empty cell, and
        // the count mode gives her 2 absent hours.
        Assert.Equal(["R7010|Anu|AB|P|AB|"], Rows(b, "GridView2"));
        Assert.StartsWith("Note: AB-Absent", b.Text("lblnote"));
        b.Set("rdiobtndetailornot", "Count");
        await b.Click("btnGo");
        Assert.Equal(["R7010|Anu|2"], Rows(b, "GridView2"));
    }

    [Fact]
    public async Task HourwiseAbsenteesKeepsTheHoursOfTheTickedSubjectsWithTheirName()
    {
        Marks("R7010 2030-01-28 1 7011 2", "R7010 2030-01-28 2 7012 2", "R7011 2030-01-28 3 7011 2");
        var b = await Open("28/01/2030", "28/01/2030", "Hourwise Absentees", 2);
        await b.Click("btnGo");
        Assert.Equal("Please Select The Subject", b.Text("norecordlbl"));
        Tick(b, "ddlsubject", 0);
        await b.Click("btnGo");
        // Ticking item 0 keeps only Optics hours, so R7010's hour 2 on subject 7012 drops out.
        Assert.Equal(["28/01/2030|1|Optics|R7010", "3|Optics|R7011"], Rows(b, "GridView3"));
    }

    [Fact]
    public async Task DisplayHolidayShowsHolidaysAndAHalfDayKeepsItsOtherHalf()
    {
        Marks("R7010 2030-01-10 3 7011 2");
        var b = await Open("9/01/2030", "10/01/2030", "Absentees", 2);
        Tick(b, "optradio", 0);
        await b.Click("btnGo");
        Assert.Equal(["10/01/2030|R7010|Anu|3(AB)"], Rows(b, "GridView1"));
        b.Check("cbldisholy", true);
        await b.Click("btnGo");
        // Dates typed as 9/01 come back padded as 09/01. The half-day holiday row on the 10th sits
        // beside the absence in hour 3.
        Assert.Equal(["09/01/2030||Pongal Holiday|", "10/01/2030||Local Holiday|", "10/01/2030|R7010|Anu|3(AB)"], Rows(b, "GridView1"));
    }

    [Fact]
    public async Task DisplayNeShowsAndCountsUnmarkedWorkingHours()
    {
        Marks("R7010 2030-01-29 1 7011 2", "R7010 2030-01-29 2 7011 1", "R7010 2030-01-29 3 7011 1", "R7010 2030-01-29 4 7011 1",
            "R7011 2030-01-29 1 7011 1", "R7011 2030-01-29 2 7011 1", "R7011 2030-01-29 3 7011 1", "R7011 2030-01-29 4 7011 1");
        var b = await Open("29/01/2030", "29/01/2030", "General", 2);
        b.Check("cbdispne", true);
        await b.Click("btnGo");
        // R7011 has no A and no unmarked hour, so it is not listed. R7012 has no marks at all and
        // shows NE in each of the 4 hours.
        Assert.Equal(["R7010|Anu|AB|P|P|P", "R7012|Chitra|NE|NE|NE|NE"], Rows(b, "GridView2"));
    }

    [Fact]
    public async Task PagingGoesToTheSecondPageAndRefusesAMissingOne()
    {
        Marks("R7010 2030-02-04 1 7011 2", "R7010 2030-02-05 1 7011 2", "R7010 2030-02-06 1 7011 2", "R7010 2030-02-07 1 7011 2", "R7010 2030-02-08 1 7011 2");
        var b = await Open("4/02/2030", "8/02/2030", "Absentees", 2);
        Tick(b, "optradio", 0);
        await b.Click("btnGo");
        Assert.Equal("Total Records : 5", b.Text("Buttontotal"));
        b.Set("DropDownListpage", "Others");
        await b.PostBack("DropDownListpage");
        b.Set("TextBoxother", "2");
        await b.PostBack("TextBoxother");
        b.Set("ddlpage", "2");
        await b.PostBack("ddlpage");
        Assert.Equal(["06/02/2030|R7010|Anu|1(AB)", "07/02/2030|R7010|Anu|1(AB)"], Rows(b, "GridView1"));
        b.Set("TextBoxpage", "4");
        await b.PostBack("TextBoxpage");
        // Five records at 2 a page make 3 pages: page 2 holds the 6th and 7th of February, and
        // page 4 does not exist.
        Assert.Equal("Page Not Found", b.Text("LabelE"));
    }

    [Fact]
    public async Task ExcelSendsTheShownGridUnderTheTypedName()
    {
        Marks("R7011 2030-02-11 2 7011 2");
        var b = await Open("11/02/2030", "11/02/2030", "Absentees", 2);
        Tick(b, "optradio", 0);
        await b.Click("btnGo");
        await b.Click("btnxl");
        Assert.Equal("Please Enter Your Report Name", b.Text("norecordlbl"));
        b.Set("txtexcelname", "absent");
        await b.Click("btnxl");
        Assert.Equal("application/vnd.ms-excel", b.LastResponse.Content.Headers.ContentType.MediaType);
        // The disposition header is looked for among the content headers first and otherwise in
        // the response headers.
        Assert.Contains("absent.xls", b.LastResponse.Content.Headers.ContentDisposition?.ToString() ?? b.LastResponse.Headers.ToString());
        Assert.Contains("R7011", b.Html);
        Assert.DoesNotContain("__VIEWSTATE", b.Html);
    }

    [Fact]
    public async Task MessagesForNoLoginNoCriteriaAndFromDateAfterToDate()
    {
        var anonymous = new Browser(fx.BaseUrl);
        await anonymous.Get("AttendanceMOD/AbsenteeRt.aspx");
        // HttpClient follows the redirect, so the last request's URI is the login page's.
        Assert.EndsWith("Default.aspx", anonymous.LastResponse.RequestMessage.RequestUri.AbsolutePath);
        var b = await Open("12/02/2030", "12/02/2030", "Absentees");
        await b.Click("btnGo");
        Assert.Equal("Please Select The Criteria", b.Text("norecordlbl"));
        b.Set("txtFromDate", "13/02/2030");
        // Moving the from date past the to date is checked on its own postback, before Go.
        await b.PostBack("txtFromDate");
        Assert.Equal("From Date Should Not Be Greater Than To Date", b.Text("tofromlbl"));
    }
}
