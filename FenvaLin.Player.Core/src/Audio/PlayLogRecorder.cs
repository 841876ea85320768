using System.Collections.Generic;
using System.Linq;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Listening-log recorder. A track's played time is measured by polling the
/// engine's playback position. Progress is credited only while the zone
/// actually outputs audio, so a pause or a disconnected output device does
/// not count.
///
/// A listening ends when the zone switches to another track, when it stops,
/// or when the track ends. If the same track is started again, the current
/// listening continues. The exception is when its position went back, which
/// opens a new listening.
///
/// During a crossfade, the outgoing track is still measured from the engine's
/// outgoing snapshot. It is closed once it no longer plays.
///
/// Rows are queued on a single write chain, so the sampling timer never waits
/// on the database. Plays shorter than <see cref="MinPlayedSeconds"/> are kept
/// only when they ended as a skip.
/// </summary>
public sealed class PlayLogRecorder : IHostedService, IDisposable
{
    /// <summary>Minimum played seconds for a row that did not end as a skip.</summary>
    public const int MinPlayedSeconds = 30;

    /// <summary>
    /// How far, in seconds, the position of a repeated start of the same track
    /// may lie behind the last polled position and still continue the current
    /// listening.
    /// </summary>
    private const int ContinueToleranceSeconds = 2;

    internal static readonly TimeSpan DefaultSampleInterval = TimeSpan.FromSeconds(1);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IAudioEngine _audio;
    private readonly ILogger<PlayLogRecorder> _logger;
    private readonly TimeProvider _clock;
    private readonly TimeSpan _sampleInterval;
    private readonly TrackEndIntents? _intents;
    private readonly object _lock = new();
    private readonly Dictionary<Guid, Listening> _open = new();
    /// <summary>A crossfade's outgoing track, listened out behind the incoming one.</summary>
    private readonly Dictionary<Guid, Listening> _fading = new();
    private Task _writes = Task.CompletedTask;
    private ITimer? _timer;

    /// <summary>One listening: who, when, and how much of it was actually audible.</summary>
    private sealed class Listening
    {
        public Listening(Guid trackId, string? title, string? artist, int durationSeconds, Guid? playlistId, string? playlistName, DateTime startedAt, int position)
        {
            TrackId = trackId;
            Title = title;
            Artist = artist;
            DurationSeconds = durationSeconds;
            PlaylistId = playlistId;
            PlaylistName = playlistName;
            StartedAt = startedAt;
            LastPosition = position;
        }

        public Guid TrackId { get; }
        public string? Title { get; }
        public string? Artist { get; }
        public int DurationSeconds { get; }
        public Guid? PlaylistId { get; }
        public string? PlaylistName { get; }
        public DateTime StartedAt { get; }
        public int PlayedSeconds { get; private set; }
        public int LastPosition { get; private set; }

        /// <summary>Credits an elapsed poll interval, unless output was down or position stalled.</summary>
        public void Advance(int position, bool outputting)
        {
            // Only forward movement heard while outputting is credited: from 40 to 41 adds 1, but
            // a jump back to 10 or a move while paused adds 0. The position is still taken, so a
            // later poll never credits those seconds again.
            if (outputting && position > LastPosition) PlayedSeconds += position - LastPosition;
            LastPosition = position;
        }

        /// <summary>Moves the position without crediting - a replay/seek inside one track.</summary>
        public void Rebase(int position) => LastPosition = position;
    }

    public PlayLogRecorder(IServiceScopeFactory scopeFactory, IAudioEngine audio, ILogger<PlayLogRecorder> logger,
        TrackEndIntents? intents = null)
        : this(scopeFactory, audio, logger, TimeProvider.System, DefaultSampleInterval, intents)
    {
    }

    /// <summary>Test seam: the clock and the sample interval can be supplied.</summary>
    internal PlayLogRecorder(IServiceScopeFactory scopeFactory, IAudioEngine audio, ILogger<PlayLogRecorder> logger, TimeProvider clock, TimeSpan sampleInterval,
        TrackEndIntents? intents = null)
    {
        _scopeFactory = scopeFactory;
        _audio = audio;
        _logger = logger;
        _clock = clock;
        _sampleInterval = sampleInterval;
        _intents = intents;
    }

    /// <summary>
    /// Fires after each row is saved, on the write chain. Subscribers run
    /// inline on that write task and should return quickly.
    /// </summary>
    public event Action<PlayLog>? Recorded;

