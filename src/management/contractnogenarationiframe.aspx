<%@ Page Language="C#" AutoEventWireup="true" CodeFile="contractnogenarationiframe.aspx.cs" Inherits="management_contractnogenarationiframe" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Contract note numbers</title>
<script type="text/javascript" src="../js/common.js"></script>
<script type="text/javascript">
var picked = { txtWho: [], txtScrip: [] };
function el(id) { return document.getElementById(id); }
function Page_Load(segment, contract) {
    if (contract != 'YES') el('msg').innerHTML = 'No contract pattern covers this date (segment ' + segment + ').';
}
function Show() {
    var group = el('ddlGroupBy').value == 'Group', generate = el('ddlGeneration').value == '1';
    el('rowOther').style.display = group ? 'none' : '';
    el('rowGroup').style.display = group ? '' : 'none';
    el('btnshow').style.display = generate ? '' : 'none';
    el('btnremove').style.display = generate ? 'none' : '';
}
function GroupByChange() {
    picked.txtWho = []; el('txtWho_picked').innerHTML = '';
    el('HiddenField_Client').value = ''; el('HiddenField_Group').value = '';
    Show();
}
function WhoSpec() {
    var by = el('ddlGroupBy').value;
    return by == 'Clients' ? 'ClientCode' : by == 'Branch' ? 'Branch' : 'GroupMaster~' + el('ddlGroup').value;
}
function AddItem(box) {
    var id = el(box + '_hidden').value, by = box == 'txtScrip' ? 'ScripsExchange' : el('ddlGroupBy').value;
    if (!id) return;
    picked[box].push(id + ';' + el(box).value);
    el(box + '_picked').innerHTML = picked[box].map(function (p) { return p.split(';')[1]; }).join(', ');
    el(box).value = ''; el(box + '_hidden').value = '';
    if (by == 'Group') el('HiddenField_Group').value = picked[box].map(function (p) { return p.split(';')[0]; }).join(',');
    CallServer(by + '~' + picked[box].join(',') + (by == 'Group' ? '~' + el('ddlGroup').value : ''), '');
}
function ReceiveServerData(result) {
    var at = result.indexOf('~'), kind = result.substring(0, at);
    if (kind == 'Clients') el('HiddenField_Client').value = result.substring(at + 1);
    if (kind == 'ScripsExchange') el('HiddenField_ScripsExchange').value = result.substring(at + 1);
}
function alertshow(n) {
    alert(['', 'No contract note number was generated.', 'Trades of another settlement type.', 'The contract note numbers were deleted.'][n]);
}
function display() { el('display').style.display = ''; }
window.onload = Show;
</script>
</head>
<body>
<form id="form1" runat="server"><asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:HiddenField ID="HiddenField_SettType" runat="server" /><asp:HiddenField ID="HiddenField_Client" runat="server" />
<asp:HiddenField ID="HiddenField_ScripsExchange" runat="server" /><asp:HiddenField ID="HiddenField_Group" runat="server" />
<p id="msg"></p>
<p>For <dxe:ASPxDateEdit ID="dtfor" runat="server" /> settlement type <span id="litSettlementTypeCurrent" runat="server"></span></p>
<p>By <asp:DropDownList ID="ddlGroupBy" runat="server" onchange="GroupByChange()"><asp:ListItem>Clients</asp:ListItem><asp:ListItem>Branch</asp:ListItem><asp:ListItem>Group</asp:ListItem></asp:DropDownList></p>
<p id="rowOther"><asp:RadioButton ID="RadioBtnOtherGroupByAll" runat="server" GroupName="other" Text="All" Checked="true" />
<asp:RadioButton ID="RadioBtnOtherGroupBySelected" runat="server" GroupName="other" Text="Selected" /></p>
<p id="rowGroup"><asp:Button ID="BtnGroup" runat="server" Text="Group types" OnClick="BtnGroup_Click" /> <asp:DropDownList ID="ddlGroup" runat="server" />
<asp:RadioButton ID="RadioBtnGroupAll" runat="server" GroupName="group" Text="All" Checked="true" />
<asp:RadioButton ID="RadioBtnGroupSelected" runat="server" GroupName="group" Text="Selected" /></p>
<p>Pick <input type="text" id="txtWho" onkeyup="CallAjax(this,'GenericAjaxList',event,WhoSpec())" /><input type="hidden" id="txtWho_hidden" />
<input type="button" value="Add" onclick="AddItem('txtWho')" /> <span id="txtWho_picked"></span></p>
<p>Scrips <asp:RadioButton ID="rdbScripAll" runat="server" GroupName="scrip" Text="All" Checked="true" />
<asp:RadioButton ID="rdbScripSelected" runat="server" GroupName="scrip" Text="Selected" />
<input type="text" id="txtScrip" onkeyup="CallAjax(this,'GenericAjaxList',event,'Instrument~<%= Session["ExchangeSegmentID"] %>')" /><input type="hidden" id="txtScrip_hidden" />
<input type="button" value="Add" onclick="AddItem('txtScrip')" /> <span id="txtScrip_picked"></span></p>
<p><asp:CheckBox ID="chkreuse" runat="server" Text="Reuse deleted numbers" />
<asp:DropDownList ID="ddlGeneration" runat="server" onchange="Show()"><asp:ListItem Value="1">Generate</asp:ListItem><asp:ListItem Value="2">Delete</asp:ListItem></asp:DropDownList>
<asp:Button ID="btnshow" runat="server" Text="Generate" OnClick="btnshow_Click" /><asp:Button ID="btnremove" runat="server" Text="Delete" OnClick="btnremove_Click" /></p>
<div id="display" runat="server" style="display:none"></div>
</form>
</body>
</html>
