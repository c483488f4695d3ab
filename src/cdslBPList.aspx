<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="cdslBPList.aspx.cs" Inherits="management_Import_cdslBPList" %>
<!DOCTYPE html>
<html>
<head>
<title>Import CDSL BP List</title>
<script type="text/javascript" src="../common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:Panel ID="Panelmain" runat="server">
<table>
<tr><td>File Type:</td><td><asp:DropDownList ID="DropDownList1" runat="server"><asp:ListItem Value="cdslbp" Text="CDSL BP List" /><asp:ListItem Value="cdslcm" Text="CDSL CM" /></asp:DropDownList></td></tr>
<tr><td>File:</td><td><asp:FileUpload ID="OFDSelectFile" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
<tr><td colspan="2"><asp:Label ID="importstatus" runat="server" /></td></tr>
</table>
</asp:Panel>
</form>
</body>
</html>
