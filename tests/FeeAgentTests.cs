/*
 * Exercises the fee setup page and the agent contact page through Browser, checking both what the
 * pages render and what lands in config_settlementfee and tbl_master_contact. Fee tests are keyed
 * by a start date: each first clears its own date with NewFeeDate, posts through AddFee or the
 * edit page, and reads the saved row back through FeeRow as one pipe-joined string. Agent tests
 * clear their test codes before adding or editing a contact.
 */
using Xunit;

namespace BackOffice.Tests;

public class FeeAgentTests
{
    /// <summary>
    /// concat_ws skips null arguments, so a null column would shift every later field; the expected
    /// strings therefore assume each listed column is set. The last field is t only when both the
    /// creating user and the creation time were recorded.
    /// </summary>
    const string FeeRow = "select concat_ws('|', settlementfee_segmentid, settlementfee_groupcode, settlementfee_assettype, settlementfee_producttype, settlementfee_productid, settlementfee_exchangeid, settlementfee_tradetype, settlementfee_trantype, settlementfee_rate, settlementfee_ratetype, settlementfee_calculateon, settlementfee_decimals, settlementfee_roundoff, settlementfee_minperunit, settlementfee_maxperunit, settlementfee_chargecurrency, settlementfee_stapplicable, settlementfee_createuser is not null and settlementfee_createtime is not null) from config_settlementfee where settlementfee_datefrom = $1::timestamp";

    /// <summary>
    /// The query is escaped because it travels inside the q parameter; unescaped, the equals sign
    /// in id=ADD would break it.
    /// </summary>
    static Browser Open(string page, string query, string segment = "DGCX-COMM") =>
        Browser.SignedIn(segment).Get("Default.aspx?go=" + page + "&q=" + Uri.EscapeDataString(query));

    static long Count(string sql, object value) => (long)Browser.Scalar(sql, value);

    /// <summary>
    /// Each fee test uses a start date of its own, so clearing it touches no other test's rows.
    /// </summary>
    static void NewFeeDate(string date) => Browser.Scalar("delete from config_settlementfee where settlementfee_datefrom = $1::timestamp", date);

    /// <summary>
    /// Opens the add page and posts Save with rate 0.75 and the given start date, followed by the
    /// test's own fields.
    /// </summary>
    static Browser AddFee(string date, params (string, string)[] fields) =>
        Open("DGCX.aspx", "id=ADD").Post("Button1", [("TxtFeeRate", "0.75"), ("dtFrom", date), .. fields]);

    [Fact]
    public void AddingAFeeSavesItAndTheSameDateIsRefused()
    {
        NewFeeDate("2001-02-01");
        // Segment 13 is posted, yet the saved row carries 14, the segment of the signed-in page.
        var b = AddFee("01-02-2001", ("ddlsegment", "13"), ("txtGroup", "Premium Brokerage[BG02]"), ("txtGroup_hidden", "BG02"), ("ddlAssetType", "COM"), ("ddlProductType", "FUT"), ("Scrip", "radScripSelected"),
            ("TxtProduct_hidden", "1"), ("TxtExchange_hidden", "4"), ("DdlTradeType", "2"), ("ddlTransactionType", "1"), ("ddlcalculatedOn", "2"), ("DdlDecimalPoint", "3"), ("TxtMinAmount", "5"), ("TxtCurrency_hidden", "4"));
        Assert.Contains("<script>winclose();</script>", b.Html);
        // With rate type 1 the posted decimal point 3 and minimum 5 are not kept: decimals,
        // round-off, minimum and maximum are all stored as 0.
        Assert.Equal("14|BG02|COM|FUT|1|4|2|1|0.75|1|2|0|0|0|0|4|1|t", Browser.Scalar(FeeRow, "2001-02-01"));
        // Same group, asset, product, exchange, trade type and transaction type on the same date
        // as the fee just saved.
        b = AddFee("01-02-2001", ("txtGroup_hidden", "BG02"), ("ddlAssetType", "COM"), ("ddlProductType", "FUT"), ("Scrip", "radScripSelected"), ("TxtProduct_hidden", "1"),
            ("TxtExchange_hidden", "4"), ("DdlTradeType", "2"), ("ddlTransactionType", "1"), ("TxtFeeRate", "0.9"));
        Assert.Contains("<script>ALERT('');</script>", b.Html);
        Assert.DoesNotContain("winclose();</script>", b.Html);
        // The refused duplicate leaves the single row.
        Assert.Equal(1, Count("select count(*) from config_settlementfee where settlementfee_datefrom = $1::timestamp", "2001-02-01"));
    }

