/*
 * Gives each test a fresh engine host, its own temporary data folder exported as GAME_DATA_PATH,
 * silenced log output, and helpers for the PostgreSQL databases the game uses. xUnit creates a new
 * instance for each test, so the constructor and Dispose bracket every test. Parallel runs are off
 * because the host, the environment variable, the time scale and the current directory are shared
 * by the whole process.
 */
using System;
using System.IO;
using Npgsql;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, a data folder of the test's own, and the real database.</summary>
public abstract class World : IDisposable
{
    /// <summary>
    /// Accounts are JSON rows in account1 of SampleDB; each user's table lives in CourseDB.
    /// </summary>
    protected const string SampleDB = "Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=sampleDB";
    protected const string CourseDB = "Server=localhost;Port=5433;Username=postgres;Password=YOUR_DB_PASSWORD;Database=CourseDB";
    /// <summary>
    /// A new folder for each instance, so tests never share files.
    /// </summary>
    protected readonly string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected World()
    {
        Directory.CreateDirectory(data);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
        Debug.output = TextWriter.Null;
        Host.Reset();
        Scenes.Register();
    }

    public virtual void Dispose()
    {
        Host.Reset();
        // The time scale is static and some tests set it to 0, so it is restored here.
        Time.timeScale = 1f;
        Directory.Delete(data, true);
    }

    /// <summary>A user name of the test's own; its table is named by the name in lower case.</summary>
    protected static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>
    /// Opens a connection per call and binds each name and value as a parameter. Returns the first
    /// column of the first row, or null when there is none.
    /// </summary>
    protected static object Sql(string conn, string sql, params (string, object)[] values)
    {
        using var c = new NpgsqlConnection(conn);
        c.Open();
        using var cmd = new NpgsqlCommand(sql, c);
        foreach (var (k, v) in values) cmd.Parameters.AddWithValue(k, v);
        return cmd.ExecuteScalar();
    }

    protected static void AddAccount(string name, string password, int completed = 0) =>
        Sql(SampleDB, "INSERT INTO account1 (username) VALUES (CAST(@j AS json))",
            ("j", JsonUtility.ToJson(new User(name, password) { numberOfCompleted = completed })));

    protected static void RemoveUser(string name)
    {
        Sql(SampleDB, "DELETE FROM account1 WHERE username ->> 'userName' = @n", ("n", name));
        // Unquoted, the name is folded to lower case by PostgreSQL, which matches how the table is
        // named.
        Sql(CourseDB, "DROP TABLE IF EXISTS " + name);
    }

    /// <summary>
    /// count(*) comes back as a 64-bit integer, hence the cast to long.
    /// </summary>
    protected static long Accounts(string name) =>
        (long)Sql(SampleDB, "SELECT count(*) FROM account1 WHERE username ->> 'userName' = @n", ("n", name));

    /// <summary>Writes the encrypted current-user file as signing in writes it: the account's own row.</summary>
    protected void SignedIn(string name) =>
        File.WriteAllText(Path.Combine(data, "currentUser.zxc"), Crypt.Encrypt(
            (string)Sql(SampleDB, "SELECT username::text FROM account1 WHERE username ->> 'userName' = @n", ("n", name)), "YOUR_ENCRYPTION_KEY"));

    /// <summary>
    /// Holds the key for the given frames, then releases it and runs two more frames so the release
    /// is seen before the next check.
    /// </summary>
    protected static void Press(KeyCode key, int frames = 2)
    {
        Input.SetKey(key, true);
        Host.Frames(frames);
        Input.SetKey(key, false);
        Host.Frames(2);
    }
}
