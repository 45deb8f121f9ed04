/*
 * Tests the commodity trade popup: the lookup lists for instrument, client and party, adding a
 * trade whose buy side is a client, reopening it for edit, modifying it, and an unknown id falling
 * back to add mode.
 */
using Xunit;

[Collection("site")]
public class TradeEntryTests
{
    /// <summary>
    /// Add or Edit&amp;id= followed by the id is appended to this URL.
    /// </summary>
    const string Popup = "management/tradeentrycommpopup.aspx?date=12/13/2026&type=";
    readonly Site site;

    public TradeEntryTests(Site site) => this.site = site;

    // Adds a GOLD trade through the add popup; answers the id of its buy row.
    async Task<string> Add(Browser b, string tradeNo, string buyer, string sellerKind, string seller)
    {
        await b.Get(Popup + "Add");
        Assert.Contains("PageLoad_Add();", b.Html);
        // Quantity, rate and instrument are fixed, the buyer is always a client, and the seller
        // kind is Clients or Others with the given id in the hidden box.
        await b.Post(new() { ["txtorderno"] = "O" + tradeNo, ["txttradeno"] = tradeNo, ["txtInstrument"] = "GOLD [FUTCOM]", ["txtInstrument_hidden"] = "7001", ["txtCategory"] = "NORMAL", ["txtqty"] = "5", ["txtrate"] = "71250.5", ["cmbBoughtfrom"] = "Clients", ["txtbuy_hidden"] = buyer, ["cmbSoldTo"] = sellerKind, ["txtsell_hidden"] = seller }, "BtnUpdateAdd");
        // closepopup('1') follows an add, and closepopup('2') follows a modify.
        Assert.Contains("closepopup('1');", b.Html);
        return site.Rows("select ComExchangeTrades_ID from trans_comexchangetrades where ComExchangeTrades_TradeNumber = @p0 and ComExchangeTrades_BuySell = 'B'", tradeNo)[0][0];
    }

    [Fact]
    public async Task TheMcxUserAddsATradePickedFromTheTypedListsAndTheEditPopupShowsIt()
    {
        var b = await Browser.SignIn("mcxuser", "mcx123");
        // Each lookup answers one label|id line per match for the spec and the typed text.
        Assert.Equal("GOLD [FUTCOM]|7001\n", await b.Get("GenericAjaxList.ashx?spec=Instrument~7&text=GO"));
        Assert.Equal("Anand Traders [C901]|CL901\n", await b.Get("GenericAjaxList.ashx?spec=Client&text=Anand"));
        Assert.Equal("Mehta Sub-Broking|PT902\n", await b.Get("GenericAjaxList.ashx?spec=Party&text=Meh"));
        var id = await Add(b, "T9001", "CL901", "Others", "PT902");
        Assert.Contains("'Instrument~7'", b.Html);

        await b.Get(Popup + "Edit&id=" + id);
        Assert.Contains("PageLoad_Edit('1');", b.Html);
        Assert.Equal("MCX - COMM", b.Value("litSegmentMain"));
        Assert.Equal(new[] { "OT9001", "T9001", "7001", "GOLD [FUTCOM]", "NORMAL", "5", "71250.5" },
            new[] { "txtorderno", "txttradeno", "txtInstrument_hidden", "txtInstrument", "txtCategory", "txtqty", "txtrate" }.Select(b.Value));
    }

    [Fact]
    public async Task BothSidesClientsMakeTwoRowsAModifyChangesTheTradeAndAnUnknownIdOpensAdd()
    {
        var b = await Browser.SignIn("mcxuser", "mcx123");
        var id = await Add(b, "T9002", "CL901", "Clients", "CL902");
        // With clients on both sides, one trade number gives a buy row and a sell row, each marked
        // as a client.
        var rows = site.Rows("select ComExchangeTrades_BuySell, ComExchangeTrades_CustomerID, ComExchangeTrades_IsClient from trans_comexchangetrades where ComExchangeTrades_TradeNumber = 'T9002' order by 1");
        Assert.Equal(new[] { "B", "CL901", "Y" }, rows[0]);
        Assert.Equal(new[] { "S", "CL902", "Y" }, rows[1]);

        await b.Get(Popup + "Edit&id=" + id);
        await b.Post(new() { ["txtqty"] = "8", ["txtrate"] = "71500" }, "BtnUpdateAdd");
        Assert.Contains("closepopup('2');", b.Html);
        await b.Get(Popup + "Edit&id=" + id);
        Assert.Equal("8", b.Value("txtqty"));
        Assert.Equal("71500", b.Value("txtrate"));
        // The modify changes both rows of the trade, not only the buy row whose id was opened.
        Assert.Equal(2, site.Rows("select 1 from trans_comexchangetrades where ComExchangeTrades_TradeNumber = 'T9002' and ComExchangeTrades_QuantityLots = 8").Count);

        await b.Get(Popup + "Edit&id=999999");
        Assert.Contains("PageLoad_Add();", b.Html);
    }
}
