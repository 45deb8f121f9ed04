/*
 * Tests the F&O margin file import. Each upload posts a CSV of the chosen kind. When a date is
 * already stored, the page asks for confirmation: Yes replaces the stored rows with the pending
 * file and No drops it. The adhoc and dated kinds take their extra value from a page field, and a
 * post without a file reports an error.
 */
using System.Text;
using Xunit;

[Collection("site")]
public class MarginImportTests
{
    readonly Site site;
    public MarginImportTests(Site site) => this.site = site;

    static async Task<Browser> Open()
    {
        var b = await Browser.SignIn();
        await b.Get("management/Marginfoiframe.aspx");
        return b;
    }

    /// <summary>
    /// Keeps the extra fields, sets the kind, presses BtnSave and attaches the text as a CSV under
    /// a new random file name.
    /// </summary>
    static Task Upload(Browser b, string kind, string text, Dictionary<string, string> more = null)
    {
        var changes = new Dictionary<string, string>(more ?? new()) { ["cmbFileType"] = kind };
        return b.Post(changes, "BtnSave", file: ("OFDSelectFile", Guid.NewGuid().ToString("N") + ".csv", Encoding.ASCII.GetBytes(text)));
    }

    /// <summary>
    /// Symbol and margin rows for a stored date text and kind, ordered by symbol.
    /// </summary>
    List<string[]> Margins(string date, int kind = 1) =>
        site.Rows("select MarginFO_Symbol, MarginFO_Margin from Trans_MarginFO where MarginFO_Date = @p0 and MarginFO_Kind = @p1 order by 1", date, kind);

    [Fact]
    public async Task AMarginCsvOfANewDateIsStored()
    {
        var b = await Open();
        // Kind 1 rows are date, symbol, margin, with the date written as month/day/year.
        await Upload(b, "1", "1/5/2031,NIFTY,11\n1/5/2031,TCSFUT,9.5\n");
        Assert.Contains("Successfully Uploaded", b.Html);
        Assert.Equal("NIFTY 11|TCSFUT 9.5", string.Join("|", Margins("2031-01-05 00:00:00").Select(r => r[0] + " " + r[1])));
    }

    [Fact]
    public async Task ADateAlreadyImportedAsksYesReplacesNoDrops()
    {
        var b = await Open();
        await Upload(b, "1", "2/6/2031,NIFTY,10\n");
        await Upload(b, "1", "2/6/2031,BANKNIFTY,20\n");
        Assert.Contains("Margin For Date Already Exists ! Import Again?", b.Html);
        await b.Post(button: "btnNo");
        Assert.DoesNotContain("Already Exists", b.Html);
        Assert.Matches("id=\"trYesNo\"[^>]*display:\\s*none", b.Html);
        Assert.Equal("NIFTY", Assert.Single(Margins("2031-02-06 00:00:00"))[0]);

        // The Yes post below sends no file, yet stores these two rows in place of the earlier one.
        await Upload(b, "1", "2/6/2031,BANKNIFTY,20\n2/6/2031,INFYFUT,7\n");
        Assert.Contains("Already Exists", b.Html);
        await b.Post(button: "btnYes");
        Assert.Contains("File Successfully Uploaded", b.Html);
        Assert.Equal("BANKNIFTY|INFYFUT", string.Join("|", Margins("2031-02-06 00:00:00").Select(r => r[0])));
    }

    [Fact]
    public async Task AdhocAndDatedKindsStoreTheirValues()
    {
        var b = await Open();
        // Kind 2 rows are symbol, margin, and the adhoc box value lands in MarginFO_Adhoc; kind 4
        // takes its date from cmbDate instead.
        await Upload(b, "2", "ADHOCX,5\n", new() { ["txtAdhoc"] = "3.5" });
        Assert.Contains("Successfully Uploaded", b.Html);
        Assert.Equal("3.5", site.Rows("select MarginFO_Adhoc from Trans_MarginFO where MarginFO_Symbol = 'ADHOCX' and MarginFO_Kind = 2")[0][0]);
        await Upload(b, "4", "PROTX,8\n", new() { ["cmbDate"] = "3/7/2031" });
        Assert.Equal("PROTX", Assert.Single(Margins("2031-03-07 00:00:00", 4))[0]);
    }

    [Fact]
    public async Task NoFileChosenIsAnError()
    {
        var b = await Open();
        await b.Post(new() { ["cmbFileType"] = "1" }, "BtnSave");
        Assert.Contains("Error importing. Please try again", b.Html);
    }
}
