/*
 * Adds or edits one row of Config_AssetMap, which ties a product to an exchange, segment, broker,
 * quote currency, trading and price lots with units, and a set of outside codes. The query-string
 * id sets the mode: the literal "Add" inserts a new row, and any other value is taken as an
 * AssetMap_ID that filldata loads and btnYes_Click later updates. Page_Load fills the two unit
 * dropdowns on the first request, wires the four autocomplete boxes on every request, and shows or
 * hides the extra code fields according to the session's ExchangeSegmentID. btnYes_Click refuses a
 * product/exchange/segment/code combination that already exists, writes the row, then scripts the
 * opener grid to refresh and the popup to close. Every SQL literal and the one JavaScript literal
 * built here go through SqlText or JsText.
 */
using System;
using System.Web;
using System.Data;
using System.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;



public partial class management_Assetmapping : System.Web.UI.Page
{

    /// <summary>
    /// Every read and write on this page goes through this engine, which is built from the
    /// DBConnectionDefault app setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Used for the PreInit call and to produce the source strings that the autocomplete handlers
    /// send to CallAjax.
    /// </summary>
    GenericMethod Gm = new GenericMethod();
    /// <summary>
    /// The page object is recreated on each request, so this holds nothing between requests.
    /// Page_Load sets it from the query string before filldata or btnYes_Click reads it.
    /// </summary>
    string id;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal built by
    /// concatenation. For example, O'Neil becomes O''Neil. A null input becomes "", because
    /// Convert.ToString(null) returns an empty string.
    /// </summary>
    static string SqlText(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    static string JsText(object value)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char c in Convert.ToString(value))
        {
            if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
                sb.Append(c);
            else
                sb.Append("\\u").Append(((int)c).ToString("x4"));
        }
        return sb.ToString();
    }

    void filldata()
    {
        // Reads dt.Rows[0] below without checking the row count, so an id that matches no row
        // throws at the first lookup.
        DataTable dt = oDBEngine.GetDataTable("select * from config_AssetMap where assetmap_id='" + SqlText(id) + "'");
        // Builds the display text "Name [Code]" in SQL, and the second column is the id. isnull
        // turns a null part into "" instead of making the whole concatenation null.
        string[,] currency = oDBEngine.GetFieldValue("Master_Currency", "isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_id", "Currency_id='" + dt.Rows[0]["AssetMap_QuoteCurrency"].ToString() + "'", 2);
        // The code treats "n" in the first cell as no match found, and the text box and hidden box
        // then stay empty.
        if (currency[0, 0] != "n")
        {
            txtcurrency.Text = currency[0, 0].ToString().Trim();
            // The hidden box gets the bare id, and btnYes_Click reads it back. Since it contains
            // no '~', the "take the first piece" step there returns it whole.
            txtcurrency_hidden.Text = currency[0, 1].ToString().Trim();
        }
        string[,] exchangeown = oDBEngine.GetFieldValue("Master_Exchange", "isnull(rtrim(Exchange_shortname),''),Exchange_id", "Exchange_id='" + dt.Rows[0]["AssetMap_Exchange"].ToString() + "'", 2);
        if (exchangeown[0, 0] != "n")
        {
            txtexchange.Text = exchangeown[0, 0].ToString().Trim();
            txtexchange_hidden.Text = exchangeown[0, 1].ToString().Trim();
        }
        string[,] products = oDBEngine.GetFieldValue("Master_Products", "isnull(rtrim(Products_Name),'')+' ['+isnull(rtrim(Products_ShortName),'')+']',Products_ID", "Products_ID='" + dt.Rows[0]["AssetMap_ProductID"].ToString() + "'", 2);
        if (products[0, 0] != "n")
        {
            txtasset.Text = products[0, 0].ToString().Trim();
            txtasset_hidden.Text = products[0, 1].ToString().Trim();
        }

        // Name parts are joined with single spaces, so a contact with no middle name shows two
        // spaces between first and last name before the bracketed ucc.
        string[,] contact = oDBEngine.GetFieldValue("tbl_master_contact", "isnull(rtrim(cnt_firstName),'')+' '+isnull(rtrim(cnt_middlename),'')+' '+isnull(rtrim(cnt_lastName),'')+' ['+isnull(rtrim(cnt_ucc),'')+']',cnt_internalid", "cnt_internalid='" + dt.Rows[0]["AssetMap_Broker"].ToString() + "'", 2);
        if (contact[0, 0] != "n")
        {
            txtbroker.Text = contact[0, 0].ToString().Trim();
            // A plain cnt_internalid stored here sends an unchanged broker down the no-'~' update
            // branch in btnYes_Click.
            txtbroker_hidden.Text = contact[0, 1].ToString().Trim();
        }
        // These columns are copied as stored, with no trimming. The asset code was upper-cased
        // when it was saved.
        txtastcode.Text = dt.Rows[0]["AssetMap_Code"].ToString();
        txttrdlot.Text = dt.Rows[0]["AssetMap_TradingLot"].ToString();
        txtqlot.Text = dt.Rows[0]["AssetMap_PriceLot"].ToString();
        // Runs after Page_Load has filled the dropdowns, so the value can be matched. Once the
        // list has items, setting a SelectedValue that is not among them throws
        // ArgumentOutOfRangeException.
        drpdownuom.SelectedValue = dt.Rows[0]["AssetMap_TradingLotUom"].ToString();
        dropdownuomqot.SelectedValue = dt.Rows[0]["AssetMap_PriceLotUom"].ToString();
        // Convert.ToString turns DBNull into "", so an empty column shows as an empty box.
        txtRtsCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_RTSCode"]);
        txtXTrade.Text = Convert.ToString(dt.Rows[0]["AssetMap_XCode"]);
        // The eleven extra codes are loaded only for segment "47", which matches the visibility
        // switch in Page_Load and the wider insert and update statements. If the session has no
        // ExchangeSegmentID, ToString throws here.
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "47")
        {
            txtAarnaCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_AarnaCode"]);
            txtBerkCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_BerkCode"]);
            txtPhillipCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_PhillipCode"]);
            txtDGCXCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_DGCXCode"]);
            txtOrientCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_OrientCode"]);
            txtBPICode.Text = Convert.ToString(dt.Rows[0]["AssetMap_BPICode"]);
            txtEDFCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_EDFCode"]);
            txtNseFOCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_NseFOCode"]);
            txtNseCDCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_NseCDCode"]);
            txtMCXCode.Text = Convert.ToString(dt.Rows[0]["AssetMap_MCXCode"]);
            txtKGICode.Text = Convert.ToString(dt.Rows[0]["AssetMap_KGICode"]);
        }
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // PreInit runs before Load and before control state is restored, which is when
        // GenericMethod gets the Modify call kind.
        Gm.PageInitializer(GenericMethod.WhichCall.Modify, new string[] { "null" });
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only queues a client-side SignOff call. The rest of Page_Load still runs on this
        // request.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // A request with no id parameter throws a NullReferenceException here, so every entry to
        // this page must carry ?id=.
        id = Request.QueryString["id"].ToString();
        if (!IsPostBack)
        {
            // Units are loaded only on the first request. Postbacks do not reload them and depend
            // on the posted control state to keep the items and the selection. Both dropdowns
            // share the same array, whose columns are Uom_ID and Uom_ShortName.
            string[,] uom = oDBEngine.GetFieldValue(" Master_UOM", "Uom_ID, Uom_ShortName", null, 2, "Uom_ID");
            oDBEngine.AddDataToDropDownList(uom, dropdownuomqot);
            oDBEngine.AddDataToDropDownList(uom, drpdownuom);

            // In Add mode no lookup runs, so every field starts empty.
            if (id != "Add")
            {
                filldata();
            }
        }

        // These attributes are set outside the IsPostBack check, so they are rebuilt on every
        // request. The asset list depends on the session segment, converted with Convert.ToInt32.
        txtasset.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetUnderLyingAssets("A", Convert.ToInt32(System.Web.HttpContext.Current.Session["ExchangeSegmentID"])) + "')");
        txtcurrency.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetCurrencyDetail() + "')");
        txtexchange.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetExchangesDetail() + "')");
        txtbroker.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetAllContact("BO") + "')");
        // Visibility is reapplied on every request. Hidden controls are not rendered, and
        // btnYes_Click reads the extra boxes only in its "47" branches.
        if ((HttpContext.Current.Session["ExchangeSegmentID"].ToString() != "47"))
        {
            // Table1 and Table2 plus eleven label/text-box pairs make up the extra code section.
            Table1.Visible = false;
            lblAarnaCode.Visible = false;
            txtAarnaCode.Visible = false;
            lblBerkCode.Visible = false;
            txtBerkCode.Visible = false;
            lblPhillipCode.Visible = false;
            txtPhillipCode.Visible = false;
            lblDGCXCode.Visible = false;
            txtDGCXCode.Visible = false;
            Table2.Visible = false;
            lblOrientCode.Visible = false;
            txtOrientCode.Visible = false;
            lblBPICode.Visible = false;
            txtBPICode.Visible = false;
            lblEDFCode.Visible = false;
            txtEDFCode.Visible = false;
            lblNseFOCode.Visible = false;
            txtNseFOCode.Visible = false;
            lblNseCDCode.Visible = false;
            txtNseCDCode.Visible = false;
            lblMCXCode.Visible = false;
            txtMCXCode.Visible = false;
            lblKGICode.Visible = false;
            txtKGICode.Visible = false;
        }
        else
        {
            // Sets the same controls back to visible, so a segment change in the session between
            // requests shows the section again.
            Table1.Visible = true;
            lblAarnaCode.Visible = true;
            txtAarnaCode.Visible = true;
            lblBerkCode.Visible = true;
            txtBerkCode.Visible = true;
            lblPhillipCode.Visible = true;
            txtPhillipCode.Visible = true;
            lblDGCXCode.Visible = true;
            txtDGCXCode.Visible = true;
            Table2.Visible = true;
            lblOrientCode.Visible = true;
            txtOrientCode.Visible = true;
            lblBPICode.Visible = true;
            txtBPICode.Visible = true;
            lblEDFCode.Visible = true;
            txtEDFCode.Visible = true;
            lblNseFOCode.Visible = true;
            txtNseFOCode.Visible = true;
            lblNseCDCode.Visible = true;
            txtNseCDCode.Visible = true;
            lblMCXCode.Visible = true;
            txtMCXCode.Visible = true;
            lblKGICode.Visible = true;
            txtKGICode.Visible = true;
        }
    }
    /// <summary>
    /// Handles the save for both modes. In Add mode it chooses between two inserts, with or without
    /// a broker. In edit mode it chooses among three updates, by whether a broker is typed and how
    /// the hidden box holds it. Each write is preceded by the same duplicate check, and both modes
    /// end with the same close-and-refresh script.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        string curr = "";
        string excg = "";
        DataSet dataset = new DataSet();
        // Autocomplete can leave a '~'-joined string in the hidden box, while filldata leaves a
        // bare id. The first piece is taken either way. For example, "a~b" gives "a" and "a" stays
        // "a".
        if (txtcurrency_hidden.Text.Contains("~"))
        {
            curr = txtcurrency_hidden.Text.Split('~')[0];
        }
        else
        {
            curr = txtcurrency_hidden.Text;
        }
        if (txtexchange_hidden.Text.Contains("~"))
        {
            excg = txtexchange_hidden.Text.Split('~')[0];
        }
        else
        {
            excg = txtexchange_hidden.Text;
        }
        // "Add" is compared exactly, so any other id value, including a different letter case,
        // goes to the update branch.
        if (id == "Add")
        {
            int success = 0;

            success = 0;

            // The choice depends on the visible broker text, not the hidden id. Clearing the text
            // box saves an empty broker even if the hidden box still holds an id.
            if (txtbroker.Text.Length > 0)
            {
                // A duplicate means the same product, exchange, session segment and code. The
                // broker is not part of the check. The code is trimmed and upper-cased both here
                // and in the insert, so " ab1 " is checked and stored as "AB1". Split always
                // returns at least one piece, so [0] exists even for an empty box.
                dataset = oDBEngine.PopulateData("AssetMap_ProductID,AssetMap_Exchange,AssetMap_Segment,AssetMap_Code", "Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "' AND AssetMap_Exchange='" + SqlText(excg) + "'AND AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "' AND AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "'");
                if (dataset.Tables["TableName"].Rows.Count > 0)
                {
                    // A match leaves success at 0, which later shows the "already exist" alert
                    // instead of writing anything.
                    success = 0;
                }
                else
                {
                    if ((HttpContext.Current.Session["ExchangeSegmentID"].ToString() != "47"))
                    {
                        // For the broker, a '~'-joined hidden value uses its fifth piece (index
                        // 4). A value with fewer than five pieces makes Array.GetValue throw
                        // IndexOutOfRangeException. Without '~', the whole text is used. The
                        // creator fields are filled here, and the modify fields are left for
                        // updates.
                        success = oDBEngine.InsurtFieldValue("Config_AssetMap", "AssetMap_ProductID,AssetMap_Segment,AssetMap_Broker,AssetMap_Exchange,AssetMap_Code,AssetMap_QuoteCurrency,AssetMap_TradingLot,AssetMap_TradingLotUOM,AssetMap_PriceLot,AssetMap_PriceLotUOM,AssetMap_CreateUser,AssetMap_CreateDateTime,AssetMap_RTSCode,AssetMap_XCode", "'" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "','" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "','" + SqlText(txtbroker_hidden.Text.Contains("~") ? txtbroker_hidden.Text.Split('~').GetValue(4) : txtbroker_hidden.Text) + "','" + SqlText(excg) + "','" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "','" + SqlText(curr) + "','" + SqlText(txttrdlot.Text) + "','" + drpdownuom.SelectedItem.Value + "','" + SqlText(txtqlot.Text) + "','" + dropdownuomqot.SelectedItem.Value + "','" + Session["userid"].ToString() + "','" + oDBEngine.GetDate().ToString() + "','" + SqlText(txtRtsCode.Text.Trim()) + "','" + SqlText(txtXTrade.Text.Trim()) + "'");
                    }
                    else
                    {
                        // Identical to the insert above, with the eleven extra codes added, for 25
                        // columns. The column list and the value list must stay in the same order
                        // and count.
                        success = oDBEngine.InsurtFieldValue("Config_AssetMap", "AssetMap_ProductID,AssetMap_Segment,AssetMap_Broker,AssetMap_Exchange,AssetMap_Code,AssetMap_QuoteCurrency,AssetMap_TradingLot,AssetMap_TradingLotUOM,AssetMap_PriceLot,AssetMap_PriceLotUOM,AssetMap_CreateUser,AssetMap_CreateDateTime,AssetMap_RTSCode,AssetMap_XCode,AssetMap_AarnaCode,AssetMap_BerkCode,AssetMap_PhillipCode,AssetMap_DGCXCode,AssetMap_OrientCode,AssetMap_BPICode,AssetMap_EDFCode,AssetMap_NseFOCode,AssetMap_NseCDCode,AssetMap_MCXCode,AssetMap_KGICode", "'" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "','" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "','" + SqlText(txtbroker_hidden.Text.Contains("~") ? txtbroker_hidden.Text.Split('~').GetValue(4) : txtbroker_hidden.Text) + "','" + SqlText(excg) + "','" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "','" + SqlText(curr) + "','" + SqlText(txttrdlot.Text) + "','" + drpdownuom.SelectedItem.Value + "','" + SqlText(txtqlot.Text) + "','" + dropdownuomqot.SelectedItem.Value + "','" + Session["userid"].ToString() + "','" + oDBEngine.GetDate().ToString() + "','" + SqlText(txtRtsCode.Text.Trim()) + "','" + SqlText(txtXTrade.Text.Trim()) + "','" + SqlText(txtAarnaCode.Text.Trim()) + "','" + SqlText(txtBerkCode.Text.Trim()) + "','" + SqlText(txtPhillipCode.Text.Trim()) + "','" + SqlText(txtDGCXCode.Text.Trim()) + "','" + SqlText(txtOrientCode.Text.Trim()) + "','" + SqlText(txtBPICode.Text.Trim()) + "','" + SqlText(txtEDFCode.Text.Trim()) + "','" + SqlText(txtNseFOCode.Text.Trim()) + "','" + SqlText(txtNseCDCode.Text.Trim()) + "','" + SqlText(txtMCXCode.Text.Trim()) + "','" + SqlText(txtKGICode.Text.Trim()) + "'");
                    }
                }

            }
            else
            {
                // Same duplicate test as in the broker branch, because the broker does not take
                // part in it.
                dataset = oDBEngine.PopulateData("AssetMap_ProductID , AssetMap_Exchange,AssetMap_Segment,AssetMap_Code", "Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "' AND AssetMap_Exchange='" + SqlText(excg) + "'AND AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "' AND AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "'");
                if (dataset.Tables["TableName"].Rows.Count > 0)
                {
                    success = 0;
                }
                else
                {
                    if ((HttpContext.Current.Session["ExchangeSegmentID"].ToString() != "47"))
                    {
                        // Writes an empty string as the broker; all other values match the broker
                        // branch.
                        success = oDBEngine.InsurtFieldValue("Config_AssetMap", "AssetMap_ProductID,AssetMap_Segment,AssetMap_Broker,AssetMap_Exchange,AssetMap_Code,AssetMap_QuoteCurrency,AssetMap_TradingLot,AssetMap_TradingLotUOM,AssetMap_PriceLot,AssetMap_PriceLotUOM,AssetMap_CreateUser,AssetMap_CreateDateTime,AssetMap_RTSCode,AssetMap_XCode", "'" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "','" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "','','" + SqlText(excg) + "','" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "','" + SqlText(curr) + "','" + SqlText(txttrdlot.Text) + "','" + drpdownuom.SelectedItem.Value + "','" + SqlText(txtqlot.Text) + "','" + dropdownuomqot.SelectedItem.Value + "','" + Session["userid"].ToString() + "','" + oDBEngine.GetDate().ToString() + "','" + SqlText(txtRtsCode.Text.Trim()) + "','" + SqlText(txtXTrade.Text.Trim()) + "'");
                    }
                    else
                    {
                        success = oDBEngine.InsurtFieldValue("Config_AssetMap", "AssetMap_ProductID,AssetMap_Segment,AssetMap_Broker,AssetMap_Exchange,AssetMap_Code,AssetMap_QuoteCurrency,AssetMap_TradingLot,AssetMap_TradingLotUOM,AssetMap_PriceLot,AssetMap_PriceLotUOM,AssetMap_CreateUser,AssetMap_CreateDateTime,AssetMap_RTSCode,AssetMap_XCode,AssetMap_AarnaCode,AssetMap_BerkCode,AssetMap_PhillipCode,AssetMap_DGCXCode,AssetMap_OrientCode,AssetMap_BPICode,AssetMap_EDFCode,AssetMap_NseFOCode,AssetMap_NseCDCode,AssetMap_MCXCode,AssetMap_KGICode", "'" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "','" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "','','" + SqlText(excg) + "','" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "','" + SqlText(curr) + "','" + SqlText(txttrdlot.Text) + "','" + drpdownuom.SelectedItem.Value + "','" + SqlText(txtqlot.Text) + "','" + dropdownuomqot.SelectedItem.Value + "','" + Session["userid"].ToString() + "','" + oDBEngine.GetDate().ToString() + "','" + SqlText(txtRtsCode.Text.Trim()) + "','" + SqlText(txtXTrade.Text.Trim()) + "','" + SqlText(txtAarnaCode.Text.Trim()) + "','" + SqlText(txtBerkCode.Text.Trim()) + "','" + SqlText(txtPhillipCode.Text.Trim()) + "','" + SqlText(txtDGCXCode.Text.Trim()) + "','" + SqlText(txtOrientCode.Text.Trim()) + "','" + SqlText(txtBPICode.Text.Trim()) + "','" + SqlText(txtEDFCode.Text.Trim()) + "','" + SqlText(txtNseFOCode.Text.Trim()) + "','" + SqlText(txtNseCDCode.Text.Trim()) + "','" + SqlText(txtMCXCode.Text.Trim()) + "','" + SqlText(txtKGICode.Text.Trim()) + "'");

                    }
                }
            }

            // The id is placed in a single-quoted JavaScript argument, so it is passed through
            // JsText. In Add mode the value sent is the literal "Add".
            string record = JsText(id);
            string strclose = "";
            // Asks the opener window to refresh its grid and then closes this window. It is
            // registered whatever the save outcome.
            strclose = "<script language='javascript'>window.opener.PopulateGrid('" + record + "');window.close();</script>";
            ClientScript.RegisterStartupScript(this.GetType(), "JScript", strclose);

            string strPageAccessScript = "";

            // Any result not above zero, whether from the duplicate check or from the insert
            // itself, takes the "already exist" branch.
            if (success > 0)
            {
                strPageAccessScript = "alert('Successfully Saved'); parent.editwin.close();";
                // Passing true makes ScriptManager wrap the code in script tags. It is keyed by
                // this page's UniqueID.
                ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, strPageAccessScript, true);
            }
            else
            {
                strPageAccessScript = "alert('This Combination Already Exist. !'); parent.editwin.close();";
                ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, strPageAccessScript, true);
            }
        }
        else
        {
            // Edit mode updates the row whose AssetMap_ID equals id. The segment column is
            // overwritten with the current session segment.
            int success = 0;

            success = 0;

            // Three cases: a broker typed with a '~'-joined hidden value uses its fifth piece, a
            // broker typed with a plain hidden value uses it whole, and no broker text clears the
            // broker to "".
            if (txtbroker.Text.Length > 0)
            {
                // A '~' means a pick from the autocomplete list. A broker left as loaded by
                // filldata is a plain id and takes the else branch.
                if (txtbroker_hidden.Text.Contains("~"))
                {
                    // Adds AssetMap_ID != id, so the row being edited never counts as its own
                    // duplicate. Saving without changing the four key fields therefore succeeds.
                    dataset = oDBEngine.PopulateData("AssetMap_ProductID , AssetMap_Exchange, AssetMap_Segment,AssetMap_Code", "Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "' AND AssetMap_Exchange='" + SqlText(excg) + "'AND AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "' AND AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "' AND AssetMap_ID !='" + SqlText(id) + "'");
                    if (dataset.Tables["TableName"].Rows.Count > 0)
                    {
                        success = 0;
                    }
                    else
                    {
                        if ((HttpContext.Current.Session["ExchangeSegmentID"].ToString() != "47"))
                        {
                            // Only the modify user and time are set, so the create fields keep
                            // their original values. A '~'-joined broker value with fewer than
                            // five pieces throws here, as in the insert.
                            success = oDBEngine.SetFieldValue("Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "',AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "',AssetMap_Broker='" + SqlText(txtbroker_hidden.Text.Split('~').GetValue(4)) + "',AssetMap_Exchange='" + SqlText(excg) + "',AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "',AssetMap_QuoteCurrency='" + SqlText(curr) + "',AssetMap_TradingLot='" + SqlText(txttrdlot.Text) + "',AssetMap_TradingLotUOM='" + drpdownuom.SelectedItem.Value + "',AssetMap_PriceLot='" + SqlText(txtqlot.Text) + "',AssetMap_PriceLotUOM='" + dropdownuomqot.SelectedItem.Value + "',AssetMap_ModifyUser='" + Session["userid"].ToString() + "',AssetMap_ModifyDateTime='" + oDBEngine.GetDate().ToString() + "',AssetMap_RTSCode='" + SqlText(txtRtsCode.Text.Trim()) + "',AssetMap_XCode='" + SqlText(txtXTrade.Text.Trim()) + "'", "AssetMap_ID='" + SqlText(id) + "'");
                        }
                        else
                        {
                            // Same update plus the eleven extra codes, which are written only
                            // while the session segment is "47".
                            success = oDBEngine.SetFieldValue("Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "',AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "',AssetMap_Broker='" + SqlText(txtbroker_hidden.Text.Split('~').GetValue(4)) + "',AssetMap_Exchange='" + SqlText(excg) + "',AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "',AssetMap_QuoteCurrency='" + SqlText(curr) + "',AssetMap_TradingLot='" + SqlText(txttrdlot.Text) + "',AssetMap_TradingLotUOM='" + drpdownuom.SelectedItem.Value + "',AssetMap_PriceLot='" + SqlText(txtqlot.Text) + "',AssetMap_PriceLotUOM='" + dropdownuomqot.SelectedItem.Value + "',AssetMap_ModifyUser='" + Session["userid"].ToString() + "',AssetMap_ModifyDateTime='" + oDBEngine.GetDate().ToString() + "',AssetMap_RTSCode='" + SqlText(txtRtsCode.Text.Trim()) + "',AssetMap_XCode='" + SqlText(txtXTrade.Text.Trim()) + "',AssetMap_AarnaCode='" + SqlText(txtAarnaCode.Text.Trim()) + "',AssetMap_BerkCode='" + SqlText(txtBerkCode.Text.Trim()) + "',AssetMap_PhillipCode='" + SqlText(txtPhillipCode.Text.Trim()) + "',AssetMap_DGCXCode='" + SqlText(txtDGCXCode.Text.Trim()) + "',AssetMap_OrientCode='" + SqlText(txtOrientCode.Text.Trim()) + "',AssetMap_BPICode='" + SqlText(txtBPICode.Text.Trim()) + "',AssetMap_EDFCode='" + SqlText(txtEDFCode.Text.Trim()) + "',AssetMap_NseFOCode='" + SqlText(txtNseFOCode.Text.Trim()) + "',AssetMap_NseCDCode='" + SqlText(txtNseCDCode.Text.Trim()) + "',AssetMap_MCXCode='" + SqlText(txtMCXCode.Text.Trim()) + "',AssetMap_KGICode='" + SqlText(txtKGICode.Text.Trim()) + "'", "AssetMap_ID='" + SqlText(id) + "'");

                        }


                    }
                }
                else
                {
                    // Same self-excluding duplicate check as above.
                    dataset = oDBEngine.PopulateData("AssetMap_ProductID , AssetMap_Exchange,AssetMap_Segment,AssetMap_Code", "Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "' AND AssetMap_Exchange='" + SqlText(excg) + "'AND AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "' AND AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "' AND AssetMap_ID !='" + SqlText(id) + "'");
                    if (dataset.Tables["TableName"].Rows.Count > 0)
                    {
                        success = 0;
                    }
                    else
                    {
                        if ((HttpContext.Current.Session["ExchangeSegmentID"].ToString() != "47"))
                        {
                            // The hidden broker value is stored whole, because it holds no '~' to
                            // split.
                            success = oDBEngine.SetFieldValue("Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "',AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "',AssetMap_Broker='" + SqlText(txtbroker_hidden.Text) + "',AssetMap_Exchange='" + SqlText(excg) + "',AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "',AssetMap_QuoteCurrency='" + SqlText(curr) + "',AssetMap_TradingLot='" + SqlText(txttrdlot.Text) + "',AssetMap_TradingLotUOM='" + drpdownuom.SelectedItem.Value + "',AssetMap_PriceLot='" + SqlText(txtqlot.Text) + "',AssetMap_PriceLotUOM='" + dropdownuomqot.SelectedItem.Value + "',AssetMap_ModifyUser='" + Session["userid"].ToString() + "',AssetMap_ModifyDateTime='" + oDBEngine.GetDate().ToString() + "',AssetMap_RTSCode='" + SqlText(txtRtsCode.Text.Trim()) + "',AssetMap_XCode='" + SqlText(txtXTrade.Text.Trim()) + "'", "AssetMap_ID='" + SqlText(id) + "'");
                        }
                        else
                        {
                            // Whole hidden broker value, plus the eleven extra codes.
                            success = oDBEngine.SetFieldValue("Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "',AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "',AssetMap_Broker='" + SqlText(txtbroker_hidden.Text) + "',AssetMap_Exchange='" + SqlText(excg) + "',AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "',AssetMap_QuoteCurrency='" + SqlText(curr) + "',AssetMap_TradingLot='" + SqlText(txttrdlot.Text) + "',AssetMap_TradingLotUOM='" + drpdownuom.SelectedItem.Value + "',AssetMap_PriceLot='" + SqlText(txtqlot.Text) + "',AssetMap_PriceLotUOM='" + dropdownuomqot.SelectedItem.Value + "',AssetMap_ModifyUser='" + Session["userid"].ToString() + "',AssetMap_ModifyDateTime='" + oDBEngine.GetDate().ToString() + "',AssetMap_RTSCode='" + SqlText(txtRtsCode.Text.Trim()) + "',AssetMap_XCode='" + SqlText(txtXTrade.Text.Trim()) + "',AssetMap_AarnaCode='" + SqlText(txtAarnaCode.Text.Trim()) + "',AssetMap_BerkCode='" + SqlText(txtBerkCode.Text.Trim()) + "',AssetMap_PhillipCode='" + SqlText(txtPhillipCode.Text.Trim()) + "',AssetMap_DGCXCode='" + SqlText(txtDGCXCode.Text.Trim()) + "',AssetMap_OrientCode='" + SqlText(txtOrientCode.Text.Trim()) + "',AssetMap_BPICode='" + SqlText(txtBPICode.Text.Trim()) + "',AssetMap_EDFCode='" + SqlText(txtEDFCode.Text.Trim()) + "',AssetMap_NseFOCode='" + SqlText(txtNseFOCode.Text.Trim()) + "',AssetMap_NseCDCode='" + SqlText(txtNseCDCode.Text.Trim()) + "',AssetMap_MCXCode='" + SqlText(txtMCXCode.Text.Trim()) + "',AssetMap_KGICode='" + SqlText(txtKGICode.Text.Trim()) + "'", "AssetMap_ID='" + SqlText(id) + "'");

                        }
                    }
                }
            }
            else
            {
                // With no broker text, the check stays the same, because the broker is not one of
                // its fields.
                dataset = oDBEngine.PopulateData("AssetMap_ProductID , AssetMap_Exchange,AssetMap_Segment,AssetMap_Code", "Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "' AND AssetMap_Exchange='" + SqlText(excg) + "'AND AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "' AND AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "' AND AssetMap_ID!='" + SqlText(id) + "'");
                if (dataset.Tables["TableName"].Rows.Count > 0)
                {
                    success = 0;
                }
                else
                {
                    if ((HttpContext.Current.Session["ExchangeSegmentID"].ToString() != "47"))
                    {
                        // Clears the broker to "" for this row while rewriting every other field
                        // from the form.
                        success = oDBEngine.SetFieldValue("Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "',AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "',AssetMap_Broker='',AssetMap_Exchange='" + SqlText(excg) + "',AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "',AssetMap_QuoteCurrency='" + SqlText(curr) + "',AssetMap_TradingLot='" + SqlText(txttrdlot.Text) + "',AssetMap_TradingLotUOM='" + drpdownuom.SelectedItem.Value + "',AssetMap_PriceLot='" + SqlText(txtqlot.Text) + "',AssetMap_PriceLotUOM='" + dropdownuomqot.SelectedItem.Value + "',AssetMap_ModifyUser='" + Session["userid"].ToString() + "',AssetMap_ModifyDateTime='" + oDBEngine.GetDate().ToString() + "',AssetMap_RTSCode='" + SqlText(txtRtsCode.Text.Trim()) + "',AssetMap_XCode='" + SqlText(txtXTrade.Text.Trim()) + "'", "AssetMap_ID='" + SqlText(id) + "'");
                    }
                    else
                    {
                        // Clears the broker and also writes the eleven extra codes.
                        success = oDBEngine.SetFieldValue("Config_AssetMap", "AssetMap_ProductID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + "',AssetMap_Segment='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "',AssetMap_Broker='',AssetMap_Exchange='" + SqlText(excg) + "',AssetMap_Code='" + SqlText(txtastcode.Text.ToString().Trim().ToUpper()) + "',AssetMap_QuoteCurrency='" + SqlText(curr) + "',AssetMap_TradingLot='" + SqlText(txttrdlot.Text) + "',AssetMap_TradingLotUOM='" + drpdownuom.SelectedItem.Value + "',AssetMap_PriceLot='" + SqlText(txtqlot.Text) + "',AssetMap_PriceLotUOM='" + dropdownuomqot.SelectedItem.Value + "',AssetMap_ModifyUser='" + Session["userid"].ToString() + "',AssetMap_ModifyDateTime='" + oDBEngine.GetDate().ToString() + "',AssetMap_RTSCode='" + SqlText(txtRtsCode.Text.Trim()) + "',AssetMap_XCode='" + SqlText(txtXTrade.Text.Trim()) + "',AssetMap_AarnaCode='" + SqlText(txtAarnaCode.Text.Trim()) + "',AssetMap_BerkCode='" + SqlText(txtBerkCode.Text.Trim()) + "',AssetMap_PhillipCode='" + SqlText(txtPhillipCode.Text.Trim()) + "',AssetMap_DGCXCode='" + SqlText(txtDGCXCode.Text.Trim()) + "',AssetMap_OrientCode='" + SqlText(txtOrientCode.Text.Trim()) + "',AssetMap_BPICode='" + SqlText(txtBPICode.Text.Trim()) + "',AssetMap_EDFCode='" + SqlText(txtEDFCode.Text.Trim()) + "',AssetMap_NseFOCode='" + SqlText(txtNseFOCode.Text.Trim()) + "',AssetMap_NseCDCode='" + SqlText(txtNseCDCode.Text.Trim()) + "',AssetMap_MCXCode='" + SqlText(txtMCXCode.Text.Trim()) + "',AssetMap_KGICode='" + SqlText(txtKGICode.Text.Trim()) + "'", "AssetMap_ID='" + SqlText(id) + "'");

                    }
                }
            }

            // In edit mode the value sent to PopulateGrid is the AssetMap_ID being edited.
            string record = JsText(id);
            string strclose = "";
            strclose = "<script language='javascript'>window.opener.PopulateGrid('" + record + "');window.close();</script>";
            ClientScript.RegisterStartupScript(this.GetType(), "JScript", strclose);
            string strPageAccessScript = "";
            // As in Add mode, a zero from the update, for example when no row matched the id, also
            // shows the "already exist" message.
            if (success > 0)
            {
                strPageAccessScript = "alert('Successfully Saved'); parent.editwin.close();";
                ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, strPageAccessScript, true);
            }
            else
            {
                strPageAccessScript = "alert('This Combination Already Exist. !'); parent.editwin.close();";
                ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, strPageAccessScript, true);
            }
        }


    }
    protected void btnNo_Click(object sender, EventArgs e)
    {




        // Closes the parent's edit window without saving or refreshing the grid.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript4", "<script>parent.editwin.close();</script>");

    }
}
