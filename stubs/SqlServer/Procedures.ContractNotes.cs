// Part of the SQL Server stand-in: the contract note number procedure.
public static partial class Procedures
{
    // Mode G: one number per client and settlement type for the chosen trades without one (freed numbers
    // first with REUSECHK=CHK, else on from the highest); table 0 per type count and range, table 1 CNTRSTATUS.
    // Mode D: removes the chosen trades' numbers and frees those no trade keeps.
    public static void ContactNumberGenarationCHECKING(Proc p)
    {
        object[] a = { p["Companyid"], p["segment"], p["settlementnom"], p["DATE"], p["FINYEAR"], p["clients"].Replace("'", ""), p["instrument"] };
        string nos = " from Trans_ContractNoteNumbers where cnn_CompanyID=@p0 and cnn_Segment=@p1 and cnn_FinYear=@p4";
        string trades = " from trans_exchangetrades where ExchangeTrades_CompanyID=@p0 and ExchangeTrades_Segment=@p1 and ExchangeTrades_FinYear=@p4";
        string chosen = trades + " and ExchangeTrades_SettlementNumber=@p2 and substr(ExchangeTrades_TradeDate,1,10)=substr(@p3,1,10)"
            + " and (@p5='ALL' or instr(','||@p5||',', ','||ExchangeTrades_CustomerID||',')>0)"
            + " and (@p6='ALL' or instr(','||@p6||',', ','||ExchangeTrades_ProductSeriesID||',')>0)";
        if (p["Mode"] == "D")
        {
            p.Exec("update trans_exchangetrades set ExchangeTrades_ContractNoteNumber=null where exchangetrades_id in (select exchangetrades_id" + chosen + ")", a);
            p.Exec("update Trans_ContractNoteNumbers set cnn_Free=1 where cnn_Number not in (select cast(ExchangeTrades_ContractNoteNumber as integer)" + trades
                + " and ExchangeTrades_ContractNoteNumber is not null) and rowid in (select rowid" + nos + ")", a);
            return;
        }
        string list = (string)p.Scalar("select group_concat(t||'|'||c) from (select distinct ExchangeTrades_SettlementType t, ExchangeTrades_CustomerID c"
            + chosen + " and ExchangeTrades_ContractNoteNumber is null order by 1, 2)", a);
        var given = new SortedDictionary<string, List<long>>();
        foreach (var item in (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] tc = item.Split('|');
            object n = p["REUSECHK"] == "CHK" ? p.Scalar("select min(cnn_Number)" + nos + " and cnn_Free=1", a) : null;
            if (n != null) p.Exec("update Trans_ContractNoteNumbers set cnn_Free=0 where rowid in (select rowid" + nos + " and cnn_Number=@p7)", a.Append(n).ToArray());
            else
            {
                n = p.Scalar("select ifnull(max(cnn_Number),0)+1" + nos, a);
                p.Exec("insert into Trans_ContractNoteNumbers values (@p0, @p1, @p4, @p7, 0)", a.Append(n).ToArray());
            }
            p.Exec("update trans_exchangetrades set ExchangeTrades_ContractNoteNumber=@p7 where exchangetrades_id in (select exchangetrades_id" + chosen
                + " and ExchangeTrades_ContractNoteNumber is null and ExchangeTrades_SettlementType=@p8 and ExchangeTrades_CustomerID=@p9)", a.Append(n).Append(tc[0]).Append(tc[1]).ToArray());
            if (!given.ContainsKey(tc[0])) given[tc[0]] = new List<long>();
            given[tc[0]].Add((long)n);
        }
        var args = given.SelectMany(g => new object[] { g.Key, g.Value.Count, g.Value.Min() + " - " + g.Value.Max() }).ToArray();
        p.Select(given.Count == 0 ? "select '' CNTRSettlementType, 0 TOTALNO, '' NORANGE where 0"
            : string.Join(" union all ", given.Select((g, i) => $"select @p{3 * i} CNTRSettlementType, @p{3 * i + 1} TOTALNO, @p{3 * i + 2} NORANGE")), args);
        p.Select("select @p0 CNTRSTATUS", given.Count == 0 ? "1" : "0");
    }
}
