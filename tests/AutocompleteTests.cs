/*
 * Checks the site's autocomplete lists end to end: a test signs in to a segment, reads the onkeyup
 * call a page wires to a text box, then asks AjaxList.ashx for that list. It compares the rows
 * with ids read straight from the database. List and Token are the two helpers, and Browser.Scalar
 * supplies the expected ids and the test rows.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace BackOffice.Tests;

public class AutocompleteTests
{
    /// <summary>
    /// Sends the method, list name and typed text as m, q and t. The reply holds one row per line
    /// with tab-separated fields, and an empty body means no rows, since splitting it would give
    /// one empty row.
    /// </summary>
    static string[][] List(Browser b, string method, string query, string text)
    {
        b.Get("AjaxList.ashx?m=" + method + "&q=" + WebUtility.UrlEncode(query) + "&t=" + WebUtility.UrlEncode(text));
        return b.Html == "" ? [] : b.Html.Split('\n').Select(r => r.Split('\t')).ToArray();
    }

    /// <summary>
    /// Decodes the page first so the handler's quotes read as plain quotes, then accepts the id
    /// before or after onkeyup in the same tag. With no match both groups fail and an empty string
    /// comes back.
    /// </summary>
    static string Token(Browser b, string box) =>
        Regex.Match(WebUtility.HtmlDecode(b.Html), "id=\"" + box + "\"[^>]*onkeyup=\"([^\"]*)\"|onkeyup=\"([^\"]*)\"[^>]*id=\"" + box + "\"") is var m && m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;

    [Fact]
    public void BrokerPickedOnAssetMappingGivesTheContactIdThePageReads()
    {
        var b = Browser.SignedIn("DGCX-COMM").Get("src/Assetmapping.aspx?id=Add");
        Assert.Equal("CallAjax(this,'GenericAjaxList',event,'AllContact$BO')", Token(b, "txtbroker"));
        var row = Assert.Single(List(b, "GenericAjaxList", "AllContact$BO", "gulf comm"));
        Assert.Equal("Gulf Commodities Brokers [B0001]", row[0]);
        // The page reads the contact's internal id from the fifth ~-separated field of the row's
        // value.
        Assert.Equal(Browser.Scalar("select cnt_internalid from tbl_master_contact where cnt_ucc='B0001'"), row[1].Split('~')[4]);
        Assert.Empty(List(b, "GenericAjaxList", "AllContact$BO", "rahul"));
    }

    [Fact]
    public void GenericListsGiveTheIdsOfTheMatchingRows()
    {
        var b = Browser.SignedIn("DGCX-COMM");
        Assert.Equal([["US Dollar [USD]", Browser.Scalar("select currency_id::text from master_currency where currency_alphacode='USD'").ToString()]], List(b, "GenericAjaxList", "CurrencyDetail", "dollar"));
        Assert.Equal(Browser.Scalar("select exchange_id::text from master_exchange where exchange_shortname='DGCX'"), Assert.Single(List(b, "GenericAjaxList", "ExchangesDetail", "dgcx"))[1]);
        Assert.Equal(["Gold Mini [GOLDM]", "Gold [GOLD]"], List(b, "GenericAjaxList", "UnderLyingAssets$A$47", "gold").Select(r => r[0]));
        Assert.Equal(["Reliance Industries Ltd [RELIANCE]"], List(b, "GenericAjaxList", "UnderLyingAssets$A$1", "rel").Select(r => r[0]));
        Assert.Equal([["Demo Broking Ltd [IN300001]", "IN300001"]], List(b, "GenericAjaxList", "CompanyDpDetail$NSDL", ""));
    }

    [Fact]
    public void DgcxBoxesOfferTheSessionSegmentsProductsAndChargeGroups()
    {
        var b = Browser.SignedIn("DGCX-COMM").Get("src/DGCX.aspx?id=ADD");
        Assert.Equal("CallAjax(this,'GenericAjaxList',event,'UnderLyingAssets$A$')", Token(b, "TxtProduct"));
        Assert.Equal("CallAjax(this,'GenericAjaxList',event,'ExchangesDetail')", Token(b, "TxtExchange"));
        Assert.Equal("CallAjax(this,'GenericAjaxList',event,'CurrencyDetail')", Token(b, "TxtCurrency"));
        Assert.Equal("CallAjax(this,'GroupHrchyCH',event)", Token(b, "txtGroup"));
        // With the bare UnderLyingAssets$A$ list, GOLD is found by its bracketed code while
        // Reliance is not, though the A$1 list does find it.
        var gold = Assert.Single(List(b, "GenericAjaxList", "UnderLyingAssets$A$", "[gold]"));
        Assert.Equal(Browser.Scalar("select products_id::text from master_products where products_shortname='GOLD'"), gold[1]);
        Assert.Empty(List(b, "GenericAjaxList", "UnderLyingAssets$A$", "reliance"));
        Assert.Equal([["Premium Brokerage [BG02]", "BG02"], ["Standard Brokerage [BG01]", "BG01"]], List(b, "GroupHrchyCH", "", "brokerage"));
        Assert.Empty(List(b, "GroupHrchyCH", "", "DP0"));
    }

    [Fact]
    public void ClientListsGiveInternalIdsAndReferrersAnyContact()
    {
        var b = Browser.SignedIn("NSE-CM").Get("src/customfiles.aspx");
        Assert.Equal("ajax_showOptions(this,'ShowClientFORMarginStocks',event,'Clients')", Token(b, "txtClient"));
        Assert.Equal([["Priya Mehta [C0002]", "CLI0000002"]], List(b, "ShowClientFORMarginStocks", "Clients", "mehta"));
        Assert.Empty(List(b, "ShowClientFORMarginStocks", "Clients", "gulf"));
        // Referrers may be any contact, so the broker shows up here, while the client list above
        // leaves it out.
        Assert.Equal("BRK0000001", Assert.Single(List(b, "referedby", "", "gulf comm"))[1]);
    }

    [Fact]
    public void TradeSelectionListsComeFromTheSegmentsTradesAndMasters()
    {
        // The delete runs before the insert and again in finally, so neither an earlier failed run
        // nor a failing assertion leaves ACTEST trades behind.
        const string clean = "delete from trans_exchangetrades where exchangetrades_customerid='ACTEST'";
        Browser.Scalar(clean);
        Browser.Scalar("insert into trans_exchangetrades (exchangetrades_companyid, exchangetrades_segment, exchangetrades_tradedate, exchangetrades_customerid, exchangetrades_customerucc, exchangetrades_ordernumber, exchangetrades_terminalid, exchangetrades_ctclid) values ('COM0000001', 13, '2001-01-01', 'ACTEST', 'ACU91', 'ACO91', 'ACT91', 'ACC91'), ('COM0000001', 12, '2001-01-01', 'ACTEST', 'ACU92', 'ACO92', 'ACT92', 'ACC92')");
        try
        {
            var b = Browser.SignedIn("NSE-CDX");
            // The typed text is each value's first four characters, which both inserted trades
            // share. The single expected row therefore shows that the list keeps the segment 13
            // trade and drops the segment 12 one.
            foreach (var (criterion, value) in new[] { ("OrdernoCriteria", "ACO91"), ("TerminalIdCriteria", "ACT91"), ("CTCLIdCriteria", "ACC91"), ("CliCustomerucc", "ACU91") })
                Assert.Equal([[value, value]], List(b, "ShowClientFORMarginStocks", criterion, value[..4]));
            string series = Browser.Scalar("select equity_seriesid::text from master_equity where equity_tickersymbol='USDINR'").ToString();
            Assert.Equal([["USDINR FUT", series]], List(b, "ShowClientFORMarginStocks", "ScripsExchange", "usd"));
            string product = Browser.Scalar("select products_id::text from master_products where products_shortname='USDINR'").ToString();
            Assert.Equal([["US Dollar Indian Rupee [USDINR]", product]], List(b, "ShowClientFORMarginStocks", "Product", "usd"));
        }
        finally
        {
            Browser.Scalar(clean);
        }
    }

    [Fact]
    public void TypedTextIsOnlyAValueAndSignedOutUsersGetNothing()
    {
        var b = Browser.SignedIn("NSE-CM");
        // Quoted text must match as plain text and so find nothing; an unknown list name and a
        // browser that never signed in also get an empty reply.
        Assert.Empty(List(b, "GroupHrchyCH", "", "' or ''='"));
        Assert.Empty(List(b, "GenericAjaxList", "Unknown", ""));
        Assert.Empty(List(new Browser(), "ShowClientFORMarginStocks", "Clients", "a"));
    }
}
