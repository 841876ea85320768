namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The device-side playback engine: one logical engine driving the audio of
/// every active zone.
/// </summary>
public interface IAudioEngine : IDisposable
{
    /// <summary>Initializes the audio engine (idempotent).</summary>
    Task InitializeAsync(CancellationToken ct = default);

    /// <summary>
    /// Assigns (or replaces) a zone's playlist and starts playing it at
    /// <paramref name="volume"/> under <paramref name="shuffle"/>.
    /// </summary>
    Task PlayPlaylistAsync(
        Guid zoneId, Guid playlistId, int volume, ShuffleRule shuffle,
        CancellationToken ct = default);

    /// <summary>
    /// Starts a fresh round over the zone's current playlist;
    /// <paramref name="cutTrack"/> decides whether the current track is cut.
    /// </summary>
    Task StartNewRoundAsync(
        Guid zoneId, ShuffleRule shuffle, bool cutTrack,
        CancellationToken ct = default);

    /// <summary>Sets the zone's loop mode.</summary>
    Task SetLoopAsync(Guid zoneId, ZoneLoop loop, CancellationToken ct = default);

    /// <summary>The zone's current loop mode.</summary>
    ZoneLoop GetLoop(Guid zoneId);

    /// <summary>Stops a zone.</summary>
    Task StopZoneAsync(Guid zoneId, CancellationToken ct = default);

    /// <summary>Stops a zone's music.</summary>
    Task StopMusicAsync(Guid zoneId, CancellationToken ct = default);

    /// <summary>Pauses a zone.</summary>
    Task PauseZoneAsync(Guid zoneId, CancellationToken ct = default);

    /// <summary>Resumes a paused zone.</summary>
    Task ResumeZoneAsync(Guid zoneId, CancellationToken ct = default);

    /// <summary>Sets the zone's output level (0–100%).</summary>
    Task SetVolumeAsync(Guid zoneId, int volume, CancellationToken ct = default);

    /// <summary>
    /// Duck the zone's output to <paramref name="duckVolume"/> over
    /// <paramref name="fadeDurationMs"/> milliseconds.
    /// </summary>
    Task DuckVolumeAsync(
        Guid zoneId, int duckVolume, int fadeDurationMs = 500,
        CancellationToken ct = default);

    /// <summary>Restore the zone's output to the level saved before DuckVolumeAsync.</summary>
    Task RestoreVolumeAsync(
        Guid zoneId, int fadeDurationMs = 500, CancellationToken ct = default);

    /// <summary>
    /// Plays an announcement's track files at <paramref name="volume"/>%,
    /// returning when the whole sequence has played.
    /// </summary>
    Task<AnnouncementPlayResult?> PlayAnnouncementAsync(
        Guid zoneId, IReadOnlyList<string> trackPaths, int volume,
        CancellationToken ct = default);

    /// <summary>Changes the level of a zone's playing announcement.</summary>
    Task SetAnnouncementVolumeAsync(
        Guid zoneId, int volume,
        CancellationToken ct = default);

    /// <summary>True while the zone has an announcement sequence playing.</summary>
    bool IsAnnouncementPlaying(Guid zoneId);

    /// <summary>Skips to the zone's next track.</summary>
    Task<TrackChangeResult> SkipAsync(Guid zoneId, CancellationToken ct = default);

    /// <summary>Steps back to the zone's previous track.</summary>
    Task<TrackChangeResult> PreviousAsync(Guid zoneId, CancellationToken ct = default);

    /// <summary>Stops every zone — application shutdown path.</summary>
    Task StopAllAsync(CancellationToken ct = default);

    /// <summary>
    /// Moves a zone's playback to <paramref name="newDeviceName"/> and
    /// <paramref name="newAudioOutput"/>.
    /// </summary>
    Task ReconfigureZoneAudioAsync(
        Guid zoneId, string newDeviceName, string? newAudioOutput,
        CancellationToken ct = default);

    /// <summary>
    /// The playlist's tracks changed: zones playing it rebuild their queue.
    /// </summary>
    Task RefreshTracksForPlaylistAsync(Guid playlistId, CancellationToken ct = default);

    /// <summary>Whether the zone's music is playing.</summary>
    bool IsZonePlaying(Guid zoneId);

    /// <summary>Snapshot of a zone's playback state for the dashboard.</summary>
    ZonePlaybackInfo? GetPlaybackInfo(Guid zoneId);

    /// <summary>Fired when a zone's current track begins playing.</summary>
    event Action<Guid /*zoneId*/, Guid /*trackId*/>? TrackStarted;

    /// <summary>Fired when a zone's current track ends.</summary>
    event Action<Guid /*zoneId*/, Guid /*trackId*/>? TrackEnded;

    /// <summary>A zone's output device disappeared.</summary>
    event Action<Guid /*zoneId*/, int /*deviceIndex*/, string /*deviceName*/>? DeviceLost;

    /// <summary>A disconnected zone's output device came back.</summary>
    event Action<Guid /*zoneId*/, int /*deviceIndex*/, string /*deviceName*/>? DeviceRestored;

    /// <summary>True while the zone is in the disconnected state awaiting its device's return.</summary>
    bool IsZoneDeviceDisconnected(Guid zoneId);

    /// <summary>The output hold recorded for the zone.</summary>
    ZoneOutputHold? GetOutputHold(Guid zoneId);

    /// <summary>
    /// True when the zone is out of music because its playlist could not be
    /// realized as playable tracks.
    /// </summary>
    bool IsZoneTracksUnplayable(Guid zoneId);

    /// <summary>Whether a zone has a resident stream, regardless of play/pause state.</summary>
    bool IsZoneResident(Guid zoneId);

    /// <summary>Starts watching the output devices.</summary>
    void StartDeviceHealthMonitor();

    /// <summary>Stops watching the output devices.</summary>
    void StopDeviceHealthMonitor();
}
