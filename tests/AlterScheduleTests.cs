/*
 * Exercises the alternate schedule page through Browser. Go logs in, posts each class list back in
 * turn, and presses Go with the dates and the number of alternate schedules. Tests then drive grid
 * cells by posting back event arguments such as "CellClick,row,col" and "ButtonCommand,row,col".
 * They pick subjects by replaying the postback argument of a tree link, and check cell texts,
 * labels and the rows saved in the database through fx.Query. The "stack" collection keeps xUnit
 * from running these tests in parallel with others that share the fixture's database.
 */
using Xunit;

// The alternate schedule page (ScheduleMOD/TT_AlterSchedule.aspx) on the class of tests/data/alter.sql:
// batch 2025, B.E (61), CSE (610), sem 3, section A, 4 hours a day; each test works on its own dates.
[Collection("stack")]
public class AlterScheduleTests(StackFixture fx)
{
    // Logs in, picks the class as a user does (each list posts back), sets the dates and presses Go.
    async Task<Browser> Go(string from, string to, string alters = "1")
    {
        var b = new Browser(fx.BaseUrl);
        await b.Login("admin", "admin");
        await b.Get("ScheduleMOD/TT_AlterSchedule.aspx");
        b.Set("ddlbatch", "2025"); await b.PostBack("ddlbatch");
        b.Set("ddldegree", "61"); await b.PostBack("ddldegree");
        b.Set("ddlbranch", "610"); await b.PostBack("ddlbranch");
        b.Set("ddlduration", "3"); await b.PostBack("ddlduration");
        // With alters = n, each date takes n + 1 columns: its Schedule List and n alternate
        // schedules. With "2", the fourth date of 11/11 to 14/11 takes columns 9 to 11.
        b.Set("txtFromDate", from); b.Set("txtToDate", to); b.Set("txtnoofalter", alters);
        await b.Click("btnGo");
        return b;
    }

    // Text of data cell (row, col) of a grid (its data rows hold <td> cells); of a combo cell, the chosen item.
    static string Cell(Browser b, string grid, int row, int col)
    {
        // Rows without a td, such as header rows of th cells, are skipped, so row 0 is the first
        // data row.
        var td = b.Doc.QuerySelectorAll($"table#{grid} tr").Where(tr => tr.QuerySelector("td") != null)
            .ElementAt(row).QuerySelectorAll("td").ElementAt(col);
        return (td.QuerySelector("option[selected]") ?? td).TextContent.Trim();
    }

    // Clicks the Schedule List cell of an hour, then picks a subject in the tree (by its text).
    static async Task PickSubject(Browser b, int hour, string subject, bool click = true)
    {
        // Row is the hour (0 for hour 1) and column 0 is the first date's Schedule List. click:
        // false keeps the cell chosen before, so an appended subject joins the same choice grid.
        if (click) await b.PostBack("SpdInfo", $"CellClick,{hour},0");
        var link = b.Doc.QuerySelectorAll("a").First(a => a.TextContent.Trim() == subject).GetAttribute("href");
        // The tree's links carry a __doPostBack call, and the text after 'subjtree',' up to the
        // last quote is replayed as the event argument.
        await b.PostBack("subjtree", System.Text.RegularExpressions.Regex.Match(link, @"'subjtree','(.*)'").Groups[1].Value);
    }

    int Count(string sql) => fx.Query(sql).Rows.Count;

