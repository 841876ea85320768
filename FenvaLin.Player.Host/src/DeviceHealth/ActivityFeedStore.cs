using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.Shell;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Host.DeviceHealth;

/// <summary>
/// Process-wide hot activity stream for the System tab's activity feed:
/// keeps the most recent 500 play rows merged with the
/// <see cref="DeviceEventLog"/> (count-bounded, not time-bounded).
/// Music and announcement rows come from <see cref="PlayLogRecorder.Recorded"/>
/// and are seeded at startup from the newest persisted <see cref="PlayLog"/> rows;
/// problem start/end and other device events come from the
/// <see cref="DeviceEventLog"/>. Open problem rows are surfaced via
/// <see cref="ActivityFeedEvent.IsOpen"/> and are always kept in the snapshot.
///
/// The seek surface is exactly: <see cref="FeedReloaded"/> ⇒
/// <see cref="Snapshot"/> (wholesale swap), plus newest-row
/// <see cref="EventAdded"/> insertion.
/// </summary>
public sealed class ActivityFeedStore : IDisposable
{
    private const int MaxEvents = 500;

    /// <summary>Max rows loaded from PlayLog tail when seeding the feed at startup.</summary>
    public const int HydrateLimit = 100;

    private readonly RecentPlayReader _recentPlays;
    private readonly ISyncService _sync;
    private readonly PlayLogRecorder _playLog;
    private readonly PlayerEventBus _bus;
    private readonly DeviceEventLog _events;
    private readonly DeviceEventRecorder? _recorder;
    private readonly ILogger<ActivityFeedStore> _logger;
    /// <summary>
    /// Set to 1 by Start and back to 0 by Dispose, each through Interlocked, so each runs only on
    /// its own transition.
    /// </summary>
    private int _started;

    /// <summary>
    /// Raised with a single new row that belongs at the top of the feed (e.g. a new
    /// music entry when the track started). Subscribers marshal to the UI thread.
    /// </summary>
    public event Action<ActivityFeedEvent>? EventAdded;

    /// <summary>
    /// Raised on any list-shaping change. Subscribers marshal to the UI thread and fetch
    /// <see cref="Snapshot"/>.
    /// </summary>
    public event Action? FeedReloaded;

    /// <summary>Guards <see cref="_plays"/> and <see cref="_playLogIds"/>.</summary>
    private readonly object _gate = new();

    private readonly List<ActivityFeedEvent> _plays = [];
    private readonly HashSet<Guid> _playLogIds = [];

    public ActivityFeedStore(
        RecentPlayReader recentPlays,
        ISyncService sync,
        PlayLogRecorder playLog,
        PlayerEventBus bus,
        DeviceEventLog events,
        ILogger<ActivityFeedStore> logger,
        DeviceEventRecorder? recorder = null)
    {
        _recentPlays = recentPlays;
        _sync = sync;
        _playLog = playLog;
        _bus = bus;
        _events = events;
        _recorder = recorder;
        _logger = logger;
    }

    /// <summary>
    /// Idempotent: subscribes to the play-log and device-event streams, starts the
    /// recorder, then seeds the feed from persisted <see cref="PlayLog"/> rows
    /// (newest 100) on the thread pool. <see cref="FeedReloaded"/> fires
    /// when those rows are merged.
    /// </summary>
    public void Start()
    {
        if (Interlocked.Exchange(ref _started, 1) == 1)
            return;

        // Subscribed before hydration starts, so plays recorded during the database read are kept;
        // hydration skips them by id.
        _playLog.Recorded += OnPlayRecorded;
        _events.Changed += OnEventsChanged;
        _recorder?.Start();
        _ = Task.Run(HydrateFromPlayLogsAsync);
    }

    /// <summary>Newest-first snapshot of the current buffer (up to 500 events plus
    /// every open problem beyond them); the UI marshals to the main thread before
    /// building rows.</summary>
    public IReadOnlyList<ActivityFeedEvent> Snapshot()
    {
        IReadOnlyList<DeviceEvent> events = _events.Snapshot();
        ActivityFeedEvent[] plays;
        lock (_gate)
            plays = [.. _plays];

        // Rows past index 499 survive only as open problems. Example: 480 plays and 40 device
        // events give 520 rows, and of the last 20 only open problems remain.
        return [.. plays.Concat(events.Select(ToFeedEvent))
            .OrderByDescending(e => e.Timestamp)
            .Where((e, i) => i < MaxEvents || e.IsOpen)];
    }

    /// <summary>
    /// Converts a device-event row to its feed shape. The event log already
    /// derived display-time fields (EndedAt, Number), so this is a pure
    /// re-wrap with no policy.
    /// </summary>
    private static ActivityFeedEvent ToFeedEvent(DeviceEvent e) =>
        new(e.At, e.Type, e.Name, null, e.ZoneName, e.Number, e.EndedAt,
            e.AnnouncementId, e.ZoneId);

    private void OnPrayerStarted(string name, int resumeAfter)
    {
    }

    private void OnPrayerEnded()
    {
    }

    /// <summary>
    /// The device event log changed. Ask consumers to reload the whole list.
    /// </summary>
    private void OnEventsChanged() => FeedReloaded?.Invoke();

