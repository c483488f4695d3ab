/*
 * Covers the interest journal-voucher import and the trade-file reconciliation, both of which take
 * an uploaded CSV file and answer with an export spreadsheet. Interest posts the Jv file with a
 * generate or delete choice, and Sheet opens the returned workbook; Reco seeds
 * trans_exchangetrades rows through Trades, uploads the file and clears the rows again.
 */
using ClosedXML.Excel;
using Xunit;

namespace BackOffice.Tests;

public class InterestRecoTests
{
    /// <summary>
    /// Five data rows: two valid ones, and three rejected for an impossible date, an unknown
    /// client, and both debit and credit given.
    /// </summary>
    const string Jv = "Date,ClientCode,Debit,Credit,Narration\r\n31-03-2025,C0001,1250.50,,Interest March\r\n31-03-2025,C0002,,310,Interest paid\r\n31-02-2025,C0001,5,,x\r\n31-03-2025,ZZ99,5,,x\r\n31-03-2025,C0003,5,6,x\r\n";
    /// <summary>
    /// Client C0001 buys 500 and sells 250 of one stock future; client C0002 buys 75 of an index
    /// future at 24650.
    /// </summary>
    const string Orbis = "TradeDate,ClientCode,InstrumentType,Symbol,BuySell,Quantity,Price\r\n15-01-2003,C0001,FUTSTK,RELIANCE,B,500,2910.50\r\n15-01-2003,C0001,FUTSTK,RELIANCE,S,250,2925\r\n15-01-2003,C0002,FUTIDX,NIFTY,B,75,24650\r\n";

    static Browser Interest(string type, string content = Jv) =>
        Browser.SignedIn().Get("src/Closingrateiframe.aspx").PostFiles("BtnSave", [("FileControle", "IrTest.csv", content)], ("ComboReImpOrDel", type));

    static IXLWorksheet Sheet(Browser b)
    {
        // The export must be an xlsx download before its body is opened as a workbook.
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", b.Response.Content.Headers.ContentType.MediaType);
        return new XLWorkbook(new MemoryStream(b.Body)).Worksheet(1);
    }

    static long Vouchers() => (long)Browser.Scalar("select count(*) from trans_journalvoucher where journalvoucher_sourcefile='IrTest'");

    /// <summary>
    /// Clears earlier IRT trades before inserting, so calling it with no trades only cleans up;
    /// each row gets trade number IRT in segment 12.
    /// </summary>
    static void Trades(params (string Ucc, int Series, string Bs, int Qty, decimal Price)[] trades)
    {
        Browser.Scalar("delete from trans_exchangetrades where exchangetrades_tradenumber like 'IRT%'");
        foreach (var t in trades)
            Browser.Scalar("insert into trans_exchangetrades (exchangetrades_companyid, exchangetrades_segment, exchangetrades_tradedate, exchangetrades_customerucc, exchangetrades_productseriesid, exchangetrades_tradenumber, exchangetrades_buysell, exchangetrades_quantity, exchangetrades_unitprice) values ('COM0000001', 12, '2003-01-15 10:00', $1, $2, 'IRT', $3, $4, $5)", t.Ucc, t.Series, t.Bs, t.Qty, t.Price);
    }

    [Fact]
    public void SampleFileDownloads()
    {
        var b = Browser.SignedIn().Get("src/Closingrateiframe.aspx").Post("btnhide");
        // The download must equal the sample file byte for byte.
        Assert.Equal(File.ReadAllBytes("../../../../Documents/Sample_Interest.csv"), b.Body);
        Assert.Contains("Sample_Interest.csv", b.Response.Content.Headers.ContentDisposition.ToString());
    }

