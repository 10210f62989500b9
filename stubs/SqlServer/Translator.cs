// Stand-in for SQL Server: turns the T-SQL the site sends into PostgreSQL statements.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;

enum K { Word, Ident, Str, Num, Param, Op }

class Tok
{
    public K Kind; public string Text;
    public Tok(K kind, string text) { Kind = kind; Text = text; }
    public string Low => Text.ToLowerInvariant();
    public bool Is(string s) => (Kind == K.Word || Kind == K.Op) && string.Equals(Text, s, StringComparison.OrdinalIgnoreCase);
    public bool IsName => Kind == K.Word || Kind == K.Ident;
}

abstract class Stmt { }
class Simple : Stmt { public List<Tok> Toks; public string Kind => Toks.Count == 0 ? "" : Toks[0].Low; }
class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
class Block : Stmt { public List<Stmt> Body = new List<Stmt>(); }

static class Translator
{
    // Column and table spellings from the schema (PostgreSQL folds names to lower case).
    public static readonly ConcurrentDictionary<string, string> Names = new ConcurrentDictionary<string, string>();
    // column -> PostgreSQL type, to read '' as SQL Server does (0 for numbers, 1900-01-01 for dates)
    public static readonly ConcurrentDictionary<string, string> Types = new ConcurrentDictionary<string, string>();

    static readonly HashSet<string> Starters = new HashSet<string> { "select", "insert", "update", "delete", "if", "else", "begin", "end", "declare", "set", "create", "drop", "alter", "truncate", "exec", "execute", "use", "print", "commit", "rollback", "while", "return", "go" };
    // Words reserved by PostgreSQL but free names in T-SQL.
    static readonly HashSet<string> PgReserved = new HashSet<string> { "do", "limit", "offset", "analyse", "analyze", "verbose", "window", "returning", "lateral", "array", "only", "symmetric", "asymmetric", "variadic", "placing", "ilike", "similar", "notnull", "concurrently", "freeze", "leading", "trailing", "both", "initially", "deferrable" };
    static readonly HashSet<string> CharTypes = new HashSet<string> { "varchar", "nvarchar", "char", "nchar", "text", "ntext", "sysname" };
    static readonly HashSet<string> DateTypes = new HashSet<string> { "datetime", "smalldatetime", "datetime2", "date" };

    public static List<Tok> Tokenize(string s)
    {
        var r = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                var sb = new StringBuilder(); i++;
                while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                r.Add(new Tok(K.Str, sb.ToString())); continue;
            }
            if (c == '[' || c == '"')
            {
                // A bracketed name ends at its first ']', so the ']]' escape is not supported
                // here, while SQL Server reads ']]' inside brackets as one ']'. A double-quoted
                // name likewise ends at its first '"' and does not honour a doubled '""'.
                char close = c == '[' ? ']' : '"'; int e = s.IndexOf(close, i + 1); if (e < 0) e = n;
                r.Add(new Tok(K.Ident, s.Substring(i + 1, e - i - 1))); i = e + 1; continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                int st = i; while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+')) { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                r.Add(new Tok(K.Num, s.Substring(st, i - st))); continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
            {
                int st = i; i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                string w = s.Substring(st, i - st);
                r.Add(new Tok(c == '@' ? K.Param : K.Word, w)); continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : "";
            if (two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "||" || two == "::") { r.Add(new Tok(K.Op, two)); i += 2; continue; }
            r.Add(new Tok(K.Op, c.ToString())); i++;
        }
        return r;
    }

    // ---------- statements ----------
    public static List<Stmt> Parse(List<Tok> t)
    {
        var list = new List<Stmt>(); int i = 0;
        // GO is skipped like a semicolon, so the text stays one list of statements. SQL Server
        // itself rejects GO with a syntax error, since only client tools split batches on it.
        while (i < t.Count) { if (t[i].Is(";") || t[i].Is("go")) { i++; continue; } list.Add(ParseOne(t, ref i)); }
        return list;
    }

