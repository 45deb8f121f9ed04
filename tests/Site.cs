/*
 * Runs the site once for the whole test run. Site starts it from a script on a new SQLite file,
 * waits for the sign-in page, lets tests query that file, and at the end stops the process and
 * deletes the file. Browser acts as one user: it keeps cookies and turns the HTML of the last
 * response into the fields of the next post. It holds the Html, Url and Status of the last
 * response, so Post and Callback need an earlier Get or Post. Tests run one at a time against the
 * one shared Site.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the site (host/start.sh) on a fresh database for all tests, and stops it at the end.</summary>
public sealed class Site : IDisposable
{
    /// <summary>
    /// Browser resolves every relative URL against this address; only one site can listen on it,
    /// hence the check in the constructor.
    /// </summary>
    public const string Root = "http://127.0.0.1:8080/";
    readonly Process process;
    /// <summary>
    /// A new file name for each run, handed to the start script.
    /// </summary>
    public readonly string DbPath = Path.Combine(Path.GetTempPath(), "broker-test-" + Guid.NewGuid().ToString("N") + ".sqlite");
    /// <summary>
    /// Used as the script's working folder and by tests to read files the site wrote.
    /// </summary>
    public static readonly string Repo = FindRepo();

    public Site()
    {
        using var http = new HttpClient();
        // If anything already answers here, tests would reach that site instead, so it stops
        // before starting; a failed connection faults the task and ContinueWith turns that into
        // false.
        if (http.GetAsync(Root).ContinueWith(t => t.IsCompletedSuccessfully).Result) throw new InvalidOperationException("another site is running on " + Root);
        process = Process.Start(new ProcessStartInfo("bash", new[] { "host/start.sh", DbPath }) { WorkingDirectory = Repo });
        // Polls every half second, with the first check made at once.
        for (var started = DateTime.Now; ; Thread.Sleep(500))
        {
            // The site counts as ready only when Login.aspx answers 200; a refused connection
            // while it starts surfaces from Result as an AggregateException and is ignored.
            try { if (http.GetAsync(Root + "Login.aspx").Result.StatusCode == HttpStatusCode.OK) return; }
            catch (AggregateException) { }
            if (DateTime.Now - started > TimeSpan.FromMinutes(3)) throw new TimeoutException("the site did not start");
        }
    }

    static string FindRepo()
    {
        // Walks up from the test binaries to the first folder that holds a Makefile.
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Makefile"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    /// <summary>Runs SQL on the stand-in's SQLite file; the rows as text.</summary>
    public List<string[]> Rows(string sql, params object[] args)
    {
        using var db = new SqliteConnection("Data Source=" + DbPath);
        db.Open();
        var cmd = new SqliteCommand(sql, db);
        // The arguments bind to @p0, @p1 and so on in order, and null becomes SQL NULL.
        for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
        var rows = new List<string[]>();
        using var reader = cmd.ExecuteReader();
        while (reader.Read()) rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i).ToString()).ToArray());
        return rows;
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, including anything the script started, and the
        // wait comes before deleting the file the site used.
        process.Kill(true);
        process.WaitForExit();
        File.Delete(DbPath);
    }
}

/// <summary>
/// xUnit creates one Site for every class marked with Collection("site") and disposes it after the
/// last of them.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Site> { }

/// <summary>Drives Web Forms as a browser does: keeps the cookie and posts back every form field.</summary>
public sealed class Browser
{
    /// <summary>
    /// The cookie container carries the session cookie, so a Browser stays signed in.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Site.Root) };
    /// <summary>
    /// After redirects are followed, Url is where they ended, which is how tests see a /Login.aspx
    /// redirect.
    /// </summary>
    public string Html;
    public Uri Url;

    public Browser() => http.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64; rv:128.0) Gecko/20100101 Firefox/128.0");

    public HttpStatusCode Status;

    /// <summary>
    /// Gets Login.aspx first so the post carries its hidden fields; it does not check whether
    /// sign-in succeeded.
    /// </summary>
    public static async Task<Browser> SignIn(string login = "admin", string password = "admin123")
    {
        var browser = new Browser();
        await browser.Get("Login.aspx");
        await browser.Post(new() { ["txtUserId"] = login, ["txtPassword"] = password }, "btnLogin");
        return browser;
    }

    public async Task<string> Get(string url) => await Read(await http.GetAsync(url));

    /// <summary>Posts the form back: its fields, the changes given, and the button's name or an event target.</summary>
    public Task<string> Post(Dictionary<string, string> changes = null, string button = null, string eventTarget = null, string eventArgument = "", (string Name, string FileName, byte[] Data)? file = null)
    {
        var fields = Fields();
        // Changes are applied after the page's fields so they win, and they can add names the page
        // leaves out, such as disabled boxes.
        foreach (var change in changes ?? new()) fields[change.Key] = change.Value;
        // Web Forms treats a submit button as clicked when its name is posted.
        if (button != null) fields[button] = "x";
        // These are the fields that __doPostBack fills, used for grid commands.
        if (eventTarget != null) { fields["__EVENTTARGET"] = eventTarget; fields["__EVENTARGUMENT"] = eventArgument; }
        return Send(fields, file);
    }

    /// <summary>A client callback (ICallbackEventHandler) of the page; the answer as the page's script gets it.</summary>
    public async Task<string> Callback(string argument, string callbackId = "__Page")
    {
        // Posts to the current Url, not the form action, and leaves Html, Url and Status as they
        // were, so later posts still use the page.
        var fields = Fields();
        fields["__CALLBACKID"] = callbackId;
        fields["__CALLBACKPARAM"] = argument;
        var response = await http.PostAsync(Url, new FormUrlEncodedContent(fields));
        return await response.Content.ReadAsStringAsync();
    }

    async Task<string> Send(Dictionary<string, string> fields, (string Name, string FileName, byte[] Data)? file)
    {
        // Multipart is used only with a file, each field becoming a string part; otherwise the
        // body is URL-encoded.
        HttpContent content = new FormUrlEncodedContent(fields);
        if (file != null)
        {
            var multipart = new MultipartFormDataContent();
            foreach (var field in fields) multipart.Add(new StringContent(field.Value), field.Key);
            multipart.Add(new ByteArrayContent(file.Value.Data), file.Value.Name, file.Value.FileName);
            content = multipart;
        }
        // The target is the first form's action, decoded and resolved against Url; with no action
        // it is Url itself.
        var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        return await Read(await http.PostAsync(new Uri(Url, WebUtility.HtmlDecode(action)), content));
    }

    async Task<string> Read(HttpResponseMessage response)
    {
        Status = response.StatusCode;
        Url = response.RequestMessage.RequestUri;
        Html = await response.Content.ReadAsStringAsync();
        return Html;
    }

    /// <summary>The form's fields as a browser would post them (no buttons, only checked boxes).</summary>
    public Dictionary<string, string> Fields()
    {
        var fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
        {
            string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type") ?? "text";
            // Unnamed, disabled, button and file inputs are skipped, and a checkbox or radio
            // counts only when checked, so among radios sharing a name only the checked one is
            // posted.
            if (name == null || Attribute(input.Value, "disabled") != null || type is "submit" or "button" or "image" or "file") continue;
            if (type is "checkbox" or "radio" && Attribute(input.Value, "checked") == null) continue;
            // A checked checkbox without a value posts "on".
            fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
        }
        foreach (Match select in Regex.Matches(Html, "<select[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            var options = Regex.Matches(select.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase).Select(o => o.Value).ToList();
            // A select posts its selected option, or else its first one.
            var chosen = options.FirstOrDefault(o => Attribute(o, "selected") != null) ?? options.FirstOrDefault();
            var name = Attribute(select.Value, "name");
            if (name != null && chosen != null) fields[name] = Attribute(chosen, "value");
        }
        foreach (Match area in Regex.Matches(Html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            // Leading line breaks after the textarea tag are dropped.
            fields[Attribute(area.Value, "name")] = WebUtility.HtmlDecode(area.Groups[1].Value.TrimStart('\r', '\n'));
        }
        return fields;
    }

    /// <summary>The value of the element with that id (input value or textarea text), as shown.</summary>
    public string Value(string id)
    {
        // The first input with that id gives its value attribute or ""; failing that, a textarea's
        // text is used, and with neither the result is "".
        var input = Regex.Match(Html, "<input[^>]*id=\"" + id + "\"[^>]*>");
        if (input.Success) return Attribute(input.Value, "value") ?? "";
        return WebUtility.HtmlDecode(Regex.Match(Html, "<textarea[^>]*id=\"" + id + "\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value.TrimStart('\r', '\n'));
    }

    static string Attribute(string tag, string name)
    {
        // Only quoted values or a bare name match: for the tag <input id="x" disabled>, disabled
        // gives "" and checked gives null.
        var match = Regex.Match(tag, "\\s" + name + "(?:=\"([^\"]*)\"|='([^']*)'|(?=[\\s/>]))", RegexOptions.IgnoreCase);
        return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value) : null;
    }
}
