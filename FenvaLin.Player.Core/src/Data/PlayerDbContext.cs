/*
 * Entity Framework Core context that stores the player's cached zones, schedules, announcements,
 * tracks, prayer times, playback state, play logs, inbox messages, delivery reports and applied
 * revisions. It is built either from supplied options or from a file path, and in the path case
 * OnConfiguring adds the SQLite connection. Both SaveChanges overloads clear the change tracker
 * when a save throws. GetConfigAsync and PlaylistNameAsync are small read helpers, and
 * OnModelCreating names the tables and declares the keys, including the composite ones.
 */
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.EntityFrameworkCore;

namespace FenvaLin.Player.Core.Data;

public class PlayerDbContext : DbContext
{
    /// <summary>
    /// Empty when built from options, which then have to carry the provider; OnConfiguring adds
    /// SQLite only when this is non-empty.
    /// </summary>
    private readonly string _dbPath;

    /// <summary>
    /// Leaves the path empty so OnConfiguring adds nothing and the supplied options decide the
    /// provider.
    /// </summary>
    public PlayerDbContext(DbContextOptions<PlayerDbContext> options) : base(options)
    {
        _dbPath = string.Empty;
    }

    /// <summary>
    /// Binds the context to the given SQLite file; a null or empty path leaves it with no provider
    /// at all.
    /// </summary>
    public PlayerDbContext(string dbPath)
    {
        _dbPath = dbPath;
    }

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        // Skipped when options already name a provider or no path is set; a path of "player.db"
        // gives the connection string "Data Source=player.db".
        if (!options.IsConfigured && !string.IsNullOrEmpty(_dbPath))
        {
            options.UseSqlite($"Data Source={_dbPath}");
        }
    }

    /// <summary>
    /// Each property calls Set&lt;T&gt;() on every read instead of holding a field.
    /// </summary>
    public DbSet<DeviceConfig> DeviceConfig => Set<DeviceConfig>();
    public DbSet<CachedZone> CachedZones => Set<CachedZone>();
    public DbSet<CachedScheduleBlock> CachedScheduleBlocks => Set<CachedScheduleBlock>();
    public DbSet<CachedAnnouncement> CachedAnnouncements => Set<CachedAnnouncement>();
    public DbSet<CachedTrack> CachedTracks => Set<CachedTrack>();
    public DbSet<CachedPlaylistTrack> CachedPlaylistTracks => Set<CachedPlaylistTrack>();
    public DbSet<CachedAnnouncementTrack> CachedAnnouncementTracks => Set<CachedAnnouncementTrack>();
    public DbSet<CachedPrayerTime> CachedPrayerTimes => Set<CachedPrayerTime>();
    public DbSet<PlayLog> PlayLogs => Set<PlayLog>();
    public DbSet<PlaybackPosition> PlaybackPositions => Set<PlaybackPosition>();
    public DbSet<ShuffledTrackOrder> ShuffledTrackOrders => Set<ShuffledTrackOrder>();
    public DbSet<InboxMessage> InboxMessages => Set<InboxMessage>();
    public DbSet<DeliveryReport> DeliveryReports => Set<DeliveryReport>();
    public DbSet<AppliedRevision> AppliedRevisions => Set<AppliedRevision>();

    // A failed save is rolled back by the database, but the attempted changes would
    // otherwise stay pending in the tracker and ride along with every later save.
    // Clearing the tracker leaves exactly the rolled-back state; the failure itself
    // still propagates to the caller.
    public override int SaveChanges(bool acceptAllChangesOnSuccess)
    {
        // The parameterless SaveChanges() calls this overload with true, so plain saves get the
        // clearing below too.
        try
        {
            return base.SaveChanges(acceptAllChangesOnSuccess);
        }
        catch
        {
            // Clear detaches every tracked entity, not only the failed ones, so instances from
            // earlier tracked reads, such as GetConfigAsync(track: true), are no longer tracked
            // afterwards.
            ChangeTracker.Clear();
            throw;
        }
    }

    public override async Task<int> SaveChangesAsync(bool acceptAllChangesOnSuccess, CancellationToken cancellationToken = default)
    {
        try
        {
            return await base.SaveChangesAsync(acceptAllChangesOnSuccess, cancellationToken);
        }
        catch
        {
            // The catch takes every exception, so a cancelled save also clears the tracker.
            ChangeTracker.Clear();
            throw;
        }
    }

    /// <summary>
    /// Reads the device config row. `track: false` returns a detached copy;
    /// `track: true` returns the tracked entity, reloaded from the database so
    /// holders of that instance observe the current values.
    /// </summary>
    public async Task<DeviceConfig?> GetConfigAsync(
        CancellationToken ct = default,
        bool track = false)
    {
        // Ordering by Id makes "first" deterministic when several rows exist: the smallest Id
        // wins.
        var query = DeviceConfig.OrderBy(c => c.Id);
        // Untracked read: edits to the returned object are not saved unless it is attached again.
        if (!track)
            return await query.AsNoTracking().FirstOrDefaultAsync(ct);

        // With track true, changes made on the returned instance are written by the next
        // SaveChanges.
        var cfg = await query.FirstOrDefaultAsync(ct);
        // Tracked query returns the cached instance unchanged — re-read the row into it.
        if (cfg is not null)
            await Entry(cfg).ReloadAsync(ct);
        // Null when the table has no rows, in both modes.
        return cfg;
    }

    /// <summary>
    /// Display name of the playlist as carried by the first cached schedule block that
    /// references it; null when no block carries a name for it.
    /// </summary>
    public Task<string?> PlaylistNameAsync(Guid playlistId, CancellationToken ct = default) =>
        CachedScheduleBlocks
            .AsNoTracking()
            .Where(b => b.PlaylistId == playlistId && b.PlaylistName != null)
            .Select(b => b.PlaylistName)
            .FirstOrDefaultAsync(ct);

    /// <summary>
    /// CachedPrayerTime is not configured here, so its table name and Id key come from EF
    /// conventions; the composite keys below have to be declared, since convention cannot infer
    /// them.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<DeviceConfig>(e =>
        {
            e.ToTable("DeviceConfig");
            // The key is a string, so callers set the Id value themselves.
            e.HasKey(x => x.Id);
        });

        modelBuilder.Entity<CachedZone>(e =>
        {
            e.ToTable("CachedZones");
            e.HasKey(x => x.Id);
        });

        modelBuilder.Entity<CachedScheduleBlock>(e =>
        {
            e.ToTable("CachedScheduleBlocks");
            e.HasKey(x => x.Id);
        });

        modelBuilder.Entity<CachedAnnouncement>(e =>
        {
            e.ToTable("CachedAnnouncements");
            e.HasKey(x => x.Id);
        });

        modelBuilder.Entity<CachedTrack>(e =>
        {
            e.ToTable("CachedTracks");
            e.HasKey(x => x.Id);
        });

        modelBuilder.Entity<CachedPlaylistTrack>(e =>
        {
            e.ToTable("CachedPlaylistTracks");
            // SortOrder is not part of the key, so one track can be listed only once in a
            // playlist.
            e.HasKey(x => new { x.PlaylistId, x.TrackId });
            // Track joins to CachedTracks on TrackId, and CachedTrack declares no collection back;
            // the non-nullable TrackId makes the relationship required.
            e.HasOne(x => x.Track).WithMany().HasForeignKey(x => x.TrackId);
        });

        modelBuilder.Entity<CachedAnnouncementTrack>(e =>
        {
            e.ToTable("CachedAnnouncementTracks");
            // The key is the position, not the file, so rows of one announcement need distinct
            // SortOrder values while the same file may repeat.
            e.HasKey(x => new { x.AnnouncementId, x.SortOrder });
        });

        modelBuilder.Entity<PlaybackPosition>(e =>
        {
            e.ToTable("PlaybackPositions");
            // One resume point per zone and playlist pair, so switching playlists in a zone keeps
            // a separate row for each.
            e.HasKey(x => new { x.ZoneId, x.PlaylistId });
        });

        modelBuilder.Entity<ShuffledTrackOrder>(e =>
        {
            e.ToTable("ShuffledTrackOrders");
            // A track gets only one shuffled position per zone and playlist.
            e.HasKey(x => new { x.ZoneId, x.PlaylistId, x.TrackId });
        });

        modelBuilder.Entity<PlayLog>(e =>
        {
            e.ToTable("PlayLogs");
            e.HasKey(x => x.Id);
            // Both indexes are non-unique and serve lookups by upload state and play time.
            e.HasIndex(x => x.Uploaded);
            e.HasIndex(x => x.PlayedAt);
        });

        modelBuilder.Entity<InboxMessage>(e =>
        {
            e.ToTable("InboxMessages");
            e.HasKey(x => x.Id);
            // A second insert of the same CommandId fails on save, after which the SaveChanges
            // override clears the tracker.
            e.HasIndex(x => x.CommandId).IsUnique();
            e.HasIndex(x => x.ProcessedAt);
        });

        modelBuilder.Entity<DeliveryReport>(e =>
        {
            e.ToTable("DeliveryReports");
            // A single long key is treated by EF as database-generated by default.
            e.HasKey(x => x.Id);
        });

        modelBuilder.Entity<AppliedRevision>(e =>
        {
            e.ToTable("AppliedRevisions");
            // Each player, kind and scope combination holds one row, so recording a newer revision
            // updates that row instead of inserting another.
            e.HasKey(x => new { x.PlayerId, x.Kind, x.ScopeId });
        });
    }
}
