using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Service for syncing data from the API to local SQLite cache.
/// </summary>
public interface ISyncService
{
    /// <summary>Current sync state (working hours, schedules, announcements).</summary>
    SyncState State { get; }

    /// <summary>Load cached data from SQLite into memory (for startup when offline).</summary>
    Task LoadCachedAsync(CancellationToken ct = default);

    /// <summary>Sync all zones and their full data (status, schedule, announcements, WorkingHours) from API.</summary>
    Task<bool> SyncAllAsync(CancellationToken ct = default);

    /// <summary>Sync schedule for a specific zone.</summary>
    Task SyncScheduleAsync(Guid zoneId, CancellationToken ct = default);

    /// <summary>Sync announcements for a specific zone.</summary>
    Task SyncAnnouncementsAsync(Guid zoneId, CancellationToken ct = default);

    /// <summary>Sync WorkingHours from API.</summary>
    Task SyncHoursAsync(CancellationToken ct = default);

    /// <summary>Sync prayer times from the server.</summary>
    Task SyncPrayerTimesAsync(CancellationToken ct = default);

    /// <summary>Persist a zone-list snapshot already fetched and filtered by the caller.</summary>
    Task PersistZonesAsync(List<CachedZone> zones, CancellationToken ct = default);

    /// <summary>Reset sync tracking (used after sending state updates to reset server's MinutesSinceSync).</summary>
    Task ResetTrackingAsync(CancellationToken ct = default);

    /// <summary>Raised when any sync completes with new data.</summary>
    event Action<string>? OnSyncDataChanged;

    /// <summary>Sync zone active status from /status/summary endpoint.</summary>
    Task<bool> SyncStatusAsync(CancellationToken ct = default) => Task.FromResult(false);

    /// <summary>True when the most recent sync actually reached the server. The
    /// round runs as a set of independent endpoint fetches, so the call returning
    /// (bool) no longer means "the server is up" — this is the reachability signal.</summary>
    bool LastSyncReachedServer => true;
}
