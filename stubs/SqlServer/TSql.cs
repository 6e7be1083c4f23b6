// A stand-in for Microsoft SQL Server that speaks enough TDS for this site's System.Data.SqlClient calls
// and keeps the data in SQLite. This file: the small T-SQL dialect the site uses, translated to SQLite and run there.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// <summary>
/// Runs the site's T-SQL against one SQLite file: Lex tokenizes, Split cuts statements, Translate
/// rewrites T-SQL forms into SQLite SQL, and Exec runs each one and shapes a Result. Stored
/// procedures are kept as source in __procs and reparsed at startup, and database names are kept in
/// __databases. Db's public entry points lock on the instance, so calls from all connections run
/// one at a time.
/// </summary>
enum K { Word, Id, Str, Num, Var, Op }

readonly record struct Tok(K K, string T)
{
    public bool Is(string w) => K == K.Word && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
    public string Name => K == K.Id ? T[1..^1] : K == K.Str ? T[1..^1].Replace("''", "'") : T;
}

sealed class SqlErr(int no, string msg) : Exception(msg) { public int No = no; }

sealed class Session { public string Db = "master"; public bool NoCount; }

// One statement's outcome: a result set (Names != null), a row count (-1: none) or an error.
sealed class Result
{
    public string[] Names; public char[] Types; public List<object[]> Rows;
    public long Count = -1; public ushort Cmd = 0xC1; public int ErrNo; public string ErrMsg;
}

sealed class PDef { public string Name; public object Default; }   // Default null: none
sealed class Proc { public string Name; public List<PDef> Params = []; public List<List<Tok>> Body; }

sealed class Db
{
    static readonly StringComparer IC = StringComparer.OrdinalIgnoreCase;
    public const string DateFmt = "yyyy-MM-dd HH:mm:ss.fff";
    readonly SqliteConnection conn;
    readonly Dictionary<string, Proc> procs = new(IC);
    readonly HashSet<string> textCols = new(IC);

    public Db(string file, string[] scripts)
    {
        bool fresh = !File.Exists(file);
        conn = new SqliteConnection("Data Source=" + file);
        conn.Open();
        Run("PRAGMA foreign_keys=ON; CREATE TABLE IF NOT EXISTS __procs(name TEXT PRIMARY KEY COLLATE NOCASE, src TEXT);" +
            "CREATE TABLE IF NOT EXISTS __databases(name TEXT PRIMARY KEY COLLATE NOCASE)");
        AddDb("master"); AddDb(Path.GetFileNameWithoutExtension(file));
        using (var c = new SqliteCommand("SELECT src FROM __procs", conn))
        using (var r = c.ExecuteReader())
            while (r.Read()) { var p = ParseProc(r.GetString(0)); procs[p.Name] = p; }
        LoadTextCols();
        if (!fresh) return;
        try
        {
            foreach (var f in scripts)
                foreach (var batch in SplitGo(File.ReadAllText(f)))
                    foreach (var r in RunBatch(batch, new Session(), new(IC)))
                        if (r.ErrMsg != null) throw new Exception($"{f}: {r.ErrMsg}\n--- in batch:\n{batch}");
        }
        catch { conn.Close(); SqliteConnection.ClearAllPools(); File.Delete(file); throw; }
    }

    void Run(string sql, string p = null)
    {
        using var c = new SqliteCommand(sql, conn);
        if (p != null) c.Parameters.AddWithValue("@n", p);
        c.ExecuteNonQuery();
    }

    public void AddDb(string name) { lock (this) if (!string.IsNullOrEmpty(name)) Run("INSERT OR IGNORE INTO __databases VALUES(@n)", name); }

    void LoadTextCols()
    {
        textCols.Clear();
        using var c = new SqliteCommand("SELECT p.name, p.type FROM sqlite_master m, pragma_table_info(m.name) p WHERE m.type='table'", conn);
        using var r = c.ExecuteReader();
        while (r.Read()) if (Kind(r.GetString(1), null) == 's') textCols.Add(r.GetString(0));
    }

