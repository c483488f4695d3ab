<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Exch_Product_Details.aspx.cs" Inherits="management_Exch_Product_Details" %>
<html>
<head id="Head1" runat="server">
<title>Exchange Trades Details</title>
<script type="text/javascript" src="../common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<asp:HiddenField ID="hdnDate" runat="server" />
<table id="tblShowDt" runat="server">
<tr><td>
<dxtc:ASPxPageControl ID="pageControl" runat="server">
<dxtc:TabPage runat="server" Name="TerminalID" Text="Terminal ID">
<table>
<tr><td><asp:Label ID="lblMSG" runat="server" Text="Select the Terminal IDs whose trades are to be removed" /></td></tr>
<tr><td><asp:CheckBoxList ID="chkTerminalID" runat="server" RepeatColumns="5" /></td></tr>
<tr><td><asp:Button ID="btnTerminalIDRemove" runat="server" Text="Remove" OnClick="btnTerminalIDRemove_Click" /></td></tr>
</table>
</dxtc:TabPage>
<dxtc:TabPage runat="server" Name="UCC" Text="UCC">
<table>
<tr><td colspan="2"><asp:Label ID="lblMSG1" runat="server" Text="Select the UCCs whose trades are to be removed or given a client" /></td></tr>
<tr><td colspan="2"><asp:CheckBoxList ID="chkUcc" runat="server" RepeatColumns="5" /></td></tr>
<tr><td><asp:Button ID="btnUccRemove" runat="server" Text="Remove" OnClick="btnUccRemove_Click" /> <asp:Button ID="btnChangeClient" runat="server" Text="Change Client" OnClick="btnChangeClient_Click" /></td>
<td id="td_CustTxt" runat="server">Client <asp:TextBox ID="txtClient" runat="server" autocomplete="off" onkeyup="ajax_showOptions(this,'ShowClientFORMarginStocks',event,'Clients')" /><asp:TextBox ID="txtClient_hidden" runat="server" style="display:none" /> <asp:Button ID="btnCust" runat="server" Text="Save" OnClick="btnCust_Click" /></td></tr>
</table>
</dxtc:TabPage>
</dxtc:ASPxPageControl>
</td></tr>
<tr><td>
<asp:GridView ID="gridCheque" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnPageIndexChanging="gridCheque_PageIndexChanging" EmptyDataText="No Record Found">
<Columns>
<asp:BoundField DataField="ComExchangeTrades_CustomerUcc" HeaderText="UCC" />
<asp:BoundField DataField="ClientName" HeaderText="Client Name" />
</Columns>
</asp:GridView>
</td></tr>
</table>
</form>
</body>
</html>
