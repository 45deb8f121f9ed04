<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmNsdlISIN_ShowDetails.aspx.cs" Inherits="management_frmNsdlISIN_ShowDetails" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>NSDL ISIN RTA details</title>
    <script type="text/javascript" src="../js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>RTA Code</td><td><asp:TextBox ID="txtRTACode" runat="server" /></td></tr>
            <tr><td>RTA Name</td><td><asp:TextBox ID="txtRTAName" runat="server" Width="300px" /></td></tr>
            <tr><td>Address</td><td><asp:TextBox ID="memoAddr" runat="server" TextMode="MultiLine" Rows="3" Width="300px" /></td></tr>
            <tr><td>Phone</td><td><asp:TextBox ID="memoPhone" runat="server" TextMode="MultiLine" Rows="2" Width="300px" /></td></tr>
            <tr><td>Fax</td><td><asp:TextBox ID="memoFax" runat="server" TextMode="MultiLine" Rows="2" Width="300px" /></td></tr>
        </table>
    </form>
</body>
</html>
