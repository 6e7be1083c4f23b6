// A stand-in for Microsoft SQL Server that speaks enough TDS for this site's System.Data.SqlClient calls
// and keeps the data in SQLite. This file: one client connection, speaking TDS 7.x (see [MS-TDS]) without encryption.
using System.Globalization;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Handles one client socket: Read gathers packets into a whole message, Run dispatches it by type
/// (prelogin, login, SQL batch, RPC, attention) to Db through a per-connection Session, and Send
/// splits the reply, built with the little-endian writer Wr, into type-4 packets of the negotiated
/// size.
/// </summary>
sealed class Wr
{
    readonly MemoryStream m = new();
    public Wr B(int v) { m.WriteByte((byte)v); return this; }
    public Wr U16(int v) => B(v).B(v >> 8);
    public Wr I32(long v) => U16((int)v).U16((int)(v >> 16));
    public Wr I64(long v) => I32(v).I32(v >> 32);
    public Wr Bytes(byte[] b) { m.Write(b); return this; }
    public Wr BStr(string s) => B(s.Length).Bytes(Encoding.Unicode.GetBytes(s));     // B_VARCHAR
    public Wr UsStr(string s) => U16(s.Length).Bytes(Encoding.Unicode.GetBytes(s));  // US_VARCHAR
    public Wr Token(int type, Wr body) { var b = body.ToArray(); return B(type).U16(b.Length).Bytes(b); }
    public byte[] ToArray() => m.ToArray();
}

