/*
 * Adds or edits one exchange-rate row in Trans_FXRate for exchange code 6, inside a popup opened
 * by another page. Page_Load reads the mode (id) and date (dt) from the query string on every
 * request. On the first load in edit mode it also reads fcur, tcur and rt and calls filldata to
 * fill the controls from the matching row. btnSave_Click validates the form, then either inserts a
 * new row after a duplicate check or calls the FetchUpDel_FXRate procedure. It confirms either
 * write with a follow-up count and reports the result through a client alert.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Configuration;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;

public partial class management_FXRateEntryRootPopup : System.Web.UI.Page
{
    #region "Global Declaration"
    /// <summary>
    /// Built from the DBConnectionDefault setting and used for every count, insert, lookup and
    /// server date in this page.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    GenericMethod Gm = new GenericMethod();
    /// <summary>
    /// "Add" selects insert mode and any other value selects edit mode; the value is also passed
    /// back to the opener's PopulateGrid.
    /// </summary>
    string id;
    /// <summary>
    /// Parsed with Convert.ToDateTime in the current culture, so the query value must be readable
    /// in that culture.
    /// </summary>
    string dt;
    /// <summary>
    /// fcur, tcur and rt are only assigned on the first edit-mode load and are read only by
    /// filldata.
    /// </summary>
    string fcur;
    string tcur;
    string rt;
    #endregion

    #region "Declaration"

    #endregion

    #region "Page_Load"
    protected void Page_PreInit(object sender, EventArgs e)
    {
        
        String[] para = new string[] { "null" };
        // Passes a single-element array holding the text "null" to PageInitializer for the
        // BeforPageInt stage.
        Gm.PageInitializer(GenericMethod.WhichCall.BeforPageInt, para);
    }

    protected void Page_Load(object sender, EventArgs e)
    {


        // A missing session only queues the SignOff script; the rest of the page still runs.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {            
             Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
      
        // ToString on a missing key throws NullReferenceException, so id and dt must be in the
        // query string on every request, postbacks included.
        id = Request.QueryString["id"].ToString();
        dt= Request.QueryString["dt"].ToString();
        if(!IsPostBack)
        {
            // The two tests on id are mutually exclusive, so together they act as an if/else.
            if(id !="Add")
            {
                fcur = Request.QueryString["fcur"].ToString();
                tcur = Request.QueryString["tcur"].ToString();
                rt = Request.QueryString["rt"].ToString();
                filldata();
            }
            if (id == "Add")
            {
                // In add mode only the date picker is preset from dt; the currency and rate boxes
                // start empty.
                DtAddRateDate.Value = Convert.ToDateTime(dt);
            }
        }
        // The keyup handlers are reattached on every request; btnSave_Click expects the matching
        // hidden box to hold the currency id, optionally followed by '~' and more text.
        txtFromCurrency.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetCurrencyDetail() + "')");
        txtToCurrency.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" + Gm.GetCurrencyDetail() + "')");
    }
    #endregion

    #region "Button Events"
    protected void btnSave_Click(object sender, EventArgs e)
    {
        string fromcurrency="";
        string tocurrency="";
        string Exchange = "";
        // Takes the part before the first '~', so "12~US Dollar" gives "12", and a bare "12" is
        // used unchanged.
        if (txtFromCurrency_hidden.Text.Contains("~"))
        {
            fromcurrency = txtFromCurrency_hidden.Text.Split('~')[0];
        }
        else
        {
            fromcurrency = txtFromCurrency_hidden.Text;
        }

        if (txtToCurrency_hidden.Text.Contains("~"))
        {
            tocurrency = txtToCurrency_hidden.Text.Split('~')[0];
        }
        else
        {
            tocurrency = txtToCurrency_hidden.Text;
        }


        // validation for Currency
        if (txtFromCurrency.Text.Length == 0) {
            // The checks run in a fixed order: from, to, date, rate, same pair, numeric ids,
            // numeric rate. Each failure queues an alert under the shared key "fxratealert",
            // focuses the control and returns before any database work.
            Page.ClientScript.RegisterStartupScript(GetType(), "fxratealert", "alert('Please Select From Currency.');", true);
            txtFromCurrency.Focus();
            return;
        }

        if (txtToCurrency.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "fxratealert", "alert('Please Select To Currency.');", true);
            txtToCurrency.Focus();
            return;
        }

        // The date counts as missing if its text is empty, its value is empty, or its text equals
        // the literal default text the picker shows when no date is set.
        if (DtAddRateDate.Text.Length == 0 || DtAddRateDate.Value == "" || DtAddRateDate.Text == "1/1/1900 12:00:00 AM")
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "fxratealert", "alert('Please Select Rate Date.');", true);
            DtAddRateDate.Focus();
            return;
        }

        if (txtFXRate.Text.Length == 0)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "fxratealert", "alert('Please Insert FX Rate.');", true);
            txtFXRate.Focus();
            return;
        }
        // Compares the extracted ids rather than the display text, so two entries with the same id
        // are rejected even if their labels differ.
        if (fromcurrency.ToString() == tocurrency.ToString())
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "fxratealert", "alert('From Currency and To Currency can not be same.');", true);
            txtFromCurrency.Focus();
            return;
        }

        int fromCurrencyId, toCurrencyId;
        // Both ids must be whole numbers before they are concatenated, unquoted, into the SQL
        // below.
        if (!int.TryParse(fromcurrency, out fromCurrencyId) || !int.TryParse(tocurrency, out toCurrencyId))
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "fxratealert", "alert('Please Select Valid Currency.');", true);
            txtFromCurrency.Focus();
            return;
        }

        decimal fxRateValue;
        // Accepts digits with an optional decimal point and surrounding spaces in invariant
        // culture. "82.45" passes, while "-1", "1,234.5" and "82,45" are rejected.
        if (!decimal.TryParse(txtFXRate.Text, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out fxRateValue))
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "fxratealert", "alert('Please Insert Valid FX Rate.');", true);
            txtFXRate.Focus();
            return;
        }

        if (id == "Add")
        {
            string val = id;
            Exchange = "6";
            string strS;
            strS = "";
            strS = "<script language='javascript'>window.opener.PopulateGrid('" + val + "');window.close();</script>";

            // Queued before the database work, so PopulateGrid on the opener and window.close are
            // emitted whatever the outcome below.
            ClientScript.RegisterStartupScript(GetType(), "JScript", strS);
            string msg = "";

            // Matches the same date and exchange in either direction. For from=12 and to=5 it
            // counts rows 12→5 and 5→12, and also 12→12 and 5→5.
            int cnt = oDBEngine.getCount("Trans_FXRate", "FXRate_Date='" + Convert.ToDateTime(DtAddRateDate.Value) + "' and FXRate_Exchange='" + Exchange + "' and (FXRate_FromCurrency=" + fromcurrency + " OR FXRate_FromCurrency=" + tocurrency + ") and (FXRate_ToCurrency=" + tocurrency + " OR FXRate_ToCurrency=" + fromcurrency + ")");

            if (cnt > 0)
            {
                msg = "alert('Unable To Save Record. Record Already Exist!!!'); parent.editwin.close();";
                // Every result message uses the page UniqueID as its script key, so only one
                // message is registered per request.
                ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, msg, true);
                return;
            }

            // Throws if the session has expired, because the earlier null test only queues
            // SignOff.
            string createuser = System.Web.HttpContext.Current.Session["userid"].ToString();
            // The creation timestamp comes from the database server's date, not the web server's
            // clock.
            string date = oDBEngine.GetDate().ToString();
            // A new row gets zero for the modify and delete users and fixed default date strings
            // for their timestamps.
            string modifyuser = "0";
            string modifydate = "1900-01-01";
            string deleteuser = "0";
            string deletedate = "1900-01-01";
            Exchange = "6";
            //Insert Into Trans_FXRate
            string fields = "FXRate_Date,FXRate_FromCurrency,FXRate_ToCurrency,FXRate_EntryType,FXRate_SourceFile,FXRate_Status,FXRate_CreateUser,FXRate_CreateDateTime,FXRate_ModifyUser,FXRate_ModifyDateTime,FXRate_DeleteUser,FXRate_DeleteDateTime,FXRate_Rate,FXRate_Exchange";
            // The value order matches fields: date, from and to ids, entry type 'M', empty source
            // file and status, the creator and time, the modify and delete columns, the rate as
            // quoted text, and exchange 6.
            string vals = "'" + Convert.ToDateTime(DtAddRateDate.Value) + "'," + fromcurrency + "," + tocurrency + ",'M','','',"
                        + createuser + ",'" + date + "'," + modifyuser + ",'" + modifydate + "'," + deleteuser + ",'" + deletedate + "','"
                        + txtFXRate.Text+"','"+Exchange+"'";

            oDBEngine.InsurtFieldValue("Trans_FXRate", fields, vals);

            int cnt1 = 0;
            // Repeats the pre-insert query. That query returned zero, so any nonzero count here
            // means the insert produced a row.
            cnt1 =  oDBEngine.getCount("Trans_FXRate", "FXRate_Date='" + Convert.ToDateTime(DtAddRateDate.Value) + "' and FXRate_Exchange='" + Exchange + "' and (FXRate_FromCurrency=" + fromcurrency + " OR FXRate_FromCurrency=" + tocurrency + ") and (FXRate_ToCurrency=" + tocurrency + " OR FXRate_ToCurrency=" + fromcurrency + ")");
            if (cnt1 > 0)
            {
                    msg = "alert('Record Saved Successfully!!'); parent.editwin.close();";
            }

            else
            {
                    msg = "alert('Unable To Saved Record.Please Try Again!!!'); parent.editwin.close();";
            }
          
            ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, msg, true);
        }
        else
        {
            string val = id;     
            string strS;
            strS = "";
            // Unlike add mode, the id echoed back to the opener is JavaScript-string-encoded.
            strS = "<script language='javascript'>window.opener.PopulateGrid('" + HttpUtility.JavaScriptStringEncode(val) + "');window.close();</script>";
            
            ClientScript.RegisterStartupScript(GetType(), "JScript", strS);
            string msg = "";

            // Edit mode needs an existing row in exactly this direction for this date. Changing
            // the currencies on the form to a pair with no row gives the "does not exist" alert.
            int cnt = oDBEngine.getCount("Trans_FXRate", "FXRate_Exchange='6' and FXRate_Date='" + Convert.ToDateTime(DtAddRateDate.Value) +
                                         "' and FXRate_FromCurrency=" + fromcurrency + " and FXRate_ToCurrency=" + tocurrency);
            if (cnt == 0)
            {
                msg = "alert('This Combination does not Exist. !'); parent.editwin.close();";
                ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, msg, true);
                return;
            }

            // Three parallel 20-slot arrays in which index i holds the name, type code and value
            // of one FetchUpDel_FXRate parameter. They must stay aligned and the same length.
            string [] strQueryName = new string[20];
            string[] strQueryValue = new string[20];
            string[] strQueryType = new string[20];
            strQueryName[0] = "QueryType";
            strQueryName[1] = "Search_DateEntryType";
            strQueryName[2] = "Search_EntryDate";
            strQueryName[3] = "Search_FromDate";
            strQueryName[4] = "Search_ToDate";
            strQueryName[5] = "Search_CurrencyType";
            strQueryName[6] = "Search_FromCurrency";
            strQueryName[7] = "Search_ToCurrency"; 
            strQueryName[8] = "Update_RateDate";
            strQueryName[9] = "Update_FromCurrency";
            strQueryName[10] = "Update_ToCurrency";
            strQueryName[11] = "Update_ModifyUser";
            strQueryName[12] = "Update_ModifyDateTime";
            strQueryName[13] = "Update_Rate";
            strQueryName[14] = "Delete_RateDate";
            strQueryName[15] = "Delete_FromCurrency";
            strQueryName[16] = "Delete_ToCurrency";
            strQueryName[17] = "Delete_DeleteUser";
            strQueryName[18] = "Delete_DeleteDateTime";
            strQueryName[19] = "MasterSegment";
          
            // The type codes are passed unchanged to SelectProcedureArr, and their handling lies
            // there.
            strQueryType[0] = "V";
            strQueryType[1] = "V";
            strQueryType[2] = "V";
            strQueryType[3] = "V";
            strQueryType[4] = "V";
            strQueryType[5] = "V";
            strQueryType[6] = "V";
            strQueryType[7] = "V";
            strQueryType[8] = "D";
            strQueryType[9] = "I";
            strQueryType[10] = "I";
            strQueryType[11] = "I";
            strQueryType[12] = "D";
            strQueryType[13] = "DE";
            strQueryType[14] = "D";
            strQueryType[15] = "I";
            strQueryType[16] = "I";
            strQueryType[17] = "I";
            strQueryType[18] = "D";
            strQueryType[19] = "V";

            // QueryType "E" is sent with empty search fields and zero or default-date delete
            // fields; only the Update_ slots and MasterSegment carry real data.
            strQueryValue[0] = "E";
            strQueryValue[1] = "";
            strQueryValue[2] = "1900-01-01";
            strQueryValue[3] = "1900-01-01";
            strQueryValue[4] = "1900-01-01";
            strQueryValue[5] = "";
            strQueryValue[6] = "";
            strQueryValue[7] = "";
            // The date is sent as the current-culture string of the parsed picker value.
            strQueryValue[8] = Convert.ToDateTime(DtAddRateDate.Value).ToString();
            strQueryValue[9] = fromcurrency;
            strQueryValue[10] = tocurrency;
            strQueryValue[11] = HttpContext.Current.Session["userid"].ToString();
            strQueryValue[12] = oDBEngine.GetDate().ToString();
            strQueryValue[13] = txtFXRate.Text;
            strQueryValue[14] = "1900-01-01";
            strQueryValue[15] = "0";
            strQueryValue[16] = "0";
            strQueryValue[17] = "0";
            strQueryValue[18] = "1900-01-01";
            // MasterSegment uses the same code 6 as FXRate_Exchange elsewhere in this page.
            strQueryValue[19] = "6";

            SQLProcedures.SelectProcedureArr("FetchUpDel_FXRate", strQueryName, strQueryType, strQueryValue);

            int cnt1 = 0;
            // Success also requires FXRate_Rate to equal the entered text, which is placed
            // unquoted and so compared as a number. An update that left the old rate gives the
            // failure alert.
            cnt1 =  oDBEngine.getCount("Trans_FXRate"," FXRate_Exchange='6' and FXRate_Date='"+Convert.ToDateTime(DtAddRateDate.Value).ToString()
                + "' and FXRate_FromCurrency=" + fromcurrency + " and FXRate_ToCurrency=" + tocurrency + " and FXRate_Rate=" + txtFXRate.Text);
                    
            if (cnt1 > 0)
            {
                msg = "alert('Record Saved Successfully!!!'); parent.editwin.close();";
            }
            else
            {
                msg = "alert('Unable To Saved Record.Please Try Again!!!'); parent.editwin.close();";
            }
            ScriptManager.RegisterStartupScript(this, typeof(Page), this.UniqueID, msg, true);
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the parent's editwin without saving and without refreshing the opener.
        Page.ClientScript.RegisterStartupScript(GetType(), "JScript4", "<script>parent.editwin.close();</script>");
    }
    #endregion

    #region "Fill Data"
    /// <summary>
    /// Loads the row matching dt, fcur, tcur, rt and exchange 6 into the controls. It reads Rows[0]
    /// without checking, so an empty result throws IndexOutOfRangeException.
    /// </summary>
    private void filldata()
    {

        System.Data.DataTable DTTemp = new System.Data.DataTable();

        String[,] strGetData_Master_Currency;

        DTTemp = oDBEngine.GetDataTable("select * from Trans_FxRate where FXRate_Exchange='6' and FXRate_Date='" + Convert.ToDateTime(dt) + "' and FXRate_FromCurrency='"
                                         + fcur.Replace("'", "''") + "' and FXRate_ToCurrency='" + tcur.Replace("'", "''") + "' and FXRate_Rate='" + rt.Replace("'", "''") + "' ");

        // Requests two columns, giving a two-dimensional array. [0,0] is the label, such as "Euro
        // [EUR]" for name "Euro" and code "EUR", with null parts shown as empty; [0,1] is the id.
        strGetData_Master_Currency = oDBEngine.GetFieldValue("Master_Currency", "isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_id", "Currency_id='" + DTTemp.Rows[0]["FXRate_FromCurrency"].ToString() + "'", 2);
        txtFromCurrency.Text = strGetData_Master_Currency[0, 0].ToString().Trim();
        // The hidden box gets the bare id, so btnSave_Click takes its no-'~' branch unless the
        // user picks again.
        txtFromCurrency_hidden.Text = strGetData_Master_Currency[0, 1].ToString().Trim();

        strGetData_Master_Currency = oDBEngine.GetFieldValue("Master_Currency", "isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']',Currency_id", "Currency_id='" + DTTemp.Rows[0]["FXRate_ToCurrency"].ToString() + "'", 2);
        txtToCurrency.Text = strGetData_Master_Currency[0, 0].ToString().Trim();
        txtToCurrency_hidden.Text = strGetData_Master_Currency[0, 1].ToString().Trim();

        DtAddRateDate.Value = Convert.ToDateTime(DTTemp.Rows[0]["FXRate_Date"]);
        // The date is disabled on the client in edit mode, while both currency boxes stay
        // editable.
        DtAddRateDate.ClientEnabled = false;
        // The rate is shown in the database value's default ToString form.
        txtFXRate.Text = DTTemp.Rows[0]["FXRate_Rate"].ToString();

    }
    #endregion
}
