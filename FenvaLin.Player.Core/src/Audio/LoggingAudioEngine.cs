/*
 * Simulates the audio engine by keeping per-zone playback flags in memory and logging each call,
 * with no device or decoder behind it. Every state change runs under one lock and reads or creates
 * the zone's entry through GetOrCreateZone, while the log line is written after the lock is
 * released. Play, stop, pause, volume and duck calls change the entry, and the query methods
 * answer from it, so callers see consistent playing, paused and volume state. Announcements, track
 * steps and reconfiguration are only logged or timed, and report that nothing was played.
 */
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Stub implementation that logs all audio operations without actually playing audio.
/// Used until BASS.NET or miniaudio native binaries are properly integrated.
/// </summary>
public class LoggingAudioEngine : IAudioEngine
{
    private readonly ILogger<LoggingAudioEngine> _logger;
    /// <summary>
    /// Entries are created on first use by any state-changing call and are never removed, so
    /// stopping a zone keeps its entry.
    /// </summary>
    private readonly Dictionary<Guid, ZoneState> _zones = new();
    /// <summary>
    /// Guards _zones and every ZoneState in it; logging stays outside the lock so a slow logger
    /// never holds it.
    /// </summary>
    private readonly Lock _lock = new();
    /// <summary>
    /// Mutable flags for one zone; IsPlaying stays true while paused, so "audible" means IsPlaying
    /// and not IsPaused.
    /// </summary>
    private sealed class ZoneState
    {
        public Guid? PlaylistId { get; set; }
        public bool IsPlaying { get; set; }
        public bool IsPaused { get; set; }
        public bool IsDucked { get; set; }
        public int Volume { get; set; } = 100;
        /// <summary>
        /// Volume saved at the first duck, so a restore can bring it back.
        /// </summary>
        public int OriginalVolume { get; set; } = 100;
    }

    public LoggingAudioEngine(ILogger<LoggingAudioEngine> logger)
    {
        _logger = logger;
    }

    public event Action<Guid, Guid>? TrackStarted;
    public event Action<Guid, Guid>? TrackEnded;
    public event Action<Guid, int, string>? DeviceLost;
    public event Action<Guid, int, string>? DeviceRestored;

    public Task InitializeAsync(CancellationToken ct = default)
    {
        _logger.LogInformation("[Audio] Engine initialized (logging stub - no real audio)");
        return Task.CompletedTask;
    }