    public void ReportWritten(PlayLog row)
    {
        // A subscriber's exception is logged and never reaches the caller.
        try { Recorded?.Invoke(row); }
        catch (Exception ex) { _logger.LogDebug(ex, "Play log Recorded subscriber failed"); }
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _audio.TrackStarted += OnTrackStarted;
        _audio.TrackEnded += OnTrackEnded;
        // An infinite interval creates no timer, so sampling happens only through direct Sample
        // calls and the one in StopAsync.
        if (_sampleInterval != Timeout.InfiniteTimeSpan)
            _timer = _clock.CreateTimer(_ => SampleSafe(), null, _sampleInterval, _sampleInterval);
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        _audio.TrackStarted -= OnTrackStarted;
        _audio.TrackEnded -= OnTrackEnded;
        _timer?.Dispose();
        _timer = null;
        // After the timer is gone and the events are unhooked, a last sample credits the final
        // interval before everything is closed.
        SampleSafe();
        lock (_lock)
        {
            // Fading outgoing rows are queued before the open listenings' rows.
            foreach (var zoneId in _fading.Keys.ToList()) CloseFadedLocked(zoneId);
            foreach (var zoneId in _open.Keys.ToList()) CloseLocked(zoneId);
        }
        // Stop completes only after every queued row has been attempted.
        await WritesAsync();
    }

    public void Dispose() => _timer?.Dispose();

    /// <summary>Completes once every row queued before this call is written.</summary>
    internal Task WritesAsync()
    {
        // The chain is replaced under this lock, so it is read under it too.
        lock (_lock) return _writes;
    }

    /// <summary>
    /// Credits each listening with the time it was actually heard. A fade's
    /// outgoing track is read from the engine's outgoing snapshot and is closed
    /// once the snapshot no longer shows it or its device is disconnected. The
    /// other listenings follow the playback position and close when the zone
    /// plays another track, or when the engine no longer holds the zone. The
    /// engine is read outside the log lock, and the state is then checked
    /// again. A zone whose device is disconnected counts as not outputting.
    /// </summary>
    internal void Sample()
    {
        // The maps are copied under the lock so the engine calls below run outside it.
        List<KeyValuePair<Guid, Listening>> primary, fading;
        lock (_lock)
        {
            primary = _open.ToList();
            fading = _fading.ToList();
        }
        foreach (var (zoneId, listen) in fading)
        {
            var (info, outputting, disconnected, _) = Look(zoneId);
            lock (_lock)
            {
                // The engine was read outside the lock, so this listening may since have been
                // closed or replaced. Only the same instance takes this reading, which keeps an
                // old sample off a newer listening.
                if (!_fading.TryGetValue(zoneId, out var current) || !ReferenceEquals(current, listen)) continue;
                if (!disconnected && info?.Outgoing is { } outgoing && outgoing.TrackId == current.TrackId)
                    current.Advance(outgoing.PositionSeconds, outputting);
                else
                    CloseFadedLocked(zoneId);
            }
        }
        foreach (var (zoneId, listen) in primary)
        {
            var (info, outputting, _, resident) = Look(zoneId);
            lock (_lock)
            {
                if (!_open.TryGetValue(zoneId, out var current) || !ReferenceEquals(current, listen)) continue;
                // With no info while the engine still holds the zone, the listening stays open and
                // waits for the next poll. It closes only when another track plays or the zone is
                // gone.
                if (info is not null && info.TrackId == current.TrackId)
                    current.Advance(info.PositionSeconds, outputting);
                else if (info is not null || !resident)
                    CloseLocked(zoneId);
            }
        }
    }

    private void SampleSafe()
    {
        // A failed round is only logged; the timer keeps firing.
        try { Sample(); }
        catch (Exception ex) { _logger.LogWarning(ex, "Play log sampling failed - the next round retries"); }
    }

    private void OnTrackStarted(Guid zoneId, Guid trackId)
    {
        try
        {
            // Playback info supplies the title, artist and playlist when it
            // describes this track.
            var info = _audio.GetPlaybackInfo(zoneId);
            // A start whose info describes another track begins at position 0.
            var position = info?.TrackId == trackId ? info.PositionSeconds : 0;
            lock (_lock)
            {
                // Same-track restarts within the tolerance continue the listening: with a last
                // position of 100, a start at 98 continues and one at 97 opens a new row. Rebase
                // moves the position without crediting the gap.
                if (_open.TryGetValue(zoneId, out var previous))
                {
                    // The same track started again continues the listening,
                    // unless its position went back.
                    if (previous.TrackId == trackId && position >= previous.LastPosition - ContinueToleranceSeconds)
                    {
                        previous.Rebase(position);
                        return;
                    }
                    CloseLocked(zoneId);
                }
                // Title, artist, duration and playlist come only from info about this very track;
                // otherwise they stay empty, with duration 0.
                var trackInfo = info?.TrackId == trackId ? info : null;
                // An empty playlist id is stored as no playlist.
                _open[zoneId] = new Listening(
                    trackId, trackInfo?.TrackTitle, trackInfo?.ArtistName, trackInfo?.DurationSeconds ?? 0,
                    trackInfo?.PlaylistId is { } p && p != Guid.Empty ? p : null, trackInfo?.PlaylistName,
                    _clock.GetUtcNow().UtcDateTime, position);
            }
        }
        catch (Exception ex) { _logger.LogWarning(ex, "Play log track start failed"); }
    }

