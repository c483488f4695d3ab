/*
 * An ASP.NET page that imports an uploaded CSV file into the database. On the first request it
 * checks page access, and on every load it runs the client sign-off script when the session has no
 * user id. On save, the upload is stored under a random name and its tildes are turned into pipes.
 * The result is written to a second folder, and that path is passed, with the selected module and
 * user id, to one of two stored procedures chosen by the dropdown. Both files are deleted
 * afterwards, whether or not the import succeeds.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;

public partial class management_Import_cdslBPList : System.Web.UI.Page
{
    protected System.Web.UI.WebControls.DropDownList DropDownList1;
    protected System.Web.UI.WebControls.Label importstatus;
    protected System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected System.Web.UI.WebControls.Button BtnSave;
    protected System.Web.UI.WebControls.Panel Panelmain;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        

        // The access check runs only on the first request, so postbacks skip it.
        if (!IsPostBack)
        {
            String strPageURL = System.Web.HttpContext.Current.Request.Url.ToString();

            oDBEngine.Call_CheckPageaccessebility(strPageURL);

        }
    }

    /// <summary>
    /// A field initializer runs when the page is constructed, so this engine already exists when
    /// Page_PreInit uses it.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);

    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

    }
    /// <summary>
    /// The three arrays are parallel: index i across them describes one procedure parameter. Only
    /// slots 0 to 2 are filled before each call.
    /// </summary>
    public string[] InputName = new string[5];
    public string[] InputType = new string[5];
    public string[] InputValue = new string[5];
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string strCombineFile = string.Empty;
        string strCombileSQLCSVFile = string.Empty;
        try
        {

            string strPathWithFileName;
            string strFileText;
            // Used only in the status message, so the user sees their own file name rather than
            // the generated one.
            string strFileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);

            // get location of uploaded file
            strPathWithFileName = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);

            // combine default physical path with filename
            strCombineFile = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"], Guid.NewGuid().ToString("N") + ".csv");

            // save the file
            OFDSelectFile.SaveAs((MapPath(strCombineFile)));

            // get reference to saved file
            FileInfo srScriptFile = new FileInfo(MapPath(strCombineFile));

            // Reuses the generated GUID file name under the SaveCSVsql folder. This path is not
            // mapped, and the stored procedure receives it as is.
            strCombileSQLCSVFile = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], Path.GetFileName(strCombineFile));
            strCombileSQLCSVFile = Path.ChangeExtension(strCombileSQLCSVFile, ".csv");


            using (StreamReader srFile = new StreamReader(srScriptFile.ToString()))
            {
                strFileText = (srFile.ReadToEnd());
                // Every tilde becomes a pipe, so a line "a~b~c" is written as "a|b|c".
                strFileText = strFileText.Replace('~', '|');
            }

            // write to file
            // lets create a filestream object together with a steam writer
            StreamWriter csvSQLOutput = new StreamWriter(strCombileSQLCSVFile);

            // attach the sqlscript stream to the file
            csvSQLOutput.Write(strFileText);

            // cleanup
            csvSQLOutput.Close();

            // With no session user, the converted file is still written and then deleted, but no
            // import runs and no status text is set.
            if (Session["userid"] != null)
            {

                ClearArray();
                InputName[0] = "FilePath";
                InputName[1] = "Module";
                InputName[2] = "ModifyUser";

                InputType[0] = "V";
                InputType[1] = "V";
                InputType[2] = "V";

                InputValue[0] = strCombileSQLCSVFile.ToString().Trim();
                InputValue[1] = DropDownList1.SelectedValue;
                InputValue[2] = Session["userid"].ToString();


                // The value "cdslcm" selects SP_Import_CDSLCM. Any other value, including an empty
                // one, selects SP_Import_CdslBPList.
                if (DropDownList1.SelectedValue == "cdslcm")
                {
                    SQLProcedures.SelectProcedureArr("SP_Import_CDSLCM", InputName, InputType, InputValue);
                }
                else
                {
                    SQLProcedures.SelectProcedureArr("SP_Import_CdslBPList", InputName, InputType, InputValue);
                }
                importstatus.Text = "File " + strFileName + " Successfully Updated";

            }
        }
        catch (Exception ex)
        {
            // The exception text is shown ahead of the retry message. The finally block still
            // removes both files.
            importstatus.Text = ex.Message.ToString() + "<br>";
            importstatus.Text += "Error importing. Please try again";
        }
        finally
        {
            // delete SQL file
            if (File.Exists(strCombileSQLCSVFile))
                File.Delete(strCombileSQLCSVFile);

            //delete tempo file
            if (strCombineFile != "" && File.Exists(MapPath(strCombineFile)))
                File.Delete(MapPath(strCombineFile));
        }
    }
    public void ClearArray()
    {
        // The count is Length - 1, so indexes 0 to 3 of each five-slot array are cleared.
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
}
