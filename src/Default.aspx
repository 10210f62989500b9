<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data.SqlClient" %>
<%@ Import Namespace="System.Configuration" %>
<script runat="server">
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            lblerr.Text = string.Empty;
            pnllinks.Visible = false;
            if (txtuser.Text.Trim() == string.Empty || txtpassword.Text == string.Empty)
            {
                lblerr.Text = "Enter the user name and password";
                return;
            }
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DSN"]))
            {
                SqlCommand cmd = new SqlCommand("select user_code, full_name, group_code, college_code from UserMaster where user_id=@user_id and password=@password", con);
                cmd.Parameters.AddWithValue("@user_id", txtuser.Text.Trim());
                cmd.Parameters.AddWithValue("@password", txtpassword.Text);
                con.Open();
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    if (!dr.Read())
                    {
                        lblerr.Text = "Invalid user name or password";
                        return;
                    }
                    Session["usercode"] = Convert.ToString(dr["user_code"]);
                    Session["UserName"] = Convert.ToString(dr["full_name"]);
                    Session["group_code"] = Convert.ToString(dr["group_code"]);
                    Session["collegecode"] = Convert.ToString(dr["college_code"]);
                    Session["curr_year"] = DateTime.Now.Year.ToString();
                }
            }
            pnllinks.Visible = true;
        }
        catch
        {
            lblerr.Text = "Login failed";
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Login</title></head>
<body>
    <form id="form1" runat="server">
        <h2>College administration</h2>
        <table>
            <tr><td>User name</td><td><asp:TextBox ID="txtuser" runat="server" /></td></tr>
            <tr><td>Password</td><td><asp:TextBox ID="txtpassword" runat="server" TextMode="Password" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" /></td></tr>
        </table>
        <asp:Label ID="lblerr" runat="server" ForeColor="Red" />
        <asp:Panel ID="pnllinks" runat="server" Visible="false">
            <a href="ScheduleMOD/TT_AlterSchedule.aspx">Alternate Schedule</a> |
            <a href="AttendanceMOD/AbsenteeRt.aspx">Absentee Report</a>
        </asp:Panel>
    </form>
</body>
</html>
