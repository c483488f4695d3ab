/*
 * Lets a signed-in user upload a file and has the stored procedure sp_Import_NsdlISIN1 import it,
 * then shows the outcome on the page. btnImport_Click saves the upload under a random name, copies
 * it to a second configured folder, passes that copy's path to ImportFile, and deletes both files
 * afterwards. ImportFile fills three parallel arrays with parameter names, types and values, then
 * reads the first cell of the result to pick a success label or a script alert. Page access is
 * checked on the first request, and every load registers a sign-off script when the session has no
 * user id.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;

public partial class management_frmImportNsdlISIN : System.Web.UI.Page
{
    /// <summary>
    /// These three arrays are matched by index: slot i of each holds the name, type code and value
    /// of one procedure parameter.
    /// </summary>
    public string[] InputName = new string[5];
    public string[] InputType = new string[5];
    public string[] InputValue = new string[5];
    DBEngine oDBEngine = new DBEngine("");
    private string FilePath;
    private string FileName;
    private string UploadPath;
    private string path;
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string furl = System.Web.HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(furl);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
    }
    protected void btnImport_Click(object sender, EventArgs e)
    {
        if (FileUpload1.HasFile)
        {
            FilePath = Path.GetFullPath(FileUpload1.PostedFile.FileName);
            FileName = Path.GetFileName(FileUpload1.PostedFile.FileName);
            // The saved name is a new GUID plus the original extension, so two uploads with the
            // same client file name get different paths.
            UploadPath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N") + Path.GetExtension(FileName));
            FileUpload1.PostedFile.SaveAs(UploadPath);
            path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], Path.GetFileName(UploadPath));

            // The stored procedure gets this copy's path, not the upload path.
            File.Copy(UploadPath, path, true);

            ImportFile(path);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            if (File.Exists(UploadPath))
            {
                File.Delete(UploadPath);
            }
        }
        else
        {
            lblImportStatus.Text = "Please select a file to import...";
        }
    }
    protected void ImportFile(string filePath)
    {
        // Without a session user nothing is imported and no status text is set.
        if (Session["userid"] != null)
        {
            ClearArray();
            InputName[0] = "file_path";
            InputName[1] = "userid";
            InputName[2] = "create_modify_datetime";
            InputName[3] = "commodity";
            InputName[4] = "version";
            InputType[0] = "V";
            InputType[1] = "V";
            InputType[2] = "V";
            InputType[3] = "V";
            InputType[4] = "V";
            InputValue[0] = filePath;
            InputValue[1] = Session["userid"].ToString();
            InputValue[2] = oDBEngine.GetDate().ToString();
            // A checked box is sent as "TRUE" and an unchecked one as "FALSE".
            InputValue[3] = CheckBox1.Checked.ToString().ToUpper();
            InputValue[4] = ddlVersion.SelectedValue;
            try
            {
                DataTable objDT = SQLProcedures.SelectProcedureArr("sp_Import_NsdlISIN1", InputName, InputType, InputValue);
                // Only the exact text "Successful" counts as success. An empty result table throws
                // here, and the catch shows that error in the label.
                if (objDT.Rows[0][0].ToString() == "Successful")
                {
                    lblImportStatus.Text = "File " + HttpUtility.HtmlEncode(FileName) + " has been imported successfully.";
                }
                else
                {
                    lblImportStatus.Text = "";
                    // The message is JavaScript-encoded so quotes in it cannot end the alert
                    // string early.
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "isin", "alert('" + HttpUtility.JavaScriptStringEncode(objDT.Rows[0][0].ToString()) + "');", true);
                }
            }
            catch (Exception ex)
            {
                lblImportStatus.Text = HttpUtility.HtmlEncode(ex.Message);
            }
        }
    }
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
}
