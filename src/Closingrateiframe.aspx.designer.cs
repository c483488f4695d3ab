public partial class management_Closingrateiframe {
protected global::DevExpress.Web.ASPxEditors.ASPxComboBox ComboReImpOrDel;
protected global::System.Web.UI.WebControls.FileUpload FileControle;
protected global::System.Web.UI.WebControls.Button BtnSave;
protected global::System.Web.UI.WebControls.Button btnhide;
protected global::System.Web.UI.WebControls.Label importstatus;
protected global::System.Web.UI.WebControls.Button btnhideXL;
}
