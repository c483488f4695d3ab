/*
 * Runs the position rebuild and several file imports through Browser and checks the database
 * afterwards. Rows use IMPT or INZ ids or fixed early dates, so each test can clear and read back
 * only its own data. The rebuild test writes demat movements with Demat, posts the rebuild and
 * reads quantities with Held; the import tests upload files with PostFiles and compare the page
 * message with the rows loaded.
 */
using Xunit;

namespace BackOffice.Tests;

public class ImportTests
{
    /// <summary>
    /// Shifting back three months makes January to March count into the year that began the
    /// previous April; FinYear joins that year and the next with a dash.
    /// </summary>
    static readonly int Year = DateTime.Today.AddMonths(-3).Year;
    static readonly string FinYear = Year + "-" + (Year + 1);
    /// <summary>
    /// Two ISIN lines in the six-field tilde layout, the second with face value 1.
    /// </summary>
    const string Isin2 = "INZ000000011~IMPT SECURITY ONE~EQ~A~10~IMPT ISSUER\r\nINZ000000029~IMPT GOLD~GB~A~1~IMPT ISSUER\r\n";
    /// <summary>
    /// A header plus one futures row and one call-option row with strike 47 for the same day.
    /// </summary>
    const string Sd0n = "Date,Instrument,Symbol,Expiry Date,Strike Price,Option Type,Open,High,Low,Close,Settlement Price,Contracts,Traded Value,Open Interest\r\n"
        + "02-Jan-2001,FUTCUR,USDINR,29-Jan-2001,,,46.5,46.7,46.4,46.6,46.61,1200,55.9,3400\r\n02-Jan-2001,OPTCUR,USDINR,29-Jan-2001,47,CE,0.1,0.2,0.05,0.15,0.15,300,1.2,800\r\n";

    /// <summary>
    /// Each call adds one movement of product series 5 in segment 13, dated today, in the current
    /// financial year.
    /// </summary>
    static void Demat(string customer, string account, decimal qty) =>
        Browser.Scalar("insert into trans_demattransactions (demattransactions_companyid, demattransactions_finyear, demattransactions_segmentid, demattransactions_customerid, demattransactions_accountid, demattransactions_productseriesid, demattransactions_date, demattransactions_quantity) values ('COM0000001', $1, 13, $2, $3, 5, current_date, $4)", FinYear, customer, account, qty);

    /// <summary>
    /// Returns null when no row exists for that id in the financial year.
    /// </summary>
    static object Held(string table, string col, string id) => Browser.Scalar($"select {table}_quantity from trans_{table} where {table}_companyid='COM0000001' and {table}_finyear=$1 and {table}_{col}=$2", FinYear, id);

    static string Rebuild() => Browser.SignedIn().Get("Default.aspx?go=RebuildCommCurrency.aspx&q=").Post("btnRebuild").Html;

    [Fact]
    public void RebuildReplacesPositionsAndStocksAndShowsTheDatabaseError()
    {
        Browser.Scalar("delete from trans_demattransactions where demattransactions_customerid like 'IMPT%'");
        // A position no transaction supports, which a rebuild must remove.
        Browser.Scalar("insert into trans_dematpositions values ('COM0000001', $1, 13, 'IMPT-OLD', 5, 9, 1, now())", FinYear);
        Demat("IMPT-C1", "IMPT-ACC", 100);
        Demat("IMPT-C1", "IMPT-ACC", -30);
        Demat("IMPT-C2", "IMPT-ACC", 5);
        Assert.Contains("DematPositions and Stocks successfully Rebuilt.", Rebuild());
        // IMPT-C1 holds 100 - 30 = 70; the account holds 100 - 30 + 5 = 75 across both clients.
        Assert.Equal(70m, Held("dematpositions", "customerid", "IMPT-C1"));
        Assert.Equal(75m, Held("dematstocks", "accountid", "IMPT-ACC"));
        Assert.Null(Held("dematpositions", "customerid", "IMPT-OLD"));
        // IMPT-C2 now nets 5 - 8 = -3, which the rebuild must refuse.
        Demat("IMPT-C2", "IMPT-ACC", -8);
        try
        {
            Assert.Contains("Client IMPT-C2 delivered more of product 5 than it holds (-3)", Rebuild());
            // The failed rebuild leaves the previous position of 5 in place.
            Assert.Equal(5m, Held("dematpositions", "customerid", "IMPT-C2"));
        }
        finally
        {
            // The negative movement would make every later rebuild fail, so the rows are removed
            // even when an assertion throws.
            Browser.Scalar("delete from trans_demattransactions where demattransactions_customerid like 'IMPT%'");
            Browser.Scalar("delete from trans_dematpositions where dematpositions_customerid like 'IMPT%'");
            Browser.Scalar("delete from trans_dematstocks where dematstocks_accountid like 'IMPT%'");
        }
    }

