/*
 * Tests the page that moves one client's trades to another client. Before each test, Reset clears
 * earlier test rows and inserts fresh exchange trades with matching customer-trade rows. Tests
 * post filters to the page and read the trade numbers back from the grid with Trades. After
 * changes, they read each trade's owner with Client and the change log with direct queries. Row
 * finds the grid checkbox for a trade so selection posts can tick it. Script runs the page's
 * inline script so client-side state can be checked.
 */
using System.Net;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Xunit;

namespace BackOffice.Tests;

public class TradeChangeTests
{
    const string Reset = @"delete from trans_tradechangelog where tradechangelog_fromclient like 'TCX%';
delete from trans_customertrades where customertrades_customerid like 'TCX%';
delete from trans_exchangetrades where exchangetrades_tradenumber like 'XT%';
with s as (select e.exch_internalid seg, m.settlements_number n, m.settlements_typesuffix t, case when e.exch_internalid = 11 then m.settlements_startdatetime::date else current_date end d
    from master_settlements m join tbl_master_companyexchange e on e.exch_exchangesegmentid = m.settlements_exchangesegmentid where e.exch_internalid in (11, 12)),
  x as (insert into trans_exchangetrades (exchangetrades_companyid, exchangetrades_segment, exchangetrades_settlementnumber, exchangetrades_settlementtype, exchangetrades_tradedate, exchangetrades_tradeentrytime,
      exchangetrades_customerucc, exchangetrades_customerid, exchangetrades_productseriesid, exchangetrades_ordernumber, exchangetrades_tradenumber, exchangetrades_terminalid, exchangetrades_ctclid, exchangetrades_buysell, exchangetrades_quantity, exchangetrades_unitprice)
    select 'COM0000001', s.seg, s.n, s.t, s.d, s.d + v.tm::time, v.u, v.c, (select equity_seriesid from master_equity where equity_tickersymbol = v.sym and equity_exchsegmentid = v.xs), v.o, v.k, v.term, v.ct, v.bs, v.q, v.p
    from s join (values (11, 1, 'RELIANCE', 'XT1', 'XO1', '09:30:00', 'TX01', 'TCX0000001', 'XM1', 'XC1', 'B', 100, 2500), (11, 1, 'RELIANCE', 'XT2', 'XO2', '10:30:00', 'TX01', 'TCX0000001', 'XM1', 'XC1', 'S', 40, 2520),
      (11, 1, 'INFY', 'XT3', 'XO3', '14:00:00', '10001', 'TCX0000001', 'XM2', 'XC2', 'B', 20, 1500), (11, 1, 'INFY', 'XT9', 'XO9', '11:00:00', 'TX03', 'TCX0000003', 'XM2', 'XC2', 'B', 5, 1500),
      (12, 2, 'RELIANCE', 'XT4', 'XO4', '09:40:00', 'TX01', 'TCX0000001', 'XM1', 'XC1', 'B', 250, 2530), (12, 2, 'NIFTY', 'XT5', 'XO5', '09:45:00', 'TX01', 'TCX0000001', 'XM1', 'XC1', 'S', 50, 22000))
      v(seg, xs, sym, k, o, tm, u, c, term, ct, bs, q, p) on v.seg = s.seg
    returning exchangetrades_id, exchangetrades_customerid, exchangetrades_tradenumber)
insert into trans_customertrades (customertrades_exchangetradesid, customertrades_customerid, customertrades_contractnotenumber)
select exchangetrades_id, exchangetrades_customerid, case when exchangetrades_tradenumber = 'XT9' then 'XCN1' end from x";

    /// <summary>
    /// Moves from TCX0000001 to TCX0000002; the display names only appear in the page title.
    /// </summary>
    static readonly (string, string)[] Clients = [("txtClientFrom", "Test From"), ("txtClientFrom_hidden", "TCX0000001"), ("txtClientTo", "Test To"), ("txtClientTo_hidden", "TCX0000002")];

