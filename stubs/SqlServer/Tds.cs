// Stand-in for SQL Server: the TDS 7.x protocol as System.Data.SqlClient speaks it.
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

/// <summary>
/// Runs one TDS connection: Run reads each client message, dispatches it by type, and builds a
/// reply in a TdsWriter that Send splits into packets. Unlike SQL Server, it negotiates no
/// encryption, checks no credentials and runs only SQL batches and sp_executesql.
/// </summary>
class TdsWriter
{
    public readonly MemoryStream M = new MemoryStream();
    public void B(byte v) => M.WriteByte(v);
    public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
    public void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)((v >> 16) & 0xFFFF)); }
    public void U64(long v) { U32(v & 0xFFFFFFFFL); U32((long)((ulong)v >> 32)); }
    public void Bytes(byte[] b) => M.Write(b, 0, b.Length);
    public void Ucs2(string s) => Bytes(Encoding.Unicode.GetBytes(s));
    public void BVar(string s) { B((byte)s.Length); Ucs2(s); }
    public void UsVar(string s) { U16(s.Length); Ucs2(s); }
    // token with a two-byte length in front of its body
    public void Sized(byte token, Action<TdsWriter> body)
    {
        var w = new TdsWriter(); body(w);
        B(token); U16((int)w.M.Length); w.M.WriteTo(M);
    }
}

