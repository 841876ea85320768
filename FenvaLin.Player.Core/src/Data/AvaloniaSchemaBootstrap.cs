using System.Data;
using System.Data.Common;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Data;

/// <summary>
/// One-shot startup schema step for the Avalonia host. It creates the schema,
/// rebuilds the store when the file is unusable, and then applies the
/// column-level upgrade.
/// </summary>
[PublicAPI]
public static class AvaloniaSchemaBootstrap
{
    /// <summary>
    /// Trace point emitted once EnsureCreated has returned.
    /// </summary>
    [PublicAPI]
    public const string EnsureCreatedEnd = "EnsureCreated.end";

    /// <summary>
    /// Trace point emitted when the existing file is unusable and the store is
    /// deleted and rebuilt.
    /// </summary>
    [PublicAPI]
    public const string SchemaRecreate = "Schema.recreate";

    /// <summary>
    /// Synchronous schema preparation for the GUI host.
    /// </summary>
    [PublicAPI]
    public static void Run(IServiceProvider services, Action<string>? trace = null)
    {
        using var scope = services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

        // On a fresh file this creates every table. On an existing file it creates nothing, so the
        // probe below decides whether that file's schema can be used.
        db.Database.EnsureCreated();
        trace?.Invoke(EnsureCreatedEnd);

        if (!SchemaIsHealthy(db))
        {
            trace?.Invoke(SchemaRecreate);
            // A rebuild discards every cached row and the play log before the full model is
            // created again.
            db.Database.EnsureDeleted();
            db.Database.EnsureCreated();
        }

        // This runs on both paths because EnsureCreated never adds a column to a table that
        // already existed.
        PlayerColumnUpgrade.Apply(db);
    }

    /// <summary>
    /// An open connection is not proof of health, so probe the catalogue for
    /// the DeviceConfig table.
    /// </summary>
    private static bool SchemaIsHealthy(PlayerDbContext db)
    {
        var conn = db.Database.GetDbConnection();
        try
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table' AND name='DeviceConfig' LIMIT 1";
            return cmd.ExecuteScalar() is not null;
        }
        catch (DbException ex) when ((ex.ErrorCode & 0xFF) is 5 or 6)
        {
            // A busy (5) or locked (6) file is not a broken schema, so the error reaches the caller.
            throw;
        }
        catch
        {
            // Any other failure, including one while opening the file, counts as unhealthy and leads to
            // a rebuild.
            return false;
        }
        finally
        {
            // A failing Close is swallowed so it cannot replace the result already chosen.
            try { conn.Close(); } catch { }
        }
    }
}
