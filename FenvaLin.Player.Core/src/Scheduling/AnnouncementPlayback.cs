using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Sync;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Plays one announcement on the zones that take it, concurrently: the music ducks while
/// the tracks play and fades back afterwards, each zone's play is logged, and a failed
/// zone does not hold the others.
/// </summary>
public sealed class AnnouncementPlayback
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IAudioEngine _audio;
    private readonly ZoneStateStore? _zoneStates;
    private readonly ILogger _logger;
    private readonly Action<PlayLog>? _recorded;
    private readonly AnnouncementMissLog? _missed;

    public AnnouncementPlayback(
        IServiceScopeFactory scopeFactory,
        IAudioEngine audio,
        ZoneStateStore? zoneStates,
        ILogger logger,
        Action<PlayLog>? recorded = null,
        AnnouncementMissLog? missed = null)
    {
        _scopeFactory = scopeFactory;
        _audio = audio;
        _zoneStates = zoneStates;
        _logger = logger;
        _recorded = recorded;
        _missed = missed;
    }

    /// <summary>
    /// Whether an announcement may start on this zone - neither muted for announcements
    /// nor paused. Without a zone state store every zone takes the announcement.
    /// </summary>
    public static bool TakesAnnouncement(ZoneStateStore? zoneStates, Guid zoneId)
    {
        if (zoneStates is null)
            return true;

        var state = zoneStates.Get(zoneId);
        // With a store, a zone it has no state for does not take the announcement.
        return state is not null && !state.AnnouncementsMuted && !state.Paused;
    }

    /// <summary>
    /// Plays the announcement once. The started callback fires before ducking; ended runs on every
    /// path once the holds are set up, including stop and failure, but not on the early returns
    /// before that.
    /// </summary>
    public async Task PlayAsync(
        CachedAnnouncement announcement,
        Action<AnnouncementPlaying>? started,
        Action ended,
        CancellationToken ct,
        CancellationToken stopped = default)
    {
        // Linked, so a stop reaches an announcement while it plays.
        using var aborted = CancellationTokenSource.CreateLinkedTokenSource(ct, stopped);
        ct = aborted.Token;

        // Names of the active target zones - a missed-announcement entry names its zone.
        var activeZones = new Dictionary<Guid, string>();

        // The zones taking the announcement, once known.
        IReadOnlyList<Guid>? taking = null;
        var recorded = false;
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            // Only tracks whose files are on disk - playing missing files would be pure silence.
            var trackPaths = (await db.CachedAnnouncementTracks
                    .Where(t => t.AnnouncementId == announcement.Id && t.DownloadStatus == DownloadStatus.Downloaded)
                    .OrderBy(t => t.SortOrder)
                    .ToListAsync(ct))
                .Where(t => !string.IsNullOrEmpty(t.LocalPath) && File.Exists(t.LocalPath))
                .Select(t => t.LocalPath!)
                .ToList();
            // With no playable track the whole announcement is reported once, without a zone.
            if (trackPaths.Count == 0)
            {
                _logger.LogWarning("Announcement '{Name}': no downloaded tracks on disk - skipping",
                    announcement.Name);
                _missed?.Report(ActivityEventType.AnnouncementNoFile, announcement);
                return;
            }

            // Target zones (a blank selection means every active zone), then each target
            // that is taking announcements right now.
            var targetIds = await TargetZoneIdsAsync(db, announcement, ct);
            var zones = await db.CachedZones
                .Where(z => targetIds.Contains(z.Id))
                .Select(z => new { z.Id, z.Name, z.IsActive, z.Volume })
                .ToListAsync(ct);
            // Active target zones by name, and those of them that take the announcement.
            activeZones = zones.Where(z => z.IsActive).ToDictionary(z => z.Id, z => z.Name);
            var activeTargets = targetIds.Where(activeZones.ContainsKey).ToList();
            taking = activeTargets.Where(z => TakesAnnouncement(_zoneStates, z)).ToList();
            // A zone only drops out of taking when a store is present, because without one every
            // zone takes it.
            foreach (var zoneId in activeTargets.Except(taking))
                Missed(
                    _zoneStates!.Get(zoneId)!.Paused
                        ? ActivityEventType.AnnouncementZonePaused
                        : ActivityEventType.AnnouncementZoneMuted,
                    announcement,
                    zoneId, activeZones);

            // Skipped zones were reported above. With no active target at all nothing is reported.
            if (taking.Count == 0)
            {
                _logger.LogInformation("Announcement '{Name}': no target zone takes it - skipped",
                    announcement.Name);
                return;
            }

            var takingNames = zones.Where(z => taking.Contains(z.Id)).Select(z => z.Name).ToList();
            // Covers every target zone, active or not.
            var cachedVolumes = zones.ToDictionary(z => z.Id, z => z.Volume);

            // How long each phase of the announcement runs.
            var timing = AnnouncementTiming.Of(await db.GetConfigAsync(ct));

            _logger.LogInformation(
                "Announcement '{Name}' firing: {TrackCount} track(s) × {ZoneCount} zone(s)",
                announcement.Name, trackPaths.Count, taking.Count);
            started?.Invoke(new AnnouncementPlaying(announcement.Name, takingNames, trackPaths.Count));

            var held = new HeldZones(
                _audio, _zoneStates, _logger, announcement, cachedVolumes, taking);

            try
            {
                try
                {
                    await held.DuckAsync(timing, ct);
                    // Wait for the music to fade down before the announcement starts.
                    await Task.Delay(timing.Duck, ct);
                    // A stop that lands just as the delay ends still prevents the plays.
                    ct.ThrowIfCancellationRequested();
                    // Set before the plays start: from here each zone reports its own failure in
                    // PlayAndRecordAsync, so the catch below must not report the same zones again.
                    // A failure while ducking, before this, still reports every taking zone.
                    recorded = true;
                    // WhenAll waits for every zone, so one failing zone does not cut the others
                    // short; the first failure then reaches the catch below after the music is
                    // restored.
                    await Task.WhenAll(taking.Select(zone =>
                        PlayAndRecordAsync(zone, announcement, trackPaths, held.AnnouncementLevel(zone),
                            activeZones, ct)));
                }
                finally
                {
                    // Whatever happened, put the ducked music back.
                    await held.HoldThenRestoreAsync(timing, ct);
                }

                _logger.LogInformation("Announcement '{Name}' complete", announcement.Name);
            }
            finally { ended?.Invoke(); }
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Announcement '{Name}' playback failed", announcement.Name);
            // With recorded set, the failed zones were already reported one by one.
            if (recorded) return;

            // Null means the failure came before the target zones were known, so one report
            // without a zone is made.
            if (taking is null)
                _missed?.Report(ActivityEventType.AnnouncementFailed, announcement);
            else
                foreach (var zoneId in taking)
                    Missed(ActivityEventType.AnnouncementFailed, announcement, zoneId, activeZones);
        }
    }

    /// <summary>
    /// Only active target zones are reported; any other zone id is passed over silently.
    /// </summary>
    private void Missed(
        ActivityEventType reason,
        CachedAnnouncement announcement,
        Guid zoneId,
        Dictionary<Guid, string> activeZones)
    {
        if (activeZones.TryGetValue(zoneId, out var name))
            _missed?.Report(reason, announcement, zoneId, name);
    }

    /// <summary>
    /// Plays one zone's announcement and writes its log entry. A failure is reported for
    /// that zone and rethrown, and PlayAsync does not report it a second time.
    /// </summary>
    private async Task PlayAndRecordAsync(
        Guid zoneId,
        CachedAnnouncement announcement,
        IReadOnlyList<string> trackPaths,
        int volume,
        Dictionary<Guid, string> activeZones,
        CancellationToken ct)
    {
        AnnouncementPlayResult? played;
        try
        {
            played = await _audio.PlayAnnouncementAsync(zoneId, trackPaths, volume, ct);
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            Missed(ActivityEventType.AnnouncementFailed, announcement, zoneId, activeZones);
            throw;
        }

        // A null result after a stop is not a miss; a null result without one is.
        if (played is not null)
            await RecordAsync(zoneId, announcement, played);
        else if (!ct.IsCancellationRequested)
            Missed(ActivityEventType.AnnouncementFailed, announcement, zoneId, activeZones);
    }

    private async Task RecordAsync(Guid zoneId, CachedAnnouncement announcement, AnnouncementPlayResult played)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            var row = new PlayLog
            {
                ZoneId = zoneId,
                AnnouncementId = announcement.Id,
                TrackTitle = announcement.Name,
                Source = "announcement",
                DurationSeconds = played.DurationSeconds,
                PlayedSeconds = played.PlayedSeconds,
                PlayedAt = played.StartedAt.UtcDateTime,
                Uploaded = false
            };
            db.PlayLogs.Add(row);
            // No token: a play that already finished is saved even if a stop arrives meanwhile. A
            // failed save only logs a warning and is not reported as a miss.
            await db.SaveChangesAsync();
            // Handed on as soon as it is saved.
            _recorded?.Invoke(row);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to save announcement play log: {Message}", ex.Message);
        }
    }

    private static async Task<IReadOnlyList<Guid>> TargetZoneIdsAsync(
        PlayerDbContext db, CachedAnnouncement announcement, CancellationToken ct)
    {
        // No selection means every active zone.
        return AnnouncementTargets.Parse(announcement.TargetZoneIds)
            ?? await db.CachedZones.Where(z => z.IsActive).Select(z => z.Id).ToArrayAsync(ct);
    }

    /// <summary>
    /// Ducks the music on the zones an announcement plays on, follows their volume
    /// changes while the announcement holds them, and restores the music afterwards.
    /// </summary>
    private sealed class HeldZones
    {
        private readonly IAudioEngine _audio;
        private readonly ZoneStateStore? _zoneStates;
        private readonly ILogger _logger;
        private readonly CachedAnnouncement _announcement;
        private readonly IReadOnlyDictionary<Guid, int> _cachedVolumes;
        private readonly IReadOnlyList<Guid> _zoneIds;

        // The holds this announcement took in the audio engine's duck book, by zone.
        private readonly AnnouncementDuckBook _book;
        private readonly Dictionary<Guid, long> _holds = new();
        private readonly object _lock = new();

        public HeldZones(
            IAudioEngine audio, ZoneStateStore? zoneStates, ILogger logger,
            CachedAnnouncement announcement, IReadOnlyDictionary<Guid, int> cachedVolumes,
            IReadOnlyList<Guid> zoneIds)
        {
            _audio = audio;
            _zoneStates = zoneStates;
            _logger = logger;
            _announcement = announcement;
            _cachedVolumes = cachedVolumes;
            _zoneIds = zoneIds;
            _book = AnnouncementDuckBook.Of(audio);
        }

        public async Task DuckAsync(AnnouncementTiming timing, CancellationToken ct)
        {
            // Take the holds before following zone changes.
            lock (_lock)
                foreach (var zoneId in _zoneIds)
                    _holds[zoneId] = _book.Take(zoneId);
            if (_zoneStates is not null)
                _zoneStates.Changed += OnZoneChanged;

            await Task.WhenAll(_zoneIds.Select(zone =>
                _audio.DuckVolumeAsync(zone, MusicLevel(zone), Ms(timing.Duck), ct)));
        }

        public int AnnouncementLevel(Guid zoneId) =>
            AnnouncementLevels.Announcement(Levels(zoneId).Announcement, _announcement.AnnounceVolume);

        public async Task HoldThenRestoreAsync(AnnouncementTiming timing, CancellationToken ct)
        {
            // Keep the music down for the hold time unless stopped; the restore runs either way.
            if (!ct.IsCancellationRequested && timing.Hold > TimeSpan.Zero)
            {
                // A stop ends the hold early, but the restore below still runs.
                try { await Task.Delay(timing.Hold, ct); }
                catch (OperationCanceledException) { }
            }

            // Unsubscribed before the holds are released, so a change arriving now cannot duck a
            // zone again after its restore.
            if (_zoneStates is not null)
                _zoneStates.Changed -= OnZoneChanged;

            // A hold a newer announcement has since taken is its to keep.
            List<Guid> zones;
            lock (_lock)
            {
                // Only zones whose hold is released here get their music back. Where a newer
                // announcement has taken the zone since, Release leaves it ducked for that one.
                // Clearing afterwards makes any late change event find no hold and do nothing.
                zones = _holds
                    .Where(h => _book.Release(h.Key, h.Value))
                    .Select(h => h.Key).ToList();
                _holds.Clear();
            }
            await Task.WhenAll(zones.Select(zone => RestoreAsync(zone, Ms(timing.Restore))));
        }

        private async Task RestoreAsync(Guid zoneId, int fadeMs)
        {
            try
            {
                // CancellationToken.None so the music comes back even after a stop; a failure is
                // logged for that zone and the other restores still run.
                await _audio.RestoreVolumeAsync(zoneId, fadeMs, CancellationToken.None);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Announcement: music restore failed on zone {Zone}", zoneId);
            }
        }

        // Follows a change to a zone this announcement still holds - its ducked music
        // level and its announcement level.
        private void OnZoneChanged(Guid zoneId)
        {
            lock (_lock)
            {
                // Only while this announcement's hold is still the zone's newest.
                if (!_holds.TryGetValue(zoneId, out var hold) ||
                    !_book.IsNewest(zoneId, hold))
                    return;
                // Fade 0 follows the new level at once. Follow does not wait, so the lock is never
                // held across an await.
                Follow(() => _audio.DuckVolumeAsync(zoneId, MusicLevel(zoneId), 0, CancellationToken.None),
                    zoneId);
                Follow(() => _audio.SetAnnouncementVolumeAsync(zoneId, AnnouncementLevel(zoneId),
                    CancellationToken.None), zoneId);
            }
        }

        // Starts a change without waiting for it - a failure is logged here rather than
        // left unobserved.
        private void Follow(Func<Task> change, Guid zoneId)
        {
            Task task;
            // A change that throws synchronously becomes a faulted task, so it is logged the same
            // way as one that fails later.
            try { task = change(); }
            catch (Exception ex) { task = Task.FromException(ex); }
            task.ContinueWith(t => _logger.LogError(
                    t.Exception, "Announcement: volume change not followed on zone {Zone}", zoneId),
                CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        private int MusicLevel(Guid zoneId) =>
            AnnouncementLevels.Music(Levels(zoneId).Music, _announcement.MusicVolume);

        private (int Announcement, int Music) Levels(Guid zoneId) =>
            AnnouncementLevels.Of(
                _zoneStates?.Get(zoneId) ?? ZoneControlState.Default,
                _cachedVolumes.GetValueOrDefault(zoneId, 100));

        /// <summary>
        /// Truncates, e.g. 1500.7 ms becomes 1500.
        /// </summary>
        private static int Ms(TimeSpan time) => (int)time.TotalMilliseconds;
    }
}