    [Fact]
    public void AFeeWithoutExchangeIsRefusedOnTheSameDateToo()
    {
        NewFeeDate("2001-02-02");
        Assert.Contains("winclose();", AddFee("02-02-2001").Html);
        // The second plain fee matches the first despite a different rate, so it is refused, while
        // changing the transaction type makes the third one distinct; two rows remain.
        Assert.Contains("ALERT('');", AddFee("02-02-2001", ("TxtFeeRate", "1")).Html);
        Assert.Contains("winclose();", AddFee("02-02-2001", ("ddlTransactionType", "2")).Html);
        Assert.Equal(2, Count("select count(*) from config_settlementfee where settlementfee_datefrom = $1::timestamp", "2001-02-02"));
    }

    [Fact]
    public void RateTypeRebindsCalculatedOnAndPercentageSavesTheEnteredLimits()
    {
        NewFeeDate("2001-02-03");
        // Posting the rate-type list with value 2 reloads the page with the calculated-on choices
        // for that type.
        var b = Open("DGCX.aspx", "id=ADD").Post("ddlRateType|", ("ddlRateType", "2"));
        Assert.Matches("<select name=\"ddlcalculatedOn\"[^>]*>\\s*<option value=\"3\">Market-Value</option>\\s*<option value=\"4\">Unit-Price", b.Html);
        Assert.Contains("HideAfterReload();", b.Html);
        // The calculated-on choice is posted under ddlcalculatedOn1 here; the saved calculate-on
        // value 4 shows it is taken from that field.
        b.Post("Button1", ("TxtFeeRate", "0.3"), ("ddlcalculatedOn1", "4"), ("DdlDecimalPoint", "2"), ("DdlroundPattern", "3"), ("TxtMinAmount", "1.5"), ("TxtMaxAmount", "9"), ("dtFrom", "03-02-2001"));
        Assert.Contains("winclose();", b.Html);
        // Only rate inputs were chosen, so asset and product fall back to ANY, ids to 0 and group
        // to empty, while the percentage type keeps decimals 2, round-off 3 and limits 1.5 and 9.
        Assert.Equal("14||ANY|ANY|0|0|0|0|0.3|2|4|2|3|1.5|9|0|1|t", Browser.Scalar(FeeRow, "2001-02-03"));
        b.Post("ddlRateType|", ("ddlRateType", "1"));
        Assert.Matches("<select name=\"ddlcalculatedOn\"[^>]*>\\s*<option value=\"1\">Lots</option>", b.Html);
    }

