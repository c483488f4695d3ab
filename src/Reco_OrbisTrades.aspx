<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Reco_OrbisTrades.aspx.cs" Inherits="management_Reco_OrbisTrades" %>
<!DOCTYPE html>
<html>
<head>
<title>Reconcile Orbis Trades</title>
<script type="text/javascript" src="../common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<table>
<tr><td>Orbis NSE FO Trade File:</td><td><asp:FileUpload ID="OFDSelectFile" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="BtnGenerate" runat="server" Text="Generate" OnClick="BtnGenerate_Click" /></td></tr>
<tr><td colspan="2"><asp:Label ID="importstatus" runat="server" /></td></tr>
</table>
<asp:HiddenField ID="hdnFileName" runat="server" />
<asp:HiddenField ID="hdnPath" runat="server" />
</form>
</body>
</html>