sealed class TdsConn(TcpClient client, Db db)
{
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34];   // SQL_Latin1_General_CP1_CI_AS
    static readonly DateTime Epoch = new(1900, 1, 1);
    readonly NetworkStream ns = client.GetStream();
    readonly Session s = new();
    int packetSize = 4096;

    public void Run()
    {
        try
        {
            while (Read() is var (type, data) && data != null)
            {
                var w = new Wr();
                try
                {
                    switch (type)
                    {
                        case 0x12: PreLogin(w); break;
                        case 0x10: Login(data, w); break;
                        case 0x01: Results(w, db.RunBatch(Encoding.Unicode.GetString(data, Headers(data), data.Length - Headers(data)), s, new(StringComparer.OrdinalIgnoreCase)), false); break;
                        case 0x03: Rpc(data, w); break;
                        case 0x06: Done(w, 0xFD, 0x20, 0, 0); break;   // attention: acknowledge
                        default: Fail(w, 0xFD, 50000, $"TDS message type {type} is not supported by this stand-in."); break;
                    }
                }
                catch (Exception e) when (e is not IOException)
                {
                    Fail(w = new Wr(), 0xFD, 50000, "Malformed request: " + e.Message);
                }
                Send(4, w.ToArray());
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { client.Close(); }
    }

    // A whole message: packets up to the one with the EOM status bit (the RESETCONNECTION bits are ignored).
    (byte, byte[]) Read()
    {
        var m = new MemoryStream();
        var h = new byte[8];
        while (true)
        {
            if (!Fill(h)) return (0, null);
            var p = new byte[((h[2] << 8) | h[3]) - 8];
            if (!Fill(p)) return (0, null);
            m.Write(p);
            if ((h[1] & 1) != 0) return (h[0], m.ToArray());
        }
    }

    bool Fill(byte[] b)
    {
        for (int o = 0, n; o < b.Length; o += n) if ((n = ns.Read(b, o, b.Length - o)) == 0) return false;
        return true;
    }

    void Send(byte type, byte[] d)
    {
        int max = packetSize - 8, off = 0;
        byte id = 1;
        var o = new MemoryStream();
        do
        {
            int n = Math.Min(max, d.Length - off), len = n + 8;
            o.Write([type, (byte)(off + n >= d.Length ? 1 : 0), (byte)(len >> 8), (byte)len, 0, 0, id++, 0]);
            o.Write(d, off, n);
            off += n;
        } while (off < d.Length);
        ns.Write(o.ToArray());
    }

    static int Headers(byte[] d) => d.Length >= 4 && BitConverter.ToInt32(d, 0) is var n && n >= 4 && n <= d.Length ? n : 0;   // ALL_HEADERS

    void PreLogin(Wr w)
    {   // VERSION 10.50.1600, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0
        // Encryption is always declared unsupported, so a client that requires encryption cannot
        // connect, whereas SQL Server can negotiate TLS.
        w.B(0).U16(0x1000).U16(0x0600).B(1).U16(0x1600).U16(0x0100).B(2).U16(0x1700).U16(0x0100).B(0xFF);
        w.B(10).B(50).B(0x06).B(0x40).U16(0).B(2).B(0);
    }

    void Login(byte[] d, Wr w)
    {
        // Any user name and password are accepted without checking, and a database that does not
        // exist is registered instead of failing the login as SQL Server would.
        uint ver = BitConverter.ToUInt32(d, 4);
        int req = BitConverter.ToInt32(d, 8);
        int ib = BitConverter.ToUInt16(d, 68), cch = BitConverter.ToUInt16(d, 70);
        var dbName = Encoding.Unicode.GetString(d, ib, cch * 2);
        s.Db = dbName.Length > 0 ? dbName : "master";
        db.AddDb(s.Db);
        int size = req < 512 ? 4096 : Math.Min(req, 32767);
        w.Token(0xE3, new Wr().B(1).BStr(s.Db).BStr("master"));
        w.Token(0xE3, new Wr().B(7).B(5).Bytes(Collation).B(0));
        w.Token(0xE3, new Wr().B(4).BStr(size.ToString()).BStr("4096"));
        w.Token(0xAD, new Wr().B(1).B((int)(ver >> 24)).B((int)(ver >> 16)).B((int)(ver >> 8)).B((int)ver)
            .BStr("Microsoft SQL Server").B(10).B(50).B(0x06).B(0x40));
        Done(w, 0xFD, 0, 0, 0);
        packetSize = size;   // takes effect after this reply, as the client switches on the ENVCHANGE
    }

    void Rpc(byte[] d, Wr w)
    {
        int p = Headers(d);
        int nameLen = BitConverter.ToUInt16(d, p); p += 2;
        string name;
        // Of the well-known procedure ids only 10 is recognised; any other id becomes a #-name
        // that RunProc will not find.
        if (nameLen == 0xFFFF) { int id = BitConverter.ToUInt16(d, p); p += 2; name = id == 10 ? "sp_executesql" : "#" + id; }
        else { name = Encoding.Unicode.GetString(d, p, nameLen * 2); p += nameLen * 2; }
        p += 2;   // option flags
        var args = new List<(string, object, bool)>();
        while (p < d.Length && d[p] != 0xFF && d[p] != 0x80)
        {
            int n = d[p++];
            var pn = Encoding.Unicode.GetString(d, p, n * 2); p += n * 2;
            byte status = d[p++];
            // Status bit 2 marks a defaulted argument; the by-reference (OUTPUT) bit is ignored,
            // so no output values are ever sent back, and the return status is always 0, unlike
            // SQL Server.
            args.Add((pn, Value(d, ref p), (status & 2) != 0));
        }
        if (!Db.Lex(name)[^1].Name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) { Results(w, db.RunProc(name, args, s), true, name); return; }
        var pars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        foreach (var (pn, v, _) in args.Skip(2)) pars[pn.StartsWith('@') ? pn : "@" + pn] = v;
        Results(w, db.RunBatch(args.Count > 0 ? args[0].Item2 as string ?? "" : "", s, pars), true);
    }

    // A parameter's TYPE_INFO and value (the types SqlClient sends for this site's values).
    static object Value(byte[] d, ref int p)
    {
        byte t = d[p++];
        int len;
        switch (t)
        {
            case 0x1F: return DBNull.Value;
            case 0x38: p += 4; return (long)BitConverter.ToInt32(d, p - 4);
            case 0x7F: p += 8; return BitConverter.ToInt64(d, p - 8);
            case 0x26: case 0x68: case 0x6D: case 0x6F:   // INTN BITN FLTN DATETIMN
                p++; len = d[p++];
                if (len == 0) return DBNull.Value;
                p += len;
                return t == 0x6F ? Date(d, p - 8) : t == 0x6D ? (len == 4 ? BitConverter.ToSingle(d, p - 4) : BitConverter.ToDouble(d, p - 8))
                    : len == 1 ? d[p - 1] : len == 2 ? BitConverter.ToInt16(d, p - 2) : len == 4 ? BitConverter.ToInt32(d, p - 4) : (object)BitConverter.ToInt64(d, p - 8);
            case 0xE7: case 0xEF: case 0xA7: case 0xAF:   // NVARCHAR NCHAR VARCHAR CHAR
            {
                int max = BitConverter.ToUInt16(d, p); p += 7;   // max length, collation
                var enc = t is 0xE7 or 0xEF ? Encoding.Unicode : Encoding.Latin1;
                if (max != 0xFFFF)
                {
                    len = BitConverter.ToUInt16(d, p); p += 2;
                    if (len == 0xFFFF) return DBNull.Value;
                    p += len; return enc.GetString(d, p - len, len);
                }
                if (BitConverter.ToUInt64(d, p) == ulong.MaxValue) { p += 8; return DBNull.Value; }
                var m = new MemoryStream();
                for (p += 8; (len = BitConverter.ToInt32(d, p)) != 0; p += len) { p += 4; m.Write(d, p, len); }
                p += 4; return enc.GetString(m.ToArray());
            }
            case 0x63: case 0x23:   // NTEXT TEXT
            {
                p += 9; len = BitConverter.ToInt32(d, p); p += 4;
                if (len < 0) return DBNull.Value;
                p += len; return (t == 0x63 ? Encoding.Unicode : Encoding.Latin1).GetString(d, p - len, len);
            }
        }
        throw new InvalidDataException($"parameter type 0x{t:X2} is not supported");
    }

    static string Date(byte[] d, int p) =>
        Epoch.AddDays(BitConverter.ToInt32(d, p)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, p + 4) * 10 / 3.0)).ToString(Db.DateFmt, CultureInfo.InvariantCulture);

    static void Done(Wr w, int token, int status, int cmd, long count) => w.B(token).U16(status).U16(cmd).I64(count);

    // ERROR (class 16) and a DONE / DONEPROC with DONE_ERROR
    static void Fail(Wr w, int done, int no, string msg, string proc = "")
    {
        // State and line number are always 1, whatever statement failed.
        w.Token(0xAA, new Wr().I32(no).B(1).B(16).UsStr(msg).BStr("SQLSTANDIN").BStr(proc).I32(1));
        Done(w, done, 2, 0, 0);
    }

    // Result sets, row counts and DONE tokens for a batch (DONE) or a procedure / sp_executesql (DONEINPROC ... DONEPROC).
    void Results(Wr w, List<Result> rs, bool rpc, string proc = "")
    {
        for (int i = 0; i < rs.Count; i++)
        {
            var r = rs[i];
            if (r.ErrMsg != null) { Fail(w, rpc ? 0xFE : 0xFD, r.ErrNo, r.ErrMsg, proc); return; }
            try { if (r.Names != null) ResultSet(w, r); }
            catch (Exception e) { Fail(w, rpc ? 0xFE : 0xFD, 245, e.Message, proc); return; }
            int status = (r.Count >= 0 ? 0x10 : 0) | (rpc || i < rs.Count - 1 ? 1 : 0);
            Done(w, rpc ? 0xFF : 0xFD, status, r.Cmd, Math.Max(r.Count, 0));
        }
        if (rpc) { w.B(0x79).I32(0); Done(w, 0xFE, 0, 0xE0, 0); }
        else if (rs.Count == 0) Done(w, 0xFD, 0, 0, 0);
    }

    static void ResultSet(Wr o, Result r)
    {
        var w = new Wr();   // built apart so that a conversion error leaves no half result set
        int n = r.Names.Length;
        var plp = new bool[n];
        w.B(0x81).U16(n);
        for (int i = 0; i < n; i++)
        {
            w.I32(0).U16(1);   // user type, flags: nullable
            switch (r.Types[i])
            {
                case 'i': w.B(0x26).B(4); break;
                case 'l': w.B(0x26).B(8); break;
                case 'b': w.B(0x68).B(1); break;
                case 'd': w.B(0x6F).B(8); break;
                case 'f': w.B(0x6D).B(8); break;
                default:
                    plp[i] = r.Rows.Any(x => x[i] is not DBNull && Str(x[i]).Length > 4000);
                    // Every text column is sent as nvarchar, becoming nvarchar(max) only when some
                    // value exceeds 4000 characters, whatever type the column was declared with.
                    w.B(0xE7).U16(plp[i] ? 0xFFFF : 8000).Bytes(Collation);
                    break;
            }
            w.BStr(r.Names[i]);
        }
        foreach (var row in r.Rows)
        {
            w.B(0xD1);
            for (int i = 0; i < n; i++)
            {
                var v = row[i];
                bool nul = v is DBNull;
                switch (r.Types[i])
                {
                    case 'i': if (nul) w.B(0); else w.B(4).I32(checked((int)Num(v))); break;
                    case 'l': if (nul) w.B(0); else w.B(8).I64(Num(v)); break;
                    case 'b': if (nul) w.B(0); else w.B(1).B(Num(v) != 0 ? 1 : 0); break;
                    case 'f': if (nul) w.B(0); else w.B(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture))); break;
                    case 'd':
                        if (nul) { w.B(0); break; }
                        var dt = v is string ds ? DateTime.Parse(ds, CultureInfo.InvariantCulture) : throw new InvalidCastException($"'{v}' is not a datetime");
                        w.B(8).I32((dt.Date - Epoch).Days).I32((long)Math.Round((dt - dt.Date).TotalMilliseconds * 0.3));
                        break;
                    default:
                        var b = nul ? null : Encoding.Unicode.GetBytes(Str(v));
                        if (!plp[i]) { if (nul) w.U16(0xFFFF); else w.U16(b.Length).Bytes(b); }
                        else if (nul) w.I64(-1);
                        else { w.I64(b.Length); if (b.Length > 0) w.I32(b.Length).Bytes(b); w.I32(0); }
                        break;
                }
            }
        }
        o.Bytes(w.ToArray());
    }

    static string Str(object v) => v is byte[] b ? Convert.ToHexString(b) : Convert.ToString(v, CultureInfo.InvariantCulture);

    static long Num(object v) => v switch
    {
        long l => l,
        double f => (long)f,
        string t when long.TryParse(t.Trim(), out var l) => l,
        _ => throw new InvalidCastException($"Conversion failed when converting the value '{v}' to data type int."),
    };
}
