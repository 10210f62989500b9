/*
 * Checks the login form against the seeded account: a correct password reaches the alternate
 * schedule page, while a wrong one shows the error label. After a failed login, requesting the
 * schedule page ends up back on Default.aspx, because no session was set.
 */
using Xunit;

[Collection("stack")]
public class LoginTests(StackFixture fx)
{
    [Fact]
    public async Task SeededUserLogsInAndReachesTheAlternateSchedulePage()
    {
        var b = new Browser(fx.BaseUrl);
        await b.Login("admin", "admin");
        Assert.Contains("Alternate Schedule", b.Html);
        await b.Get("ScheduleMOD/TT_AlterSchedule.aspx");
        Assert.EndsWith("TT_AlterSchedule.aspx", b.LastResponse.RequestMessage.RequestUri.AbsolutePath);
        Assert.NotNull(b.Doc.QuerySelector("[name$=ddlbatch]"));
    }

    [Fact]
    public async Task WrongPasswordShowsTheMessageAndSetsNothing()
    {
        var b = new Browser(fx.BaseUrl);
        await b.Login("admin", "wrong");
        Assert.Equal("Invalid user name or password", b.Text("lblerr"));
        await b.Get("ScheduleMOD/TT_AlterSchedule.aspx");
        Assert.EndsWith("Default.aspx", b.LastResponse.RequestMessage.RequestUri.AbsolutePath);
    }
}
