/*
 * Drives the asset-mapping, FX-rate and special DP-account popups through a signed-in Browser.
 * Each test checks both the script the page sends back and the rows the database holds afterwards.
 * Each test first deletes rows left by earlier runs, matched by a code prefix or a fixed rate
 * date. It then adds a row, posts a duplicate, edits the row and checks that refused posts changed
 * nothing. One Browser is reused within a test, so each Post acts on whatever page the previous
 * Get or Post left loaded.
 */
using Xunit;

namespace BackOffice.Tests;

public class PopupTests
{
    /// <summary>
    /// The query is escaped because it carries its own '&amp;' and '=', as in
    /// "id=Add&amp;dt=02/03/2001". Unescaped, those would split into separate Default.aspx
    /// parameters instead of reaching the popup through q.
    /// </summary>
    static Browser Open(string segment, string page, string query) => Browser.SignedIn(segment).Get("Default.aspx?go=" + page + "&q=" + Uri.EscapeDataString(query));

    /// <summary>
    /// Convert.ToInt64 lets the asserts compare against long literals such as 1L whatever numeric
    /// type Scalar returns for count(*).
    /// </summary>
    static long Count(string sql, params object[] values) => Convert.ToInt64(Browser.Scalar(sql, values));

    static readonly (string, string)[] Asset = [("txtasset", "Reliance Industries Ltd [RELIANCE]"), ("txtasset_hidden", "4"), ("txtexchange", "National Stock Exchange [NSE]"), ("txtexchange_hidden", "1"),
        ("txtcurrency", "Indian Rupee [INR]"), ("txtcurrency_hidden", "1~INR"), ("txtbroker", "Gulf Commodities Brokers [B0001]"), ("txtbroker_hidden", "BO~B0001~B0001~~BRK0000001"),
        ("txttrdlot", "1"), ("drpdownuom", "2"), ("txtqlot", "10"), ("dropdownuomqot", "1")];