    [Fact]
    public async Task GoShowsScheduleAlterationHolidaySundayAndFreeStaff()
    {
        var b = await Go("01/03/2027", "07/03/2027");
        // With one alternate, date d of the range has its Schedule List in column 2d and its
        // alternate in 2d + 1. Wed 03/03 is column 4 and Sun 07/03 is column 12.
        Assert.Equal("Data Structures-ST61-S;", Cell(b, "SpdInfo", 0, 0));          // Mon 01/03 hour 1
        Assert.Equal("Networks-ST63-S;", Cell(b, "SpdInfo", 0, 3));                 // Tue 02/03 saved alteration
        Assert.Equal("Founders Day Holiday", Cell(b, "SpdInfo", 1, 4));             // Wed 03/03
        Assert.Equal("Sunday", Cell(b, "SpdInfo", 2, 12));                          // Sun 07/03
        Assert.Contains("Alternate Schedule 1", b.Text("SpdInfo"));
        Assert.Equal("Bala;Chitra;", Cell(b, "freestaff", 0, 0));                   // Monday hour 1: Arun teaches it, Devi the ECE class
        Assert.Equal("Founders Day Holiday", Cell(b, "freestaff", 2, 0));

        b = await Go("11/11/2027", "14/11/2027", "2");                               // Thu to Sun, 3 columns a date
        Assert.Equal("Networks-ST63-S;", Cell(b, "SpdInfo", 0, 0));                 // the 01/07/2027 version
        Assert.Equal("Sunday", Cell(b, "SpdInfo", 0, 9));                           // Sun 14/11: Schedule List
        Assert.Equal("Sunday", Cell(b, "SpdInfo", 0, 10));                          // and Alternate Schedule 1
        // Column 11 is the second alternate schedule of 14/11, left empty.
        Assert.Equal("", Cell(b, "SpdInfo", 0, 11));

        b = await Go("26/04/2027", "26/04/2027");                                   // ECE hands its hour 1 from Devi to Bala
        // Once Bala is given ECE's hour 1, Devi is free and Bala drops out of the list.
        Assert.Equal("Devi;Chitra;", Cell(b, "freestaff", 0, 0));
    }

    [Fact]
    public async Task AConsideredDayLocksItsOwnAlternateCells()
    {
        var b = await Go("10/05/2027", "11/05/2027");                               // Tue 11/05: Sports Day, hour 1 altered
        // Column 3 is the alternate cell of Tue 11/05, the second date.
        await b.PostBack("SpdInfo", "CellClick,0,3");
        Assert.Equal("You Can't Edit This Details", b.Text("lblcellerrmsg"));
        await b.PostBack("SpdInfo", "CellClick,0,1");                              // Mon 10/05 stays editable
        // A null text means no error label is rendered at all.
        Assert.Null(b.Text("lblcellerrmsg"));
    }

    [Fact]
    public async Task FirstVisitShowsTodayAndAClassChangeRefillsTheListsAndHidesTheResult()
    {
        var b = new Browser(fx.BaseUrl);
        await b.Login("admin", "admin");
        await b.Get("ScheduleMOD/TT_AlterSchedule.aspx");
        Assert.Equal(DateTime.Today.ToString("dd/MM/yyyy"), b.Doc.QuerySelector("[name=txtFromDate]").GetAttribute("value"));
        Assert.Equal("1", b.Doc.QuerySelector("[name=txtnoofalter]").GetAttribute("value"));
        Assert.Null(b.Doc.QuerySelector("#SpdInfo"));
        b = await Go("01/03/2027", "01/03/2027");
        Assert.NotNull(b.Doc.QuerySelector("#SpdInfo"));
        b.Set("ddlbranch", "611"); await b.PostBack("ddlbranch");
        // The ddlbranch postback alone hides the result grid; Go is not pressed again.
        Assert.Null(b.Doc.QuerySelector("#SpdInfo"));
        Assert.Equal(["3"], b.Doc.QuerySelectorAll("[name=ddlduration] option").Select(o => o.TextContent));
        Assert.Equal(["A"], b.Doc.QuerySelectorAll("[name=ddlsec] option").Select(o => o.TextContent));
    }

    [Theory]
    [InlineData("05/03/2027", "01/03/2027", "tofromlbl", "From date should be less than or equal to To date")]
    [InlineData("01/03/2031", "02/03/2031", "norecordlbl", "The given date Must be between Semester day")]
    [InlineData("01/03/2027", "01/03/2027", "lblnoofalter", "Enter the number of alternate schedules")]
    [InlineData("1O/03/2027", "10/03/2027", "norecordlbl", "Input string was not in a correct format.")]
    public async Task GoRejectsBadInput(string from, string to, string label, string message)
    {
        // Only the lblnoofalter row sends "0" alternates. The others send "1" so that the date
        // check fails first, and "1O" holds a letter O, which cannot be parsed as a number.
        var b = await Go(from, to, label == "lblnoofalter" ? "0" : "1");
        Assert.Equal(message, b.Text(label));
    }

