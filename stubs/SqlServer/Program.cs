// Stand-in for SQL Server: speaks TDS 7.4 on 127.0.0.1:1433 to SqlClient and runs everything on PostgreSQL through Npgsql.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

// Accepts SqlClient connections on loopback port 1433, one thread per client, and answers them in
// TDS. Every batch and procedure call runs on PostgreSQL through Npgsql, under the login's own
// user, password and database. Unlike SQL Server, result columns are typed from the .NET values
// read back rather than from declared SQL types, and T-SQL text reaches PostgreSQL with only small
// rewrites.
Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
var pg = "Host=127.0.0.1;Port=5432";
for (int i = 0; i + 1 < args.Length; i++)
    if (args[i] == "--pg") pg = args[i + 1];
var listener = new TcpListener(IPAddress.Loopback, 1433);
listener.Start();
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Tds(client, pg).Run()).Start();
}

record Par(string Name, byte Status, string Val);
record Fn(string Call, bool Set, string Ret, string[] Names, string[] Modes, string[] Types);
record Col(string Name, char K, int N);

class Tds(TcpClient client, string pg)
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly byte[] Coll = [0x09, 0x04, 0xD0, 0x00, 0x34];
    static readonly Regex Quoted = new(@"(=\s*'')(?!')|'(?:[^']|'')*'|""[^""]*""|--[^\n]*|/\*.*?\*/|\[([^\]]*)\]", RegexOptions.Singleline);
    static readonly DateTime Base = new(1900, 1, 1);
    readonly NetworkStream s = client.GetStream();
    readonly MemoryStream o = new();
    readonly Dictionary<string, Fn> fns = [];
    BinaryWriter w;
    NpgsqlConnection db;
    int size = 4096;
    byte packetId;

    public void Run()
    {
        w = new BinaryWriter(o);
        try
        {
            using (client)
            {
                if (Read(out _) == null) return;
                Prelogin();
                var m = Read(out _);
                if (m == null || !Login(m)) return;
                while ((m = Read(out byte t)) != null)
                {
                    int p = t is 1 or 3 ? BitConverter.ToInt32(m, 0) : 0;
                    if (t == 6) Done(0xFD, 0x20, 0, 0);
                    else if (t == 1) Guard(0xFD, () =>
                    {
                        long n = Run(new NpgsqlCommand(Tr(Encoding.Unicode.GetString(m, p, m.Length - p)), db), 0xFD);
                        Done(0xFD, n >= 0 ? 0x10 : 0, 0, n);
                    });
                    else if (t == 3) Guard(0xFE, () => Rpc(m, p));
                    else Guard(0xFD, () => throw new Exception("Unsupported request type " + t));
                    Flush();
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { db?.Dispose(); }
    }

    byte[] Read(out byte type)
    {
        var buf = new MemoryStream();
        var h = new byte[8];
        type = 0;
        try
        {
            do
            {
                s.ReadExactly(h);
                type = h[0];
                var d = new byte[(h[2] << 8 | h[3]) - 8];
                s.ReadExactly(d);
                buf.Write(d);
            } while ((h[1] & 1) == 0);
        }
        catch (EndOfStreamException) { return null; }
        return buf.ToArray();
    }

    void Flush()
    {
        var b = o.ToArray();
        o.SetLength(0);
        int p = 0;
        do
        {
            int k = Math.Min(size - 8, b.Length - p);
            s.Write([4, (byte)(p + k == b.Length ? 1 : 0), (byte)((k + 8) >> 8), (byte)(k + 8), 0, 0, ++packetId, 0]);
            s.Write(b, p, k);
            p += k;
        } while (p < b.Length);
    }

    void Prelogin()
    {
        int off = 4 * 5 + 1;
        foreach (var (opt, len) in new[] { (0, 6), (1, 1), (2, 1), (4, 1) })
        {
            w.Write([(byte)opt, (byte)(off >> 8), (byte)off, 0, (byte)len]);
            off += len;
        }
        w.Write([0xFF, 11, 0, 0, 0, 0, 0, 2, 0, 0]);
        Flush();
    }

    bool Login(byte[] m)
    {
        string F(int i) => Encoding.Unicode.GetString(m, U16(m, 36 + 4 * i), U16(m, 38 + 4 * i) * 2);
        var pw = m.AsSpan(U16(m, 44), U16(m, 46) * 2).ToArray();
        for (int i = 0; i < pw.Length; i++)
        {
            int b = pw[i] ^ 0xA5;
            pw[i] = (byte)(b << 4 | b >> 4);
        }
        // A failed login gives SQL Server's error 18456 wording followed by PostgreSQL's reason,
        // because PostgreSQL checks these credentials, not this code.
        var cs = new NpgsqlConnectionStringBuilder(pg) { Username = F(1), Password = Encoding.Unicode.GetString(pw), Pooling = false, CommandTimeout = 0, Options = "-c DateStyle=ISO,MDY" };
        if (F(8) != "") cs.Database = F(8);
        try
        {
            db = new NpgsqlConnection(cs.ConnectionString);
            db.Open();
        }
        catch (Exception e)
        {
            Error(18456, 14, $"Login failed for user '{F(1)}'. {Msg(e)}");
            Done(0xFD, 2, 0, 0);
            Flush();
            return false;
        }
        int want = Math.Clamp(BitConverter.ToInt32(m, 8), 512, 32767);
        Tok(0xE3, x => { x.Write((byte)1); BV(x, db.Database); BV(x, "master"); });
        Tok(0xE3, x => { x.Write((byte)7); x.Write((byte)5); x.Write(Coll); x.Write((byte)0); });
        Tok(0xE3, x => { x.Write((byte)4); BV(x, want.ToString()); BV(x, "4096"); });
        Tok(0xAD, x => { x.Write([1, 0x74, 0, 0, 4]); BV(x, "Microsoft SQL Server"); x.Write([11, 0, 0, 0]); });
        Done(0xFD, 0, 0, 0);
        Flush();
        size = want;
        return true;
    }

    void Guard(byte tok, Action a)
    {
        try { a(); }
        catch (Exception e)
        {
            fns.Clear();
            // Every failure is reported as error 50000, severity 16, with PostgreSQL's message,
            // where SQL Server would give its own error number; the session goes on only while the
            // PostgreSQL connection is still open.
            Error(50000, 16, Msg(e));
            Done(tok, 2, 0, 0);
            if (db.State == System.Data.ConnectionState.Open) return;
            Flush();
            throw;
        }
    }

    static string Msg(Exception e) => e is PostgresException pe ? pe.MessageText : e.Message;

    /// <summary>
    /// These are the only rewrites: a bracketed name loses its brackets, so PostgreSQL folds it to
    /// lower case, and = '' gains a ::text cast. Quoted strings and comments pass untouched, and
    /// any other T-SQL-only syntax reaches PostgreSQL as written, unlike SQL Server.
    /// </summary>
    static string Tr(string sql) => Quoted.Replace(sql, m => m.Groups[2].Success ? m.Groups[2].Value : m.Groups[1].Success ? m.Value + "::text " : m.Value);

    long Run(NpgsqlCommand cmd, byte tok)
    {
        using (cmd)
        using (var r = cmd.ExecuteReader())
        {
            do
                if (r.FieldCount > 0) Result(r, tok);
            while (r.NextResult());
            return r.RecordsAffected;
        }
    }

    void Result(NpgsqlDataReader r, byte tok)
    {
        var rows = new List<object[]>();
        while (r.Read())
        {
            var v = new object[r.FieldCount];
            r.GetValues(v);
            rows.Add(v);
        }
        var cols = Enumerable.Range(0, r.FieldCount).Select(i => Kind(r.GetName(i), r.GetFieldType(i), rows.Select(x => x[i]))).ToArray();
        w.Write((byte)0x81);
        w.Write((ushort)cols.Length);
        foreach (var c in cols)
        {
            w.Write(0);
            w.Write((ushort)1);
            TypeInfo(c);
            BV(w, c.Name);
        }
        foreach (var v in rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Length; i++) Value(cols[i], v[i]);
        }
        Done(tok, 0x11, 0xC1, rows.Count);
    }

    static Col Kind(string name, Type t, IEnumerable<object> vals)
    {
        if (name == "?column?") name = "";
        if (t == typeof(short) || t == typeof(int) || t == typeof(long)) return new(name, 'i', t == typeof(short) ? 2 : t == typeof(int) ? 4 : 8);
        if (t == typeof(float) || t == typeof(double)) return new(name, 'f', t == typeof(float) ? 4 : 8);
        if (t == typeof(bool)) return new(name, 'b', 1);
        if (t == typeof(DateTime) || t == typeof(DateOnly)) return new(name, 't', 8);
        // A column of any type besides integers, floats, bool, dates and decimals is sent as
        // nvarchar(max) text. Decimals go out as precision 38 with the largest scale seen in the
        // rows, unlike SQL Server, which sends each column's declared type.
        if (t != typeof(decimal)) return new(name, 's', 0);
        var ds = vals.OfType<decimal>().ToList();
        int sc = ds.Select(d => (decimal.GetBits(d)[3] >> 16) & 0xFF).DefaultIfEmpty(0).Max();
        int dig = ds.Select(d => decimal.Truncate(Math.Abs(d)).ToString(Inv).Length).DefaultIfEmpty(1).Max();
        return new(name, 'd', Math.Clamp(Math.Min(sc, 28 - dig), 0, 28));
    }

    void TypeInfo(Col c)
    {
        switch (c.K)
        {
            case 'i': w.Write([0x26, (byte)c.N]); break;
            case 'd': w.Write([0x6A, 17, 38, (byte)c.N]); break;
            case 'f': w.Write([0x6D, (byte)c.N]); break;
            case 'b': w.Write([0x68, 1]); break;
            case 't': w.Write([0x6F, 8]); break;
            default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Coll); break;
        }
    }

    void Value(Col c, object v)
    {
        if (v is DBNull or null)
        {
            if (c.K == 's') w.Write(ulong.MaxValue);
            else w.Write((byte)0);
            return;
        }
        switch (c.K)
        {
            case 'i':
                w.Write((byte)c.N);
                if (c.N == 2) w.Write(Convert.ToInt16(v));
                else if (c.N == 4) w.Write(Convert.ToInt32(v));
                else w.Write(Convert.ToInt64(v));
                break;
            case 'd':
                var d = Math.Round((decimal)v, c.N);
                var bits = decimal.GetBits(d);
                var mant = (((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0]) * BigInteger.Pow(10, c.N - ((bits[3] >> 16) & 0xFF));
                var bytes = new byte[16];
                mant.TryWriteBytes(bytes, out _, true);
                w.Write([17, (byte)(bits[3] < 0 ? 0 : 1)]);
                w.Write(bytes);
                break;
            case 'f':
                w.Write((byte)c.N);
                if (c.N == 4) w.Write(Convert.ToSingle(v));
                else w.Write(Convert.ToDouble(v));
                break;
            case 'b': w.Write([1, (byte)((bool)v ? 1 : 0)]); break;
            case 't':
                var t = v is DateOnly od ? od.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                if (t.Kind == DateTimeKind.Utc) t = t.ToLocalTime();
                long ticks = (long)Math.Round(t.TimeOfDay.Ticks * 3 / 100000.0);
                int days = (t.Date - Base).Days;
                if (ticks >= 25920000) { days++; ticks = 0; }
                w.Write((byte)8);
                w.Write(days);
                w.Write((uint)ticks);
                break;
            default:
                var b = Encoding.Unicode.GetBytes(Convert.ToString(v, Inv));
                w.Write((ulong)b.Length);
                if (b.Length > 0) { w.Write(b.Length); w.Write(b); }
                w.Write(0);
                break;
        }
    }

    void Rpc(byte[] m, int p)
    {
        int nl = U16(m, p), id = 0;
        string name = null;
        if (nl == 0xFFFF) id = U16(m, p + 2);
        else name = Encoding.Unicode.GetString(m, p + 2, nl * 2);
        p += 4 + (nl == 0xFFFF ? 2 : nl * 2);
        var ps = new List<Par>();
        while (p < m.Length && m[p] != 0xFF)
        {
            string pn = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
            p += 1 + m[p] * 2;
            byte st = m[p++];
            ps.Add(new(pn, st, Val(m, ref p)));
        }
        // Only sp_executesql, by name or by id 10, and procedures called by name are served; SQL
        // Server's other system procedure ids fail here.
        if (id == 10 || name?.ToLowerInvariant() == "sp_executesql") Exec(ps);
        else if (id == 0) Proc(name, ps);
        else throw new Exception("Unsupported procedure id " + id);
    }

    static NpgsqlParameter Param(string name, string val) => new(name, NpgsqlDbType.Unknown) { Value = (object)val ?? DBNull.Value };

    void Exec(List<Par> ps)
    {
        var cmd = new NpgsqlCommand(Tr(ps[0].Val), db);
        foreach (var x in ps.Skip(2)) cmd.Parameters.Add(Param(x.Name.TrimStart('@'), x.Val));
        long n = Run(cmd, 0xFF);
        w.Write((byte)0x79);
        w.Write(0);
        Done(0xFE, n >= 0 ? 0x10 : 0, 0, n);
    }

    void Proc(string name, List<Par> ps)
    {
        name = name.Replace("[", "").Replace("]", "");
        if (name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase)) name = name[4..];
        // A procedure is taken to be a visible PostgreSQL function of that name, with brackets and
        // dbo. dropped, and is called as select * with named arguments. An output parameter comes
        // back only when the function returns a column of the same name.
        var f = Find(name) ?? throw new Exception($"Could not find stored procedure '{name}'.");
        using var cmd = new NpgsqlCommand("", db);
        var args = new List<string>();
        foreach (var x in ps.Where(x => (x.Status & 2) == 0))
        {
            int i = Array.FindIndex(f.Names, a => a.Equals(x.Name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
            if (i < 0 || f.Modes[i] == "t") throw new Exception($"{x.Name} is not a parameter for procedure {name}.");
            if (f.Modes[i] == "o") continue;
            args.Add($"\"{f.Names[i]}\" => @p{args.Count}::{f.Types[i]}");
            cmd.Parameters.Add(Param("p" + (args.Count - 1), x.Val));
        }
        cmd.CommandText = $"select * from {f.Call}({string.Join(", ", args)})";
        long n = -1;
        Col[] oc = [];
        object[] ov = [];
        // A set-returning refcursor function is read inside a transaction, and each cursor is then
        // fetched as its own result set.
        if (f.Set && f.Ret == "refcursor")
        {
            using var tx = db.BeginTransaction();
            var curs = new List<string>();
            using (var r = cmd.ExecuteReader())
                while (r.Read()) curs.Add(r.GetString(0));
            foreach (var c in curs) Run(new NpgsqlCommand($"fetch all from \"{c.Replace("\"", "\"\"")}\"", db), 0xFF);
            tx.Commit();
        }
        else if (f.Modes.Any(x => x is "o" or "b"))
        {
            using var r = cmd.ExecuteReader();
            if (r.Read())
            {
                ov = new object[r.FieldCount];
                r.GetValues(ov);
                oc = Enumerable.Range(0, r.FieldCount).Select(i => Kind(r.GetName(i), r.GetFieldType(i), [ov[i]])).ToArray();
            }
        }
        else if (!f.Set && f.Ret == "void") cmd.ExecuteNonQuery();
        else if (!f.Set && f.Ret == "integer")
        {
            if (cmd.ExecuteScalar() is int k) n = k;
        }
        else Run(cmd, 0xFF);
        w.Write((byte)0x79);
        w.Write(0);
        for (int k = 0; k < ps.Count; k++)
        {
            int i = Array.FindIndex(oc, c => c.Name.Equals(ps[k].Name.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
            if ((ps[k].Status & 1) == 0 || i < 0) continue;
            w.Write((byte)0xAC);
            w.Write((ushort)k);
            BV(w, ps[k].Name);
            w.Write((byte)1);
            w.Write(0);
            w.Write((ushort)1);
            TypeInfo(oc[i]);
            Value(oc[i], ov[i]);
        }
        Done(0xFE, n >= 0 ? 0x10 : 0, 0, n);
    }

    Fn Find(string name)
    {
        if (fns.TryGetValue(name.ToLowerInvariant(), out var f)) return f;
        using var cmd = new NpgsqlCommand(@"select quote_ident(n.nspname) || '.' || quote_ident(p.proname), p.proretset, p.prorettype::regtype::text,
 coalesce(p.proargnames, '{}'), coalesce(p.proargmodes::text[], '{}'),
 array(select format_type(t, null) from unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) with ordinality u(t, i) order by i)
 from pg_proc p join pg_namespace n on n.oid = p.pronamespace
 where lower(p.proname) = lower(@n) and p.prokind = 'f' and pg_function_is_visible(p.oid) limit 1", db);
        cmd.Parameters.AddWithValue("n", name);
        using var r = cmd.ExecuteReader();
        if (!r.Read()) return null;
        var types = (string[])r[5];
        string[] Pad(string[] a, string d) => [.. a, .. Enumerable.Repeat(d, types.Length - a.Length)];
        return fns[name.ToLowerInvariant()] = new Fn(r.GetString(0), r.GetBoolean(1), r.GetString(2), Pad((string[])r[3], ""), Pad((string[])r[4], "i"), types);
    }

    static string Val(byte[] m, ref int p)
    {
        byte t = m[p++];
        int n, q;
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                n = m[++p];
                q = ++p;
                p += n;
                if (n == 0) return null;
                return t switch
                {
                    0x26 => n == 1 ? m[q].ToString() : n == 2 ? BitConverter.ToInt16(m, q).ToString() : n == 4 ? BitConverter.ToInt32(m, q).ToString() : BitConverter.ToInt64(m, q).ToString(),
                    0x68 => m[q] != 0 ? "1" : "0",
                    0x6D => n == 4 ? BitConverter.ToSingle(m, q).ToString("R", Inv) : BitConverter.ToDouble(m, q).ToString("R", Inv),
                    0x6E => ((n == 4 ? BitConverter.ToInt32(m, q) : (long)BitConverter.ToInt32(m, q) << 32 | BitConverter.ToUInt32(m, q + 4)) / 10000m).ToString(Inv),
                    0x6F => Dt(n == 4 ? Base.AddDays(U16(m, q)).AddMinutes(U16(m, q + 2)) : Base.AddDays(BitConverter.ToInt32(m, q)).AddTicks((long)Math.Round(BitConverter.ToUInt32(m, q + 4) / 3.0 * 100000))),
                    _ => new Guid(m.AsSpan(q, 16)).ToString()
                };
            case 0x6A: case 0x6C:
                int sc = m[p + 2];
                n = m[p + 3];
                p += 4 + n;
                if (n == 0) return null;
                var v = new BigInteger(m.AsSpan(p - n + 1, n - 1), true).ToString().PadLeft(sc + 1, '0');
                return (m[p - n] == 0 ? "-" : "") + (sc > 0 ? v.Insert(v.Length - sc, ".") : v);
            case 0x28: case 0x2A:
                sc = t == 0x2A ? m[p++] : 0;
                n = m[p++];
                p += n;
                if (n == 0) return null;
                int tl = n - 3;
                long tm = 0;
                for (int i = tl - 1; i >= 0; i--) tm = tm << 8 | m[p - n + i];
                return Dt(DateTime.MinValue.AddDays(m[p - 3] | m[p - 2] << 8 | m[p - 1] << 16).AddTicks(tm * (long)Math.Pow(10, 7 - sc)));
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                int max = U16(m, p);
                bool bin = t is 0xA5 or 0xAD;
                p += bin ? 2 : 7;
                byte[] b;
                if (max == 0xFFFF)
                {
                    ulong total = BitConverter.ToUInt64(m, p);
                    p += 8;
                    if (total == ulong.MaxValue) return null;
                    var ms = new MemoryStream();
                    for (int c; (c = BitConverter.ToInt32(m, p)) != 0; p += c) ms.Write(m, p += 4, c);
                    p += 4;
                    b = ms.ToArray();
                }
                else
                {
                    n = U16(m, p);
                    p += 2;
                    if (n == 0xFFFF) return null;
                    b = m[p..(p += n)];
                }
                return bin ? "\\x" + Convert.ToHexString(b) : t is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(1252).GetString(b);
            default: throw new Exception($"Unsupported parameter type 0x{t:X2}");
        }
    }

    static string Dt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fffffff", Inv);

    static int U16(byte[] m, int p) => BitConverter.ToUInt16(m, p);

    static void BV(BinaryWriter x, string v)
    {
        x.Write((byte)v.Length);
        x.Write(Encoding.Unicode.GetBytes(v));
    }

    void Tok(byte t, Action<BinaryWriter> f)
    {
        var ms = new MemoryStream();
        f(new BinaryWriter(ms));
        w.Write(t);
        w.Write((ushort)ms.Length);
        w.Write(ms.ToArray());
    }

    void Error(int num, byte cls, string msg)
    {
        if (msg.Length > 4000) msg = msg[..4000];
        Tok(0xAA, x =>
        {
            x.Write(num);
            x.Write([1, cls]);
            x.Write((ushort)msg.Length);
            x.Write(Encoding.Unicode.GetBytes(msg));
            BV(x, "127.0.0.1");
            BV(x, "");
            x.Write(1);
        });
    }

    void Done(byte tok, int status, ushort cmd, long count)
    {
        w.Write(tok);
        w.Write((ushort)status);
        w.Write(cmd);
        w.Write(Math.Max(count, 0));
    }
}