    [Fact]
    public void AssetMappingAddsRefusesADuplicateEditsAndCloses()
    {
        // Every asset code these tests save starts with T7, so this delete clears only rows from
        // earlier runs.
        Browser.Scalar("delete from config_assetmap where assetmap_code like 'T7%'");
        var b = Open("NSE-CM", "Assetmapping.aspx", "id=Add");
        // The extra broker-code inputs are absent in this segment; the segment-47 test below
        // asserts the opposite.
        Assert.DoesNotContain("txtAarnaCode", b.Html);
        b.Post("btnYes", [.. Asset, ("txtastcode", "t7a"), ("txtRtsCode", "R1")]);
        Assert.Contains("alert('Successfully Saved'); parent.editwin.close();", b.Html);
        Assert.Contains("window.opener.PopulateGrid('Add')", b.Html);
        // Matching every column checks how hidden values are split. Broker
        // "BO~B0001~B0001~~BRK0000001" is stored as its last part 'BRK0000001', and currency
        // "1~INR" as '1'. If no row matches, the (int) cast of a null result throws and fails the
        // test.
        int id = (int)Browser.Scalar("select assetmap_id from config_assetmap where assetmap_code='T7A' and assetmap_productid='4' and assetmap_exchange='1' and assetmap_segment=1 and assetmap_broker='BRK0000001' and assetmap_quotecurrency='1' and assetmap_tradinglotuom=2 and assetmap_pricelot='10' and assetmap_pricelotuom=1 and assetmap_rtscode='R1' and assetmap_createuser=1");
        b.Post("btnYes", [.. Asset, ("txtastcode", "T7A")]);
        Assert.Contains("alert('This Combination Already Exist. !')", b.Html);
        Assert.Equal(1L, Count("select count(*) from config_assetmap where assetmap_code='T7A'"));
        b.Post("btnYes", [.. Asset, ("txtastcode", "T7B"), ("txtbroker", ""), ("txtbroker_hidden", "")]);
        int other = (int)Browser.Scalar("select assetmap_id from config_assetmap where assetmap_code='T7B' and assetmap_broker=''");
        // Broker text is typed but its hidden value is empty, and the row still saves with an
        // empty broker. The stored broker therefore comes from the hidden field, not the typed
        // text.
        b.Post("btnYes", [.. Asset, ("txtastcode", "T7C"), ("txtbroker", "Gulf"), ("txtbroker_hidden", "")]);
        Assert.Contains("alert('Successfully Saved')", b.Html);
        Assert.Equal(1L, Count("select count(*) from config_assetmap where assetmap_code='T7C' and assetmap_broker=''"));

        // Edit mode is opened directly under src/ with the numeric id. The inputs must show saved
        // values: the exchange as its short form rather than the posted full text, and the broker
        // as its code.
        b.Get("src/Assetmapping.aspx?id=" + id);
        foreach (var v in new[] { "Reliance Industries Ltd [RELIANCE]", "NSE", "Indian Rupee [INR]", "BRK0000001", "R1" })
            Assert.Contains("value=\"" + v + "\"", b.Html);
        // The UOM dropdown must preselect the value 2 saved by the add.
        Assert.Matches("drpdownuom[\\s\\S]*selected=\"selected\" value=\"2\"", b.Html);
        b.Post("btnYes", ("txtqlot", "25"));
        Assert.Contains("alert('Successfully Saved')", b.Html);
        Assert.Equal(1L, Count("select count(*) from config_assetmap where assetmap_id=$1 and assetmap_pricelot='25' and assetmap_broker='BRK0000001' and assetmap_modifyuser=1", id));
        b.Get("src/Assetmapping.aspx?id=" + other).Post("btnYes", ("txtastcode", "T7A"));
        Assert.Contains("alert('This Combination Already Exist. !')", b.Html);
        Assert.Equal("T7B", Browser.Scalar("select assetmap_code from config_assetmap where assetmap_id=$1", other));
        // The edit path trims and upper-cases as well: " t7d " is stored as 'T7D'.
        b.Post("btnYes", ("txtastcode", " t7d "));
        Assert.Equal("T7D", Browser.Scalar("select assetmap_code from config_assetmap where assetmap_id=$1", other));
        // btnNo only sends the close script back to the parent window.
        Assert.Contains("<script>parent.editwin.close();</script>", b.Post("btnNo").Html);
    }

    [Fact]
    public void AssetMappingInSegment47ShowsAndSavesTheBrokerCodes()
    {
        Browser.Scalar("delete from config_assetmap where assetmap_code like 'T7%'");
        var b = Open("DGCX-COMM", "Assetmapping.aspx", "id=Add");
        Assert.Contains("txtAarnaCode", b.Html);
        // The two segment-specific codes are saved into their own columns alongside the shared
        // fields.
        b.Post("btnYes", [.. Asset, ("txtastcode", "T7G"), ("txtAarnaCode", "AA1"), ("txtKGICode", "KG1")]);
        int id = (int)Browser.Scalar("select assetmap_id from config_assetmap where assetmap_code='T7G' and assetmap_segment=47 and assetmap_aarnacode='AA1' and assetmap_kgicode='KG1'");
        b.Get("src/Assetmapping.aspx?id=" + id);
        Assert.Contains("value=\"AA1\"", b.Html);
        b.Post("btnYes", ("txtMCXCode", "MC1"));
        Assert.Equal(1L, Count("select count(*) from config_assetmap where assetmap_id=$1 and assetmap_mcxcode='MC1' and assetmap_aarnacode='AA1' and assetmap_broker='BRK0000001'", id));
    }

