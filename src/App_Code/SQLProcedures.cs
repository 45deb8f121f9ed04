/*
 * Calls a stored procedure on the DBConnectionDefault connection and returns all of its result
 * sets, or only the first one as a table. Each non-null name slot becomes an @ parameter whose SQL
 * type comes from the type code. Its value string is converted to match that type, or sent as
 * DBNull when the value is null.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Calls a stored procedure with @name parameters taken from three parallel arrays
/// (name, type code, value); unfilled (null) slots are skipped.
/// Types: V varchar, C char, I int, DE decimal, D datetime (en-US text).
/// </summary>
public static class SQLProcedures
{
    public static DataTable SelectProcedureArr(string name, string[] names, string[] types, string[] values)
    {
        DataSet ds = SelectProcedureArrDS(name, names, types, values);
        // A procedure that returns no result set gives an empty table, not null.
        return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
    }

    public static DataSet SelectProcedureArrDS(string name, string[] names, string[] types, string[] values)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(name, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            // The loop is driven by names.Length, so types and values must be at least as long as
            // names, or indexing throws.
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == null) continue;
                SqlParameter p = cmd.Parameters.Add("@" + names[i], DbType(types[i]));
                if (values[i] == null) p.Value = DBNull.Value;
                else if (types[i] == "I") p.Value = Convert.ToInt32(values[i]);
                else if (types[i] == "DE") p.Value = Convert.ToDecimal(values[i]);
                else if (types[i] == "D") p.Value = Convert.ToDateTime(values[i]);
                else p.Value = values[i];
            }
            new SqlDataAdapter(cmd).Fill(ds);
        }
        return ds;
    }

    /// <summary>
    /// Any code not listed, including "V" and null, maps to VarChar.
    /// </summary>
    static SqlDbType DbType(string type)
    {
        switch (type)
        {
            case "C": return SqlDbType.Char;
            case "I": return SqlDbType.Int;
            case "DE": return SqlDbType.Decimal;
            case "D": return SqlDbType.DateTime;
            default: return SqlDbType.VarChar;
        }
    }
}
