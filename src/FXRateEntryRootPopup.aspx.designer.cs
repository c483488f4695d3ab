public partial class management_FXRateEntryRootPopup {
protected global::System.Web.UI.WebControls.TextBox txtFromCurrency;
protected global::System.Web.UI.WebControls.TextBox txtFromCurrency_hidden;
protected global::System.Web.UI.WebControls.TextBox txtToCurrency;
protected global::System.Web.UI.WebControls.TextBox txtToCurrency_hidden;
protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit DtAddRateDate;
protected global::System.Web.UI.WebControls.TextBox txtFXRate;
protected global::System.Web.UI.WebControls.Button btnSave;
protected global::System.Web.UI.WebControls.Button btnCancel;
}
