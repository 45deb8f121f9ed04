<%@ Page Language="C#" AutoEventWireup="true" CodeFile="tradeentrycommpopup.aspx.cs" Inherits="management_tradeentrycommpopup" %>
<!DOCTYPE html>
<html>
<head>
    <title>Commodity trade entry</title>
    <script type="text/javascript" src="../js/common.js"></script>
    <script type="text/javascript">
        function el(id) { return document.getElementById(id); }
        // Add mode: the buyer and seller rows show; the order number takes the focus.
        function PageLoad_Add() {
            el('tbParties').style.display = '';
            el('BtnUpdateAdd').value = 'Add';
            el('txtorderno').focus();
        }
        // Edit mode: buyer and seller stay as entered; option 1 selects remarks 0BRKG, 2 the other remarks.
        function PageLoad_Edit(option) {
            el('tbParties').style.display = 'none';
            el('ddlremarks').selectedIndex = option == '1' ? 0 : 1;
            el('BtnUpdateAdd').value = 'Update';
        }
        // After saving: n is '1' when a trade was added, '2' when one was modified.
        function closepopup(n) {
            alert(n == '1' ? 'The trade is added.' : 'The trade is modified.');
            window.close();
        }
        // Typed lists: commodities of the user's exchange segment; clients or other parties, as the box's dropdown says.
        function InstrumentList(box, event) { CallAjax(box, 'GenericAjaxList', event, 'Instrument~<%= Session["ExchangeSegmentID"] %>'); }
        function PartyList(box, combo, event) { CallAjax(box, 'GenericAjaxList', event, el(combo).value == 'Clients' ? 'Client' : 'Party'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table>
            <tr><td>Segment</td><td><input type="text" id="litSegmentMain" runat="server" readonly="readonly" /></td></tr>
            <tr><td>Order no.</td><td><asp:TextBox ID="txtorderno" runat="server" /></td></tr>
            <tr><td>Trade no.</td><td><asp:TextBox ID="txttradeno" runat="server" /></td></tr>
            <tr><td>Instrument</td><td><asp:TextBox ID="txtInstrument" runat="server" autocomplete="off" onkeyup="InstrumentList(this, event)" />
                <asp:TextBox ID="txtInstrument_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Category</td><td><asp:TextBox ID="txtCategory" runat="server" /></td></tr>
            <tr><td>Quantity (lots)</td><td><asp:TextBox ID="txtqty" runat="server" /></td></tr>
            <tr><td>Rate</td><td><asp:TextBox ID="txtrate" runat="server" /></td></tr>
            <tbody id="tbParties">
                <tr><td>Buyer</td><td><asp:DropDownList ID="cmbBoughtfrom" runat="server"><asp:ListItem>Clients</asp:ListItem><asp:ListItem>Others</asp:ListItem></asp:DropDownList>
                    <asp:TextBox ID="txtbuy" runat="server" autocomplete="off" onkeyup="PartyList(this, 'cmbBoughtfrom', event)" />
                    <asp:TextBox ID="txtbuy_hidden" runat="server" style="display:none" /></td></tr>
                <tr><td>Seller</td><td><asp:DropDownList ID="cmbSoldTo" runat="server"><asp:ListItem>Clients</asp:ListItem><asp:ListItem>Others</asp:ListItem></asp:DropDownList>
                    <asp:TextBox ID="txtsell" runat="server" autocomplete="off" onkeyup="PartyList(this, 'cmbSoldTo', event)" />
                    <asp:TextBox ID="txtsell_hidden" runat="server" style="display:none" /></td></tr>
            </tbody>
            <tr><td>Remarks</td><td><asp:DropDownList ID="ddlremarks" runat="server"><asp:ListItem Value="0BRKG">Zero brokerage</asp:ListItem><asp:ListItem Value="OTHERS">Others</asp:ListItem></asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="BtnUpdateAdd" runat="server" Text="Save" OnClick="BtnUpdateAdd_Click" />
    </form>
</body>
</html>
