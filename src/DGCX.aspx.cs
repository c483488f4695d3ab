/*
 * Edits one settlement-fee configuration row on a web form, either loading an existing row for
 * update or preparing a blank form for a new one. Page_Load sets defaults on the first request and
 * calls ShowForm, which reads the id query parameter, fills the controls from Config_SettlementFee
 * for an existing row, and records the row key in Session["KeyVal"]. Button1_Click reads that key
 * later to choose between the SettlementFeeDG_Update and SettlementFeeDG_Insert stored procedures.
 * Before an insert, it rejects a start date that already exists for the same key fields. Lookup
 * helpers turn stored IDs into "Name[Code]" display text plus a hidden ID, and a client callback
 * echoes selected client or scrip lists back to the browser.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DevExpress.Web.ASPxEditors;


public partial class management_SettlementTax_DGCX : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState, System.Web.UI.ICallbackEventHandler
{
    DataTable DT = new DataTable();
    /// <summary>
    /// Shared data helper built on the DBConnectionDefault setting, the same connection string that
    /// the stored-procedure calls below open directly; it serves the GetFieldValue lookups and the
    /// server date.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Supplies the edit format string applied to both date pickers on first load.
    /// </summary>
    Converter objConverter = new Converter();

    /// <summary>
    /// On the first request this sets defaults and loads the record. Scripts registered through
    /// ClientScript are only rendered in the response that registers them, so the CallServer
    /// callback function is registered again on every request, including postbacks.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {                        
            // Calls the client-side Page_Load function once the page renders; the type and key
            // "Js" keep the script from being emitted twice in one response.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "Js", "<script language='JavaScript'>Page_Load();</script>");            
            ddlRateType.SelectedIndex = 0;
            // Both pickers show and edit dates in the format the converter returns for "Date".
            dtFrom.EditFormatString = objConverter.GetDateFormat("Date");
            dtTo.EditFormatString = objConverter.GetDateFormat("Date");
            // Both pickers default to today; for an edit, ShowForm replaces dtFrom with the stored
            // start date, or clears it when that value is empty.
            dtFrom.Value = DateTime.Today;
            dtTo.Value = DateTime.Today;
            // ShowForm runs after the defaults above, so stored values replace them.
            ShowForm();
            // Each key press in the group box sends the box and the key GroupHrchyCH to the client
            // CallAjax function.
            txtGroup.Attributes.Add("onkeyup", "CallAjax(this,'GroupHrchyCH',event)");
            // Throws if the session has no userlastsegment value, as do the later reads of the
            // same key.
            lastSegment = Session["userlastsegment"].ToString();
            // Segment "3" disables the group box and its label; any other segment leaves them
            // enabled.
            if (Session["userlastsegment"].ToString() == "3")
            {
                txtGroup.Enabled = false;
                lbl6.Enabled = false;
            }
            else
            {
                txtGroup.Enabled = true;
                lbl6.Enabled = true;
            }
        }
        // Builds the client function CallServer(arg, context), which sends arg to
        // RaiseCallbackEvent and passes the reply to the client ReceiveServerData function.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context)" + "{ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
        // Exposes the session segment to client script on every request.
        hdType.Value = Session["userlastsegment"].ToString();
        // Returning the result of textValidation from onclick lets the client cancel the postback
        // when it returns false.
        Button1.Attributes.Add("Onclick", "Javascript:return textValidation();");
    }
    #region ShowForm

    /// <summary>
    /// Record key parsed from the query string; it stays 0 when the form opens in add mode.
    /// </summary>
    private int ID;
    /// <summary>
    /// data carries the callback reply from RaiseCallbackEvent to GetCallbackResult on the same
    /// page instance.
    /// </summary>
    private string data,ar2,ar1,lastSegment;
    /// <summary>
    /// One-row result of the charge group lookup; cell [0,0] holds the "Name[Code]" text shown in
    /// the group box.
    /// </summary>
    private string[,] groupName;
    /// <summary>
    /// Reads the id query parameter to choose the mode. Any value containing ADD starts a new entry
    /// tied to the session company and segment. A numeric value loads that row and stores it in
    /// Session["KeyVal"] for Button1_Click. A missing id throws at the first read, and a value that
    /// neither contains ADD nor parses as an integer throws in int.Parse.
    /// </summary>
    void ShowForm()
    {
        string[,] fillvalus1, sgmtname1;

        if (Request.QueryString["id"].ToString().Contains("ADD"))
        {
            // Company and segment come from the session and are disabled on the client, so the
            // user cannot pick others for a new row.
            ddlcmpname.Value = Session["LastCompany"].ToString();
            // Looks up the segment name by the session segment ID; the name is only applied when
            // the first cell is not the "n" marker.
            sgmtname1 = oDBEngine.GetFieldValue("tbl_master_segment", "seg_name", " seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'", 1);
            if (sgmtname1[0, 0] != "n")
            {
                ddlsegment.Text = sgmtname1[0, 0];
            }

            ddlcmpname.ClientEnabled = false;
            ddlsegment.ClientEnabled = false;
            // KeyVal 0 tells Button1_Click to insert rather than update.
            HttpContext.Current.Session["KeyVal"] = 0;
        }
        else
        {
            // The start date cannot be changed when editing an existing row.
            dtFrom.Enabled = false;
            if (Request.QueryString["id"] != null)
            {
                ID = int.Parse(Request.QueryString["id"]);
                HttpContext.Current.Session["KeyVal"] = ID;
            }
            if (ID != 0)
            {
                // Reads the columns in a fixed order, and the indexes used below follow it: [0,2]
                // is the group code, [0,5] the product ID, [0,6] the exchange ID, [0,10] the rate
                // type, [0,16] the charge currency and [0,18] the start date.
                fillvalus1 = oDBEngine.GetFieldValue(" Config_SettlementFee ", " [SettlementFee_CompanyID],[SettlementFee_SegmentID],[SettlementFee_GroupCode],[SettlementFee_AssetType],[SettlementFee_ProductType],[SettlementFee_ProductID],[SettlementFee_ExchangeID],[SettlementFee_TradeType],[SettlementFee_TranType],[SettlementFee_Rate],[SettlementFee_RateType] ,[SettlementFee_CalculateOn] ,[SettlementFee_Decimals],[SettlementFee_RoundOff],[SettlementFee_MinPerUnit],[SettlementFee_MaxPerUnit],[SettlementFee_ChargeCurrency],[SettlementFee_STApplicable],[SettlementFee_DateFrom] ,[SettlementFee_DateTo]", " SettlementFee_ID=" + ID, 20);
            }
            else
            {
                fillvalus1 = oDBEngine.GetFieldValue(" Config_ServTax ", " ServTax_CompanyID, ServTax_ExchangeSegmentID,ServTax_DateFrom,ServTax_Rate,ServTax_EduCess, ServTax_HgrEduCess, ServTax_ChargeTo, ServTax_GnAcCodeRealised, ServTax_SbAcCodeRealised, ServTax_GnAcCodeUnRealised, ServTax_SbAcCodeUnRealised,ServTax_ChargeGroupID,ServTax_SBC,ServTax_KKC ", " SettlementFee_ID=" + ID, 14);
            }
            // Edit mode disables company and segment on the client, just as add mode does.
            ddlsegment.ClientEnabled = false;
            ddlcmpname.Value = fillvalus1[0, 0];
            ddlsegment.Value = fillvalus1[0, 1].Trim();
            ddlcmpname.ClientEnabled = false;
            // An empty group code leaves the group box blank. Otherwise the raw code goes into the
            // hidden field, which the save paths send, and the box shows the looked-up text.
            if (fillvalus1[0, 2].ToString().Trim() == "")
            {

                txtGroup.Text = "";
            }
            else
            {
                // The SQL builds the display text itself: a type 2 group named Retail with code R1
                // comes back as Retail[R1]. If no type 2 group has the code, GetLookupValues
                // returns "n" and the box shows n.
                groupName = GetLookupValues("select (isnull(ChargeGroup_Name,''))+'[' + ChargeGroup_Code+']'as fillvalus1 from Master_ChargeGroup where ChargeGroup_Type='2'and ChargeGroup_Code=@Value", fillvalus1[0, 2], 1);
                txtGroup.Text = groupName[0, 0];
                txtGroup_hidden.Text = fillvalus1[0, 2];
            }
            ddlAssetType.SelectedValue = fillvalus1[0, 3];
            ddlProductType.SelectedValue = fillvalus1[0, 4];
            // Product ID "0" means all scrips. Any other ID selects the single-scrip radio, fills
            // the product boxes through GetProduct and calls the client Scrip function with 'b';
            // the all-scrips case calls it with 'a' and clears the hidden product ID.
            if (Convert.ToString(fillvalus1[0, 5]) != "0")
            {
                radScripSelected.Checked = true;
                GetProduct(fillvalus1[0, 5].ToString().Trim());

                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>Scrip('b');</script>");
            }
            else
            {
                radScripAll.Checked = true;
                TxtProduct_hidden.Text = "";
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>Scrip('a');</script>");
            }
            // Exchange ID "0" stands for no exchange and clears both exchange boxes; any other
            // value is resolved to "Name[ShortName]" by GetExchange.
            if (Convert.ToString(fillvalus1[0, 6]).Trim() != "0")
            {
                GetExchange(Convert.ToString(fillvalus1[0, 6]).Trim());
            }
            else
            {
                TxtExchange.Text = "";
                TxtExchange_hidden.Text = "";

            }
          
            DdlTradeType.SelectedValue = fillvalus1[0, 7];
            ddlTransactionType.SelectedValue = fillvalus1[0, 8];
            TxtFeeRate.Text = fillvalus1[0, 9];
            // Rate type "2" loads the calculate-on value into ddlcalculatedOn1 and any other type
            // loads it into ddlcalculatedOn, matching the list Button1_Click reads back for each
            // type. OnTaxChangedFromPage receives the type on the client.
            ddlRateType.Value = fillvalus1[0, 10].ToString();
            if (fillvalus1[0, 10].ToString() == "2") 
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2199", "<script>OnTaxChangedFromPage('2');</script>");
                ddlcalculatedOn1.SelectedValue = fillvalus1[0, 11].ToString();
            }
            else
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21999", "<script>OnTaxChangedFromPage('1');</script>");
                ddlcalculatedOn.SelectedValue = fillvalus1[0, 11].ToString();
            }
            DdlDecimalPoint.SelectedValue = fillvalus1[0, 12].ToString();
            DdlroundPattern.SelectedValue = fillvalus1[0, 13].ToString();
            TxtMinAmount.Text = fillvalus1[0, 14].ToString();
            TxtMaxAmount.Text = fillvalus1[0, 15].ToString();
            // Currency ID "0" means no charge currency and clears both currency boxes.
            if (Convert.ToString(fillvalus1[0, 16]).Trim() != "0")
            {
                GetCurrency(fillvalus1[0, 16].ToString().Trim());
            }
            else
            {
                TxtCurrency.Text = "";
                TxtCurrency_hidden.Text = "";
            }
            ddlTaxApplicable.SelectedValue = fillvalus1[0, 17].ToString();
            // An empty stored start date clears the picker instead of keeping today's default.
            if (fillvalus1[0, 18] != "")
                dtFrom.Value = Convert.ToDateTime(fillvalus1[0, 18]);
            else
                dtFrom.Value = null;
        }
    }
    #endregion

    #region Button1_Click
    /// <summary>
    /// Audit values passed to the stored procedures. createdate is set only on insert and
    /// modifydate only on update, both taken from oDBEngine.GetDate.
    /// </summary>
    private string createdate;
    private string createuser;
    private string lastmodifyuser;
    private string modifydate;

    private string group;
    private string segment;
    /// <summary>
    /// Static, so the last key list written by a callback is shared by every request in the
    /// application rather than kept per user.
    /// </summary>
    private static String Clients;
    private static string Script;
    private decimal edurate;
    private decimal highedurate;
    private decimal taxrate;
    private decimal swachhbharat;
    private decimal kisanbharat;
    /// <summary>
    /// Saves the form. Session["KeyVal"], set by ShowForm, chooses the path: a non-zero key updates
    /// that row through SettlementFeeDG_Update, and zero runs a duplicate start-date check and then
    /// SettlementFeeDG_Insert. Both paths turn unselected lists and empty boxes into fixed
    /// defaults. After the procedure runs, both call winclose() on the client. Exceptions inside
    /// either save path are shown in an alert instead of failing the request.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        // Parses the user ID only for its effect: a missing or non-numeric userid throws here,
        // before any database call and outside the try blocks.
        Convert.ToInt32(HttpContext.Current.Session["userid"].ToString());
        createuser = HttpContext.Current.Session["userid"].ToString();
        // A non-zero key marks an update, so the current user and the server date are recorded as
        // the modifier; for an insert both stay empty.
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            lastmodifyuser = HttpContext.Current.Session["userid"].ToString();
        }
        else
        {
            lastmodifyuser = "";
        }
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            modifydate = oDBEngine.GetDate().ToString();
        }

        else
        {
            modifydate = "";
        }
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0) // FOR MODIFY
        {
            try
            {
                // On this path dt stays empty, so the update always runs; the duplicate start-date
                // check is only done for inserts.
                string dt = "";


                if (dt != "checked")
                {
                    ddlsegment.Enabled = true;
                    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
                    using (SqlConnection obj = new SqlConnection(connectionString))
                    {
                        obj.Open();
                        using (SqlCommand commd = new SqlCommand("SettlementFeeDG_Update", obj))
                        {
                            // SqlClient sends stored-procedure parameters by name, so the order
                            // below does not matter, but each name must match a procedure
                            // parameter.
                            commd.CommandType = CommandType.StoredProcedure;
                            //--
                            if (ddlcmpname.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_CompanyID", ddlcmpname.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_CompanyID", "");
                            //--
                            if (ddlsegment.Items.Count != 0)
                                commd.Parameters.AddWithValue("@SettlementFee_SegmentID", ddlsegment.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_SegmentID", "");
                            //--
                            if (txtGroup_hidden.Text != "")
                                commd.Parameters.AddWithValue("@SettlementFee_GroupCode", txtGroup_hidden.Text);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_GroupCode", "");
                            //--
                            if (ddlAssetType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_AssetType", ddlAssetType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_AssetType", "ANY");
                            //--
                            if (ddlProductType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_ProductType", ddlProductType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_ProductType", "");
                            //--
                            if (radScripAll.Checked == true)
                                commd.Parameters.AddWithValue("@SettlementFee_ProductID", "0");
                            else if (Convert.ToString(TxtProduct_hidden.Text).Trim() != "")
                                commd.Parameters.AddWithValue("@SettlementFee_ProductID", TxtProduct_hidden.Text);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_ProductID", "0");

                            //--
                            if (TxtExchange_hidden.Text.Trim() != "")
                                commd.Parameters.AddWithValue("@SettlementFee_ExchangeID", TxtExchange_hidden.Text.Trim());
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_ExchangeID", "0");
                            //--
                            if (DdlTradeType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_TradeType", DdlTradeType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_TradeType", "0");
                            //--
                            if (ddlTransactionType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_TranType", ddlTransactionType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_TranType", "0");
                            //--
                            if (TxtFeeRate.Text != "")
                                commd.Parameters.AddWithValue("@SettlementFee_Rate", Convert.ToDecimal(TxtFeeRate.Text));
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_Rate", Convert.ToDecimal("0"));
                            //--
                            if (ddlRateType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_RateType", ddlRateType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_RateType", "0");

                            //--
                            if (Convert.ToString(ddlRateType.SelectedItem.Value) == "1")
                            {
                                // Rate type "1" takes the calculate-on value from ddlcalculatedOn
                                // and sends 0 for decimals, round-off and the per-unit minimum and
                                // maximum, whatever the form shows. The type test above reads
                                // ddlRateType.SelectedItem directly, so when nothing is selected
                                // it throws and the catch shows the message.
                                if (ddlcalculatedOn.SelectedItem != null)
                                    commd.Parameters.AddWithValue("@SettlementFee_CalculateOn", ddlcalculatedOn.SelectedItem.Value);
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_CalculateOn", "0");
                                //--
                                commd.Parameters.AddWithValue("@SettlementFee_Decimals", Convert.ToInt32("0"));
                                //--
                                commd.Parameters.AddWithValue("@SettlementFee_RoundOff", Convert.ToInt32("0"));
                                //--
                                commd.Parameters.AddWithValue("@SettlementFee_MinPerUnit", Convert.ToDecimal("0"));
                                //--
                                commd.Parameters.AddWithValue("@SettlementFee_MaxPerUnit", Convert.ToDecimal("0"));
                            }
                            else
                            {
                                // Any other rate type takes calculate-on from ddlcalculatedOn1 and
                                // sends decimals, round-off and the per-unit limits from the form.
                                // An empty amount box becomes 0, while a non-numeric one throws in
                                // Convert.ToDecimal and ends in the alert.
                                if (ddlcalculatedOn1.SelectedItem != null)
                                    commd.Parameters.AddWithValue("@SettlementFee_CalculateOn", ddlcalculatedOn1.SelectedItem.Value);
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_CalculateOn", "0");
                                //--
                                if (DdlDecimalPoint.SelectedItem != null)
                                    commd.Parameters.AddWithValue("@SettlementFee_Decimals", DdlDecimalPoint.SelectedItem.Value);
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_Decimals", "0");
                                //--
                                if (DdlroundPattern.SelectedItem != null)
                                    commd.Parameters.AddWithValue("@SettlementFee_RoundOff", DdlroundPattern.SelectedItem.Value);
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_RoundOff", "0");
                                //--
                                if (TxtMinAmount.Text.Trim() != "")
                                    commd.Parameters.AddWithValue("@SettlementFee_MinPerUnit", Convert.ToDecimal(TxtMinAmount.Text.Trim()));
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_MinPerUnit", Convert.ToDecimal("0"));
                                //--
                                if (TxtMaxAmount.Text.Trim() != "")
                                    commd.Parameters.AddWithValue("@SettlementFee_MaxPerUnit", Convert.ToDecimal(TxtMaxAmount.Text.Trim()));
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_MaxPerUnit", Convert.ToDecimal("0"));
                            }
                            //--
                            if (TxtCurrency_hidden.Text.Trim() != "")
                                commd.Parameters.AddWithValue("@SettlementFee_ChargeCurrency", TxtCurrency_hidden.Text.Trim());
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_ChargeCurrency", "0");
                            //--
                            if (ddlTaxApplicable.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_STApplicable", ddlTaxApplicable.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_STApplicable", "0");
                            //--
                            if (dtFrom.Value != null)
                                commd.Parameters.AddWithValue("@SettlementFee_DateFrom", dtFrom.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_DateFrom", "");
                            // On this path lastmodifyuser already holds the user ID; the "0"
                            // fallback turns an empty value into something Convert.ToInt32 can
                            // parse.
                            if (lastmodifyuser == "")
                                lastmodifyuser = "0";
                            commd.Parameters.AddWithValue("@SettlementFee_ModifyUser", Convert.ToInt32(lastmodifyuser));
                            // The modify date is sent as the string form of the server date, not
                            // as a DateTime.
                            commd.Parameters.AddWithValue("@SettlementFee_ModifyDate", modifydate);
                            // The row to update is the key that ShowForm stored in the session,
                            // not a value posted by the form.
                            commd.Parameters.AddWithValue("@SettlementFee_ID", HttpContext.Current.Session["KeyVal"].ToString());

                            // Nothing after this runs if the procedure raises an error; control
                            // goes to the catch and the client window stays open.
                            commd.ExecuteNonQuery();

                            // Reached only after ExecuteNonQuery returns, so the client winclose
                            // function is called only for a completed update.
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>winclose();</script>");
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // JavaScriptStringEncode escapes quotes and line breaks, so the message stays
                // inside the alert string literal. It uses the same key, JScript2, as the success
                // script.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
            }
        }
        //insert
        else
        {
            try
            {
                string dt = "";
                // Applies the same product rule as the procedure parameter: the all-scrips radio
                // or an empty product box gives "0"; otherwise the hidden product ID is used.
                string Products_Id = "0";
                if (radScripAll.Checked == true)
                    Products_Id = "0";
                else if (Convert.ToString(TxtProduct_hidden.Text).Trim() != "")
                    Products_Id = TxtProduct_hidden.Text;
                else
                    Products_Id = "0";
                // Collects the start dates of existing rows that share the company, segment,
                // group, product type, asset type, exchange, trade type, transaction type and
                // product of the new entry.
                DataTable lastRatedate = new DataTable();
                using (SqlConnection checkConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConnectionDefault"]))
                using (SqlCommand checkCommand = new SqlCommand("select SettlementFee_DateFrom from Config_SettlementFee where SettlementFee_SegmentID=@SegmentID and SettlementFee_CompanyID=@CompanyID and SettlementFee_GroupCode=@GroupCode and SettlementFee_ProductType=@ProductType and SettlementFee_AssetType=@AssetType and SettlementFee_ExchangeID=@ExchangeID and SettlementFee_TradeType =@TradeType and SettlementFee_TranType =@TranType and SettlementFee_ProductId =@ProductId ", checkConnection))
                {
                    // The check takes company and segment from Session["LastCompany"] and
                    // Session["Usersegid"], while the insert below reads them from the dropdowns.
                    checkCommand.Parameters.AddWithValue("@SegmentID", Session["Usersegid"].ToString());
                    checkCommand.Parameters.AddWithValue("@CompanyID", Session["LastCompany"].ToString());
                    checkCommand.Parameters.AddWithValue("@GroupCode", txtGroup_hidden.Text);
                    checkCommand.Parameters.AddWithValue("@ProductType", ddlProductType.SelectedValue);
                    checkCommand.Parameters.AddWithValue("@AssetType", ddlAssetType.SelectedValue);
                    // An empty exchange box is matched as "0", the same value the insert stores
                    // for no exchange.
                    checkCommand.Parameters.AddWithValue("@ExchangeID", TxtExchange_hidden.Text.Trim() == "" ? "0" : TxtExchange_hidden.Text.Trim());
                    checkCommand.Parameters.AddWithValue("@TradeType", DdlTradeType.SelectedValue);
                    checkCommand.Parameters.AddWithValue("@TranType", ddlTransactionType.SelectedValue);
                    checkCommand.Parameters.AddWithValue("@ProductId", Products_Id);
                    // Fill opens and closes the connection itself, which is why checkConnection is
                    // not opened here.
                    SqlDataAdapter checkAdapter = new SqlDataAdapter(checkCommand);
                    checkAdapter.Fill(lastRatedate);
                }
                // A match needs the stored start date and the picker value to produce the same
                // ToString text, so both the date and the time must agree. An empty picker
                // converts to an empty string, which matches a row whose stored start date is
                // null.
                for (int i = 0; i < lastRatedate.Rows.Count; i++)
                {
                    if (lastRatedate.Rows[i]["SettlementFee_DateFrom"].ToString() == Convert.ToString(dtFrom.Value))
                    {
                        // Setting dt to "checked" skips the insert. The client ALERT function is
                        // called, and OnTaxChangedFromPage runs again with the current rate type,
                        // as ShowForm does when loading.
                        dt = "checked";
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>ALERT('');</script>");
                        if (ddlRateType.SelectedItem != null)
                        {
                            if (ddlRateType.SelectedItem.Value == "2") 
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2176", "<script>OnTaxChangedFromPage('2');</script>");
                            }
                            else
                            {
                                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2156", "<script>OnTaxChangedFromPage('1');</script>");
                            }
                        }
                        // One match is enough, so the scan stops at the first one.
                        break;
                    }
                }

                if (dt != "checked")
                {
                    ddlsegment.Enabled = true;
                    // The creation time is the server date from oDBEngine, kept in
                    // Session["cdate"] and also sent to the procedure.
                    createdate = oDBEngine.GetDate().ToString();

                    Session["cdate"] = createdate.ToString();
                    string connectionString = ConfigurationSettings.AppSettings["DBConnectionDefault"];
                    using (SqlConnection obj = new SqlConnection(connectionString))
                    {
                        obj.Open();
                        using (SqlCommand commd = new SqlCommand("SettlementFeeDG_Insert", obj))
                        {
                            commd.CommandType = CommandType.StoredProcedure;
                            //--
                            if (ddlcmpname.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_CompanyID", ddlcmpname.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_CompanyID", "");
                            //--
                            if (ddlsegment.Items.Count != 0)
                                commd.Parameters.AddWithValue("@SettlementFee_SegmentID", ddlsegment.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_SegmentID", "");
                            //--
                            if (txtGroup_hidden.Text != "")
                                commd.Parameters.AddWithValue("@SettlementFee_GroupCode", txtGroup_hidden.Text);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_GroupCode", "");
                            //--
                            if (ddlAssetType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_AssetType", ddlAssetType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_AssetType", "ANY");
                            //--
                            if (ddlProductType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_ProductType", ddlProductType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_ProductType", "");
                            //--
                            if (radScripAll.Checked == true)
                                commd.Parameters.AddWithValue("@SettlementFee_ProductID", "0");
                            else if (Convert.ToString(TxtProduct_hidden.Text).Trim() != "")
                                commd.Parameters.AddWithValue("@SettlementFee_ProductID", TxtProduct_hidden.Text);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_ProductID", "0");

                            //--
                            if (TxtExchange_hidden.Text.Trim() != "")
                                commd.Parameters.AddWithValue("@SettlementFee_ExchangeID", TxtExchange_hidden.Text.Trim());
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_ExchangeID", "0");
                            //--
                            if (DdlTradeType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_TradeType", DdlTradeType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_TradeType", "0");
                            //--
                            if (ddlTransactionType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_TranType", ddlTransactionType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_TranType", "0");
                            //--
                            if (TxtFeeRate.Text != "")
                                commd.Parameters.AddWithValue("@SettlementFee_Rate", Convert.ToDecimal(TxtFeeRate.Text));
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_Rate", Convert.ToDecimal("0"));
                            //--
                            if (ddlRateType.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_RateType", ddlRateType.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_RateType", "0");

                            //--
                            if (Convert.ToString(ddlRateType.SelectedItem.Value) == "1")
                            {
                                // Same rate-type handling as the update: type "1" sends zeros for
                                // decimals, round-off and the per-unit limits.
                                if (ddlcalculatedOn.SelectedItem != null)
                                    commd.Parameters.AddWithValue("@SettlementFee_CalculateOn", ddlcalculatedOn.SelectedItem.Value);
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_CalculateOn", "0");
                                //--
                                commd.Parameters.AddWithValue("@SettlementFee_Decimals", Convert.ToInt32("0"));
                                //--
                                commd.Parameters.AddWithValue("@SettlementFee_RoundOff", Convert.ToInt32("0"));
                                //--
                                commd.Parameters.AddWithValue("@SettlementFee_MinPerUnit", Convert.ToDecimal("0"));
                                //--
                                commd.Parameters.AddWithValue("@SettlementFee_MaxPerUnit", Convert.ToDecimal("0"));
                            }
                            else
                            {
                                // Other rate types read ddlcalculatedOn1 and the form's decimals,
                                // round-off and per-unit limits, with empty amounts sent as 0.
                                if (ddlcalculatedOn1.SelectedItem != null)
                                    commd.Parameters.AddWithValue("@SettlementFee_CalculateOn", ddlcalculatedOn1.SelectedItem.Value);
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_CalculateOn", "0");
                                //--
                                if (DdlDecimalPoint.SelectedItem != null)
                                    commd.Parameters.AddWithValue("@SettlementFee_Decimals", DdlDecimalPoint.SelectedItem.Value);
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_Decimals", "0");
                                //--
                                if (DdlroundPattern.SelectedItem != null)
                                    commd.Parameters.AddWithValue("@SettlementFee_RoundOff", DdlroundPattern.SelectedItem.Value);
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_RoundOff", "0");
                                //--
                                if (TxtMinAmount.Text.Trim() != "")
                                    commd.Parameters.AddWithValue("@SettlementFee_MinPerUnit", Convert.ToDecimal(TxtMinAmount.Text.Trim()));
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_MinPerUnit", Convert.ToDecimal("0"));
                                //--
                                if (TxtMaxAmount.Text.Trim() != "")
                                    commd.Parameters.AddWithValue("@SettlementFee_MaxPerUnit", Convert.ToDecimal(TxtMaxAmount.Text.Trim()));
                                else
                                    commd.Parameters.AddWithValue("@SettlementFee_MaxPerUnit", Convert.ToDecimal("0"));
                            }
                            //--
                            if (TxtCurrency_hidden.Text.Trim() != "")
                                commd.Parameters.AddWithValue("@SettlementFee_ChargeCurrency", TxtCurrency_hidden.Text.Trim());
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_ChargeCurrency", "0");
                            //--
                            if (ddlTaxApplicable.SelectedItem != null)
                                commd.Parameters.AddWithValue("@SettlementFee_STApplicable", ddlTaxApplicable.SelectedItem.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_STApplicable", "0");
                            //--
                            if (dtFrom.Value != null)
                                commd.Parameters.AddWithValue("@SettlementFee_DateFrom", dtFrom.Value);
                            else
                                commd.Parameters.AddWithValue("@SettlementFee_DateFrom", "");
                            //--
                            commd.Parameters.AddWithValue("@SettlementFee_CreateUser", createuser);
                            // The creation time is passed as the string taken from GetDate above.
                            commd.Parameters.AddWithValue("@SettlementFee_CreateTime", createdate);
                            // On insert, lastmodifyuser was set to empty earlier, so the new row's
                            // modify user becomes 0.
                            if (lastmodifyuser == "")
                                lastmodifyuser = "0";
                            commd.Parameters.AddWithValue("@SettlementFee_ModifyUser", Convert.ToInt32(lastmodifyuser));

                            commd.ExecuteNonQuery();

                            // The client closes only after the insert completes; a duplicate start
                            // date leaves the form open with the ALERT call instead.
                            Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>winclose();</script>");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Conversion, parameter and database errors on the insert path all end here as an
                // encoded alert.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "');</script>");
            }

        }
    }
    #endregion

    #region Select Opreation regarding Client And Script

    /// <summary>
    /// Parses a callback argument of the form Type~id;name,id;name. For example,
    /// "Clients~12;Alpha,15;Beta" puts the quoted list '12','15' into the static Clients field and
    /// sets the reply to Clients~12;Alpha,15;Beta. An argument without '~' throws on query[1], and
    /// an item without ';' throws on the [1] index. A type other than Clients or Scrips leaves data
    /// null, so the reply is null.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string[] query = eventArgument.ToString().Split('~');
        string[] ClientScrip = query[1].Split(',');
        string key = "";
        string value = "";
        for (int i = 0; i < ClientScrip.Length; i++)
        {
            string[] ClientScripNo = ClientScrip[i].Split(';');
            if (key == "")
            {
                // The first item starts both lists without a leading comma; later items append a
                // comma first.
                key = "'" + ClientScripNo[0] + "'";
                // value keeps only the first two parts of each item, so anything after a second
                // ';' is dropped.
                value = ClientScripNo[0]+';'+ClientScripNo[1];
            }
            else
            {
                key = key + ",'" + ClientScripNo[0] + "'";
                value = value + "," + ClientScripNo[0] + ';' + ClientScripNo[1];
            }
        }
        // The type before '~' is case-sensitive and picks which static list receives the keys.
        if (query[0] == "Clients")
        {
            Clients = key;
            data = "Clients~" + value;
        }
        else if (query[0] == "Scrips")
        {
            Script = key;
            data = "Scrips~" + value;
        }

        
    }
    #endregion

    #region

    /// <summary>
    /// ASP.NET calls this after RaiseCallbackEvent on the same page instance, so data holds the
    /// reply just built.
    /// </summary>
    String ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }
    #endregion

    /// <summary>
    /// Rebuilds the calculate-on choices whenever the rate type changes on a postback.
    /// </summary>
    protected void ddlRateType_SelectedIndexChanged(object sender, EventArgs e)
    {
        BindCombo();
    }
    /// <summary>
    /// Clears ddlcalculatedOn and refills it for the selected rate type. Type "1" gives Lots (1)
    /// and Price Units (2), type "2" gives Market-Value (3) and Unit-Price (4), and any other value
    /// leaves the list empty. It throws if no rate type is selected. HideAfterReload is registered
    /// through ScriptManager, so the call also runs after partial-page updates.
    /// </summary>
    public void BindCombo()
    {
        ddlcalculatedOn.Items.Clear();
        switch (ddlRateType.SelectedItem.Value.ToString().Trim())
        {
            case "1":
                ddlcalculatedOn.Items.Add(new ListItem("Lots", "1"));
                ddlcalculatedOn.Items.Add(new ListItem("Price Units", "2"));
                break;
            case "2":
                ddlcalculatedOn.Items.Add(new ListItem("Market-Value", "3"));
                ddlcalculatedOn.Items.Add(new ListItem("Unit-Price", "4"));
                break;
        }
        ScriptManager.RegisterStartupScript(this, this.GetType(), "jscript47", "HideAfterReload();", true);
    }
    private string[,] GetLookupValues(string sql, string value, int columns)
    {
        string[,] values = new string[1, columns];
        using (SqlConnection lookupConnection = new SqlConnection(ConfigurationSettings.AppSettings["DBConnectionDefault"]))
        using (SqlCommand lookupCommand = new SqlCommand(sql, lookupConnection))
        {
            lookupCommand.Parameters.AddWithValue("@Value", value);
            lookupConnection.Open();
            using (SqlDataReader reader = lookupCommand.ExecuteReader())
            {
                if (reader.Read())
                {
                    for (int i = 0; i < columns; i++)
                        values[0, i] = Convert.ToString(reader[i]);
                }
                else
                {
                    for (int i = 0; i < columns; i++)
                        values[0, i] = "n";
                }
            }
        }
        return values;
    }
    /// <summary>
    /// Shows an exchange as "Name[ShortName]" in TxtExchange and keeps its ID in
    /// TxtExchange_hidden, the field both save paths send. For example, name X with short name Y
    /// displays as X[Y]; an ID with no match shows n[n] and stores n as the ID.
    /// </summary>
    private void GetExchange(string id)
    {
        string[,] Values;
        // A non-empty ID goes through the parameterised lookup; an empty one goes through
        // oDBEngine with the ID written into the condition text.
        if (id != "")
        {
            Values = GetLookupValues("select [Exchange_Name],Exchange_ShortName,Exchange_ID from Master_Exchange where Exchange_ID=@Value", id, 3);
            TxtExchange.Text = Values[0, 0].ToString() + "[" + Values[0, 1].ToString() + "]";
            TxtExchange_hidden.Text = Values[0, 2].ToString();
        }
        else
        {
            Values = oDBEngine.GetFieldValue(" Master_Exchange ", " [Exchange_Name],Exchange_ShortName,Exchange_ID",
           " Exchange_ID=" + id, 3);
            TxtExchange.Text = Values[0, 0].ToString() + "[" + Values[0, 1].ToString() + "]";
            TxtExchange_hidden.Text = Values[0, 2].ToString();
        }
    }
    #region Getting Currency details
    /// <summary>
    /// Fills TxtCurrency with "Name[Symbol]" and TxtCurrency_hidden with the currency ID, which
    /// both save paths send as the charge currency. An ID with no match shows n[n].
    /// </summary>
    private void GetCurrency(string id)
    {
        string[,] Values;
        if (id != "")
        {
            // Three columns are requested because the display needs name and symbol, and the
            // hidden field needs the ID as the database returns it.
            Values = GetLookupValues("select [Currency_Name],Currency_Symbol,Currency_ID from Master_Currency where Currency_ID=@Value", id, 3);
            TxtCurrency.Text = Values[0, 0].ToString() + "[" + Values[0, 1].ToString() + "]";
            TxtCurrency_hidden.Text = Values[0, 2].ToString();
        }
        else
        {
            Values = oDBEngine.GetFieldValue(" Master_Currency ", " [Currency_Name],Currency_Symbol,Currency_ID",
            " Currency_ID=" + id, 3);
            TxtCurrency.Text = Values[0, 0].ToString() + "[" + Values[0, 1].ToString() + "]";
            TxtCurrency_hidden.Text = Values[0, 2].ToString();
        }
    }
    #endregion Getting Currency details
    #region Getting Product details
    /// <summary>
    /// Fills TxtProduct with "Name[ShortName]" and TxtProduct_hidden with the product ID. When the
    /// single-scrip radio is chosen, both save paths and the duplicate check use that hidden ID.
    /// </summary>
    private void GetProduct(string id)
    {
        string[,] Values;
        if (id != "")
        {
            // An ID with no matching product yields the "n" marker in every cell, so the box shows
            // n[n] and the hidden ID becomes n.
            Values = GetLookupValues("select [Products_Name],Products_ShortName,Products_ID from Master_Products where Products_ID=@Value", id, 3);

            TxtProduct.Text = Values[0, 0].ToString() + "[" + Values[0, 1].ToString() + "]";
            TxtProduct_hidden.Text = Values[0, 2].ToString();
        }
        else
        {
            Values = oDBEngine.GetFieldValue(" Master_Products ", " [Products_Name],Products_ShortNameCode,Products_ID",
            " Products_ID='" + id + "'", 3);
            TxtProduct.Text = Values[0, 0].ToString() + "[" + Values[0, 1].ToString() + "]";
            TxtProduct_hidden.Text = Values[0, 2].ToString();
        }
    }
    #endregion Getting Product details
}