class TdsSession
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static int spids = 50;
    const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
    const int MORE = 0x1, ERROR = 0x2, COUNT = 0x10, ATTN = 0x20;

    readonly TcpClient client; readonly NetworkStream ns; readonly int spid = Interlocked.Increment(ref spids);
    int packetSize = 4096; bool tds72 = true; byte packetId;
    Executor exec;

    public TdsSession(TcpClient c) { client = c; ns = c.GetStream(); }

    public void Run()
    {
        try
        {
            while (true)
            {
                var msg = Read(out byte type, out byte status);
                if (msg == null) break;
                switch (type)
                {
                    case 0x12: Prelogin(); break;
                    case 0x10: Login(msg); break;
                    case 0x01: if ((status & 0x08) != 0) exec?.Reset(); Batch(Encoding.Unicode.GetString(msg, Headers(msg), msg.Length - Headers(msg))); break;
                    case 0x03: if ((status & 0x08) != 0) exec?.Reset(); Rpc(msg); break;
                    case 0x06: var w = new TdsWriter(); Done(w, DONE, ATTN, 0, 0); Send(w); break;
                    default: var e = new TdsWriter(); Error(e, "The SQL Server stand-in does not support TDS message type " + type + ".", 50000); Done(e, DONE, ERROR, 0, 0); Send(e); break;
                }
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.WriteLine("connection error: " + e); }
        finally { try { exec?.Dispose(); } catch { } client.Close(); }
    }

    byte[] Read(out byte type, out byte status)
    {
        type = 0; status = 0;
        var body = new MemoryStream(); var h = new byte[8]; bool first = true;
        while (true)
        {
            if (!Fill(h)) return null;
            int len = BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2));
            var p = new byte[len - 8];
            if (!Fill(p)) return null;
            if (first) { type = h[0]; status = h[1]; first = false; }
            body.Write(p, 0, p.Length);
            if ((h[1] & 1) != 0) return body.ToArray();
        }
    }

    bool Fill(byte[] b)
    {
        int n = 0;
        while (n < b.Length) { int r = ns.Read(b, n, b.Length - n); if (r <= 0) return false; n += r; }
        return true;
    }

    void Send(TdsWriter w, byte type = 4)
    {
        var data = w.M.ToArray(); int max = packetSize - 8, off = 0;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var pk = new byte[n + 8];
            pk[0] = type; pk[1] = (byte)(off + n >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(pk.AsSpan(2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(pk.AsSpan(4), (ushort)spid);
            pk[6] = ++packetId;
            Array.Copy(data, off, pk, 8, n);
            ns.Write(pk, 0, pk.Length);
            off += n;
        } while (off < data.Length);
    }

    int Headers(byte[] m) => tds72 && m.Length >= 4 ? BinaryPrimitives.ReadInt32LittleEndian(m) : 0;

    void Prelogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off)
        var w = new TdsWriter();
        // The ENCRYPTION option is sent as 2, meaning encryption is not supported, so the login
        // travels in the clear; SQL Server itself can negotiate TLS here.
        byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int off = data.Length * 5 + 1;
        for (int i = 0; i < data.Length; i++)
        {
            w.B((byte)i); w.B((byte)(off >> 8)); w.B((byte)off); w.B(0); w.B((byte)data[i].Length);
            off += data[i].Length;
        }
        w.B(0xFF);
        foreach (var d in data) w.Bytes(d);
        Send(w);
    }

    void Login(byte[] m)
    {
        // The user name and password in the login record are never read, so every login succeeds
        // unless the database fails to open, whereas SQL Server rejects bad credentials.
        uint version = BinaryPrimitives.ReadUInt32LittleEndian(m.AsSpan(4));
        tds72 = version >= 0x72000000;
        int size = BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(8));
        int ib = BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(68)), cch = BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(70));
        string db = cch > 0 ? Encoding.Unicode.GetString(m, ib, cch * 2) : "master";
        var w = new TdsWriter();
        try { exec = new Executor(db); }
        catch (Exception e)
        {
            Error(w, "Cannot open database \"" + db + "\" requested by the login. " + e.Message, 4060, 11);
            Done(w, DONE, ERROR, 0, 0); Send(w); return;
        }
        w.Sized(0xE3, x => { x.B(1); x.BVar(db); x.BVar("master"); });
        w.Sized(0xE3, x => { x.B(2); x.BVar("us_english"); x.BVar(""); });
        w.Sized(0xE3, x => { x.B(7); x.B((byte)Collation.Length); x.Bytes(Collation); x.B(0); });
        w.Sized(0xAD, x =>
        {
            x.B(1); x.B((byte)(version >> 24)); x.B((byte)(version >> 16)); x.B((byte)(version >> 8)); x.B((byte)version);
            x.BVar("Microsoft SQL Server"); x.B(15); x.B(0); x.B(0x07); x.B(0xD0);
        });
        int newSize = size <= 0 ? 4096 : Math.Clamp(size, 512, 32767);
        w.Sized(0xE3, x => { x.B(4); x.BVar(newSize.ToString()); x.BVar(packetSize.ToString()); });
        Done(w, DONE, 0, 0, 0);
        Send(w);
        packetSize = newSize;
    }

    void Batch(string sql) => Execute(sql, null, false);

    void Rpc(byte[] m)
    {
        int p = Headers(m);
        int nameLen = BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(p)); p += 2;
        string proc;
        if (nameLen == 0xFFFF) { int id = BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(p)); p += 2; proc = id == 10 ? "sp_executesql" : "#" + id; }
        else { proc = Encoding.Unicode.GetString(m, p, nameLen * 2); p += nameLen * 2; }
        p += 2; // option flags
        var values = new List<(string name, object value)>();
        while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF)
        {
            int nl = m[p++]; string name = Encoding.Unicode.GetString(m, p, nl * 2); p += nl * 2;
            p++; // status
            values.Add((name, Value(m, ref p)));
        }
        // Only sp_executesql is run. Any other procedure name, or an sp_executesql call with no
        // arguments, gets error 2812, whereas SQL Server runs the named procedure.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || values.Count == 0)
        {
            var w = new TdsWriter(); Error(w, "Could not find stored procedure '" + proc + "'.", 2812);
            Done(w, DONEPROC, ERROR, 0, 0); Send(w); return;
        }
        var prms = new Dictionary<string, object>();
        for (int i = 2; i < values.Count; i++) prms[values[i].name.ToLowerInvariant()] = values[i].value;
        Execute(Convert.ToString(values[0].value), prms, true);
    }

    void Execute(string sql, Dictionary<string, object> prms, bool rpc)
    {
        var results = new List<Result>();
        string error = null; int number = 0;
        using var watch = new Timer(_ =>
        {
            try { var b = new byte[1]; if (client.Client.Available > 0 && client.Client.Receive(b, SocketFlags.Peek) == 1 && b[0] == 0x06) exec.Cancel(); } catch { }
        }, null, 100, 100);
        try { exec.Run(sql, prms, results); }
        catch (TsqlException e) { error = e.Message; number = e.Number; }
        catch (Exception e) { error = e.Message; number = 50000; Console.WriteLine("error: " + e.Message + "\n  t-sql: " + sql); }
        var w = new TdsWriter();
        byte done = rpc ? DONEINPROC : DONE;
        for (int i = 0; i < results.Count; i++)
        {
            var r = results[i];
            int more = rpc || error != null || i < results.Count - 1 ? MORE : 0;
            if (r.Names != null) Rows(w, r);
            Done(w, done, more | (r.Count >= 0 ? COUNT : 0), r.Cmd, Math.Max(0, r.Count));
        }
        if (error != null) Error(w, error, number);
        // No RETURNVALUE tokens are written, so OUTPUT parameters never receive values back,
        // unlike SQL Server.
        if (rpc) { w.B(0x79); w.U32(0); Done(w, DONEPROC, error != null ? ERROR : 0, 0, 0); }
        else if (error != null) Done(w, DONE, ERROR, 0, 0);
        else if (results.Count == 0) Done(w, DONE, 0, 0, 0);
        Send(w);
    }

    void Done(TdsWriter w, byte token, int status, int cmd, long count)
    {
        w.B(token); w.U16(status); w.U16(cmd);
        if (tds72) w.U64(count); else w.U32(count);
    }

    void Error(TdsWriter w, string msg, int number, byte cls = 16)
    {
        w.Sized(0xAA, x =>
        {
            // The server name is fixed and the line number is always 1, whereas SQL Server reports
            // its instance name and the line that failed.
            x.U32(number); x.B(1); x.B(cls); x.UsVar(msg); x.BVar("SQLSTANDIN"); x.BVar("");
            if (tds72) x.U32(1); else x.U16(1);
        });
    }

    // ---- result sets ----
    enum Col { Int, Bit, Float, Dec, Date, NVar, NVarMax, Bin, Guid }

    void Rows(TdsWriter w, Result r)
    {
        int n = r.Names.Length;
        var kinds = new Col[n]; var sizes = new int[n];
        for (int i = 0; i < n; i++)
        {
            var t = r.Types[i];
            if (t == typeof(int)) { kinds[i] = Col.Int; sizes[i] = 4; }
            else if (t == typeof(long)) { kinds[i] = Col.Int; sizes[i] = 8; }
            else if (t == typeof(short)) { kinds[i] = Col.Int; sizes[i] = 2; }
            else if (t == typeof(byte)) { kinds[i] = Col.Int; sizes[i] = 1; }
            else if (t == typeof(bool)) kinds[i] = Col.Bit;
            else if (t == typeof(double)) { kinds[i] = Col.Float; sizes[i] = 8; }
            else if (t == typeof(float)) { kinds[i] = Col.Float; sizes[i] = 4; }
            else if (t == typeof(decimal)) { kinds[i] = Col.Dec; sizes[i] = r.Rows.Select(x => x[i] is decimal d ? (decimal.GetBits(d)[3] >> 16) & 0xFF : 0).DefaultIfEmpty(0).Max(); }
            else if (t == typeof(DateTime) || t == typeof(DateOnly)) kinds[i] = Col.Date;
            else if (t == typeof(byte[])) kinds[i] = Col.Bin;
            else if (t == typeof(Guid)) kinds[i] = Col.Guid;
            else kinds[i] = r.Rows.Any(x => x[i] != null && Text(x[i]).Length > 4000) ? Col.NVarMax : Col.NVar;
        }
        // Every column is marked nullable and described only by its CLR type: strings as
        // nvarchar(4000) or nvarchar(max), decimals with precision 38, and DateTime and DateOnly
        // as datetime. SQL Server reports each column's declared type, length and nullability.
        w.B(0x81); w.U16(n);
        for (int i = 0; i < n; i++)
        {
            if (tds72) w.U32(0); else w.U16(0);
            w.U16(0x0001 | 0x0008); // nullable, updateable unknown
            switch (kinds[i])
            {
                case Col.Int: w.B(0x26); w.B((byte)sizes[i]); break;
                case Col.Bit: w.B(0x68); w.B(1); break;
                case Col.Float: w.B(0x6D); w.B((byte)sizes[i]); break;
                case Col.Dec: w.B(0x6A); w.B(17); w.B(38); w.B((byte)sizes[i]); break;
                case Col.Date: w.B(0x6F); w.B(8); break;
                case Col.NVar: w.B(0xE7); w.U16(8000); w.Bytes(Collation); break;
                case Col.NVarMax: w.B(0xE7); w.U16(0xFFFF); w.Bytes(Collation); break;
                case Col.Bin: w.B(0xA5); w.U16(8000); break;
                case Col.Guid: w.B(0x24); w.B(16); break;
            }
            w.BVar(r.Names[i]);
        }
        foreach (var row in r.Rows)
        {
            w.B(0xD1);
            for (int i = 0; i < n; i++) Cell(w, kinds[i], sizes[i], row[i]);
        }
    }

    static string Text(object v) => v switch { string s => s, IFormattable f => f.ToString(null, CultureInfo.InvariantCulture), _ => v.ToString() };

    static void Cell(TdsWriter w, Col k, int size, object v)
    {
        if (v == null)
        {
            if (k == Col.NVar || k == Col.Bin) w.U16(0xFFFF);
            else if (k == Col.NVarMax) w.U64(-1);
            else w.B(0);
            return;
        }
        switch (k)
        {
            case Col.Int:
                long l = Convert.ToInt64(v); w.B((byte)size);
                for (int i = 0; i < size; i++) w.B((byte)(l >> (8 * i)));
                break;
            case Col.Bit: w.B(1); w.B((bool)v ? (byte)1 : (byte)0); break;
            case Col.Float:
                if (size == 4) { w.B(4); w.Bytes(BitConverter.GetBytes((float)v)); }
                else { w.B(8); w.Bytes(BitConverter.GetBytes((double)v)); }
                break;
            case Col.Dec:
                var d = (decimal)v;
                var mant = BigInteger.Parse(Math.Abs(d).ToString("F" + size, CultureInfo.InvariantCulture).Replace(".", ""));
                var bytes = mant.ToByteArray(); var sixteen = new byte[16];
                Array.Copy(bytes, sixteen, Math.Min(16, bytes.Length));
                w.B(17); w.B(d < 0 ? (byte)0 : (byte)1); w.Bytes(sixteen);
                break;
            case Col.Date:
                var dt = v is DateOnly od ? od.ToDateTime(TimeOnly.MinValue) : (DateTime)v;
                // Values below the datetime range are silently raised to its lowest value, whereas
                // SQL Server would send date or datetime2 values unchanged in their own type.
                if (dt < new DateTime(1753, 1, 1)) dt = new DateTime(1753, 1, 1);
                long ticks = (long)Math.Round((dt - new DateTime(1900, 1, 1)).Ticks / (TimeSpan.TicksPerSecond / 300.0));
                long days = (long)Math.Floor(ticks / 25920000.0);
                w.B(8); w.U32((int)days); w.U32(ticks - days * 25920000);
                break;
            case Col.NVar: var s = Encoding.Unicode.GetBytes(Text(v)); w.U16(s.Length); w.Bytes(s); break;
            case Col.NVarMax:
                var big = Encoding.Unicode.GetBytes(Text(v)); w.U64(big.Length);
                if (big.Length > 0) { w.U32(big.Length); w.Bytes(big); }
                w.U32(0);
                break;
            case Col.Bin: var b = (byte[])v; w.U16(b.Length); w.Bytes(b); break;
            case Col.Guid: w.B(16); w.Bytes(((Guid)v).ToByteArray()); break;
        }
    }

    // ---- RPC parameter values ----
    static object Value(byte[] m, ref int p)
    {
        byte t = m[p++];
        switch (t)
        {
            case 0x1F: return null;
            case 0x30: return m[p++];
            case 0x34: p += 2; return BinaryPrimitives.ReadInt16LittleEndian(m.AsSpan(p - 2));
            case 0x38: p += 4; return BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(p - 4));
            case 0x7F: p += 8; return BinaryPrimitives.ReadInt64LittleEndian(m.AsSpan(p - 8));
            case 0x32: return m[p++] != 0;
            case 0x3B: p += 4; return (double)BitConverter.ToSingle(m, p - 4);
            case 0x3E: p += 8; return BitConverter.ToDouble(m, p - 8);
            case 0x3D: p += 8; return DateTime8(m, p - 8);
        }
        if (t == 0x26 || t == 0x68 || t == 0x6D || t == 0x6F || t == 0x6E || t == 0x24)
        {
            p++; int len = m[p++]; int at = p; p += len;
            if (len == 0) return null;
            switch (t)
            {
                case 0x26: return len == 1 ? m[at] : len == 2 ? BinaryPrimitives.ReadInt16LittleEndian(m.AsSpan(at)) : len == 4 ? BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(at)) : BinaryPrimitives.ReadInt64LittleEndian(m.AsSpan(at));
                case 0x68: return m[at] != 0;
                case 0x6D: return len == 4 ? BitConverter.ToSingle(m, at) : BitConverter.ToDouble(m, at);
                case 0x6F: return len == 8 ? DateTime8(m, at) : new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(at))).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(at + 2)));
                case 0x6E: return len == 4 ? BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(at)) / 10000m : (((long)BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(at)) << 32) | BinaryPrimitives.ReadUInt32LittleEndian(m.AsSpan(at + 4))) / 10000m;
                default: return new Guid(m.AsSpan(at, 16));
            }
        }
        if (t == 0x6A || t == 0x6C)
        {
            p += 2; int scale = m[p++]; int len = m[p++]; int at = p; p += len;
            if (len == 0) return null;
            var mant = new BigInteger(m.AsSpan(at + 1, len - 1), isUnsigned: true);
            var d = decimal.Parse(mant.ToString(), CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, scale);
            return m[at] == 0 ? -d : d;
        }
        if (t == 0x28) { int len = m[p++]; p += len; return len == 0 ? null : new DateTime(1, 1, 1).AddDays(m[p - 3] | m[p - 2] << 8 | m[p - 1] << 16); }
        if (t == 0x2A)
        {
            int scale = m[p++]; int len = m[p++]; int at = p; p += len;
            if (len == 0) return null;
            long time = 0; for (int i = len - 4; i >= 0; i--) time = time * 256 + m[at + i];
            int days = m[at + len - 3] | m[at + len - 2] << 8 | m[at + len - 1] << 16;
            return new DateTime(1, 1, 1).AddDays(days).AddTicks(time * (long)Math.Pow(10, 7 - scale));
        }
        if (t == 0xA7 || t == 0xAF || t == 0xE7 || t == 0xEF || t == 0xA5 || t == 0xAD)
        {
            int max = BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(p)); p += 2;
            bool text = t != 0xA5 && t != 0xAD;
            if (text) p += 5;
            byte[] data;
            if (max == 0xFFFF)
            {
                ulong total = BinaryPrimitives.ReadUInt64LittleEndian(m.AsSpan(p)); p += 8;
                if (total == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                while (true) { int c = BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(p)); p += 4; if (c == 0) break; ms.Write(m, p, c); p += c; }
                data = ms.ToArray();
            }
            else
            {
                int len = BinaryPrimitives.ReadUInt16LittleEndian(m.AsSpan(p)); p += 2;
                if (len == 0xFFFF) return null;
                data = m.AsSpan(p, len).ToArray(); p += len;
            }
            if (!text) return data;
            return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
        }
        // Parameter types not handled above, such as datetimeoffset, money, xml or table-valued
        // parameters, raise an error, while SQL Server accepts them.
        throw new TsqlException("The SQL Server stand-in does not support parameter type 0x" + t.ToString("X2") + ".");
    }

    static DateTime DateTime8(byte[] m, int at) =>
        new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadInt32LittleEndian(m.AsSpan(at))).AddTicks((long)Math.Round(BinaryPrimitives.ReadUInt32LittleEndian(m.AsSpan(at + 4)) * (TimeSpan.TicksPerSecond / 300.0)));
}
