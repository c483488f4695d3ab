<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_ImportXSD0n.aspx.cs" Inherits="management_frm_ImportXSD0n" %>
<!DOCTYPE html>
<html>
<head>
<title>Import NSE CD SD0n</title>
<script type="text/javascript" src="../common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<table>
<tr><td>NSE CD File:</td><td><asp:FileUpload ID="MarketStatsSelectFile" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
<tr id="trYesNo" runat="server"><td>File already imported. Import again?</td><td><asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" /> <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td></tr>
</table>
<asp:HiddenField ID="hdfname" runat="server" />
</form>
</body>
</html>
