using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// Records what the device did on its own, as it happens, into <see cref="DeviceEventLog"/>.
///
/// It only OBSERVES. Every fact it records is already decided for another purpose - a command
/// outcome, a sync result, an audio event - so nothing here is authoritative: rebuilding the
/// recorder (every app start) reads the open state off the log rather than losing it.
///
/// A tick remains for the conditions that only appear by waiting: a connection that stays
/// lost, downloads that failed, and audio devices that came back without saying so.
/// </summary>
public sealed class DeviceEventRecorder : IDisposable
{
    /// <summary>Below one minute a lost connection is not something an operator acts on.</summary>
    public static readonly TimeSpan ConnectionLostAfter = TimeSpan.FromSeconds(60);

    /// <summary>
    /// The same kind of sync result arriving again within this window is the same update
    /// re-observed, so it must not grow the history.
    /// </summary>
    public static readonly TimeSpan SameUpdate = TimeSpan.FromSeconds(30);

    private static readonly TimeSpan TickInterval = TimeSpan.FromSeconds(15);

    /// <summary>
    /// How often the failed downloads are read. The connection check runs every tick and
    /// reads nothing.
    /// </summary>
    private static readonly TimeSpan DownloadReadInterval = TimeSpan.FromSeconds(60);

    private readonly DeviceEventLog _log;
    private readonly ConnectionWatch _connection;
    private readonly IAudioEngine _audio;
    private readonly ISoundDeviceService _sounds;
    private readonly ISyncService _sync;
    private readonly PlaybackBlockState _block;
    private readonly ZoneStateStore _zones;
    private readonly TimeProvider _clock;
    /// <summary>
    /// Working hours are judged in this clock's local time zone.
    /// </summary>
    private readonly TimeProvider _locationClock;
    private readonly Func<CancellationToken, Task<int>> _readFailedDownloads;
    private readonly Func<CancellationToken, Task<bool>> _isPaired;
    private readonly ILogger<DeviceEventRecorder> _logger;

    /// <summary>
    /// _lock guards these baselines and _downloadsReadAt; calls into the log are made outside it.
    /// </summary>
    private readonly Dictionary<Guid, bool> _paused = [];
    private readonly Dictionary<string, string?> _content = [];
    private readonly Dictionary<ActivityEventType, DateTimeOffset> _contentRowAt = [];
    private readonly ZoneFirstSeen? _firstSeen;
    private DateTimeOffset? _downloadsReadAt;
    private ITimer? _timer;
    private int _started;
    private int _ticking;
    private readonly object _lock = new();

    /// <param name="firstSeen">
    /// Optional memory of the zones the device has been given, told about the zone list on
    /// start and after every sync that answers it.
    /// </param>
    public DeviceEventRecorder(
        DeviceEventLog log,
        DeviceSignalSources sources,
        ZoneStateStore zones,
        Func<CancellationToken, Task<int>> readFailedDownloads,
        Func<CancellationToken, Task<bool>> isPaired,
        ILogger<DeviceEventRecorder> logger,
        ZoneFirstSeen? firstSeen = null)
    {
        _firstSeen = firstSeen;
        _locationClock = sources.HoursClock;
        _log = log;
        _connection = sources.Connection;
        _audio = sources.Audio;
        _sounds = sources.Sounds;
        _sync = sources.Sync;
        _block = sources.Block;
        _zones = zones;
        _clock = sources.Clock;
        _readFailedDownloads = readFailedDownloads;
        _isPaired = isPaired;
        _logger = logger;
    }

