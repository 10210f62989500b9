// Stand-in for SQL Server: a TDS listener that answers System.Data.SqlClient and keeps the data in PostgreSQL.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Npgsql;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433; string pg = null, recreate = null, execDb = null, execFile = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[++i]); break;
                case "--pg": pg = args[++i]; break;
                case "--schema": Databases.SchemaFile = args[++i]; break;
                case "--recreate": recreate = args[++i]; break;
                case "--exec": execDb = args[++i]; execFile = args[++i]; break;
                default: Console.Error.WriteLine("usage: SqlServer --port N --pg \"<npgsql connection string>\" [--schema FILE] [--recreate DBNAME] [--exec DBNAME FILE]"); return 2;
            }
        }
        if (pg == null) { Console.Error.WriteLine("--pg is required"); return 2; }
        Databases.BaseCs = pg;
        try
        {
            if (Databases.SchemaFile != null) Databases.ReadSchemaNames();
            if (recreate != null) Databases.Recreate(recreate);
            if (execDb != null)
            {
                using var ex = new Executor(execDb);
                foreach (var batch in Databases.Batches(File.ReadAllText(execFile))) ex.Run(batch, null, new List<Result>());
                return 0;
            }
        }
        catch (Exception e) { Console.Error.WriteLine("error: " + e.Message); return 1; }

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start(512);
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
        }
    }
}

static class Databases
{
    public static string BaseCs, SchemaFile;
    static readonly ConcurrentDictionary<string, string> ready = new ConcurrentDictionary<string, string>();
    static readonly object gate = new object();

