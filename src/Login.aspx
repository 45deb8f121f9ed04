<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Data.SqlClient" %>
<script runat="server">
    // Signs a user in: checks the login id and password, then sets the session values the pages
    // read from the user's row and the user's last-segment row.
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        SqlCommand cmd = new SqlCommand("select u.user_id, u.user_name, u.user_group, s.seg_id, s.seg_ExchangeSegmentID, l.ls_lastCompany, l.ls_lastFinYear, l.ls_lastSettNo from tbl_master_user u join tbl_trans_LastSegment l on l.ls_userId = u.user_id join tbl_master_segment s on s.seg_id = l.ls_lastSegment where u.user_loginId = @login and u.user_password = @password");
        cmd.Parameters.AddWithValue("@login", txtUserId.Text.Trim());
        cmd.Parameters.AddWithValue("@password", txtPassword.Text);
        DataTable dt = new DBEngine(string.Empty).GetDataTable(cmd);
        if (dt.Rows.Count == 0)
        {
            lblMessage.Text = "Wrong login id or password.";
            return;
        }
        DataRow row = dt.Rows[0];
        Session["userid"] = row["user_id"].ToString();
        Session["usergroup"] = row["user_group"].ToString();
        Session["usersegid"] = row["seg_id"].ToString();
        Session["userlastsegment"] = row["seg_id"].ToString();
        Session["ExchangeSegmentID"] = row["seg_ExchangeSegmentID"].ToString();
        Session["LastCompany"] = row["ls_lastCompany"].ToString();
        Session["LastFinYear"] = row["ls_lastFinYear"].ToString();
        Session["LastSettNo"] = row["ls_lastSettNo"].ToString();
        string returnUrl = Request.QueryString["ReturnUrl"];
        if (!string.IsNullOrEmpty(returnUrl))
        {
            Response.Redirect(returnUrl);
        }
        lblMessage.Text = "Signed in as " + Server.HtmlEncode(row["user_name"].ToString()) + ".";
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        <p>Login id <asp:TextBox ID="txtUserId" runat="server" /></p>
        <p>Password <asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></p>
        <p><asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" /></p>
        <p><asp:Label ID="lblMessage" runat="server" /></p>
    </form>
</body>
</html>
