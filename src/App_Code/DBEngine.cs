/*
 * Runs SQL against one SQL Server connection string fixed when the engine is built. Every query
 * path ends in GetDataTable(SqlCommand), which attaches a new connection and fills a DataTable;
 * the table/fields/where helpers only build select text for it. Insert and update text goes
 * through the private Execute, which opens its own connection and returns the affected row count.
 * Call_CheckPageaccessebility reads the current request and session and runs a parameterized count
 * through the same query path.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;

/// <summary>
/// The data layer the pages call: plain SQL text on the connection the page names
/// (an empty string means the DBConnectionDefault setting).
/// </summary>
public class DBEngine
{
    string connection;

    public DBEngine(string connection)
    {
        this.connection = string.IsNullOrEmpty(connection) ? ConfigurationManager.AppSettings["DBConnectionDefault"] : connection;
    }

    public DataTable GetDataTable(string sql)
    {
        return GetDataTable(new SqlCommand(sql));
    }

    /// <summary>Runs a command (SQL with its parameters) on this engine's connection.</summary>
    public DataTable GetDataTable(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(connection))
        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
        {
            // DataAdapter.Fill opens the still-closed connection itself and closes it afterwards,
            // so no Open call is needed here.
            cmd.Connection = con;
            da.Fill(dt);
        }
        return dt;
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        // Only a null where leaves the clause out; any other value, even empty, is appended after
        // " where ". Example: table "a", fields "x", where null gives "select x from a".
        return GetDataTable("select " + fields + " from " + table + (where == null ? "" : " where " + where));
    }

    public string[,] GetFieldValue(string table, string fields, string where, int count)
    {
        DataTable dt = GetDataTable(table, fields, where);
        // The array has one row per result row and count columns; an empty result gives a 0 ×
        // count array, and a count above the number of selected fields makes the row indexer
        // throw.
        string[,] values = new string[dt.Rows.Count, count];
        for (int i = 0; i < dt.Rows.Count; i++)
            for (int j = 0; j < count; j++)
                values[i, j] = dt.Rows[i][j].ToString();
        return values;
    }

    public int getCount(string table, string where)
    {
        // A count(*) query always yields exactly one row, so Rows[0][0] exists even when nothing
        // matches.
        return Convert.ToInt32(GetDataTable(table, "count(*)", where).Rows[0][0]);
    }

    public int InsurtFieldValue(string table, string fields, string values)
    {
        return Execute("insert into " + table + " (" + fields + ") values (" + values + ")");
    }

    public int SetFieldValue(string table, string set, string where)
    {
        return Execute("update " + table + " set " + set + " where " + where);
    }

    /// <summary>
    /// Unlike Fill, ExecuteNonQuery needs an open connection, hence the explicit Open.
    /// </summary>
    int Execute(string sql)
    {
        using (SqlConnection con = new SqlConnection(connection))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            con.Open();
            return cmd.ExecuteNonQuery();
        }
    }

    public DateTime GetDate()
    {
        // The time comes from the database server's clock, not the web server's.
        return Convert.ToDateTime(GetDataTable("select getdate()").Rows[0][0]);
    }

    /// <summary>
    /// Sends a visitor without a session to the sign-in page, and turns away a user whose group
    /// may not open the page (by its file name).
    /// </summary>
    public void Call_CheckPageaccessebility(string url)
    {
        HttpContext context = HttpContext.Current;
        if (context.Session["userid"] == null)
        {
            // Redirect with true ends the response, so the page check below is not reached for a
            // visitor without a session; the return address is the raw requested URL, encoded.
            context.Response.Redirect("~/Login.aspx?ReturnUrl=" + HttpUtility.UrlEncode(context.Request.RawUrl), true);
        }
        SqlCommand cmd = new SqlCommand("select count(*) from tbl_trans_PageAccess where pa_group=@group and pa_page=@page");
        cmd.Parameters.AddWithValue("@group", context.Session["usergroup"].ToString());
        // Only the file name of the URL path is matched. Example: ".../Reports/Trade.aspx?id=1"
        // gives "Trade.aspx", so pages with the same name in different folders share one rule.
        cmd.Parameters.AddWithValue("@page", Path.GetFileName(new Uri(url).AbsolutePath));
        // No access row for the group and page gives 403, and End stops the rest of the page.
        if (Convert.ToInt32(GetDataTable(cmd).Rows[0][0]) == 0)
        {
            context.Response.StatusCode = 403;
            context.Response.Write("You are not allowed to open this page.");
            context.Response.End();
        }
    }
}
