/*
 * Exports a comma-separated text file for a date range, client list and file type, then sends it
 * to the browser. btnshow_Click runs procedure, which fills the shared DataSet ds from the
 * Customfiles stored procedure, then filegenerate. filegenerate names the file from the first row
 * of table index 2 and writes every table but the last into one .txt file under
 * ExportFiles/CUSTOMFILES. It records the file through sp_Insert_ExportFiles and calls fn, which
 * reads savefilepath and streams the file back. This order is required because each step uses
 * fields set by the step before it.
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
using DBOperations;
using BusinessLogicLayer;
using System.Data.SqlClient;
using System.IO;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;

public partial class management_customfiles : System.Web.UI.Page
{

    /// <summary>
    /// Used here only for the page access check and the server date.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Shared between procedure, which fills it, and filegenerate, which reads it.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// savefilepath is relative and has no extension, while path is the absolute file path with
    /// ".txt"; both come from the same table 2 values.
    /// </summary>
    string savefilepath;
    string path;

    #region "Page Events"
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs only on the first request and receives the full request URL.
        if (!IsPostBack)
        {
            string sys_path = HttpContext.Current.Request.Url.ToString();

            oDBEngine.Call_CheckPageaccessebility(sys_path);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        // A missing session only queues SignOff; btnshow_Click repeats the check before exporting.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "pageload", "<script>Page_Load();</script>");

        

        if (!IsPostBack)
        {
            date();
        }
    }
    private void date()
    {
        //Current Date Start
        dtfrom.EditFormatString = oconverter.GetDateFormat("Date");
        dtto.EditFormatString = oconverter.GetDateFormat("Date");
        // Takes the entry at index 2 of the database date's standard formats in the current
        // culture and parses it back, so both pickers default to the server date.
        string[] listDate = oDBEngine.GetDate().GetDateTimeFormats();
        dtfrom.Value = Convert.ToDateTime(listDate[2]);
        dtto.Value = Convert.ToDateTime(listDate[2]);
    }

    protected void btnshow_Click(object sender, EventArgs e)
    {
        if (Session["userid"] == null)
            return;
        // Must run before filegenerate, which reads ds.
        procedure();
        filegenerate();
    }
    #endregion

    #region "procedure to get values from server"
    void procedure()
    {
        string connectionString = ConfigurationSettings.AppSettings["DBConnectionDefault"];
        SqlConnection conn = new SqlConnection(connectionString);
        conn.Open();

        SqlCommand sqlCmd = new SqlCommand("[Customfiles]", conn);
        sqlCmd.CommandType = CommandType.StoredProcedure;
        // LastCompany, usersegid and ExchangeSegmentID must be in the session, and usersegid must
        // parse as an int.
        sqlCmd.Parameters.AddWithValue("@companyid", Session["LastCompany"].ToString());
        sqlCmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
        sqlCmd.Parameters.AddWithValue("@fromdate", dtfrom.Value);
        sqlCmd.Parameters.AddWithValue("@todate", dtto.Value);
        sqlCmd.Parameters.AddWithValue("@clients", txtClient_hidden.Text.ToString());
        sqlCmd.Parameters.AddWithValue("@MasterSegment", System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
        sqlCmd.Parameters.AddWithValue("@filetype", cmbfiletype.SelectedItem.Value.ToString());
        
        SqlDataAdapter sqlDa = new SqlDataAdapter();
        sqlDa.SelectCommand = sqlCmd;
        // A CommandTimeout of 0 lets the procedure run without a time limit.
        sqlCmd.CommandTimeout = 0;
        // Clears any tables and schema already in ds before the new results are loaded.
        ds.Reset();
        try
        {
            // Each result set becomes its own table in order, so table indexes follow the
            // procedure's output order.
            sqlDa.Fill(ds); //dataset
        }
        finally
        {
            conn.Close();
        }
    }
    #endregion

    #region "procedure to export as txt file"

    #region "text file creation"
    void filegenerate()
    {
        // Only table 0 is checked for rows, yet naming reads row 0 of table 2, so a non-empty
        // result also needs at least three tables and a row in table 2.
        if (ds.Tables[0].Rows.Count > 0)
        {
            // Fields file1 "A", FROMDATE "B", TODATE "C" and SEGMENTNAME "D" give
            // "ExportFiles/CUSTOMFILES/A_B_C_D".
            savefilepath = "ExportFiles/CUSTOMFILES/" + ds.Tables[2].Rows[0]["file1"].ToString() + '_' + ds.Tables[2].Rows[0]["FROMDATE"].ToString() + '_' + ds.Tables[2].Rows[0]["TODATE"].ToString() + '_' + ds.Tables[2].Rows[0]["SEGMENTNAME"].ToString();
            path = Server.MapPath("../ExportFiles/CUSTOMFILES/") + ds.Tables[2].Rows[0]["file1"].ToString() + '_' + ds.Tables[2].Rows[0]["FROMDATE"].ToString() + '_' + ds.Tables[2].Rows[0]["TODATE"].ToString() + '_' + ds.Tables[2].Rows[0]["SEGMENTNAME"].ToString() + ".txt";
            if (!Directory.Exists(Server.MapPath("../ExportFiles")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles"));

            }
            if (!Directory.Exists(Server.MapPath("../ExportFiles/CUSTOMFILES")))
            {
                Directory.CreateDirectory(Server.MapPath("../ExportFiles/CUSTOMFILES"));

            }           
            // Passing false overwrites any existing file with the same name.
            using (StreamWriter writer = new StreamWriter(path, false))
            {
                // Tables are written one after another with no separator line, and the last table
                // is skipped.
                for (int i = 0; i < ds.Tables.Count - 1; i++)
                {
                    int columnCount = ds.Tables[i].Columns.Count;
                    foreach (DataRow reader in ds.Tables[i].Rows)
                    {
                        // A null leaves its slot empty. Row (A, null, C) becomes "A,,C", and (A,
                        // B, null) becomes "A,B," because the last column adds no comma.
                        for (int j = 0; j < columnCount; j++)
                        {
                            if (!Convert.IsDBNull(reader[j]))
                            {
                                if (j == columnCount - 1)
                                {
                                    writer.Write(reader[j]);
                                }
                                else
                                {
                                    writer.Write(reader[j] + ",");
                                }
                            }
                            else if (j != columnCount - 1)
                            {
                                writer.Write(",");
                            }
                        }
                        writer.Write(writer.NewLine);
                    }
                }
            }

            string connectionString = ConfigurationSettings.AppSettings["DBConnectionDefault"];
            SqlConnection conn = new SqlConnection(connectionString);
            conn.Open();
            // The file is registered with its extensionless name and relative path, with an empty
            // batch number.
            SqlCommand sqlCmd = new SqlCommand("[sp_Insert_ExportFiles]", conn);
            sqlCmd.CommandType = CommandType.StoredProcedure;
            sqlCmd.Parameters.AddWithValue("@segid", Convert.ToInt32(Session["usersegid"].ToString()));
            sqlCmd.Parameters.AddWithValue("@file_type", "CUSTOMFILES");
            sqlCmd.Parameters.AddWithValue("@file_name", ds.Tables[2].Rows[0]["file1"].ToString() + '_' + ds.Tables[2].Rows[0]["FROMDATE"].ToString() + '_' + ds.Tables[2].Rows[0]["TODATE"].ToString() + '_' + ds.Tables[2].Rows[0]["SEGMENTNAME"].ToString());
            sqlCmd.Parameters.AddWithValue("@userid", HttpContext.Current.Session["userid"]);
            sqlCmd.Parameters.AddWithValue("@batch_number", "");
            sqlCmd.Parameters.AddWithValue("@file_path", savefilepath);
            sqlCmd.CommandTimeout = 0;
            try
            {
                sqlCmd.ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
            // Runs only after the file is written and registered, and it relies on savefilepath
            // set above.
            fn();           
        }
        else
        {
            // With no rows in table 0, no file is written and the client-side norecord function is
            // called instead.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "norecord();", true);
        }
    }
    #endregion

    #region"common function for download of the file "
    protected void fn()
    {
        // Rebuilds the same physical path as path, from the relative savefilepath plus ".txt".
        string filePath = Server.MapPath("..\\" + savefilepath) + ".txt";
        System.IO.FileInfo file = new System.IO.FileInfo(filePath);
        if (file.Exists)
        {
            Response.Clear();
            // The attachment header makes the browser download the file under its generated name.
            Response.AddHeader("Content-Disposition", "attachment;filename=" + file.Name);
            Response.AddHeader("Content-Length", file.Length.ToString());
            Response.ContentType = "application/octet-stream";
            Response.Flush();
            Response.WriteFile(file.FullName);
            // Response.End stops the request after the file is written, so nothing runs after fn.
            Response.End();
        }
    }
    #endregion
    #endregion
}
