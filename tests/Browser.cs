/*
 * Gives each test a synchronous HTTP client with its own cookies, plus direct PostgreSQL access
 * for setup and expected values; the assembly attribute below runs tests one at a time, since they
 * share one site and database. Every request passes through Send, which records the response,
 * body, final URL and UTF-8 text. Post reads its fields from the current Html, so the page holding
 * the form must be loaded first.
 */
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BackOffice.Tests;

// Drives the running site as a browser does: keeps cookies, reads a page's form and posts it back.
public class Browser
{
    public const string Root = "http://127.0.0.1:8080/";
    readonly HttpClient client = new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true }) { BaseAddress = new Uri(Root), Timeout = TimeSpan.FromMinutes(3) };
    public string Html { get; private set; } = "";
    public Uri Url { get; private set; }
    public HttpResponseMessage Response { get; private set; }
    public byte[] Body { get; private set; }

    /// <summary>
    /// Signs in as admin, then posts the segment option whose shown text equals the name; an
    /// unknown name posts an empty value.
    /// </summary>
    public static Browser SignedIn(string segment = "NSE-CM")
    {
        var b = new Browser();
        b.Get("Default.aspx");
        b.Post("btnSignIn", ("txtUser", "admin"), ("txtPassword", "admin"));
        string value = Regex.Match(b.Html, "<option[^>]*value=\"([^\"]*)\">" + Regex.Escape(segment) + "</option>").Groups[1].Value;
        b.Post("btnContinue", ("ddlSegment", value));
        return b;
    }

    public Browser Get(string url)
    {
        return Send(new HttpRequestMessage(HttpMethod.Get, url));
    }

    // Ends the session on the server, as its time-out does, and keeps the page open.
    public Browser EndSession()
    {
        client.Send(new HttpRequestMessage(HttpMethod.Get, "Default.aspx?signout=1"));
        return this;
    }

    Dictionary<string, string> Fields()
    {
        var fields = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
        {
            string type = Attr(m.Value, "type") ?? "text", name = Attr(m.Value, "name");
            // Keeps what a browser submits: named inputs other than buttons, files and images, and
            // checkboxes or radios only when checked. A checked box with no value sends on.
            if (name == null || type is "submit" or "button" or "file" or "image" || (type is "checkbox" or "radio" && !m.Value.Contains("checked")))
                continue;
            fields[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            // The selected option wins whether selected comes before value or after it. Only one
            // group matches, so joining both gives its value; with none selected, the first option
            // is posted.
            var selected = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option[^>]*value=\"([^\"]*)\"[^>]*selected");
            var first = Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
            if (selected.Success || first.Success)
                fields[m.Groups[1].Value] = WebUtility.HtmlDecode(selected.Success ? selected.Groups[1].Value + selected.Groups[2].Value : first.Groups[1].Value);
        }
        foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        return fields;
    }

    static string Attr(string tag, string name)
    {
        // Attributes count only when double-quoted after whitespace; a missing one gives null.
        var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
        return m.Success ? m.Groups[1].Value : null;
    }

    // Posts the current form back as the button named (or an event target "target|argument") with the fields given, files as (name, fileName, content).
    public Browser Post(string button, params (string Name, string Value)[] values)
    {
        return PostFiles(button, [], values);
    }

    public Browser PostFiles(string button, (string Name, string FileName, string Content)[] files, params (string Name, string Value)[] values)
    {
        var fields = Fields();
        // A null value removes the field from the post; any other value replaces or adds it.
        foreach (var (name, value) in values)
            if (value == null) fields.Remove(name); else fields[name] = value;
        // An empty button name posts no button; a named one sends its own value attribute, or
        // empty when it has none.
        if (button.Contains('|'))
        {
            fields["__EVENTTARGET"] = button.Split('|')[0];
            fields["__EVENTARGUMENT"] = button.Split('|')[1];
        }
        else if (button != "")
            fields[button] = Attr(Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(button) + "\"[^>]*>").Value, "value") ?? "";
        string action = WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>").Value, "action"));
        var request = new HttpRequestMessage(HttpMethod.Post, new Uri(Url, action));
        // The form is always sent as multipart, even with no files.
        var form = new MultipartFormDataContent();
        foreach (var f in fields)
            form.Add(new StringContent(f.Value), f.Key);
        foreach (var (name, fileName, content) in files)
            form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(content)), name, fileName);
        request.Content = form;
        return Send(request);
    }

    Browser Send(HttpRequestMessage request)
    {
        Response = client.Send(request);
        Body = Response.Content.ReadAsByteArrayAsync().Result;
        // After redirects this is the last URI reached, so relative form actions resolve against
        // the page actually shown.
        Url = Response.RequestMessage.RequestUri;
        Html = System.Text.Encoding.UTF8.GetString(Body);
        return this;
    }

    public static object Scalar(string sql, params object[] values)
    {
        // Opens a fresh connection on each call, bypassing the site. Values bind in order as $1,
        // $2 and so on, and a statement returning no row gives null.
        using var con = new NpgsqlConnection("Host=127.0.0.1;Username=backoffice;Password=backoffice;Database=backoffice");
        con.Open();
        using var cmd = new NpgsqlCommand(sql, con);
        foreach (var v in values)
            cmd.Parameters.Add(new NpgsqlParameter { Value = v });
        return cmd.ExecuteScalar();
    }
}