    static Stmt ParseOne(List<Tok> t, ref int i)
    {
        string w = t[i].Kind == K.Word ? t[i].Low : "";
        if (w == "if")
        {
            int j = ++i, depth = 0;
            while (j < t.Count)
            {
                if (t[j].Is("(")) depth++; else if (t[j].Is(")")) depth--;
                else if (depth == 0 && t[j].Kind == K.Word && Starters.Contains(t[j].Low)) break;
                j++;
            }
            var st = new IfStmt { Cond = t.GetRange(i, j - i) };
            i = j; if (i >= t.Count) throw new TsqlException("Incorrect syntax near 'if'.");
            st.Then = ParseOne(t, ref i);
            while (i < t.Count && t[i].Is(";")) i++;
            if (i < t.Count && t[i].Is("else")) { i++; st.Else = ParseOne(t, ref i); }
            return st;
        }
        if (w == "begin" && !(i + 1 < t.Count && (t[i + 1].Is("tran") || t[i + 1].Is("transaction"))))
        {
            var b = new Block(); i++;
            while (true)
            {
                while (i < t.Count && t[i].Is(";")) i++;
                if (i >= t.Count) throw new TsqlException("Incorrect syntax: missing END.");
                if (t[i].Is("end")) { i++; return b; }
                b.Body.Add(ParseOne(t, ref i));
            }
        }
        if (w == "else" || w == "end") throw new TsqlException("Incorrect syntax near '" + w + "'.");
        int k = i + 1, d = t[i].Is("(") ? 1 : 0, cases = 0; bool insertHasSource = false;
        for (; k < t.Count; k++)
        {
            var x = t[k];
            if (x.Is("(")) { d++; continue; }
            if (x.Is(")")) { d--; continue; }
            if (d != 0 || x.Kind != K.Word && !x.Is(";")) continue;
            if (x.Is(";")) break;
            string xw = x.Low, prev = t[k - 1].Kind == K.Word ? t[k - 1].Low : "";
            if (xw == "values" && w == "insert") insertHasSource = true;
            if (xw == "case") { cases++; continue; }
            if (xw == "end" && cases > 0) { cases--; continue; }
            if (xw == "else" && cases > 0) continue;
            if (!Starters.Contains(xw) || prev == "on") continue;
            if (xw == "select" && (prev == "union" || prev == "all" || prev == "except" || prev == "intersect")) continue;
            if (xw == "select" && w == "insert" && !insertHasSource) { insertHasSource = true; continue; }
            if (xw == "set" && w == "update") continue;
            if (xw == "if" && (prev == "table" || prev == "view" || prev == "index")) continue;
            break;
        }
        var s = new Simple { Toks = t.GetRange(i, k - i) };
        i = k < t.Count && t[k].Is(";") ? k + 1 : k;
        return s;
    }

    // ---------- parameters ----------
    public static List<Tok> Bind(List<Tok> toks, Dictionary<string, object> prms)
    {
        if (prms == null || prms.Count == 0) { foreach (var x in toks) if (x.Kind == K.Param && !x.Text.StartsWith("@@")) throw new TsqlException("Must declare the scalar variable \"" + x.Text + "\"."); return toks; }
        var r = new List<Tok>(toks.Count);
        foreach (var x in toks)
        {
            if (x.Kind != K.Param) { r.Add(x); continue; }
            if (!prms.TryGetValue(x.Text.ToLowerInvariant(), out var v)) throw new TsqlException("Must declare the scalar variable \"" + x.Text + "\".");
            r.Add(Literal(v));
        }
        return r;
    }

