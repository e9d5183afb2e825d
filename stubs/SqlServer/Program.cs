// Stand-in for SQL Server (TDS 7.4 server), used because SQL Server can't be had here: it takes what the site's
// System.Data.SqlClient sends (SQL batches, RPC calls of procedures and sp_executesql) and hands it on to MariaDB.
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using MySqlConnector;

namespace SqlServer;

static class Program
{
    static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var port = int.Parse(Environment.GetEnvironmentVariable("TDS_PORT") ?? "14330");
        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}");
        while (true)
        {
            var c = l.AcceptTcpClient();
            new Thread(() => new Session(c).Run()) { IsBackground = true }.Start();
        }
    }
}

// Response buffer with TDS's little-endian writers.
class W : MemoryStream
{
    public W U8(int v) { WriteByte((byte)v); return this; }
    public W N(long v, int n) { for (int i = 0; i < n; i++) WriteByte((byte)(v >> 8 * i)); return this; }
    public W U16(int v) => N(v, 2);
    public W U32(long v) => N(v, 4);
    public W B(byte[] b) { Write(b); return this; }
    public W BVar(string s) => U8(s.Length).B(Encoding.Unicode.GetBytes(s));
    public W USVar(string s) => U16(s.Length).B(Encoding.Unicode.GetBytes(s));
    public W Tok(int token, Action<W> body) { var b = new W(); body(b); return U8(token).U16((int)b.Length).B(b.ToArray()); }
}

// A TDS type (T = type byte, L = max length, P/S = precision/scale): TYPE_INFO, values in and out.
class TT
{
    public byte T, P, S; public int L;
    public static readonly byte[] Coll = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static readonly DateTime Base = new(1900, 1, 1);
    bool Short => T is 0xA5 or 0xA7 or 0xE7;
    bool Chars => T is 0xA7 or 0xE7;
    bool Uni => T is 0xE7;

    public void Info(W o)
    {
        o.U8(T);
        if (Short) { o.U16(L); if (Chars) o.B(Coll); }
        else { o.U8(L); if (T == 0x6A) o.U8(P).U8(S); }
    }

    public void Val(W o, object v)
    {
        if (v is null or DBNull || T == 0x6F && v is DateTime { Year: < 1753 })
        {
            if (!Short) o.U8(0); else if (L == 0xFFFF) o.N(-1, 8); else o.U16(0xFFFF);
            return;
        }
        switch (T)
        {
            case 0x26: o.U8(L).N(Convert.ToInt64(v is string s ? decimal.Parse(s) : v), L); break;
            case 0x68: o.U8(1).U8(Convert.ToDecimal(v is bool b ? (b ? 1 : 0) : v) != 0 ? 1 : 0); break;
            case 0x6D: o.U8(L).B(L == 4 ? BitConverter.GetBytes(Convert.ToSingle(v)) : BitConverter.GetBytes(Convert.ToDouble(v))); break;
            case 0x6A:
                var d = Math.Round(Convert.ToDecimal(v), Math.Min((int)S, 28));
                var bits = decimal.GetBits(d);
                var u = (new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64)
                        * BigInteger.Pow(10, S - ((bits[3] >> 16) & 0xFF));
                var mag = u.ToByteArray(isUnsigned: true);
                o.U8(17).U8(d < 0 ? 0 : 1).B(mag).B(new byte[16 - mag.Length]);
                break;
            case 0x6F:
                var t = Convert.ToDateTime(v);
                int days = (t.Date - Base).Days;
                if (L == 4) { o.U8(4).U16(days).U16((int)t.TimeOfDay.TotalMinutes); break; }
                var f = (long)Math.Round(t.TimeOfDay.Ticks * 3 / 100000.0);
                if (f >= 25920000) { days++; f = 0; }
                o.U8(8).N(days, 4).N(f, 4);
                break;
            default:
                var a = v as byte[] ?? (Uni ? Encoding.Unicode : Encoding.Latin1).GetBytes(Convert.ToString(v));
                if (L != 0xFFFF) { a = a[..Math.Min(a.Length, L)]; o.U16(a.Length).B(a); break; }
                o.N(a.Length, 8);
                if (a.Length > 0) o.U32(a.Length).B(a);
                o.U32(0);
                break;
        }
    }

