/*
 * Serves named lookup lists for autocomplete. The Get… methods return a key such as AllContact$CL,
 * which AjaxList passes in as m or q. GetAjaxList splits the key on $ to pick a SQL text from
 * Lists and fill its parameters. It keeps rows whose label contains the typed text, ignoring case,
 * sorted by label. Company and segment ids come from Session, so results follow the choices made
 * at sign-in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;

public class GenericMethod
{
    public enum WhichCall { Modify, BeforPageInt }

    /// <summary>
    /// The label is first, middle and last name with double spaces collapsed, then the code in
    /// brackets. Each use appends its own v column and from clause.
    /// </summary>
    const string Contact = "select replace(rtrim(isnull(cnt_firstName,'')+' '+isnull(cnt_middleName,'')+' '+isnull(cnt_lastName,'')),'  ',' ')+' ['+isnull(cnt_ucc,'')+']' l, ";
    const string Assets = "select isnull(Products_Name,'')+' ['+isnull(Products_ShortName,'')+']' l, cast(Products_ID as varchar) v from Master_Products where Products_ID in (select Equity_ProductID from Master_Equity where Equity_ExchSegmentID=@seg)";
    const string Trades = " from Trans_ExchangeTrades where ExchangeTrades_CompanyID=@cmp and ExchangeTrades_Segment=@sid";

    /// <summary>
    /// Each query must yield columns named l and v, since GetAjaxList filters and sorts on x.l. A
    /// key not listed here gives an empty table.
    /// </summary>
    static readonly Dictionary<string, string> Lists = new Dictionary<string, string>
    {
        { "UnderLyingAssets", Assets },
        { "CurrencyDetail", "select isnull(Currency_Name,'')+' ['+isnull(Currency_AlphaCode,'')+']' l, cast(Currency_ID as varchar) v from Master_Currency" },
        { "ExchangesDetail", "select isnull(Exchange_Name,'')+' ['+isnull(Exchange_ShortName,'')+']' l, cast(Exchange_ID as varchar) v from Master_Exchange" },
        { "AllContact", Contact + "cnt_contactType+'~'+isnull(cnt_ucc,'')+'~'+isnull(cnt_shortName,'')+'~'+isnull(cnt_lastName,'')+'~'+cnt_internalId v from tbl_master_contact where cnt_contactType=@arg" },
        { "CompanyDpDetail", "select c.cmp_Name+' ['+d.dp_dpid+']' l, d.dp_dpid v from tbl_master_companyDp d join tbl_master_company c on c.cmp_internalId=d.dp_companyId where d.dp_depository=@arg" },
        { "GroupHrchyCH", "select isnull(ChargeGroup_Name,'')+' ['+ChargeGroup_Code+']' l, ChargeGroup_Code v from Master_ChargeGroup where ChargeGroup_Type=2" },
        { "referedby", Contact + "cnt_internalId v from tbl_master_contact" },
        { "Clients", Contact + "cnt_internalId v from tbl_master_contact where cnt_contactType='CL'" },
        { "ScripsExchange", "select isnull(Equity_TickerSymbol,'')+' '+isnull(Equity_Series,'') l, cast(Equity_SeriesID as varchar) v from Master_Equity where Equity_ExchSegmentID=@seg" },
        { "Product", Assets },
        { "OrdernoCriteria", "select distinct ExchangeTrades_OrderNumber l, ExchangeTrades_OrderNumber v" + Trades },
        { "TerminalIdCriteria", "select distinct ExchangeTrades_TerminalID l, ExchangeTrades_TerminalID v" + Trades },
        { "CTCLIdCriteria", "select distinct ExchangeTrades_CTCLID l, ExchangeTrades_CTCLID v" + Trades },
        { "CliCustomerucc", "select distinct ExchangeTrades_CustomerUcc l, ExchangeTrades_CustomerUcc v" + Trades }
    };

    public void PageInitializer(WhichCall call, string[] parameters)
    {
        // Both arguments are ignored, and the check uses the current request URL.
        new DBEngine(string.Empty).Call_CheckPageaccessebility(HttpContext.Current.Request.Url.ToString());
    }

    public string GetUnderLyingAssets(string type, int segment)
    {
        // Type EQ and segment 5 give UnderLyingAssets$EQ$5. The third part then replaces the
        // session segment for @seg.
        return "UnderLyingAssets$" + type + "$" + segment;
    }

    public string GetCurrencyDetail()
    {
        return "CurrencyDetail";
    }

    public string GetExchangesDetail()
    {
        return "ExchangesDetail";
    }

    public string GetAllContact(string type)
    {
        return "AllContact$" + type;
    }

    public string GetCompanyDpDetail(string depository)
    {
        return "CompanyDpDetail$" + depository;
    }

    static int Number(object value)
    {
        int n;
        // Null or any text that is not an integer gives 0.
        int.TryParse(Convert.ToString(value), out n);
        return n;
    }

    public DataTable GetAjaxList(string method, string query, string text)
    {
        HttpSessionState s = HttpContext.Current.Session;
        // q wins over m when both are given. The parts are key, then @arg, then @seg.
        string[] q = (string.IsNullOrEmpty(query) ? method : query).Split('$');
        string sql;
        if (!Lists.TryGetValue(q[0], out sql))
            return new DataTable();
        // All five parameters are always sent, whether or not the chosen query uses them. Text ab
        // matches labels containing AB in any case, and empty text matches every row.
        return new DBEngine(string.Empty).GetDataTable("select * from (" + sql + ") x where upper(x.l) like @t order by x.l",
            new SqlParameter("@t", "%" + text.ToUpper() + "%"),
            new SqlParameter("@arg", q.Length > 1 ? q[1] : ""),
            new SqlParameter("@seg", Number(q.Length > 2 && q[2] != "" ? q[2] : s["ExchangeSegmentID"])),
            new SqlParameter("@sid", Number(s["usersegid"])),
            new SqlParameter("@cmp", Convert.ToString(s["LastCompany"])));
    }
}
