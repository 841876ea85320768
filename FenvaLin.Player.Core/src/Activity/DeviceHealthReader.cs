using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Activity;

/// Returns the station's state in the agent's own words — a reading, never a request.
/// Every branch is the agent's current knowledge. Devices are re-read when the engine
/// reports a change, and once every minute because re-enumerating devices raises no
/// event.
public sealed class DeviceHealthReader : IDisposable
{
    private readonly IZoneStatusSource? _status;
    private readonly ZoneStateStore? _zoneStates;
    private readonly ConnectionWatch _connection;
    private readonly IAudioEngine _audio;
    private readonly ISoundDeviceService _sounds;
    private readonly ISyncService _sync;
    private readonly PlaybackBlockState _block;
    private readonly LastSyncState _lastSync;
    private readonly TimeProvider _clock;
    private readonly TimeProvider _locationClock;
    private readonly Func<CancellationToken, Task<DownloadHealth>> _readDownloads;
    private readonly ILogger<DeviceHealthReader> _logger;
    private readonly object _silenceLock = new();
    private readonly Dictionary<Guid, Silence> _silences = new();

    /// How long a running zone may say nothing before it counts as not playing. This
    /// watchdog has no event to key off, so the grace is the whole design: a manual
    /// stop (short, sometimes overlapping) and a fading loop must never read as silence.
    public static readonly TimeSpan SilentAfter = TimeSpan.FromSeconds(60);

    private static readonly TimeSpan SilenceWatchGap = TimeSpan.FromMinutes(2);

    private sealed record Silence(DateTimeOffset Since, DateTimeOffset LastRead);

    public DeviceHealthReader(
        DeviceSignalSources sources,
        LastSyncState lastSync,
        Func<CancellationToken, Task<DownloadHealth>> readDownloads,
        ILogger<DeviceHealthReader> logger,
        IZoneStatusSource? status = null,
        ZoneStateStore? zoneStates = null)
    {
        _locationClock = sources.HoursClock;
        _status = status;
        _zoneStates = zoneStates;
        _connection = sources.Connection;
        _audio = sources.Audio;
        _sounds = sources.Sounds;
        _sync = sources.Sync;
        _block = sources.Block;
        _lastSync = lastSync;
        _clock = sources.Clock;
        _readDownloads = readDownloads;
        _logger = logger;

        // Every handler added here is removed in Dispose. Keep the two lists matched.
        _connection.Changed += OnConnectionChanged;
        _audio.DeviceLost += OnDeviceChanged;
        _audio.DeviceRestored += OnDeviceChanged;
        _sync.OnSyncDataChanged += OnSyncChanged;
        _block.Changed += RaiseChanged;
        _lastSync.Changed += RaiseChanged;
    }

    public event Action? Changed;

    public async Task<DeviceHealth> ReadAsync(CancellationToken ct = default)
    {
        var connection = ReadConnection(out var since);
        var zones = ReadZones();
        var downloads = await _readDownloads(ct);

        var answered = _block.HasAnswered(PlaybackBlockReason.SubscriptionExpired)
            && _block.HasAnswered(PlaybackBlockReason.LocationQuotaClosed);
        var block = _block.Reason;
        // A reported block is itself an answer, so the block counts as known even before both stop
        // questions have been answered.
        var blockKnown = answered || block != PlaybackBlockReason.None;
        var reached = _sync.LastSyncReachedServer;
        var lastSyncAt = _lastSync.LastSuccessAt;

        var level = Evaluate(connection, zones, downloads, reached, lastSyncAt, block, blockKnown);
        return new DeviceHealth(level, connection, since, zones, downloads, lastSyncAt, reached, block, blockKnown, OutsideHoursNow(), _connection.HasConnected);
    }

    /// Asked by its own clock rather than the engine's: a zone inside its hours is
    /// Playing, and "Playing" reads as station broken while the zone is silent by design.
    private bool OutsideHoursNow()
    {
        return !WorkingHoursStatus.At(_sync.State.WorkingHoursJson, _locationClock.GetUtcNow(), _locationClock.LocalTimeZone).AllowsPlayback;
    }

    /// True once the station has gone quiet by its own account alone. This is deliberately
    /// a watchdog: it asks nothing of the library engine, runs nothing of our design and
    /// sends nothing — if anything is to happen next it is the operator's agent deciding
    /// that on its own. The clock resets the moment this read sees the zone playing again.
    private bool IsSilent(Guid zoneId, ZoneAudioState audio, bool blocked, bool outsideHours)
    {
        // Without a status source there is nothing to ask, so silence is never reported.
        if (_status is null) return false;

        var now = _clock.GetUtcNow();

        // Five conditions must all hold at once. Left out any one, a station that is only
        // meant to be quiet at the moment gets paged — which is exactly the alarm a
        // manager stops believing.
        var expected = audio == ZoneAudioState.Ready
            && !blocked
            && !outsideHours
            && PlanCovers(zoneId)
            && _zoneStates?.Get(zoneId).Paused != true;

        // The one question that says "not playing" with any authority. If the player
        // pauses between ticks that is still the player speaking, and "Resume" is the
        // correct way back — so a pause is never silence.
        var quiet = expected
            && _status.Read(Guid.Empty, zoneId).State is not ("playing" or "paused");

        // Dictionary is not thread-safe; the lock covers the whole look-up, compare and store of
        // one zone's streak.
        lock (_silenceLock)
        {
            // Any read that is not quiet drops the record, so the next quiet read starts a fresh
            // streak.
            if (!quiet)
            {
                _silences.Remove(zoneId);
                return false;
            }

            // A quiet streak carries on only if the previous read came within SilenceWatchGap;
            // after a longer gap it restarts at now. This keeps a stale record from making a zone
            // silent on its first quiet read after a pause in reading.
            var since = _silences.TryGetValue(zoneId, out var seen) && now - seen.LastRead <= SilenceWatchGap
                ? seen.Since
                : now;
            _silences[zoneId] = new Silence(since, now);
            // With 60 s ticks, quiet reads at 0 s and 60 s give now - since = 60 s ≥ SilentAfter,
            // so the second read reports silent and the first does not.
            return now - since >= SilentAfter;
        }
    }