    [Fact]
    public void GenerateExportAndDeleteInterestVouchers()
    {
        Browser.Scalar("delete from trans_journalvoucher where journalvoucher_sourcefile='IrTest'");
        var b = Interest("G");
        Assert.Contains("color:Blue;\">2 interest voucher(s) generated, 3 row(s) rejected", b.Html);
        Assert.Contains("FnShowlnk();", b.Html);
        // Two vouchers give four rows, a pair of entries per voucher.
        Assert.Equal(4L, Vouchers());
        // Only C0001's 1250.50 debit shows up as a credit on the interest account.
        Assert.Equal(1250.50m, Browser.Scalar("select sum(journalvoucher_amountcr) from trans_journalvoucher where journalvoucher_sourcefile='IrTest' and journalvoucher_mainaccount='Interest' and journalvoucher_companyid='COM0000001' and journalvoucher_segmentid=11 and journalvoucher_currency=1"));
        var s = Sheet(b.Post("btnhideXL"));
        Assert.StartsWith("Report Date Time:", s.Cell("A1").GetString());
        Assert.Equal("Generated Imported Custom JV", s.Cell("A2").GetString());
        // Row 3 holds the headers and rows 4 to 8 the five input rows in file order.
        Assert.Equal(["Voucher No", "Date", "Client", "Narration", "Debit", "Credit", "Status"], s.Row(3).Cells(1, 7).Select(c => c.GetString()));
        Assert.Equal(("31-03-2025", "C0001 - Rahul Kumar Sharma", 1250.5, "Generated"), (s.Cell("B4").GetString(), s.Cell("C4").GetString(), s.Cell("E4").GetDouble(), s.Cell("G4").GetString()));
        // The credit row keeps 310, and each rejected row carries its reason.
        Assert.Equal((310.0, "Invalid date", "Client not found", "Give either a debit or a credit amount"), (s.Cell("F5").GetDouble(), s.Cell("G6").GetString(), s.Cell("G7").GetString(), s.Cell("G8").GetString()));

        b = Interest("D");
        Assert.Contains("2 interest voucher(s) deleted", b.Html);
        Assert.Equal(0L, Vouchers());
        s = Sheet(b.Post("btnhideXL"));
        // After deletion only the two generated vouchers are listed, so row 6 is empty.
        Assert.Equal(("Deleted Imported Custom JV", "Deleted", "Deleted", ""), (s.Cell("A2").GetString(), s.Cell("G4").GetString(), s.Cell("G5").GetString(), s.Cell("A6").GetString()));
        // With nothing left to delete, the page reports no record.
        Assert.Contains("color:Red;\">No Record Found", Interest("D").Html);
    }

    static Browser Reco(string content, params (string Ucc, int Series, string Bs, int Qty, decimal Price)[] trades)
    {
        Trades(trades);
        // The finally block clears the seeded trades even when the upload throws.
        try { return Browser.SignedIn("NSE-FO").Get("Default.aspx?go=Reco_OrbisTrades.aspx&q=").PostFiles("BtnGenerate", [("OFDSelectFile", "OrbisTest.csv", content)]); }
        finally { Trades(); }
    }

    [Fact]
    public void OrbisRecoExportsTheDifferences()
    {
        // C0001's trades match the file; C0002 is only in the file and C0003 only in the back
        // office.
        var s = Sheet(Reco(Orbis, ("C0001", 3, "B", 500, 2910.50m), ("C0001", 3, "S", 250, 2925m), ("C0003", 4, "S", 75, 24600m)));
        Assert.StartsWith("Download On: ", s.Cell("A1").GetString());
        Assert.Equal(("Download By: Administrator", "File Selected : OrbisTest.csv", "Demo Broking Ltd"), (s.Cell("A2").GetString(), s.Cell("A3").GetString(), s.Cell("A4").GetString()));
        Assert.Equal("Trade Date,Client Code,Client Name,Instrument,Orbis Buy Qty,Orbis Buy Value,Orbis Sell Qty,Orbis Sell Value,BO Buy Qty,BO Buy Value,BO Sell Qty,BO Sell Value,Diff Net Qty,Diff Net Value", string.Join(",", s.Row(5).Cells(1, 14).Select(c => c.GetString())));
        // The file side for C0002 is 75 × 24650 = 1848750.
        Assert.Equal("15-01-2003,C0002,Priya Mehta,FUTIDX NIFTY,75,1848750,0,0,0,0,0,0,75,1848750", string.Join(",", s.Row(6).Cells(1, 14).Select(c => c.GetString())));
        // The back-office sale for C0003 is 75 × 24600 = 1845000, and the difference columns show
        // 75 and 1845000.
        Assert.Equal("15-01-2003,C0003,Amit Verma,FUTIDX NIFTY,0,0,0,0,0,0,75,1845000,75,1845000", string.Join(",", s.Row(7).Cells(1, 14).Select(c => c.GetString())));
        // Only the two unmatched clients produce rows.
        Assert.True(s.Cell("A8").IsEmpty());
    }

    [Fact]
    public void OrbisRecoWithoutDifferencesOrOfAnotherFileSaysSo()
    {
        // Every trade in the file has a back-office match here.
        Assert.Contains("No records found!!", Reco(Orbis, ("C0001", 3, "B", 500, 2910.50m), ("C0001", 3, "S", 250, 2925m), ("C0002", 4, "B", 75, 24650m)).Html);
        // A file without the expected columns is refused.
        Assert.Contains("Not an Orbis NSE FO trade file", Reco("a,b\r\nx,y\r\n").Html);
    }
}