    [Fact]
    public async Task SubjectTreeFillsTheChoiceGridAndOkWritesTheAlternateColumn()
    {
        var b = await Go("01/03/2027", "01/03/2027");
        await PickSubject(b, 1, "Data Structures");
        Assert.Equal("Data Structures", Cell(b, "FpSpread1", 0, 0));
        Assert.Equal("Arun-ST61;Devi-ST64", Cell(b, "FpSpread1", 0, 1));          // all its staff by default
        b.Check("chkappend", true);
        await PickSubject(b, 1, "Operating Systems", click: false);
        Assert.Equal("Operating Systems", Cell(b, "FpSpread1", 1, 0));
        // Column 2 of a choice row is its Remove button, so row 1 (Operating Systems) goes and
        // only Data Structures stays.
        await b.PostBack("FpSpread1", "ButtonCommand,1,2");                       // Remove
        Assert.Single(b.Doc.QuerySelectorAll("table#FpSpread1 tr"), tr => tr.QuerySelector("td") != null);
        await b.Click("btnOk");
        // Row 1, column 1 is hour 2's alternate on 01/03, written with one entry per staff member.
        Assert.Equal("Data Structures-ST61-S;Data Structures-ST64-S", Cell(b, "SpdInfo", 1, 1));
    }

    [Fact]
    public async Task OkWithoutStaffAsksForAStaffName()
    {
        var b = await Go("01/03/2027", "01/03/2027");
        await PickSubject(b, 0, "Library");
        await b.Click("btnOk");
        Assert.Equal("Select Staff name", b.Text("errmsg"));
    }

    [Fact]
    public async Task MultiStaffPickerAndMultiSubjectList()
    {
        var b = await Go("01/03/2027", "01/03/2027");
        await PickSubject(b, 0, "Data Structures");
        b.Check("chkmulstaff", true); await b.PostBack("chkmulstaff");
        // Data Structures has two staff, so ticking the multi-staff box shows both as chosen.
        Assert.Equal("Staff (2)", b.Doc.QuerySelector("[name$=txtmulstaff]").GetAttribute("value"));
        b.Check("chkmullsstaff$1", false); await b.PostBack("chkmullsstaff$1");
        Assert.Equal("Staff (1)", b.Doc.QuerySelector("[name$=txtmulstaff]").GetAttribute("value"));
        b.Check("chkmullsstaff$1", true);
        await b.Click("btnmulstaff");
        // Both ticked staff are joined with '-' into the choice grid's staff cell.
        Assert.Equal("Arun-ST61-Devi-ST64", Cell(b, "FpSpread1", 0, 1));
        await b.PostBack("FpSpread1", "CellClick,0,0");                            // the subject cell: list refilled, hidden while unticked
        b.Check("chk_multisubj", true); await b.PostBack("chk_multisubj");
        // chk_multisubj is set again with each post so that it is still ticked when that post is
        // read.
        b.Check("chk_multisubj", true); b.Check("chklistmultisubj$0", true); await b.PostBack("chklistmultisubj$0");
        Assert.Equal("1 Staff(s)", b.Doc.QuerySelector("[name$=txtmultisubj]").GetAttribute("value"));
        b.Check("chk_multisubj", false); await b.PostBack("chk_multisubj");
        await b.Click("btnOk");
        Assert.Equal("Data Structures-ST61-S;Data Structures-ST64-S", Cell(b, "SpdInfo", 0, 1));

        await PickSubject(b, 1, "Data Structures");                                 // two subjects, both to the ticked staff
        b.Check("chkappend", true);
        await PickSubject(b, 1, "Operating Systems", click: false);
        await b.PostBack("FpSpread1", "CellClick,0,0");
        b.Check("chk_multisubj", true); await b.PostBack("chk_multisubj");
        b.Check("chk_multisubj", true); b.Check("chklistmultisubj$0", true); await b.PostBack("chklistmultisubj$0");
        b.Check("chk_multisubj", true);
        await b.Click("btnOk");
        Assert.Equal("Data Structures-ST61-S;Operating Systems-ST61-S", Cell(b, "SpdInfo", 1, 1));
        // The note keeps each entry as subject number, staff code and type.
        Assert.Contains("title=\"6101-ST61-S;6102-ST61-S\"", b.Html);              // the cell's note
    }