    public Task PlayPlaylistAsync(Guid zoneId, Guid playlistId, int volume,
        ShuffleRule shuffle, CancellationToken ct = default)
    {
        lock (_lock)
        {
            // A replayed zone that is still ducked stays ducked, so a later restore returns
            // OriginalVolume rather than this new volume.
            var zone = GetOrCreateZone(zoneId);
            zone.PlaylistId = playlistId;
            zone.Volume = volume;
            zone.IsPaused = false;
            zone.IsPlaying = true;
        }
        _logger.LogInformation("[Audio] Zone {ZoneId}: Playing playlist {PlaylistId} at volume {Volume} (shuffle={Shuffle})",
            Short(zoneId), Short(playlistId), volume, shuffle);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Changes no state, so shuffle and cut flags only reach the log.
    /// </summary>
    public Task StartNewRoundAsync(Guid zoneId, ShuffleRule shuffle, bool cutTrack,
        CancellationToken ct = default)
    {
        _logger.LogInformation("[Audio] Zone {ZoneId}: New round (shuffle={Shuffle}, cut={Cut})",
            Short(zoneId), shuffle, cutTrack);
        return Task.CompletedTask;
    }

    public Task StopMusicAsync(Guid zoneId, CancellationToken ct = default)
        => StopZoneAsync(zoneId, ct);

    public Task StopZoneAsync(Guid zoneId, CancellationToken ct = default)
    {
        lock (_lock)
        {
            var zone = GetOrCreateZone(zoneId);
            zone.IsPlaying = false;
            zone.IsPaused = false;
            // Clearing the playlist here, unlike StopAllAsync, leaves GetPlaybackInfo with nothing
            // to report until the next play.
            zone.PlaylistId = null;
        }
        _logger.LogInformation("[Audio] Zone {ZoneId}: Stopped", Short(zoneId));
        return Task.CompletedTask;
    }

    public Task PauseZoneAsync(Guid zoneId, CancellationToken ct = default)
    {
        // Pausing an unknown zone creates an entry with IsPlaying false and IsPaused true, which
        // every query treats as not playing.
        lock (_lock) { GetOrCreateZone(zoneId).IsPaused = true; }
        _logger.LogInformation("[Audio] Zone {ZoneId}: Paused", Short(zoneId));
        return Task.CompletedTask;
    }

    public Task ResumeZoneAsync(Guid zoneId, CancellationToken ct = default)
    {
        lock (_lock) { GetOrCreateZone(zoneId).IsPaused = false; }
        _logger.LogInformation("[Audio] Zone {ZoneId}: Resumed", Short(zoneId));
        return Task.CompletedTask;
    }

    public Task SetVolumeAsync(Guid zoneId, int volume, CancellationToken ct = default)
    {
        // Setting volume while ducked changes the current level only; RestoreVolumeAsync still
        // returns the saved OriginalVolume.
        lock (_lock) { GetOrCreateZone(zoneId).Volume = volume; }
        _logger.LogInformation("[Audio] Zone {ZoneId}: Volume set to {Volume}",
            Short(zoneId), volume);
        return Task.CompletedTask;
    }

    public Task DuckVolumeAsync(Guid zoneId, int duckVolume, int fadeDurationMs = 500,
        CancellationToken ct = default)
    {
        lock (_lock)
        {
            var zone = GetOrCreateZone(zoneId);
            // The volume in force at the moment of the first duck is saved, and RestoreVolumeAsync
            // brings it back.
            if (!zone.IsDucked)
                zone.OriginalVolume = zone.Volume;
            zone.Volume = duckVolume;
            zone.IsDucked = true;
        }
        _logger.LogInformation("[Audio] Zone {ZoneId}: Ducked to volume {DuckVol} (fade {FadeMs}ms)",
            Short(zoneId), duckVolume, fadeDurationMs);
        return Task.CompletedTask;
    }

    public Task RestoreVolumeAsync(Guid zoneId, int fadeDurationMs = 500,
        CancellationToken ct = default)
    {
        lock (_lock)
        {
            var zone = GetOrCreateZone(zoneId);
            // Restoring a zone that is not ducked leaves the volume as it is but still logs.
            if (zone.IsDucked)
            {
                zone.Volume = zone.OriginalVolume;
                zone.IsDucked = false;
            }
        }
        _logger.LogInformation("[Audio] Zone {ZoneId}: Volume restored (fade {FadeMs}ms)",
            Short(zoneId), fadeDurationMs);
        return Task.CompletedTask;
    }

    public Task SetAnnouncementVolumeAsync(Guid zoneId, int volume,
        CancellationToken ct = default)
    {
        _logger.LogInformation("[Audio] Zone {ZoneId}: Announcement volume set to {Volume}",
            Short(zoneId), volume);
        return Task.CompletedTask;
    }

    public async Task<AnnouncementPlayResult?> PlayAnnouncementAsync(Guid zoneId,
        IReadOnlyList<string> trackPaths, int volume, CancellationToken ct = default)
    {
        _logger.LogInformation("[Audio] Zone {ZoneId}: Playing {Count} announcement track(s) at volume {Vol}",
            Short(zoneId), trackPaths.Count, volume);

        foreach (var path in trackPaths)
        {
            // Cancellation is checked before each track, and Task.Delay also observes ct, so a
            // cancel during the delay ends the call with an OperationCanceledException instead of
            // the completion log.
            if (ct.IsCancellationRequested) break;
            var trackName = Path.GetFileName(path);
            _logger.LogInformation("[Audio] Zone {ZoneId}: Announcement track: {File}",
                Short(zoneId), trackName);
            // About 100 ms per track, so three paths take roughly 300 ms.
            await Task.Delay(100, ct); // Simulate playback
        }

        _logger.LogInformation("[Audio] Zone {ZoneId}: Announcement playback complete", Short(zoneId));
        // The stub resolves nothing, so nothing can have been played back.
        return null;
    }

    public Task<TrackChangeResult> SkipAsync(Guid zoneId, CancellationToken ct = default)
        => Step(zoneId, TrackStep.Next);

    public Task<TrackChangeResult> PreviousAsync(Guid zoneId, CancellationToken ct = default)
        => Step(zoneId, TrackStep.Previous);

    /// <summary>
    /// Shared by skip and previous; an unknown or stopped zone yields NoMusic, while a paused zone
    /// still counts as playing and yields Changed.
    /// </summary>
    private Task<TrackChangeResult> Step(Guid zoneId, TrackStep step)
    {
        bool playing;
        lock (_lock)
            playing = _zones.TryGetValue(zoneId, out var zs) && zs.IsPlaying;

        _logger.LogInformation("[Audio] Zone {ZoneId}: Track step {Step} ({Result})",
            Short(zoneId), step, playing ? "changed" : "nothing playing");
        return Task.FromResult(new TrackChangeResult(
            playing ? TrackChangeOutcome.Changed : TrackChangeOutcome.NoMusic, step, null, null));
    }

    public Task StopAllAsync(CancellationToken ct = default)
    {
        lock (_lock)
        {
            // Only the playing and paused flags are cleared; playlist ids and volumes survive for
            // every zone.
            foreach (var z in _zones.Values)
            {
                z.IsPlaying = false;
                z.IsPaused = false;
            }
        }
        _logger.LogInformation("[Audio] All zones stopped (standby)");
        return Task.CompletedTask;
    }

    public Task ReconfigureZoneAudioAsync(Guid zoneId, string? newDeviceName,
        string? newAudioOutput, CancellationToken ct = default)
    {
        // Null arguments are logged as "Default" and "Stereo"; the zone's entry is not touched.
        _logger.LogInformation("[Audio] Zone {ZoneId}: Reconfigure - device={Device}, output={Output}",
            Short(zoneId), newDeviceName ?? "Default", newAudioOutput ?? "Stereo");
        return Task.CompletedTask;
    }

    public Task RefreshTracksForPlaylistAsync(Guid playlistId, CancellationToken ct = default)
    {
        return Task.CompletedTask;
    }

    public bool IsAnnouncementPlaying(Guid zoneId) => false;

    public bool IsZonePlaying(Guid zoneId)
    {
        lock (_lock)
            return _zones.TryGetValue(zoneId, out var z) && z.IsPlaying && !z.IsPaused;
    }

    public ZonePlaybackInfo? GetPlaybackInfo(Guid zoneId)
    {
        lock (_lock)
        {
            // A zone that was never created or has been stopped yields null; a paused zone yields
            // info with its IsPaused flag set.
            if (!_zones.TryGetValue(zoneId, out var zs) || !zs.IsPlaying)
                return null;
            return new ZonePlaybackInfo(
                zoneId, null, null, null, null, null, null, null,
                zs.PlaylistId, null, zs.Volume, 0, 0, 0, 0, zs.IsPaused,
                null, null, null, null);
        }
    }

    public bool IsZoneDeviceDisconnected(Guid zoneId) => false;

    public Task SetLoopAsync(Guid zoneId, ZoneLoop loop, CancellationToken ct = default)
    {
        _logger.LogInformation("[Audio] Zone {ZoneId}: Loop of {Count} list(s)", Short(zoneId), loop.Lists.Count);
        return Task.CompletedTask;
    }

    public ZoneLoop GetLoop(Guid zoneId) => ZoneLoop.Empty;

    public bool IsZoneTracksUnplayable(Guid zoneId) => false;

    /// <summary>
    /// Resident follows GetPlaybackInfo, so it is true exactly while IsPlaying is set, paused or
    /// not.
    /// </summary>
    public bool IsZoneResident(Guid zoneId) => GetPlaybackInfo(zoneId) != null;

    public ZoneOutputHold? GetOutputHold(Guid zoneId) => null;

    public void StartDeviceHealthMonitor() { }
    public void StopDeviceHealthMonitor() { }

    public void Dispose()
    {
        // The stub has no native resources.
    }

    /// <summary>
    /// Not locked itself; every caller already holds _lock, so the lookup and the insert cannot
    /// race.
    /// </summary>
    private ZoneState GetOrCreateZone(Guid zoneId)
    {
        if (!_zones.TryGetValue(zoneId, out var zone))
        {
            zone = new ZoneState();
            _zones[zoneId] = zone;
        }
        return zone;
    }

    /// <summary>
    /// Keeps the first eight characters of the default GUID form, the first hyphen-free group, to
    /// shorten log lines.
    /// </summary>
    private static string Short(Guid id) => id.ToString()[..8];
}
