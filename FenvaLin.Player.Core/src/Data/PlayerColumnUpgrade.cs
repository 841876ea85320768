using System.Data;
using System.Data.Common;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Data;

/// <summary>
/// Column-level upgrade for an already-initialized database.
/// EnsureCreated only creates missing tables and never adds a column to an
/// existing one. For that reason, missing columns are added here and obsolete
/// columns are dropped. Column checks use PRAGMA table_info, so an ADD is
/// issued only for a column that is absent from a present table. A table that
/// does not exist yet is skipped.
/// </summary>
[PublicAPI]
public static class PlayerColumnUpgrade
{
    /// <summary>
    /// Columns added to existing tables when they are missing.
    /// </summary>
    internal static readonly (string Table, string Column, string Decl)[] Columns =
    {
        // Schedule blocks
        ("CachedScheduleBlocks", "ShuffleOnLoad", "INTEGER NOT NULL DEFAULT 0"),
        ("CachedScheduleBlocks", "RuleChangeCutsTrack", "INTEGER NOT NULL DEFAULT 0"),
        // Play log
        ("PlayLogs", "EndReason", "TEXT NULL"),
        ("PlayLogs", "EndCommandId", "TEXT NULL"),
        ("PlayLogs", "Skipped", "INTEGER NOT NULL DEFAULT 0"),
        ("PlayLogs", "PlaylistId", "TEXT NULL"),
        ("PlayLogs", "PlaylistName", "TEXT NULL"),
        // Device config
        ("DeviceConfig", "AnnouncementDuckSeconds", "INTEGER NULL"),
        ("DeviceConfig", "AnnouncementHoldSeconds", "INTEGER NULL"),
        ("DeviceConfig", "AnnouncementRestoreSeconds", "INTEGER NULL"),
        // Media offline-cache columns
        ("CachedTracks", "LocalFileUrl", "TEXT NULL"),
        ("CachedTracks", "LocalFileSizeBytes", "INTEGER NULL"),
        ("CachedAnnouncementTracks", "LocalFileUrl", "TEXT NULL"),
        ("CachedAnnouncementTracks", "LocalFileSizeBytes", "INTEGER NULL"),
    };

    /// <summary>
    /// Columns dropped by this upgrade. Idempotent: an absent column is a no-op.
    /// </summary>
    internal static readonly (string Table, string Column)[] DroppedColumns =
    {
        ("CachedScheduleBlocks", "MusicVolume"),
        ("CachedScheduleBlocks", "DuckVolume"),
    };

    /// <summary>
    /// The connection is opened only if it is closed, and only a connection opened here is closed
    /// again, so a caller's open connection stays open.
    /// </summary>
    public static void Apply(PlayerDbContext db)
    {
        var conn = db.Database.GetDbConnection();
        var opened = false;
        if (conn.State != ConnectionState.Open)
        {
            conn.Open();
            opened = true;
        }

        try
        {
            foreach (var (table, column, decl) in Columns)
            {
                var present = ColumnsOf(conn, table);
                // Skip a table that hasn't been created yet; an ALTER against
                // an absent table would throw.
                if (present.Count == 0) continue;
                if (present.Contains(column)) continue;
                // Names are quoted, but decl is spliced in as written. A NOT NULL decl must carry
                // a DEFAULT.
                Execute(conn, $"ALTER TABLE \"{table}\" ADD COLUMN \"{column}\" {decl}");
            }

            // Drops run after all adds. A missing table also yields an empty set, so its drop is
            // skipped.
            foreach (var (table, column) in DroppedColumns)
            {
                if (!ColumnsOf(conn, table).Contains(column)) continue;
                Execute(conn, $"ALTER TABLE \"{table}\" DROP COLUMN \"{column}\"");
            }
        }
        finally
        {
            if (opened) conn.Close();
        }
    }

    private static void Execute(DbConnection connection, string sql)
    {
        using var cmd = connection.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    private static HashSet<string> ColumnsOf(DbConnection connection, string table)
    {
        using var cmd = connection.CreateCommand();
        cmd.CommandText = "PRAGMA table_info(\"" + table + "\")";
        using var reader = cmd.ExecuteReader();
        // The comparison ignores case, matching SQLite's case-insensitive column names, so
        // "skipped" would count as present for "Skipped".
        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // "name" is the table_info result column that holds each column's name.
        var nameOrdinal = reader.GetOrdinal("name");
        while (reader.Read()) set.Add(reader.GetString(nameOrdinal));
        return set;
    }
}