    [Fact]
    public async Task AlternateCellShowsWeeklyTimetableAndADayClickCopiesIt()
    {
        var b = await Go("03/05/2027", "03/05/2027");
        await b.PostBack("SpdInfo", "CellClick,0,1");
        Assert.Equal("DS", Cell(b, "semspread", 1, 0));
        // Clicking Tuesday in the weekly timetable copies its four hours into Mon 03/05's
        // alternate column.
        await b.PostBack("semspread", "CellClick,1,1");                           // Tuesday
        Assert.Equal("Operating Systems-ST62-S", Cell(b, "SpdInfo", 1, 1));
        Assert.Equal("DS Lab-ST61-L", Cell(b, "SpdInfo", 3, 1));
        await b.Click("btnsave");                                                   // Arun already has hour 4: save anyway
        await b.Click("btnOKsave");
        // The saved hour 4 row proves the clash prompt was passed with btnOKsave.
        Assert.Equal(1, Count("select 1 from tt_altertimetabledet where tt_classfk=610 and tt_hour=4 and tt_subno=6104 and tt_staffcode='ST61' and tt_alterdate='2027-05-03'"));
    }

    [Fact]
    public async Task SaveWritesTheAlterationAndTheStudentsChoices()
    {
        var b = await Go("08/03/2027", "09/03/2027");                               // Tue 09/03 holds a saved alteration
        await PickSubject(b, 0, "Operating Systems");
        await b.Click("btnOk");
        b.Set("txtnoofalter", "one");
        await b.Click("btnsave");
        // A non-numeric count stops the save with the parse message.
        Assert.Equal("Input string was not in a correct format.", b.Text("norecordlbl"));
        b.Set("txtnoofalter", "1");
        await b.Click("btnsave");
        Assert.Contains("Saved successfully", b.Html);
        const string day = "fromdate='2027-03-08'";
        Assert.Equal("6102-ST62-S", fx.Query($"select mon1 from tbl_alter_schedule_details where degree_code=610 and no_of_alter=1 and {day}").Rows[0][0]);
        Assert.Equal("6102-ST62-S", fx.Query($"select mon1 from alternate_schedule where degree_code=610 and {day}").Rows[0][0]);
        Assert.Equal(1, Count("select 1 from tt_altertimetabledet where tt_classfk=610 and tt_hour=1 and tt_day=1 and tt_subno=6102 and tt_staffcode='ST62' and tt_alterdate='2027-03-08'"));
        // Two rows are expected in subjectchooser_new for the new subject on 08/03.
        Assert.Equal(2, Count($"select 1 from subjectchooser_new where subject_no=6102 and {day}"));
        // The saved alteration of Tue 09/03 survives saving Monday's.
        Assert.Equal(1, Count("select 1 from tt_altertimetabledet where tt_staffcode='ST63' and tt_alterdate='2027-03-09'"));

        b = await Go("12/04/2027", "19/04/2027");                                   // two Mondays, only the first altered
        await PickSubject(b, 0, "Operating Systems");
        await b.Click("btnOk");
        await b.Click("btnsave");
        Assert.Equal(1, Count("select 1 from tt_altertimetabledet where tt_staffcode='ST62' and tt_alterdate='2027-04-12'"));
        Assert.Equal(0, Count("select 1 from tt_altertimetabledet where tt_alterdate='2027-04-19'"));
        Assert.Equal(0, Count("select 1 from subjectchooser_new where fromdate='2027-04-19'"));  // the removed alteration's choices
    }

