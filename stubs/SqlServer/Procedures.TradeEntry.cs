// Part of the SQL Server stand-in: the commodity trade entry popup's procedures.
public static partial class Procedures
{
    // A buy row for the buyer and a sell row for the seller; TYPE (1 buyer, 2 seller, 3 both, 4 neither) says which is a client.
    public static void TradesEntryComm(Proc p)
    {
        string type = p["TYPE"];
        foreach (var (side, party, client) in new[] { ("B", p["BUYCLIENT"], type == "1" || type == "3"), ("S", p["SELLCLIENT"], type == "2" || type == "3") })
            p.Exec("insert into trans_comexchangetrades (ComExchangeTrades_CompanyID, ComExchangeTrades_Segment, ComExchangeTrades_FinYear, ComExchangeTrades_SettlementNumber, ComExchangeTrades_SettlementType, ComExchangeTrades_TradeDate, ComExchangeTrades_OrderNumber, ComExchangeTrades_TradeNumber, ComExchangeTrades_CustomerID, ComExchangeTrades_IsClient, ComExchangeTrades_BuySell, ComExchangeTrades_ProductSeriesID, ComExchangeTrades_TradeCategory, ComExchangeTrades_QuantityLots, ComExchangeTrades_UnitPrice, ComExchangeTrades_Remarks, ComExchangeTrades_CreateUser) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16)",
                p["Companyid"], p["segment"], p["finyear"], p["SETTNO"], p["SETTTYPE"], Proc.Date(p["date"]), p["ORDERNO"], p["TRADENO"],
                party, client ? "Y" : "N", side, p["SCRIP"], p["CATEGORY"], p["QTY"], p["RATE"], p["Remarks"], p["createuser"]);
    }

    // Changes both rows of the trade (same trade number, date, segment and company) that row EXCHID belongs to.
    public static void TradesEntryModifyCOMM(Proc p)
    {
        p.Exec("update trans_comexchangetrades set ComExchangeTrades_ProductSeriesID = @p0, ComExchangeTrades_QuantityLots = @p1, ComExchangeTrades_UnitPrice = @p2, ComExchangeTrades_OrderNumber = @p3, ComExchangeTrades_TradeNumber = @p4, ComExchangeTrades_Remarks = @p5, ComExchangeTrades_TradeCategory = @p6 where ComExchangeTrades_ID in (select b.ComExchangeTrades_ID from trans_comexchangetrades a join trans_comexchangetrades b using (ComExchangeTrades_TradeNumber, ComExchangeTrades_TradeDate, ComExchangeTrades_Segment, ComExchangeTrades_CompanyID) where a.ComExchangeTrades_ID = @p7)",
            p["SCRIP"], p["QTY"], p["RATE"], p["ORDERNO"], p["TRADENO"], p["Remarks"], p["CATEGORY"], p["EXCHID"]);
    }

    // PopShow: the trade row whose id comes in BranchHierchy, of the user's segment and company, with its instrument's name.
    public static void TradesEntryDisplayCOMM(Proc p)
    {
        p.Select("select t.*, e.Equity_TickerSymbol || ' [' || e.Equity_Series || ']' as ScripName from trans_comexchangetrades t left join master_equity e on e.Equity_SeriesID = t.ComExchangeTrades_ProductSeriesID where t.ComExchangeTrades_ID = @p0 and t.ComExchangeTrades_Segment = @p1 and t.ComExchangeTrades_CompanyID = @p2",
            p["BranchHierchy"], p["Segment"], p["Companyid"]);
    }
}
