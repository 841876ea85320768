using FenvaLin.Player.Core.Services;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Decorator: while playback is blocked (reconfiguring, restoring, awaiting license, out of
/// license) it suppresses every call that would START audio - nothing gets built or played, it
/// just does not happen this time. Paced by the caller, so no queueing or backlog.
///
/// Calls refused while blocked are suppressed WITHOUT raising <c>TrackEnded</c>: the track, the
/// skip window and the positions stay untouched, so the moment the block clears playback resumes
/// exactly where it broke off.
/// </summary>
public sealed class PlaybackGatedAudioEngine : IAudioEngine
{
    private readonly IAudioEngine _inner;
    private readonly PlaybackBlockState _block;
    private readonly UnplayablePlaylistState _unplayable;
    private readonly ILogger<PlaybackGatedAudioEngine> _logger;

    public PlaybackGatedAudioEngine(IAudioEngine inner, PlaybackBlockState block,
        UnplayablePlaylistState unplayable, ILogger<PlaybackGatedAudioEngine> logger)
    {
        _inner = inner;
        _block = block;
        _unplayable = unplayable;
        _logger = logger;

        // Deferred plays of the inner engine are routed through the gate as well.
        if (inner is IDeferredPlaySource deferred)
            deferred.RouteDeferredPlaysThrough(this);
    }

    /// <summary>
    /// Reads the reason once, so the logged reason is the one the decision was made on. Every
    /// refused call logs a warning of its own.
    /// </summary>
    private bool Blocked(string call)
    {
        var reason = _block.Reason;
        if (reason == PlaybackBlockReason.None) return false;
        _logger.LogWarning("Playback blocked ({Reason}) - {Call} suppressed", reason, call);
        return true;
    }

    /// <summary>
    /// A play aimed at a suspended/deleted playlist must not happen: no stream request, no
    /// off-line copy, no audio.
    /// </summary>
    private bool Unplayable(Guid? playlistId, string call)
    {
        if (playlistId is not { } p || !_unplayable.IsUnplayable(p)) return false;
        _logger.LogWarning("Playlist {PlaylistId} is unplayable (suspended or deleted) - {Call} suppressed", p, call);
        return true;
    }

    /// <summary>
    /// The count check skips the per-zone lookup while no playlist is marked unplayable. This reads
    /// the inner engine directly because this class's GetPlaybackInfo returns null while blocked. A
    /// zone with no PlaylistId is never refused here.
    /// </summary>
    private bool ZoneOnUnplayable(Guid zoneId, string call) =>
        _unplayable.PlaylistIds.Count > 0 && Unplayable(_inner.GetPlaybackInfo(zoneId)?.PlaylistId, call);

    /// <summary>
    /// Blocked is checked first and short-circuits, so a blocked call logs only the block warning
    /// and never reaches the unplayable check or its log.
    /// </summary>
    public Task PlayPlaylistAsync(Guid zoneId, Guid playlistId, int volume, ShuffleRule shuffle, CancellationToken ct = default) =>
        Blocked(nameof(PlayPlaylistAsync)) || Unplayable(playlistId, nameof(PlayPlaylistAsync)) ? Task.CompletedTask
        : _inner.PlayPlaylistAsync(zoneId, playlistId, volume, shuffle, ct);

    public Task StartNewRoundAsync(Guid zoneId, ShuffleRule shuffle, bool cutTrack, CancellationToken ct = default) =>
        Blocked(nameof(StartNewRoundAsync)) || ZoneOnUnplayable(zoneId, nameof(StartNewRoundAsync)) ? Task.CompletedTask
        : _inner.StartNewRoundAsync(zoneId, shuffle, cutTrack, ct);

    /// <summary>
    /// While blocked, the caller gets a null result rather than an AnnouncementPlayResult, so
    /// callers must handle null. There is no unplayable check here because announcements take track
    /// paths, not a playlist.
    /// </summary>
    public Task<AnnouncementPlayResult?> PlayAnnouncementAsync(Guid zoneId, IReadOnlyList<string> trackPaths,
        int volume, CancellationToken ct = default) =>
        Blocked(nameof(PlayAnnouncementAsync)) ? Task.FromResult<AnnouncementPlayResult?>(null)
        : _inner.PlayAnnouncementAsync(zoneId, trackPaths, volume, ct);

    public bool IsAnnouncementPlaying(Guid zoneId) => _inner.IsAnnouncementPlaying(zoneId);

    public Task ResumeZoneAsync(Guid zoneId, CancellationToken ct = default) =>
        Blocked(nameof(ResumeZoneAsync)) || ZoneOnUnplayable(zoneId, nameof(ResumeZoneAsync)) ? Task.CompletedTask
        : _inner.ResumeZoneAsync(zoneId, ct);

    public Task<TrackChangeResult> SkipAsync(Guid zoneId, CancellationToken ct = default) =>
        Refusal(zoneId, TrackStep.Next, nameof(SkipAsync)) is { } refused ? Task.FromResult(refused)
        : _inner.SkipAsync(zoneId, ct);

    public Task<TrackChangeResult> PreviousAsync(Guid zoneId, CancellationToken ct = default) =>
        Refusal(zoneId, TrackStep.Previous, nameof(PreviousAsync)) is { } refused ? Task.FromResult(refused)
        : _inner.PreviousAsync(zoneId, ct);

    /// <summary>
    /// A block takes precedence over an unplayable list. Null means go ahead. A refusal carries the
    /// requested step, so the caller can tell whether Next or Previous was refused.
    /// </summary>
    private TrackChangeResult? Refusal(Guid zoneId, TrackStep step, string call)
    {
        if (Blocked(call)) return TrackChangeResult.Refused(TrackChangeOutcome.Blocked, step);
        if (ZoneOnUnplayable(zoneId, call)) return TrackChangeResult.Refused(TrackChangeOutcome.PlaylistUnplayable, step);
        return null;
    }

    public Task RefreshTracksForPlaylistAsync(Guid playlistId, CancellationToken ct = default) =>
        Blocked(nameof(RefreshTracksForPlaylistAsync)) || Unplayable(playlistId, nameof(RefreshTracksForPlaylistAsync)) ? Task.CompletedTask
        : _inner.RefreshTracksForPlaylistAsync(playlistId, ct);

    // While blocked these report "not playing" WITHOUT stopping anything already running.
    public bool IsZonePlaying(Guid zoneId) => !_block.IsBlocked && _inner.IsZonePlaying(zoneId);

    /// <summary>
    /// Null while blocked, matching IsZonePlaying. The zone's real state in the inner engine is
    /// left untouched.
    /// </summary>
    public ZonePlaybackInfo? GetPlaybackInfo(Guid zoneId) => _block.IsBlocked ? null : _inner.GetPlaybackInfo(zoneId);

    // Never block (initialization) and stop/pause/volume (winding down / already-running
    // playback) always pass through - including a reconfigure already in progress, which must
    // not be refused by the state change it caused itself.
    public Task InitializeAsync(CancellationToken ct = default) => _inner.InitializeAsync(ct);
    public Task StopZoneAsync(Guid zoneId, CancellationToken ct = default) => _inner.StopZoneAsync(zoneId, ct);
    public Task StopMusicAsync(Guid zoneId, CancellationToken ct = default) => _inner.StopMusicAsync(zoneId, ct);
    public Task PauseZoneAsync(Guid zoneId, CancellationToken ct = default) => _inner.PauseZoneAsync(zoneId, ct);
    public Task SetVolumeAsync(Guid zoneId, int volume, CancellationToken ct = default) => _inner.SetVolumeAsync(zoneId, volume, ct);
    public Task DuckVolumeAsync(Guid zoneId, int duckVolume, int fadeDurationMs = 500, CancellationToken ct = default) =>
        _inner.DuckVolumeAsync(zoneId, duckVolume, fadeDurationMs, ct);
    public Task RestoreVolumeAsync(Guid zoneId, int fadeDurationMs = 500, CancellationToken ct = default) =>
        _inner.RestoreVolumeAsync(zoneId, fadeDurationMs, ct);
    public Task SetAnnouncementVolumeAsync(Guid zoneId, int volume, CancellationToken ct = default) =>
        _inner.SetAnnouncementVolumeAsync(zoneId, volume, ct);
    public Task StopAllAsync(CancellationToken ct = default) => _inner.StopAllAsync(ct);
    public Task ReconfigureZoneAudioAsync(Guid zoneId, string newDeviceName, string? newAudioOutput, CancellationToken ct = default) =>
        _inner.ReconfigureZoneAudioAsync(zoneId, newDeviceName, newAudioOutput, ct);
    public bool IsZoneDeviceDisconnected(Guid zoneId) => _inner.IsZoneDeviceDisconnected(zoneId);
    public ZoneOutputHold? GetOutputHold(Guid zoneId) => _inner.GetOutputHold(zoneId);

    // Zone-local state (no BASS): always pass through, regardless of a block.
    public Task SetLoopAsync(Guid zoneId, ZoneLoop loop, CancellationToken ct = default) => _inner.SetLoopAsync(zoneId, loop, ct);
    public ZoneLoop GetLoop(Guid zoneId) => _inner.GetLoop(zoneId);
    public bool IsZoneTracksUnplayable(Guid zoneId) => _inner.IsZoneTracksUnplayable(zoneId);
    public bool IsZoneResident(Guid zoneId) => _inner.IsZoneResident(zoneId);

    // The device health monitor always passes through.
    public void StartDeviceHealthMonitor() => _inner.StartDeviceHealthMonitor();
    public void StopDeviceHealthMonitor() => _inner.StopDeviceHealthMonitor();

    // Events of the inner engine pass through unchanged.
    public event Action<Guid, Guid>? TrackStarted
    {
        add => _inner.TrackStarted += value;
        remove => _inner.TrackStarted -= value;
    }
    public event Action<Guid, Guid>? TrackEnded
    {
        add => _inner.TrackEnded += value;
        remove => _inner.TrackEnded -= value;
    }
    public event Action<Guid, int, string>? DeviceLost
    {
        add => _inner.DeviceLost += value;
        remove => _inner.DeviceLost -= value;
    }
    public event Action<Guid, int, string>? DeviceRestored
    {
        add => _inner.DeviceRestored += value;
        remove => _inner.DeviceRestored -= value;
    }

    public void Dispose() { } // the inner engine is not disposed here
}
