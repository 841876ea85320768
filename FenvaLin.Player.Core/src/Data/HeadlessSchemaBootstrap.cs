/*
 * Prepares the SQLite store asynchronously at startup, without the Avalonia variant's health probe
 * or delete-and-rebuild path. Within one DI scope it creates the model's tables, then runs each
 * raw statement in Statements, in array order, on the context's connection. It finishes with
 * PlayerColumnUpgrade.Apply on the same context. The connection opened here is still open when
 * Apply runs, so Apply neither reopens it nor closes it.
 */
using System.Data;
using JetBrains.Annotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Data;

/// <summary>
/// Headless startup schema step. It does not change <c>journal_mode</c>.
/// It runs EnsureCreated, then a fixed list of CREATE/ALTER statements, and
/// then the column-level upgrade. Any statement that fails, for example an
/// ADD COLUMN for a column that already exists, is skipped. This makes the
/// step idempotent.
/// </summary>
[PublicAPI]
public static class HeadlessSchemaBootstrap
{
    /// <summary>
    /// Callers must await the task. An exception from EnsureCreatedAsync or from opening the
    /// connection reaches the caller, because only the per-statement loop catches errors.
    /// </summary>
    public static async Task RunAsync(IServiceProvider services)
    {
        // The scope owns the resolved PlayerDbContext and is disposed when RunAsync returns.
        using var scope = services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        await db.Database.EnsureCreatedAsync();

        // The raw statements go through the context's own DbConnection, so they act on the same
        // database that EnsureCreatedAsync just prepared.
        var conn = db.Database.GetDbConnection();
        // The connection is opened only when it is not already open, and it stays open into
        // PlayerColumnUpgrade.Apply, which leaves the connection state as it found it.
        if (conn.State != ConnectionState.Open) await conn.OpenAsync();

        // Order matters here because each CREATE TABLE comes before the ALTERs on that table. On a
        // fresh file, CachedTracks is created without DownloadStatus, so the later ADD COLUMN
        // succeeds. On every later run that ADD fails as a duplicate and is passed over.
        foreach (var sql in Statements)
        {
            // Each statement has its own try, so one failure does not stop the statements after
            // it.
            try
            {
                using var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                await cmd.ExecuteNonQueryAsync();
            }
            catch
            {
                // Column already exists — safe to ignore.
            }
        }

        PlayerColumnUpgrade.Apply(db);
    }

