// Part of the SQL Server stand-in: the NSDL ISIN procedure.
public static partial class Procedures
{
    // The RTA of one NSDL ISIN: code, name, address lines joined, phone and fax; no row for an unknown id.
    public static void sp_ShowNsdlISIN_Detail(Proc p)
    {
        p.Select("select i.NSDLISIN_RTACode, i.NSDLISIN_RTAName, concat_ws(', ', b.NsdlBPList_BPAddress1, b.NsdlBPList_BPAddress2, b.NsdlBPList_BPAddress3) as Address, b.NsdlBPList_BPPhone, b.NsdlBPList_BPFax"
            + " from Master_NsdlISIN i join Master_NsdlBPList b on b.NsdlBPList_BPID = i.NSDLISIN_RTACode where i.NSDLISIN_ID = @p0", p["nsdl_isin_id"]);
    }
}
