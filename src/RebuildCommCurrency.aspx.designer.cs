public partial class management_RebuildCommCurrency {
    protected global::System.Web.UI.WebControls.Button btnRebuild;
    protected global::System.Web.UI.WebControls.Label lblStatus;
}
