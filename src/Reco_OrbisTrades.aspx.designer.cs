public partial class management_Reco_OrbisTrades {
    protected global::System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected global::System.Web.UI.WebControls.Button BtnGenerate;
    protected global::System.Web.UI.WebControls.Label importstatus;
    protected global::System.Web.UI.WebControls.HiddenField hdnFileName;
    protected global::System.Web.UI.WebControls.HiddenField hdnPath;
}
