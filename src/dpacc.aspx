<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="dpacc.aspx.cs" Inherits="management_dpacc" %>
<html>
<head runat="server">
<title>Special DP Account</title>
<script type="text/javascript" src="../common.js"></script>
<script type="text/javascript">
function Validate(){var h=document.getElementById('hdn_IsValidate');h.value='F';
if(document.getElementById('txtid').value==''){alert('Please enter DP ID.');return false;}
if(document.getElementById('txtaccid').value==''){alert('Please enter Account ID.');return false;}
h.value='T';return true;}
</script>
</head>
<body>
<form id="form1" runat="server">
<table>
<tr><td>Company</td><td><asp:Label ID="lbl52" runat="server" /></td></tr>
<tr><td>Group</td><td><dxe:ASPxComboBox ID="ddlcmpgroup" runat="server" /></td></tr>
<tr><td>DP ID</td><td><asp:TextBox ID="txtid" runat="server" /></td></tr>
<tr><td>DP Name</td><td><asp:TextBox ID="txtname" runat="server" autocomplete="off" /></td></tr>
<tr><td>Account ID</td><td><asp:TextBox ID="txtaccid" runat="server" /></td></tr>
<tr><td>Account Name</td><td><asp:TextBox ID="txtaccname" runat="server" /></td></tr>
<tr><td>CM BP ID</td><td><asp:TextBox ID="txtcmbpid" runat="server" /></td></tr>
<tr><td>CM Code</td><td><asp:TextBox ID="txtcmcode" runat="server" /></td></tr>
<tr><td>TM Code</td><td><asp:TextBox ID="txttmcode" runat="server" /></td></tr>
<tr><td colspan="2"><asp:HiddenField ID="hdn_IsValidate" runat="server" /><asp:Button ID="Button1" runat="server" Text="Save" OnClientClick="return Validate();" OnClick="Button1_Click" /></td></tr>
</table>
</form>
</body>
</html>
