/*
 * Takes a file from MarketStatsSelectFile, saves it under the SaveCSV web folder, copies it to the
 * SaveCSVsql folder, and runs the Import_NSECD_SD0n stored procedure with the copy's path and the
 * session's company, segment and user. The outcome is reported in a browser alert. BtnSave_Click
 * rejects an empty upload and deletes both saved files afterwards. btnYes_Click repeats the import
 * for the name kept in hidden field hdfname, but only when a file of that name already exists in
 * SaveCSV. btnNo_Click just hides the trYesNo row, which Page_Load also hides on every request.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

public partial class management_frm_ImportXSD0n : System.Web.UI.Page
{
    /// <summary>
    /// Parallel parameter arrays: slot i of InputName, InputType and InputValue describe one
    /// procedure parameter. Only slots 0 to 3 are filled, and the rest stay null.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];

    public string[] InputName1 = new string[20];
    public string[] InputType1 = new string[20];
    public string[] InputValue1 = new string[20];

    DataTable dt1 = new DataTable();
    private string FilePath = "";

    private System.IO.FileInfo savedFile;
    string path;
    string path1;
    string FileName;
    /// <summary>
    /// Static fields belong to the page type, so every request in the application shares their
    /// values rather than each page instance having its own. The handlers reset them to empty
    /// before each import.
    /// </summary>
    static string s;
    static string time;

    static string cannotParse = "";

    private DBEngine oDBEngine = new DBEngine(string.Empty);

    protected void Page_PreInit(object sender, EventArgs e)
    {

        // Runs only on the first request, passing the full URL to the access check before the
        // controls are built.
        if (!Page.IsPostBack)
        {
            string pageName = System.Web.HttpContext.Current.Request.Url.ToString();

            oDBEngine.Call_CheckPageaccessebility(pageName);

        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // The confirmation row is hidden on every request, including postbacks, so it can show
        // only if a handler sets it visible later in that same request.
        trYesNo.Visible = false;
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        if (!IsPostBack)
        {
            // On first load, a missing segment or a blank company makes the browser call
            // parent.URL().
            if (System.Web.HttpContext.Current.Session["usersegid"] == null || System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() == "")
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>parent.URL();</script>");
            }
        }
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {   
            // A zero-length upload skips the import and goes to the blank-file alert.
            if (MarketStatsSelectFile.FileContent.Length != 0)
            {   
            path = string.Empty;
            path1 = string.Empty;
            FileName = string.Empty;
            s = string.Empty;
            time = string.Empty;
            cannotParse = string.Empty;
            TransctionDescription TranDescription = new TransctionDescription();

            // GetFullPath followed by GetFileName reduces whatever path the browser sent to its
            // bare name; for example, a client path ending in x.csv yields x.csv. That bare name
            // is also kept in hdfname for btnYes_Click.
            FilePath = Path.GetFullPath(MarketStatsSelectFile.PostedFile.FileName);

            FileName = Path.GetFileName(FilePath);
            hdfname.Value = FileName;

                // SaveCSV is joined by plain concatenation, so it must end with a separator. The
                // file is saved there and then copied with overwrite into SaveCSVsql, and the
                // procedure receives the path of that copy.
                FilePath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                   
                MarketStatsSelectFile.PostedFile.SaveAs(FilePath);
              
                FileInfo fs = new FileInfo(FilePath);
                
                path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

                savedFile = new FileInfo(FilePath);
                File.Copy(FilePath, path, true);

            ClearArray();

            DBEngine objdbEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
            InputName[0] = "COMPANY_ID";
            InputName[1] = "SegmentId";
            InputName[2] = "ModifyUser";
            InputName[3] = "FilePath";
            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "I";
            InputType[3] = "V";
            InputValue[0] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
            InputValue[1] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
            InputValue[2] = Session["userid"].ToString();

            InputValue[3] = path.ToString().Trim();

            // The session values are turned into strings with ToString, so a missing key throws a
            // NullReferenceException, which the catch turns into an alert.
            dt1 = SQLProcedures.SelectProcedureArr("[Import_NSECD_SD0n]", InputName, InputType, InputValue);

                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('File Imported Successfully!');</script>");
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }
        }
        catch (Exception ex)
        {
            // JavaScriptStringEncode escapes quotes and line breaks in the message so they cannot
            // end the alert's string literal early.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
        }
        finally
        {
            // Cleanup runs after success, after failure and after the blank-file branch.
            // File.Exists returns false for a null or empty path, so any path that was never set
            // is simply skipped.
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }



    public void ClearArray()
    {
        // With count Length - 1 this clears indices 0 to 18 of the 20-slot arrays. Slot 19 is
        // never written by this page, so it keeps its initial null.
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }

    protected void btnYes_Click(object sender, EventArgs e)
    {   
        FileName = Path.GetFileName(hdfname.Value);
        
        // The name from hdfname is reduced to its file part before being joined to SaveCSV. The
        // import runs only if that file already exists there, and the existing file is deleted
        // first so the new upload takes its place.
        if (File.Exists(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName)))
        {
            File.Delete(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName));

            path = string.Empty;
            path1 = string.Empty;
            FileName = string.Empty;
            s = string.Empty;
            time = string.Empty;
            cannotParse = string.Empty;
            TransctionDescription TranDescription = new TransctionDescription();

            FileName = Path.GetFileName(hdfname.Value); 

                FilePath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                   
                // Saves the file posted with this request, so the upload control must carry a file
                // on this postback.
                MarketStatsSelectFile.PostedFile.SaveAs(FilePath);
              
                FileInfo fs = new FileInfo(FilePath);
                
                path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

                savedFile = new FileInfo(FilePath);
                File.Copy(FilePath, path, true);

            ClearArray();

            DBEngine objdbEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
            InputName[0] = "COMPANY_ID";
            InputName[1] = "SegmentId";
            InputName[2] = "ModifyUser";
            InputName[3] = "FilePath";
            InputType[0] = "V";
            InputType[1] = "I";
            InputType[2] = "I";
            InputType[3] = "V";
            InputValue[0] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
            InputValue[1] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
            InputValue[2] = Session["userid"].ToString();

            InputValue[3] = path.ToString().Trim();

            // This handler has no try or finally, so both saved files remain after the import and
            // any exception propagates to the page.
            dt1 = SQLProcedures.SelectProcedureArr("[Import_NSECD_SD0n]", InputName, InputType, InputValue);

            trYesNo.Visible = false;              
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
        }
    }

    protected void btnNo_Click(object sender, EventArgs e)
    {
        // Only hides the confirmation row; no file or session value is touched.
        trYesNo.Visible = false;
    }

}
