/*
 * Sends an existing server file as a CSV download under the given name. It then ends the response,
 * so the page writes nothing after it.
 */
using System.Web;

public class GenericCsvExport
{
    public void DownloadFile(string path, string name)
    {
        HttpResponse response = HttpContext.Current.Response;
        response.Clear();
        response.ContentType = "text/csv";
        response.AddHeader("Content-Disposition", "attachment; filename=" + name);
        response.TransmitFile(path);
        response.End();
    }
}
