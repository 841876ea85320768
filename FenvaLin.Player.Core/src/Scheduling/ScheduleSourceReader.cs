using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// What one schedule pass reads from the cache: the device config, zones, blocks, announcements
/// and the day's prayer times. One scope and one database context serve the whole pass and are
/// released on dispose. Every read is untracked.
/// </summary>
public sealed class ScheduleSourceReader : IDisposable
{
    private readonly IServiceScope _scope;
    private readonly PlayerDbContext _db;

    private ScheduleSourceReader(IServiceScope scope)
    {
        _scope = scope;
        _db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
    }

    public static ScheduleSourceReader Open(IServiceScopeFactory scopeFactory) => new(scopeFactory.CreateScope());

    public Task<DeviceConfig?> ConfigAsync(CancellationToken ct = default) => _db.GetConfigAsync(ct);

    /// <summary>Every cached zone, active or not: an inactive zone is reconciled to silence.</summary>
    public Task<List<CachedZone>> ZonesAsync(CancellationToken ct = default) =>
        _db.CachedZones.AsNoTracking().ToListAsync(ct);

    public Task<List<Guid>> ActiveZoneIdsAsync(CancellationToken ct = default) =>
        _db.CachedZones.AsNoTracking().Where(z => z.IsActive).Select(z => z.Id).ToListAsync(ct);

    public Task<List<CachedScheduleBlock>> ActiveBlocksAsync(CancellationToken ct = default) =>
        _db.CachedScheduleBlocks.AsNoTracking().Where(b => b.IsActive).ToListAsync(ct);

    public Task<List<CachedAnnouncement>> ActiveAnnouncementsAsync(CancellationToken ct = default) =>
        _db.CachedAnnouncements.AsNoTracking().Where(a => a.IsActive).ToListAsync(ct);

    /// <summary>
    /// The prayer times cached for the date of <paramref name="now"/> (location time); the newest
    /// row when a day was stored more than once, null when the day has none.
    /// </summary>
    public Task<CachedPrayerTime?> PrayerForTodayAsync(DateTime now, CancellationToken ct = default)
    {
        var today = DateOnly.FromDateTime(now);
        return _db.CachedPrayerTimes.AsNoTracking()
            .Where(p => p.Date == today)
            .OrderByDescending(p => p.Id)
            .FirstOrDefaultAsync(ct);
    }

    public void Dispose() => _scope.Dispose();
}
