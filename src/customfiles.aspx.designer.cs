public partial class management_customfiles {
protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtfrom;
protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit dtto;
protected global::System.Web.UI.WebControls.TextBox txtClient;
protected global::System.Web.UI.WebControls.TextBox txtClient_hidden;
protected global::System.Web.UI.WebControls.DropDownList cmbfiletype;
protected global::System.Web.UI.WebControls.Button btnshow;
}
