/*
 * Reconciles an uploaded trade file against the database and writes the result to an Excel
 * workbook. Page_PreInit checks page access on the first request. BtnGenerate_Click saves the
 * upload under a unique name, copies it to the SaveCSVsql folder, and passes that copy's path with
 * session values to the Import_Orbis_NSEFO procedure. The procedure's first table is exported with
 * headers naming the user, time, file and company, and both saved copies are deleted whatever the
 * outcome.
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

public partial class management_Reco_OrbisTrades : System.Web.UI.Page
{
    /// <summary>
    /// Built with an empty connection string; used for the access check, the database date and the
    /// user and company lookups.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs only on the initial request, not on postbacks.
        if (!IsPostBack)
        {
            string strurl = System.Web.HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(strurl);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
    }

    protected void BtnGenerate_Click(object sender, EventArgs e)
    {
        string savingpath = string.Empty;
        string SaveCSVDatabase = string.Empty;
        try
        {
            DataTable DtInsert = new DataTable();
            System.Data.DataTable Dt1 = new DataTable();
            System.Data.DataTable dtCompany = new DataTable();
            System.Data.DataTable dtUser = new DataTable();
            string xlFilePath = string.Empty;
            string Header1 = null;

            string FilePath = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            string CurrentDate = oDBEngine.GetDate(113).ToString();

            string FileName1 = Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            hdnFileName.Value = FileName1.ToString();
            // The GUID in "N" format is 32 hex digits with no hyphens, so two uploads with the
            // same name do not overwrite each other.
            savingpath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N") + ".csv");
            OFDSelectFile.PostedFile.SaveAs(savingpath);

            FileInfo info = new FileInfo(savingpath);
            SaveCSVDatabase = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], Path.GetFileName(savingpath));
            // The copy overwrites any file of the same name. Its path, not the first save, is what
            // the procedure reads and what hdnPath carries to the client.
            File.Copy(savingpath, SaveCSVDatabase, true);
            File.AppendAllText(SaveCSVDatabase, "");
            string userbranch = "'" + Session["userlastsegment"].ToString() + "'";
            string usersegment = HttpContext.Current.Session["usersegid"].ToString().Trim();
            hdnPath.Value = SaveCSVDatabase;
            importstatus.Text = "";

            // With no userid in session, no lookup or export happens and the status stays blank;
            // the finally block still removes both files.
            if (Session["userid"] != null)
            {
                // Single quotes in session values are doubled before they go into the filter; both
                // lookups are read at Rows[0], so each must return a row.
                dtCompany = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString().Replace("'", "''") + "'");
                dtUser = oDBEngine.GetDataTable("tbl_master_user", "user_name", " user_id='" + Session["userid"].ToString().Replace("'", "''") + "'");
                Header1 = "Download By: " + dtUser.Rows[0][0].ToString();

                string CurrentDate1 = oDBEngine.GetDate(113).ToString();
                string CurDate = CurrentDate1.Replace(":", "");
                CurDate = CurDate.Replace(" ", "");
                // Colons and spaces are removed from the date, so "01 02:03" gives
                // "OrbisTradeReco_010203".
                string xlfilename = "OrbisTradeReco_" + CurDate;

                xlFilePath = "~/Documents/";

                string[] Header = new string[4];
                Header[0] = "Download On: " + CurrentDate1;
                Header[1] = Header1;
                Header[2] = "File Selected : " + FileName1;
                Header[3] = dtCompany.Rows[0][0].ToString();

                DataSet ds = new DataSet();
                using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
                using (System.Data.SqlClient.SqlDataAdapter adap = new System.Data.SqlClient.SqlDataAdapter("Import_Orbis_NSEFO", conn))
                {
                    adap.SelectCommand.Parameters.AddWithValue("@FilePath", SaveCSVDatabase.ToString().Trim());
                    adap.SelectCommand.Parameters.AddWithValue("@ModifyUser", Session["userid"].ToString());
                    adap.SelectCommand.Parameters.AddWithValue("@ExcSegmt", usersegment);
                    adap.SelectCommand.Parameters.AddWithValue("@CompanyID", Session["LastCompany"].ToString());
                    adap.SelectCommand.CommandType = CommandType.StoredProcedure;
                    // A timeout of zero lets the procedure run with no time limit.
                    adap.SelectCommand.CommandTimeout = 0;
                    if (conn.State == ConnectionState.Closed) conn.Open();
                    ds.Reset();
                    adap.Fill(ds);
                    Dt1 = ds.Tables[0];
                    // The export works from a copy of the first result table; any further tables
                    // the procedure returns are not used.
                    DtInsert = Dt1.Copy();
                    DtInsert.AcceptChanges();

                    GenericExcelExport oGenericExcelExport = new GenericExcelExport();

                    if (DtInsert.Rows.Count > 0)
                    {
                        // Fourteen parallel entries each for type, size and width are passed to
                        // the exporter with the table.
                        string[] Coltype = { "V", "V", "V", "V", "I", "D", "I", "D", "I", "D", "I", "D", "I", "D" };
                        string[] ColSize = { "30", "150", "150", "150", "30", "30,2", "30", "30,2", "30", "30,2", "30", "30,2", "30", "30,2" };
                        string[] Colwidth = { "16", "40", "40", "40", "20", "20", "20", "20", "20", "20", "20", "20", "20", "20" };

                        oGenericExcelExport.ExportToExcel(Coltype, ColSize, Colwidth, DtInsert, Server.MapPath(xlFilePath), "2007", xlfilename, Header);
                    }
                    else
                    {
                        // An empty result writes no workbook and shows this message instead.
                        importstatus.Text = "No records found!!";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing session key or a lookup with no rows, ends here with
            // the exception message above the retry text.
            importstatus.Text = ex.Message.ToString() + "<br>";
            importstatus.Text += "Error Generating. Please try again";
        }
        finally
        {
            // Both the GUID-named upload and its SaveCSVsql copy are removed if present, so
            // neither outlives the request.
            if (File.Exists(savingpath))
            {
                File.Delete(savingpath);
            }
            if (File.Exists(SaveCSVDatabase))
            {
                File.Delete(SaveCSVDatabase);
            }
        }


    }
}
