/*
 * Tests the CLD export page: Generate prepares a file for a date and proposes a name, Download
 * sends the CSV, stores it and stamps the exported trades, and a date with no changed trades
 * leaves nothing to download.
 */
using Xunit;

[Collection("site")]
public class CldTests
{
    readonly Site site;
    public CldTests(Site site) => this.site = site;

    /// <summary>
    /// Signs in as the given user, opens the page and presses Generate for the date; the browser
    /// stays on the resulting page.
    /// </summary>
    static async Task<Browser> Generate(string login, string password, string date)
    {
        var browser = await Browser.SignIn(login, password);
        await browser.Get("management/TradechangeCLD.aspx");
        await browser.Post(new() { ["dtFor"] = date }, "btnGenerate");
        return browser;
    }

    [Fact]
    public async Task GenerateThenAnotherUsersGenerateThenDownloadSendsTheFirstUsersTradesUnderTheEditedName()
    {
        var admin = await Generate("admin", "admin123", "09-12-2026");
        Assert.Contains("alertshow();", admin.Html);
        var name = admin.Value("txtname");
        // The proposed name is the user's prefix, CLD, the date's first two parts without dashes,
        // then T and two digits.
        Assert.Matches(@"^12345_CLD0912\.T\d\d$", name);
        Assert.Single(site.Rows("select 1 from Trans_ExportFiles where ExportFiles_Name = @p0 and ExportFiles_CreateUser = '1'", name));

        // A second user generates for the same date in its own session and gets its own prefix;
        // the admin's download below still carries the admin's trades.
        var mcx = await Generate("mcxuser", "mcx123", "09-12-2026");
        Assert.StartsWith("56789_CLD0912.T", mcx.Value("txtname"));

        await admin.Post(new() { ["txtname"] = "12345_CLD0912.T42" }, "btnDownload");
        // The header, then trade number, old and new client code; CLD1002's old client has no code.
        Assert.Equal("12345,09122026,2\nCLD1001,C1001,C1002\nCLD1002,,C1002\n", admin.Html);
        // The stored path is relative to the repository's src folder, and the saved file must
        // equal the downloaded body.
        var path = site.Rows("select ExportFiles_Path from Trans_ExportFiles where ExportFiles_Name = '12345_CLD0912.T42' and ExportFiles_CreateUser = '1'").Single()[0];
        Assert.Equal(admin.Html, File.ReadAllText(Path.Combine(Site.Repo, "src", path)));
        // The two exported trades take the digits after T in the edited name as their stamp;
        // CLD1003 and CLD2001 stay empty, and CLD1004 keeps its earlier 07.
        var stamps = site.Rows("select ExchangeTrades_TradeNumber, exchangetrades_tradechangeacceptedbyexchange from trans_exchangetrades where ExchangeTrades_TradeNumber like 'CLD%' order by 1");
        Assert.Equal(new[] { "CLD1001 42", "CLD1002 42", "CLD1003 ", "CLD1004 07", "CLD2001 " }, stamps.Select(r => r[0] + " " + r[1]));
    }

    [Fact]
    public async Task ADateWithNoChangedTradesShowsNorecordAndDownloadThenSendsNothing()
    {
        var browser = await Generate("admin", "admin123", "10-12-2026");
        Assert.Contains("norecord();", browser.Html);
        Assert.DoesNotContain("alertshow();", browser.Html);
        // A Download from a page left open, with no file generated in this session.
        await browser.Post(new() { ["txtname"] = "12345_CLD1012.T01" }, "btnDownload");
        Assert.Equal(System.Net.HttpStatusCode.OK, browser.Status);
        Assert.Contains("Page_Load();", browser.Html);
    }
}
