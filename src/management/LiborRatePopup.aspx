<%@ Page Language="C#" AutoEventWireup="true" CodeFile="LiborRatePopup.aspx.cs" Inherits="management_LiborRatePopup" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>LIBOR Rate</title>
    <script type="text/javascript" src="../js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table>
            <tr><td>From Currency</td><td><asp:TextBox ID="txtFromCurrency" runat="server" autocomplete="off" />
                <asp:TextBox ID="txtFromCurrency_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Rate Date</td><td><dxe:ASPxDateEdit ID="DtAddRateDate" runat="server" /></td></tr>
            <tr><td>FX Margin Rate</td><td><asp:TextBox ID="txtFXRate" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
