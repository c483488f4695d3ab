/*
 * Checks sign-in and page access. A wrong password stops before company selection, and a signed-in
 * user sees the segment's menu and reaches pages through Default.aspx's go parameter. Requests
 * without sign-in, or for a page whose access row is missing, land back on Default.aspx. The last
 * test checks that asset mapping fills both UOM lists from master_uom.
 */
using Xunit;

namespace BackOffice.Tests;

public class StartTests
{
    [Fact]
    public void WrongPasswordIsRefused()
    {
        var b = new Browser().Get("Default.aspx").Post("btnSignIn", ("txtUser", "admin"), ("txtPassword", "wrong"));
        Assert.Contains("Invalid user name or password.", b.Html);
        // The company dropdown only appears after a correct password, so its absence shows sign-in
        // stopped early.
        Assert.DoesNotContain("ddlCompany", b.Html);
    }

    [Fact]
    public void SignInWithCompanyAndSegmentShowsTheMenu()
    {
        var b = Browser.SignedIn("NSE-CM");
        Assert.Contains("openPage('changeclienttradesNSE.aspx')", b.Html);
        Assert.Contains("Demo Broking Ltd - NSE-CM - ", b.Html);
        b.Get("Default.aspx?go=RebuildCommCurrency.aspx&q=");
        // go routes to the page under src/, and the final URL shows the browser ended up there.
        Assert.EndsWith("/src/RebuildCommCurrency.aspx", b.Url.AbsolutePath);
        Assert.Contains("btnRebuild", b.Html);
    }

    [Fact]
    public void PageWithoutSignInOrGrantGoesToSignIn()
    {
        var b = new Browser().Get("src/RebuildCommCurrency.aspx");
        Assert.Equal("/Default.aspx", b.Url.AbsolutePath);
        Assert.Contains("btnSignIn", b.Html);
        // Deleting the access row for customfiles.aspx withdraws the grant. The finally block
        // restores it so the trade-export test keeps its access.
        Browser.Scalar("delete from tbl_master_pageaccess where pa_page='customfiles.aspx'");
        try
        {
            Assert.Equal("/Default.aspx", Browser.SignedIn().Get("src/customfiles.aspx").Url.AbsolutePath);
        }
        finally
        {
            Browser.Scalar("insert into tbl_master_pageaccess values (1, 'customfiles.aspx')");
        }
    }

    [Fact]
    public void AssetMappingFillsItsUomListsFromTheDatabase()
    {
        var b = Browser.SignedIn("DGCX-COMM").Get("src/Assetmapping.aspx?id=Add");
        // The first UOM by id must appear as an option in both lists that follow.
        string uom = (string)Browser.Scalar("select uom_shortname from master_uom order by uom_id limit 1");
        Assert.Matches("<select[^>]*drpdownuom[\\s\\S]*?>" + uom + "</option>", b.Html);
        Assert.Matches("<select[^>]*dropdownuomqot[\\s\\S]*?>" + uom + "</option>", b.Html);
    }
}
