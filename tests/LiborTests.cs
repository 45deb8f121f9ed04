/*
 * Tests the FX margin rate popup: adding a rate for a currency and date, seeing it in edit mode
 * with the date locked, rejecting a repeated currency and date or an empty rate, editing the rate,
 * and the currency lookup list. An anonymous request is sent to sign-in.
 */
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class LiborTests
{
    readonly Site site;
    public LiborTests(Site site) => this.site = site;

    const string Add = "management/LiborRatePopup.aspx?id=Add";

    /// <summary>
    /// Signs in afresh, opens the add popup and saves the currency text, its id in the hidden box,
    /// the date and the rate; the browser stays on the page that answers.
    /// </summary>
    async Task<Browser> Save(string currency, string id, string date, string rate)
    {
        var b = await Browser.SignIn();
        await b.Get(Add);
        await b.Post(new() { ["txtFromCurrency"] = currency, ["txtFromCurrency_hidden"] = id, ["DtAddRateDate"] = date, ["txtFXRate"] = rate }, "btnSave");
        return b;
    }

    /// <summary>
    /// Looks up a rate by currency id and stored date text; returns null when no row matches.
    /// </summary>
    string Id(string cur, string date) => site.Rows("select Libor_ID from Trans_Libor where Libor_CurFrom=@p0 and Libor_DateFrom=@p1", cur, date).FirstOrDefault()?[0];

    [Fact]
    public async Task AddedRateShowsInTheEditPopup()
    {
        var anonymous = new Browser();
        await anonymous.Get(Add);
        Assert.EndsWith("/Login.aspx", anonymous.Url.AbsolutePath);
        var b = await Save("Pound Sterling [GBP]", "3", "12/20/2026", "4.75");
        Assert.Contains("alert('Successfully Saved')", b.Html);
        await b.Get("management/LiborRatePopup.aspx?id=" + Id("3", "2026-12-20 00:00:00"));
        Assert.Equal(("Pound Sterling [GBP]", "12/20/2026", "4.75"), (b.Value("txtFromCurrency"), b.Value("DtAddRateDate"), b.Value("txtFXRate")));
        Assert.Contains("disabled", Regex.Match(b.Html, "<input[^>]*id=\"DtAddRateDate\"[^>]*>").Value);
    }

    [Fact]
    public async Task RepeatedEmptyAndEditedRates()
    {
        await Save("Euro [EUR]", "2", "12/21/2026", "1.5");
        var b = await Save("Euro [EUR]", "2", "12/21/2026", "1.6");
        Assert.Contains("alert('This Combination Already Exist. !')", b.Html);
        b = await Save("Euro [EUR]", "2", "12/22/2026", "");
        Assert.Contains("alert('Please Insert FX Margin Rate.')", b.Html);
        Assert.Null(Id("2", "2026-12-22 00:00:00"));
        var edit = "management/LiborRatePopup.aspx?id=" + Id("2", "2026-12-21 00:00:00");
        await b.Get(edit);
        // Only the rate changes; the other fields go back as the edit page shows them, and the
        // disabled date is left out.
        await b.Post(new() { ["txtFXRate"] = "1.75" }, "btnSave");
        Assert.Contains("alert('Successfully Saved')", b.Html);
        await b.Get(edit);
        Assert.Equal("1.75", b.Value("txtFXRate"));
    }

    [Fact]
    public async Task CurrencyListAnswersMatches()
    {
        var b = await Browser.SignIn();
        await b.Get(Add);
        // The lookup spec sits in the currency box's CallAjax call, HTML-encoded inside the
        // attribute.
        var spec = Regex.Match(System.Net.WebUtility.HtmlDecode(b.Html), @"CallAjax\(this,'GenericAjaxList',event,'([^']*)'\)").Groups[1].Value;
        // Each match comes back as one label|id line, and text that matches nothing gives an empty
        // body.
        Assert.Equal("Euro [EUR]|2\n", await b.Get("GenericAjaxList.ashx?spec=" + Uri.EscapeDataString(spec) + "&text=eu"));
        Assert.Equal("", await b.Get("GenericAjaxList.ashx?spec=" + Uri.EscapeDataString(spec) + "&text=zz"));
    }
}
