public partial class management_dpacc {
protected global::System.Web.UI.WebControls.Label lbl52;
protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ddlcmpgroup;
protected global::System.Web.UI.WebControls.TextBox txtid;
protected global::System.Web.UI.WebControls.TextBox txtname;
protected global::System.Web.UI.WebControls.TextBox txtaccid;
protected global::System.Web.UI.WebControls.TextBox txtaccname;
protected global::System.Web.UI.WebControls.TextBox txtcmbpid;
protected global::System.Web.UI.WebControls.TextBox txtcmcode;
protected global::System.Web.UI.WebControls.TextBox txttmcode;
protected global::System.Web.UI.WebControls.HiddenField hdn_IsValidate;
protected global::System.Web.UI.WebControls.Button Button1;
}
