<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmVarRateAdd.aspx.cs" Inherits="management_frmVarRateAdd" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Daily VaR Margin Rate</title>
    <script type="text/javascript" src="../js/common.js"></script>
    <script type="text/javascript">
        function PageLoad(segment) {
            document.getElementById('txtSelectionID').focus();
        }
        function SetIntruments(id) {
            document.getElementById('txtSelectionID_hidden').value = id;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>Instrument</td><td><asp:TextBox ID="txtSelectionID" runat="server" autocomplete="off" />
                <asp:HiddenField ID="txtSelectionID_hidden" runat="server" /></td></tr>
            <tr><td>Date</td><td><dxe:ASPxDateEdit ID="cmbForDate" runat="server" /></td></tr>
            <tr><td>Security VaR</td><td><asp:TextBox ID="txtSecurityVar" runat="server" /></td></tr>
            <tr><td>Index VaR</td><td><asp:TextBox ID="txtIndexVar" runat="server" /></td></tr>
            <tr><td>VaR Margin</td><td><asp:TextBox ID="txtVarMargin" runat="server" /></td></tr>
            <tr><td>Extreme Loss Rate</td><td><asp:TextBox ID="txtExtremeLossRate" runat="server" /></td></tr>
            <tr><td>Adhoc Margin</td><td><asp:TextBox ID="txtAdhocMargin" runat="server" /></td></tr>
            <tr><td>Special Margin</td><td><asp:TextBox ID="txtSpecialMargin" runat="server" /></td></tr>
            <tr><td>Applicable Margin</td><td><asp:TextBox ID="txtAppMargin" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