    static string[] SplitGo(string text) => Regex.Split(text, @"^[ \t]*GO[ \t\r]*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);

    static List<Result> Fail(int no, string msg) => [new Result { ErrNo = no, ErrMsg = msg }];

    List<Result> RunAll(List<List<Tok>> sts, Dictionary<string, object> p, Session s)
    {
        var res = new List<Result>();
        foreach (var st in sts)
        {
            res.Add(Exec(st, p, s));
            if (res[^1].ErrMsg != null) break;
        }
        return res;
    }

    public List<Result> RunBatch(string sql, Session s, Dictionary<string, object> pars)
    {
        lock (this)
        {
            var ts = Lex(sql);
            int i = ts.FindIndex(t => t.Is("PROC") || t.Is("PROCEDURE"));
            // Unlike SQL Server, CREATE on an existing procedure and ALTER on a missing one both
            // succeed here, replacing or adding it, and the whole batch text is stored as its
            // source.
            if (i > 0 && i <= 3 && (ts[0].Is("CREATE") || ts[0].Is("ALTER")))
            {
                try
                {
                    var p = ParseProc(sql);
                    procs[p.Name] = p;
                    using var c = new SqliteCommand("INSERT OR REPLACE INTO __procs VALUES(@n, @s)", conn);
                    c.Parameters.AddWithValue("@n", p.Name); c.Parameters.AddWithValue("@s", sql);
                    c.ExecuteNonQuery();
                    return [new Result()];
                }
                catch (Exception e) { return Fail(102, "Cannot parse procedure: " + e.Message); }
            }
            return RunAll(Split(ts), pars, s);
        }
    }

    public List<Result> RunProc(string name, List<(string Name, object Val, bool Dflt)> args, Session s)
    {
        lock (this)
        {
            if (!procs.TryGetValue(Lex(name)[^1].Name, out var p)) return Fail(2812, $"Could not find stored procedure '{name}'.");
            var pars = new Dictionary<string, object>(IC);
            for (int i = 0; i < args.Count; i++)
            {
                var n = args[i].Name;
                if (string.IsNullOrEmpty(n) && i < p.Params.Count) n = p.Params[i].Name;
                if (!n.StartsWith('@')) n = "@" + n;
                var d = p.Params.Find(x => IC.Equals(x.Name, n));
                if (d == null) return Fail(8145, $"{n} is not a parameter for procedure {p.Name}.");
                if (!args[i].Dflt) pars[n] = args[i].Val;
            }
            foreach (var d in p.Params)
                if (!pars.ContainsKey(d.Name))
                {
                    if (d.Default == null) return Fail(201, $"Procedure or function '{p.Name}' expects parameter '{d.Name}', which was not supplied.");
                    pars[d.Name] = d.Default;
                }
            bool saved = s.NoCount;   // SET NOCOUNT inside a procedure lasts until it returns
            var res = RunAll(p.Body, pars, s);
            s.NoCount = saved;
            return res;
        }
    }

    Result Exec(List<Tok> st, Dictionary<string, object> p, Session s)
    {
        try
        {
            if (st[0].Is("SET"))
            {   // session options: only NOCOUNT has an effect here
                if (st.Count > 2 && st[1].Is("NOCOUNT")) s.NoCount = st[2].Is("ON");
                return new Result();
            }
            // Unlike SQL Server, which rejects USE of a database that does not exist, the name is
            // registered on the fly; every database name shares the same SQLite tables, so s.Db
            // changes nothing a query sees.
            if (st[0].Is("USE") && st.Count == 2) { s.Db = st[1].Name; AddDb(s.Db); return new Result(); }
            bool ddl = st[0].Is("CREATE") || st[0].Is("DROP") || st[0].Is("ALTER");
            if (st[0].Is("CREATE") && st.Count > 1 && st[1].Is("TABLE")) st = TableDdl(st);
            var vars = new List<string>();
            string sql = Translate(st, p, vars);
            using var cmd = new SqliteCommand(sql, conn);
            foreach (var v in vars.Distinct(IC))
            {
                if (!p.TryGetValue(v, out var val)) throw new SqlErr(137, $"Must declare the scalar variable \"{v}\".");
                cmd.Parameters.AddWithValue(v, val ?? DBNull.Value);
            }
            var res = new Result();
            using (var r = cmd.ExecuteReader())
            {
                if (r.FieldCount > 0)
                {
                    int n = r.FieldCount;
                    res.Names = new string[n]; res.Types = new char[n]; res.Rows = [];
                    var decl = new string[n];
                    for (int i = 0; i < n; i++)
                    {
                        try { decl[i] = r.GetDataTypeName(i); } catch { decl[i] = ""; }
                        var nm = r.GetName(i);
                        // SQL Server leaves unaliased expressions unnamed
                        res.Names[i] = nm.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$') ? nm : "";
                    }
                    while (r.Read()) { var row = new object[n]; r.GetValues(row); res.Rows.Add(row); }
                    for (int i = 0; i < n; i++) res.Types[i] = Kind(decl[i], res.Rows.Select(x => x[i]));
                    res.Count = res.Rows.Count;
                }
                else { res.Count = r.RecordsAffected; res.Cmd = st[0].Is("INSERT") ? (ushort)0xC3 : st[0].Is("DELETE") ? (ushort)0xC4 : st[0].Is("UPDATE") ? (ushort)0xC5 : (ushort)0xC6; }
            }
            if (ddl) { LoadTextCols(); res.Count = -1; }
            if (s.NoCount) res.Count = -1;
            return res;
        }
        catch (SqlErr e) { return Fail(e.No, e.Message)[0]; }
        catch (SqliteException e)
        {
            var m = e.Message;
            // Errors carry SQLite's own message text; only these substrings are mapped to SQL
            // Server error numbers, and anything else reports 50000.
            return Fail(m.Contains("no such table") ? 208 : m.Contains("no such column") ? 207 : m.Contains("UNIQUE constraint") ? 2627
                : m.Contains("NOT NULL constraint") ? 515 : m.Contains("FOREIGN KEY constraint") ? 547 : m.Contains("syntax error") ? 102 : 50000, m)[0];
        }
    }

    // Column kind from a declared type name, else from the values: i int, l bigint, b bit, d datetime, f float, s string.
    public static char Kind(string decl, IEnumerable<object> vals)
    {
        var t = (decl ?? "").ToLowerInvariant();
        char k = t.Contains("bigint") ? 'l' : t.Contains("int") ? 'i' : t.StartsWith("bit") ? 'b' : t.Contains("date") || t.Contains("time") ? 'd'
            : t.Contains("char") || t.Contains("text") || t.Contains("xml") ? 's'
            : t.Contains("real") || t.Contains("float") || t.Contains("double") || t.Contains("dec") || t.Contains("numeric") || t.Contains("money") ? 'f' : '?';
        if (vals == null) return k;
        if (k == '?' || t == "text")   // "TEXT": no declared type (a computed value): a datetime when every value reads as one
        {
            var v = vals.FirstOrDefault(x => x is not DBNull);
            // A computed string column whose every non-null value is a 23-character yyyy-MM-dd
            // HH:mm:ss.fff text is reported as datetime, where SQL Server would report the
            // expression's own type.
            k = v is long ? 'i' : v is double ? 'f' : v is string && vals.All(x => x is DBNull || x is string d && d.Length == 23
                && DateTime.TryParseExact(d, DateFmt, CultureInfo.InvariantCulture, DateTimeStyles.None, out _)) ? 'd' : 's';
        }
        if (k == 'i' && vals.Any(x => x is long n && (n > int.MaxValue || n < int.MinValue))) k = 'l';
        return k;
    }

    public static List<Tok> Lex(string s)
    {
        var l = new List<Tok>();
        int i = 0, n = s.Length;
        char At(int j) => j < n ? s[j] : '\0';
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && At(i + 1) == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && At(i + 1) == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? n : e + 2; continue; }
            if ((c == 'N' || c == 'n') && At(i + 1) == '\'') c = s[++i];   // N'..' is just '..' in SQLite
            int st = i;
            if (c == '\'')
            {
                for (i++; i < n; i++) if (s[i] == '\'') { if (At(i + 1) == '\'') i++; else break; }
                l.Add(new(K.Str, s[st..Math.Min(++i, n)]));
            }
            else if (c == '[' || c == '"')
            {
                int e = s.IndexOf(c == '[' ? ']' : '"', i + 1);
                i = e < 0 ? n : e + 1;
                l.Add(new(K.Id, s[st..i]));
            }
            else if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(i + 1))))
            {
                while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                l.Add(new(K.Num, s[st..i]));
            }
            else if (c == '@' || c == '_' || c == '#' || char.IsLetter(c))
            {
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$')) i++;
                l.Add(new(c == '@' ? K.Var : K.Word, s[st..i]));
            }
            else
            {
                var two = s.Substring(i, Math.Min(2, n - i));
                i += two is "<=" or ">=" or "<>" or "!=" or "||" or "==" ? 2 : 1;
                l.Add(new(K.Op, s[st..i]));
            }
        }
        return l;
    }

    // Statements end at ';' or where a new one plainly starts (T-SQL lets the ';' be left out).
    public static List<List<Tok>> Split(List<Tok> ts)
    {
        var res = new List<List<Tok>>();
        var cur = new List<Tok>();
        int depth = 0;
        foreach (var t in ts)
        {
            if (t.T == "(") depth++;
            else if (t.T == ")") depth--;
            if (depth == 0 && t.T == ";") { if (cur.Count > 0) res.Add(cur); cur = []; continue; }
            if (depth == 0 && cur.Count > 0 && t.K == K.Word && StartsNew(cur, t)) { res.Add(cur); cur = []; }
            cur.Add(t);
        }
        if (cur.Count > 0) res.Add(cur);
        return res;
    }

    static bool StartsNew(List<Tok> cur, Tok t)
    {
        var prev = cur[^1];
        if (cur[0].Is("IF") || prev.Is("ON") || prev.Is("UNION") || prev.Is("ALL") || prev.Is("EXCEPT") || prev.Is("INTERSECT") || prev.Is("AS")) return false;
        switch (t.T.ToUpperInvariant())
        {
            case "INSERT": case "CREATE": case "DELETE": case "UPDATE": case "USE": return true;
            case "SET": return !cur[0].Is("UPDATE");
            case "SELECT": return !cur[0].Is("CREATE") && !cur[0].Is("WITH") && (!cur[0].Is("INSERT") || cur.Any(x => x.Is("VALUES")));
        }
        return false;
    }

    static object Lit(Tok t, bool neg) => t.K == K.Str ? t.Name : t.Is("NULL") ? DBNull.Value
        : (neg ? -1 : 1) * double.Parse(t.T, CultureInfo.InvariantCulture) is var v && v == Math.Floor(v) ? (object)(long)v : v;

    // CREATE PROC[EDURE] name [(] @a type [= default] [OUTPUT], ... [)] AS [BEGIN] statements; [END]
    static Proc ParseProc(string src)
    {
        var ts = Lex(src);
        int i = ts.FindIndex(t => t.Is("PROC") || t.Is("PROCEDURE")) + 1;
        var p = new Proc { Name = ts[i++].Name };
        while (ts[i].T == ".") { p.Name = ts[i + 1].Name; i += 2; }
        while (!ts[i].Is("AS"))
        {
            if (ts[i].K != K.Var) { i++; continue; }
            var d = new PDef { Name = ts[i].T };
            i += 2;   // name, type
            if (ts[i].T == "(") while (ts[i++].T != ")") { }
            if (ts[i].T == "=")
            {
                bool neg = ts[++i].T == "-";
                if (neg) i++;
                d.Default = Lit(ts[i++], neg);
            }
            p.Params.Add(d);
        }
        var body = ts.GetRange(i + 1, ts.Count - i - 1);
        if (body.Count > 1 && body[0].Is("BEGIN") && body[^1].Is("END")) body = body.GetRange(1, body.Count - 2);
        p.Body = Split(body);
        return p;
    }

    // CREATE TABLE: IDENTITY column -> INTEGER PRIMARY KEY AUTOINCREMENT; text columns compare case-insensitively as in SQL Server.
    static List<Tok> TableDdl(List<Tok> st)
    {
        int open = st.FindIndex(t => t.T == "("), depth = 0;
        var defs = new List<List<Tok>> { new() };
        for (int i = open + 1; i < st.Count; i++)
        {
            if (st[i].T == "(") depth++;
            if (st[i].T == ")" && depth-- == 0) break;
            if (st[i].T == "," && depth == 0) defs.Add([]); else defs[^1].Add(st[i]);
        }
        var o = st.GetRange(0, open + 1);
        foreach (var d in defs)
        {
            if (o.Count > open + 1) o.Add(new(K.Op, ","));
            // IDENTITY's seed and increment arguments are dropped, so values start at 1 and step
            // by 1 whatever was declared, and the column becomes the table's primary key.
            if (d.Any(t => t.Is("IDENTITY"))) { o.AddRange(Lex(d[0].T + " INTEGER PRIMARY KEY AUTOINCREMENT")); continue; }
            int e = d.Count > 2 && d[2].T == "(" ? d.FindIndex(2, t => t.T == ")") + 1 : 2;
            o.AddRange(d.Take(e));
            // NOCASE folds only ASCII letters, so non-ASCII text compares case-sensitively here,
            // unlike SQL Server's case-insensitive collation.
            if (d.Count > 1 && Kind(d[1].T, null) == 's') o.AddRange(Lex("COLLATE NOCASE"));
            o.AddRange(d.Skip(e));
        }
        o.Add(new(K.Op, ")"));
        return o;
    }

    string Translate(List<Tok> ts, Dictionary<string, object> p, List<string> vars)
    {
        int els = ts.FindIndex(t => t.Is("ELSE")), sel = ts.FindIndex(t => t.Is("SELECT"));
        if (ts[0].Is("IF") && sel > 1 && els > sel)
        {   // IF c SELECT a ELSE SELECT b -> SELECT CASE WHEN c THEN (SELECT a) ELSE (SELECT b) END
            ts = [.. Lex("SELECT CASE WHEN"), .. ts[1..sel], .. Lex("THEN ("), .. ts[sel..els], .. Lex(") ELSE ("), .. ts[(els + 1)..], .. Lex(") END")];
        }
        var o = new StringBuilder();
        var limits = new Dictionary<int, string>();
        int depth = 0;
        bool Next(int i, string s) => i < ts.Count && ts[i].T == s;
        for (int i = 0; i < ts.Count; i++)
        {
            var t = ts[i];
            string x = t.T;
            if (t.K is K.Word or K.Id && t.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase) && Next(i + 1, ".")) { i++; continue; }
            if (t.Is("sys") && Next(i + 1, ".") && i + 2 < ts.Count && ts[i + 2].Name.Equals("databases", StringComparison.OrdinalIgnoreCase)) { x = "__databases"; i += 2; }
            else if (t.Is("TOP"))
            {   // TOP (n) -> LIMIT n at the end of this SELECT
                if (Next(i + 1, "(")) { limits[depth] = ts[i + 2].T; i += 3; } else limits[depth] = ts[++i].T;
                continue;
            }
            else if (x == "(") depth++;
            else if (x == ")") { if (limits.Remove(depth, out var n)) o.Append(" LIMIT ").Append(n); depth--; }
            else if (t.Is("ISNULL")) x = "IFNULL";
            else if (t.Is("LEN")) x = "LENGTH";
            else if ((t.Is("GETDATE") || t.Is("SCOPE_IDENTITY")) && Next(i + 1, "(") && Next(i + 2, ")"))
            {
                // SCOPE_IDENTITY maps to last_insert_rowid(), the last rowid inserted on the one
                // SQLite connection all sessions share, not a per-session, per-scope value as in
                // SQL Server.
                x = t.Is("GETDATE") ? "(strftime('%Y-%m-%d %H:%M:%f','now','localtime'))" : "last_insert_rowid()";
                i += 2;
            }
            else if (t.Is("db_id") && Next(i + 1, "(") && Next(i + 3, ")"))
            {
                x = $"(SELECT rowid FROM __databases WHERE name = {ts[i + 2].T})";
                i += 3;
            }
            else if (t.K == K.Var) vars.Add(t.T);
            else if (t.Is("max") && i > 0 && ts[i - 1].T == "(" && Next(i + 1, ")")) x = "1073741823";
            else if (x == "+" && (Texty(ts, i - 1, false, p) || Texty(ts, i + 1, true, p))) x = "||";
            o.Append(x).Append(' ');
        }
        if (limits.Remove(0, out var lim)) o.Append("LIMIT ").Append(lim);
        return o.ToString();
    }

    // Is the operand next to a '+' a string (so that '+' means concatenation)?
    bool Texty(List<Tok> ts, int j, bool fwd, Dictionary<string, object> p)
    {
        if (j < 0 || j >= ts.Count) return false;
        var t = ts[j];
        if (t.K == K.Str) return true;
        if (t.K == K.Var) return p.TryGetValue(t.T, out var v) && v is string;
        if (t.K is K.Word or K.Id)
        {
            if (fwd) while (j + 2 < ts.Count && ts[j + 1].T == ".") t = ts[j += 2];
            if (fwd && j + 1 < ts.Count && ts[j + 1].T == "(")
            {
                int d = 0, e = j + 1;
                for (; e < ts.Count; e++) { if (ts[e].T == "(") d++; if (ts[e].T == ")" && --d == 0) break; }
                return Group(ts, j, Math.Min(e, ts.Count - 1), p);
            }
            return textCols.Contains(t.Name);
        }
        if (t.T == ")" && !fwd)
        {
            int d = 0, b = j;
            for (; b >= 0; b--) { if (ts[b].T == ")") d++; if (ts[b].T == "(" && --d == 0) break; }
            return b > 0 && Group(ts, b - 1, j, p);
        }
        return false;
    }

    // f(...) with a string inside (ISNULL(a, ''), CAST(x AS nvarchar)...), other than COUNT / LEN
    bool Group(List<Tok> ts, int f, int e, Dictionary<string, object> p) => !ts[f].Is("COUNT") && !ts[f].Is("LEN")
        && ts.Skip(f + 1).Take(e - f - 1).Any(t => t.K == K.Str || Kind(t.T, null) == 's' || (t.K is K.Word or K.Id && textCols.Contains(t.Name))
            || (t.K == K.Var && p.TryGetValue(t.T, out var v) && v is string));
}