    /// <summary>
    /// xUnit builds a new instance for each test, so Reset runs before every test.
    /// </summary>
    public TradeChangeTests() => Browser.Scalar(Reset);

    static Browser Open(string segment = "NSE-CM") => Browser.SignedIn(segment).Get("Default.aspx?go=changeclienttradesNSE.aspx&q=");

    /// <summary>
    /// Lists every XT trade cell in page order. The single \d covers XT1 to XT9, all that Reset
    /// inserts.
    /// </summary>
    static string Trades(Browser b) => string.Join(",", Regex.Matches(b.Html, "<td>(XT\\d)</td>").Select(m => m.Groups[1].Value));

    /// <summary>
    /// Captures the checkbox name in the same table row as the trade's cell. The lookahead stops at
    /// &lt;/tr&gt; so the match cannot reach into a later row. It yields "" when the trade is not
    /// shown.
    /// </summary>
    static string Row(Browser b, string trade) => Regex.Match(b.Html, "name=\"([^\"]*chkSelect)\"(?:(?!</tr>).)*<td>" + trade + "</td>", RegexOptions.Singleline).Groups[1].Value;

    // Runs the page's own script on a bare stand-in for the document, as the browser runs it.
    static Jint.Engine Script(Browser b)
    {
        // getElementById caches one object per id, so state such as style.display persists across
        // calls and can be read back afterwards.
        var js = new Jint.Engine();
        js.Execute("var e = {}, document = { getElementById: function (i) { return e[i] || (e[i] = { value: '', style: {}, options: [] }); } }; function alert() {}");
        return js.Execute(Regex.Match(b.Html, "<script type=\"text/javascript\">(.*?)</script>", RegexOptions.Singleline).Groups[1].Value);
    }

    /// <summary>
    /// Reads the trade's current owner. A trade number missing from the customer trades gives null.
    /// </summary>
    static string Client(string trade) => (string)Browser.Scalar("select customertrades_customerid from trans_customertrades join trans_exchangetrades on exchangetrades_id = customertrades_exchangetradesid where exchangetrades_tradenumber = $1", trade);

    [Fact]
    public void ShowListsTheFromClientsTradesOfTheDay()
    {
        var b = Open().Post("btnShow", Clients);
        Assert.Matches("fngridbind\\(' Trade Change From Test From To Test To For \\d\\d-\\w{3}-\\d{4}'\\)", b.Html);
        Assert.Equal("XT3,XT1,XT2", Trades(b));
        Assert.Contains("<span id=\"grdtradechange_ctl02_lblqty\">20</span>", b.Html);
        Assert.Contains("fngridbind(' Trade Change From D\\u0027Souza To", b.Post("btnShow", [.. Clients, ("txtClientFrom", "D'Souza")]).Html);
    }

    [Theory]
    [InlineData("scrip=rdbScripSelected;HiddenField_ScripsExchange=1", "XT1,XT2")]
    [InlineData("ord=rdbOrderSelected;HiddenField_OrdernoCriteria='XO2','XO3'", "XT3,XT2")]
    [InlineData("ter=rdbTerminalSelected;HiddenField_TerminalIdCriteria='XM2'", "XT3")]
    [InlineData("ctcl=rdbCTCLSelected;HiddenField_CTCLIdCriteria='XC1'", "XT1,XT2")]
    [InlineData("acc=rdSeclectedAccode;HiddenField_CliCustomerucc='TX01'", "XT1,XT2")]
    [InlineData("txtfromtime=10:00:00;txttotime=23:59:59", "XT3,XT2")]
    [InlineData("txtmktpricefrom=2000;txtmktpriceto=2510", "XT1")]
    [InlineData("tt=rdbtradetypesell", "XT2")]
    [InlineData("tt=rdbtradetypebuy;act=rdbProACType", "XT3")]
    [InlineData("act=rdbCliACType;so=rdSororder2", "XT1,XT2")]
    [InlineData("so=rdSororder3", "XT1,XT2,XT3")]
    public void FiltersAndSortOrderNarrowTheTrades(string fields, string expected)
    {
        // Each case is "name=value" pairs joined by ';'. For example, a price range of 2000 to
        // 2510 keeps XT1 at 2500 and drops XT2 at 2520 and XT3 at 1500.
        var values = fields.Split(';').Select(f => (f.Split('=')[0], f.Split('=')[1]));
        Assert.Equal(expected, Trades(Open().Post("btnShow", [.. Clients, .. values])));
    }

