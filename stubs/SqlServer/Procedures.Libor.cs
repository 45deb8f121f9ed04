// Part of the SQL Server stand-in: the LIBOR rate procedure (only the actions the popup calls).
public static partial class Procedures
{
    public static void InsertFetchUpDel_LiborRate(Proc p)
    {
        if (p["Action"] == "Insert")
            p.Exec("insert into Trans_Libor (Libor_CurFrom, Libor_DateFrom, Libor_Rate, Libor_CreateUser, Libor_CreateDateTime) values (@p0, @p1, @p2, @p3, @p4)",
                p["Insert_FromCurrency"], p["Insert_RateDate"], p["Insert_Rate"], p["Insert_CreateUser"], p["Insert_CreateDateTime"]);
        else if (p["Action"] == "Edit")
            p.Exec("update Trans_Libor set Libor_Rate = @p0, Libor_ModifyUser = @p1, Libor_ModifyDateTime = @p2 where Libor_DateFrom = @p3 and Libor_CurFrom = @p4",
                p["Update_Rate"], p["Update_ModifyUser"], p["Update_ModifyDateTime"], p["Update_RateDate"], p["Update_FromCurrency"]);
    }
}
