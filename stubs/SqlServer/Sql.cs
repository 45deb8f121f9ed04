// Stand-in for SQL Server (a TDS server over SQLite), written for this project's tests and start.
// Sql: the few T-SQL rewrites this project needs, running statements on SQLite, and the procedure API.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// The project's stored procedures: each a method `public static void Name(Proc p)`, in files Procedures.<Job>.cs.
public static partial class Procedures { }

/// What a procedure gets: its parameters, the database, and a way to send result sets back.
public sealed class Proc
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss";
    static readonly string[] DateForms = {
        "M/d/yyyy h:mm:ss tt", "M/d/yyyy h:mm tt", "M/d/yyyy H:mm:ss", "M/d/yyyy", "M-d-yyyy", "yyyy-M-d",
        "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF" };

    readonly TdsWriter w;
    readonly Dictionary<string, string> pars = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    internal Proc(TdsWriter writer, List<Par> parameters)
    {
        w = writer;
        foreach (var p in parameters) pars[p.Name] = p.Text;
    }

    public SqliteConnection Db => Program.Db;

    /// Parameter value as text (name without '@', any case); null when absent or NULL.
    public string this[string name] => pars.TryGetValue(name.TrimStart('@'), out var v) ? v : null;

    /// Runs SQLite SQL with @p0, @p1 … bound to args; its rows become the next result set sent back.
    public void Select(string sql, params object[] args)
    {
        using var cmd = Command(sql, args);
        using var r = cmd.ExecuteReader();
        Runner.Send(w, r, 0xFF);
    }

    /// Runs SQLite SQL with @p0, @p1 …; returns (and reports) the rows changed.
    public int Exec(string sql, params object[] args)
    {
        using var cmd = Command(sql, args);
        int n = cmd.ExecuteNonQuery();
        w.Done(0xFF, 0x11, Math.Max(n, 0));
        return n;
    }

    public object Scalar(string sql, params object[] args)
    {
        using var cmd = Command(sql, args);
        var v = cmd.ExecuteScalar();
        return v is DBNull ? null : v;
    }

    /// en-US or ISO date text → "yyyy-MM-dd HH:mm:ss"; other text comes back unchanged.
    public static string Date(string text)
    {
        if (text == null) return null;
        return DateTime.TryParseExact(text.Trim(), DateForms, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? d.ToString(DateFormat, CultureInfo.InvariantCulture) : text;
    }

    SqliteCommand Command(string sql, object[] args)
    {
        var cmd = Program.Db.CreateCommand();
        cmd.CommandText = sql;
        for (int i = 0; i < (args?.Length ?? 0); i++)
        {
            // A decimal argument is bound as a double, so it can lose digits that SQL Server's
            // decimal type keeps exactly.
            object v = args[i] switch
            {
                null => DBNull.Value,
                DateTime d => d.ToString(DateFormat, CultureInfo.InvariantCulture),
                decimal m => (double)m,
                var o => o
            };
            cmd.Parameters.AddWithValue("@p" + i, v);
        }
        return cmd;
    }
}

static class Runner
{
    /// Runs a T-SQL batch (rewritten) statement by statement; each answers a result set or a DONE with its count.
    public static void Batch(TdsWriter w, string tsql, List<Par> bind, byte doneToken)
    {
        foreach (var stmt in TSql.Split(TSql.Rewrite(tsql)))
        {
            using var cmd = Program.Db.CreateCommand();
            cmd.CommandText = stmt;
            if (bind != null)
                foreach (var p in bind)
                    if (Regex.Match(stmt, "@" + Regex.Escape(p.Name) + @"\b", RegexOptions.IgnoreCase) is { Success: true } used)
                        cmd.Parameters.AddWithValue(used.Value, p.Text == null ? DBNull.Value
                            : p.Type is 0x26 ? long.Parse(p.Text, CultureInfo.InvariantCulture)
                            : p.Type is 0x6A or 0x6C ? double.Parse(p.Text, CultureInfo.InvariantCulture) : p.Text);
            using var r = cmd.ExecuteReader();
            if (r.FieldCount > 0) Send(w, r, doneToken);
            else w.Done(doneToken, (ushort)(r.RecordsAffected >= 0 ? 0x11 : 0x01), Math.Max(r.RecordsAffected, 0));
        }
    }

