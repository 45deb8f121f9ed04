/*
 * Checks the CDSL RTA list page: the grid's filter row hides rows that don't match until its All
 * command clears it, an anonymous request is redirected to sign-in, and a signed-in user whose
 * group lacks the page gets a 403 with no rows.
 */
using System.Net;
using Xunit;

[Collection("site")]
public class CdslRtaTests
{
    /// <summary>
    /// The three rows the page lists when unfiltered; the filter text below matches only the
    /// second.
    /// </summary>
    static readonly string[] Names = { "Crest Corporate Registrars", "Delta Transfer Agents", "Everest Share Services" };

    public CdslRtaTests(Site site) { }

    [Fact]
    public async Task TheFilterRowNarrowsTheRtasAndAllRecordsClearsIt()
    {
        var browser = await Browser.SignIn();
        await browser.Get("management/cdslRTA.aspx");
        Assert.All(Names, name => Assert.Contains(name, browser.Html));
        Assert.DoesNotContain("gridProduct$flt", browser.Html);

        // The filter row is absent until this postback; argument s brings it up, and argument $flt
        // below applies the text typed into it.
        await browser.Post(eventTarget: "gridProduct", eventArgument: "s");
        Assert.Contains("name=\"gridProduct$flt1\"", browser.Html);
        await browser.Post(new() { ["gridProduct$flt1"] = "Delta" }, eventTarget: "gridProduct", eventArgument: "$flt");
        Assert.Contains(Names[1], browser.Html);
        Assert.DoesNotContain(Names[0], browser.Html);
        Assert.DoesNotContain(Names[2], browser.Html);

        await browser.Post(eventTarget: "gridProduct", eventArgument: "All");
        Assert.All(Names, name => Assert.Contains(name, browser.Html));
    }

    [Fact]
    public async Task TheAccessCheckSendsNoSessionToSignInAndTurnsAwayAGroupWithoutThePage()
    {
        var visitor = new Browser();
        await visitor.Get("management/cdslRTA.aspx");
        Assert.EndsWith("/Login.aspx", visitor.Url.AbsolutePath);

        var mcx = await Browser.SignIn("mcxuser", "mcx123");
        await mcx.Get("management/cdslRTA.aspx");
        Assert.Equal(HttpStatusCode.Forbidden, mcx.Status);
        Assert.Contains("You are not allowed to open this page.", mcx.Html);
        Assert.DoesNotContain(Names[0], mcx.Html);
    }
}