    [Fact]
    public void FoSegmentFiltersByInstrumentAndFoIdentifier()
    {
        // This segment shows the segment 12 trades, XT5 before XT4.
        var b = Open("NSE-FO").Post("btnShow", Clients);
        Assert.Equal("XT5,XT4", Trades(b));
        Assert.Equal("XT5", Trades(b.Post("btnShow", [.. Clients, ("fo", "rdbAssets"), ("HiddenField_SelectedFOIdentifier", "FUTIDX")])));
        Assert.Equal("XT4", Trades(b.Post("btnShow", [.. Clients, ("fo", "rdbscrips"), ("ins", "rdInstrumentSelected"), ("HiddenField_Instrument", "3,4"), ("HiddenField_SelectedFOIdentifier", "FUTSTK")])));
    }

    [Fact]
    public void MissingClientNothingFoundAndContractNoteAlert()
    {
        var b = Open();
        // An empty from or to client id gives status 4 for both Show and Excel. An unknown client
        // gives 2 and TCX0000003 gives 3. A sell plus pro filter that matches nothing gives 2 on
        // generate as well.
        Assert.Contains("alertstatus('4');", b.Post("btnShow", ("txtClientTo_hidden", "")).Html);
        Assert.Contains("alertstatus('4');", b.Post("btnexcelopen", ("txtClientFrom_hidden", "")).Html);
        Assert.Contains("alertstatus('2');", b.Post("btnShow", [.. Clients, ("txtClientFrom_hidden", "TCX0000009")]).Html);
        Assert.Contains("alertstatus('3');", b.Post("btnShow", [.. Clients, ("txtClientFrom_hidden", "TCX0000003")]).Html);
        Assert.Contains("alertstatus('3');", b.Post("btngeneratetrade", [.. Clients, ("txtClientFrom_hidden", "TCX0000003")]).Html);
        Assert.Contains("alertstatus('2');", b.Post("btngeneratetrade", [.. Clients, ("tt", "rdbtradetypesell"), ("act", "rdbProACType")]).Html);
        Assert.Equal("TCX0000003", Client("XT9"));
    }

    [Fact]
    public void NothingFoundHidesTheGridOfTheEarlierShow()
    {
        var b = Open().Post("btnShow", Clients).Post("btnShow", [.. Clients, ("txtClientFrom_hidden", "TCX0000009")]);
        Assert.Contains("alertstatus('2');", b.Html);
        // Replays the page's own calls in order and checks that the grid from the earlier Show
        // ends up hidden.
        Assert.Equal("none", Script(b).Execute("fngridbind('');alertstatus('2')").Evaluate("g('divGrid').style.display").ToString());
    }

    [Fact]
    public void FoAllAfterASelectionShowsEveryUnderlyingAndInstrumentAgain()
    {
        var b = Open("NSE-FO");
        var js = Script(b);
        foreach (var (fo, all) in new[] { ("rdbAssets", "rdbunderlyingall"), ("rdbscrips", "rdInstrumentAll") })
        {
            // Feeds a product reply to the page's callback handler, then runs the "all" radio's
            // onclick. Show must return both trades with the identifier the script leaves in the
            // hidden field.
            js.Execute("ReceiveServerData('Product~1,3~FUTSTK');" + WebUtility.HtmlDecode(Regex.Match(b.Html, "id=\"" + all + "\"[^>]*onclick=\"([^\"]*)\"").Groups[1].Value));
            Assert.Equal("XT5,XT4", Trades(b.Post("btnShow", [.. Clients, ("fo", fo), ("HiddenField_SelectedFOIdentifier", js.Evaluate("g('HiddenField_SelectedFOIdentifier').value").ToString())])));
        }
    }

