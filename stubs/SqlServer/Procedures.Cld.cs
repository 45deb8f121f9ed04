// Part of the SQL Server stand-in: the trade-change (CLD) export procedure.
public static partial class Procedures
{
    // Tables: 0 the header (TMCODE, trade date, records); 1 the company's trades of that segment and date whose
    // client was changed and not yet accepted (trade number, old and new client code); 2 their ids;
    // 3 filedate, filecode (T + two-digit number of today's CLD files), filedatetime.
    public static void Sp_TradeChangeExport(Proc p)
    {
        const string trades = " from trans_exchangetrades where ExchangeTrades_CompanyID = @p0 and date(ExchangeTrades_TradeDate) = date(@p1)"
            + " and ExchangeTrades_Segment = @p2 and ifnull(ExchangeTrades_OldCustomerID, '') <> '' and ifnull(exchangetrades_tradechangeacceptedbyexchange, '') = ''";
        string[] a = { p["Company"], p["Tradedate"], p["segment"] };
        p.Select("select exch_TMCode as TMCODE, strftime('%d%m%Y', @p1) as TradeDate, (select count(*)" + trades + ") as Records from tbl_master_companyExchange where exch_compId = @p0 and exch_segmentId = @p2", a);
        p.Select("select ExchangeTrades_TradeNumber, (select cnt_ucc from tbl_master_contact where cnt_internalId = ExchangeTrades_OldCustomerID) as OldClient,"
            + " (select cnt_ucc from tbl_master_contact where cnt_internalId = ExchangeTrades_CustomerID) as NewClient" + trades + " order by ExchangeTrades_TradeNumber", a);
        p.Select("select exchangetrades_id" + trades, a);
        p.Select("select strftime('%d%m', @p0) as filedate, printf('T%02d', count(*) + 1) as filecode, strftime('%Y%m%d%H%M%S', 'now', 'localtime') as filedatetime"
            + " from Trans_ExportFiles where ExportFiles_Type = 'CLD' and ExportFiles_Segment = @p1 and date(ExportFiles_CreateDateTime) = date('now', 'localtime')", a[1], a[2]);
    }
}
