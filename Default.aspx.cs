/*
 * Runs the start page in three steps: sign in with login and password, choose a company and one of
 * its exchange segments, then see a menu. Each step writes values into Session that later steps
 * and other pages read. ShowMenuOrSegments picks the panel from whether Session["LastCompany"] is
 * set, so btnContinue_Click stores that value before calling it. Page_Load handles sign-out and
 * the go redirect first, then shows the right panel on a fresh load by a signed-in user.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class _Default : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Panel pnlSignIn, pnlSegment, pnlMenu;
    protected TextBox txtUser, txtPassword;
    protected Button btnSignIn, btnContinue;
    protected Label lblMessage, lblSession;
    protected DropDownList ddlCompany, ddlSegment;

    static DataTable Query(string sql, params object[] values)
    {
        SqlParameter[] parameters = new SqlParameter[values.Length];
        for (int i = 0; i < values.Length; i++)
            parameters[i] = new SqlParameter("@p" + i, values[i]);
        return new DBEngine(string.Empty).GetDataTable(sql, parameters);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["signout"] != null)
        {
            // Redirect with true ends the response, so nothing below runs after sign-out.
            Session.Abandon();
            Response.Redirect("Default.aspx", true);
        }
        string page = Request.QueryString["go"];
        // The go redirect only happens once a company has been chosen. Before that the request
        // falls through to the normal page.
        if (page != null && Session["LastCompany"] != null)
        {
            if (page == "HRrecruitmentagent_general.aspx")
                Session["requesttype"] = "RA";
            // Stores the DataSet in Session for the target page. Company and segment id are passed
            // in the name|type|size|value form that GenericStoreProcedure splits.
            if (page == "Exch_Product_Details.aspx")
                Session["ImportDetails"] = new GenericStoreProcedure().Procedure_DataSet(new[] { "companyid|_varchar|10|" + Session["LastCompany"], "segment|_int|0|" + Session["usersegid"] }, "ComExchangeTrades_ImportDetails");
            // The q value becomes the whole query string of the page under src. For example,
            // go=X.aspx with q of a=1 gives src/X.aspx?a=1.
            Response.Redirect("src/" + page + (string.IsNullOrEmpty(Request.QueryString["q"]) ? "" : "?" + Request.QueryString["q"]), true);
        }
        // On postbacks the click handlers call ShowMenuOrSegments themselves, so this covers only
        // a fresh load by a signed-in user.
        if (!IsPostBack && Session["userid"] != null)
            ShowMenuOrSegments();
    }

    void ShowMenuOrSegments()
    {
        pnlSignIn.Visible = false;
        pnlSegment.Visible = Session["LastCompany"] == null;
        pnlMenu.Visible = !pnlSegment.Visible;
        // An empty company list means the lists have not been filled on this page yet. After that,
        // the segment list is refilled only when the company changes.
        if (pnlSegment.Visible && ddlCompany.Items.Count == 0)
        {
            ddlCompany.DataSource = Query("select cmp_internalid, cmp_name from tbl_master_company order by cmp_name");
            ddlCompany.DataTextField = "cmp_name";
            ddlCompany.DataValueField = "cmp_internalid";
            ddlCompany.DataBind();
            // Fills the segments for the company DataBind leaves selected, which is the first one
            // by name.
            BindSegments();
        }
        if (pnlMenu.Visible)
            lblSession.Text = HttpUtility.HtmlEncode(Session["username"] + " - " + Session["CompanyName"] + " - " + Session["Segmentname"] + " - " + Session["LastFinYear"]);
    }

    void BindSegments()
    {
        // Filters on the company currently selected, so it must run after ddlCompany is bound or
        // changed.
        ddlSegment.DataSource = Query("select e.exch_internalid, s.seg_name from tbl_master_companyexchange e join tbl_master_segment s on s.seg_id=e.exch_segid where e.exch_compid=@p0 order by s.seg_name", ddlCompany.SelectedValue);
        ddlSegment.DataTextField = "seg_name";
        ddlSegment.DataValueField = "exch_internalid";
        ddlSegment.DataBind();
    }

    protected void btnSignIn_Click(object sender, EventArgs e)
    {
        // Hashes the UTF-8 password with SHA-256 and writes it as 64 lowercase hex digits without
        // dashes. user_password is compared in that form.
        string hash = BitConverter.ToString(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(txtPassword.Text))).Replace("-", "").ToLower();
        DataTable user = Query("select user_id, user_name from tbl_master_user where user_loginid=@p0 and user_password=@p1", txtUser.Text.Trim(), hash);
        // No matching row leaves the user on the sign-in panel with the message.
        if (user.Rows.Count == 0)
        {
            lblMessage.Text = "Invalid user name or password.";
            return;
        }
        Session["userid"] = user.Rows[0]["user_id"].ToString();
        Session["username"] = user.Rows[0]["user_name"].ToString();
        ShowMenuOrSegments();
    }

    protected void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
    {
        BindSegments();
    }

    protected void btnContinue_Click(object sender, EventArgs e)
    {
        // Rows[0] below assumes the selected segment id still exists. Without that row, indexing
        // throws before any Session value is set.
        DataTable seg = Query("select e.exch_internalid, e.exch_segid, e.exch_exchangesegmentid, s.seg_name from tbl_master_companyexchange e join tbl_master_segment s on s.seg_id=e.exch_segid where e.exch_internalid=@p0", Convert.ToInt32(ddlSegment.SelectedValue));
        DateTime today = DateTime.Today;
        // The financial year runs April to March. A date in March of year Y gives start Y-1 and
        // finYear (Y-1)-Y. Any date from April gives Y-(Y+1).
        int start = today.Month >= 4 ? today.Year : today.Year - 1;
        string finYear = start + "-" + (start + 1);
        // Sorted newest first, so Rows[0] below is the latest settlement for that segment and
        // year.
        DataTable sett = Query("select settlements_number, settlements_typesuffix from master_settlements where settlements_exchangesegmentid=@p0 and settlements_finyear=@p1 order by settlements_startdatetime desc", seg.Rows[0]["exch_exchangesegmentid"], finYear);
        DataTable currency = Query("select currency_id, currency_alphacode from master_currency where currency_alphacode='INR'");
        Session["LastCompany"] = ddlCompany.SelectedValue;
        Session["CompanyName"] = ddlCompany.SelectedItem.Text;
        Session["usersegid"] = seg.Rows[0]["exch_internalid"].ToString();
        Session["ExchangeSegmentID"] = seg.Rows[0]["exch_exchangesegmentid"].ToString();
        Session["userlastsegment"] = seg.Rows[0]["exch_segid"].ToString();
        Session["Segmentname"] = seg.Rows[0]["seg_name"].ToString();
        Session["LastFinYear"] = finYear;
        // Number and type suffix are joined with nothing between them. No settlements gives an
        // empty string.
        Session["LastSettNo"] = sett.Rows.Count == 0 ? "" : sett.Rows[0][0].ToString() + sett.Rows[0][1];
        // Stored as id~INR, or an empty string if no INR row exists.
        Session["ActiveCurrency"] = currency.Rows.Count == 0 ? "" : currency.Rows[0][0] + "~" + currency.Rows[0][1];
        // LastCompany is now set, so this switches to the menu panel.
        ShowMenuOrSegments();
    }
}