    public static IEnumerable<string> Batches(string text) => Regex.Split(text, @"^\s*go\s*;?\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0);

    static string Cs(string db, bool pooling = true)
    {
        var b = new NpgsqlConnectionStringBuilder(BaseCs) { Database = db };
        if (!pooling) b.Pooling = false;
        else if (!BaseCs.Contains("Pool Size", StringComparison.OrdinalIgnoreCase))
        {
            // PostgreSQL allows 100 connections: stay below it and give idle ones back soon
            b.MaxPoolSize = 80; b.ConnectionIdleLifetime = 30; b.ConnectionPruningInterval = 5;
        }
        return b.ConnectionString;
    }

    public static void ReadSchemaNames()
    {
        foreach (var batch in Batches(File.ReadAllText(SchemaFile)))
            foreach (var s in Translator.Parse(Translator.Tokenize(batch)))
                if (s is Simple x && x.Toks.Count > 1 && x.Toks[1].Is("table")) Translator.Translate(x.Toks);
    }

    static void Admin(string sql)
    {
        using var c = new NpgsqlConnection(Cs("postgres", false)); c.Open();
        using var cmd = new NpgsqlCommand(sql, c); cmd.ExecuteNonQuery();
    }

    public static void Recreate(string db)
    {
        lock (gate)
        {
            Admin("drop database if exists \"" + db.ToLowerInvariant() + "\" with (force)");
            ready.TryRemove(db.ToLowerInvariant(), out _);
        }
        ConnectionString(db);
    }

    // Connection string of the PostgreSQL database for a SQL Server database name, created and prepared on first use.
    public static string ConnectionString(string db)
    {
        db = db.ToLowerInvariant();
        if (ready.TryGetValue(db, out var cs)) return cs;
        lock (gate)
        {
            if (ready.TryGetValue(db, out cs)) return cs;
            try { Admin("create database \"" + db.Replace("\"", "") + "\" template template0 encoding 'UTF8'"); }
            catch (PostgresException e) when (e.SqlState == "42P04") { }
            using (var c = new NpgsqlConnection(Cs(db, false)))
            {
                c.Open();
                using var check = new NpgsqlCommand("select count(*) from pg_proc where proname = 'tsql_str'", c);
                if (Convert.ToInt32(check.ExecuteScalar()) == 0)
                {
                    using var init = new NpgsqlCommand("begin;" + InitSql + "alter database \"" + db + "\" set datestyle = 'ISO, MDY'; commit;", c);
                    init.ExecuteNonQuery();
                    c.ReloadTypes();
                }
                using var tables = new NpgsqlCommand("select count(*) from pg_tables where schemaname = 'public'", c);
                if (SchemaFile != null && Convert.ToInt32(tables.ExecuteScalar()) == 0)
                {
                    using var tx = c.BeginTransaction();
                    var ex = new Executor(c);
                    foreach (var batch in Batches(File.ReadAllText(SchemaFile))) ex.Run(batch, null, new List<Result>());
                    tx.Commit();
                    Console.WriteLine("loaded " + SchemaFile + " into " + db);
                }
            }
            cs = Cs(db);
            ready[db] = cs;
            return cs;
        }
    }

    // Functions and operators that give PostgreSQL the T-SQL behaviour the site relies on.
    const string InitSql = @"
create extension if not exists citext;
create function tsql_init() returns int language sql as 'select 1';
create function getdate() returns timestamp language sql stable as 'select localtimestamp(3)';
create function len(text) returns int language sql immutable as 'select length(rtrim($1))';
create function ltrim(citext) returns citext language sql immutable as 'select ltrim($1::text)::citext';
create function rtrim(citext) returns citext language sql immutable as 'select rtrim($1::text)::citext';
create function tsql_cat(text, text) returns text language sql immutable as 'select $1 || $2';
create function tsql_cat(citext, citext) returns citext language sql immutable as 'select ($1::text || $2::text)::citext';
create operator + (leftarg = text, rightarg = text, function = tsql_cat);
create operator + (leftarg = citext, rightarg = citext, function = tsql_cat);
create operator || (leftarg = citext, rightarg = citext, function = tsql_cat);
create function tsql_eq(boolean, int) returns boolean language sql immutable as 'select $1 = ($2 <> 0)';
create function tsql_ne(boolean, int) returns boolean language sql immutable as 'select $1 <> ($2 <> 0)';
create function tsql_eq(int, boolean) returns boolean language sql immutable as 'select ($1 <> 0) = $2';
create function tsql_ne(int, boolean) returns boolean language sql immutable as 'select ($1 <> 0) <> $2';
create operator = (leftarg = boolean, rightarg = int, function = tsql_eq);
create operator <> (leftarg = boolean, rightarg = int, function = tsql_ne);
create operator = (leftarg = int, rightarg = boolean, function = tsql_eq);
create operator <> (leftarg = int, rightarg = boolean, function = tsql_ne);
update pg_cast set castcontext = 'a' where castsource = 'int4'::regtype and casttarget = 'bool'::regtype;
create function tsql_style(timestamp, int) returns citext language sql immutable as $$select (case $2
  when 101 then to_char($1,'MM/DD/YYYY') when 102 then to_char($1,'YYYY.MM.DD') when 103 then to_char($1,'DD/MM/YYYY')
  when 104 then to_char($1,'DD.MM.YYYY') when 105 then to_char($1,'DD-MM-YYYY') when 106 then to_char($1,'DD Mon YYYY')
  when 107 then to_char($1,'Mon DD, YYYY') when 108 then to_char($1,'HH24:MI:SS') when 110 then to_char($1,'MM-DD-YYYY')
  when 111 then to_char($1,'YYYY/MM/DD') when 112 then to_char($1,'YYYYMMDD') when 120 then to_char($1,'YYYY-MM-DD HH24:MI:SS')
  when 121 then to_char($1,'YYYY-MM-DD HH24:MI:SS.MS') when 23 then to_char($1,'YYYY-MM-DD')
  else to_char($1,'Mon DD YYYY FMHH12:MIAM') end)::citext$$;
create function tsql_style(text, int) returns citext language sql immutable as 'select $1::citext';
create function tsql_str(timestamp) returns citext language sql immutable as 'select tsql_style($1, 0)';
create function tsql_str(text) returns citext language sql immutable as 'select $1::citext';
create function tsql_str(float8) returns citext language sql immutable as 'select $1::text::citext';
create function tsql_str(numeric) returns citext language sql immutable as 'select $1::text::citext';
create function tsql_str(boolean) returns citext language sql immutable as $$select (case when $1 then '1' else '0' end)::citext$$;
create function tsql_todate(text, int) returns timestamp language sql immutable as $$select to_timestamp($1, case $2
  when 103 then 'DD/MM/YYYY' when 104 then 'DD.MM.YYYY' when 105 then 'DD-MM-YYYY' when 111 then 'YYYY/MM/DD'
  when 112 then 'YYYYMMDD' when 120 then 'YYYY-MM-DD HH24:MI:SS' when 23 then 'YYYY-MM-DD' else 'MM/DD/YYYY' end)::timestamp$$;
create function tsql_unit(text) returns text language sql immutable as $$select case lower($1)
  when 'yy' then 'year' when 'yyyy' then 'year' when 'qq' then 'quarter' when 'q' then 'quarter' when 'mm' then 'month' when 'm' then 'month'
  when 'dy' then 'doy' when 'y' then 'doy' when 'dayofyear' then 'doy' when 'dd' then 'day' when 'd' then 'day' when 'wk' then 'week' when 'ww' then 'week'
  when 'dw' then 'dow' when 'weekday' then 'dow' when 'hh' then 'hour' when 'mi' then 'minute' when 'n' then 'minute' when 'ss' then 'second' when 's' then 'second'
  else lower($1) end$$;
create function tsql_datepart(text, timestamp) returns int language sql immutable as
  $$select case tsql_unit($1) when 'dow' then date_part('dow', $2)::int + 1 else date_part(tsql_unit($1), $2)::int end$$;
create function tsql_datename(text, timestamp) returns citext language sql immutable as
  $$select (case tsql_unit($1) when 'month' then to_char($2,'FMMonth') when 'dow' then to_char($2,'FMDay') else tsql_datepart($1, $2)::text end)::citext$$;
create function tsql_datediff(text, timestamp, timestamp) returns int language sql immutable as $$select case tsql_unit($1)
  when 'day' then $3::date - $2::date
  when 'week' then (date_trunc('week', $3::date + 1)::date - date_trunc('week', $2::date + 1)::date) / 7
  when 'month' then (date_part('year',$3) - date_part('year',$2))::int * 12 + (date_part('month',$3) - date_part('month',$2))::int
  when 'year' then (date_part('year',$3) - date_part('year',$2))::int
  when 'hour' then (extract(epoch from date_trunc('hour',$3) - date_trunc('hour',$2)) / 3600)::int
  when 'minute' then (extract(epoch from date_trunc('minute',$3) - date_trunc('minute',$2)) / 60)::int
  else extract(epoch from date_trunc('second',$3) - date_trunc('second',$2))::int end$$;
create function tsql_dateadd(text, int, timestamp) returns timestamp language sql immutable as $$select $3 + case tsql_unit($1)
  when 'quarter' then make_interval(months => 3 * $2) when 'doy' then make_interval(days => $2) when 'dow' then make_interval(days => $2)
  else ($2 || ' ' || tsql_unit($1))::interval end$$;
";
}

class Result
{
    public string[] Names; public Type[] Types; public List<object[]> Rows;
    public long Count = -1; public ushort Cmd;
}

// Runs T-SQL batches on the PostgreSQL database of one client connection.
class Executor : IDisposable
{
    readonly string cs; NpgsqlConnection conn; readonly bool owned; bool inTx;
    volatile NpgsqlCommand current;
    Dictionary<string, string> identity; // table -> identity column
    public Executor(string db) { cs = Databases.ConnectionString(db); owned = true; }
    public Executor(NpgsqlConnection c) { conn = c; }

