<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Assetmapping.aspx.cs" Inherits="management_Assetmapping" %>
<html>
<head runat="server">
<title>Asset Mapping</title>
<script type="text/javascript" src="../common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<table>
<tr><td>Asset</td><td><asp:TextBox ID="txtasset" runat="server" autocomplete="off" /><asp:TextBox ID="txtasset_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Exchange</td><td><asp:TextBox ID="txtexchange" runat="server" autocomplete="off" /><asp:TextBox ID="txtexchange_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Broker</td><td><asp:TextBox ID="txtbroker" runat="server" autocomplete="off" /><asp:TextBox ID="txtbroker_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Asset Code</td><td><asp:TextBox ID="txtastcode" runat="server" /></td></tr>
<tr><td>Quote Currency</td><td><asp:TextBox ID="txtcurrency" runat="server" autocomplete="off" /><asp:TextBox ID="txtcurrency_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>Trading Lot</td><td><asp:TextBox ID="txttrdlot" runat="server" /><asp:DropDownList ID="drpdownuom" runat="server" /></td></tr>
<tr><td>Quote Lot</td><td><asp:TextBox ID="txtqlot" runat="server" /><asp:DropDownList ID="dropdownuomqot" runat="server" /></td></tr>
<tr><td>RTS Code</td><td><asp:TextBox ID="txtRtsCode" runat="server" /></td></tr>
<tr><td>X-Trade Code</td><td><asp:TextBox ID="txtXTrade" runat="server" /></td></tr>
</table>
<table id="Table1" runat="server">
<tr><td><asp:Label ID="lblAarnaCode" runat="server" Text="Aarna Code" /></td><td><asp:TextBox ID="txtAarnaCode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblBerkCode" runat="server" Text="Berk Code" /></td><td><asp:TextBox ID="txtBerkCode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblPhillipCode" runat="server" Text="Phillip Code" /></td><td><asp:TextBox ID="txtPhillipCode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblDGCXCode" runat="server" Text="DGCX Code" /></td><td><asp:TextBox ID="txtDGCXCode" runat="server" /></td></tr>
</table>
<table id="Table2" runat="server">
<tr><td><asp:Label ID="lblOrientCode" runat="server" Text="Orient Code" /></td><td><asp:TextBox ID="txtOrientCode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblBPICode" runat="server" Text="BPI Code" /></td><td><asp:TextBox ID="txtBPICode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblEDFCode" runat="server" Text="EDF Code" /></td><td><asp:TextBox ID="txtEDFCode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblNseFOCode" runat="server" Text="NSE FO Code" /></td><td><asp:TextBox ID="txtNseFOCode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblNseCDCode" runat="server" Text="NSE CD Code" /></td><td><asp:TextBox ID="txtNseCDCode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblMCXCode" runat="server" Text="MCX Code" /></td><td><asp:TextBox ID="txtMCXCode" runat="server" /></td></tr>
<tr><td><asp:Label ID="lblKGICode" runat="server" Text="KGI Code" /></td><td><asp:TextBox ID="txtKGICode" runat="server" /></td></tr>
</table>
<asp:Button ID="btnYes" runat="server" Text="Save" OnClick="btnYes_Click" />
<asp:Button ID="btnNo" runat="server" Text="Cancel" OnClick="btnNo_Click" />
</form>
</body>
</html>
