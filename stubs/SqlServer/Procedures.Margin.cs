// Part of the SQL Server stand-in: the F&O margin file imports (file forms in README.md, "Margin files").
public static partial class Procedures
{
    // Kind 1, margin CSV: the kind-1 margins of @Date for the segment and company (select / delete), or the file's import.
    public static void SP_INSUP_MarginFOCSV(Proc p)
    {
        const string where = " from Trans_MarginFO where MarginFO_Kind = 1 and MarginFO_Date = @p0 and MarginFO_Segment = @p1 and MarginFO_CompanyID = @p2";
        object[] args = { p["Date"], p["ExcSegmt"], p["ExchangeTrades_CompanyID"] };
        if (p["Module"] == "Select_Margin_ByDate") p.Select("select MarginFO_Symbol, MarginFO_Margin" + where, args);
        else if (p["Module"] == "Delete_Margin_ByDate") p.Exec("delete" + where, args);
        else ImportMargins(p, 1);
    }

    public static void SP_INSUP_ExportPosition(Proc p) => ImportMargins(p, 2);
    public static void Import_SpanMarginFO(Proc p) => ImportMargins(p, 3);
    public static void Import_ProtectorMarginFile(Proc p) => ImportMargins(p, 4);
    public static void Import_NSEFO_MG17(Proc p) => ImportMargins(p, 5);
    public static void Import_ProtectorPeakMarginFile(Proc p) => ImportMargins(p, 6);
    public static void UDIFF_NSEFO_Margin(Proc p) => ImportMargins(p, 7);

    // One margin row per line of the file at @FilePath: "symbol,margin" (kind 1: "date,symbol,margin", stored under @Date).
    static void ImportMargins(Proc p, int kind)
    {
        foreach (var line in System.IO.File.ReadAllLines(p["FilePath"]))
        {
            var f = line.Split(',');
            int at = kind == 1 ? 1 : 0;
            p.Exec("insert into Trans_MarginFO (MarginFO_Date, MarginFO_Symbol, MarginFO_Margin, MarginFO_Adhoc, MarginFO_Kind, MarginFO_Segment, MarginFO_CompanyID, MarginFO_CreateUser)"
                + " values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", p["Date"], f[at].Trim(), f[at + 1].Trim(), p["Adhoc"], kind,
                p["ExcSegmt"], p["ExchangeTrades_CompanyID"] ?? p["ComExchangeTrades_CompanyID"], p["ModifyUser"]);
        }
    }
}
