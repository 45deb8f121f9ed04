<%@ Page Language="C#" AutoEventWireup="true" CodeFile="TradechangeCLD.aspx.cs" Inherits="management_TradechangeCLD" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Trade change (CLD) export</title>
    <script type="text/javascript" src="../js/common.js"></script>
    <script type="text/javascript">
        // Hides the file name and Download until a file is generated.
        function Page_Load() {
            document.getElementById('rowName').style.display = 'none';
        }
        // Shows the generated file's name, which the user may edit, and Download.
        function alertshow() {
            document.getElementById('rowName').style.display = '';
        }
        function norecord() {
            alert('No record found.');
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" EnablePartialRendering="false" />
        <p>Trade date <dxe:ASPxDateEdit ID="dtFor" runat="server" />
            <asp:Button ID="btnGenerate" runat="server" Text="Generate" OnClick="Generate_Click" /></p>
        <p id="rowName">File name <asp:TextBox ID="txtname" runat="server" Width="300px" />
            <asp:Button ID="btnDownload" runat="server" Text="Download" OnClick="Download_Click" /></p>
    </form>
</body>
</html>