    /// <summary>
    /// Each case names the module posted in the list, its table, the id and name columns, and a
    /// file in which IMPT0001 appears twice.
    /// </summary>
    [Theory]
    [InlineData("cdslbp", "cdslbp", "cdslbp_id", "cdslbp_name", "IMPT0001~CM~Impt Broker~Pune\r\nIMPT0002~DP~Impt Dp~Goa\r\nIMPT0001~CM~Impt Broker Renamed~Pune\r\n")]
    [InlineData("cdslcm", "cdslcm", "cdslcm_bpid", "cdslcm_name", "IMPT0001~11~NSE~M9001~Impt Broker\r\nIMPT0002~12~BSE~M9002~Impt Dp\r\nIMPT0001~11~NSE~M9001~Impt Broker Renamed\r\n")]
    public void CdslListImportReplacesRowsById(string module, string table, string id, string name, string file)
    {
        Browser.Scalar($"delete from master_{table} where {id} like 'IMPT%'");
        // A row already holding IMPT0002 checks that the import overwrites existing ids.
        Browser.Scalar($"insert into master_{table} ({id}, {name}) values ('IMPT0002', 'Old')");
        var b = Browser.SignedIn().Get("src/cdslBPList.aspx").PostFiles("BtnSave", [("OFDSelectFile", "impt_" + module + ".txt", file)], ("DropDownList1", module));
        Assert.Contains("File impt_" + module + ".txt Successfully Updated", b.Html);
        // The later of the two IMPT0001 lines wins.
        Assert.Equal("Impt Broker Renamed", Browser.Scalar($"select {name} from master_{table} where {id}='IMPT0001'"));
        Assert.Equal("Impt Dp", Browser.Scalar($"select {name} from master_{table} where {id}='IMPT0002'"));
        // The overwritten row records user 1 as its modifier.
        Assert.Equal(1, Browser.Scalar($"select {table}_modifyuser from master_{table} where {id}='IMPT0002'"));
    }

    [Theory]
    [InlineData("cdslbp", "IMPT0009,CM,Comma Broker,Pune\r\n", "Line 1 is not a CDSL BP list line (4 fields expected, 1 found)")]
    [InlineData("cdslcm", "IMPT0001~11~NSE~M9001~Impt Broker\r\nIMPT0009~CM~Impt Broker~Pune\r\n", "Line 2 is not a CDSL CM list line (5 fields expected, 4 found)")]
    public void CdslWrongFileShowsTheError(string module, string file, string message)
    {
        var b = Browser.SignedIn().Get("src/cdslBPList.aspx").PostFiles("BtnSave", [("OFDSelectFile", "impt_bad.txt", file)], ("DropDownList1", module));
        Assert.Contains(message + "<br>Error importing. Please try again", b.Html);
        // The bad id must not be stored; the id column is _id for the BP list and _bpid for the CM
        // list.
        Assert.Null(Browser.Scalar($"select 1 from master_{module} where {module}_{(module == "cdslbp" ? "id" : "bpid")} = 'IMPT0009'"));
    }

    /// <summary>
    /// A null file posts no upload, and the commodity box is sent as on or left out.
    /// </summary>
    static Browser Isin(string file, string version, bool commodity) =>
        Browser.SignedIn().Get("src/frmImportNsdlISIN.aspx").PostFiles("btnImport", file == null ? [] : new[] { ("FileUpload1", "impt_isin.txt", file) }, ("ddlVersion", version), ("CheckBox1", commodity ? "on" : null));