    [Fact]
    public void AssetMappingSavedWithoutCurrencyOpensEmptyAndSavesAgain()
    {
        Browser.Scalar("delete from config_assetmap where assetmap_code like 'T7%'");
        var b = Open("DGCX-COMM", "Assetmapping.aspx", "id=Add").Post("btnYes", [.. Asset, ("txtcurrency", ""), ("txtcurrency_hidden", ""), ("txtastcode", "T7N")]);
        int id = (int)Browser.Scalar("select assetmap_id from config_assetmap where assetmap_code='T7N' and assetmap_quotecurrency=''");
        b.Get("src/Assetmapping.aspx?id=" + id);
        // With no saved currency, the edit page renders txtcurrency as a text input with no value
        // attribute before its id.
        Assert.Contains("<input type=\"text\" name=\"txtcurrency\" id", b.Html);
        Assert.Contains("alert('Successfully Saved')", b.Post("btnYes", ("txtqlot", "30")).Html);
        Assert.Equal(1L, Count("select count(*) from config_assetmap where assetmap_id=$1 and assetmap_quotecurrency='' and assetmap_pricelot='30'", id));
    }

    static readonly (string, string)[] Fx = [("txtFromCurrency", "US Dollar [USD]"), ("txtFromCurrency_hidden", "2~USD"), ("txtToCurrency", "Indian Rupee [INR]"), ("txtToCurrency_hidden", "1~INR"), ("txtFXRate", "83.25")];

    [Fact]
    public void FxRateAddsRefusesADuplicateAndEdits()
    {
        Browser.Scalar("delete from trans_fxrate where fxrate_date='2001-02-03'");
        var b = Open("NSE-CM", "FXRateEntryRootPopup.aspx", "id=Add&dt=02/03/2001");
        Assert.Contains("value=\"03-02-2001\"", b.Html);
        b.Post("btnSave", Fx);
        Assert.Contains("alert('Record Saved Successfully!!'); parent.editwin.close();", b.Html);
        // Besides the posted pair and rate, the row must carry a fixed exchange, the manual entry
        // type and the signed-in user as creator.
        Assert.Equal(1L, Count("select count(*) from trans_fxrate where fxrate_date='2001-02-03' and fxrate_fromcurrency=2 and fxrate_tocurrency=1 and fxrate_rate=83.25 and fxrate_exchange=6 and fxrate_entrytype='M' and fxrate_createuser=1"));
        b.Post("btnSave", [.. Fx, ("txtFromCurrency_hidden", "1"), ("txtToCurrency_hidden", "2")]);
        Assert.Contains("alert('Unable To Save Record. Record Already Exist!!!')", b.Html);
        Assert.Equal(1L, Count("select count(*) from trans_fxrate where fxrate_date='2001-02-03'"));

        // Edit mode takes the current pair and rate from the query string, and the rate date comes
        // back read-only.
        b.Get("src/FXRateEntryRootPopup.aspx?id=1&dt=02/03/2001&fcur=2&tcur=1&rt=83.25");
        Assert.Contains("value=\"US Dollar [USD]\"", b.Html);
        Assert.Contains("value=\"03-02-2001\" readonly", b.Html);
        b.Post("btnSave", ("txtFXRate", "84.5"));
        Assert.Contains("alert('Record Saved Successfully!!!')", b.Html);
        Assert.Equal(1L, Count("select count(*) from trans_fxrate where fxrate_date='2001-02-03' and fxrate_rate=84.5 and fxrate_modifyuser=1 and fxrate_modifydatetime > now() - interval '1 hour'"));
        // Changing the To currency to an id with no row on that date is refused, so an edit only
        // updates an existing pair.
        b.Post("btnSave", ("txtToCurrency_hidden", "3"));
        Assert.Contains("alert('This Combination does not Exist. !')", b.Html);
    }

    [Fact]
    public void PopupsWithoutASessionSendTheUserToSignIn()
    {
        // Without a session the asset popup redirects to the sign-in page, while the DP-account
        // popup answers with a SignOff script instead.
        Assert.Equal("/Default.aspx", new Browser().Get("src/Assetmapping.aspx?id=Add").Url.AbsolutePath);
        Assert.Contains("<script>SignOff();</script>", new Browser().Get("src/dpacc.aspx?id=ADD/9").Html);
        var b = Open("NSE-CM", "FXRateEntryRootPopup.aspx", "id=Add&dt=02/05/2001").EndSession().Post("btnSave", Fx);
        Assert.Equal("/Default.aspx", b.Url.AbsolutePath);
        Assert.Equal(0L, Count("select count(*) from trans_fxrate where fxrate_date='2001-02-05'"));
    }

