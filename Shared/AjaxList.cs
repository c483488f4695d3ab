/*
 * Answers autocomplete requests as plain text. For a signed-in session it asks
 * GenericMethod.GetAjaxList for matches and writes at most 20 rows, one per line, with columns
 * tab-separated. Without a session user the body is empty.
 */
using System.Data;
using System.Web;
using System.Web.SessionState;

public class AjaxList : IHttpHandler, IReadOnlySessionState
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        if (context.Session["userid"] == null)
            return;
        DataTable dt = new GenericMethod().GetAjaxList(context.Request["m"], context.Request["q"], context.Request["t"] ?? "");
        for (int r = 0; r < dt.Rows.Count && r < 20; r++)
            context.Response.Write((r > 0 ? "\n" : "") + string.Join("\t", dt.Rows[r].ItemArray));
    }
}
