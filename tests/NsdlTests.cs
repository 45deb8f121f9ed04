/*
 * Checks the NSDL ISIN details page. Without a session it answers with a SignOff script and empty
 * fields. When signed in it shows the RTA of a known id, and an unknown id still answers 200 with
 * all five fields empty.
 */
using Xunit;

[Collection("site")]
public class NsdlTests
{
    public NsdlTests(Site site) { }

    [Fact]
    public async Task AKnownIsinShowsItsRtaToASignedInUserAndAnUnknownOneShowsEmptyFields()
    {
        var anonymous = new Browser();
        await anonymous.Get("management/frmNsdlISIN_ShowDetails.aspx?Id=2");
        // An anonymous request is not redirected; the page itself answers with the sign-off
        // script.
        Assert.Contains("SignOff();", anonymous.Html);
        Assert.Equal("", anonymous.Value("txtRTAName"));

        var browser = await Browser.SignIn();
        await browser.Get("management/frmNsdlISIN_ShowDetails.aspx?Id=2");
        Assert.Equal("IN200202", browser.Value("txtRTACode"));
        Assert.Equal("Beacon Share Registrars Ltd", browser.Value("txtRTAName"));
        Assert.Equal("5 Ring Road, Lajpat Nagar, New Delhi 110024", browser.Value("memoAddr"));
        Assert.Equal("011-26002200", browser.Value("memoPhone"));
        Assert.Equal("011-26002299", browser.Value("memoFax"));

        await browser.Get("management/frmNsdlISIN_ShowDetails.aspx?Id=999");
        Assert.Equal(System.Net.HttpStatusCode.OK, browser.Status);
        foreach (var id in new[] { "txtRTACode", "txtRTAName", "memoAddr", "memoPhone", "memoFax" })
            Assert.Equal("", browser.Value(id));
    }
}