    /// <summary>
    /// Each case blanks or corrupts one field of an otherwise valid post and expects the matching
    /// message. "2011/07/32" has no day 32, both hidden ids "2" and "2~USD" name the same currency,
    /// "US Dollar" is not an id, and "8x" is not a number.
    /// </summary>
    [Theory]
    [InlineData("", "2", "INR", "1", "04-02-2001", "1", "Please Select From Currency.")]
    [InlineData("USD", "2", "", "1", "04-02-2001", "1", "Please Select To Currency.")]
    [InlineData("USD", "2", "INR", "1", "", "1", "Please Select Rate Date.")]
    [InlineData("USD", "2", "INR", "1", "2011/07/32", "1", "Please Select Rate Date.")]
    [InlineData("USD", "2", "INR", "1", "04-02-2001", "", "Please Insert FX Rate.")]
    [InlineData("USD", "2", "USD", "2~USD", "04-02-2001", "1", "From Currency and To Currency can not be same.")]
    [InlineData("USD", "US Dollar", "INR", "1", "04-02-2001", "1", "Please Select Valid Currency.")]
    [InlineData("USD", "2", "INR", "1", "04-02-2001", "8x", "Please Insert Valid FX Rate.")]
    public void FxRateRefusesWithItsMessage(string from, string fromId, string to, string toId, string date, string rate, string message)
    {
        var b = Open("NSE-CM", "FXRateEntryRootPopup.aspx", "id=Add&dt=02/04/2001");
        b.Post("btnSave", ("txtFromCurrency", from), ("txtFromCurrency_hidden", fromId), ("txtToCurrency", to), ("txtToCurrency_hidden", toId), ("DtAddRateDate", date), ("txtFXRate", rate));
        Assert.Contains("alert('" + message + "');", b.Html);
        // The posted date is given day first, so this count covers the date each case would have
        // saved under.
        Assert.Equal(0L, Count("select count(*) from trans_fxrate where fxrate_date='2001-02-04'"));
    }