    [Fact]
    public void EditingAFeeFillsItBackAndSavesTheChanges()
    {
        NewFeeDate("2001-02-04");
        // Inserted directly, without creating user or time, so the row read back later ends in f.
        int id = (int)Browser.Scalar("insert into config_settlementfee (settlementfee_companyid, settlementfee_segmentid, settlementfee_groupcode, settlementfee_assettype, settlementfee_producttype, settlementfee_productid, settlementfee_exchangeid, settlementfee_tradetype, settlementfee_trantype, settlementfee_rate, settlementfee_ratetype, settlementfee_calculateon, settlementfee_decimals, settlementfee_roundoff, settlementfee_minperunit, settlementfee_maxperunit, settlementfee_chargecurrency, settlementfee_stapplicable, settlementfee_datefrom) values ('COM0000001', 14, 'BG02', 'COM', 'OPT', '8', '4', 3, 2, 0.02, 2, 4, 2, 2, 0.5, 10, '4', 0, '2001-02-04') returning settlementfee_id");
        var b = Open("DGCX.aspx", "id=" + id);
        // The edit page shows stored codes as their names, the start date as day-month-year and
        // disabled, and selects the stored product type OPT, calculated-on 4 and round-off 2.
        foreach (var v in new[] { "value=\"Premium Brokerage[BG02]\"", "value=\"Gold Mini[GOLDM]\"", "value=\"Dubai Gold and Commodities Exchange[DGCX]\"", "value=\"UAE Dirham[AED]\"", "value=\"0.02\"", "value=\"0.5\"", "value=\"10\"",
            "value=\"04-02-2001\" name=\"dtFrom\" disabled", "<script>Scrip('b');</script>", "<script>OnTaxChangedFromPage('2');</script>", "selected=\"selected\" value=\"OPT\"", "selected=\"selected\" value=\"4\">Unit-Price", "selected=\"selected\" value=\"2\">Higher" })
            Assert.Contains(v, b.Html);
        // Choosing all scrips and clearing the exchange saves product and exchange as 0, and rate
        // type 1 puts decimals, round-off and limits back to 0, while currency 4 stays.
        b.Post("Button1", ("dtFrom", null), ("TxtFeeRate", "0.04"), ("ddlRateType", "1"), ("ddlcalculatedOn", "1"), ("Scrip", "radScripAll"), ("TxtExchange_hidden", ""));
        Assert.Contains("winclose();", b.Html);
        Assert.Equal("14|BG02|COM|OPT|0|0|3|2|0.04|1|1|0|0|0|0|4|0|f", Browser.Scalar(FeeRow, "2001-02-04"));
        // Editing records the modifying user and date.
        Assert.Equal(1, Count("select count(*) from config_settlementfee where settlementfee_id = $1 and settlementfee_modifyuser > 0 and settlementfee_modifydate is not null", id));
        // A rate written as 1e2 is refused with an alert, and the rate saved before, 0.04, stays.
        b.Get("src/DGCX.aspx?id=" + id).Post("Button1", ("TxtFeeRate", "1e2"));
        Assert.Contains("<script>alert('", b.Html);
        Assert.DoesNotContain("winclose();</script>", b.Html);
        Assert.Contains("|0.04|", (string)Browser.Scalar(FeeRow, "2001-02-04"));
    }

    [Fact]
    public void AFeeThatCannotBeSavedShowsWhy()
    {
        NewFeeDate("2001-02-05");
        var b = AddFee("05-02-2001", ("TxtFeeRate", "1e2"));
        Assert.Contains("<script>alert('", b.Html);
        Assert.DoesNotContain("winclose();</script>", b.Html);
        // The refused add leaves no row for the date.
        Assert.Equal(0, Count("select count(*) from config_settlementfee where settlementfee_datefrom = $1::timestamp", "2001-02-05"));
    }

    [Fact]
    public void SegmentThreeDisablesTheGroupAndTheCallbackAnswersItsList()
    {
        // Opened in another segment, where the group box must come out disabled.
        var b = Open("DGCX.aspx", "id=ADD", "NSE-CDX");
        Assert.Matches("<input[^>]*name=\"txtGroup\" disabled=\"disabled\"", b.Html);
        Assert.Contains("function CallServer(arg, context)", b.Html);
        // A page callback posted with this parameter is expected back at the end of the response.
        b.Post("", ("__CALLBACKID", "__Page"), ("__CALLBACKPARAM", "Scrips~1;Gold,8;Gold Mini"));
        Assert.EndsWith("Scrips~1;Gold,8;Gold Mini", b.Html);
        // Takes the text from the group input's name up to the end of its tag, so only that tag's
        // attributes are searched.
        Assert.DoesNotContain("disabled", Open("DGCX.aspx", "id=ADD").Html.Split("name=\"txtGroup\"")[1].Split('>')[0]);
    }

