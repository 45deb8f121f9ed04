/*
 * Tests the daily VaR rate page. An add for a date stores one row, with the empty index VaR and
 * the non-numeric VaR margin saved as NULL. The edit page shows the saved values and saves a
 * changed rate, and an add by the user of the other segment stores nothing.
 */
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class VarRateTests
{
    readonly Site site;
    public VarRateTests(Site site) => this.site = site;

    /// <summary>
    /// Signs in as the user, opens the add page for the date and saves fixed rates for one
    /// instrument.
    /// </summary>
    async Task<Browser> Add(string user, string password, string dtupto)
    {
        var b = await Browser.SignIn(user, password);
        await b.Get("management/frmVarRateAdd.aspx?id=ADD&dtupto=" + dtupto);
        Assert.Contains("PageLoad(", b.Html);
        await b.Post(new() { ["txtSelectionID"] = "INFY [EQ]", ["txtSelectionID_hidden"] = "2", ["txtSecurityVar"] = "7.5", ["txtIndexVar"] = "",
            ["txtVarMargin"] = "abc", ["txtExtremeLossRate"] = "3.5", ["txtAdhocMargin"] = "0", ["txtSpecialMargin"] = "1", ["txtAppMargin"] = "11" }, "btnSave");
        return b;
    }

    [Fact]
    public async Task AddedRatesShowOnTheEditPageAndEditSaves()
    {
        var b = await Add("admin", "admin123", "11/14/2026");
        var row = site.Rows("select DailyVar_ID, DailyVar_IndexVar, DailyVar_VarMargin from trans_dailyvar where DailyVar_Date='2026-11-14 00:00:00'").Single();
        Assert.Equal(new string[] { null, null }, row[1..]);
        // The edit page is reached by the row's id, with the same date.
        var edit = "management/frmVarRateAdd.aspx?id=" + row[0] + "&dtupto=11/14/2026";
        await b.Get(edit);
        Assert.Equal(("INFY [EQ]", "14-11-2026", "7.5", "3.5", "11"), (b.Value("txtSelectionID").Trim(), b.Value("cmbForDate"), b.Value("txtSecurityVar"), b.Value("txtExtremeLossRate"), b.Value("txtAppMargin")));
        // The edit page names the instrument id in a SetIntruments call, and that id is posted
        // back in the hidden box along with the new rate.
        var picked = Regex.Match(b.Html, @"SetIntruments\('(\d+)'\)").Groups[1].Value;
        await b.Post(new() { ["txtSelectionID_hidden"] = picked, ["txtAppMargin"] = "12.25" }, "btnSave");
        await b.Get(edit);
        Assert.Equal(("INFY [EQ]", "12.25"), (b.Value("txtSelectionID").Trim(), b.Value("txtAppMargin")));
    }

    [Fact]
    public async Task OtherSegmentsSaveNothing()
    {
        await Add("mcxuser", "mcx123", "11/15/2026");
        Assert.Empty(site.Rows("select 1 from trans_dailyvar where DailyVar_Date='2026-11-15 00:00:00'"));
    }
}
