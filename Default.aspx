<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>Back Office</title>
<script type="text/javascript">
var editwin = { close: function () { document.getElementById('frame').src = 'about:blank'; } };
function PopulateGrid(id) { }
function URL() { window.location.href = '/Default.aspx'; }
function openPage(page, query) { document.getElementById('frame').src = '/Default.aspx?go=' + encodeURIComponent(page) + '&q=' + encodeURIComponent(query || ''); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:Panel ID="pnlSignIn" runat="server">
<table>
<tr><td>User</td><td><asp:TextBox ID="txtUser" runat="server" /></td></tr>
<tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
<tr><td></td><td><asp:Button ID="btnSignIn" runat="server" Text="Sign in" OnClick="btnSignIn_Click" /></td></tr>
</table>
<asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
</asp:Panel>
<asp:Panel ID="pnlSegment" runat="server" Visible="false">
<table>
<tr><td>Company</td><td><asp:DropDownList ID="ddlCompany" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCompany_SelectedIndexChanged" /></td></tr>
<tr><td>Segment</td><td><asp:DropDownList ID="ddlSegment" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="btnContinue" runat="server" Text="Continue" OnClick="btnContinue_Click" /></td></tr>
</table>
</asp:Panel>
<asp:Panel ID="pnlMenu" runat="server" Visible="false">
<asp:Label ID="lblSession" runat="server" /> <a href="Default.aspx?signout=1">Sign out</a>
<table>
<tr><td><a href="javascript:openPage('RebuildCommCurrency.aspx')">Rebuild demat positions and stocks</a></td></tr>
<tr><td><a href="javascript:openPage('cdslBPList.aspx')">Import CDSL BP list / CM</a></td></tr>
<tr><td><a href="javascript:openPage('frmImportNsdlISIN.aspx')">Import NSDL ISIN</a></td></tr>
<tr><td><a href="javascript:openPage('frm_ImportXSD0n.aspx')">Import NSE CD market statistics</a></td></tr>
<tr><td><a href="javascript:openPage('Closingrateiframe.aspx')">Import custom interest JV</a></td></tr>
<tr><td><a href="javascript:openPage('Reco_OrbisTrades.aspx')">Orbis NSE FO trade reconciliation</a></td></tr>
<tr><td><a href="javascript:openPage('Assetmapping.aspx', document.getElementById('qAsset').value)">Asset mapping</a> <input id="qAsset" value="id=Add" /></td></tr>
<tr><td><a href="javascript:openPage('DGCX.aspx', document.getElementById('qFee').value)">Settlement fee</a> <input id="qFee" value="id=ADD" /></td></tr>
<tr><td><a href="javascript:openPage('FXRateEntryRootPopup.aspx', document.getElementById('qFx').value)">FX rate</a> <input id="qFx" size="60" value="id=Add&dt=<%= DateTime.Today.ToString("MM/dd/yyyy") %>" /></td></tr>
<tr><td><a href="javascript:openPage('HRrecruitmentagent_general.aspx', document.getElementById('qAgent').value)">Recruitment agent</a> <input id="qAgent" value="id=ADD" /></td></tr>
<tr><td><a href="javascript:openPage('dpacc.aspx', document.getElementById('qDp').value)">Special DP account</a> <input id="qDp" value="id=ADD/9" /> (ADD/9 NSDL, ADD/1 CDSL, or an id)</td></tr>
<tr><td><a href="javascript:openPage('Exch_Product_Details.aspx')">Exchange trades import details</a></td></tr>
<tr><td><a href="javascript:openPage('changeclienttradesNSE.aspx')">Change client trades</a></td></tr>
<tr><td><a href="javascript:openPage('customfiles.aspx')">Custom export files</a></td></tr>
</table>
<iframe id="frame" name="frame" style="width:100%;height:600px;border:1px solid #999"></iframe>
</asp:Panel>
</form>
</body>
</html>