    [Fact]
    public void NsdlIsinImportLoadsAndReplacesIsins()
    {
        Browser.Scalar("delete from master_nsdlisin where nsdlisin_isin like 'INZ%'");
        Assert.Contains("File impt_isin.txt has been imported successfully.", Isin(Isin2, "2", true).Html);
        // Version 2 carries the face value, and the ticked box marks the ISIN as a commodity.
        Assert.Equal(true, Browser.Scalar("select nsdlisin_commodity and nsdlisin_facevalue = 1 and nsdlisin_createuser = 1 from master_nsdlisin where nsdlisin_isin='INZ000000029'"));
        Assert.Contains("has been imported successfully.", Isin("INZ000000011~IMPT RENAMED~EQ~S\r\n", "1", false).Html);
        // The version 1 re-import changes name and status, clears the commodity flag and records
        // user 1 as modifier, while the face value 10 from the first import stays.
        Assert.Equal("IMPT RENAMED S f 1 10", Browser.Scalar("select concat_ws(' ', nsdlisin_name, nsdlisin_status, nsdlisin_commodity, nsdlisin_modifyuser, nsdlisin_facevalue) from master_nsdlisin where nsdlisin_isin='INZ000000011'"));
    }

    /// <summary>
    /// The cases cover a six-field file read as version 1, an id ending in a letter, and no file at
    /// all.
    /// </summary>
    [Theory]
    [InlineData(Isin2, "1", "alert('Line 1 is not a version 1 NSDL ISIN line (4 fields expected, 6 found)');")]
    [InlineData("INZ00000001X~BAD~EQ~A\r\n", "1", "alert('INZ00000001X is not an ISIN');")]
    [InlineData(null, "1", "Please select a file to import...")]
    public void NsdlIsinWrongFileIsRefused(string file, string version, string message)
    {
        Assert.Contains(message, Isin(file, version, false).Html);
        Assert.Null(Browser.Scalar("select 1 from master_nsdlisin where nsdlisin_isin like 'INZ00000001X'"));
    }

    static Browser Sd0nImport(string file) => Browser.SignedIn("NSE-CDX").Get("src/frm_ImportXSD0n.aspx").PostFiles("BtnSave", [("MarketStatsSelectFile", "impt_sd0n.csv", file)]);

    /// <summary>
    /// Counts rows for segment 13 on the day the file holds.
    /// </summary>
    static long Stats() => (long)Browser.Scalar("select count(*) from trans_nsecdmarketstats where marketstats_companyid='COM0000001' and marketstats_segmentid=13 and marketstats_date='2001-01-02'");

    [Fact]
    public void Sd0nImportLoadsTheDayPerContract()
    {
        Assert.Contains("alert('File Imported Successfully!')", Sd0nImport(Sd0n).Html);
        // Importing the same day twice still leaves two rows, one per contract.
        Assert.Contains("alert('File Imported Successfully!')", Sd0nImport(Sd0n).Html);
        Assert.Equal(2, Stats());
        Assert.Equal(47m, Browser.Scalar("select marketstats_strikeprice from trans_nsecdmarketstats where marketstats_segmentid=13 and marketstats_date='2001-01-02' and marketstats_optiontype='CE'"));
    }

    [Fact]
    public void Sd0nEmptyOrWrongFile()
    {
        Assert.Contains("alert('Selected File Cannot Be Blank!')", Sd0nImport("").Html);
        Browser.Scalar("delete from trans_nsecdmarketstats where marketstats_date='2001-01-03'");
        // Replacing the futures close with x makes the database reject a numeric value, and the
        // page shows its message.
        Assert.Contains("<script language='javascript'>alert('invalid input syntax", Sd0nImport(Sd0n.Replace("02-Jan", "03-Jan").Replace("46.6,", "x,")).Html);
        // Nothing from the failed file is kept, not even the valid option row.
        Assert.Equal(0L, Browser.Scalar("select count(*) from trans_nsecdmarketstats where marketstats_date='2001-01-03'"));
        // The uploaded file must be gone from both upload folders.
        Assert.False(File.Exists("/tmp/backoffice-import/impt_sd0n.csv") || File.Exists("../../../../Upload/impt_sd0n.csv"));
    }
}
