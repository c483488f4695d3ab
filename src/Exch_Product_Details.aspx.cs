/*
 * Manages one imported batch of exchange trades for a single trade date. The batch is a DataSet
 * kept in Session["ImportDetails"]. Show copies the trade date from that DataSet into a hidden
 * field and fills two checkbox lists, one of terminal IDs and one of customer UCCs. The remove
 * buttons delete the trades for the ticked values, and the client button moves the trades of the
 * ticked UCCs to another customer. Every delete, update and grid query is limited to the
 * hidden-field date plus the company and segment held in session. Each action ends by clearing the
 * ticks and calling BindGrid, which re-queries the database.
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
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using System.Data.SqlClient;
using DevExpress.Web.ASPxTabControl;

public class management_Exch_Product_Details : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region Local Variable Declaration
    Converter oconverter = new Converter();
    DateTime currentdate = Convert.ToDateTime(null);
    /// <summary>
    /// Every read, delete and update on this page goes through this one engine, built from the
    /// DBConnectionDefault app setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    public string Id = string.Empty, Flag = string.Empty;
    public string ProductName = string.Empty;
    private const string STR_Constant = "'";

    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlTable tblShowDt;
    protected System.Web.UI.WebControls.Label lblMSG;
    protected System.Web.UI.WebControls.CheckBoxList chkTerminalID;
    protected System.Web.UI.WebControls.Button btnTerminalIDRemove;
    protected System.Web.UI.WebControls.Label lblMSG1;
    protected System.Web.UI.WebControls.CheckBoxList chkUcc;
    protected System.Web.UI.WebControls.TextBox txtClient;
    protected System.Web.UI.WebControls.HiddenField hdnDate;
    protected System.Web.UI.WebControls.TextBox txtClient_hidden;
    protected System.Web.UI.WebControls.Button btnCust;
    protected System.Web.UI.HtmlControls.HtmlTableCell td_CustTxt;
    protected System.Web.UI.WebControls.Button btnUccRemove;
    protected System.Web.UI.WebControls.Button btnChangeClient;
    protected System.Web.UI.WebControls.GridView gridCheque;
    protected DevExpress.Web.ASPxTabControl.ASPxPageControl pageControl;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Typed accessor that hides the base Profile property and casts the context profile to
    /// DefaultProfile.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    /// <summary>
    /// Typed accessor that casts the running application object to the site's global_asax class.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    #endregion

    #region Event Section
    /// <summary>
    /// Runs only on the first request, not on postbacks. It passes the full request URL to the
    /// engine's page-access check before any controls load.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string url = System.Web.HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(url);
        }
    }
    /// <summary>
    /// Page_Load runs before any button handler, so the handlers always see td_CustTxt hidden and
    /// the hdnDate value that was posted back.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            // Registering SignOff does not stop the request. The rest of Page_Load still runs, and
            // later session reads such as LastCompany depend on those values being set.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        // The client-entry cell is hidden again on every request. It shows only in the response to
        // btnChangeClient, which sets it visible after this line has run.
        td_CustTxt.Visible = false;
        // The lists and grid are filled only on the first load, and only when import data is in
        // session. On postbacks the lists keep their items from view state.
        if (!IsPostBack && Session["ImportDetails"] != null)
        {
            Show();
            BindGrid();

        }
    }
    #endregion

    #region Private Method
    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example, A'B
    /// becomes A''B. Null comes back as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// The session DataSet must have at least seven tables. Table 4 supplies the date, table 5 the
    /// terminal IDs and table 6 the UCCs. Item text and value are the same column, so the handlers
    /// can read Text as the key.
    /// </summary>
    private void Show()
    {
        DataSet ds = new System.Data.DataSet();
        ds = (DataSet)Session["ImportDetails"];

        // Only the first row's TradeDate is used. It is stored as yyyy-MM-dd, and every later
        // query parses it back from hdnDate. If table 4 has no rows, hdnDate stays as it was, and
        // parsing an empty value throws.
        if (ds.Tables[4].Rows.Count > 0)
        {
            hdnDate.Value = Convert.ToDateTime(ds.Tables[4].Rows[0]["TradeDate"]).ToString("yyyy-MM-dd");
        }
        chkTerminalID.DataSource = ds.Tables[5];
        chkTerminalID.DataTextField = "ComExchangeTrades_TerminalID";
        chkTerminalID.DataValueField = "ComExchangeTrades_TerminalID";
        chkTerminalID.DataBind();

        chkUcc.DataSource = ds.Tables[6];
        chkUcc.DataTextField = "ComExchangeTrades_CustomerUcc";
        chkUcc.DataValueField = "ComExchangeTrades_CustomerUcc";
        chkUcc.DataBind();

    }
    /// <summary>
    /// Deletes every trade row whose customer UCC is ticked, limited to the stored date, company
    /// and segment.
    /// </summary>
    protected void btnUccRemove_Click(object sender, EventArgs e)
    {
        string strUcc = "";
        for (int i = 0; i < chkUcc.Items.Count; i++)
        {
            if (chkUcc.Items[i].Selected)
            {
                // Builds a quoted, comma-separated list for the SQL IN clause. Ticking A1 and B2
                // gives 'A1','B2'.
                if (strUcc == "")
                {
                    strUcc = "'" + EscapeSql(chkUcc.Items[i].Text) + "'";
                }
                else
                {
                    strUcc = strUcc + "," + "'" + EscapeSql(chkUcc.Items[i].Text) + "'";
                }
            }
        }
        // With nothing ticked, the handler shows an alert and returns before any database call.
        if (strUcc == "")
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Please Check Atleast One!');</script>");
            return;
        }
        // Session LastCompany and usersegid must be non-null, or ToString throws. Their trimmed
        // values are placed in the filter as they are, without EscapeSql.
        oDBEngine.DeleteValue("Trans_ComExchangeTrades", "ComExchangeTrades_TradeDate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ComExchangeTrades_CompanyID='" + Session["LastCompany"].ToString().Trim() + "' AND ComExchangeTrades_Segment='" + Session["usersegid"].ToString().Trim() + "'AND ComExchangeTrades_CustomerUCC IN(" + strUcc.ToString() +")");
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Successfully Deleted!');</script>");
        // The ticks are cleared, but the items stay in the list, because Show is not called again
        // on a postback.
        foreach (ListItem li in chkUcc.Items)
        {

            li.Selected = false;
        }
        BindGrid();

    }
    /// <summary>
    /// Works like the UCC removal, but matches ComExchangeTrades_TerminalID against the ticked
    /// terminal values.
    /// </summary>
    protected void btnTerminalIDRemove_Click(object sender, EventArgs e)
    {
        string strtermid = "";
        for (int i = 0; i < chkTerminalID.Items.Count; i++)
        {
            if (chkTerminalID.Items[i].Selected)
            {
                if (strtermid == "")
                {
                    strtermid = "'" + EscapeSql(chkTerminalID.Items[i].Text) + "'";
                }
                else
                {
                    strtermid = strtermid + "," + "'" + EscapeSql(chkTerminalID.Items[i].Text) + "'";
                }
            }
        }
        if (strtermid == "")
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Please Check Atleast One!');</script>");
            return;
        }
        oDBEngine.DeleteValue("Trans_ComExchangeTrades", "ComExchangeTrades_TradeDate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ComExchangeTrades_CompanyID='" + Session["LastCompany"].ToString().Trim() + "' AND ComExchangeTrades_Segment='" + Session["usersegid"].ToString().Trim() + "'AND ComExchangeTrades_TerminalID IN(" + strtermid.ToString() + ")");
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Successfully Deleted!');</script>");
        foreach (ListItem li in chkTerminalID.Items)
        {
            li.Selected = false;
        }
        BindGrid();
    }
    /// <summary>
    /// Only reveals the client-entry cell. The reassignment itself happens in btnCust_Click.
    /// </summary>
    protected void btnChangeClient_Click(object sender, EventArgs e)
    {
        td_CustTxt.Visible = true;
    }
    /// <summary>
    /// Reassigns the trades of the ticked UCCs to the customer ID held in txtClient_hidden, then
    /// fills in their branch.
    /// </summary>
    protected void btnCust_Click(object sender, EventArgs e)
    {

        // txtClient is only checked for being non-empty. The value written to the database comes
        // from txtClient_hidden. With an empty txtClient, nothing is updated, but the ticks are
        // still cleared and the grid is rebound.
        if (txtClient.Text != "")
        {
            string strUcc = "";
            for (int i = 0; i < chkUcc.Items.Count; i++)
            {
                if (chkUcc.Items[i].Selected)
                {
                    if (strUcc == "")
                    {
                        strUcc = "'" + EscapeSql(chkUcc.Items[i].Text) + "'";
                    }
                    else
                    {
                        strUcc = strUcc + "," + "'" + EscapeSql(chkUcc.Items[i].Text) + "'";
                    }
                }


            }
            if (strUcc == "")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Please Check Atleast One!');</script>");
                return;
            }
            // This must run first, because the branch update below finds its rows by the newly
            // written CustomerID.
            oDBEngine.SetFieldValue("Trans_ComExchangeTrades", "ComExchangeTrades_CustomerID='" + EscapeSql(txtClient_hidden.Text) + "'", "ComExchangeTrades_TradeDate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ComExchangeTrades_CompanyID='" + Session["LastCompany"].ToString().Trim() + "' AND ComExchangeTrades_Segment='" + Session["usersegid"].ToString().Trim() + "' and ComExchangeTrades_CustomerUcc IN(" + strUcc.ToString() + ")");

            // The set text carries a FROM Tbl_master_Contact clause, and the filter joins on
            // CustomerID=cnt_InternalID. Each matching trade therefore takes its contact's
            // Cnt_BranchID. Rows that already have a branch are left unchanged.
            oDBEngine.SetFieldValue("Trans_ComExchangeTrades", "ComExchangeTrades_BranchID=Cnt_BranchID from Tbl_master_Contact", "ComExchangeTrades_TradeDate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ComExchangeTrades_CompanyID='" + Session["LastCompany"].ToString().Trim() + "' AND ComExchangeTrades_Segment='" + Session["usersegid"].ToString().Trim() + "' and ComExchangeTrades_BranchID is null and ComExchangeTrades_CustomerID=cnt_InternalID and ComExchangeTrades_CustomerID='" + EscapeSql(txtClient_hidden.Text) + "'");
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Updated Successfully!');</script>");
        }
        foreach (ListItem li in chkUcc.Items)
        {

            li.Selected = false;
        }
        BindGrid();

    }
    /// <summary>
    /// Lists, for the stored date, company and segment, each distinct UCC that has a matching
    /// contact, together with that contact's name. It must run after hdnDate holds a valid date.
    /// </summary>
    private void BindGrid()
    {
        System.Data.DataTable dt = new System.Data.DataTable();
        // The name parts are joined with no separator, and a null part counts as empty. First name
        // "A", a null middle name and last name "B" give "AB". Trades whose CustomerID has no
        // contact row are left out by the join.
        dt = oDBEngine.GetDataTable("tbl_Master_Contact,TRANS_COMEXCHANGETRADES", " distinct ComExchangeTrades_CustomerUcc,(isnull(cnt_firstname,'')+isnull(cnt_Middlename,'')+isnull(cnt_Lastname,''))as ClientName", "cnt_InternalID=ComExchangeTrades_CustomerID and ComExchangeTrades_TradeDate='" + Convert.ToDateTime(hdnDate.Value).ToString("yyyy-MM-dd") + "' AND ComExchangeTrades_CompanyID='" + Session["LastCompany"].ToString().Trim() + "' AND ComExchangeTrades_Segment='" + Session["usersegid"].ToString().Trim() + "'");
        gridCheque.DataSource = dt.DefaultView;
        gridCheque.DataBind();

    }
    #endregion

    /// <summary>
    /// The grid keeps no data across postbacks. After setting the new page index, it must be
    /// re-queried, or the page would show empty.
    /// </summary>
    protected void gridCheque_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gridCheque.PageIndex = e.NewPageIndex;
        BindGrid();
    }
}
