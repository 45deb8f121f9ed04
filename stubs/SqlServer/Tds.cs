// Stand-in for SQL Server (a TDS server over SQLite), written for this project's tests and start.
// Tds: writing response tokens and reading RPC parameters (MS-TDS 7.4).
using System.Globalization;
using System.Numerics;
using System.Text;

sealed class TdsWriter
{
    // LCID 0x0409, sort id 52: SQL_Latin1_General_CP1_CI_AS (code page 1252)
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly MemoryStream m = new MemoryStream();
    public bool Failed;

    public byte[] ToArray() => m.ToArray();
    public void Byte(byte b) => m.WriteByte(b);
    public void Bytes(byte[] b) => m.Write(b);
    public void UShort(int v) => m.Write(BitConverter.GetBytes((ushort)v));
    public void Int(int v) => m.Write(BitConverter.GetBytes(v));
    public void Long(long v) => m.Write(BitConverter.GetBytes(v));
    public void Unicode(string s) => m.Write(Encoding.Unicode.GetBytes(s));
    public void BVarChar(string s) { Byte((byte)s.Length); Unicode(s); }
    public void UsVarChar(string s) { UShort(s.Length); Unicode(s); }

    public void EnvChange(byte type, string now, string old)
    {
        Byte(0xE3); UShort(3 + 2 * (now.Length + old.Length)); Byte(type); BVarChar(now); BVarChar(old);
    }

    /// DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF); status bits: 1 more, 2 error, 0x10 count, 0x20 attention.
    /// curCmd 0xC1 (SELECT) makes SqlClient leave the count out of RecordsAffected; others (0xC3 INSERT) count.
    public void Done(byte token, ushort status, long count, int curCmd = 0xC3)
    {
        Byte(token); UShort(status); UShort(curCmd); Long(count);
    }

    public void Error(int number, string msg)
    {
        msg ??= "error";
        if (msg.Length > 4000) msg = msg.Substring(0, 4000);
        Byte(0xAA); UShort(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + 1 + 4);
        Int(number); Byte(1); Byte(16); UsVarChar(msg); BVarChar(""); BVarChar(""); Int(1);
    }

    /// One result set: every column NVARCHAR(4000), or NVARCHAR(MAX) when a value is longer; then DONE/DONEINPROC with the row count.
    public void Result(string[] names, List<string[]> rows, byte doneToken)
    {
        var plp = new bool[names.Length];
        foreach (var row in rows)
            for (int i = 0; i < row.Length; i++) if (row[i] != null && row[i].Length > 4000) plp[i] = true;
        Byte(0x81); UShort(names.Length);
        for (int i = 0; i < names.Length; i++)
        {
            Int(0); UShort(0x0001); Byte(0xE7); UShort(plp[i] ? 0xFFFF : 8000); Bytes(Collation); BVarChar(names[i]);
        }
        foreach (var row in rows)
        {
            Byte(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                string v = row[i];
                if (!plp[i]) { if (v == null) UShort(0xFFFF); else { UShort(v.Length * 2); Unicode(v); } }
                else if (v == null) Long(-1);
                else { Long(v.Length * 2L); if (v.Length > 0) { Int(v.Length * 2); Unicode(v); } Int(0); }
            }
        }
        Done(doneToken, 0x11, rows.Count, 0xC1);
    }
}

record Par(string Name, string Text, byte Type);

sealed class TdsReader
{
    readonly byte[] b;
    public int Pos;
    public TdsReader(byte[] data) { b = data; }

    public byte Byte() => b[Pos++];
    public int UShort() { int v = BitConverter.ToUInt16(b, Pos); Pos += 2; return v; }
    public byte[] Take(int n) { var r = new byte[n]; Array.Copy(b, Pos, r, 0, n); Pos += n; return r; }
    public string Unicode(int chars) { string s = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return s; }

    /// One RPC parameter: name (without '@'), value as text (null for NULL), TDS type.
    public Par Param()
    {
        string name = Unicode(Byte()).TrimStart('@');
        Byte(); // status flags
        byte type = Byte();
        string value;
        switch (type)
        {
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                {
                    int max = UShort();
                    bool wide = type == 0xE7 || type == 0xEF;
                    Take(5); // collation
                    byte[] data;
                    if (max == 0xFFFF) data = Plp();
                    else { int len = UShort(); data = len == 0xFFFF ? null : Take(len); }
                    // Narrow text is decoded as Latin-1 rather than with the collation's code page
                    // 1252, so bytes 0x80 to 0x9F become control characters instead of the symbols
                    // SQL Server would read.
                    value = data == null ? null : wide ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                    break;
                }
            case 0x6A: case 0x6C:
                {
                    Byte(); Byte(); int scale = Byte();
                    int len = Byte();
                    if (len == 0) { value = null; break; }
                    bool neg = Byte() == 0;
                    string digits = new BigInteger(Take(len - 1), isUnsigned: true).ToString().PadLeft(scale + 1, '0');
                    value = (neg ? "-" : "") + (scale == 0 ? digits : digits.Substring(0, digits.Length - scale) + "." + digits.Substring(digits.Length - scale));
                    break;
                }
            case 0x26: case 0x6F:
                {
                    Byte();
                    int len = Byte();
                    value = len == 0 ? null : Fixed(type, Take(len));
                    break;
                }
            default: throw new NotSupportedException("The SQL Server stand-in does not read parameter type 0x" + type.ToString("X2") + " (@" + name + ").");
        }
        return new Par(name, value, type);
    }

    byte[] Plp()
    {
        ulong total = BitConverter.ToUInt64(b, Pos); Pos += 8;
        if (total == ulong.MaxValue) return null;
        var m = new MemoryStream();
        while (true)
        {
            int n = BitConverter.ToInt32(b, Pos); Pos += 4;
            if (n == 0) return m.ToArray();
            m.Write(b, Pos, n); Pos += n;
        }
    }

    static string Fixed(byte type, byte[] d)
    {
        var inv = CultureInfo.InvariantCulture;
        switch (type)
        {
            case 0x26: return d.Length == 1 ? d[0].ToString() : d.Length == 2 ? BitConverter.ToInt16(d).ToString(inv)
                    : d.Length == 4 ? BitConverter.ToInt32(d).ToString(inv) : BitConverter.ToInt64(d).ToString(inv);
            default: // 0x6F DATETIMN
                var t = d.Length == 4
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) * 10 / 3.0));
                return t.ToString(Proc.DateFormat, inv);
        }
    }
}
