/*
 * Lets a signed-in user pick a client range, a date and trade filters, then list matching exchange
 * trades in a grid or Excel sheet and submit all or selected trades for a trade change. Each
 * action button first checks the hidden client fields. It then calls procedure(), which runs
 * TradeChangeNSEBSEDISPLAY and keeps the DataSet in ViewState. The first row's status value picks
 * either an alert or the next step: grid binding, Excel export, or building an id table that
 * tradechange() sends as XML to TRADECHANGE. A separate client callback turns list picks into
 * quoted filter lists and FO identifiers. Two summary builders group the checked grid rows by
 * product and flag.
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
using System.Data.SqlClient;
using DevExpress.Web;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxEditors;

/// <summary>
/// Page class that also implements ICallbackEventHandler, so a client CallServer call reaches
/// RaiseCallbackEvent and then GetCallbackResult on the same page instance.
/// </summary>
public class management_changeclienttradesNSE : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.UI.ICallbackEventHandler
{
    protected ScriptManager ScriptManager1;
    protected CheckBox ChkExchange;
    protected ASPxDateEdit dtFor;
    protected TextBox txtClientFrom;
    protected TextBox txtClientTo;
    protected CheckBox chkdisplay;
    protected CheckBox ChkSummary;
    protected RadioButton rdbScripAll;
    protected RadioButton rdbScripSelected;
    protected RadioButton rdbAssets;
    protected RadioButton rdbscrips;
    protected RadioButton rdInstrumentAll;
    protected RadioButton rdInstrumentSelected;
    protected RadioButton rdbunderlyingall;
    protected RadioButton rdbunderlyingselected;
    protected DropDownList cmbinstrutype;
    protected RadioButton rdbAllOrder;
    protected RadioButton rdbOrderSelected;
    protected RadioButton rdbTerminalAll;
    protected RadioButton rdbTerminalSelected;
    protected RadioButton rdbCTCLALL;
    protected RadioButton rdbCTCLSelected;
    protected RadioButton rdbBothACType;
    protected RadioButton rdbCliACType;
    protected RadioButton rdbProACType;
    protected RadioButton rdallAccode;
    protected RadioButton rdSeclectedAccode;
    protected RadioButton rdbtradetypeall;
    protected RadioButton rdbtradetypebuy;
    protected RadioButton rdbtradetypesell;
    protected ASPxTextBox txtfromtime;
    protected ASPxTextBox txttotime;
    protected ASPxTextBox txtmktpriceto;
    protected ASPxTextBox txtmktpricefrom;
    protected RadioButton rdSororder1;
    protected RadioButton rdSororder2;
    protected RadioButton rdSororder3;
    protected Button btngeneratetrade;
    protected Button btnexcelopen;
    protected Button btnShow;
    protected TextBox txtSelectionID;
    protected DropDownList cmbsearchOption;
    protected ListBox lstSlection;
    protected TextBox txtSelectionID_hidden;
    protected TextBox txtClientFrom_hidden;
    protected TextBox txtClientTo_hidden;
    /// <summary>
    /// procedure() reads these hidden fields' Value strings as filter lists when the matching
    /// "Selected" radio button is checked.
    /// </summary>
    protected HiddenField HiddenField_ScripsExchange;
    protected HiddenField HiddenField_OrdernoCriteria;
    protected HiddenField HiddenField_TerminalIdCriteria;
    protected HiddenField HiddenField_CTCLIdCriteria;
    protected HiddenField HiddenField_CliCustomerucc;
    protected HiddenField HiddenField_SelectedFOIdentifier;
    protected HiddenField HiddenField_Product;
    protected HiddenField HiddenField_Instrument;
    protected UpdateProgress UpdateProgress1;
    protected HtmlGenericControl DIVdisplayPERIOD;
    protected Button btnChangeAll;
    protected Button btnChangeSelected;
    protected Button btnCancel;
    protected Button btnShowSumary;
    protected UpdatePanel UpdatePanel2;
    protected GridView grdtradechange;
    protected UpdatePanel UpdatePanel1;
    protected DevExpress.Web.ASPxCallbackPanel.ASPxCallbackPanel CbpComon;
    protected Button btnChangeAll1;
    protected Button btnChangeSelected1;
    protected Button btnCancel1;
    protected UpdatePanel UpdatePanel3;
    protected HtmlForm form1;

    /// <summary>
    /// Built from the DBConnectionDefault app setting, which is the same setting procedure() and
    /// tradechange() use for their own SqlConnection objects.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Reset and refilled by procedure(), then stored in ViewState["dataset"]. Later steps reload
    /// it from ViewState, so a later postback, such as Change All, works on the result of the last
    /// run.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Reused for three different tables: the id table sent to TRADECHANGE, the Excel export rows,
    /// and the checked-row ids.
    /// </summary>
    DataTable dtReport = new DataTable();
    ExcelFile objExcel = new ExcelFile();


    /******** Redirect control if page is not authorized to access :START **************/

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// The access check runs only on the first GET; postbacks skip it. It is given the full request
    /// URL, query string included.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!(IsPostBack))
        {
            string relPath = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(relPath);
        }
    }

    /******** Redirect control if page is not authorized to access :END **************/

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing userid only queues the client SignOff script. The method keeps going, so the
        // Session reads below still run on the first request.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }

        // Registered on every request, postbacks included, so the client Page_Load function runs
        // after each full page render.
        Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");
        if (!Page.IsPostBack)
        {
            // date() runs before the segment lookup, so a CM segment disables a control that
            // already holds its default date.
            date();             
            // GetFieldValue with a final argument of 1 returns a two-dimensional array. Only cell
            // [0,0] is used here, as the segment code.
            string whereCondition = "Exch_InternalID='" + Session["UserSegID"].ToString() + "'";
            string[,] segment = oDBEngine.GetFieldValue("Tbl_Master_CompanyExchange", "Exch_SegmentID", whereCondition,1);

            // For the CM segment the user cannot change the trade date and stays on the value
            // date() set.
            if (segment[0, 0].ToString().Trim() == "CM")
            {
                dtFor.Enabled = false;
            }
            // Typing in the client box calls the client ajax_showOptions lookup with the
            // ShowClientFORMarginStocks source.
            txtClientFrom.Attributes.Add("onkeyup", "ajax_showOptions(this,'ShowClientFORMarginStocks',event,'Clients')");
        }
    


        // Built on every request so the client always has CallServer(arg, context). Its results
        // are passed to the client ReceiveServerData function.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");

        String callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
        
        
    }




    /// <summary>
    /// Sets the date edit format from the converter, then picks the default trade date. For
    /// ExchangeSegmentID 1, 4 or 19 it uses the start of the last settlement; for any other segment
    /// it uses today's server date.
    /// </summary>
    private void date()
    {
        dtFor.EditFormatString = oconverter.GetDateFormat("Date");
        if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4" || System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "19")
        {
            // LastSettNo must be at least 8 characters long: the first 7 are the settlement number
            // and the 8th is the type suffix. For example, "0001234N" gives number "0001234" and
            // suffix "N".
            String[,] Settlementfromdate = oDBEngine.GetFieldValue("Master_Settlements", "Settlements_StartDateTime", "settlements_Number='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and settlements_TypeSuffix='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and Settlements_ExchangeSegmentID='" + System.Web.HttpContext.Current.Session["ExchangeSegmentID"] + "'  and settlements_finyear='" + Session["LastFinYear"].ToString().Trim() + "'", 1);
            // When the first cell is "n", the assignment is skipped and dtFor keeps whatever value
            // it already had.
            if (Settlementfromdate[0, 0] != "n")
            {
                string settfromdate = Settlementfromdate[0, 0].ToString();
                string[] settmentfromdateArray;
                // Only the text before the first comma is parsed as the date, so any extra
                // comma-separated parts of the field value are ignored.
                settmentfromdateArray = settfromdate.Split(',');
                dtFor.Value = Convert.ToDateTime(settmentfromdateArray[0]);
            }
        }
        else
        {
            // Round-tripping through ToShortDateString drops the time of day, leaving midnight of
            // the server date.
            dtFor.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
        }
    }




    /// <summary>
    /// Set by RaiseCallbackEvent and read by GetCallbackResult during the same callback request.
    /// ASP.NET calls RaiseCallbackEvent first. If that method returns early, this field stays null.
    /// </summary>
    string data;
    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }
    /// <summary>
    /// Wraps each comma-separated item in single quotes and doubles any quotes inside it, for use
    /// inside SQL in (...). For example, "A,O'B" becomes "'A','O''B'". Null or empty input gives
    /// NULL, so in (NULL) matches no rows.
    /// </summary>
    private string QuoteList(string list)
    {
        if (string.IsNullOrEmpty(list)) return "NULL";
        string[] items = list.Split(',');
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = "'" + items[i].Replace("'", "''") + "'";
        }
        return string.Join(",", items);
    }
    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal. A null value throws.
    /// </summary>
    private static string SqlLiteralText(string value)
    {
        return value.Replace("'", "''");
    }
    /// <summary>
    /// The argument has the form "kind~item,item,…", where each item is "first;second". The kind
    /// picks how items are parsed and what prefix the reply carries. The reply is assigned inside
    /// the loop, so it is rebuilt after every item, and the last pass, which sees the whole list,
    /// sets data. The FO and Product branches query the database on every pass.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string[] value = eventArgument.Split('~');
        string strScripList = "";
        string strScripFoIDentifierList = "";        
        // For cmdboChange, no reply is built, so GetCallbackResult returns the unset field.
        if (value[0] == "cmdboChange") return;
        foreach (string retval in value[1].Split(','))
        {
            // Scrip-type kinds, meaning ScripsExchange, Product or any other kind not listed, keep
            // the first part of each item unquoted. For "X;F1,Y;F2", strScripList becomes "X,Y",
            // which is why QuoteList is applied to it later.
            if (value[0] != "OrdernoCriteria" && value[0] != "TerminalIdCriteria" && value[0] != "CTCLIdCriteria" && value[0] != "CliCustomerucc")
            {
                string[] scripNameFoIdentifierPair = retval.Split(';');
                if (strScripList == "")
                {
                    strScripList = scripNameFoIdentifierPair[0];
                    strScripFoIDentifierList = scripNameFoIdentifierPair[0] + ";" + scripNameFoIdentifierPair[1];
                }
                else
                {
                    strScripList = strScripList + "," + scripNameFoIdentifierPair[0];
                    strScripFoIDentifierList = strScripFoIDentifierList + "," + scripNameFoIdentifierPair[0] + ";" + scripNameFoIdentifierPair[1];
                }
            }
            else if (value[0] != "TerminalIdCriteria")
            {
                string[] nameCodePairArray = retval.Split(';');
                string[] codeArray = nameCodePairArray[0].Split('-');
                if (strScripList == "")
                {
                    strScripList = "'" + codeArray[0] + "'";
                    strScripFoIDentifierList = "'" + codeArray[0] + "';" + nameCodePairArray[1];
                }
                else
                {
                    strScripList = strScripList + ",'" + codeArray[0] + "'";
                    strScripFoIDentifierList = strScripFoIDentifierList + ",'" + codeArray[0] + "';" + nameCodePairArray[1];
                }

            }
            else
            {
                string[] nameCodePairArray = retval.Split(';');
                if (strScripList == "")
                {
                    strScripList = "'" + nameCodePairArray[0] + "'";
                    strScripFoIDentifierList = "'" + nameCodePairArray[0] + "';" + nameCodePairArray[1];
                }
                else
                {
                    strScripList = strScripList + ",'" + nameCodePairArray[0] + "'";
                    strScripFoIDentifierList = strScripFoIDentifierList + ",'" + nameCodePairArray[0] + "';" + nameCodePairArray[1];
                }

            }

            // Under an FO segment, the reply also carries the distinct FO identifiers of the
            // chosen series, for example "ScripsExchangeFO~X,Y~F1,F2". If no rows come back, the
            // third part is empty.
            if (value[0] == "ScripsExchange")
            {
                if (Convert.ToString(Session["Segmentname"]).Contains("FO"))
                {
                    string strScripFOIdentifierList = null;
                    DataTable myScriptsProductsTable = oDBEngine.GetDataTable("select distinct equity_FOIdentifier from Master_Equity where Equity_SeriesID in(" + QuoteList(strScripList) + ")");
                    if (myScriptsProductsTable.Rows.Count > 0)
                    {
                        foreach (DataRow drw in myScriptsProductsTable.Rows)
                        {
                            if (strScripFOIdentifierList == null)
                            {
                                strScripFOIdentifierList = drw[0].ToString().Trim();
                            }
                            else
                            {
                                strScripFOIdentifierList = strScripFOIdentifierList + "," + drw[0].ToString().Trim();
                            }
                        }
                    }
                    data = "ScripsExchangeFO~" + strScripList + "~" + strScripFOIdentifierList;
                }
                else
                {
                    data = "ScripsExchange~" + strScripList;
                }
            }
            else if (value[0] == "OrdernoCriteria")
            {
                data = "OrdernoCriteria~" + strScripList;
            }
            else if (value[0] == "TerminalIdCriteria")
            {
                data = "TerminalIdCriteria~" + strScripList;
            }
            else if (value[0] == "CTCLIdCriteria")
            {
                data = "CTCLIdCriteria~" + strScripList;
            }
            else if (value[0] == "CliCustomerucc")
            {
                data = "CliCustomerucc~" + strScripList;
            }
            else if (value[0] == "Product")
            {
                string strScripList2 = null;
                DataTable myProductsScriptsTable = oDBEngine.GetDataTable(@"Master_Equity Where Equity_ProductId in (
                Select Products_ID from Master_Products where (Products_ID in (" + QuoteList(strScripList) + ") or Products_DerivedFromID in (" + QuoteList(strScripList) + @")))
                and Equity_ExchSegmentID in (1,2,4,5)", "Equity_SeriesID");
                if (myProductsScriptsTable.Rows.Count > 0)
                {
                    foreach (DataRow drw in myProductsScriptsTable.Rows)
                    {
                        if(strScripList2==null)
                        {
                            strScripList2 = drw[0].ToString();
                        }
                        else
                        {
                            strScripList2 = strScripList2 + "," + drw[0].ToString();
                        }
                    }
                }
                string strScripFOIdentifierList = null;
                DataTable myScriptsProductsTable = oDBEngine.GetDataTable("select distinct equity_FOIdentifier from Master_Equity where Equity_SeriesID in(" + QuoteList(strScripList2) + ")");
                if (myScriptsProductsTable.Rows.Count > 0)
                {
                    foreach (DataRow drw in myScriptsProductsTable.Rows)
                    {
                        if(drw[0].ToString().Trim() != string.Empty)
                        {
                            if (strScripFOIdentifierList == null)
                            {
                                strScripFOIdentifierList = drw[0].ToString().Trim();
                            }
                            else
                            {
                                strScripFOIdentifierList = strScripFOIdentifierList + "," + drw[0].ToString().Trim();
                            }
                        }
                    }
                }
                data = "Product~" + strScripList2 + "~" + strScripFOIdentifierList;
            }
        }
    }
    /// <summary>
    /// Builds the filter parameters for TradeChangeNSEBSEDISPLAY from the form, runs it, and stores
    /// the filled DataSet in ViewState["dataset"]. Every action button calls this first. The time
    /// and price filters are passed as SQL text fragments, not as typed values.
    /// </summary>
    private void procedure()
    {

        // Style 108 of CONVERT compares times as hh:mi:ss text, so the boxes must use that format,
        // for example 09:00:00 to 15:30:00. Trades with no entry time always pass this condition.
        String time = "(CONVERT(VARCHAR(8), EXCHANGETRADES_TRADEENTRYTIME, 108) BETWEEN '" + SqlLiteralText(txtfromtime.Value.ToString().Trim()) + "' AND '" + SqlLiteralText(txttotime.Value.ToString().Trim()) + "' OR EXCHANGETRADES_TRADEENTRYTIME IS NULL)";
        // The price bounds go in as quoted text. Both ASPxTextBox values must be non-null, or
        // ToString throws before any database work.
        String Mktprice = "  ExchangeTrades_UnitPrice BETWEEN '" + SqlLiteralText(txtmktpricefrom.Value.ToString().Trim()) + "' AND '" + SqlLiteralText(txtmktpriceto.Value.ToString().Trim()) + "'";


        // The using block disposes the connection even when Fill throws. Fill opens and closes the
        // connection itself.
        using (SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd;
            cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandText = "TradeChangeNSEBSEDISPLAY";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@date", dtFor.Value);
            cmd.Parameters.AddWithValue("@ClientsID", txtClientFrom_hidden.Text.ToString());
            // usersegid must hold an integer string, or Convert.ToInt32 throws before the query
            // runs.
            cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());

            string strSelectedFOIdentifiers = "";

            // FO segments send @Instruments as "selection~FO identifiers", for example "All~F1,F2"
            // or "P1,P2~F1,F2". If neither rdbAssets nor rdbscrips is checked, no @Instruments
            // parameter is added.
            if (Convert.ToString(Session["Segmentname"]).Contains("FO"))
            {
                strSelectedFOIdentifiers = HiddenField_SelectedFOIdentifier.Value.ToString();
                // Asset mode takes its selection from HiddenField_Product; scrip mode below takes
                // it from HiddenField_Instrument.
                if (rdbAssets.Checked == true)
                {
                    if (rdbunderlyingall.Checked == true)
                    {
                        if (Convert.ToString(Session["Segmentname"]).Contains("FO"))
                        {
                            cmd.Parameters.AddWithValue("@Instruments", "All~" + strSelectedFOIdentifiers);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@Instruments", "All~");
                        }
                    }
                    else
                    {
                        if (Convert.ToString(Session["Segmentname"]).Contains("FO"))
                        {
                            cmd.Parameters.AddWithValue("@Instruments", HiddenField_Product.Value.ToString().Trim() + "~" + strSelectedFOIdentifiers);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@Instruments", HiddenField_Product.Value.ToString().Trim() + "~");
                        }
                    }
                }

                if (rdbscrips.Checked == true)
                {
                    if (rdInstrumentAll.Checked == true)
                    {
                        if (Convert.ToString(Session["Segmentname"]).Contains("FO"))
                        {
                            cmd.Parameters.AddWithValue("@Instruments", "All~" + strSelectedFOIdentifiers);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@Instruments", "All~");
                        }
                    }
                    else
                    {
                        if (Convert.ToString(Session["Segmentname"]).Contains("FO"))
                        {
                            cmd.Parameters.AddWithValue("@Instruments", HiddenField_Instrument.Value.ToString().Trim() + "~" + strSelectedFOIdentifiers);
                        }
                        else
                        {
                            cmd.Parameters.AddWithValue("@Instruments", HiddenField_Instrument.Value.ToString().Trim() + "~");
                        }
                    }
                }
            }
            else
            {
                // Non-FO segments send either the word All or the scrip list from
                // HiddenField_ScripsExchange, with no tilde part.
                if (rdbScripAll.Checked == true)
                {
                    cmd.Parameters.AddWithValue("@Instruments", "All");
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Instruments", HiddenField_ScripsExchange.Value.ToString().Trim());
                }
            }


            // Order, terminal and CTCL filters each send the word All or the list held in their
            // hidden field.
            if (rdbAllOrder.Checked == true)
            {
                cmd.Parameters.AddWithValue("@OrderNo", "All");
            }
            else
            {
                cmd.Parameters.AddWithValue("@OrderNo", HiddenField_OrdernoCriteria.Value.ToString().Trim());
            }

            if (rdbTerminalAll.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Terminalid", "All");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Terminalid", HiddenField_TerminalIdCriteria.Value.ToString().Trim());
            }

            if (rdbCTCLALL.Checked == true)
            {
                cmd.Parameters.AddWithValue("@CTCLID", "All");
            }
            else
            {
                cmd.Parameters.AddWithValue("@CTCLID", HiddenField_CTCLIdCriteria.Value.ToString().Trim());
            }
            cmd.Parameters.AddWithValue("@TIME", time);
            // Same 7 + 1 character split of LastSettNo as in date(). A shorter value throws here.
            cmd.Parameters.AddWithValue("@Settno", Session["LastSettNo"].ToString().Substring(0, 7));
            cmd.Parameters.AddWithValue("@Setttype", Session["LastSettNo"].ToString().Substring(7, 1));
            cmd.Parameters.AddWithValue("@MasterSegment", System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());

            // Trade type codes: 0 is all, 1 is buy, 2 is sell. The parameter is added only for a
            // checked button, so with none checked it is left out.
            if (rdbtradetypeall.Checked == true)
            {
                cmd.Parameters.AddWithValue("@tradetype", "0");
            }
            if (rdbtradetypebuy.Checked == true)
            {
                cmd.Parameters.AddWithValue("@tradetype", "1");
            }
            if (rdbtradetypesell.Checked == true)
            {
                cmd.Parameters.AddWithValue("@tradetype", "2");
            }

            // Account type codes: 0 is both, 1 is client, 2 is pro. As with trade type, one
            // parameter is added per checked button.
            if (rdbBothACType.Checked == true)
            {
                cmd.Parameters.AddWithValue("@actype", "0");
            }
            if (rdbCliACType.Checked == true)
            {
                cmd.Parameters.AddWithValue("@actype", "1");
            }
            if (rdbProACType.Checked == true)
            {
                cmd.Parameters.AddWithValue("@actype", "2");
            }
            // The marker here is upper-case ALL, unlike the All used by the other filters. The
            // value is sent as written.
            if (rdallAccode.Checked == true)
            {
                cmd.Parameters.AddWithValue("@actypeCli", "ALL");
            }
            else
            {
                cmd.Parameters.AddWithValue("@actypeCli", HiddenField_CliCustomerucc.Value);
            }



            // Trim removes the two leading spaces in Mktprice, so a 0.0000 to 0.0000 range matches
            // this text and is sent as ALL, meaning no price filter. Other spellings of zero, such
            // as "0" to "0", do not match and are sent as a real range.
            if (Mktprice.ToString().Trim() == "ExchangeTrades_UnitPrice BETWEEN '0.0000' AND '0.0000'")
            {
                cmd.Parameters.AddWithValue("@mktprice", "ALL");
            }
            else
            {

                cmd.Parameters.AddWithValue("@mktprice", Mktprice);
            }
            // Sort order is sent as 1st, 2nd or 3rd, depending on which of the three buttons is
            // checked.
            if (rdSororder1.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Sortorder", "1st");
            }
            if (rdSororder2.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Sortorder", "2nd");
            }
            if (rdSororder3.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Sortorder", "3rd");
            }

            cmd.Parameters.AddWithValue("@TranType", "All");

            // Builds the call as text, for example Exec TradeChangeNSEBSEDISPLAY @date='…',\n
            // @ClientsID='…'. The Substring then cuts the trailing comma and newline left after
            // the last parameter.
            String actlogstr = "Exec " + cmd.CommandText.ToString();
            for (int j = 0; j < cmd.Parameters.Count; j++)
            {
                actlogstr = actlogstr + " " + cmd.Parameters[j].ParameterName.ToString() + "='" + cmd.Parameters[j].SqlValue.ToString() + "',\n";
            }
            actlogstr = actlogstr.Substring(0, actlogstr.Length - 2);


            SqlDataAdapter adp = new SqlDataAdapter();
            adp.SelectCommand = cmd;
            // A CommandTimeout of 0 lets the procedure run with no time limit.
            cmd.CommandTimeout = 0;
            // Reset drops tables and schema from any earlier fill, so Tables[0] is always the new
            // result and not an appended copy.
            ds.Reset();
            adp.Fill(ds);
            adp.Dispose();
            // The DataSet is serialized into the page's ViewState. Buttons on later postbacks read
            // it back from there, not from the database.
            ViewState["dataset"] = ds;
        }

    }

    /// <summary>
    /// Both hidden client fields must be filled, or alert 4 is shown and nothing runs. Only row 0's
    /// status is checked: no rows or status 2 gives alert 2, status 3 gives alert 3, and anything
    /// else sends every returned trade for change.
    /// </summary>
    protected void btngeneratetrade_Click(object sender, EventArgs e)
    {
        if (txtClientFrom_hidden.Text.ToString().Trim() == "" || txtClientTo_hidden.Text.ToString().Trim() == "")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('4');", true);
            return;
        }
        this.procedure();

        ds = (DataSet)ViewState["dataset"];

        if (ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0]["status"].ToString().Trim() == "2")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('2');", true);
        }
        else
        {
            if (ds.Tables[0].Rows[0]["status"].ToString().Trim() == "3")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('3');", true);
            }
            else
            {
                this.tablegenerate();
            }
        }

    }
    /// <summary>
    /// Copies the three id columns of every returned row into the table that tradechange()
    /// serializes. It reads ViewState["dataset"], so it needs a procedure() run earlier in this
    /// page's life. Otherwise the cast gives null and reading Tables throws.
    /// </summary>
    private void tablegenerate()
    {
        ds = (DataSet)ViewState["dataset"];

        dtReport = new DataTable();
        dtReport.Columns.Add(new DataColumn("CustTransactionID", typeof(string)));
        dtReport.Columns.Add(new DataColumn("ExchangeTradesID", typeof(string)));
        dtReport.Columns.Add(new DataColumn("PRODUCTID", typeof(string)));

        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
            DataRow dr = dtReport.NewRow();
            dr[0] = ds.Tables[0].Rows[i]["CustTransactionID"].ToString();
            dr[1] = ds.Tables[0].Rows[i]["ExchangeTradesID"].ToString();
            dr[2] = ds.Tables[0].Rows[i]["PRODUCTID"].ToString();
            dtReport.Rows.Add(dr);
        }
        ViewState["dtReport"] = dtReport;
        this.tradechange();

    }
    /// <summary>
    /// Same client check and status handling as the generate button, but a good result is exported
    /// to Excel instead of being changed.
    /// </summary>
    protected void btnexcelopen_Click(object sender, EventArgs e)
    {
        if (txtClientFrom_hidden.Text.ToString().Trim() == "" || txtClientTo_hidden.Text.ToString().Trim() == "")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('4');", true);
            return;
        }

        this.procedure();
        ds = (DataSet)ViewState["dataset"];

        if (ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0]["status"].ToString().Trim() == "2")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('2');", true);
        }
        else
        {
            if (ds.Tables[0].Rows[0]["status"].ToString().Trim() == "3")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('3');", true);
            }
            else
            {
                excelopen();
            }
        }

    }
    /// <summary>
    /// Maps result columns to the display headers of the export, one output row per result row.
    /// Quantity and price are formatted through the converter only when the source value is not
    /// DBNull; otherwise those cells stay empty.
    /// </summary>
    private void excelopen()
    {
        ds = (DataSet)ViewState["dataset"];

        dtReport = new DataTable();
        dtReport.Columns.Add(new DataColumn("Scrip", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Order No.", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Trade No.", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Trade Time", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Terminal Id", typeof(string)));
        dtReport.Columns.Add(new DataColumn("CTCL Id", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Flag", typeof(string)));
        dtReport.Columns.Add(new DataColumn("A/c Code", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Quantity", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Mkt Price", typeof(string)));

        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
            DataRow dr = dtReport.NewRow();
            dr[0] = ds.Tables[0].Rows[i]["instrument"].ToString();
            dr[1] = ds.Tables[0].Rows[i]["orderno"].ToString();
            dr[2] = ds.Tables[0].Rows[i]["tradeno"].ToString();
            dr[3] = ds.Tables[0].Rows[i]["TRADETIME"].ToString();
            dr[4] = ds.Tables[0].Rows[i]["Terminalid"].ToString();
            dr[5] = ds.Tables[0].Rows[i]["CTCLID"].ToString();
            dr[6] = ds.Tables[0].Rows[i]["flag"].ToString();
            dr[7] = ds.Tables[0].Rows[i]["actype"].ToString();

            if (ds.Tables[0].Rows[i]["PriceQuantityDISPLAY"] != System.DBNull.Value)
            {
                // The value is read through ToString and then parsed again, so the parse depends
                // on the current culture's number format.
                dr[8] = oconverter.formatmoneyinUs(Convert.ToDecimal(ds.Tables[0].Rows[i]["PriceQuantityDISPLAY"].ToString()));
            }
            if (ds.Tables[0].Rows[i]["PriceDISPLAY"] != System.DBNull.Value)
            {
                dr[9] = oconverter.formatmoneyinUs(Convert.ToDecimal(ds.Tables[0].Rows[i]["PriceDISPLAY"].ToString()));
            }

            dtReport.Rows.Add(dr);

        }

        // The header table holds the company name, a title with the client range and date, and
        // three blank rows. The footer holds two blank rows and an end marker. Both are handed to
        // the exporter along with the data.
        DataTable Headtable = new DataTable();
        DataTable Subfooter = new DataTable();

        // Expects at least one company row for LastCompany. With none, Rows[0] throws.
        DataTable dtCompany = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString() + "'");
        Headtable.Columns.Add(new DataColumn("Header", typeof(string)));
        DataRow headerrow1 = Headtable.NewRow();
        headerrow1[0] = dtCompany.Rows[0][0].ToString();
        Headtable.Rows.Add(headerrow1);
        DataRow headerrow2 = Headtable.NewRow();
        string bnf = " From " + txtClientFrom.Text.ToString().Trim() + " To " + txtClientTo.Text.ToString().Trim() + " For " + oconverter.ArrangeDate2( (dtFor.Value).ToString());
        headerrow2[0] = "Trade Change" + bnf;
        Headtable.Rows.Add(headerrow2);


        DataRow headerrow3 = Headtable.NewRow();
        Headtable.Rows.Add(headerrow3);
        DataRow headerrow4 = Headtable.NewRow();
        Headtable.Rows.Add(headerrow4);
        DataRow headerrow5 = Headtable.NewRow();
        Headtable.Rows.Add(headerrow5);


        Subfooter.Columns.Add(new DataColumn("Footer", typeof(string)));
        DataRow subfooterrow1 = Subfooter.NewRow();
        Subfooter.Rows.Add(subfooterrow1);
        DataRow subfooterrow2 = Subfooter.NewRow();
        Subfooter.Rows.Add(subfooterrow2);


        DataRow subfooterrow3 = Subfooter.NewRow();
        subfooterrow3[0] = "* * *  End Of Report * * *   ";
        Subfooter.Rows.Add(subfooterrow3);


        objExcel.ExportToExcelforExcel(dtReport, "Client Trade Change", "Total", Headtable, Subfooter);
    }

    /// <summary>
    /// Same client check and status handling as the other actions, ending by binding the grid.
    /// </summary>
    protected void btnShow_Click(object sender, EventArgs e)
    {
        if (txtClientFrom_hidden.Text.ToString().Trim() == "" || txtClientTo_hidden.Text.ToString().Trim() == "")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('4');", true);
            return;
        }

        this.procedure();
        ds = (DataSet)ViewState["dataset"];

        if (ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0]["status"].ToString().Trim() == "2")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('2');", true);
        }
        else
        {
            if (ds.Tables[0].Rows[0]["status"].ToString().Trim() == "3")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('3');", true);
            }
            else
            {
                gridbind();
            }
        }

    }
    /// <summary>
    /// Binds result table 0 to the grid and sends a title string to the client fngridbind function.
    /// JavaScriptStringEncode escapes quotes and backslashes in the client names, so the generated
    /// call stays a valid single-quoted JavaScript string.
    /// </summary>
    private void gridbind()
    {
        ds = (DataSet)ViewState["dataset"];

        string bnf = string.Empty;
        bnf = " Trade Change From " + txtClientFrom.Text.ToString().Trim() + " To " + txtClientTo.Text.ToString().Trim() + " For " + oconverter.ArrangeDate2( (dtFor.Value).ToString());
        grdtradechange.DataSource = ds.Tables[0];
        grdtradechange.DataBind();
        ScriptManager.RegisterStartupScript(this, this.GetType(), "fngridbind", "fngridbind('" + HttpUtility.JavaScriptStringEncode(bnf) + "');", true);
    }
    /// <summary>
    /// Cancel changes nothing on the server; it only shows client alert 5.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('5');", true);
    }
    protected void btnCancel1_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('5');", true);
    }
    /// <summary>
    /// Both Change All buttons reuse the dataset stored by the last Show. Filter edits made since
    /// then are not applied unless Show is pressed again.
    /// </summary>
    protected void btnChangeAll_Click(object sender, EventArgs e)
    {
        this.tablegenerate();
    }
    protected void btnChangeAll1_Click(object sender, EventArgs e)
    {
        this.tablegenerate();
    }
    protected void btnChangeSelected_Click(object sender, EventArgs e)
    {
        this.changetradeselected();
    }
    protected void btnChangeSelected1_Click(object sender, EventArgs e)
    {
        this.changetradeselected();
    }
    /// <summary>
    /// Collects the ids of grid rows whose chkSelect box is checked. If none are checked, it shows
    /// an alert and returns without touching ViewState["dtReport"]. Otherwise it stores the table
    /// and calls tradechange().
    /// </summary>
    private void changetradeselected()
    {
        dtReport = new DataTable();
        dtReport.Columns.Add(new DataColumn("CustTransactionID", typeof(string)));
        dtReport.Columns.Add(new DataColumn("ExchangeTradesID", typeof(string)));
        dtReport.Columns.Add(new DataColumn("PRODUCTID", typeof(string)));
        string chkmatch = null;

        foreach (GridViewRow row in grdtradechange.Rows)
        {
            bool isChecked = ((ASPxCheckBox)row.FindControl("chkSelect")).Checked;

            if (isChecked)
            {
                chkmatch = "check";
                Label lblcustTransactionID = (Label)row.FindControl("lblcustid");
                Label lblexchangTransationID = (Label)row.FindControl("lblexchid");
                Label lblPRODUCTID = (Label)row.FindControl("lblprdid");

                DataRow dr = dtReport.NewRow();
                dr[0] = lblcustTransactionID.Text.ToString().Trim();
                dr[1] = lblexchangTransationID.Text.ToString().Trim();
                dr[2] = lblPRODUCTID.Text.ToString().Trim();
                dtReport.Rows.Add(dr);
            }
        }

        if (chkmatch != "check")
        {
            System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "Check", "alert('Please Check Atleast One!');", true);
            return;
        }
        ViewState["dtReport"] = dtReport;
        this.tradechange();
    }

    /// <summary>
    /// Sends the id table, serialized to XML, to TRADECHANGE along with the date, segment, company,
    /// user, report-to-exchange flag, settlement and client range. The connection is closed in
    /// finally, so it is closed even when the call throws, and the exception still propagates.
    /// </summary>
    private void tradechange()
    {
        dtReport = (DataTable)ViewState["dtReport"];

        int funreturn = 0;
        string stringXml = oconverter.ConvertDataTableToXML(dtReport);

        string connectionstring;
        connectionstring = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"];
        SqlConnection sqlCon = new SqlConnection(connectionstring);
        sqlCon.Open();
        SqlCommand objSqlCommand = new SqlCommand("TRADECHANGE", sqlCon);
        objSqlCommand.CommandType = CommandType.StoredProcedure;

        objSqlCommand.Parameters.AddWithValue("@TABLEReport", stringXml);
        objSqlCommand.Parameters.AddWithValue("@date", dtFor.Value);
        objSqlCommand.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
        objSqlCommand.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
        objSqlCommand.Parameters.AddWithValue("@createuser", System.Web.HttpContext.Current.Session["userid"]);

        // The report-to-exchange checkbox is sent as the text CHK or UNCHK.
        if (ChkExchange.Checked == true)
        {
            objSqlCommand.Parameters.AddWithValue("@RPTTOEXCHANGE", "CHK");
        }
        else
        {
            objSqlCommand.Parameters.AddWithValue("@RPTTOEXCHANGE", "UNCHK");
        }
        objSqlCommand.Parameters.AddWithValue("@SETTNO", Session["LastSettNo"].ToString().Substring(0, 7));
        objSqlCommand.Parameters.AddWithValue("@SETTTYPE", Session["LastSettNo"].ToString().Substring(7, 1));

        objSqlCommand.Parameters.AddWithValue("@FROMCLIENT", txtClientFrom_hidden.Text.ToString());
        objSqlCommand.Parameters.AddWithValue("@TOCLIENT", txtClientTo_hidden.Text.ToString());
        objSqlCommand.CommandTimeout = 0;
        try
        {
            funreturn = objSqlCommand.ExecuteNonQuery();
        }
        finally
        {
            sqlCon.Close();
        }
        // Alert 1 appears only when ExecuteNonQuery reports a count above zero. A count of zero or
        // less shows no message.
        if (funreturn > 0)
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('1');", true);
        }
    }

    /// <summary>
    /// Groups the checked grid rows by product and flag, summing quantities. It then builds an HTML
    /// table sorted by scrip and flag, stores it in Session["KeyVal1"] and opens the client summary
    /// popup. If nothing is checked, the table stays empty and no popup opens.
    /// </summary>
    protected void btnShowSumary_Click(object sender, EventArgs e)
    {
        string chkmatch = null;
        DataTable dtSummaryReport = new DataTable();
        dtSummaryReport.Columns.Add("Product", System.Type.GetType("System.String"));
        dtSummaryReport.Columns.Add("Scrip", System.Type.GetType("System.String"));
        dtSummaryReport.Columns.Add("Flag", System.Type.GetType("System.String"));
        dtSummaryReport.Columns.Add("Qty", System.Type.GetType("System.String"));

        foreach (GridViewRow row in grdtradechange.Rows)
        {
            bool isChecked = ((ASPxCheckBox)row.FindControl("chkSelect")).Checked;

            if (isChecked)
            {

                Label lblPRODUCTID = (Label)row.FindControl("lblprdid");
                Label lblinstrument = (Label)row.FindControl("lblinstrument");
                Label lblflag = (Label)row.FindControl("lblflag");
                Label lblqty = (Label)row.FindControl("lblqty");

                DataRow dr = dtSummaryReport.NewRow();
                dr[0] = lblPRODUCTID.Text.ToString().Trim();
                dr[1] = lblinstrument.Text.ToString().Trim();
                dr[2] = lblflag.Text.ToString().Trim();
                dr[3] = lblqty.Text.ToString().Trim();
                dtSummaryReport.Rows.Add(dr);

            }
        }

        DataView dv = dtSummaryReport.DefaultView;
        dv.Sort = "Product,Flag ASC";
        DataTable sortedDT = dv.ToTable();
        // sortedDT is an independent copy, so clearing dtSummaryReport here keeps its columns and
        // leaves the sorted rows intact.
        dtSummaryReport.Clear();

        string strPreviousScrip = null, strPreviousFlag = null;
        decimal totalScripFlagQty = 0;

        // Trace for sorted rows (P1,B,10), (P1,B,5), (P1,S,3). Row 1 starts a new product and adds
        // a summary row with 10. Row 2 matches product and flag, so the running total 15
        // overwrites that row's Qty. Row 3 changes flag, so a new row with 3 is added.
        for (int i = 0; i < sortedDT.Rows.Count; i++)
        {
            chkmatch = "chk";
            DataRow dr = dtSummaryReport.NewRow();
            // This addition only counts on the else path. Both branches below reset the total to
            // the current row's quantity.
            totalScripFlagQty = totalScripFlagQty + Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
            if ((strPreviousScrip != sortedDT.Rows[i]["product"].ToString()))
            {
                totalScripFlagQty = 0;
                totalScripFlagQty = Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
                dr["Product"] = sortedDT.Rows[i]["Product"].ToString();
                dr["Scrip"] = sortedDT.Rows[i]["Scrip"].ToString();
                dr["Flag"] = sortedDT.Rows[i]["Flag"].ToString();
                dr["Qty"] = sortedDT.Rows[i]["Qty"].ToString();
                if (chkmatch != "unchk")
                {
                    dtSummaryReport.Rows.Add(dr);
                }
            }
            else if ((strPreviousFlag != sortedDT.Rows[i]["Flag"].ToString()))
            {
                totalScripFlagQty = 0;
                totalScripFlagQty = Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
                dr["Product"] = sortedDT.Rows[i]["Product"].ToString();
                dr["Scrip"] = sortedDT.Rows[i]["Scrip"].ToString();
                dr["Flag"] = sortedDT.Rows[i]["Flag"].ToString();
                dr["Qty"] = sortedDT.Rows[i]["Qty"].ToString();
                if (chkmatch != "unchk")
                {
                    dtSummaryReport.Rows.Add(dr);
                }
            }
            else
            {
                // Only Qty is updated, so the Scrip shown for a group is taken from its first row.
                dtSummaryReport.Rows[dtSummaryReport.Rows.Count - 1]["Qty"] = totalScripFlagQty;
            }
            strPreviousScrip = sortedDT.Rows[i]["Product"].ToString();
            strPreviousFlag = sortedDT.Rows[i]["Flag"].ToString();

        }
        sortedDT.Clear();
        DataView dv1 = dtSummaryReport.DefaultView;
        dv1.Sort = "Scrip,Flag ASC";
        sortedDT = dv1.ToTable();


        if (sortedDT.Rows.Count > 0)
        {


            string strSummaryData;
            strSummaryData = string.Empty;
            strSummaryData = strSummaryData + "<tr><td align=\"left\" nowrap=\"nowrap;\" colspan=3><b> Trade Change From </b>" + txtClientFrom.Text.ToString().Trim() + " To " + txtClientTo.Text.ToString().Trim() + " For " + oconverter.ArrangeDate2( (dtFor.Value).ToString()) + "</td></tr></br>";
            strSummaryData = strSummaryData + "<table width=\"100%\" border=" + Convert.ToChar(34) + 1 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " style=\"border: solid 1px blue;\">";
            strSummaryData = strSummaryData + "<tr style=\"background-color: lavender;\">";
            strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\" ><b>Scrip</b></td>";
            strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\"><b>Flag</b></td>";
            strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\"><b>Qty</b></td></tr>";


            totalScripFlagQty = 0;
            foreach (DataRow dr in sortedDT.Rows)
            {
                strSummaryData = strSummaryData + "<tr><td align=\"left\" nowrap=\"nowrap;\">" + dr["Scrip"].ToString() + "</td>";
                strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\">" + dr["Flag"].ToString() + "</td>";
                // Each row shows the absolute quantity, but the total adds signed quantities
                // before taking the absolute value. Rows of 10 and -4 therefore show 10 and 4,
                // with a total of 6.
                strSummaryData = strSummaryData + "<td align=\"right\" nowrap=\"nowrap;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(Convert.ToDecimal(dr["Qty"].ToString()))) + "</td>";
                strSummaryData = strSummaryData + "</tr>";

                totalScripFlagQty = totalScripFlagQty + Convert.ToDecimal(dr["Qty"].ToString());
            }

            strSummaryData = strSummaryData + "<tr><td align=\"left\" nowrap=\"nowrap;\" colspan=2><b>Total :</b></td>";
            strSummaryData = strSummaryData + "<td align=\"right\" nowrap=\"nowrap;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(totalScripFlagQty)) + "</td>";
            strSummaryData = strSummaryData + "</tr>";
            strSummaryData = strSummaryData + "</table>";
            Session["KeyVal1"] = strSummaryData;
            ScriptManager.RegisterStartupScript(this, this.GetType(), "PopUpOpenForShowSummary", "PopUpOpenForShowSummary();", true);
        }




    }

    /// <summary>
    /// Handles the callback panel commands Summary and DeSelectAll; SelectAll does nothing.
    /// cpSummary is cleared first, so the client sees no summary unless this call builds one.
    /// </summary>
    protected void CbpComon_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        CbpComon.JSProperties["cpSummary"] = null;
        string command = e.Parameter;
        if (command == "Summary")
        {
            string chkmatch = null;
            DataTable dtSummaryReport = new DataTable();
            dtSummaryReport.Columns.Add("Product", System.Type.GetType("System.String"));
            dtSummaryReport.Columns.Add("Scrip", System.Type.GetType("System.String"));
            dtSummaryReport.Columns.Add("Flag", System.Type.GetType("System.String"));
            dtSummaryReport.Columns.Add("Qty", System.Type.GetType("System.String"));
            dtSummaryReport.Columns.Add("MrktPrice", System.Type.GetType("System.String"));
            dtSummaryReport.Columns.Add("AvgPrice", System.Type.GetType("System.String"));

            foreach (GridViewRow row in grdtradechange.Rows)
            {
                bool isChecked = ((ASPxCheckBox)row.FindControl("chkSelect")).Checked;

                if (isChecked)
                {

                    Label lblPRODUCTID = (Label)row.FindControl("lblprdid");
                    Label lblinstrument = (Label)row.FindControl("lblinstrument");
                    Label lblflag = (Label)row.FindControl("lblflag");
                    Label lblqty = (Label)row.FindControl("lblqty");
                    Label lblUnitPrice = (Label)row.FindControl("lblUnitPrice");

                    DataRow dr = dtSummaryReport.NewRow();
                    dr[0] = lblPRODUCTID.Text.ToString().Trim();
                    dr[1] = lblinstrument.Text.ToString().Trim();
                    dr[2] = lblflag.Text.ToString().Trim();
                    dr[3] = lblqty.Text.ToString().Trim();
                    dr[4] = lblUnitPrice.Text.ToString().Trim();
                    
                    // Unit price × quantity ÷ quantity, so for 100.5 × 10 ÷ 10 the row's AvgPrice
                    // is 100.5. A quantity of zero throws DivideByZeroException, and non-numeric
                    // label text throws FormatException.
                    dr[5] = (Convert.ToDecimal(lblUnitPrice.Text.ToString().Trim()) * Convert.ToDecimal(lblqty.Text.ToString().Trim())/Convert.ToDecimal(lblqty.Text.ToString().Trim())).ToString().Trim();
                    dtSummaryReport.Rows.Add(dr);

                }
            }

            DataView dv = dtSummaryReport.DefaultView;
            dv.Sort = "Product,Flag ASC";
            DataTable sortedDT = dv.ToTable();
            dtSummaryReport.Clear();

            string strPreviousScrip = null, strPreviousFlag = null;
            decimal totalScripFlagQty = 0, avgprice=0, totscripprice=0, scripprice=0;

            // Grouping works as in btnShowSumary, and it also keeps a quantity-weighted price.
            // scripprice starts at price × quantity of the group's first row. Each further row in
            // the group adds its own price × quantity, and the sum is divided by the group's
            // running quantity.
            for (int i = 0; i < sortedDT.Rows.Count; i++)
            {
                chkmatch = "chk";
                DataRow dr = dtSummaryReport.NewRow();
                totalScripFlagQty = totalScripFlagQty + Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
                if ((strPreviousScrip != sortedDT.Rows[i]["product"].ToString()))
                {
                    totalScripFlagQty = 0;
                    totalScripFlagQty = Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
                    dr["Product"] = sortedDT.Rows[i]["Product"].ToString();
                    dr["Scrip"] = sortedDT.Rows[i]["Scrip"].ToString();
                    dr["Flag"] = sortedDT.Rows[i]["Flag"].ToString();
                    dr["Qty"] = sortedDT.Rows[i]["Qty"].ToString();
                    dr["MrktPrice"] = sortedDT.Rows[i]["MrktPrice"].ToString();
                    dr["AvgPrice"] = sortedDT.Rows[i]["AvgPrice"].ToString();
                    // The first row of a new product seeds the group's price total. A one-row
                    // group keeps that row's own AvgPrice.
                    scripprice = Convert.ToDecimal(sortedDT.Rows[i]["MrktPrice"].ToString()) * Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
                    if (chkmatch != "unchk")
                    {
                        dtSummaryReport.Rows.Add(dr);
                    }
                }
                else if ((strPreviousFlag != sortedDT.Rows[i]["Flag"].ToString()))
                {
                    totalScripFlagQty = 0;
                    totalScripFlagQty = Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
                    dr["Product"] = sortedDT.Rows[i]["Product"].ToString();
                    dr["Scrip"] = sortedDT.Rows[i]["Scrip"].ToString();
                    dr["Flag"] = sortedDT.Rows[i]["Flag"].ToString();
                    dr["Qty"] = sortedDT.Rows[i]["Qty"].ToString();
                    dr["MrktPrice"] = sortedDT.Rows[i]["MrktPrice"].ToString();
                    dr["AvgPrice"] = sortedDT.Rows[i]["AvgPrice"].ToString();

                    scripprice = Convert.ToDecimal(sortedDT.Rows[i]["MrktPrice"].ToString()) * Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
                    
                    if (chkmatch != "unchk")
                    {
                        dtSummaryReport.Rows.Add(dr);
                    }
                }
                else
                {
                    dtSummaryReport.Rows[dtSummaryReport.Rows.Count - 1]["Qty"] = totalScripFlagQty;
                    // Example: (P1,B,10 at 100) then (P1,B,30 at 104). scripprice goes 1000, then
                    // 1000 + 3120 = 4120. The quantity is 40, so AvgPrice becomes 103.0000. A
                    // group whose quantities sum to zero throws here.
                    totscripprice = Convert.ToDecimal(sortedDT.Rows[i]["MrktPrice"].ToString()) * Convert.ToDecimal(sortedDT.Rows[i]["Qty"].ToString());
                    scripprice += totscripprice;
                    totscripprice = 0;
                    avgprice = scripprice / totalScripFlagQty;
                    // The weighted average is written with four decimals, overwriting the first
                    // row's price-based value.
                    dtSummaryReport.Rows[dtSummaryReport.Rows.Count - 1]["AvgPrice"] = avgprice.ToString("0.0000");
                }
                strPreviousScrip = sortedDT.Rows[i]["Product"].ToString();
                strPreviousFlag = sortedDT.Rows[i]["Flag"].ToString();

            }
            sortedDT.Clear();
            DataView dv1 = dtSummaryReport.DefaultView;
            dv1.Sort = "Scrip,Flag ASC";
            sortedDT = dv1.ToTable();


            if (sortedDT.Rows.Count > 0)
            {


                string strSummaryData;
                
                strSummaryData = string.Empty;
                
                // Same layout as the popup summary, with an AvgPrice column added and no heading
                // line or total row.
                strSummaryData = "<table width=\"100%\" border=" + Convert.ToChar(34) + 1 + Convert.ToChar(34) + " cellpadding=" + 0 + " cellspacing=" + 0 + " style=\"border: solid 1px blue;\">";
                strSummaryData = strSummaryData + "<tr style=\"background-color: lavender;\">";
                strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\" ><b>Scrip</b></td>";
                strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\"><b>Flag</b></td>";
                strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\"><b>Qty</b></td>";
                strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\"><b>AvgPrice</b></td></tr>";


                totalScripFlagQty = 0;
                foreach (DataRow dr in sortedDT.Rows)
                {
                        strSummaryData = strSummaryData + "<tr><td align=\"left\" nowrap=\"nowrap;\">" + dr["Scrip"].ToString() + "</td>";
                        strSummaryData = strSummaryData + "<td align=\"center\" nowrap=\"nowrap;\">" + dr["Flag"].ToString() + "</td>";
                        strSummaryData = strSummaryData + "<td align=\"right\" nowrap=\"nowrap;\">" + oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(Convert.ToDecimal(dr["Qty"].ToString()))) + "</td>";
                        // AvgPrice is printed through Convert.ToDecimal with no number formatting,
                        // so it shows the stored digits, for example 103.0000.
                        strSummaryData = strSummaryData + "<td align=\"right\" nowrap=\"nowrap;\">" + Convert.ToDecimal(dr["AvgPrice"].ToString()) + "</td>";
                        strSummaryData = strSummaryData + "</tr>";
                        totalScripFlagQty = totalScripFlagQty + Convert.ToDecimal(dr["Qty"].ToString());
                }

                strSummaryData = strSummaryData + "</table>";
                // The HTML goes both to Session["KeyVal1"] and to the cpSummary property, which
                // the client reads at the end of the callback.
                Session["KeyVal1"] = strSummaryData;

                CbpComon.JSProperties["cpSummary"] = strSummaryData;

            }
        }
        else if (command == "SelectAll")
        {

        }
        else if (command == "DeSelectAll")
        {
              // Clears every row's checkbox on the server so the panel re-renders with nothing
              // selected.
              foreach (GridViewRow row in grdtradechange.Rows)
              {
                  ((ASPxCheckBox)row.FindControl("chkSelect")).Checked = false;
              }
        }
    }


    /// <summary>
    /// The sender is expected to be a CheckBox, typically the header select-all box. Its state is
    /// copied to the chkSelect box in every grid row.
    /// </summary>
    protected void CheckUnCheckAll(object sender, EventArgs e)
    {
        CheckBox chkAll = (CheckBox)sender;
        foreach (GridViewRow row in grdtradechange.Rows)
            ((ASPxCheckBox)row.FindControl("chkSelect")).Checked = chkAll.Checked;
    }
}