    /// <summary>
    /// A PlayLog row was recorded. Skipped rows and rows already in the feed are
    /// ignored; others are inserted newest-first by PlayedAt. A row that lands at the
    /// top of the whole feed raises <see cref="EventAdded"/>, any other insertion
    /// raises <see cref="FeedReloaded"/>.
    /// </summary>
    private void OnPlayRecorded(PlayLog row)
    {
        if (row.Skipped)
            return;

        try
        {
            ActivityFeedEvent evt = PlayedEvent(row);
            // The newest device event is read before taking the lock. It decides whether this play
            // is the newest row overall or only the newest play.
            DateTimeOffset? newestAt = _events.Snapshot().FirstOrDefault()?.At;
            bool insertedAtTop;
            lock (_gate)
            {
                // The id stays in the set even when the row is dropped below, so a repeat of the
                // same row is also ignored.
                if (!_playLogIds.Add(row.Id))
                    return;

                // This is the first row not newer than the new one, so a tie puts the new row
                // above the existing one. No match means it is the oldest and goes last.
                int insertAt = _plays.FindIndex(e => e.Timestamp <= evt.Timestamp);
                if (insertAt < 0)
                    insertAt = _plays.Count;
                // The row would sort below the oldest of 500 kept plays. It is dropped and no
                // event is raised.
                if (insertAt >= MaxEvents)
                    return;

                _plays.Insert(insertAt, evt);
                if (_plays.Count > MaxEvents)
                    _plays.RemoveAt(_plays.Count - 1);

                // Being first among plays is not enough. A device event newer than the play means
                // the screen must reload instead of prepending.
                insertedAtTop = insertAt == 0 &&
                                (!newestAt.HasValue || newestAt.Value <= evt.Timestamp);
            }

            // Raised after leaving the lock, so handlers never run while holding _gate.
            if (insertedAtTop)
                EventAdded?.Invoke(evt);
            else
                FeedReloaded?.Invoke();
        }
        catch (Exception ex)
        {
            // The exception is logged and swallowed so it never propagates into PlayLogRecorder's
            // Recorded raise.
            _logger.LogDebug(ex, "ActivityFeedStore.OnPlayRecorded failed");
        }
    }

    private ActivityFeedEvent PlayedEvent(PlayLog row)
    {
        // Time + zone qualify the row; the track contributes its name/artist.
        _sync.State.Zones.TryGetValue(row.ZoneId, out ZoneInfoDto? zone);
        // PlayedAt is treated as UTC whatever its Kind, then shown in machine-local time. For
        // example, 12:00 UTC shows as 14:00 at +02:00.
        DateTimeOffset utc = new(DateTime.SpecifyKind(row.PlayedAt, DateTimeKind.Utc));
        DateTimeOffset localAt = utc.ToLocalTime();
        ActivityEventType type = row.AnnouncementId is null
            ? ActivityEventType.TrackPlayed
            : ActivityEventType.AnnouncementPlayed;
        // Blank or whitespace titles become null.
        string? name = string.IsNullOrWhiteSpace(row.TrackTitle) ? null : row.TrackTitle;
        string? artist = row.ArtistName;
        string? zoneName = zone?.Name;

        return new ActivityFeedEvent(Timestamp: localAt, Type: type, Name: name, Artist: artist,
            ZoneName: zoneName, AnnouncementId: row.AnnouncementId, ZoneId: row.ZoneId);
    }

    /// <summary>
    /// Reads the newest 100 PlayLog rows from the DB (on the thread pool)
    /// and merges them into the feed, then raises <see cref="FeedReloaded"/>
    /// so the collection swaps wholesale.
    /// </summary>
    private async Task HydrateFromPlayLogsAsync()
    {
        try
        {
            List<PlayLog> rows = await _recentPlays.ReadAsync(HydrateLimit);
            if (rows.Count == 0)
                return;

            int merged;
            lock (_gate)
            {
                // Rows already recorded live are rejected by id before appending; sort at
                // the end so newest-first order is preserved.
                List<ActivityFeedEvent> batch = rows
                    .Where(r => _playLogIds.Add(r.Id))
                    .Select(PlayedEvent)
                    .ToList();
                merged = batch.Count;
                _plays.AddRange(batch);
                // List.Sort is not stable, so rows with equal timestamps may change order.
                _plays.Sort((a, b) => b.Timestamp.CompareTo(a.Timestamp));
                if (_plays.Count > MaxEvents)
                {
                    _plays.RemoveRange(MaxEvents, _plays.Count - MaxEvents);
                }
            }

            // If every row was already recorded live, there is no reload.
            if (merged == 0)
                return;

            _logger.LogInformation("ActivityFeedStore hydrated {Count} PlayLog rows",
                merged);
            FeedReloaded?.Invoke();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "ActivityFeedStore PlayLogs hydration failed");
        }
    }

    public void Dispose()
    {
        // Disposing a store that was never started, or disposing it twice, does nothing.
        if (Interlocked.Exchange(ref _started, 0) == 0)
            return;

        _bus.PrayerStarted -= OnPrayerStarted;
        _bus.PrayerEnded -= OnPrayerEnded;
        _playLog.Recorded -= OnPlayRecorded;
        _events.Changed -= OnEventsChanged;
        _recorder?.Dispose();
    }
}
