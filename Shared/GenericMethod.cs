using System;
using System.Web;

public class GenericMethod
{
    public enum WhichCall { Modify, BeforPageInt }

    public void PageInitializer(WhichCall call, string[] parameters)
    {
        new DBEngine(string.Empty).Call_CheckPageaccessebility(HttpContext.Current.Request.Url.ToString());
    }

    public string GetUnderLyingAssets(string type, int segment)
    {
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
}
