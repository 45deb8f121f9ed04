<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Marginfoiframe.aspx.cs" Inherits="management_Marginfoiframe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>F&O margin file import</title>
    <script type="text/javascript" src="../js/common.js"></script>
    <script type="text/javascript">
        // Shows the margin date row only for the kinds that take a date (4 and 6).
        function Page_Load() {
            var kind = document.getElementById('cmbFileType').value;
            document.getElementById('trMarginDate').style.display = (kind == '4' || kind == '6') ? '' : 'none';
        }
        function Show(id) {
            document.getElementById(id).style.display = '';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <table>
            <tr><td>File type</td><td>
                <asp:DropDownList ID="cmbFileType" runat="server" onchange="Page_Load()">
                    <asp:ListItem Value="1">Margin CSV</asp:ListItem>
                    <asp:ListItem Value="2">Adhoc CSV</asp:ListItem>
                    <asp:ListItem Value="3">SPAN file BSE</asp:ListItem>
                    <asp:ListItem Value="4">SPAN margin F&O protector</asp:ListItem>
                    <asp:ListItem Value="5">NSE SPAN F&O</asp:ListItem>
                    <asp:ListItem Value="6">Peak margin</asp:ListItem>
                    <asp:ListItem Value="7">NSE F&O UDIFF margin</asp:ListItem>
                </asp:DropDownList></td></tr>
            <tr><td>File</td><td><asp:FileUpload ID="OFDSelectFile" runat="server" /></td></tr>
            <tr><td>Adhoc</td><td><asp:TextBox ID="txtAdhoc" runat="server" /></td></tr>
            <tr id="trMarginDate"><td>Margin date</td><td><dxe:ASPxDateEdit ID="cmbDate" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
            <tr><td colspan="2"><asp:Label ID="importstatus" runat="server" /></td></tr>
            <tr id="trYesNo" runat="server"><td colspan="2"><asp:Label ID="lblYesNo" runat="server" />
                <asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" />
                <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
