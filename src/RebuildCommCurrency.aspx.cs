/*
 * Serves a management page whose one button runs the Processing_RebuildCommCurrency stored
 * procedure for the session user, last financial year and last company, and shows either a success
 * text or the error message in lblStatus. Page_PreInit passes the request URL to an access check
 * on first load, and Page_Load resets the status and registers client scripts.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data;
using BusinessLogicLayer;

public partial class management_RebuildCommCurrency : System.Web.UI.Page
{
    /// <summary>
    /// Parallel arrays: slot i of InputName, InputType and InputValue together describe one
    /// stored-procedure parameter, so all three must be filled at the same index.
    /// </summary>
    public string[] InputName = new string[3];
    public string[] InputType = new string[3];
    public string[] InputValue = new string[3];
    DBEngine oDBEngine = new DBEngine(string.Empty);
    DataTable dt;

    

    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            string pageName = System.Web.HttpContext.Current.Request.Url.ToString();
            
            oDBEngine.Call_CheckPageaccessebility(pageName);
            
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        lblStatus.Text = "";
        // Without a session user the browser is told to run SignOff(), but the rest of the load
        // still proceeds.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SignOff", "<script>SignOff();</script>");
        }
        if (!ClientScript.IsStartupScriptRegistered("Today"))
        {
           
            // Registered under typeof(Page) with key Today, which is the pair the
            // IsStartupScriptRegistered check looks up, so height() is added at most once per
            // response.
            ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Today", "<script>height();</script>");
        }
    }
    protected void btnRebuild_Click(object sender, EventArgs e)
    {
        Rebuild_DematPositionsStocks();
    }
   
    protected void Rebuild_DematPositionsStocks()
    {
        // With no session user nothing runs, and lblStatus stays empty from Page_Load.
        if (Session["userid"] != null)
        {
            ClearArray();
            InputName[0] = "createUser";
            InputName[1] = "finyear";
            InputName[2] = "compid";

            InputType[0] = "V";
            InputType[1] = "V";
            InputType[2] = "V";

            InputValue[0] = Session["userid"].ToString();
            InputValue[1] = System.Web.HttpContext.Current.Session["LastFinYear"].ToString();
            InputValue[2] = System.Web.HttpContext.Current.Session["LastCompany"].ToString();
            try
            {

                // Any exception from the procedure call is caught and its message replaces the
                // success text.
                dt = SQLProcedures.SelectProcedureArr("Processing_RebuildCommCurrency", InputName, InputType, InputValue);
                lblStatus.Text = "DematPositions and Stocks successfully Rebuilt.";
            }
            catch (Exception ex)
            {
                lblStatus.Text = ex.Message;
            }
        }
    }
    protected void ClearArray()
    {
        // Array.Clear with count Length - 1 resets indices 0 to Length - 2, which for these
        // three-slot arrays is indices 0 and 1; the caller then sets every slot anyway.
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
}