    [Fact]
    public void ExcelSendsCompanyTitleRowsAndFooter()
    {
        var b = Open().Post("btnexcelopen", Clients);
        // The response body is an xlsx file. It holds the company in row 1, the title in row 2,
        // headers in row 6 and XT3 first in row 7, with XT2 in row 9 and the footer in row 12.
        var s = new XLWorkbook(new MemoryStream(b.Body)).Worksheet(1);
        Assert.Equal("Demo Broking Ltd", s.Cell(1, 1).GetString());
        Assert.StartsWith("Trade Change From Test From To Test To For ", s.Cell(2, 1).GetString());
        Assert.Equal("Scrip|Order No.|Trade No.|Trade Time|Terminal Id|CTCL Id|Flag|A/c Code|Quantity|Mkt Price", string.Join("|", s.Row(6).Cells(1, 10).Select(c => c.GetString())));
        Assert.Equal("INFY EQ|XO3|XT3|14:00:00|XM2|XC2|B|10001|20.00|1,500.00", string.Join("|", s.Row(7).Cells(1, 10).Select(c => c.GetString())));
        Assert.Equal("XT2", s.Cell(9, 3).GetString());
        Assert.Contains("End Of Report", s.Cell(12, 1).GetString());
    }

    [Fact]
    public void ChangeSelectedThenAllMovesTheTradesAndLogsThem()
    {
        var b = Open().Post("btnShow", Clients);
        Assert.Contains("alert('Please Check Atleast One!');", b.Post("btnChangeSelected").Html);
        // Only XT2 is ticked, with report-to-exchange on. It alone moves, and a single log row
        // records the flag as true.
        b.Post("btnChangeSelected1", (Row(b, "XT2"), "on"), ("ChkExchange", "on"));
        Assert.Contains("alertstatus('1');", b.Html);
        Assert.Equal("TCX0000002|TCX0000001|TCX0000001", Client("XT2") + "|" + Client("XT1") + "|" + Client("XT3"));
        Assert.Equal(1L, Browser.Scalar("select count(*) from trans_tradechangelog where tradechangelog_fromclient = 'TCX0000001' and tradechangelog_toclient = 'TCX0000002' and tradechangelog_rpttoexchange and tradechangelog_createuser = 1"));
        Assert.Contains("alertstatus('5');", b.Post("btnCancel").Html);
        // A null value leaves ChkExchange out of the post. The remaining two trades move, each
        // logged with the flag false.
        Assert.Contains("alertstatus('1');", b.Post("btnChangeAll", ("ChkExchange", null)).Html);
        Assert.Equal("TCX0000002|TCX0000002", Client("XT1") + "|" + Client("XT3"));
        Assert.Equal(2L, Browser.Scalar("select count(*) from trans_tradechangelog where tradechangelog_fromclient = 'TCX0000001' and not tradechangelog_rpttoexchange"));
        // With nothing left to move, a second change-all does not report success.
        Assert.DoesNotContain("alertstatus('1');", b.Post("btnChangeAll1").Html);
        Assert.Contains("alertstatus('1');", Open("NSE-FO").Post("btngeneratetrade", Clients).Html);
        Assert.Equal("TCX0000002|TCX0000002", Client("XT4") + "|" + Client("XT5"));
    }

