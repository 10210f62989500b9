/*
 * Drives the ASP.NET site over HTTP the way a browser would, with a shared cookie container so the
 * login session carries across requests. Every HTML response passes through Load, which parses it
 * into Doc and rebuilds the fields dictionary from its inputs, selects and textareas. Set and
 * Check then edit that dictionary. Click and PostBack send it back through Post, which resolves
 * the form's action against the address of the last response.
 */
using System.Net;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;

// Drives the site as a browser does: keeps cookies, posts every field of the page's form back.
public class Browser
{
    readonly HttpClient http;
    /// <summary>
    /// Name-to-value map of the current page's form. Load clears and refills it on every HTML
    /// response, so edits apply only to the page they were made on.
    /// </summary>
    readonly Dictionary<string, string> fields = new();
    public IDocument Doc { get; private set; }
    public HttpResponseMessage LastResponse { get; private set; }
    public string Html { get; private set; }
    /// <summary>
    /// Final address of the last response after any redirects. Post resolves relative form actions
    /// against it.
    /// </summary>
    Uri url;

    public Browser(string baseUrl)
    {
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(baseUrl) };
    }

    public async Task Login(string user, string password)
    {
        // The page is fetched first so that its hidden inputs are in fields before the credentials
        // are filled in and posted.
        await Get("Default.aspx");
        Set("txtuser", user);
        Set("txtpassword", password);
        await Click("btnLogin");
    }

    public Task Get(string path) => Load(http.GetAsync(path));

    // The full name of the form field whose name is this one or ends with "$" + this one.
    public string Name(string name) => Find(name) ?? throw new KeyNotFoundException(name);

    /// <summary>
    /// Stored field names are searched before any named element, so buttons (which are not stored)
    /// are still found. For example, "txtuser" matches "ctl00$Main$txtuser". The first match wins,
    /// and the result is null when nothing matches.
    /// </summary>
    string Find(string name) => fields.Keys.Concat(Doc.QuerySelectorAll("[name]").Select(e => e.GetAttribute("name")))
        .FirstOrDefault(n => n == name || n.EndsWith("$" + name));

    public void Set(string name, string value) => fields[Name(name)] = value;

    public void Check(string name, bool on)
    {
        // A checked box posts its value attribute, or "on" when it has none. An unchecked box is
        // removed, because browsers leave it out of the post.
        if (on) fields[Name(name)] = Doc.QuerySelector($"[name='{Name(name)}']")?.GetAttribute("value") ?? "on";
        else fields.Remove(Name(name));
    }

    /// <summary>
    /// Posts the button's own name and value, as a submit does. Buttons are never kept in fields,
    /// so only the clicked one is sent.
    /// </summary>
    public Task Click(string button) => Post(new() { [Name(button)] = Doc.QuerySelector($"[name='{Name(button)}']")?.GetAttribute("value") ?? "" });

    // A control without a form field of its own (link button, tree) is named by its UniqueID as given.
    public Task PostBack(string target, string argument = "") =>
        Post(new() { ["__EVENTTARGET"] = Find(target) ?? target, ["__EVENTARGUMENT"] = argument });

    // TextContent of the element whose id is this one or ends with "_" + this one.
    public string Text(string id) => Doc.QuerySelectorAll("[id]").FirstOrDefault(e => e.Id == id || e.Id.EndsWith("_" + id))?.TextContent.Trim();

    Task Post(Dictionary<string, string> extra)
    {
        // Entries in extra replace stored fields with the same key. A stored __EVENTTARGET is
        // dropped unless extra supplies one, so a button click does not carry a stale postback
        // target.
        var form = fields.Where(f => !extra.ContainsKey(f.Key)).Concat(extra)
            .Where(f => f.Key != "__EVENTTARGET" || extra.ContainsKey(f.Key));
        var action = Doc.QuerySelector("form")?.GetAttribute("action");
        // An empty or missing action posts back to the current path, without its query string.
        return Load(http.PostAsync(new Uri(url, string.IsNullOrEmpty(action) ? url.AbsolutePath : action), new FormUrlEncodedContent(form)));
    }

    async Task Load(Task<HttpResponseMessage> request)
    {
        LastResponse = await request;
        url = LastResponse.RequestMessage.RequestUri;
        Html = await LastResponse.Content.ReadAsStringAsync();
        // For a non-HTML response such as a file download, Html is still set, but Doc and fields
        // keep the previous page so that later posts still work.
        if (!(LastResponse.Content.Headers.ContentType?.MediaType ?? "").Contains("html")) return;
        Doc = new HtmlParser().ParseDocument(Html);
        fields.Clear();
        foreach (var input in Doc.QuerySelectorAll<IHtmlInputElement>("input[name]"))
        {
            if (input.Type is "submit" or "button" or "image") continue;
            // Unchecked checkboxes and radios are skipped, and a checked one without a value posts
            // "on", as in a browser.
            if (input.Type is "checkbox" or "radio" && !input.IsChecked) continue;
            fields[input.Name] = input.GetAttribute("value") ?? (input.Type is "checkbox" or "radio" ? "on" : "");
        }
        foreach (var select in Doc.QuerySelectorAll<IHtmlSelectElement>("select[name]"))
            if (select.SelectedIndex >= 0) fields[select.Name] = select.Value;
        foreach (var area in Doc.QuerySelectorAll<IHtmlTextAreaElement>("textarea[name]"))
            fields[area.Name] = area.Value;
    }
}