    // Reads one RPC parameter's TYPE_INFO and value.
    public static (TT, object) Read(BinaryReader r)
    {
        var t = new TT { T = r.ReadByte() };
        if (t.Short) { t.L = r.ReadUInt16(); if (t.Chars) r.ReadBytes(5); }
        else
        {
            t.L = r.ReadByte();
            if (t.T == 0x6A) { t.P = r.ReadByte(); t.S = r.ReadByte(); }
        }
        byte[] raw = null;
        if (t.Short && t.L == 0xFFFF)
        {
            if (r.ReadUInt64() != ulong.MaxValue)
            {
                var m = new MemoryStream();
                for (uint n; (n = r.ReadUInt32()) != 0;) m.Write(r.ReadBytes((int)n));
                raw = m.ToArray();
            }
        }
        else
        {
            int n = t.Short ? r.ReadUInt16() : r.ReadByte();
            if (n != (t.Short ? 0xFFFF : 0)) raw = r.ReadBytes(n);
        }
        return (t, raw == null ? null : t.Dec(raw));
    }

    object Dec(byte[] r)
    {
        switch (T)
        {
            case 0x26: return r.Length switch { 1 => r[0], 2 => BitConverter.ToInt16(r), 4 => BitConverter.ToInt32(r), _ => BitConverter.ToInt64(r) };
            case 0x68: return r[0] != 0;
            case 0x6D: return r.Length == 4 ? BitConverter.ToSingle(r) : BitConverter.ToDouble(r);
            case 0x6A:
                var b = new byte[17]; r.CopyTo(b, 0);
                return new decimal(BitConverter.ToInt32(b, 1), BitConverter.ToInt32(b, 5), BitConverter.ToInt32(b, 9), b[0] == 0, S);
            case 0x6F:
                return r.Length == 4 ? Base.AddDays(BitConverter.ToUInt16(r)).AddMinutes(BitConverter.ToUInt16(r, 2))
                    : Base.AddDays(BitConverter.ToInt32(r)).AddTicks(BitConverter.ToUInt32(r, 4) * 100000L / 3);
            default: return Uni ? Encoding.Unicode.GetString(r) : Chars ? Encoding.Latin1.GetString(r) : r;
        }
    }

    // Result column type for MariaDB's column: BIGINT of an expression (count(*), sums of ints) is int as in SQL Server.
    public static TT Col(DbColumn c, Type ft, List<object[]> rows, int i)
    {
        // Types here depend on the returned values, unlike SQL Server, whose column types come
        // from the query alone. A BIGINT expression column is sent 4 bytes wide while every value
        // fits an int, and 8 bytes wide otherwise. A text column switches to the unlimited form
        // once a value exceeds 8000 bytes.
        var vs = rows.Select(r => r[i]).Where(v => v is not DBNull);
        bool Fits(long lo, long hi) => vs.All(v => Convert.ToDecimal(v) >= lo && Convert.ToDecimal(v) <= hi);
        TT Int(int l) => new() { T = 0x26, L = l };
        if (ft == typeof(bool) || ((MySqlDbColumn)c).ProviderType == MySqlDbType.Bit && c.ColumnSize == 1) return new() { T = 0x68, L = 1 };
        if (ft == typeof(sbyte) || ft == typeof(byte)) return Int(Fits(0, 255) ? 1 : 2);
        if (ft == typeof(short)) return Int(2);
        if (ft == typeof(ushort) || ft == typeof(int)) return Int(4);
        if (ft == typeof(long)) return Int(string.IsNullOrEmpty(c.BaseTableName) && Fits(int.MinValue, int.MaxValue) ? 4 : 8);
        if (ft == typeof(uint) || ft == typeof(ulong)) return Int(8);
        if (ft == typeof(float) || ft == typeof(double)) return new() { T = 0x6D, L = 8 };
        if (ft == typeof(DateTime)) return new() { T = 0x6F, L = 8 };
        if (ft == typeof(decimal))
        {
            var s = Math.Min(c.NumericScale ?? 0, 28);
            return new() { T = 0x6A, L = 17, S = (byte)s, P = (byte)Math.Clamp(c.NumericPrecision ?? 18, Math.Max(s, 1), 38) };
        }
        bool bin = ft == typeof(byte[]);
        return new() { T = (byte)(bin ? 0xA5 : 0xE7), L = vs.Any(v => (v is byte[] a ? a.Length : v.ToString().Length * 2) > 8000) ? 0xFFFF : 8000 };
    }
}