    [Fact]
    public void MovedTradesExportUnderTheirNewClient()
    {
        Assert.Contains("alertstatus('1');", Open().Post("btnShow", Clients).Post("btnChangeAll").Html);
        string day = (string)Browser.Scalar("select to_char(exchangetrades_tradedate, 'DD-MM-YYYY') from trans_exchangetrades where exchangetrades_tradenumber = 'XT1'");
        // Exports one day's TRADE file for a client through customfiles.aspx.
        string File(string client) => Browser.SignedIn().Get("Default.aspx?go=customfiles.aspx&q=").Post("btnshow", ("dtfrom", day), ("dtto", day), ("txtClient_hidden", client), ("cmbfiletype", "TRADE")).Html;
        Assert.Matches(",XT1,TX01,TCX0000002,.*\n.*,XT2,TX01,TCX0000002,.*\n.*,XT3,10001,TCX0000002,", File("TCX0000002"));
        Assert.Contains("norecord();", File("TCX0000001"));
    }

    [Fact]
    public void SummariesCheckAllAndClearChecks()
    {
        var b = Open().Post("btnShow", Clients);
        // The summary page groups the three ticked trades by scrip; its total of 160 is 100 + 40 +
        // 20.
        b.Post("btnShowSumary", (Row(b, "XT1"), "on"), (Row(b, "XT2"), "on"), (Row(b, "XT3"), "on"));
        Assert.Contains("PopUpOpenForShowSummary();", b.Html);
        Assert.Matches("RELIANCE EQ</td><td[^>]*>S</td><td[^>]*>40</td>[\\s\\S]*Total :[\\s\\S]*>160</td>", b.Get("src/TradeChangeSummary.aspx").Html);
        b = Open().Post("btnShow", Clients).Post("grdtradechange$ctl01$chkAll|", ("grdtradechange$ctl01$chkAll", "on"));
        Assert.Equal(3, Regex.Matches(b.Html, "chkSelect\" checked").Count);
        // Unticking XT3 in the summary callback leaves only the two RELIANCE trades in the
        // returned data-jsprops and two rows still checked.
        b.Post("CbpComon|Summary", (Row(b, "XT3"), null));
        string props = System.Net.WebUtility.HtmlDecode(Regex.Match(b.Html, "data-jsprops=\"([^\"]*)\"").Groups[1].Value);
        Assert.Matches("RELIANCE EQ.*>B<.*>100<.*>2500<.*RELIANCE EQ.*>S<.*>40<.*>2520<", Regex.Unescape(props));
        Assert.DoesNotContain("INFY", props);
        Assert.Equal(2, Regex.Matches(b.Html, "chkSelect\" checked").Count);
        Assert.DoesNotMatch("chkSelect\" checked", b.Post("CbpComon|DeSelectAll").Html);
    }

    [Fact]
    public void SelectionListsAnswerTheCriteriaForTheHiddenFields()
    {
        // Posts a page callback; replies start with "0|".
        string Call(Browser b, string arg) => b.Post("", ("__CALLBACKID", "__Page"), ("__CALLBACKPARAM", arg)).Html;
        Assert.Equal("0|ScripsExchange~1,2", Call(Open(), "ScripsExchange~1;RELIANCE EQ,2;INFY EQ"));
        Assert.Equal("0|OrdernoCriteria~'XO1','XO2'", Call(Open(), "OrdernoCriteria~XO1;XO1,XO2;XO2"));
        Assert.Equal("0|TerminalIdCriteria~'XM1'", Call(Open(), "TerminalIdCriteria~XM1;XM1"));
        Assert.Equal("0|CliCustomerucc~'TX01'", Call(Open(), "CliCustomerucc~TX01;TX01"));
        // In the FO segment a scrip reply gains the FO identifier after the ids.
        Assert.Equal("0|ScripsExchangeFO~3~FUTSTK", Call(Open("NSE-FO"), "ScripsExchange~3;RELIANCE FUT"));
        Assert.Matches("^0\\|Product~1,3~FUTSTK$", Call(Open("NSE-FO"), "Product~4;RELIANCE"));
    }
}