    [Fact]
    public void DpAccountAddsRefusesADuplicateAndEdits()
    {
        // All DP ids saved here start with T7, so this delete clears only this test's rows.
        Browser.Scalar("delete from master_specialdpaccount where specialdpaccount_dpid like 'T7%'");
        var b = Open("NSDL", "dpacc.aspx", "id=ADD/9");
        Assert.Contains("Demo Broking Ltd[IN300001]", b.Html);
        // The group list starts with All and follows it with the groups in the order shown.
        Assert.Matches("value=\"All\">All</option>\\s*<option value=\"DP01\">DP Standard</option>\\s*<option value=\"DP02\">DP Staff</option>", b.Html);
        Assert.Contains("CompanyDpDetail$NSDL", b.Html);
        (string, string)[] acc = [("txtid", "T7DP1"), ("txtname", "Demo Broking Ltd"), ("txtaccid", "T7ACC1"), ("txtaccname", "Pool"), ("txtcmbpid", "T7BP1"), ("txtcmcode", "CM7"), ("txttmcode", "TM7"), ("ddlcmpgroup", "DP01")];
        b.Post("Button1", [.. acc, ("hdn_IsValidate", "F")]);
        Assert.Equal(0L, Count("select count(*) from master_specialdpaccount where specialdpaccount_dpid='T7DP1'"));
        b.Post("Button1", [.. acc, ("hdn_IsValidate", "T")]);
        Assert.Contains("<script>parent.editwin.close();</script>", b.Html);
        Assert.DoesNotContain("Already Exists", b.Html);
        // The row must hold every posted field plus segment 15, creator 1 and a create time within
        // the last hour.
        int id = (int)Browser.Scalar("select specialdpaccount_id from master_specialdpaccount where specialdpaccount_dpid='T7DP1' and specialdpaccount_segmentid=15 and specialdpaccount_dpname='Demo Broking Ltd' and specialdpaccount_accountid='T7ACC1' and specialdpaccount_accountname='Pool' and specialdpaccount_cmbpid='T7BP1' and specialdpaccount_cmcode='CM7' and specialdpaccount_tmcode='TM7' and specialdpaccount_groupcode='DP01' and specialdpaccount_createuser=1 and specialdpaccount_createdatetime > now() - interval '1 hour'");
        b.Post("Button1", [.. acc, ("hdn_IsValidate", "T")]);
        Assert.Contains("alert('DPID,ACCID,CMBPID Combination Already Exists')", b.Html);
        Assert.Equal(1L, Count("select count(*) from master_specialdpaccount where specialdpaccount_dpid='T7DP1'"));

        b.Get("Default.aspx?go=dpacc.aspx&q=" + Uri.EscapeDataString("id=ADD/1"));
        Assert.Contains("Demo Broking Ltd[12000001]", b.Html);
        b.Post("Button1", [.. acc, ("txtaccid", "T7ACC2"), ("ddlcmpgroup", "All"), ("hdn_IsValidate", "T")]);
        int other = (int)Browser.Scalar("select specialdpaccount_id from master_specialdpaccount where specialdpaccount_accountid='T7ACC2' and specialdpaccount_segmentid=16 and specialdpaccount_groupcode='0'");

        Browser.Scalar("update master_specialdpaccount set specialdpaccount_createuser=2 where specialdpaccount_id=$1", id);
        b.Get("src/dpacc.aspx?id=" + id);
        Assert.Contains("value=\"T7ACC1\"", b.Html);
        Assert.Contains("selected=\"selected\" value=\"DP01\"", b.Html);
        // Switching the group back to All on edit also stores '0'.
        b.Post("Button1", ("txtaccname", "Pool 2"), ("ddlcmpgroup", "All"), ("hdn_IsValidate", "T"));
        Assert.Contains("<script>parent.editwin.close();</script>", b.Html);
        Assert.Equal(1L, Count("select count(*) from master_specialdpaccount where specialdpaccount_id=$1 and specialdpaccount_accountname='Pool 2' and specialdpaccount_groupcode='0' and specialdpaccount_modifyuser=1 and specialdpaccount_createuser=2", id));
        // Moving the second row onto T7ACC1 collides with the first row's DPID, ACCID and CMBPID
        // combination. The post is refused and the stored account stays T7ACC2.
        b.Get("src/dpacc.aspx?id=" + other).Post("Button1", ("txtaccid", "T7ACC1"), ("hdn_IsValidate", "T"));
        Assert.Contains("alert('DPID,ACCID,CMBPID Combination Already Exists')", b.Html);
        Assert.Equal("T7ACC2", Browser.Scalar("select specialdpaccount_accountid from master_specialdpaccount where specialdpaccount_id=$1", other));

        // Renaming the insert function makes the next save fail inside the database. The finally
        // block renames it back even if the post throws, so later runs still find the function.
        Browser.Scalar("alter function dpaccountinsert rename to dpaccountinsert_off");
        try
        {
            b.Get("Default.aspx?go=dpacc.aspx&q=" + Uri.EscapeDataString("id=ADD/9")).Post("Button1", [.. acc, ("txtaccid", "T7ACC3"), ("hdn_IsValidate", "T")]);
        }
        finally
        {
            Browser.Scalar("alter function dpaccountinsert_off rename to dpaccountinsert");
        }
        // On that failure the page must show an alert and must not send the close script.
        Assert.Contains("<script>alert('", b.Html);
        Assert.DoesNotContain("parent.editwin.close()", b.Html);
    }
}
