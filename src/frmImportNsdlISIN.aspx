<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmImportNsdlISIN.aspx.cs" Inherits="management_frmImportNsdlISIN" %>
<!DOCTYPE html>
<html>
<head>
<title>Import NSDL ISIN</title>
<script type="text/javascript" src="../common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<table>
<tr><td>NSDL ISIN File:</td><td><asp:FileUpload ID="FileUpload1" runat="server" /></td></tr>
<tr><td>Commodity:</td><td><asp:CheckBox ID="CheckBox1" runat="server" /></td></tr>
<tr><td>Version:</td><td><asp:DropDownList ID="ddlVersion" runat="server"><asp:ListItem Value="1" Text="Version 1" /><asp:ListItem Value="2" Text="Version 2" /></asp:DropDownList></td></tr>
<tr><td></td><td><asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" /></td></tr>
<tr><td colspan="2"><asp:Label ID="lblImportStatus" runat="server" /></td></tr>
</table>
</form>
</body>
</html>
