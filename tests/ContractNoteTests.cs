/*
 * Tests contract note generation for one settlement: numbering all its trades, answering a second
 * run differently, deleting, then numbering chosen clients while reusing freed numbers before
 * numbering the rest. It also covers the client, branch and group pickers, which answer through
 * page callbacks.
 */
using Xunit;

[Collection("site")]
public class ContractNoteTests
{
    const string Page = "management/contractnogenarationiframe.aspx";
    readonly Site site;
    public ContractNoteTests(Site site) => this.site = site;

    /// <summary>
    /// Contract note numbers of trades 1201 to 1204 in id order, with - for a trade that has none.
    /// </summary>
    string[] Numbers() => site.Rows("select ifnull(ExchangeTrades_ContractNoteNumber,'-') from trans_exchangetrades where exchangetrades_id between 1201 and 1204 order by exchangetrades_id").Select(r => r[0]).ToArray();

    /// <summary>
    /// Mode 1 presses btnshow to generate and any other mode presses btnremove; a dictionary that
    /// is passed in is changed in place.
    /// </summary>
    static Task<string> Run(Browser b, string mode, Dictionary<string, string> changes = null)
    {
        changes ??= new();
        changes["ddlGeneration"] = mode;
        return b.Post(changes, mode == "1" ? "btnshow" : "btnremove");
    }

    [Fact]
    public async Task GeneratingAndDeletingNumbersTheSettlementsTrades()
    {
        var b = await Browser.SignIn();
        await b.Get(Page);
        Assert.Equal("11-12-2026", b.Value("dtfor"));
        // The date box is disabled, so Browser.Fields leaves it out of every post.
        Assert.Matches("<input[^>]*id=\"dtfor\"[^>]*disabled", b.Html);
        Assert.Contains("[ N ]", b.Html);

        await Run(b, "1");
        // One row for settlement N: 3 notes numbered 1 to 3, with trades 1201 and 1202 sharing
        // note 1.
        Assert.Contains("<td align=\"left\">N</td><td align=\"left\">3 </td><td align=\"left\">1 - 3 </td>", b.Html);
        Assert.Equal(new[] { "1", "1", "2", "3" }, Numbers());
        await Run(b, "1");
        Assert.Contains("alertshow(1);", b.Html);

        await Run(b, "2");
        Assert.Contains("alertshow(3);", b.Html);
        Assert.Equal(new[] { "-", "-", "-", "-" }, Numbers());

        // chosen clients only, reusing the freed numbers; then the rest, numbered on
        await Run(b, "1", new() { ["other"] = "RadioBtnOtherGroupBySelected", ["HiddenField_Client"] = "'CL1202'", ["chkreuse"] = "on" });
        // With reuse on, the chosen client's single note takes the freed number 1, which lands on
        // the third trade.
        Assert.Contains("<td align=\"left\">1 </td><td align=\"left\">1 - 1 </td>", b.Html);
        Assert.Equal(new[] { "-", "-", "1", "-" }, Numbers());
        await Run(b, "1", new() { ["other"] = "RadioBtnOtherGroupByAll" });
        // The rest continue after it: 2 notes numbered 2 to 3, so 1201 and 1202 get 2 and 1204
        // gets 3, while the third trade keeps 1.
        Assert.Contains("<td align=\"left\">2 </td><td align=\"left\">2 - 3 </td>", b.Html);
        Assert.Equal(new[] { "2", "2", "1", "3" }, Numbers());
    }

    [Fact]
    public async Task ChoosingClientsBranchesAndGroups()
    {
        var b = await Browser.SignIn();
        await b.Get(Page);
        // Each callback answers a Clients~ list of quoted ids, built from picked entries, from a
        // branch or from a group.
        Assert.Contains("Clients~'CL1201','CL1203'", await b.Callback("Clients~CL1201-C1201;Asha Mehta [C1201],CL1203-C1203;Sunil Das [C1203]"));
        Assert.Contains("Clients~'CL1201','CL1202'", await b.Callback("Branch~12;Mumbai Fort"));
        Assert.Contains("Clients~'CL1201','CL1203'", await b.Callback("Group~1201;Mehta Family~Family"));

        await b.Post(new() { ["ddlGroupBy"] = "Group" }, "BtnGroup");
        Assert.Contains("<option value=\"Family\">Family</option>", b.Html);
        Assert.Contains("<option value=\"Dealer\">Dealer</option>", b.Html);
    }
}