    public void Start()
    {
        // Runs once per start; Dispose resets the flag, so Start after Dispose subscribes again.
        if (Interlocked.Exchange(ref _started, 1) == 1) return;

        // The zones as they already are, so a zone already paused at start does not read
        // as having just been paused.
        lock (_lock)
        {
            foreach (Guid id in _zones.KnownZoneIds())
                _paused[id] = _zones.Get(id).Paused;
        }

        // What the device is already playing is also already true - it is the baseline,
        // not an update.
        NoteCurrentContent();
        NoteZonesAlreadyHere();

        // Subscribed after the baselines are taken, so the first events compare against the state
        // at start.
        _connection.Changed += OnConnectionChanged;
        _audio.DeviceLost += OnDeviceLost;
        _audio.DeviceRestored += OnDeviceRestored;
        _sync.OnSyncDataChanged += OnSyncChanged;
        _block.Changed += ReconcileBlock;
        _zones.Changed += OnZoneChanged;

        _log.Append(ActivityEventType.AppStarted);

        // Last, so a block already standing when this starts is picked up now.
        ReconcileBlock();

        // The task is discarded because TickAsync catches its own exceptions.
        _timer = _clock.CreateTimer(_ => _ = TickAsync(), null, TickInterval, TickInterval);
    }

    /// <summary>Exposed for tests - the timer is deliberately slow and cannot be waited on.</summary>
    public async Task TickAsync(CancellationToken ct = default)
    {
        // When a tick is still awaiting a read, the overlapping timer tick is skipped, not queued.
        if (Interlocked.Exchange(ref _ticking, 1) == 1) return;

        try
        {
            // Closes a device row as soon as the device is back, whether or not an event
            // ever comes.
            CloseEndedAudioProblems();

            DateTimeOffset now = _clock.GetUtcNow();
            // Closing from the current state means a missed reconnect event still ends the row.
            DateTimeOffset? since = _connection.DisconnectedSince();
            if (since is null) _log.Close(ActivityEventType.ConnectionLost);

            bool readDownloads;
            lock (_lock)
            {
                // The first tick always reads. Example: read at 10:00:00; the ticks at :15, :30
                // and :45 skip; 10:01:00 reads, since 60 s is not below the interval.
                readDownloads = _downloadsReadAt is not { } read ||
                                now - read >= DownloadReadInterval;
                // Stamped before the read, so a failed read also waits a full interval.
                if (readDownloads) _downloadsReadAt = now;
            }

            // Nothing below can change without one of the two reasons, so the usual case -
            // connected, and the downloads read recently - costs no read at all.
            if (!ConnectionOverdue(now, out _) && !readDownloads) return;

            // Never before pairing.
            if (!await _isPaired(ct)) return;

            // The row starts at the disconnect, not when it became overdue: lost at 10:00:00 and
            // seen at 10:01:05, the row starts at 10:00:00. Repeating this every tick changes
            // nothing, because Open ignores an unchanged row.
            if (ConnectionOverdue(now, out DateTimeOffset? overdueSince))
                _log.Open(ActivityEventType.ConnectionLost, since: overdueSince);

            if (readDownloads)
            {
                // A block whose question has been answered in the meantime clears here
                // rather than at the next sync.
                ReconcileBlock();

                // Only the count of files that will never download - pending ones take care
                // of themselves on the next sync.
                int failed = await _readFailedDownloads(ct);
                // An open row takes the new count as its detail instead of a second row being
                // added.
                if (failed > 0)
                    _log.Open(ActivityEventType.DownloadsFailed, number: failed);
                else
                    _log.Close(ActivityEventType.DownloadsFailed);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "DeviceEventRecorder tick failed");
        }
        finally
        {
            Volatile.Write(ref _ticking, 0);
        }
    }

    private bool ConnectionOverdue(DateTimeOffset now, out DateTimeOffset? since)
    {
        since = _connection.DisconnectedSince();
        // Exactly 60 seconds already counts as overdue.
        return since is { } disconnected && now - disconnected >= ConnectionLostAfter;
    }

    private void OnConnectionChanged(bool connected)
    {
        // A disconnect opens no row here; only the tick does, once the loss is overdue.
        if (connected) _log.Close(ActivityEventType.ConnectionLost);
    }

    private void OnDeviceLost(Guid zoneId, int deviceIndex, string deviceName) =>
        _log.Open(ActivityEventType.AudioDeviceLost, zoneId: zoneId, name: deviceName,
            zoneName: ZoneName(zoneId));

