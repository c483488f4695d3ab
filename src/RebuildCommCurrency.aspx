<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RebuildCommCurrency.aspx.cs" Inherits="management_RebuildCommCurrency" %>
<!DOCTYPE html>
<html>
<head>
<title>Rebuild Commission Currency</title>
<script type="text/javascript" src="../common.js"></script>
</head>
<body>
<form id="form1" runat="server">
<table>
<tr><td><asp:Button ID="btnRebuild" runat="server" Text="Rebuild" OnClick="btnRebuild_Click" /></td></tr>
<tr><td><asp:Label ID="lblStatus" runat="server" /></td></tr>
</table>
</form>
</body>
</html>