    public void Run(string tsql, Dictionary<string, object> prms, List<Result> results)
    {
        var toks = Translator.Bind(Translator.Tokenize(tsql), prms);
        var stmts = Translator.Parse(toks);
        if (conn == null) { conn = new NpgsqlConnection(cs); conn.Open(); }
        try { foreach (var s in stmts) Exec(s, results); }
        finally { if (owned && !inTx) { conn.Dispose(); conn = null; } }
    }

    // sp_reset_connection: a pooled connection starts afresh.
    public void Reset()
    {
        // SQL Server's sp_reset_connection also clears session state such as SET options and
        // temporary tables. Here the only thing undone is an open transaction, which is rolled
        // back; otherwise nothing changes.
        if (!inTx || conn == null) return;
        try { new NpgsqlCommand("rollback", conn).ExecuteNonQuery(); } catch { }
        inTx = false; if (owned) { conn.Dispose(); conn = null; }
    }

    public void Dispose() { Reset(); conn?.Dispose(); }

    void Exec(Stmt s, List<Result> results)
    {
        switch (s)
        {
            case Block b: foreach (var x in b.Body) Exec(x, results); return;
            case IfStmt f:
                var r = Sql("select case when " + Translator.Translate(f.Cond) + " then 1 else 0 end", f.Cond);
                var branch = Convert.ToInt32(r.Rows[0][0]) == 1 ? f.Then : f.Else;
                if (branch != null) Exec(branch, results);
                return;
        }
        var st = (Simple)s;
        switch (st.Kind)
        {
            case "": return;
            // SQL Server applies the option, switches the current database or sends the printed
            // message. Here these statements only add an empty result, so the session and its
            // database stay as they were.
            case "set": case "use": case "print": results.Add(new Result()); return;
            // PostgreSQL treats BEGIN inside an open transaction as a mere warning, so nesting is
            // not counted. The first COMMIT ends the whole transaction, whereas SQL Server's
            // COMMIT only decrements @@TRANCOUNT until it reaches zero.
            case "begin": Plain("begin"); inTx = true; results.Add(new Result()); return;
            case "commit": case "rollback": Plain(st.Kind); inTx = false; results.Add(new Result()); return;
            // SQL Server runs variables, procedure calls, loops, RETURN and MERGE. Here they raise
            // an error as soon as they are reached, after the earlier statements of the same batch
            // have already run.
            case "declare": case "exec": case "execute": case "while": case "return": case "merge":
                throw new TsqlException("The SQL Server stand-in does not support '" + st.Kind + "' statements.");
        }
        var res = Sql(Translator.Translate(st.Toks), st.Toks);
        res.Cmd = (ushort)(res.Names != null ? 0xC1 : st.Kind == "insert" ? 0xC3 : st.Kind == "delete" ? 0xC4 : st.Kind == "update" ? 0xC5 : 0);
        results.Add(res);
        if (st.Kind == "insert") FixIdentity(st.Toks);
    }