    /// <summary>
    /// Closes the zone's row whatever device name it recorded.
    /// </summary>
    private void OnDeviceRestored(Guid zoneId, int deviceIndex, string deviceName) =>
        _log.Close(ActivityEventType.AudioDeviceLost, zoneId: zoneId);

    private void OnSyncChanged(string reason)
    {
        switch (reason)
        {
            case "zones":
                // The zone list a sync just answered.
                NoteZoneList();
                return;
            case "hours":    LogIfContentChanged(reason, ActivityEventType.HoursSync); return;
            case "schedule": LogIfContentChanged(reason, ActivityEventType.ScheduleSync); return;
            case "announcements": LogIfContentChanged(reason, ActivityEventType.AnnouncementsSync); return;
            // Prayer times are not logged.
            case "prayer-times": return;

            case "cache-hydrated": // The saved state, replayed on start - not a change.
                // The device is already playing this content - it is the baseline.
                NoteCurrentContent();
                NoteZonesAlreadyHere();
                return;

            // A failed sync opens a row only while connected; a sync that reached the server
            // closes any open one.
            case "sync-completed":
                if (_sync.LastSyncReachedServer)
                {
                    _log.Close(ActivityEventType.SyncFailed);
                }
                else if (_connection.DisconnectedSince() is null)
                {
                    // While disconnected, the connection row already tells the story.
                    _log.Open(ActivityEventType.SyncFailed);
                }
                return;
        }
    }

    private void NoteZonesAlreadyHere()
    {
        if (_firstSeen is null) return;

        Guid[]? ids = ReadZoneIds();
        if (ids is not null) _firstSeen.NoteAlreadyHere(ids);
    }

    private void NoteZoneList()
    {
        if (_firstSeen is null) return;

        Guid[]? ids = ReadZoneIds();
        if (ids is not null) _firstSeen.NoteList(ids, _clock.GetUtcNow());
    }

    private Guid[]? ReadZoneIds()
    {
        try
        {
            return _sync.State.Zones.Keys.ToArray();
        }
        catch (Exception ex) when (ex is InvalidOperationException or ArgumentException or IndexOutOfRangeException)
        {
            _logger.LogDebug(ex, "Zone list could not be read");
            // Null rather than an empty array, so a failed read is never passed on as a zone list
            // with no zones.
            return null;
        }
    }

    /// <summary>Takes what the device holds now as the baseline for every scope.</summary>
    private void NoteCurrentContent()
    {
        foreach (string scope in SyncContentFingerprint.Scopes)
        {
            string? fingerprint = ReadContent(scope);

            lock (_lock)
            {
                // A scope without a baseline treats its next readable fingerprint as a change.
                if (fingerprint is null) _content.Remove(scope);
                else _content[scope] = fingerprint;
            }
        }
    }

    /// <summary>
    /// The current fingerprint of one sync scope, or null when the sync state cannot be
    /// read right now.
    /// </summary>
    private string? ReadContent(string scope)
    {
        try
        {
            return SyncContentFingerprint.For(scope, _sync.State);
        }
        catch (Exception ex) when (ex is InvalidOperationException or ArgumentException or IndexOutOfRangeException)
        {
            _logger.LogDebug(ex, "Sync content of {Scope} could not be read", scope);
            return null;
        }
    }

    /// <summary>
    /// Opens a block row for whatever is blocking now, and closes the open one when nothing is.
    /// <para>
    /// An open row is only closed once the question it names has been answered
    /// (<see cref="PlaybackBlockState.HasAnswered"/>); a row whose reason cannot be read is
    /// closed as soon as nothing blocks.
    /// </para>
    /// </summary>
    private void ReconcileBlock()
    {
        // Decided from the open row's recorded reason before the current one is read. When nothing
        // blocks but that question is still unanswered, the row stays open.
        bool cleared = _log.Snapshot().FirstOrDefault(e => e is { IsOpen: true, Type: ActivityEventType.PlaybackBlocked }) is { } open
            && (!Enum.TryParse(open.Name, out PlaybackBlockReason previous)
                || _block.HasAnswered(previous));
        PlaybackBlockReason reason = _block.Reason;

        // A different reason replaces the open row's name rather than opening a second row.
        if (reason != PlaybackBlockReason.None)
            _log.Open(ActivityEventType.PlaybackBlocked, name: reason.ToString());
        else if (cleared)
            _log.Close(ActivityEventType.PlaybackBlocked);
    }

