<%@ Page Language="C#" AutoEventWireup="true" CodeFile="cdslRTA.aspx.cs" Inherits="management_cdslRTA" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>CDSL RTA list</title>
    <script type="text/javascript" src="../js/common.js"></script>
    <script type="text/javascript">
        // Fits the frame holding this page to the page's content.
        function height() {
            if (window.frameElement) window.frameElement.style.height = document.body.scrollHeight + 'px';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <a href="javascript:gridProduct.PerformCallback('s')">Filter</a>
        <a href="javascript:gridProduct.PerformCallback('All')">All Records</a>
        <dxwgv:ASPxGridView ID="gridProduct" runat="server" ClientInstanceName="gridProduct" DataSourceID="dsRTA"
            OnCustomCallback="gridEquity_CustomCallback" Width="100%" />
        <asp:SqlDataSource ID="dsRTA" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            ProviderName="System.Data.SqlClient" DataSourceMode="DataSet"
            SelectCommand="select CdslRTA_ID, CdslRTA_Name, CdslRTA_Address, CdslRTA_Phone from Master_CdslRTA order by CdslRTA_Name" />
    </form>
</body>
</html>