    /// <summary>
    /// CREATE TABLE IF NOT EXISTS does nothing when the table already exists, even if its columns
    /// differ. Only the ALTER lines and Apply reshape existing tables. An entry appended at the end
    /// runs after every entry before it.
    /// </summary>
    private static readonly string[] Statements =
    {
        // DeviceConfig
        "ALTER TABLE DeviceConfig ADD COLUMN CachedWorkingHoursJson TEXT",
        // Observability cache
        @"CREATE TABLE IF NOT EXISTS CachedZones (
                Id TEXT NOT NULL PRIMARY KEY, Name TEXT NOT NULL DEFAULT '',
                Volume INTEGER NOT NULL DEFAULT 100, IsActive INTEGER NOT NULL DEFAULT 1,
                AudioOutput TEXT, UpdatedAt TEXT NOT NULL DEFAULT '2026-01-01')",
        @"CREATE TABLE IF NOT EXISTS CachedScheduleBlocks (
                Id TEXT NOT NULL PRIMARY KEY, ZoneId TEXT NOT NULL, PlaylistId TEXT NOT NULL,
                PlaylistName TEXT, Label TEXT, StartTime TEXT NOT NULL DEFAULT '00:00',
                EndTime TEXT NOT NULL DEFAULT '00:00', DaysActive INTEGER NOT NULL DEFAULT 127,
                DateFrom TEXT, DateUntil TEXT, IsActive INTEGER NOT NULL DEFAULT 1,
                ShuffleOnEnd INTEGER NOT NULL DEFAULT 0, HasPriority INTEGER NOT NULL DEFAULT 0,
                UpdatedAt TEXT NOT NULL DEFAULT '2026-01-01')",
        @"CREATE TABLE IF NOT EXISTS CachedAnnouncements (
                Id TEXT NOT NULL PRIMARY KEY, Name TEXT NOT NULL DEFAULT '',
                StartDate TEXT, EndDate TEXT, StartTime TEXT, EndTime TEXT,
                DaysActive INTEGER NOT NULL DEFAULT 127, MusicVolume INTEGER NOT NULL DEFAULT 100,
                AnnounceVolume INTEGER NOT NULL DEFAULT 100, IntervalMinutes INTEGER,
                IsActive INTEGER NOT NULL DEFAULT 1, TargetZoneIds TEXT,
                TrackCount INTEGER NOT NULL DEFAULT 0, UpdatedAt TEXT NOT NULL DEFAULT '2026-01-01')",
        @"CREATE TABLE IF NOT EXISTS CachedTracks (
                Id TEXT NOT NULL PRIMARY KEY, Title TEXT NOT NULL DEFAULT '',
                Artist TEXT NOT NULL DEFAULT '', Album TEXT, PrimaryGenre TEXT,
                DurationSeconds INTEGER NOT NULL DEFAULT 0, CoverUrl TEXT, FileUrl TEXT,
                LocalPath TEXT, Vendor TEXT NOT NULL DEFAULT '', RequiresLicense INTEGER NOT NULL DEFAULT 0,
                Bpm INTEGER, CamelotKey TEXT, Vocal TEXT, FileSizeBytes INTEGER,
                UpdatedAt TEXT NOT NULL DEFAULT '2026-01-01')",
        @"CREATE TABLE IF NOT EXISTS CachedPlaylistTracks (
                PlaylistId TEXT NOT NULL, TrackId TEXT NOT NULL, SortOrder INTEGER NOT NULL DEFAULT 0,
                PRIMARY KEY (PlaylistId, TrackId))",
        @"CREATE TABLE IF NOT EXISTS CachedAnnouncementTracks (
                AnnouncementId TEXT NOT NULL, SortOrder INTEGER NOT NULL DEFAULT 0,
                FileUrl TEXT, LocalPath TEXT, FileName TEXT, MimeType TEXT,
                FileSizeBytes INTEGER, DurationSeconds INTEGER NOT NULL DEFAULT 0,
                PRIMARY KEY (AnnouncementId, SortOrder))",
        // Play log
        @"CREATE TABLE IF NOT EXISTS PlayLogs (
                Id TEXT NOT NULL PRIMARY KEY, ZoneId TEXT NOT NULL,
                TrackId TEXT, AnnouncementId TEXT, TrackTitle TEXT, ArtistName TEXT,
                Source TEXT NOT NULL DEFAULT 'schedule', DurationSeconds INTEGER NOT NULL DEFAULT 0,
                PlayedSeconds INTEGER NOT NULL DEFAULT 0, PlayedAt TEXT NOT NULL,
                PlaylistId TEXT, PlaylistName TEXT,
                Uploaded INTEGER NOT NULL DEFAULT 0)",
        "CREATE INDEX IF NOT EXISTS IX_PlayLogs_Uploaded ON PlayLogs (Uploaded)",
        "CREATE INDEX IF NOT EXISTS IX_PlayLogs_PlayedAt ON PlayLogs (PlayedAt)",
        "ALTER TABLE CachedTracks ADD COLUMN DownloadStatus INTEGER NOT NULL DEFAULT 0",
        "ALTER TABLE CachedTracks ADD COLUMN DownloadError TEXT",
        "ALTER TABLE CachedAnnouncementTracks ADD COLUMN DownloadStatus INTEGER NOT NULL DEFAULT 0",
        "ALTER TABLE CachedAnnouncementTracks ADD COLUMN DownloadError TEXT",
        "ALTER TABLE CachedTracks ADD COLUMN RetryCount INTEGER NOT NULL DEFAULT 0",
        "ALTER TABLE CachedAnnouncementTracks ADD COLUMN RetryCount INTEGER NOT NULL DEFAULT 0",
        "ALTER TABLE CachedZones ADD COLUMN AudioDevice TEXT",
        "ALTER TABLE CachedZones ADD COLUMN AgcPreset TEXT",
        // Playback position / shuffled order
        @"CREATE TABLE IF NOT EXISTS PlaybackPositions (ZoneId TEXT NOT NULL, PlaylistId TEXT NOT NULL, LastTrackId TEXT NOT NULL, UpdatedAt TEXT NOT NULL, PRIMARY KEY (ZoneId, PlaylistId))",
        @"CREATE TABLE IF NOT EXISTS ShuffledTrackOrders (ZoneId TEXT NOT NULL, PlaylistId TEXT NOT NULL, TrackId TEXT NOT NULL, SortOrder INTEGER NOT NULL, PRIMARY KEY (ZoneId, PlaylistId, TrackId))",
        "ALTER TABLE CachedZones ADD COLUMN FadeDuration INTEGER NOT NULL DEFAULT 3",
    };
}