    /// <summary>
    /// Closes an open audio device row once the zone's audio reads good again, whichever
    /// path brought the device back: the event, or nothing at all.
    /// <para>
    /// A zone the engine does not hold is only judged while working hours keep playback
    /// off and the zone is still known, reading the hardware devices directly.
    /// </para>
    /// </summary>
    private void CloseEndedAudioProblems()
    {
        List<Guid> open = _log.Snapshot()
            .Where(e => e is { IsOpen: true, Type: ActivityEventType.AudioDeviceLost, ZoneId: not null })
            .Select(e => e.ZoneId!.Value)
            .ToList();
        if (open.Count == 0) return;

        // Outside working hours the player is not driving the devices, so the hardware
        // list is read once for all rows.
        bool suspended = !WorkingHoursStatus.At(
            _sync.State.WorkingHoursJson, _locationClock.GetUtcNow(), _locationClock.LocalTimeZone).AllowsPlayback;
        IReadOnlyList<string>? hardware = suspended ? ZoneDeviceReading.ReadDevices(_sounds, _logger) : null;

        foreach (Guid zoneId in open)
        {
            _sync.State.Zones.TryGetValue(zoneId, out ZoneInfoDto? zone);

            // Resident, or judged directly while playback is suspended.
            if (!_audio.IsZoneResident(zoneId) &&
                (!suspended || zone is null)) continue;

            if (ZoneDeviceReading.Of(_audio, zoneId, zone?.AudioDevice, hardware)
                is not ZoneAudioState.Ready) continue;

            _log.Close(ActivityEventType.AudioDeviceLost, zoneId: zoneId);
        }
    }

    private string? ZoneName(Guid zoneId) =>
        _sync.State.Zones.TryGetValue(zoneId, out ZoneInfoDto? zone) ? zone.Name : null;

    private void LogIfContentChanged(string scope, ActivityEventType row)
    {
        // Null here is the content being unreadable right now - there is nothing to compare,
        // so only the time window below decides.
        string? content = ReadContent(scope);

        DateTimeOffset now = _clock.GetUtcNow();

        lock (_lock)
        {
            if (content is not null)
            {
                // An unchanged fingerprint logs nothing, however long it has been.
                if (_content.TryGetValue(scope, out string? previous) && previous == content) return;
                _content[scope] = content;
            }

            // The same kind of update observed again within a short window is the same
            // update, not a new one.
            if (_contentRowAt.TryGetValue(row, out DateTimeOffset openedAt) && now - openedAt < SameUpdate)
                return;

            // The window runs from the last logged row, not the last observation.
            _contentRowAt[row] = now;
        }

        _log.Append(row);
    }

    public void Dispose()
    {
        // Only a started recorder unsubscribes; a second Dispose does nothing.
        if (Interlocked.Exchange(ref _started, 0) == 0) return;

        _timer?.Dispose();
        _connection.Changed -= OnConnectionChanged;
        _audio.DeviceLost -= OnDeviceLost;
        _audio.DeviceRestored -= OnDeviceRestored;
        _sync.OnSyncDataChanged -= OnSyncChanged;
        _block.Changed -= ReconcileBlock;
        _zones.Changed -= OnZoneChanged;
    }

    private void OnZoneChanged(Guid zoneId)
    {
        bool paused = _zones.Get(zoneId).Paused;

        lock (_lock)
        {
            // A zone missing from the baseline counts as not paused, so its first change logs a
            // row only when it is paused.
            if (_paused.GetValueOrDefault(zoneId) == paused) return;
            _paused[zoneId] = paused;
        }

        _log.Append(paused ? ActivityEventType.ZonePaused : ActivityEventType.ZoneResumed,
            zoneName: ZoneName(zoneId), zoneId: zoneId);
    }
}
