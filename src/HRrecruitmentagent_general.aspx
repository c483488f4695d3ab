<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="HRrecruitmentagent_general.aspx.cs" Inherits="management_HRrecruitmentagent_general" %>
<html>
<head runat="server">
<title>Recruitment Agent</title>
<script type="text/javascript" src="../common.js"></script>
<script type="text/javascript">
function dateGiven(){var d=document.getElementById('DateOfIncoorporation').value.trim();
if(/^\d\d-\d\d-\d{4}$/.test(d)||d=='')return true;alert('Please enter the Date of Incorporation as dd-mm-yyyy.');return false;}
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lblHeader" runat="server" />
<dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server">
<dxtc:TabPage runat="server" Name="General" Text="General">
<table>
<tr><td><dxe:ASPxLabel ID="ASPxLabel1" runat="server" Text="Salutation" /></td><td><asp:DropDownList ID="CmbSalutation" runat="server" /></td></tr>
<tr><td><dxe:ASPxLabel ID="ASPxLabel5" runat="server" Text="Name" /></td><td><dxe:ASPxTextBox ID="txtFirstName" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtFirstName" ErrorMessage="Mandatory" Display="Dynamic" /></td></tr>
<tr><td><dxe:ASPxLabel ID="ASPxLabel4" runat="server" Text="Code" /></td><td><dxe:ASPxTextBox ID="txtCode" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtCode" ErrorMessage="Mandatory" Display="Dynamic" /></td></tr>
<tr><td><dxe:ASPxLabel ID="ASPxLabel10" runat="server" Text="Branch" /></td><td><asp:DropDownList ID="cmbBranch" runat="server" /></td></tr>
<tr><td><dxe:ASPxLabel ID="ASPxLabel13" runat="server" Text="Source" /></td><td><asp:DropDownList ID="cmbSource" runat="server" /></td></tr>
<tr><td><dxe:ASPxLabel ID="ASPxLabel17" runat="server" Text="Referred By" /></td><td><asp:TextBox ID="txtReferedBy" runat="server" autocomplete="off" /><asp:TextBox ID="txtReferedBy_hidden" runat="server" style="display:none" /><asp:HiddenField ID="hdReferenceBy" runat="server" /></td></tr>
<tr><td><dxe:ASPxLabel ID="ASPxLabel19" runat="server" Text="Contact Status" /></td><td><asp:DropDownList ID="cmbContactStatus" runat="server" /></td></tr>
<tr><td><dxe:ASPxLabel ID="ASPxLabel20" runat="server" Text="Legal Status" /></td><td><asp:DropDownList ID="cmbLegalStatus" runat="server" /></td></tr>
<tr><td><dxe:ASPxLabel ID="ASPxLabel2" runat="server" Text="Date of Incorporation" /></td><td><dxe:ASPxDateEdit ID="DateOfIncoorporation" runat="server" /></td></tr>
<tr><td colspan="2"><dxe:ASPxButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" OnClientClick="if(!dateGiven())return false;" /></td></tr>
</table>
</dxtc:TabPage>
<dxtc:TabPage runat="server" Name="CorresPondence" Text="Correspondence" />
<dxtc:TabPage runat="server" Name="ContactPreson" Text="Contact Person" />
<dxtc:TabPage runat="server" Name="BankDetails" Text="Bank Details" />
<dxtc:TabPage runat="server" Name="DPDetails" Text="DP Details" />
<dxtc:TabPage runat="server" Name="Documents" Text="Documents" />
<dxtc:TabPage runat="server" Name="GroupMember" Text="Group Member" />
</dxtc:ASPxPageControl>
</form>
</body>
</html>