    private void OnTrackEnded(Guid zoneId, Guid trackId)
    {
        try
        {
            var (info, outputting, disconnected, _) = Look(zoneId);
            lock (_lock)
            {
                // An end for a track that is not the zone's open listening is ignored.
                if (!_open.TryGetValue(zoneId, out var open) || open.TrackId != trackId) return;
                // The outgoing track ended, but the incoming one still outputs:
                // the listening lives on behind the fade and closes where it
                // stops (or ends), crediting only the heard positions.
                if (!disconnected && info?.Outgoing is { } outgoing && outgoing.TrackId == trackId)
                {
                    // Order matters. Credit the last heard position, take the listening out of the
                    // open slot, and write any earlier fade still held, because each zone has a
                    // single fading slot. Only then park this listening there.
                    open.Advance(outgoing.PositionSeconds, outputting);
                    _open.Remove(zoneId);
                    CloseFadedLocked(zoneId);
                    _fading[zoneId] = open;
                }
                else
                {
                    // A natural end takes no end intent, so an intent still waiting for this zone
                    // stays for a later close.
                    if (info is not null && info.TrackId == trackId) open.Advance(info.PositionSeconds, outputting);
                    CloseLocked(zoneId, naturalEnd: true);
                }
            }
        }
        catch (Exception ex) { _logger.LogWarning(ex, "Play log track end failed"); }
    }

    /// <summary>
    /// One look at a zone's engine state: the playback info, whether it
    /// outputs, whether its device is disconnected, and whether the engine
    /// still holds the zone.
    /// </summary>
    private (ZonePlaybackInfo? Info, bool Outputting, bool Disconnected, bool Resident) Look(Guid zoneId)
    {
        var info = _audio.GetPlaybackInfo(zoneId);
        // No info means not outputting; residency then decides whether a listening may close.
        if (info is null) return (null, false, false, _audio.IsZoneResident(zoneId));
        bool disconnected = _audio.IsZoneDeviceDisconnected(zoneId);
        return (info, !info.IsPaused && !disconnected, disconnected, true);
    }

    /// <summary>An ending fade's outgoing track closes with what was actually heard.</summary>
    private void CloseFadedLocked(Guid zoneId)
    {
        if (_fading.Remove(zoneId, out var listen))
            WriteLocked(zoneId, listen, "sequence", intent: null);
    }

    /// <summary>Closes a zone's listening; <paramref name="naturalEnd"/> records a sequence end without taking an end intent.</summary>
    private void CloseLocked(Guid zoneId, bool naturalEnd = false)
    {
        if (!_open.Remove(zoneId, out var listen)) return;
        // Taking the intent consumes it, and without one the reason defaults to "stopped".
        var intent = naturalEnd ? null : _intents?.Take(zoneId);
        var reason = naturalEnd ? "sequence" : intent?.Reason ?? "stopped";
        WriteLocked(zoneId, listen, reason, intent);
    }

    private void WriteLocked(Guid zoneId, Listening open, string reason, TrackEndIntents.Intent? intent)
    {
        // Short plays are kept only as skips and flagged Skipped. At 29 seconds, a "stopped" play
        // is dropped and a skip is kept; from 30 seconds every reason is kept.
        var tooShort = open.PlayedSeconds < MinPlayedSeconds;
        if (tooShort && !PlayEndReasons.IsSkip(reason)) return;

        var log = new PlayLog
        {
            ZoneId = zoneId,
            TrackId = open.TrackId,
            TrackTitle = open.Title,
            ArtistName = open.Artist,
            Source = "schedule",
            DurationSeconds = open.DurationSeconds,
            PlayedSeconds = open.PlayedSeconds,
            PlayedAt = open.StartedAt,
            EndReason = reason,
            EndCommandId = reason == "panel_skip" ? intent?.CommandId : null,
            Skipped = tooShort,
            PlaylistId = open.PlaylistId,
            PlaylistName = open.PlaylistName,
            Uploaded = false,
        };
        // Rows form one chain, replaced under the lock, so saves run one at a time in queue order.
        // SaveAsync catches its own failures, which keeps the chain going. Unwrap makes each link
        // wait for the whole async save.
        _writes = _writes.ContinueWith(_ => SaveAsync(log), TaskScheduler.Default).Unwrap();
    }

    private async Task SaveAsync(PlayLog log)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            // A name missing at start is looked up at save time; a failed lookup leaves it null.
            log.PlaylistName ??= await PlaylistNameOrNullAsync(db, log.PlaylistId);
            db.PlayLogs.Add(log);
            await db.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning("Failed to save play log: {Message}", ex.Message);
            return;
        }
        // Subscribers hear of a row only once it is saved.
        try { Recorded?.Invoke(log); }
        catch (Exception ex) { _logger.LogDebug(ex, "Play log Recorded subscriber failed"); }
    }

    private async Task<string?> PlaylistNameOrNullAsync(PlayerDbContext db, Guid? playlistId)
    {
        if (playlistId is not { } id) return null;
        try { return await db.PlaylistNameAsync(id); }
        catch (Exception ex) { _logger.LogDebug(ex, "Play log playlist name read failed"); return null; }
    }
}