    public static void Send(TdsWriter w, SqliteDataReader r, byte doneToken)
    {
        var names = new string[r.FieldCount];
        for (int i = 0; i < names.Length; i++) names[i] = r.GetName(i) ?? "";
        var rows = new List<string[]>();
        while (r.Read())
        {
            var row = new string[names.Length];
            // Every value reaches the client as text: doubles use the round-trip form and blobs
            // become 0x-prefixed hex, whereas SQL Server sends each column in its own type.
            for (int i = 0; i < row.Length; i++)
                row[i] = r.GetValue(i) switch
                {
                    DBNull => null,
                    double d => d.ToString("R", CultureInfo.InvariantCulture),
                    long l => l.ToString(CultureInfo.InvariantCulture),
                    byte[] b => "0x" + Convert.ToHexString(b),
                    var o => Convert.ToString(o, CultureInfo.InvariantCulture)
                };
            rows.Add(row);
        }
        w.Result(names, rows, doneToken);
    }
}

/// T-SQL → SQLite: only the forms this project sends.
static class TSql
{
    const string Lit = @"'(?:[^']|'')*'";
    // declare @v varchar(max) select @v=coalesce(@v+SEP,'')+EXPR from SRC set @v=A+@v+B select @v
    static readonly Regex Concat = new Regex(
        @"^\s*declare\s+@(?<v>\w+)\s+n?varchar\s*\(\s*max\s*\)\s*select\s+@\k<v>\s*=\s*coalesce\s*\(\s*@\k<v>\s*\+\s*(?<sep>" + Lit +
        @")\s*,\s*''\s*\)\s*\+\s*(?<expr>.+?)\s+from\s+(?<src>.+?)\s*;?\s*set\s+@\k<v>\s*=\s*(?<a>" + Lit + @")\s*\+\s*@\k<v>\s*\+\s*(?<b>" + Lit +
        @")\s*;?\s*select\s+@\k<v>\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    public static string Rewrite(string sql)
    {
        var m = Concat.Match(sql);
        if (m.Success)
            sql = "select " + m.Groups["a"].Value + "+group_concat(" + m.Groups["expr"].Value + "," + m.Groups["sep"].Value + ")+" +
                  m.Groups["b"].Value + " as [" + m.Groups["v"].Value + "] from " + m.Groups["src"].Value;
        return Funcs(Tokens(sql));
    }

    /// Comments out; date literals normalised; + → ||; isnull( → ifnull(; getdate() → now.
    static string Tokens(string s)
    {
        var o = new StringBuilder();
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            if (c == '\'')
            {
                int j = LitEnd(s, i);
                string lit = s.Substring(i, j - i), v = Unquote(lit), d = Proc.Date(v);
                // Any string literal that Proc.Date can parse is rewritten to the stored date form
                // wherever it appears, not only where SQL Server would convert it to a date.
                o.Append(d == v ? lit : "'" + d + "'");
                i = j;
            }
            else if (c == '"' || c == '[') { int j = Close(s, i); o.Append(s, i, j - i); i = j; }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int j = s.IndexOf("*/", i + 2); i = j < 0 ? s.Length : j + 2; o.Append(' '); }
            else if (c == '+') { o.Append("||"); i++; }
            else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
            {
                int j = WordEnd(s, i);
                string word = s.Substring(i, j - i);
                var call = Regex.Match(s.Substring(j), @"^\s*\(\s*\)");
                if (word.Equals("isnull", StringComparison.OrdinalIgnoreCase)) o.Append("ifnull");
                else if (word.Equals("getdate", StringComparison.OrdinalIgnoreCase) && call.Success)
                { o.Append("'" + DateTime.Now.ToString(Proc.DateFormat, CultureInfo.InvariantCulture) + "'"); j += call.Length; }
                else o.Append(word);
                i = j;
            }
            else { o.Append(c); i++; }
        }
        return o.ToString();
    }

    /// cast(X as datetime) → X; CONVERT(VARCHAR(11),X,106) → date part of X; Convert(varchar,X) → cast(X as text);
    /// dbo.fnSplitReturnTable('a,b',',') → a one-column table of the parts.
    static string Funcs(string s)
    {
        var o = new StringBuilder();
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            if (c == '\'') { int j = LitEnd(s, i); o.Append(s, i, j - i); i = j; }
            else if (c == '"' || c == '[') { int j = Close(s, i); o.Append(s, i, j - i); i = j; }
            else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
            {
                int j = WordEnd(s, i);
                string word = s.Substring(i, j - i), name = word.Substring(word.LastIndexOf('.') + 1).ToLowerInvariant();
                int k = j;
                while (k < s.Length && char.IsWhiteSpace(s[k])) k++;
                if (k < s.Length && s[k] == '(' && (name == "cast" || name == "convert" || name == "fnsplitreturntable"))
                {
                    int end = Paren(s, k);
                    o.Append(Call(name, s.Substring(k + 1, end - k - 1)));
                    i = end + 1;
                }
                else { o.Append(word); i = j; }
            }
            else { o.Append(c); i++; }
        }
        return o.ToString();
    }

    static string Call(string name, string inner)
    {
        if (name == "cast")
        {
            string x = Funcs(inner);
            var m = Regex.Match(x, @"^(.*)\s+as\s+datetime\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // cast(X as datetime) drops the cast and keeps X as it is, without the check SQL
            // Server makes that X is a valid date.
            return m.Success ? "(" + m.Groups[1].Value + ")" : "cast(" + x + ")";
        }
        var args = Args(inner).Select(a => Funcs(a).Trim()).ToList();
        if (name == "convert")
        {
            string type = Regex.Replace(args[0], @"\s", "").ToLowerInvariant();
            // Style 106 yields the first ten characters plus a midnight time, not SQL Server's
            // text of day, month name and year.
            if (type == "varchar(11)" && args.Count == 3 && args[2] == "106") return "(substr(" + args[1] + ",1,10)||' 00:00:00')";
            if ((type == "varchar" || type == "nvarchar") && args.Count == 2) return "cast(" + args[1] + " as text)";
            throw new NotSupportedException("The SQL Server stand-in does not rewrite CONVERT(" + inner + ").");
        }
        if (args.Count != 2 || !Regex.IsMatch(args[0], "^" + Lit + "$") || !Regex.IsMatch(args[1], "^" + Lit + "$"))
            throw new NotSupportedException("fnSplitReturnTable takes two string literals here.");
        string sep = Unquote(args[1]);
        var parts = sep.Length == 0 ? new[] { Unquote(args[0]) } : Unquote(args[0]).Split(sep);
        return "(select " + string.Join(" union all select ", parts.Select((p, n) => "'" + p.Replace("'", "''") + "'" + (n == 0 ? " as value" : ""))) + ")";
    }

    /// Statements of a batch: split at ';' outside literals and names.
    public static List<string> Split(string s)
    {
        var list = new List<string>();
        int start = 0;
        // Only ';' separates statements, so two statements with no semicolon between them reach
        // SQLite as one command, though T-SQL does not need the semicolon.
        for (int i = 0; i <= s.Length;)
        {
            if (i == s.Length || s[i] == ';')
            {
                string stmt = s.Substring(start, i - start).Trim();
                if (stmt.Length > 0) list.Add(stmt);
                start = ++i;
            }
            else if (s[i] == '\'') i = LitEnd(s, i);
            else if (s[i] == '"' || s[i] == '[') i = Close(s, i);
            else i++;
        }
        return list;
    }

    static List<string> Args(string s)
    {
        var list = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            if (c == '\'') { i = LitEnd(s, i); continue; }
            if (c == '"' || c == '[') { i = Close(s, i); continue; }
            if (c == '(') depth++;
            else if (c == ')') depth--;
            else if (c == ',' && depth == 0) { list.Add(s.Substring(start, i - start)); start = i + 1; }
            i++;
        }
        list.Add(s.Substring(start));
        return list;
    }

    static int Paren(string s, int open)
    {
        int depth = 0;
        for (int i = open; i < s.Length;)
        {
            char c = s[i];
            if (c == '\'') { i = LitEnd(s, i); continue; }
            if (c == '(') depth++;
            else if (c == ')' && --depth == 0) return i;
            i++;
        }
        throw new FormatException("Unbalanced parentheses in the SQL.");
    }

    static int LitEnd(string s, int i)
    {
        for (int j = i + 1; j < s.Length; j++)
            if (s[j] == '\'') { if (j + 1 < s.Length && s[j + 1] == '\'') j++; else return j + 1; }
        return s.Length;
    }

    static int Close(string s, int i)
    {
        int j = s.IndexOf(s[i] == '[' ? ']' : '"', i + 1);
        return j < 0 ? s.Length : j + 1;
    }

    static int WordEnd(string s, int i)
    {
        while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$' || s[i] == '.')) i++;
        return i;
    }

    static string Unquote(string lit) => lit.Length >= 2 ? lit.Substring(1, lit.Length - 2).Replace("''", "'") : lit;
}
