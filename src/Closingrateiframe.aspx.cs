/*
 * Imports an uploaded file through a stored procedure, then lets the user export the procedure's
 * result rows to Excel or download a sample CSV. BtnSave_Click saves the upload to a configured
 * folder and passes its path, session values and the combo choice to Import_CustomInterest. It
 * shows the first returned cell as the status and keeps the second returned table in view state.
 * btnhideXL_Click reads that table back and hands it to ExportToExcel_Generic, which names the
 * workbook after the file kept in ImportFileName.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;

public partial class management_Closingrateiframe : System.Web.UI.Page
{

    string FileName = string.Empty;
    Converter oconverter = new Converter();
    GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;
    GenericCsvExport oGenCsvExport;
    GenericExcelExport oGenericExcelExport;
    /// <summary>
    /// Built from the DBConnectionDefault app setting; here it only supplies the database date used
    /// for headers and file names.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Kept in view state so an import's result table survives until a later postback asks for the
    /// Excel export; it stays null until an import returns a result table.
    /// </summary>
    public DataTable dtExport
    {
        get { return (DataTable)ViewState["dtExport"]; }
        set { ViewState["dtExport"] = value; }
    }
    /// <summary>
    /// Held in view state so a later export can prefix the workbook name with the imported file's
    /// name.
    /// </summary>
    public string ImportFileName
    {
        get { return (string)ViewState["ImportFileName"]; }
        set { ViewState["ImportFileName"] = value; }
    }
    /// <summary>
    /// Writes the table to a workbook under ~/Documents with a two-line header; an empty table
    /// produces no file.
    /// </summary>
    private void ExportToExcel_Generic(System.Data.DataTable Dt)
    {
        oGenericExcelExport = new GenericExcelExport();
        string xlHeading = string.Empty;
        string ImportOrDelete = string.Empty;
        string[] Header = new string[2];
        string FileAddress = string.Empty;

        // The heading word follows the combo: "G" gives "Generated" and "D" gives "Deleted". Any
        // other value leaves it empty, so the heading is just " Imported Custom JV".
        if (ComboReImpOrDel.Value.ToString().Trim() == "G")
        {
            ImportOrDelete = "Generated";
        }
        if (ComboReImpOrDel.Value.ToString().Trim() == "D")
        {
            ImportOrDelete = "Deleted";
        }

        xlHeading = ImportOrDelete + " Imported Custom JV";

        string strReportDatetime = oDBEngine.GetDate(113).ToString();
        // Colons and spaces are stripped so the timestamp fits in a file name, e.g. "01 02:03"
        // becomes "010203".
        string strrDT = strReportDatetime.Replace(":", "");
        strrDT = strrDT.Replace(" ", "");





        if (Dt.Rows.Count > 0)
        {
            #region Sql Export

            Header[0] = "Report Date Time:" + strReportDatetime;
            Header[1] = xlHeading;

            // For an import of "rates.csv" with "G" selected, the name is
            // "rates_Result_Generated_" followed by the stripped timestamp.
            string xlfilename = ImportFileName + "_Result_" + ImportOrDelete + "_" + strrDT + "";
            FileAddress = "~/Documents/";
            // The type, size and width arrays are parallel, with seven entries each, and are
            // passed to the exporter with the table.
            string[] Coltype = { "V", "V", "V", "V", "N", "N", "V" };
            string[] ColSize = { "30", "30", "100", "250", "24,2", "24,2", "250" };
            string[] Colwidth = { "25", "25", "28", "34", "15", "15", "32" };

            oGenericExcelExport.ExportToExcel(Coltype, ColSize, Colwidth, Dt, Server.MapPath(FileAddress), "2007", xlfilename, Header);
            #endregion

        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // height() and PageLoad() are queued on every load; SignOff() is queued only when the
        // session has no userid.
        Page.ClientScript.RegisterStartupScript(GetType(), "height", "<script>height();</script>");
        if (Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "PageLoad1", "<script>PageLoad();</script>");
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string savingpath = string.Empty;
        try
        {
            // A zero-length upload skips the import and leaves the status label unchanged.
            if (FileControle.PostedFile.ContentLength > 0)
            {
                string FilePath = Path.GetFullPath(FileControle.PostedFile.FileName);
                ImportFileName = Path.GetFileNameWithoutExtension(FileControle.PostedFile.FileName);
                string[] Params = new string[6];

                // The upload is saved under its name without extension in the SaveCSVsql folder,
                // and the procedure receives that path.
                savingpath = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], ImportFileName);
                FileControle.SaveAs(savingpath);

                // Each parameter is one pipe-delimited string holding the name, database type,
                // size, value and direction, in that order.
                Params[0] = "FilePath|" + GenericStoreProcedure.ParamDBType._varchar + "|255|" + savingpath + "|" + GenericStoreProcedure.ParamType._in;

                Params[1] = "SegmentId|" + GenericStoreProcedure.ParamDBType._int + "|0|" + HttpContext.Current.Session["UserSegID"].ToString() + "|" + GenericStoreProcedure.ParamType._in;

                Params[2] = "COMPANY_ID|" + GenericStoreProcedure.ParamDBType._varchar + "|255|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType._in;

                Params[3] = "CreateUser|" + GenericStoreProcedure.ParamDBType._int + "|0|" + HttpContext.Current.Session["UserID"].ToString() + "|" + GenericStoreProcedure.ParamType._in;

                // Only the part of ActiveCurrency before the first '~' is sent, so a session value
                // "5~X" passes "5".
                Params[4] = "Currency|" + GenericStoreProcedure.ParamDBType._int + "|0|" + HttpContext.Current.Session["ActiveCurrency"].ToString().Split('~')[0] + "|" + GenericStoreProcedure.ParamType._in;

                Params[5] = "GenType|" + GenericStoreProcedure.ParamDBType._varchar + "|1|" + ComboReImpOrDel.Value.ToString() + "|" + GenericStoreProcedure.ParamType._in;



                // start geting the values after calling the procedure
                oGenericStoreProcedure = new GenericStoreProcedure();
                oGenericMethod = new GenericMethod();
                DataSet ds = oGenericStoreProcedure.Procedure_DataSet(Params, "Import_CustomInterest");
                if (ds.Tables.Count > 0)
                {

                    // The first cell of the first table carries the procedure's status message; an
                    // empty first table is reported as "No Record Found".
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        importstatus.Text = ds.Tables[0].Rows[0][0].ToString();
                        importstatus.ForeColor = System.Drawing.Color.Blue;
                    }
                    else
                    {
                        importstatus.Text = "No Record Found";
                        importstatus.ForeColor = System.Drawing.Color.Red;
                    }
                    // The second table holds the rows offered for export; FnShowlnk is then run on
                    // the client after the postback.
                    dtExport = ds.Tables[1];
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "FnShowlnk", "FnShowlnk();", true);


                }
                else
                {
                    importstatus.Text = "Error importing. Please try again";
                    importstatus.ForeColor = System.Drawing.Color.Red;

                }

            }

        }
        catch (Exception ex)
        {
            importstatus.ForeColor = System.Drawing.Color.Red;
            importstatus.Text = ex.Message.ToString() + "<br>";
            importstatus.Text += "Error importing. Please try again";
        }
        finally
        {
            // Runs on success and failure alike; savingpath is empty only when the failure came
            // before the path was built, so nothing is deleted then.
            if (!string.IsNullOrEmpty(savingpath))
            {
                File.Delete(savingpath);
            }

        }

    }
    protected void btnhide_Click(object sender, EventArgs e)
    {
        oGenCsvExport = new GenericCsvExport();
        string fileName = "Sample_Interest.csv";
        // The sample is read from the Documents folder one level above this page and sent under
        // the same name.
        string strFilePath = Server.MapPath("../Documents/") + fileName;

        oGenCsvExport.DownloadFile(strFilePath, fileName);
    }
    protected void btnhideXL_Click(object sender, EventArgs e)
    {
        // Depends on dtExport having been set by an earlier import on this page.
        if (dtExport.Rows.Count > 0)
        {
            ExportToExcel_Generic(dtExport);
        }
        else
        {
            importstatus.Text = "No Record Found";
            importstatus.ForeColor = System.Drawing.Color.Red;
        }


    }
}
