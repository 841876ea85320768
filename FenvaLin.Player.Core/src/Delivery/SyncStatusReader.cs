namespace FenvaLin.Player.Core.Delivery;

/// <summary>What refreshing a sync source fetches.</summary>
public enum DeliveryRefreshKind
{
    /// <summary>Music files.</summary>
    Music,

    /// <summary>A zone's schedule, which names the playlists it plays.</summary>
    Playlists,

    /// <summary>Announcements.</summary>
    Announcements,

    /// <summary>Location settings: hours, prayer times, time zone and the zone list.</summary>
    Settings
}

/// <summary>
/// One sync source as the downloads screen lists it: a kind the device keeps revisions of, when it
/// last applied one, and whether the cloud holds a newer one it has yet to apply.
/// </summary>
public sealed record SyncSourceStatus(
    string Id,
    DeliveryRefreshKind Kind,
    string? Name,
    bool IsCustomProcess,
    DateTimeOffset? LastSyncedAt,
    DateTimeOffset? NextSyncedAt,
    bool SyncOnStartup,
    bool Running);

/// <summary>
/// Reads the per-kind sync state from the revision ledger and the revisions the cloud last listed.
/// Safe to hold as a singleton: every read goes through the store's own scope.
/// </summary>
public sealed class SyncStatusReader
{
    private readonly DeliveryStore _store;
    private readonly DeliveryTracker _tracker;

    public SyncStatusReader(DeliveryStore store, DeliveryTracker tracker)
    {
        _store = store;
        _tracker = tracker;
    }

    /// <summary>
    /// One row per kind the device has applied or the cloud has listed, in a fixed kind order.
    /// Empty before the device has registered.
    /// </summary>
    public async Task<IReadOnlyList<SyncSourceStatus>> ReadAsync(CancellationToken ct = default)
    {
        if (await _store.CurrentPlayerAsync(ct) is not { } playerId)
        {
            return [];
        }

        var applied = await _store.AppliedAsync(playerId, ct);
        var behind = (await _tracker.BehindAsync(ct)).Select(r => r.Kind).ToHashSet();
        var requested = _tracker.Requested.Revisions.Select(r => r.Kind);

        return applied.Select(a => a.Kind)
            .Concat(requested)
            .Select(SyncKinds.Canonical)
            .OfType<string>()
            .Distinct()
            .OrderBy(kind => Array.IndexOf(SyncKinds.All, kind))
            .Select(kind =>
            {
                // Version 0 is "could not read the file", so it is not a sync.
                var last = applied.Where(a => a.Kind == kind && a.Revision > 0)
                    .Select(a => (DateTime?)a.UpdatedAt)
                    .Max();
                return new SyncSourceStatus(
                    Id: kind,
                    Kind: RefreshKindOf(kind),
                    Name: null,
                    IsCustomProcess: false,
                    LastSyncedAt: last is { } at ? new DateTimeOffset(DateTime.SpecifyKind(at, DateTimeKind.Utc)) : null,
                    // Kinds are pulled on a signal or a catch-up, never on a timetable.
                    NextSyncedAt: null,
                    // The start-up sync reads every kind.
                    SyncOnStartup: true,
                    // A newer revision listed by the cloud is what the catch-up is pulling.
                    Running: behind.Contains(kind));
            })
            .ToList();
    }

    private static DeliveryRefreshKind RefreshKindOf(string kind) => kind switch
    {
        SyncKinds.Schedule => DeliveryRefreshKind.Playlists,
        SyncKinds.Announcement => DeliveryRefreshKind.Announcements,
        _ => DeliveryRefreshKind.Settings
    };
}
