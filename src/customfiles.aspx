<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="customfiles.aspx.cs" Inherits="management_customfiles" %>
<html>
<head>
<title>Custom Files</title>
<script type="text/javascript" src="../common.js"></script>
<script type="text/javascript">
function Page_Load(){document.getElementById('txtClient').focus();}
function norecord(){alert('No Record Found');}
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<table>
<tr><td>From Date</td><td><dxe:ASPxDateEdit ID="dtfrom" runat="server" /></td></tr>
<tr><td>To Date</td><td><dxe:ASPxDateEdit ID="dtto" runat="server" /></td></tr>
<tr><td>Client</td><td><asp:TextBox ID="txtClient" runat="server" autocomplete="off" onkeyup="ajax_showOptions(this,'ShowClientFORMarginStocks',event,'Clients')" /><asp:TextBox ID="txtClient_hidden" runat="server" style="display:none" /></td></tr>
<tr><td>File Type</td><td><asp:DropDownList ID="cmbfiletype" runat="server"><asp:ListItem Value="TRADE" Text="Trade File" /></asp:DropDownList></td></tr>
<tr><td></td><td><asp:Button ID="btnshow" runat="server" Text="Generate" OnClick="btnshow_Click" /></td></tr>
</table>
</form>
</body>
</html>