    // attention from the client: cancel the running statement
    public void Cancel() { try { current?.Cancel(); } catch { } }

    void Plain(string sql) { using var c = new NpgsqlCommand(sql, conn); c.ExecuteNonQuery(); }

    Result Sql(string sql, List<Tok> toks)
    {
        if (inTx) Plain("savepoint tsql_stmt");
        try
        {
            using var cmd = new NpgsqlCommand(sql, conn);
            current = cmd;
            using var rd = cmd.ExecuteReader();
            var res = new Result();
            if (rd.FieldCount == 0) { res.Count = rd.RecordsAffected; return res; }
            var spell = Translator.Spellings(toks);
            int n = rd.FieldCount;
            res.Names = new string[n]; res.Types = new Type[n]; res.Rows = new List<object[]>();
            for (int i = 0; i < n; i++) { res.Names[i] = Translator.ColumnName(rd.GetName(i), spell, toks); res.Types[i] = rd.GetFieldType(i); }
            while (rd.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = rd.IsDBNull(i) ? null : rd.GetValue(i);
                res.Rows.Add(row);
            }
            res.Count = res.Rows.Count;
            return res;
        }
        catch (PostgresException e)
        {
            if (inTx) Plain("rollback to savepoint tsql_stmt");
            Console.WriteLine("error: " + e.MessageText + "\n  sql: " + sql);
            // Only these PostgreSQL SQLSTATEs map to the SQL Server error numbers clients test
            // for: unique violation to 2627, NOT NULL violation to 515, missing table to 208,
            // missing column to 207, syntax error to 102, bad number text to 245 and bad date text
            // to 241. Every other failure becomes 50000, and the message text is PostgreSQL's
            // rather than SQL Server's.
            int number = e.SqlState switch { "23505" => 2627, "23502" => 515, "42P01" => 208, "42703" => 207, "42601" => 102, "22P02" => 245, "22007" => 241, "22008" => 241, _ => 50000 };
            throw new TsqlException(e.MessageText, number);
        }
        finally { current = null; }
    }

    // An explicit value in an identity column moves the sequence past it, as SQL Server does.
    void FixIdentity(List<Tok> t)
    {
        int i = t.Count > 1 && t[1].Is("into") ? 2 : 1;
        if (i + 2 < t.Count && t[i].Low == "dbo" && t[i + 1].Is(".")) i += 2;
        if (identity == null)
        {
            identity = new Dictionary<string, string>();
            using var q = new NpgsqlCommand("select c.relname, a.attname from pg_attribute a join pg_class c on c.oid = a.attrelid where a.attidentity <> '' and c.relnamespace = 'public'::regnamespace", conn);
            using var rd = q.ExecuteReader();
            while (rd.Read()) identity[rd.GetString(0)] = rd.GetString(1);
        }
        if (i >= t.Count || !identity.TryGetValue(t[i].Low, out var col)) return;
        if (!(i + 1 < t.Count && t[i + 1].Is("(") && t.Skip(i + 1).TakeWhile(x => !x.Is(")")).Any(x => x.Low == col))) return;
        string tb = t[i].Low;
        Plain($"select setval(pg_get_serial_sequence('\"{tb}\"', '{col}'), coalesce((select max(\"{col}\") from \"{tb}\"), 1))");
    }
}
