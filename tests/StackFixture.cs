/*
 * Shared test fixture that starts the whole site once, with its database, for every test class in
 * the "stack" collection, and stops it at the end. It copies the site into a fresh temporary
 * directory, points the copied config at the ports and database name it passes to start.sh, and
 * loads the seed SQL files. It then waits for the first page to answer. Exec runs T-SQL through
 * the SqlServer translator, while Query reads PostgreSQL directly.
 */
using System.Data;
using System.Diagnostics;
using Npgsql;
using Xunit;

// Starts the whole stack (start.sh) on its own ports with a fresh database holding tests/data/*.sql, and stops it.
public class StackFixture : IDisposable
{
    const string Pg = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
    const string Db = "college_test";
    public string Root { get; }
    public string StateDir { get; }
    public string BaseUrl => "http://127.0.0.1:18080/";

    public StackFixture()
    {
        Root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(Root, "start.sh"))) Root = Path.GetDirectoryName(Root);
        StateDir = Directory.CreateTempSubdirectory("college-test-").FullName;
        var site = Path.Combine(StateDir, "site");
        // The site is copied so the config rewrite below never touches src.
        Run("cp", $"-r {Path.Combine(Root, "src")} {site}");
        var config = Path.Combine(site, "Web.config");
        // These replacements match the SQL_PORT, SMS_PORT and DB_NAME values passed to start.sh
        // below.
        File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1,1433", "127.0.0.1,11433")
            .Replace("Initial Catalog=college;", $"Initial Catalog={Db};").Replace(":8025/", ":18025/"));
        Run(Path.Combine(Root, "start.sh"), "", new()
        {
            ["SITE_PORT"] = "18080", ["SQL_PORT"] = "11433", ["SMS_PORT"] = "18025", ["DB_NAME"] = Db,
            ["STATE_DIR"] = StateDir, ["SITE_DIR"] = site, ["NO_BUILD"] = "1", ["RECREATE"] = "1",
        });
        // Files are applied in name order, so a later file can rely on rows from an earlier one.
        foreach (var file in Directory.GetFiles(Path.Combine(Root, "tests", "data"), "*.sql").Order())
            ExecFile(file);
        using var http = new HttpClient { Timeout = TimeSpan.FromMinutes(3) };
        // Blocks until the site serves its first page, allowing up to three minutes. A failure
        // here fails the fixture.
        http.GetStringAsync(BaseUrl + "Default.aspx").GetAwaiter().GetResult();
    }

    // Runs T-SQL through the SQL Server stand-in's translator.
    public void Exec(string tsql)
    {
        // A unique file name keeps concurrent or repeated calls from overwriting each other's
        // scripts.
        var file = Path.Combine(StateDir, $"exec-{Guid.NewGuid():N}.sql");
        File.WriteAllText(file, tsql);
        ExecFile(file);
    }

    void ExecFile(string file) =>
        Run("dotnet", $"{Path.Combine(Root, "stubs/SqlServer/bin/SqlServer.dll")} --pg \"{Pg}\" --exec {Db} {file}");

    // Reads PostgreSQL directly (lower-case names).
    public DataTable Query(string sql)
    {
        // Every call opens its own connection and loads the whole result into memory.
        using var con = new NpgsqlConnection(Pg + ";Database=" + Db);
        con.Open();
        var table = new DataTable();
        using var reader = new NpgsqlCommand(sql, con).ExecuteReader();
        table.Load(reader);
        return table;
    }

    static void Run(string file, string args, Dictionary<string, string> env = null)
    {
        var info = new ProcessStartInfo(file, args) { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var pair in env ?? new()) info.Environment[pair.Key] = pair.Value;
        using var process = Process.Start(info);
        // Standard output is read asynchronously while standard error is read to the end. Draining
        // both pipes keeps a chatty child process from blocking on a full buffer.
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        // A non-zero exit throws with both outputs, which stops the fixture at the step that
        // failed.
        if (process.ExitCode != 0) throw new Exception($"{file} {args} failed: {output.Result}{error}");
    }

    public void Dispose() => Run(Path.Combine(Root, "start.sh"), "stop", new() { ["STATE_DIR"] = StateDir });
}

/// <summary>
/// xUnit builds a single StackFixture for the "stack" collection and shares it across all of its
/// classes. Tests in one collection do not run in parallel.
/// </summary>
[CollectionDefinition("stack")]
public class StackCollection : ICollectionFixture<StackFixture> { }
