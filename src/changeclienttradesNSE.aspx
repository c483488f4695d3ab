<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="changeclienttradesNSE.aspx.cs" Inherits="management_changeclienttradesNSE" %>
<html>
<head>
<title>Change Client Trades</title>
<script type="text/javascript" src="../common.js"></script>
<script type="text/javascript">
function g(i){return document.getElementById(i);}
function Page_Load(){hideSel();g('divGrid').style.display=g('grdtradechange')?'':'none';}
function showSel(c){g('cmbsearchOption').value=c;g('lstSlection').options.length=0;g('trSel').style.display='';}
function hideSel(){g('trSel').style.display='none';}
function AddSel(){var t=g('txtSelectionID'),h=g('txtSelectionID_hidden');if(t.value=='')return;g('lstSlection').options.add(new Option(t.value,h.value||t.value));t.value='';h.value='';}
function RemoveSel(){var l=g('lstSlection');for(var i=l.options.length-1;i>=0;i--)if(l.options[i].selected)l.remove(i);}
function SendSel(){var l=g('lstSlection'),a=[];for(var i=0;i<l.options.length;i++)a.push(l.options[i].value+';'+l.options[i].text);if(a.length)CallServer(g('cmbsearchOption').value+'~'+a.join(','),'');l.options.length=0;hideSel();}
function ReceiveServerData(r,c){if(!r)return;var a=r.split('~'),k=a[0]=='ScripsExchangeFO'?'Instrument':a[0];g('HiddenField_'+k).value=a[1];if(a.length>2)g('HiddenField_SelectedFOIdentifier').value=a[2];}
function alertstatus(n){var m={'1':'Trades changed successfully','2':'No Record Found','3':'Contract notes are issued for these trades: they cannot be changed','4':'Please select Client From and Client To'};if(m[n])alert(m[n]);if(n=='1'||n=='2'||n=='5')g('divGrid').style.display='none';}
function fngridbind(t){g('DIVdisplayPERIOD').innerHTML=t;g('divGrid').style.display='';}
function PopUpOpenForShowSummary(){g('frmSummary').src='TradeChangeSummary.aspx?t='+new Date().getTime();g('divPop').style.display='';}
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:HiddenField ID="HiddenField_ScripsExchange" runat="server" /><asp:HiddenField ID="HiddenField_OrdernoCriteria" runat="server" /><asp:HiddenField ID="HiddenField_TerminalIdCriteria" runat="server" /><asp:HiddenField ID="HiddenField_CTCLIdCriteria" runat="server" />
<asp:HiddenField ID="HiddenField_CliCustomerucc" runat="server" /><asp:HiddenField ID="HiddenField_SelectedFOIdentifier" runat="server" /><asp:HiddenField ID="HiddenField_Product" runat="server" /><asp:HiddenField ID="HiddenField_Instrument" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<table>
<tr><td>Date</td><td><dxe:ASPxDateEdit ID="dtFor" runat="server" /></td></tr>
<tr><td>Client From</td><td><asp:TextBox ID="txtClientFrom" runat="server" autocomplete="off" /><asp:TextBox ID="txtClientFrom_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Client To</td><td><asp:TextBox ID="txtClientTo" runat="server" autocomplete="off" onkeyup="ajax_showOptions(this,'ShowClientFORMarginStocks',event,'Clients')" /><asp:TextBox ID="txtClientTo_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Scrips</td><td><asp:RadioButton ID="rdbScripAll" runat="server" GroupName="scrip" Text="All" Checked="true" onclick="hideSel()" /><asp:RadioButton ID="rdbScripSelected" runat="server" GroupName="scrip" Text="Selected" onclick="showSel('ScripsExchange')" /></td></tr>
<tr><td>F&amp;O By</td><td><asp:RadioButton ID="rdbAssets" runat="server" GroupName="fo" Text="Underlying" Checked="true" /><asp:RadioButton ID="rdbscrips" runat="server" GroupName="fo" Text="Instruments" /></td></tr>
<tr><td>Underlying</td><td><asp:RadioButton ID="rdbunderlyingall" runat="server" GroupName="und" Text="All" Checked="true" onclick="hideSel();g('HiddenField_SelectedFOIdentifier').value=''" /><asp:RadioButton ID="rdbunderlyingselected" runat="server" GroupName="und" Text="Selected" onclick="showSel('Product')" /></td></tr>
<tr><td>Instruments</td><td><asp:RadioButton ID="rdInstrumentAll" runat="server" GroupName="ins" Text="All" Checked="true" onclick="hideSel();g('HiddenField_SelectedFOIdentifier').value=''" /><asp:RadioButton ID="rdInstrumentSelected" runat="server" GroupName="ins" Text="Selected" onclick="showSel('ScripsExchange')" />
<asp:DropDownList ID="cmbinstrutype" runat="server"><asp:ListItem Value="0" Text="All" /><asp:ListItem Value="1" Text="Futures" /><asp:ListItem Value="2" Text="Options" /></asp:DropDownList></td></tr>
<tr><td>Order No.</td><td><asp:RadioButton ID="rdbAllOrder" runat="server" GroupName="ord" Text="All" Checked="true" onclick="hideSel()" /><asp:RadioButton ID="rdbOrderSelected" runat="server" GroupName="ord" Text="Selected" onclick="showSel('OrdernoCriteria')" /></td></tr>
<tr><td>Terminal Id</td><td><asp:RadioButton ID="rdbTerminalAll" runat="server" GroupName="ter" Text="All" Checked="true" onclick="hideSel()" /><asp:RadioButton ID="rdbTerminalSelected" runat="server" GroupName="ter" Text="Selected" onclick="showSel('TerminalIdCriteria')" /></td></tr>
<tr><td>CTCL Id</td><td><asp:RadioButton ID="rdbCTCLALL" runat="server" GroupName="ctcl" Text="All" Checked="true" onclick="hideSel()" /><asp:RadioButton ID="rdbCTCLSelected" runat="server" GroupName="ctcl" Text="Selected" onclick="showSel('CTCLIdCriteria')" /></td></tr>
<tr><td>A/c Type</td><td><asp:RadioButton ID="rdbBothACType" runat="server" GroupName="act" Text="Both" Checked="true" /><asp:RadioButton ID="rdbCliACType" runat="server" GroupName="act" Text="Client" /><asp:RadioButton ID="rdbProACType" runat="server" GroupName="act" Text="Pro" /></td></tr>
<tr><td>A/c Code</td><td><asp:RadioButton ID="rdallAccode" runat="server" GroupName="acc" Text="All" Checked="true" onclick="hideSel()" /><asp:RadioButton ID="rdSeclectedAccode" runat="server" GroupName="acc" Text="Selected" onclick="showSel('CliCustomerucc')" /></td></tr>
<tr><td>Trade Type</td><td><asp:RadioButton ID="rdbtradetypeall" runat="server" GroupName="tt" Text="All" Checked="true" /><asp:RadioButton ID="rdbtradetypebuy" runat="server" GroupName="tt" Text="Buy" /><asp:RadioButton ID="rdbtradetypesell" runat="server" GroupName="tt" Text="Sell" /></td></tr>
<tr><td>Trade Time</td><td><dxe:ASPxTextBox ID="txtfromtime" runat="server" Text="00:00:00" /> to <dxe:ASPxTextBox ID="txttotime" runat="server" Text="23:59:59" /></td></tr>
<tr><td>Mkt Price</td><td><dxe:ASPxTextBox ID="txtmktpricefrom" runat="server" Text="0.0000" /> to <dxe:ASPxTextBox ID="txtmktpriceto" runat="server" Text="0.0000" /></td></tr>
<tr><td>Sort Order</td><td><asp:RadioButton ID="rdSororder1" runat="server" GroupName="so" Text="Scrip" Checked="true" /><asp:RadioButton ID="rdSororder2" runat="server" GroupName="so" Text="Order No." /><asp:RadioButton ID="rdSororder3" runat="server" GroupName="so" Text="Trade Time" /></td></tr>
<tr><td></td><td><asp:CheckBox ID="chkdisplay" runat="server" Text="Display Trades" /><asp:CheckBox ID="ChkSummary" runat="server" Text="Summary" /><asp:CheckBox ID="ChkExchange" runat="server" Text="Report to Exchange" /></td></tr>
<tr><td></td><td><asp:Button ID="btnShow" runat="server" Text="Show" OnClick="btnShow_Click" /><asp:Button ID="btngeneratetrade" runat="server" Text="Change All Trades" OnClick="btngeneratetrade_Click" /><asp:Button ID="btnexcelopen" runat="server" Text="Export To Excel" OnClick="btnexcelopen_Click" /></td></tr>
</table>
</ContentTemplate><Triggers><asp:PostBackTrigger ControlID="btnexcelopen" /></Triggers></asp:UpdatePanel>
<table><tr id="trSel"><td>Select</td><td>
<asp:DropDownList ID="cmbsearchOption" runat="server" onchange="g('lstSlection').options.length=0"><asp:ListItem Value="ScripsExchange" Text="Scrips" /><asp:ListItem Value="Product" Text="Underlying" /><asp:ListItem Value="OrdernoCriteria" Text="Order No." /><asp:ListItem Value="TerminalIdCriteria" Text="Terminal Id" /><asp:ListItem Value="CTCLIdCriteria" Text="CTCL Id" /><asp:ListItem Value="CliCustomerucc" Text="A/c Code" /></asp:DropDownList>
<asp:TextBox ID="txtSelectionID" runat="server" autocomplete="off" onkeyup="ajax_showOptions(this,'ShowClientFORMarginStocks',event,g('cmbsearchOption').value)" /><asp:TextBox ID="txtSelectionID_hidden" runat="server" style="display:none" />
<input type="button" value="Add" onclick="AddSel()" /><asp:ListBox ID="lstSlection" runat="server" Rows="5" /><input type="button" value="Remove" onclick="RemoveSel()" /><input type="button" value="Done" onclick="SendSel()" />
</td></tr></table>
<asp:UpdateProgress ID="UpdateProgress1" runat="server"><ProgressTemplate>Please wait...</ProgressTemplate></asp:UpdateProgress>
<div id="divGrid">
<div id="DIVdisplayPERIOD" runat="server"></div>
<asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
<asp:Button ID="btnChangeAll" runat="server" Text="Change All" OnClick="btnChangeAll_Click" /><asp:Button ID="btnChangeSelected" runat="server" Text="Change Selected" OnClick="btnChangeSelected_Click" /><asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" /><asp:Button ID="btnShowSumary" runat="server" Text="Summary" OnClick="btnShowSumary_Click" />
<input type="button" value="Summary with Avg. Price" onclick="CbpComon.PerformCallback('Summary')" /><input type="button" value="Clear Checks" onclick="CbpComon.PerformCallback('DeSelectAll')" />
<dxcp:ASPxCallbackPanel ID="CbpComon" runat="server" ClientInstanceName="CbpComon" OnCallback="CbpComon_Callback" ClientSideEvents-EndCallback="function(s,e){g('divSummary').innerHTML=s.cpSummary||'';}">
<asp:GridView ID="grdtradechange" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:TemplateField><HeaderTemplate><asp:CheckBox ID="chkAll" runat="server" AutoPostBack="true" OnCheckedChanged="CheckUnCheckAll" /></HeaderTemplate>
<ItemTemplate><dxe:ASPxCheckBox ID="chkSelect" runat="server" /><span style="display:none"><asp:Label ID="lblcustid" runat="server" Text='<%# Eval("CustTransactionID") %>' /><asp:Label ID="lblexchid" runat="server" Text='<%# Eval("ExchangeTradesID") %>' /><asp:Label ID="lblprdid" runat="server" Text='<%# Eval("PRODUCTID") %>' /></span></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Scrip"><ItemTemplate><asp:Label ID="lblinstrument" runat="server" Text='<%# Eval("instrument") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="orderno" HeaderText="Order No." />
<asp:BoundField DataField="tradeno" HeaderText="Trade No." />
<asp:BoundField DataField="TRADETIME" HeaderText="Trade Time" />
<asp:BoundField DataField="Terminalid" HeaderText="Terminal Id" />
<asp:BoundField DataField="CTCLID" HeaderText="CTCL Id" />
<asp:TemplateField HeaderText="Flag"><ItemTemplate><asp:Label ID="lblflag" runat="server" Text='<%# Eval("flag") %>' /></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="actype" HeaderText="A/c Code" />
<asp:TemplateField HeaderText="Quantity"><ItemTemplate><asp:Label ID="lblqty" runat="server" Text='<%# Eval("PriceQuantityDISPLAY") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Mkt Price"><ItemTemplate><asp:Label ID="lblUnitPrice" runat="server" Text='<%# Eval("PriceDISPLAY") %>' /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
</dxcp:ASPxCallbackPanel>
</ContentTemplate></asp:UpdatePanel>
<asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate>
<asp:Button ID="btnChangeAll1" runat="server" Text="Change All" OnClick="btnChangeAll1_Click" /><asp:Button ID="btnChangeSelected1" runat="server" Text="Change Selected" OnClick="btnChangeSelected1_Click" /><asp:Button ID="btnCancel1" runat="server" Text="Cancel" OnClick="btnCancel1_Click" />
</ContentTemplate></asp:UpdatePanel>
</div>
<div id="divSummary"></div>
<div id="divPop" style="display:none;position:absolute;top:40px;left:40px;background:#fff;border:1px solid #99c;padding:4px"><a href="javascript:void(g('divPop').style.display='none')">Close</a><br /><iframe id="frmSummary" style="width:520px;height:320px;border:0"></iframe></div>
</form>
</body>
</html>
