// Stand-in for SQL Server (a TDS server over SQLite), written for this project's tests and start.
// Program: opens (or creates) the SQLite file and serves TDS 7.4 on 127.0.0.1:<port>, one thread a connection.
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

static class Program
{
    public static readonly object DbLock = new object();
    public static SqliteConnection Db;

    static int Main(string[] args)
    {
        if (args.Length < 3) { Console.Error.WriteLine("usage: SqlServerStandIn <port> <sqlite file> <db folder>"); return 2; }
        int port = int.Parse(args[0]);
        string file = Path.GetFullPath(args[1]);
        bool fresh = !File.Exists(file);
        Db = new SqliteConnection("Data Source=" + file);
        Db.Open();
        if (fresh)
        {
            try
            {
                foreach (var name in new[] { "schema.sql", "sample.sql" })
                {
                    string path = Path.Combine(args[2], name);
                    if (!File.Exists(path)) continue;
                    using var tx = Db.BeginTransaction();
                    using var cmd = Db.CreateCommand();
                    cmd.Transaction = tx;
                    cmd.CommandText = TSql.Rewrite(File.ReadAllText(path));
                    if (cmd.CommandText.Trim().Length > 0) cmd.ExecuteNonQuery();
                    tx.Commit();
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("creating the database failed: " + e.Message);
                Db.Close();
                SqliteConnection.ClearAllPools();
                File.Delete(file);
                return 1;
            }
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            // Each connection gets its own thread, but Batch and Rpc hold Program.DbLock for all
            // database work, so requests from different connections run one at a time, unlike SQL
            // Server, which runs sessions concurrently.
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }
}

/// One client connection: reads TDS messages, answers them.
sealed class Session
{
    readonly TcpClient client;
    readonly NetworkStream net;
    int packetSize = 4096;

    public Session(TcpClient c) { client = c; net = c.GetStream(); }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, msg) = ReadMessage();
                if (msg == null) break;
                switch (type)
                {
                    case 0x12: Send(0x04, PreLogin()); break;
                    case 0x10: Send(0x04, Login(msg)); break;
                    case 0x01: Send(0x04, Batch(msg)); break;
                    case 0x03: Send(0x04, Rpc(msg)); break;
                    // An attention only gets a DONE with the attention bit. Each message is
                    // answered in full before the next is read, so nothing is cancelled here,
                    // whereas SQL Server cancels the running request.
                    case 0x06: { var w = new TdsWriter(); w.Done(0xFD, 0x20, 0); Send(0x04, w.ToArray()); break; }
                    default:
                        {
                            var w = new TdsWriter();
                            w.Error(50000, "The SQL Server stand-in does not handle TDS message type 0x" + type.ToString("X2") + ".");
                            w.Done(0xFD, 0x02, 0);
                            Send(0x04, w.ToArray());
                            break;
                        }
                }
            }
        }
        catch (IOException) { }
        catch (SocketException) { }
        catch (Exception e) { Console.Error.WriteLine("connection error: " + e); }
        finally { client.Close(); }
    }

    (byte, byte[]) ReadMessage()
    {
        var body = new MemoryStream();
        byte type = 0;
        var head = new byte[8];
        while (true)
        {
            if (!ReadFull(head, 8)) return (0, null);
            type = head[0];
            int len = (head[2] << 8) | head[3];
            var part = new byte[len - 8];
            if (!ReadFull(part, part.Length)) return (0, null);
            body.Write(part);
            if ((head[1] & 0x01) != 0) return (type, body.ToArray());   // EOM; other status bits (reset connection) ignored
        }
    }

    bool ReadFull(byte[] buf, int n)
    {
        int got = 0;
        while (got < n)
        {
            int r = net.Read(buf, got, n - got);
            if (r <= 0) return false;
            got += r;
        }
        return true;
    }

    void Send(byte type, byte[] data)
    {
        int max = packetSize - 8, pos = 0;
        byte id = 1;
        var buf = new MemoryStream();
        do
        {
            int n = Math.Min(max, data.Length - pos);
            bool last = pos + n >= data.Length;
            int len = n + 8;
            // The header's SPID field is the same for every connection, unlike SQL Server, which
            // puts each session's own id there.
            buf.Write(new byte[] { type, (byte)(last ? 1 : 0), (byte)(len >> 8), (byte)len, 0, 0x34, id++, 0 });
            buf.Write(data, pos, n);
            pos += n;
        } while (pos < data.Length);
        net.Write(buf.GetBuffer(), 0, (int)buf.Length);
    }

    static byte[] PreLogin()
    {
        // options: VERSION(6) ENCRYPTION(1)=NOT_SUP INSTOPT(1) THREADID(4) MARS(1)
        byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0, 0, 0, 0x34 }, new byte[] { 0 } };
        byte[] tokens = { 0, 1, 2, 3, 4 };
        var m = new MemoryStream();
        int offset = tokens.Length * 5 + 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            m.Write(new byte[] { tokens[i], (byte)(offset >> 8), (byte)offset, 0, (byte)values[i].Length });
            offset += values[i].Length;
        }
        m.WriteByte(0xFF);
        foreach (var v in values) m.Write(v);
        return m.ToArray();
    }

    /// <summary>
    /// No user name or password is checked and the database name is taken as given, whereas SQL
    /// Server authenticates the login and rejects a database it does not have.
    /// </summary>
    byte[] Login(byte[] m)
    {
        int requested = BitConverter.ToInt32(m, 8);
        packetSize = requested >= 512 && requested <= 32767 ? requested : 4096;
        int dbOff = BitConverter.ToUInt16(m, 68), dbLen = BitConverter.ToUInt16(m, 70);
        string db = dbLen > 0 ? Encoding.Unicode.GetString(m, dbOff, dbLen * 2) : "master";
        var w = new TdsWriter();
        w.EnvChange(1, db, "master");
        w.Byte(0xE3); w.UShort(8); w.Byte(7); w.Byte(5); w.Bytes(TdsWriter.Collation); w.Byte(0);
        w.EnvChange(4, packetSize.ToString(), "4096");
        // LOGINACK: interface SQL_TSQL, TDS 7.4, program name, version 15.0.2000
        string prog = "Microsoft SQL Server";
        w.Byte(0xAD); w.UShort((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
        w.Byte(1); w.Bytes(new byte[] { 0x74, 0, 0, 0x04 }); w.BVarChar(prog); w.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        w.Done(0xFD, 0, 0);
        return w.ToArray();
    }

    static byte[] Batch(byte[] m)
    {
        int skip = BitConverter.ToInt32(m, 0);
        string sql = Encoding.Unicode.GetString(m, skip, m.Length - skip);
        var w = new TdsWriter();
        lock (Program.DbLock)
        {
            try { Runner.Batch(w, sql, null, 0xFD); }
            catch (Exception e) { Fail(w, 50000, e, sql); }
        }
        w.Done(0xFD, w.Failed ? (ushort)0x02 : (ushort)0, 0);
        return w.ToArray();
    }

    static byte[] Rpc(byte[] m)
    {
        var w = new TdsWriter();
        string name = "?";
        try
        {
            var r = new TdsReader(m);
            r.Pos = BitConverter.ToInt32(m, 0);
            int nameLen = r.UShort();
            if (nameLen == 0xFFFF) { int id = r.UShort(); name = id == 10 ? "sp_executesql" : "procedure id " + id; }
            else name = r.Unicode(nameLen);
            r.UShort(); // option flags
            var pars = new List<Par>();
            while (r.Pos < m.Length && m[r.Pos] != 0x80 && m[r.Pos] != 0xFF)
                pars.Add(r.Param());
            name = name.Replace("[", "").Replace("]", "");
            name = name.Substring(name.LastIndexOf('.') + 1);
            lock (Program.DbLock)
            {
                if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    string sql = pars.Count > 0 ? pars[0].Text : "";
                    var bind = pars.Skip(2).ToList();
                    try { Runner.Batch(w, sql, bind, 0xFF); }
                    catch (Exception e) { Fail(w, 50000, e, sql); }
                }
                else
                {
                    var method = typeof(Procedures).GetMethod(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.IgnoreCase, new[] { typeof(Proc) });
                    if (method == null)
                    {
                        w.Error(2812, "Could not find stored procedure '" + name + "'.");
                        w.Failed = true;
                    }
                    else
                    {
                        try { method.Invoke(null, new object[] { new Proc(w, pars) }); }
                        catch (System.Reflection.TargetInvocationException e) { Fail(w, 50000, e.InnerException, name); }
                    }
                }
            }
        }
        catch (Exception e) { Fail(w, 50000, e, name); }
        // A procedure that did not fail always reports return status 0, unlike SQL Server, where
        // the status is the value the procedure returns.
        if (!w.Failed) { w.Byte(0x79); w.Int(0); }
        w.Done(0xFE, w.Failed ? (ushort)0x02 : (ushort)0, 0);
        return w.ToArray();
    }

    static void Fail(TdsWriter w, int number, Exception e, string what)
    {
        Console.Error.WriteLine("error: " + e.Message + " [" + what + "]");
        w.Error(number, e.Message);
        w.Failed = true;
    }
}
