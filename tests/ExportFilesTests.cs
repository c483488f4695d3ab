/*
 * Drives the trade-import review page and the custom trade-file export through Browser against the
 * database, seeding rows in trans_comexchangetrades whose trade numbers start with EF. Trade and
 * Details insert the data, Check turns a shown checkbox into a posted field, and Count and the
 * export-file query read the outcome back. xUnit builds a fresh instance per test, and Dispose
 * runs both from the constructor and after the test, so rows left by an aborted run cannot skew
 * the counts.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace BackOffice.Tests;

public class ExportFilesTests : IDisposable
{
    public ExportFilesTests() => Dispose();

    public void Dispose()
    {
        // Every trade these tests insert gets an EF trade number, either the given one or "EF"
        // plus the UCC, so this prefix removes them all.
        Browser.Scalar("delete from trans_comexchangetrades where comexchangetrades_tradenumber like 'EF%'");
        Browser.Scalar("delete from trans_exportfiles where exportfiles_filename like 'TRADE_%2091_%'");
    }

    /// <summary>
    /// Company, segment 14, product series 6 and the buy side are fixed; a null client is passed as
    /// DBNull so the column is stored as a database null rather than as text.
    /// </summary>
    static void Trade(string date, string ucc, string terminal, string client = null, string number = null, decimal qty = 1, decimal price = 100) =>
        Browser.Scalar("insert into trans_comexchangetrades (comexchangetrades_companyid, comexchangetrades_segment, comexchangetrades_tradedate, comexchangetrades_customerucc, comexchangetrades_terminalid, comexchangetrades_customerid, comexchangetrades_tradenumber, comexchangetrades_productseriesid, comexchangetrades_buysell, comexchangetrades_quantity, comexchangetrades_unitprice) values ('COM0000001', 14, $1::date, $2, $3, $4, $5, 6, 'B', $6, $7)",
            date, ucc, terminal, (object)client ?? DBNull.Value, number ?? "EF" + ucc, qty, price);

    /// <summary>
    /// The where text is appended after the EF filter, so Count("true") counts every seeded trade
    /// still present.
    /// </summary>
    static long Count(string where) => (long)Browser.Scalar("select count(*) from trans_comexchangetrades where comexchangetrades_tradenumber like 'EF%' and " + where);

    /// <summary>
    /// Finds the checkbox of the named list whose value is the given text and returns its generated
    /// name, for example chkUcc$0, paired with that value, so posting the pair ticks that box; if
    /// no box matches, the name comes back empty.
    /// </summary>
    static (string, string) Check(Browser b, string list, string text) => (Regex.Match(b.Html, "name=\"(" + list + "\\$\\d+)\" value=\"" + text + "\"").Groups[1].Value, text);

    /// <summary>
    /// Seeds three trades on the later date (two for terminal T91 without a client, one for T92
    /// with a client) and one on the day before, then opens the launcher.
    /// </summary>
    static Browser Details()
    {
        Trade("2091-05-01", "EFU1", "T91");
        Trade("2091-05-01", "EFU2", "T91");
        Trade("2091-05-01", "EFU3", "T92", "CLI0000003");
        Trade("2091-04-30", "EFOLD", "T90");
        return Browser.SignedIn("DGCX-COMM").Get("Default.aspx?go=Exch_Product_Details.aspx&q=");
    }

    [Fact]
    public void LauncherShowsTheLatestImportAndRemovesCheckedUccs()
    {
        var b = Details();
        Assert.EndsWith("/src/Exch_Product_Details.aspx", b.Url.AbsolutePath);
        Assert.Contains("value=\"2091-05-01\"", b.Html);
        Assert.Contains(">T91</label>", b.Html);
        Assert.Contains(">EFU2</label>", b.Html);
        // The previous day's trade and its terminal must be absent because the page shows the
        // latest trade date only.
        Assert.DoesNotContain("EFOLD", b.Html);
        Assert.DoesNotContain("T90", b.Html);
        Assert.Matches("<td>EFU3</td><td>AmitVerma</td>", b.Html);
        b.Post("btnUccRemove", Check(b, "chkUcc", "EFU1"));
        Assert.Contains("alert('Successfully Deleted!')", b.Html);
        Assert.Equal(0, Count("comexchangetrades_customerucc='EFU1'"));
        // Four seeded trades minus the one for EFU1 leave three.
        Assert.Equal(3, Count("true"));
    }

    [Fact]
    public void CheckedTerminalIdsLoseTheirTradesOfThatDate()
    {
        var b = Details();
        b.Post("btnTerminalIDRemove", Check(b, "chkTerminalID", "T91"));
        Assert.Contains("alert('Successfully Deleted!')", b.Html);
        Assert.Equal(0, Count("comexchangetrades_terminalid='T91'"));
        // T91 carried EFU1 and EFU2, so of the four trades only EFU3 and EFOLD remain.
        Assert.Equal(2, Count("true"));
    }

    [Fact]
    public void CheckedUccsGetThePickedClientAndItsBranch()
    {
        var b = Details();
        // The client picker appears only after the change-client button has been posted.
        Assert.DoesNotContain("txtClient", b.Html);
        b.Post("btnChangeClient");
        Assert.Contains("name=\"txtClient_hidden\"", b.Html);
        b.Post("btnCust", Check(b, "chkUcc", "EFU1"), Check(b, "chkUcc", "EFU2"), ("txtClient", "Priya Mehta"), ("txtClient_hidden", "CLI0000002"));
        Assert.Contains("alert('Updated Successfully!')", b.Html);
        Assert.Equal(2, Count("comexchangetrades_customerid='CLI0000002' and comexchangetrades_branchid=2"));
        // EFU3 was not ticked, so it keeps its own client and no branch.
        Assert.Equal(1, Count("comexchangetrades_customerucc='EFU3' and comexchangetrades_branchid is null"));
        Assert.Contains("<td>EFU2</td><td>PriyaMehta</td>", b.Html);
    }

    [Fact]
    public void NothingTickedOrNoImportChangesNothing()
    {
        var b = Details();
        Assert.Contains("alert('Please Check Atleast One!')", b.Post("btnUccRemove").Html);
        Assert.Contains("alert('Please Check Atleast One!')", b.Post("btnTerminalIDRemove").Html);
        Assert.Contains("alert('Please Check Atleast One!')", b.Post("btnChangeClient").Post("btnCust", ("txtClient", "Priya Mehta"), ("txtClient_hidden", "CLI0000002")).Html);
        // "is distinct from" also counts rows with a null client, which "<>" would drop, so all
        // four seeded trades are included.
        Assert.Equal(4, Count("comexchangetrades_customerid is distinct from 'CLI0000002'"));
        Assert.Contains("btnUccRemove", Browser.SignedIn("DGCX-COMM").Get("src/Exch_Product_Details.aspx").Html);
    }

    [Fact]
    public void GridOfUccsAndClientsIsPaged()
    {
        // Two-digit numbering keeps text order equal to numeric order, so the second page holds
        // exactly the last three UCCs.
        for (int i = 1; i <= 23; i++)
            Trade("2091-05-02", "EFP" + i.ToString("00"), "T93", "CLI0000001");
        var b = Browser.SignedIn("DGCX-COMM").Get("Default.aspx?go=Exch_Product_Details.aspx&q=");
        // Twenty rows fill the first page; the remaining three of twenty-three go to page two.
        Assert.Equal(20, Regex.Matches(b.Html, "<td>EFP\\d+</td><td>RahulKumarSharma</td>").Count);
        b.Post("gridCheque|Page$2");
        Assert.Equal(["EFP21", "EFP22", "EFP23"], Regex.Matches(b.Html, "<td>(EFP\\d+)</td>").Select(m => m.Groups[1].Value));
    }

    /// <summary>
    /// Dates are posted as day-month-year, and the client is identified by its hidden id rather
    /// than the typed name.
    /// </summary>
    static Browser Generate(string from, string to, string client)
    {
        var b = Browser.SignedIn("DGCX-COMM").Get("Default.aspx?go=customfiles.aspx&q=");
        return b.Post("btnshow", ("dtfrom", from), ("dtto", to), ("txtClient", "Rahul"), ("txtClient_hidden", client), ("cmbfiletype", "TRADE"));
    }

    [Fact]
    public void CustomTradeFileHoldsTheClientsTradesOfThePeriodAndIsRegistered()
    {
        Trade("2091-06-10", "C0001", "T94", "CLI0000001", "EFC1", 2, 10.5m);
        Trade("2091-06-12", "C0001", "T94", "CLI0000001", "EFC2", 3, 20.25m);
        Trade("2091-06-11", "C0002", "T94", "CLI0000002", "EFC3");
        Trade("2091-07-01", "C0001", "T94", "CLI0000001", "EFC4");
        // Only EFC1 and EFC2 fall in the period for this client: EFC3 belongs to another client
        // and EFC4 lies outside the range.
        var b = Generate("01-06-2091", "30-06-2091", "CLI0000001");
        Assert.Equal("TRADE_01062091_30062091_DGCX-COMM.txt", b.Response.Content.Headers.ContentDisposition.FileName);
        // Each line is date, trade number, UCC, client, product, side, quantity and price to two
        // decimals; the total line gives 2 trades, quantity 2+3=5 and value
        // 2×10.50+3×20.25=21+60.75=81.75.
        Assert.Equal("10-06-2091,EFC1,C0001,CLI0000001,GOLD,B,2,10.50\n12-06-2091,EFC2,C0001,CLI0000001,GOLD,B,3,20.25\nTOTAL,2,5,81.75\n", b.Html);
        // The file is registered under CUSTOMFILES with its name minus the .txt extension, for
        // user 1 and segment 14.
        Assert.Equal("ExportFiles/CUSTOMFILES/TRADE_01062091_30062091_DGCX-COMM", Browser.Scalar("select exportfiles_filepath from trans_exportfiles where exportfiles_filename='TRADE_01062091_30062091_DGCX-COMM' and exportfiles_filetype='CUSTOMFILES' and exportfiles_userid=1 and exportfiles_segmentid=14"));
    }

    [Fact]
    public void NoTradesInThePeriodSaysNoRecord()
    {
        Trade("2091-06-10", "C0001", "T94", "CLI0000001", "EFC1");
        var b = Generate("01-08-2091", "31-08-2091", "CLI0000001");
        Assert.Contains("norecord();", b.Html);
        Assert.Contains("norecord();", Generate("01-06-2091", "30-06-2091", "CLI0000003").Html);
        // Neither empty request may register an export file.
        Assert.Equal(0L, Browser.Scalar("select count(*) from trans_exportfiles where exportfiles_filename like 'TRADE_%2091_%'"));
        // The session is ended before the post, so the page answers with the sign-off script
        // instead of a file.
        b = Browser.SignedIn("DGCX-COMM").Get("Default.aspx?go=customfiles.aspx&q=").EndSession().Post("btnshow", ("dtfrom", "01-06-2091"), ("dtto", "30-06-2091"), ("txtClient_hidden", "CLI0000001"));
        Assert.Contains("<script>SignOff();</script>", b.Html);
    }
}