    static Tok Literal(object v)
    {
        switch (v)
        {
            case null: case DBNull _: return new Tok(K.Word, "NULL");
            case string s: return new Tok(K.Str, s);
            case bool b: return new Tok(K.Str, b ? "1" : "0");
            case DateTime d: return new Tok(K.Str, d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            case byte[] bytes: return new Tok(K.Word, "'\\x" + Convert.ToHexString(bytes) + "'::bytea");
            case IFormattable f: return new Tok(K.Str, f.ToString(null, CultureInfo.InvariantCulture));
            default: return new Tok(K.Str, v.ToString());
        }
    }

    // ---------- expressions ----------
    static int Match(List<Tok> t, int open)
    {
        int d = 0;
        for (int i = open; i < t.Count; i++) { if (t[i].Is("(")) d++; else if (t[i].Is(")") && --d == 0) return i; }
        throw new TsqlException("Incorrect syntax: unbalanced parentheses.");
    }

    static List<(int a, int b)> Args(List<Tok> t, int a, int b)
    {
        var r = new List<(int, int)>(); int d = 0, st = a;
        for (int i = a; i < b; i++)
        {
            if (t[i].Is("(")) d++; else if (t[i].Is(")")) d--;
            else if (d == 0 && t[i].Is(",")) { r.Add((st, i)); st = i + 1; }
        }
        r.Add((st, b)); return r;
    }

    public static string MapType(string name, string args)
    {
        switch (name.ToLowerInvariant())
        {
            case "int": case "integer": return "int";
            case "bigint": return "bigint";
            // tinyint becomes smallint, so values outside 0 to 255 are stored here, where SQL
            // Server's tinyint rejects them.
            case "smallint": case "tinyint": return "smallint";
            case "bit": return "boolean";
            case "datetime": case "smalldatetime": case "datetime2": return "timestamp";
            // Every character type becomes citext and its declared length is dropped. A string
            // longer than the column is therefore stored, where SQL Server, under its default
            // ANSI_WARNINGS setting, raises a truncation error.
            case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext": case "sysname": return "citext";
            case "float": return "float8";
            case "real": return "real";
            case "decimal": case "numeric": return "numeric" + (args ?? "(18,0)");
            case "money": return "numeric(19,4)";
            case "smallmoney": return "numeric(10,4)";
            case "uniqueidentifier": return "uuid";
            case "varbinary": case "binary": case "image": return "bytea";
            default: return name.ToLowerInvariant() + (args ?? "");
        }
    }

    static string Name(Tok x) => x.Kind == K.Ident || PgReserved.Contains(x.Low) ? "\"" + x.Text.ToLowerInvariant().Replace("\"", "\"\"") + "\"" : x.Text;

    public static string ToSql(Tok x)
    {
        switch (x.Kind)
        {
            case K.Str: return "'" + x.Text.Replace("'", "''") + "'";
            case K.Ident: case K.Word: return Name(x);
            default: return x.Text;
        }
    }

    class Out
    {
        readonly StringBuilder sb = new StringBuilder();
        public void Add(string s)
        {
            if (s.Length == 0) return;
            if (sb.Length > 0)
            {
                char last = sb[sb.Length - 1], first = s[0];
                if (!(first == '.' || first == ',' || first == ')' || last == '.' || last == '(')) sb.Append(' ');
            }
            sb.Append(s);
        }
        public override string ToString() => sb.ToString();
    }

    public static string Translate(List<Tok> t) => Tr(t, 0, t.Count, t.Count > 1 && t[0].Is("create") && t[1].Is("table"), t.Count > 1 && t[0].Is("alter") && t[1].Is("table"));

    // Translates tokens [a, b) to PostgreSQL text.
    static string Tr(List<Tok> t, int a, int b, bool create = false, bool alter = false)
    {
        var o = new Out();
        var tops = new Stack<(int depth, string n)>();
        int depth = 0;
        string table = null; // table being created or altered
        for (int q = a + 2; (create || alter) && q < b && table == null; q++) if (t[q].IsName && t[q].Low != "dbo") table = t[q].Low;
        for (int i = a; i < b; i++)
        {
            var x = t[i];
            bool call = i + 1 < b && t[i + 1].Is("(");
            string w = x.Kind == K.Word ? x.Low : null;
            if (x.Is("(")) { depth++; o.Add("("); continue; }
            if (x.Is(")"))
            {
                if (tops.Count > 0 && tops.Peek().depth == depth) o.Add("limit " + tops.Pop().n);
                depth--; o.Add(")"); continue;
            }
            if ((w == "union" || w == "except" || w == "intersect") && tops.Count > 0 && tops.Peek().depth == depth) o.Add("limit " + tops.Pop().n);
            if (w == "select")
            {
                o.Add("select");
                int j = i + 1;
                if (j < b && (t[j].Is("distinct") || t[j].Is("all"))) { o.Add(t[j].Low); j++; }
                if (j < b && t[j].Is("top"))
                {
                    string n;
                    if (t[j + 1].Is("(")) { n = Tr(t, j + 2, Match(t, j + 1)); j = Match(t, j + 1) + 1; }
                    else { n = t[j + 1].Text; j += 2; }
                    if (t[j - 1].Kind == K.Str) n = "'" + n + "'";
                    tops.Push((depth, n));
                }
                i = j - 1; continue;
            }
            if ((w == "dbo" || x.Kind == K.Ident && x.Low == "dbo") && i + 1 < b && t[i + 1].Is(".")) { i++; continue; }
            // Table hints such as with (nolock) are removed outright, so reads see only committed
            // rows under PostgreSQL's own isolation rather than SQL Server's uncommitted reads.
            if (w == "with" && call && i + 2 < b && t[i + 2].Is("nolock")) { i = Match(t, i + 1); continue; }
            if (w == "isnull" && call) { o.Add("coalesce"); continue; }
            if (w == "count" && call)
            {
                int m = Match(t, i + 1);
                o.Add("cast(count(" + Tr(t, i + 2, m) + ") as int)"); i = m; continue;
            }
            if ((w == "convert" || w == "cast") && call)
            {
                int m = Match(t, i + 1);
                o.Add(w == "convert" ? ConvertCall(t, i + 2, m) : Cast(t, i + 2, m)); i = m; continue;
            }
            if ((w == "datepart" || w == "datename" || w == "datediff" || w == "dateadd") && call && i + 3 < b && t[i + 3].Is(","))
            {
                o.Add("tsql_" + w + "('" + t[i + 2].Text.Replace("'", "") + "',"); depth++; i += 3; continue;
            }
            if (create || alter)
            {
                // column definitions: the word after a column name is its type
                bool colStart = create ? depth == 1 && (t[i - 1].Is("(") || t[i - 1].Is(",")) : t[i - 1].Is("add");
                if (colStart && x.IsName && !(x.Kind == K.Word && (w == "constraint" || w == "primary" || w == "unique" || w == "foreign" || w == "check" || w == "index")) && i + 1 < b && t[i + 1].IsName)
                {
                    Names[x.Low] = x.Text;
                    if (table != null) Names[table + "." + x.Low] = x.Text;
                    o.Add(Name(x));
                    int j = i + 1; string ty = t[j].Text, args = null;
                    if (j + 1 < b && t[j + 1].Is("("))
                    {
                        int m = Match(t, j + 1);
                        args = "(" + string.Concat(Enumerable.Range(j + 2, m - j - 2).Select(q => t[q].Text)) + ")";
                        j = m;
                    }
                    string lt = ty.ToLowerInvariant();
                    Types[x.Low] = CharTypes.Contains(lt) ? "citext" : MapType(ty, args);
                    o.Add(Types[x.Low]);
                    i = j; continue;
                }
                if (w == "identity")
                {
                    if (call) i = Match(t, i + 1);
                    o.Add("generated by default as identity"); continue;
                }
                if (w == "clustered" || w == "nonclustered" || w == "asc" || w == "desc" || w == "rowguidcol") continue;
                // A column's COLLATE clause is dropped, so a column declared with a case-sensitive
                // collation still compares case-insensitively as citext, unlike in SQL Server.
                if (w == "collate") { i++; continue; }
                if (w == "on" && depth == 0) { i++; continue; }
                if (w == "textimage_on") { i++; continue; }
                if (w == "with" && call) { i = Match(t, i + 1); continue; }
            }
            if (x.Kind == K.Str && x.Text.Length == 0) { o.Add(EmptyString(t, i, a, b)); continue; }
            o.Add(ToSql(x));
        }
        while (tops.Count > 0) o.Add("limit " + tops.Pop().n);
        return o.ToString();
    }

    static readonly HashSet<string> Comparisons = new HashSet<string> { "=", "<>", "!=", "<", ">", "<=", ">=" };

    // '' compared with a number or date column means 0 or 1900-01-01 in SQL Server.
    static string EmptyString(List<Tok> t, int i, int a, int b)
    {
        Tok col = null;
        if (i - 2 >= a && Comparisons.Contains(t[i - 1].Text)) col = t[i - 2];
        else if (i + 2 < b && Comparisons.Contains(t[i + 1].Text))
        {
            int j = i + 2; while (j + 2 < b && t[j + 1].Is(".")) j += 2;
            col = t[j];
        }
        if (col == null || !col.IsName || !Types.TryGetValue(col.Low, out var ty)) return "''";
        if (ty == "timestamp" || ty == "date") return "'1900-01-01'";
        return ty == "citext" || ty == "boolean" || ty == "uuid" || ty == "bytea" ? "''" : "'0'";
    }

    static (string name, string args) TypeOf(List<Tok> t, int a, int b)
    {
        string args = b > a + 1 ? "(" + string.Join(",", Enumerable.Range(a + 2, Math.Max(0, b - a - 3)).Where(q => !t[q].Is(",")).Select(q => t[q].Text)) + ")" : null;
        return (t[a].Text.ToLowerInvariant(), args);
    }

    static string ConvertCall(List<Tok> t, int a, int b)
    {
        var args = Args(t, a, b);
        if (args.Count < 2) throw new TsqlException("Incorrect syntax near 'convert'.");
        var (ty, targs) = TypeOf(t, args[0].a, args[0].b);
        string e = Tr(t, args[1].a, args[1].b), style = args.Count > 2 ? Tr(t, args[2].a, args[2].b) : null;
        if (CharTypes.Contains(ty)) return style != null ? "tsql_style(" + e + "," + style + ")" : "tsql_str(" + e + ")";
        if (DateTypes.Contains(ty)) return style != null ? "tsql_todate((" + e + ")::text," + style + ")" : "cast(" + e + " as timestamp)";
        return "cast(" + e + " as " + MapType(ty, targs) + ")";
    }

    static string Cast(List<Tok> t, int a, int b)
    {
        int asAt = -1, d = 0;
        for (int i = a; i < b; i++) { if (t[i].Is("(")) d++; else if (t[i].Is(")")) d--; else if (d == 0 && t[i].Is("as")) asAt = i; }
        if (asAt < 0) throw new TsqlException("Incorrect syntax near 'cast'.");
        var (ty, targs) = TypeOf(t, asAt + 1, b);
        string e = Tr(t, a, asAt);
        if (CharTypes.Contains(ty)) return "tsql_str(" + e + ")";
        return "cast(" + e + " as " + MapType(ty, targs) + ")";
    }

    // Result column spelling: as the query spells it (aliases first), else as the schema does.
    public static Dictionary<string, string> Spellings(List<Tok> t)
    {
        var d = new Dictionary<string, string>();
        int a = t.FindIndex(x => x.Is("select")), b = a, depth = 0;
        for (; b >= 0 && b < t.Count; b++) { if (t[b].Is("(")) depth++; else if (t[b].Is(")")) depth--; else if (depth == 0 && t[b].Is("from")) break; }
        for (int i = Math.Max(a, 0); i < b; i++)
            if (t[i].IsName && !(i + 1 < t.Count && t[i + 1].Is("(")))
            {
                bool alias = i > 0 && t[i - 1].Is("as");
                if (alias || !d.ContainsKey(t[i].Low)) d[t[i].Low] = t[i].Text;
            }
        return d;
    }

    public static string ColumnName(string pgName, Dictionary<string, string> query, List<Tok> t)
    {
        string low = pgName.ToLowerInvariant();
        if (query.TryGetValue(low, out var s)) return s;
        if (pgName == "?column?" || low == "coalesce" || low == "case" || low.StartsWith("tsql_") || t.Where((x, i) => x.Kind == K.Word && x.Low == low && i + 1 < t.Count && t[i + 1].Is("(")).Any()) return "";
        foreach (var x in t) if (x.IsName && Names.TryGetValue(x.Low + "." + low, out s)) return s;
        return Names.TryGetValue(low, out s) ? s : pgName;
    }
}

class TsqlException : Exception
{
    public int Number;
    /// <summary>
    /// Each error raised in this file keeps the default number 50000, the number SQL Server gives
    /// user messages. SQL Server itself reports "Incorrect syntax near" as 102 and the
    /// undeclared-variable message as 137.
    /// </summary>
    public TsqlException(string m, int number = 50000) : base(m) { Number = number; }
}