    private bool PlanCovers(Guid zoneId)
    {
        // A zone with no schedule entry is never expected to play, so it can never read as silent.
        if (!_sync.State.Schedules.TryGetValue(zoneId, out var blocks))
            return false;

        // Uses the same location clock as the working hours, so both checks judge the same local
        // moment.
        var now = _locationClock.GetUtcNow();
        return blocks.Any(b => b.IsActive && ScheduleResolver.IsBlockActiveAt(
            b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil, now, _locationClock.LocalTimeZone));
    }

    /// One pure question, asked once, so the tray glyph and the console box cannot
    /// disagree. IsSilent is not consulted.
    internal static HealthLevel Evaluate(
        ConnectionHealth connection,
        IReadOnlyList<ZoneAudioHealth> zones,
        DownloadHealth downloads,
        bool lastSyncReachedServer,
        DateTimeOffset? lastSyncAt,
        PlaybackBlockReason block,
        bool blockKnown)
    {
        // Order matters. Problem outranks Warning, Warning outranks Checking, and NoZones and
        // Healthy are only reached once connection, block and first sync are all settled.
        if (block != PlaybackBlockReason.None
            || connection == ConnectionHealth.Lost
            || zones.Any(z => z.State == ZoneAudioState.DeviceMissing))
            return HealthLevel.Problem;

        // Failing downloads or an unanswered sync: the station is still playing, but the
        // evidence says it will not for long.
        if (downloads.Failed > 0 || (!lastSyncReachedServer && connection == ConnectionHealth.Connected))
            return HealthLevel.Warning;

        // We have not asked the server since we came up, so an empty set of zones,
        // downloads or block proves nothing.
        if (connection != ConnectionHealth.Connected || !blockKnown || lastSyncAt is null)
            return HealthLevel.Checking;

        // An empty zone set counts only here, after a completed sync. Before that it would prove
        // nothing.
        if (zones.Count == 0)
            return HealthLevel.NoZones;

        // Any zone neither Ready nor DeviceMissing keeps the level at Checking rather than
        // Healthy.
        if (!zones.All(z => z.State == ZoneAudioState.Ready))
            return HealthLevel.Checking;

        return HealthLevel.Healthy;
    }

    private ConnectionHealth ReadConnection(out DateTimeOffset? since)
    {
        var now = _clock.GetUtcNow();

        since = _connection.DisconnectedSince();
        if (since is null) return ConnectionHealth.Connected;

        // Reconnecting until ConnectionLostAfter has passed since the disconnect, then Lost.
        return now - since >= DeviceEventRecorder.ConnectionLostAfter
            ? ConnectionHealth.Lost
            : ConnectionHealth.Reconnecting;
    }

    private List<ZoneAudioHealth> ReadZones()
    {
        // Enumerated once for the set rather than once per zone.
        var registered = ZoneDeviceReading.ReadDevices(_sounds, _logger);

        // Computed once for the set and passed to every zone's silence check.
        var blocked = _block.Reason != PlaybackBlockReason.None;
        var outsideHours = OutsideHoursNow();

        // Only active zones are reported or watched for silence.
        return _sync.State.Zones
            .Where(z => z.Value.IsActive)
            .Select(z =>
            {
                var state = ZoneDeviceReading.Of(_audio, z.Key, z.Value.AudioDevice, registered);
                return new ZoneAudioHealth(
                    z.Key,
                    z.Value.Name,
                    string.IsNullOrWhiteSpace(z.Value.AudioDevice) ? null : z.Value.AudioDevice,
                    string.IsNullOrWhiteSpace(z.Value.AudioOutput) ? null : z.Value.AudioOutput,
                    state,
                    IsSilent(z.Key, state, blocked, outsideHours));
            })
            .ToList();
    }

    private void OnConnectionChanged(bool connected) => RaiseChanged();

    private void OnDeviceChanged(Guid zoneId, int deviceIndex, string deviceName) => RaiseChanged();

    private void OnSyncChanged(string reason)
    {
        // Other sync reasons are ignored, so they raise no Changed.
        if (reason is "zones" or "sync-completed") RaiseChanged();
    }

    private void RaiseChanged() => Changed?.Invoke();

    public void Dispose()
    {
        _connection.Changed -= OnConnectionChanged;
        _audio.DeviceLost -= OnDeviceChanged;
        _audio.DeviceRestored -= OnDeviceChanged;
        _sync.OnSyncDataChanged -= OnSyncChanged;
        _block.Changed -= RaiseChanged;
        _lastSync.Changed -= RaiseChanged;
    }
}
