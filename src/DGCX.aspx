<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DGCX.aspx.cs" Inherits="management_SettlementTax_DGCX" %>
<html>
<head runat="server">
<title>Settlement Fee</title>
<script type="text/javascript" src="../common.js"></script>
<script type="text/javascript">
function show(id,on){document.getElementById(id).style.display=on?'':'none';}
function Page_Load(){Scrip(document.getElementById('radScripSelected').checked?'b':'a');OnTaxChangedFromPage(document.getElementById('ddlRateType').value);}
function Scrip(a){show('trProduct',a=='b');}
function OnTaxChangedFromPage(n){show('trCalc1',n!='2');['trCalc2','trDec','trRound','trMin','trMax'].forEach(function(r){show(r,n=='2');});}
function HideAfterReload(){Page_Load();}
function v(id){return document.getElementById(id).value.trim();}
function textValidation(){if(v('TxtFeeRate')==''||isNaN(v('TxtFeeRate'))){alert('Please enter a valid Fee Rate.');return false;}
if(document.getElementById('radScripSelected').checked&&v('TxtProduct_hidden')==''){alert('Please select a Product from the list.');return false;}
if(v('ddlRateType')=='2'&&(isNaN(v('TxtMinAmount'))||isNaN(v('TxtMaxAmount')))){alert('Please enter valid Min and Max Per Unit amounts.');return false;}
if(!/^\d\d-\d\d-\d{4}$/.test(v('dtFrom'))){alert('Please enter From Date as dd-mm-yyyy.');return false;}return true;}
function winclose(){parent.editwin.close();}
function ALERT(){alert('A rate from this date already exists.');}
var selected={};
function ReceiveServerData(rValue,context){var a=rValue.split('~');selected[a[0]]=a[1];}
</script>
</head>
<body onload="Page_Load()">
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:SqlDataSource ID="dsCompany" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" ProviderName="System.Data.SqlClient" SelectCommand="select cmp_internalid, cmp_Name from tbl_master_company" />
<asp:SqlDataSource ID="dsSegment" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>" ProviderName="System.Data.SqlClient" SelectCommand="select e.exch_internalId, s.seg_name from tbl_master_companyexchange e join tbl_master_segment s on s.seg_id=e.exch_segid where e.exch_compId=@cmp">
<SelectParameters><asp:SessionParameter Name="cmp" SessionField="LastCompany" /></SelectParameters>
</asp:SqlDataSource>
<table>
<tr><td>Company</td><td><dxe:ASPxComboBox ID="ddlcmpname" runat="server" DataSourceID="dsCompany" DataTextField="cmp_Name" DataValueField="cmp_internalid" /></td></tr>
<tr><td>Segment</td><td><dxe:ASPxComboBox ID="ddlsegment" runat="server" DataSourceID="dsSegment" DataTextField="seg_name" DataValueField="exch_internalId" /></td></tr>
<tr><td><asp:Label ID="lbl6" runat="server" Text="Group" /></td><td><asp:TextBox ID="txtGroup" runat="server" autocomplete="off" /><asp:TextBox ID="txtGroup_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Asset Type</td><td><asp:DropDownList ID="ddlAssetType" runat="server"><asp:ListItem Value="ANY" Text="Any" /><asp:ListItem Value="CUR" Text="Currency" /><asp:ListItem Value="COM" Text="Commodity" /><asp:ListItem Value="IDX" Text="Index" /></asp:DropDownList></td></tr>
<tr><td>Product Type</td><td><asp:DropDownList ID="ddlProductType" runat="server"><asp:ListItem Value="ANY" Text="Any" /><asp:ListItem Value="FUT" Text="Futures" /><asp:ListItem Value="OPT" Text="Options" /></asp:DropDownList></td></tr>
<tr><td>Scrip</td><td><asp:RadioButton ID="radScripAll" runat="server" GroupName="Scrip" Text="All" Checked="true" onclick="Scrip('a')" /><asp:RadioButton ID="radScripSelected" runat="server" GroupName="Scrip" Text="Selected" onclick="Scrip('b')" /></td></tr>
<tr id="trProduct"><td>Product</td><td><asp:TextBox ID="TxtProduct" runat="server" autocomplete="off" onkeyup="CallAjax(this,'GenericAjaxList',event,'UnderLyingAssets$A$')" /><asp:TextBox ID="TxtProduct_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Exchange</td><td><asp:TextBox ID="TxtExchange" runat="server" autocomplete="off" onkeyup="CallAjax(this,'GenericAjaxList',event,'ExchangesDetail')" /><asp:TextBox ID="TxtExchange_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Trade Type</td><td><asp:DropDownList ID="DdlTradeType" runat="server"><asp:ListItem Value="0" Text="All" /><asp:ListItem Value="1" Text="Square-Off" /><asp:ListItem Value="2" Text="Carry Forward" /><asp:ListItem Value="3" Text="Delivery" /></asp:DropDownList></td></tr>
<tr><td>Transaction Type</td><td><asp:DropDownList ID="ddlTransactionType" runat="server"><asp:ListItem Value="0" Text="All" /><asp:ListItem Value="1" Text="Buy" /><asp:ListItem Value="2" Text="Sell" /></asp:DropDownList></td></tr>
<tr><td>Fee Rate</td><td><asp:TextBox ID="TxtFeeRate" runat="server" /></td></tr>
<tr><td>Rate Type</td><td><dxe:ASPxComboBox ID="ddlRateType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlRateType_SelectedIndexChanged"><asp:ListItem Value="1" Text="Flat" /><asp:ListItem Value="2" Text="Percentage" /></dxe:ASPxComboBox></td></tr>
<tr id="trCalc1"><td>Calculated On</td><td><asp:DropDownList ID="ddlcalculatedOn" runat="server"><asp:ListItem Value="1" Text="Lots" /><asp:ListItem Value="2" Text="Price Units" /></asp:DropDownList></td></tr>
<tr id="trCalc2"><td>Calculated On</td><td><asp:DropDownList ID="ddlcalculatedOn1" runat="server"><asp:ListItem Value="3" Text="Market-Value" /><asp:ListItem Value="4" Text="Unit-Price" /></asp:DropDownList></td></tr>
<tr id="trDec"><td>Decimals</td><td><asp:DropDownList ID="DdlDecimalPoint" runat="server"><asp:ListItem Value="0" /><asp:ListItem Value="1" /><asp:ListItem Value="2" /><asp:ListItem Value="3" /><asp:ListItem Value="4" /></asp:DropDownList></td></tr>
<tr id="trRound"><td>Round Off</td><td><asp:DropDownList ID="DdlroundPattern" runat="server"><asp:ListItem Value="1" Text="Nearest" /><asp:ListItem Value="2" Text="Higher" /><asp:ListItem Value="3" Text="Lower" /></asp:DropDownList></td></tr>
<tr id="trMin"><td>Min Per Unit</td><td><asp:TextBox ID="TxtMinAmount" runat="server" /></td></tr>
<tr id="trMax"><td>Max Per Unit</td><td><asp:TextBox ID="TxtMaxAmount" runat="server" /></td></tr>
<tr><td>Charge Currency</td><td><asp:TextBox ID="TxtCurrency" runat="server" autocomplete="off" onkeyup="CallAjax(this,'GenericAjaxList',event,'CurrencyDetail')" /><asp:TextBox ID="TxtCurrency_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Service Tax Applicable</td><td><asp:DropDownList ID="ddlTaxApplicable" runat="server"><asp:ListItem Value="1" Text="Yes" /><asp:ListItem Value="0" Text="No" /></asp:DropDownList></td></tr>
<tr><td>From Date</td><td><dxe:ASPxDateEdit ID="dtFrom" runat="server" /></td></tr>
<tr><td>To Date</td><td><dxe:ASPxDateEdit ID="dtTo" runat="server" /></td></tr>
<tr><td colspan="2"><asp:HiddenField ID="hdType" runat="server" /><asp:Button ID="Button1" runat="server" Text="Save" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