    [Theory]
    [InlineData("btnOKsave", "15/03/2027", 1, "6101-ST64-S")]
    [InlineData("bt_closedalter", "29/03/2027", 0, "6103-ST63-S")]                  // keeps the alteration saved before
    public async Task ClashDialogNamesTheBusyStaffAndSavesOrReloads(string button, string date, int saved, string stored)
    {
        var b = await Go(date, date);
        await PickSubject(b, 0, "Data Structures");
        b.Set("FpSpread1$c0_1", "Devi-ST64");
        await b.Click("btnOk");
        await b.Click("btnsave");
        Assert.Contains("The Staff Devi is BUSY in 2025-B.E-ECE-3rd Sem-A  Sec", b.Text("Label12"));
        await b.Click(button);
        Assert.Null(b.Doc.QuerySelector("#Label12"));
        // "15/03/2027" becomes "2027-03-15": [6..] is the year, [3..5] the month and [..2] the
        // day.
        var iso = $"{date[6..]}-{date[3..5]}-{date[..2]}";
        Assert.Equal(saved, Count($"select 1 from tt_altertimetabledet where tt_classfk=610 and tt_staffcode='ST64' and tt_alterdate='{iso}'"));
        // bt_closedalter reloads without saving, so the cell shows the earlier Networks alteration
        // instead of Devi's choice.
        Assert.Equal(saved == 1 ? "Data Structures-ST64-S" : "Networks-ST63-S;", Cell(b, "SpdInfo", 0, 1));
        Assert.Equal(stored, fx.Query($"select mon1 from tbl_alter_schedule_details where degree_code=610 and fromdate='{iso}'").Rows[0][0]);
    }

    [Fact]
    public async Task RemoveClearsTheAlterationAndDeletesIt()
    {
        var b = await Go("22/03/2027", "22/03/2027");
        Assert.Equal("Networks-ST63-S;", Cell(b, "SpdInfo", 0, 1));
        await b.PostBack("SpdInfo", "CellClick,0,0");                              // the period's Schedule List cell
        await b.Click("btn_remove");
        Assert.Contains("Removed successfully", b.Html);
        Assert.Equal("", Cell(b, "SpdInfo", 0, 1));
        Assert.Equal(0, Count("select 1 from tt_altertimetabledet where tt_classfk=610 and tt_alterdate='2027-03-22'"));
        // The schedule row remains and its hour 1 entry becomes empty.
        Assert.Equal("", fx.Query("select mon1 from tbl_alter_schedule_details where degree_code=610 and fromdate='2027-03-22'").Rows[0][0]);

        b = await Go("15/05/2027", "16/05/2027");                                   // Sunday 16/05: no day order to delete by
        await b.PostBack("SpdInfo", "CellClick,0,3");
        await b.Click("btn_remove");
        Assert.DoesNotContain("Removed successfully", b.Html);
        // A Sunday has no day order, so the page shows the lookup failure and deletes nothing.
        Assert.Equal("The given key 'Sunday' was not present in the dictionary.", b.Text("norecordlbl"));
    }

    [Fact]
    public async Task ExcelWithoutAReportNameShowsTheMessageAndPrintShowsTheGrid()
    {
        var b = await Go("01/03/2027", "01/03/2027");
        await b.Click("btnxl");
        Assert.Equal("Please Enter Your Report Name", b.Text("norecordlbl"));
        await b.Click("btnprintmaster");
        // Print renders the grid under the college's name and the report title.
        Assert.Contains("Model College of Engineering", b.Html);
        Assert.Contains("Alternate Schedule Change", b.Html);
    }

    [Fact]
    public async Task LogoutEndsTheSessionAndBatchAllocationLeavesThePage()
    {
        var b = await Go("01/03/2027", "01/03/2027");
        await b.Click("batchbtn");
        Assert.EndsWith("/ScheduleMOD/NewAlterBatchallocation.aspx", b.LastResponse.RequestMessage.RequestUri.AbsolutePath);
        await b.Get("ScheduleMOD/TT_AlterSchedule.aspx");
        await b.PostBack("lb2");
        Assert.EndsWith("Default.aspx", b.LastResponse.RequestMessage.RequestUri.AbsolutePath);
        await b.Get("ScheduleMOD/TT_AlterSchedule.aspx");
        // Going back after logging out lands on Default.aspx again, so the session has ended.
        Assert.EndsWith("Default.aspx", b.LastResponse.RequestMessage.RequestUri.AbsolutePath);
    }
}
