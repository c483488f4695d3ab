<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Closingrateiframe.aspx.cs" Inherits="management_Closingrateiframe" %>
<html>
<head>
<title>Import Custom Interest JV</title>
<script type="text/javascript" src="../common.js"></script>
<script type="text/javascript">
function PageLoad(){document.getElementById('trXL').style.display='none';}
function FnShowlnk(){document.getElementById('trXL').style.display='';}
</script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<table>
<tr><td>Type</td><td><dxe:ASPxComboBox ID="ComboReImpOrDel" runat="server"><asp:ListItem Value="G" Text="Generate" /><asp:ListItem Value="D" Text="Delete" /></dxe:ASPxComboBox></td></tr>
<tr><td>File</td><td><asp:FileUpload ID="FileControle" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /> <asp:Button ID="btnhide" runat="server" Text="Sample File" OnClick="btnhide_Click" /></td></tr>
<tr><td colspan="2"><asp:Label ID="importstatus" runat="server" /></td></tr>
<tr id="trXL"><td colspan="2"><asp:Button ID="btnhideXL" runat="server" Text="Export Result to Excel" OnClick="btnhideXL_Click" /></td></tr>
</table>
</form>
</body>
</html>