// One client connection: its own thread and its own MariaDB session.
class Session(TcpClient client)
{
    readonly NetworkStream s = client.GetStream();
    readonly W o = new();
    MySqlConnection db;
    int size = 4096;
    long mark; // end of the last complete token run in o: an error drops what follows it

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, data) = Read();
                try { Handle(type, data); }
                catch (Exception e) { o.SetLength(0); Err(e.Message); Done(0xFD, 2, 0, 0); } // e.g. an RPC it can't read
                Flush();
            }
        }
        catch (Exception e) when (e is EndOfStreamException or IOException) { }
        catch (Exception e) { Console.WriteLine("session ended: " + e); }
        finally { db?.Dispose(); client.Dispose(); }
    }

    (int, byte[]) Read()
    {
        var m = new MemoryStream(); int type = -1;
        while (true)
        {
            var h = new byte[8]; s.ReadExactly(h);
            if (type < 0) type = h[0]; // status 0x08/0x10 (reset connection, pooling) needs nothing here
            var body = new byte[(h[2] << 8 | h[3]) - 8]; s.ReadExactly(body);
            m.Write(body);
            if ((h[1] & 1) != 0) return (type, m.ToArray());
        }
    }

    void Flush()
    {
        var d = o.ToArray(); o.SetLength(0); mark = 0;
        var p = new W(); int pos = 0, id = 1;
        do
        {
            int n = Math.Min(size - 8, d.Length - pos);
            p.U8(4).U8(pos + n >= d.Length ? 1 : 0).U8((n + 8) >> 8).U8(n + 8).U16(0).U8(id++).U8(0).Write(d, pos, n);
            pos += n;
        } while (pos < d.Length);
        s.Write(p.ToArray());
    }

    void Done(int tok, int status, int cmd, long count) => o.U8(tok).U16(status).U16(cmd).N(count, 8);
    /// <summary>
    /// Unless a number is passed, as Login does, every error goes out as number 50000, class 16,
    /// with MariaDB's message. SQL Server sends its own error numbers, so code that branches on
    /// SqlException.Number sees 50000 here.
    /// </summary>
    void Err(string m, int num = 50000, int cls = 16) =>
        o.Tok(0xAA, b => b.U32(num).U8(1).U8(cls).USVar(m.Length > 4000 ? m[..4000] : m).BVar("DorviRa").BVar("").U32(1));
    void Env(int type, string nv, string ov) => o.Tok(0xE3, b => b.U8(type).BVar(nv).BVar(ov));

    void Handle(int type, byte[] d)
    {
        switch (type)
        {
            case 0x12: // PRELOGIN: version 15.0.2000, encryption NOT_SUP
                o.B([0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 15, 0, 7, 0xD0, 0, 0, 2]);
                break;
            case 0x10: Login(d); break;
            case 0x01:
                var text = Encoding.Unicode.GetString(d, BitConverter.ToInt32(d), d.Length - BitConverter.ToInt32(d));
                var sql = "";
                Safe(0xFD, () => { long n = Exec(new MySqlCommand(sql = TSqlRewriter.Rewrite(text)), 0xFD); Done(0xFD, n >= 0 ? 0x10 : 0, 0xC3, Math.Max(n, 0)); },
                    () => text + "\n  as: " + sql);
                break;
            case 0x03: Rpc(d); break;
            case 0x06: Done(0xFD, 0x20, 0, 0); break; // ATTENTION: the request has long been answered
            // Other packet types, such as the transaction manager requests SqlClient sends for
            // BeginTransaction, get a bare DONE and nothing else happens, unlike SQL Server, which
            // begins, commits or rolls back the transaction.
            default: Done(0xFD, 0, 0, 0); break;
        }
    }

    /// <summary>
    /// Of the login's fields, only the database name and the packet size are used. User name and
    /// password are never checked, unlike SQL Server, which rejects bad credentials.
    /// </summary>
    void Login(byte[] d)
    {
        string Str(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
        var name = Str(68);
        try { Open(name); }
        catch (Exception e) { Err($"Cannot open database \"{name}\": {e.Message}", 4060, 14); Done(0xFD, 2, 0, 0); return; }
        size = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        Env(1, name, "master");
        // The same collation is reported for every database, whatever MariaDB's own collation is.
        o.Tok(0xE3, b => b.U8(7).U8(5).B(TT.Coll).U8(0)); // SQL collation: SqlClient needs it for string parameters
        o.Tok(0xAD, b => b.U8(1).B([0x74, 0, 0, 4]).BVar("Microsoft SQL Server").B([15, 0, 7, 0xD0]));
        Env(4, size.ToString(), "4096");
        Done(0xFD, 0, 0, 0);
    }

    void Open(string name)
    {
        var cs = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable("MARIADB") ?? "Server=127.0.0.1;Port=3307;User ID=dorvira;Password=dorvira")
        {
            Database = name, TreatTinyAsBoolean = false, AllowUserVariables = true, GuidFormat = MySqlGuidFormat.None,
            ConvertZeroDateTime = true, SslMode = MySqlSslMode.None, DefaultCommandTimeout = 120
        };
        db = new MySqlConnection(cs.ConnectionString);
        db.Open();
    }

    // Runs f; on any failure drops the unfinished tokens and answers ERROR + DONE(error) instead.
    void Safe(int tok, Action f, Func<string> what)
    {
        mark = o.Length;
        try
        {
            if (db.State != ConnectionState.Open) { db.Close(); db.Open(); }
            f();
        }
        catch (Exception e)
        {
            Console.WriteLine($"error: {e.Message}\n  in: {what()}");
            o.SetLength(mark);
            Err(e.Message);
            Done(tok, 2, 0, 0);
        }
    }

    // Sends every result set (COLMETADATA, ROWs, DONE/DONEINPROC); returns the rows MariaDB says were affected.
    long Exec(MySqlCommand cmd, int tok)
    {
        cmd.Connection = db;
        using var rd = cmd.ExecuteReader();
        do
        {
            // A statement that returns no rows gets no DONE token of its own here, unlike SQL
            // Server, which sends one per statement.
            if (rd.FieldCount == 0) continue;
            var rows = new List<object[]>();
            while (rd.Read()) { var a = new object[rd.FieldCount]; rd.GetValues(a); rows.Add(a); }
            var cols = rd.GetColumnSchema();
            var ts = cols.Select((c, i) => TT.Col(c, rd.GetFieldType(i), rows, i)).ToArray();
            o.U8(0x81).U16(ts.Length);
            for (int i = 0; i < ts.Length; i++)
            {
                o.U32(0).U16(1); ts[i].Info(o);
                var n = rd.GetName(i); o.BVar(n.Length > 128 ? n[..128] : n);
            }
            foreach (var r in rows) { o.U8(0xD1); for (int i = 0; i < ts.Length; i++) ts[i].Val(o, r[i]); }
            Done(tok, 0x11, 0xC1, rows.Count);
            mark = o.Length;
        } while (rd.NextResult());
        rd.Close();
        return rd.RecordsAffected;
    }

    // RPC: a procedure by name -> CALL (parameters by name, INOUT ones through user variables); sp_executesql -> its @stmt.
    void Rpc(byte[] d)
    {
        var r = new BinaryReader(new MemoryStream(d));
        r.BaseStream.Position = BitConverter.ToInt32(d);
        int nl = r.ReadUInt16();
        var name = nl == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.ReadBytes(nl * 2));
        r.ReadUInt16();
        var ps = new List<(string n, bool o, TT t, object v)>();
        while (r.BaseStream.Position < d.Length && d[r.BaseStream.Position] is not (0x80 or 0xFE or 0xFF))
        {
            var n = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
            bool output = (r.ReadByte() & 1) != 0;
            var (t, v) = TT.Read(r);
            ps.Add((n, output, t, v));
        }
        // Brackets and any schema or database prefix are dropped, so dbo.x and other.x both call x
        // in the current MariaDB database, unlike SQL Server, which resolves the prefix.
        name = name.Replace("[", "").Replace("]", "").Trim();
        name = name[(name.LastIndexOf('.') + 1)..].Trim();
        var cmd = new MySqlCommand();
        var outs = new Dictionary<int, string>();
        var sql = "";
        Safe(0xFE, () =>
        {
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                for (int i = 1; i < ps.Count; i++)
                {
                    var k = ps[i].n.TrimStart('@');
                    if (i == 1 && k is "" or "params") continue; // the parameters' declarations
                    if (!ps[i].o) { cmd.Parameters.AddWithValue("@" + k, ps[i].v ?? DBNull.Value); continue; }
                    cmd.Parameters.AddWithValue("@__p" + i, ps[i].v ?? DBNull.Value);
                    sql += $"SET @{k}=@__p{i};";
                    outs[i] = "@" + k;
                }
                sql += TSqlRewriter.Rewrite((string)ps[0].v);
            }
            else
            {
                var args = new List<string>(); var used = new HashSet<int>();
                var q = new MySqlCommand("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() " +
                                         "AND SPECIFIC_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION", db);
                q.Parameters.AddWithValue("@n", name);
                using (var rd = q.ExecuteReader())
                    for (int k = 0; rd.Read(); k++)
                    {
                        var pn = rd.GetString(0);
                        int i = ps.FindIndex(p => p.n.TrimStart('@').Equals(pn, StringComparison.OrdinalIgnoreCase));
                        if (i >= 0) used.Add(i);
                        // A declared parameter the client did not send is passed as NULL, unlike
                        // SQL Server, which rejects a call that omits a parameter without a
                        // default.
                        cmd.Parameters.AddWithValue("@__p" + k, i < 0 ? DBNull.Value : ps[i].v ?? DBNull.Value);
                        if (rd.GetString(1) == "IN") { args.Add("@__p" + k); continue; }
                        sql += $"SET @__v{k}=@__p{k};";
                        args.Add("@__v" + k);
                        if (i >= 0) outs[i] = "@__v" + k;
                    }
                if (args.Count > 0 && used.Count < ps.Count) // as SQL Server: a parameter the procedure doesn't declare is an error
                    throw new Exception($"{ps[Enumerable.Range(0, ps.Count).First(i => !used.Contains(i))].n} is not a parameter for procedure {name}.");
                sql += $"CALL `{name.Replace("`", "``")}`({string.Join(",", args)})";
            }
            cmd.CommandText = sql;
            long n = Exec(cmd, 0xFF);
            var vals = new Dictionary<int, object>();
            if (outs.Count > 0)
            {
                using var rd = new MySqlCommand("SELECT " + string.Join(",", outs.Values), db).ExecuteReader();
                rd.Read();
                foreach (var (i, j) in outs.Keys.Select((i, j) => (i, j))) vals[i] = rd.GetValue(j);
            }
            // The return status is always 0, unlike SQL Server, which sends the value of the
            // procedure's RETURN statement.
            o.U8(0x79).U32(0); // RETURNSTATUS
            for (int i = 0; i < ps.Count; i++)
            {
                if (!ps[i].o) continue;
                o.U8(0xAC).U16(i).BVar(ps[i].n.StartsWith('@') ? ps[i].n : "@" + ps[i].n).U8(1).U32(0).U16(1);
                ps[i].t.Info(o);
                ps[i].t.Val(o, vals.TryGetValue(i, out var v) ? v : ps[i].v);
            }
            Done(0xFE, n >= 0 ? 0x10 : 0, 0xE0, Math.Max(n, 0));
        }, () => name + ": " + sql);
    }
}