    [Fact]
    public void AddingAnAgentOpensItsEditPageAndAUsedCodeIsRefused()
    {
        // Removes both test codes so the add below can use FATST1 again.
        Browser.Scalar("delete from tbl_master_contact where cnt_shortname in ('FATST1', 'FATST2')");
        var b = Open("HRrecruitmentagent_general.aspx", "id=ADD");
        // A new agent starts with salutation 24 and legal status 3 selected, and has no bank
        // details section yet.
        Assert.Matches("selected=\"selected\" value=\"24\">M/s.[\\s\\S]*selected=\"selected\" value=\"3\">Company", b.Html);
        Assert.DoesNotContain("<legend>Bank Details", b.Html);
        b.Post("btnSave", ("txtFirstName", "Fee Agent"), ("txtCode", "FATST1"), ("cmbBranch", "2"), ("cmbSource", "2"), ("cmbContactStatus", "3"), ("DateOfIncoorporation", "05-03-2010"));
        string id = (Browser.Scalar("select cnt_id::text from tbl_master_contact where cnt_shortname = 'FATST1'") as string);
        // Saving redirects to the edit page of the new contact, which now shows the bank details
        // section.
        Assert.EndsWith("HRrecruitmentagent_general.aspx?id=" + id, b.Url.PathAndQuery);
        Assert.Contains(">FEE AGENT   [FATST1]</span>", b.Html);
        Assert.Contains("<legend>Bank Details", b.Html);
        // The internal id is RAG plus seven digits; then come type RA, salutation 24, branch 2,
        // source 2, status 3, legal status 3 and the incorporation date stored as the date of
        // birth.
        Assert.Matches("^RAG\\d{7}\\|RA\\|24\\|2\\|2\\|3\\|3\\|2010-03-05$", (string)Browser.Scalar("select concat_ws('|', cnt_internalid, cnt_contacttype, cnt_salutation, cnt_branchid, cnt_contactsource, cnt_contactstatus, cnt_legalstatus, cnt_dob::date) from tbl_master_contact where cnt_id = $1::int", id));
        // The same code in lower case counts as taken.
        b = Open("HRrecruitmentagent_general.aspx", "id=ADD").Post("btnSave", ("txtFirstName", "Other"), ("txtCode", "fatst1"));
        Assert.Contains("alert('Code Already Exists !')", b.Html);
        Assert.Equal(1, Count("select count(*) from tbl_master_contact where lower(cnt_shortname) = $1", "fatst1"));
    }

    [Fact]
    public void EditingAnAgentFillsEveryFieldBackAndSaves()
    {
        Browser.Scalar("delete from tbl_master_contact where cnt_shortname in ('FATST1', 'FATST2')");
        // Creates the contact through the database function so the edit page has a stored agent to
        // load.
        Browser.Scalar("select contactinsert('Vendor', '', '4', 'Edit Agent', '', '', 'FATST2', '3', '', '', '2012-07-09', '', '4', '', '', '', '', '', '', '', '', '', '', '3', 'Rahul', 'RA', '2', '1', '', '', '')");
        int id = (int)Browser.Scalar("select cnt_id from tbl_master_contact where cnt_shortname = 'FATST2'");
        var b = Open("HRrecruitmentagent_general.aspx", "id=" + id);
        foreach (var v in new[] { ">EDIT AGENT   [FATST2]</span>", "value=\"Edit Agent\"", "value=\"FATST2\"", "value=\"Rahul\"", "value=\"09-07-2012\"", "selected=\"selected\" value=\"4\">Dr.",
            "selected=\"selected\" value=\"3\">Kolkata", "selected=\"selected\" value=\"3\">Walk-in", "selected=\"selected\" value=\"2\">Inactive", "selected=\"selected\" value=\"4\">Partnership Firm" })
            Assert.Contains(v, b.Html);
        b.Post("btnSave", ("txtFirstName", "Edited Agent"), ("CmbSalutation", "1"), ("cmbContactStatus", "1"), ("DateOfIncoorporation", "10-11-2013"), ("cmbLegalStatus", "2"));
        // The lastmodifyuser condition makes the query return null, and the assertion fail, unless
        // the save recorded a modifying user; type RA and branch 3 are kept.
        Assert.Equal("Edited Agent|FATST2|1|1|2|2013-11-10|RA|3", Browser.Scalar("select concat_ws('|', cnt_firstname, cnt_shortname, cnt_salutation, cnt_contactstatus, cnt_legalstatus, cnt_dob::date, cnt_contacttype, cnt_branchid) from tbl_master_contact where cnt_id = $1 and lastmodifyuser > 0", id));
        // An empty incorporation date is accepted and the new name still saves.
        b.Get("src/HRrecruitmentagent_general.aspx?id=" + id).Post("btnSave", ("txtFirstName", "Undated Agent"), ("DateOfIncoorporation", ""));
        Assert.Equal("Undated Agent", Browser.Scalar("select cnt_firstname from tbl_master_contact where cnt_id = $1", id));
        // The date box then renders with no value.
        Assert.Contains("<input type=\"text\" name=\"DateOfIncoorporation\" id=\"DateOfIncoorporation\" />", b.Get("src/HRrecruitmentagent_general.aspx?id=" + id).Html);
    }
}
