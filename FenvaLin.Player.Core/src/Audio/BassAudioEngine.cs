using System.Runtime.InteropServices;
using FenvaLin.Player.Core.Data;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using Un4seen.Bass.AddOn.Mix;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Zone-based audio engine built on the Bass.Net / BassMix.Net NuGet wrappers.
/// ZoneContext holds all BASS handles; SchedulePlayer manages multi-track playback.
/// </summary>
public partial class BassAudioEngine : IAudioEngine, IDisposable, IDeferredPlaySource, IZoneOutputControl
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly BassSoundDeviceService _soundDevices;
    private readonly ILogger<BassAudioEngine> _logger;
    private bool _initialized;
    private IAudioEngine _deferredPlays;
    private readonly DeviceHealthMonitor _health;
    private readonly PlaylistSwitchBook _switches;
    private readonly TrackEndIntents? _endIntents;

    // ── Zone contexts ──────────────────────────────────────────────────

    private class ZoneContext
    {
        private bool _isPaused;
        private SchedulePlayer? _schedule;

        public Guid ZoneId { get; init; }
        /// <summary>
        /// -1 for a stub created by WaitForDevice.
        /// </summary>
        public int DeviceIndex { get; set; }
        public int SpeakerCount { get; set; } = 2;
        public string? AudioOutput { get; set; }
        public string? AgcPreset { get; set; }
        public float[,]? OutputMatrix { get; set; }
        /// <summary>
        /// True when playback is paused (by user or because the zone's device is
        /// unplugged). Mirrored onto the live SchedulePlayer so a pause applied
        /// while a track is loading is never lost.
        /// </summary>
        public bool IsPaused
        {
            get => _isPaused;
            set
            {
                _isPaused = value;
                // The field is written first, so a schedule assigned later still picks up the
                // value through the Schedule setter.
                if (_schedule != null)
                    _schedule.Paused = value;
            }
        }
        /// <summary>
        /// Zero marks a stub waiting for its device, or a zone whose mixer could not be built. Most
        /// paths test it before any BASS call.
        /// </summary>
        public int MasterMixer { get; set; }
        public int FxDampHandle { get; set; }
        public int FxCompressorHandle { get; set; }
        public SchedulePlayer? Schedule
        {
            get => _schedule;
            set
            {
                _schedule = value;
                // A schedule created after a pause (or just before one applies)
                // must start paused too.
                if (value != null)
                    value.Paused = _isPaused;
            }
        }
        public AnnouncementPlayer? Announcement { get; set; }
        /// <summary>
        /// The outgoing music of a requested playlist change: a schedule
        /// that has left the zone and keeps playing while the changed one loads,
        /// so the old list is not cut off before the change takes effect.
        /// </summary>
        public SchedulePlayer? FadingOut { get; set; }

        /// <summary>
        /// The device the user chose for this zone, even when that device is
        /// gone. Kept so a zone held without an output never displays another
        /// device's playlist, and so the zone resumes on its own device when it
        /// is plugged in again.
        /// </summary>
        public string? RequestedDeviceName { get; set; }

        /// <summary>
        /// A play request (playlist, volume, shuffle) that arrived while the
        /// zone's output was not there. It is kept so the zone can restart the
        /// same track list automatically once the device comes back.
        /// </summary>
        public (Guid Playlist, int Volume, ShuffleRule Shuffle)? PendingPlay { get; set; }

        /// <summary>
        /// True when the zone was playing (or fully held) at the moment its
        /// output disappeared, so the hold displays the music rather than
        /// "ready, nothing playing yet".
        /// </summary>
        public bool PausedBeforeLoss { get; set; }
    }

    // ── Announcement ───────────────────────────────────────────────────

    /// <summary>
    /// Plays an announcement in the zone through its master mixer, building
    /// the mixer when the zone has none yet.
    /// </summary>
    public async Task<AnnouncementPlayResult?> PlayAnnouncementAsync(
        Guid zoneId, IReadOnlyList<string> trackPaths, int volume, CancellationToken ct = default)
    {
        if (!_initialized) return null;

        // Load the zone's audio configuration from the database.
        var (deviceName, audioOutput, agcPreset, fadeDuration) = await GetZoneAudioConfigAsync(zoneId);

        // -1 when the name does not resolve; the zero speaker count set for it is never used to
        // build a mixer.
        int deviceIndex = _soundDevices.GetDeviceIndex(deviceName, fallbackToDefault: false);
        int speakerCount = deviceIndex == -1 ? 0 : _soundDevices.GetSpeakerCount(deviceIndex);

        ZoneContext ctx;
        AnnouncementPlayer player;
        // The database read and device lookup stay outside the lock, because a lock statement
        // cannot contain an await.
        lock (_lock)
        {
            // Reuse the zone's master mixer when present, otherwise build one.
            if (!_zones.TryGetValue(zoneId, out ctx!))
            {
                if (deviceIndex == -1)
                {
                    _logger.LogWarning("[BASS] Zone {Zone}: configured device '{Device}' not present - cannot play announcement",
                        Short(zoneId), deviceName ?? "(unset)");
                    return null;
                }
                ctx = EnsureZone(zoneId, deviceIndex, speakerCount, audioOutput, agcPreset)!;
                if (ctx == null)
                {
                    _logger.LogWarning("[BASS] Zone {Zone}: device {Idx} is not open - cannot play announcement",
                        Short(zoneId), deviceIndex);
                    return null;
                }
            }

            // MasterMixer is zero for a stub or for a context whose mixer could not be created in
            // EnsureZone.
            if (ctx.MasterMixer == 0 || HasNoOutput(zoneId, ctx))
            {
                // No output - nothing to announce to. Destroying the mixer too
                // would just force a rebuild the moment the device returns.
                _logger.LogWarning("[BASS] Zone {Zone}: No output - cannot play announcement", Short(zoneId));
                // A loss is noted only once per device until it is cleared.
                if (IsOutputLost(ctx) && !_lostOutputs.Contains(ctx.DeviceIndex))
                    _lostOutputs.NoteLoss(ctx.DeviceIndex, _soundDevices.GetDeviceTable());
                // A zone built above just for this announcement is not left behind with an idle
                // mixer.
                DropIfOnlyAnnouncement(zoneId, ctx);
                return null;
            }

            // Replace any previous announcement player.
            ctx.Announcement?.Dispose();
            ctx.Announcement = null;

            player = new AnnouncementPlayer(zoneId, _logger);
            if (!player.AttachToMaster(ctx.MasterMixer, ctx.DeviceIndex, ctx.OutputMatrix))
            {
                _logger.LogWarning("[BASS] Zone {Zone}: Announcement player attach failed", Short(zoneId));
                player.Dispose();
                DropIfOnlyAnnouncement(zoneId, ctx);
                return null;
            }

            ctx.Announcement = player;
        }

        try
        {
            return await player.PlayAsync(trackPaths, volume, ct);
        }
        finally
        {
            // The cleanup runs as a continuation, not inline with the completing play.
            await Task.Yield();
            // A cancelled announcement skips the drain wait and is torn down at once.
            if (!ct.IsCancellationRequested)
                await LetOutputDrainAsync(zoneId, ctx, player);

            lock (_lock)
            {
                // A later announcement may have replaced this player. That announcement disposed
                // it and now owns the zone's cleanup, so nothing is released here.
                if (ReferenceEquals(ctx.Announcement, player))
                {
                    player.Dispose();
                    ctx.Announcement = null;
                    DropIfOnlyAnnouncement(zoneId, ctx);
                }
            }
        }
    }

    /// <summary>
    /// With the 20 ms poll below, this allows about 100 checks.
    /// </summary>
    static readonly TimeSpan OutputDrainLimit = TimeSpan.FromSeconds(2);

    /// <summary>
    /// Keeps the announcement's output attached until its last samples have been
    /// played back, so the tail end of the clip is audible rather than being
    /// clipped the instant the announcement ends. Gives up after a short limit.
    /// </summary>
    async Task LetOutputDrainAsync(Guid zoneId, ZoneContext ctx, AnnouncementPlayer player)
    {
        // Draining stops once another announcement replaces this one, music joins the zone, or the
        // output goes.
        bool StillDraining() =>
            ReferenceEquals(ctx.Announcement, player) && HoldsOnlyAnnouncement(ctx) && !HasNoOutput(zoneId, ctx);

        int mixer;
        long rendered;
        lock (_lock)
        {
            if (!StillDraining())
                return;

            mixer = ctx.MasterMixer;
            // BASS_POS_DECODE is what the mixer has produced so far, including data still
            // buffered. The loop waits until the played position (BASS_POS_BYTES) has reached it.
            rendered = Bass.BASS_ChannelGetPosition(mixer, BASSMode.BASS_POS_DECODE);
        }

        var limit = DateTimeOffset.UtcNow + OutputDrainLimit;
        while (DateTimeOffset.UtcNow < limit)
        {
            lock (_lock)
            {
                if (!StillDraining()
                    || ZoneOutputHealth.OutputHasPlayed(Bass.BASS_ChannelGetPosition(mixer, BASSMode.BASS_POS_BYTES), rendered))
                    break;
            }

            // The delay is outside the lock so other calls are not held back while the tail plays
            // out.
            await Task.Delay(20);
        }
    }

    /// <summary>
    /// Drops a zone whose only remaining content was its announcement. A zone
    /// must not be left holding an empty master mixer — that reads as "nothing
    /// playing" and leaves a device claimed that nothing else can be pointed at.
    /// Caller must hold <see cref="_lock"/>.
    /// </summary>
    void DropIfOnlyAnnouncement(Guid zoneId, ZoneContext ctx)
    {
        // A zone with music still fading out is kept; DropWhenFadedAsync removes it once the fade
        // ends.
        if (!HoldsOnlyAnnouncement(ctx) || ctx.FadingOut != null) return;
        // The zone may have been removed and rebuilt while the announcement played. Dropping here
        // would then destroy the newer context.
        if (!_zones.TryGetValue(zoneId, out var current) || !ReferenceEquals(current, ctx)) return;

        DestroyZone(ctx);
        _zones.Remove(zoneId);
        // Dropped from the held set too, so the stale zone is not reported as disconnected.
        _devicePausedZones.Remove(zoneId);
    }

    /// <summary>
    /// Changes the volume of the zone's announcement while it is being played.
    /// A value of zero mutes it. No-op when the zone is not announcing.
    /// </summary>
    public Task SetAnnouncementVolumeAsync(Guid zoneId, int volume, CancellationToken ct = default)
    {
        lock (_lock)
        {
            if (_zones.TryGetValue(zoneId, out var ctx))
                ctx.Announcement?.SetVolume(volume);
        }
        return Task.CompletedTask;
    }

    /// <summary>True while the zone is playing an announcement.</summary>
    public bool IsAnnouncementPlaying(Guid zoneId)
    {
        lock (_lock)
            return _zones.TryGetValue(zoneId, out var ctx) && ctx.Announcement != null;
    }

    public event Action<Guid, Guid>? TrackStarted;
    public event Action<Guid, Guid>? TrackEnded;
    public event Action<Guid, int, string>? DeviceLost;
    public event Action<Guid, int, string>? DeviceRestored;

    private readonly Dictionary<Guid, ZoneContext> _zones = new();
    private readonly Lock _lock = new();
    readonly LostOutputs _lostOutputs = new(TimeProvider.System, OperatingSystem.IsLinux());
    // Zones held because their output device is gone or not open.
    private readonly HashSet<Guid> _devicePausedZones = new();
    // Where each zone's schedule stood when its output left — the playlist and the
    // position — so the zone resumes on the track it left off instead of
    // starting over. Looked up by the playlist a zone asks for, so switching
    // back to a list picks its position up and switching away starts it fresh.
    private readonly Dictionary<Guid, (Guid Playlist, Guid Track, int Position, ShuffleRule Shuffle)> _resumeAt = new();
    // Zone rebuilds in progress, one per zone, so a stop can cancel them.
    readonly ZoneRebuilds _rebuilds = new();
    // A zone's duck level after a duck/restore round trip. A zone rebuilt for
    // any other reason must reopen at the duck level, not at full volume — the
    // mixer-level Restore gain has no idea it was passed through a rebuild.
    // Removed on Restore, so a zone that was not ducked keeps its own volume.
    private readonly Dictionary<Guid, int> _ducked = new();
    // A zone's loop — the lists its walk runs through when the next playlist is
    // out of playable tracks. Set from the loop service between walks; the
    // engine is where a zone's own walk lives, so it is where the loop goes.
    private readonly Dictionary<Guid, ZoneLoop> _loops = new();

    // ── Construction ───────────────────────────────────────────────────

    public BassAudioEngine(
        IServiceScopeFactory scopeFactory,
        ISoundDeviceService soundDevices,
        ILogger<BassAudioEngine> logger,
        PlaylistSwitchBook? switches = null,
        TrackEndIntents? endIntents = null)
    {
        _scopeFactory = scopeFactory;
        // The engine uses BASS-specific members such as the device table, reinit and select. Any
        // other ISoundDeviceService makes this cast throw.
        _soundDevices = (BassSoundDeviceService)soundDevices;
        _logger = logger;
        _endIntents = endIntents;

        // Self-issued plays go through this engine until RouteDeferredPlaysThrough supplies
        // another surface.
        _deferredPlays = this;

        _health = new DeviceHealthMonitor(this, logger);
        _switches = switches ?? new PlaylistSwitchBook(TimeProvider.System, null);
        // The switch book reads playing lists through a method that takes _lock.
        _switches.ReadPlayingFrom(PlayingPlaylistIds);
    }

    /// <summary>
    /// Routes the self-issued play/stop calls (auto-recovery, pending queued
    /// switch) through a deferring surface.
    /// </summary>
    public void RouteDeferredPlaysThrough(IAudioEngine surface) => _deferredPlays = surface;

    // ── Initialization ─────────────────────────────────────────────────

    public async Task InitializeAsync(CancellationToken ct = default)
    {
        // _initialized stays false when no device was found, so a later call can try again.
        if (_initialized) return;

        // The device list stays empty until the library has opened the devices.
        await _soundDevices.InitializeAsync(ct);
        var devices = _soundDevices.GetSoundDevices();
        if (devices.Count == 0)
        {
            _logger.LogWarning("[BASS] No sound devices available - audio engine disabled");
            return;
        }

        _initialized = true;
        _logger.LogInformation("[BASS] Audio engine initialized with {Count} device(s)", devices.Count);
    }

    // ── Playback control ───────────────────────────────────────────────

    public bool IsZonePlaying(Guid zoneId)
    {
        lock (_lock)
        {
            // The pattern "is not false" is true when there is no schedule or it has a track. A
            // zone without a schedule but with a playing mixer counts as playing, unless it holds
            // only an announcement.
            return _zones.TryGetValue(zoneId, out var ctx)
                && ctx.MasterMixer != 0
                && !ctx.IsPaused
                && !HoldsOnlyAnnouncement(ctx)
                && ctx.Schedule?.HasTrack is not false
                && Bass.BASS_ChannelIsActive(ctx.MasterMixer) == BASSActive.BASS_ACTIVE_PLAYING;
        }
    }

    public ZonePlaybackInfo? GetPlaybackInfo(Guid zoneId)
    {
        lock (_lock)
        {
            if (!_zones.TryGetValue(zoneId, out var ctx)) return null;
            var schedule = ctx.Schedule;
            // No info is reported for a zone without a current track, including an
            // announcement-only zone.
            if (schedule == null || !schedule.HasTrack) return null;

            var (pos, len) = schedule.GetPosition();
            var track = schedule.CurrentTrack;
            return new ZonePlaybackInfo(
                ZoneId: zoneId,
                TrackId: track?.Id,
                TrackTitle: track?.Title,
                ArtistName: track?.Artist,
                Album: track?.Album,
                CoverUrl: track?.CoverUrl,
                Genre: track?.PrimaryGenre,
                Bpm: track?.Bpm,
                PlaylistId: schedule.PlaylistId,
                PlaylistName: null,
                Volume: schedule.Volume,
                PositionSeconds: pos,
                DurationSeconds: len,
                TrackIndex: schedule.TrackIndex,
                TotalTracks: schedule.TotalTracks,
                IsPaused: ctx.IsPaused,
                Order: schedule.Order,
                Switch: _switches.Pending(zoneId),
                Outgoing: schedule.GetOutgoing(),
                Loop: [.. schedule.Loop.Select(l => l.PlaylistId)]);
        }
    }

    public bool IsZoneDeviceDisconnected(Guid zoneId)
    {
        lock (_lock)
        {
            // A held stub has no mixer, so only the held set can report it.
            if (_devicePausedZones.Contains(zoneId)) return true;
            // The mixer can survive device loss, but it no longer outputs audio.
            return _zones.TryGetValue(zoneId, out var ctx) && IsOutputLost(ctx);
        }
    }

    public ZoneOutputHold? GetOutputHold(Guid zoneId)
    {
        lock (_lock)
        {
            if (!_zones.TryGetValue(zoneId, out var ctx) || !HasNoOutput(zoneId, ctx)) return null;
            return ZoneOutputHealth.Hold(ctx.PendingPlay, PlayingOf(ctx), _devicePausedZones.Contains(zoneId), ctx.IsPaused, ctx.PausedBeforeLoss);
        }
    }

    public bool IsZoneTracksUnplayable(Guid zoneId)
    {
        lock (_lock)
            return _zones.TryGetValue(zoneId, out var ctx) && ctx.Schedule is { TracksUnplayable: true };
    }

    /// <summary>
    /// True while the zone holds more than an announcement (or still has music
    /// fading out), or while a rebuild of the zone is pending.
    /// </summary>
    public bool IsZoneResident(Guid zoneId)
    {
        lock (_lock)
            return _zones.TryGetValue(zoneId, out var ctx) && (!HoldsOnlyAnnouncement(ctx) || ctx.FadingOut != null) || _rebuilds.IsPending(zoneId);
    }

    public void Dispose()
    {
        // Stopped first, so the monitor does not act on zones being torn down.
        StopDeviceHealthMonitor();

        lock (_lock)
        {
            foreach (var ctx in _zones.Values)
                DestroyZone(ctx);
            _zones.Clear();
        }

        // Free all BASS devices. Device 0 is No Sound, so the loop starts at 1.
        int count = Bass.BASS_GetDeviceCount();
        // BASS_Free releases the device made current by BASS_SetDevice just before it.
        for (int d = 1; d < count; d++)
        {
            Bass.BASS_SetDevice(d);
            Bass.BASS_Free();
        }
    }

    // ── Internal helpers ───────────────────────────────────────────────

    private static string Short(Guid id) => id.ToString()[..8];

    private async Task RunRebuildAsync(Guid zoneId, CancellationToken rebuild, Func<Task> play)
    {
        try
        {
            // A stop during this wait cancels the token and the play never runs.
            await Task.Delay(500);
            if (rebuild.IsCancellationRequested) return;
            await play();
        }
        finally
        {
            // Ended in finally, so the pending mark clears even when the play throws.
            lock (_lock) _rebuilds.End(zoneId, rebuild);
        }
    }

    /// <summary>
    /// A zone without a mixer never counts as lost here; stubs are tracked by _devicePausedZones.
    /// </summary>
    private static bool IsOutputLost(ZoneContext ctx)
        => ctx.MasterMixer != 0 && ZoneOutputHealth.IsOutputLost(Bass.BASS_ChannelIsActive(ctx.MasterMixer));

    private bool HasNoOutput(Guid zoneId, ZoneContext ctx)
        => _devicePausedZones.Contains(zoneId) || IsOutputLost(ctx);

    // ── IZoneOutputControl (DeviceHealthMonitor decides, this performs) ─

    public void StartDeviceHealthMonitor() => _health.Start();
    public void StopDeviceHealthMonitor() => _health.Stop();

    bool IZoneOutputControl.HasStubWaitingForDevice()
    {
        lock (_lock) return _zones.Values.Any(IsStub);
    }

    /// <summary>
    /// Caller must hold _lock. An existing context is kept and only retargeted; a new stub starts
    /// paused with no mixer.
    /// </summary>
    private void WaitForDevice(Guid zoneId, string? deviceName, string? audioOutput, string? agcPreset, (Guid, int, ShuffleRule) play)
    {
        if (!_zones.TryGetValue(zoneId, out var ctx))
        {
            ctx = new ZoneContext { ZoneId = zoneId, DeviceIndex = -1, SpeakerCount = 2, AudioOutput = audioOutput, AgcPreset = agcPreset, IsPaused = true, MasterMixer = 0 };
            _zones[zoneId] = ctx;
        }
        // Kept so StubsWithDevice can find the zone when this device name resolves again.
        ctx.RequestedDeviceName = deviceName;
        ctx.PendingPlay = play;
        _devicePausedZones.Add(zoneId);
    }

    void IZoneOutputControl.RefreshDeviceList()
    {
        // The cache is dropped and reloaded, so device names resolve against the current list.
        _soundDevices.InvalidateCache();
        _soundDevices.GetSoundDevices();
    }

    OutputScan IZoneOutputControl.ScanOutputs()
    {
        lock (_lock)
        {
            var stubs = StubsWithDevice();
            string? table = null;
            // The device table string is shared by ref, so one scan reads it at most once.
            var held = HoldLostOutputs(ref table);
            var returned = ReturnedOutputs(ref table);
            return new OutputScan(held, returned, stubs);
        }
    }

    private List<WaitingStub> StubsWithDevice()
    {
        var stubs = new List<WaitingStub>();
        foreach (var (zoneId, ctx) in _zones)
        {
            if (!IsStub(ctx) || ctx.PendingPlay is not { } pending) continue;
            // Only stubs whose requested device now resolves are reported.
            if (_soundDevices.GetDeviceIndex(ctx.RequestedDeviceName, fallbackToDefault: false) != -1)
                stubs.Add(new WaitingStub(zoneId, new PlayRequest(pending.Item1, pending.Item2, pending.Item3)));
        }
        return stubs;
    }

    private List<ZoneOutput> HoldLostOutputs(ref string? table)
    {
        // A device is lost when it is no longer available or its mixer has
        // lost its output; zones that are already held are skipped.
        var lostDevices = new HashSet<int>();
        // One device can serve several zones. A device one zone reports lost counts as lost even
        // when another zone sees it live.
        var liveDevices = new HashSet<int>();
        foreach (var (zoneId, ctx) in _zones)
        {
            if (ctx.MasterMixer == 0) continue;
            if (_devicePausedZones.Contains(zoneId))
                continue; // already held
            if (!_soundDevices.IsDeviceAvailable(ctx.DeviceIndex) || IsOutputLost(ctx))
                lostDevices.Add(ctx.DeviceIndex);
            else
                liveDevices.Add(ctx.DeviceIndex);
        }

        foreach (var d in liveDevices)
            if (!lostDevices.Contains(d))
                _lostOutputs.OutputHeld(d);

        var held = new List<ZoneOutput>();
        foreach (var (zoneId, ctx) in _zones)
        {
            if (ctx.MasterMixer == 0) continue;
            if (_devicePausedZones.Contains(zoneId))
                continue; // already held
            if (!lostDevices.Contains(ctx.DeviceIndex)) continue;
            // Announcement-only zones are cancelled, not held.
            if (HoldsOnlyAnnouncement(ctx))
            {
                // An announcement is seconds long; it is cancelled rather than
                // held for the device's return.
                ctx.Announcement?.Cancel();
                continue;
            }
            held.Add(new ZoneOutput(zoneId, ctx.DeviceIndex, GetDeviceName(ctx.DeviceIndex)));
        }

        foreach (var d in lostDevices)
        {
            if (_lostOutputs.Contains(d)) continue;
            // Fetch the table only once, and only when a new loss is noted.
            table ??= _soundDevices.GetDeviceTable();
            _lostOutputs.NoteLoss(d, table);
        }

        return held;
    }

    private List<ZoneOutput> ReturnedOutputs(ref string? table)
    {
        var returned = new List<ZoneOutput>();

        // With nothing lost, no device table is read.
        if (!_lostOutputs.Any) return returned;

        table ??= _soundDevices.GetDeviceTable();
        foreach (int idx in _lostOutputs.DueForReturn(table, _soundDevices.IsDeviceAvailable))
        {
            // When the device does not open, its zones stay held and the return is tried on a
            // later scan.
            if (!_soundDevices.TryReinitDevice(idx))
            {
                _lostOutputs.ReturnFailed(idx, table);
                _logger.LogWarning("[BASS] Device {Idx} did not open on its return - zones stay held", idx);
                continue;
            }

            foreach (var (zoneId, ctx) in _zones)
            {
                // Every held zone on the device comes back together.
                if (ctx.DeviceIndex == idx && _devicePausedZones.Contains(zoneId))
                    returned.Add(new ZoneOutput(zoneId, idx, GetDeviceName(idx)));
            }
        }

        return returned;
    }

    void IZoneOutputControl.HoldForLostOutput(Guid zoneId)
    {
        lock (_lock)
        {
            // Stubs and zones without a mixer are not held again.
            if (!_zones.TryGetValue(zoneId, out var ctx) || ctx.MasterMixer == 0) return;

            // Remember the track the zone was on, so once its device is back the
            // zone resumes on the track it left off instead of starting over.
            var outgoing = ctx.Schedule;
            // Position is in seconds. A zone held at 95 s into a track resumes that track at 95 s
            // when it plays the same list again.
            if (outgoing?.CurrentTrack is { } track)
            {
                var (position, _) = outgoing.GetPosition();
                _resumeAt[zoneId] = (outgoing.PlaylistId, track.Id, position, outgoing.Shuffle);
            }

            // The user's own pause is recorded before the forced pause overwrites IsPaused.
            // Reversing the two lines would always store true.
            ctx.PausedBeforeLoss = ctx.IsPaused;
            ctx.IsPaused = true;
            _devicePausedZones.Add(zoneId);

            if (ctx.Announcement is { } ann)
                ann.Cancel();
        }
    }

    OutputReturn IZoneOutputControl.ReleaseForReturn(Guid zoneId)
    {
        lock (_lock)
        {
            // Removed even when the zone is gone, so no stale hold remains.
            _devicePausedZones.Remove(zoneId);
            if (!_zones.TryGetValue(zoneId, out var ctx)) return null!;

            // The play request is taken with the zone — decided and applied in
            // one step, so one read names it and nothing can land in between.
            PlayRequest? autoPlay = ZoneOutputHealth.ReturnPlay(ctx.PendingPlay, PlayingOf(ctx), ctx.PausedBeforeLoss) is { } resume
                ? new PlayRequest(resume.Item1, resume.Item2, resume.Item3)
                : null;
            // DestroyZoneSafe disposes and clears Schedule, so PlayingOf and PausedBeforeLoss must
            // be read first. The dead device's mixer handle is dropped without being stopped or
            // freed.
            var wasPaused = ctx.PausedBeforeLoss;
            DestroyZoneSafe(ctx);
            _zones.Remove(zoneId);

            // A rebuild is registered only when there is something to play; otherwise the default
            // token is returned.
            var rebuild = autoPlay != null ? _rebuilds.Begin(zoneId) : default;
            return new OutputReturn(autoPlay, rebuild, wasPaused);
        }
    }

    Task IZoneOutputControl.RunRebuildAsync(Guid zoneId, CancellationToken rebuild, Func<Task> play)
        => RunRebuildAsync(zoneId, rebuild, play);

    Guid? IZoneOutputControl.PlayingPlaylistOf(Guid zoneId) => GetPlaybackInfo(zoneId)?.PlaylistId;

    IAudioEngine IZoneOutputControl.DeferredPlays => _deferredPlays;

    void IZoneOutputControl.RaiseDeviceLost(Guid zoneId, int deviceIndex, string deviceName)
        => DeviceLost?.Invoke(zoneId, deviceIndex, deviceName);

    void IZoneOutputControl.RaiseDeviceRestored(Guid zoneId, int deviceIndex, string deviceName)
        => DeviceRestored?.Invoke(zoneId, deviceIndex, deviceName);

    private string? GetDeviceName(int deviceIndex)
    {
        // Any failure reading device info yields no name.
        try { return Bass.BASS_GetDeviceInfo(deviceIndex)?.name; }
        catch { return null; }
    }

    // ── Volume control ─────────────────────────────────────────────────

    public Task DuckVolumeAsync(Guid zoneId, int duckVolume, int fadeDurationMs = 500,
        CancellationToken ct = default)
    {
        lock (_lock)
        {
            // Stored even without a zone, so the next schedule starts at this level through
            // StartDuckedIfDucked.
            _ducked[zoneId] = duckVolume;
            if (_zones.TryGetValue(zoneId, out var ctx))
                ctx.Schedule?.Duck(duckVolume, fadeDurationMs);
        }
        return Task.CompletedTask;
    }

    public Task RestoreVolumeAsync(Guid zoneId, int fadeDurationMs = 500,
        CancellationToken ct = default)
    {
        lock (_lock)
        {
            _ducked.Remove(zoneId);
            if (_zones.TryGetValue(zoneId, out var ctx))
                ctx.Schedule?.Restore(fadeDurationMs);
        }
        return Task.CompletedTask;
    }

    private void StartDuckedIfDucked(Guid zoneId, SchedulePlayer schedule)
    {
        if (_ducked.TryGetValue(zoneId, out var volume))
            schedule.StartDucked(volume);
    }

    // ── Loop ─────────────────────────────────────────────────────────────

    public Task SetLoopAsync(Guid zoneId, ZoneLoop loop, CancellationToken ct = default)
    {
        bool changed;
        lock (_lock)
        {
            // Compared list by list.
            changed = !_loops.TryGetValue(zoneId, out var current)
                || !current.Lists.SequenceEqual(loop.Lists);
            // Stored even without a zone; JoinLoop hands it to the next schedule built.
            _loops[zoneId] = loop;
            if (_zones.TryGetValue(zoneId, out var ctx))
                ctx.Schedule?.SetLoop(loop.Lists);
        }

        // Logged only when the lists differ from the stored loop.
        if (changed)
            _logger.LogInformation("[BASS] Zone {Zone}: loop of {Count} list(s) from the next track: {Lists}",
                Short(zoneId), loop.Lists.Count, string.Join(", ", loop.Lists.Select(l => Short(l.PlaylistId))));
        return Task.CompletedTask;
    }

    public ZoneLoop GetLoop(Guid zoneId)
    {
        lock (_lock)
            return _loops.GetValueOrDefault(zoneId) ?? ZoneLoop.Empty;
    }

    /// <summary>
    /// Gives a schedule the zone's current loop and records its moves off a
    /// list as playlist switches.
    /// </summary>
    private void JoinLoop(Guid zoneId, SchedulePlayer schedule)
    {
        // Each new schedule gets its own handler; the old one goes with its disposed schedule.
        if (_loops.TryGetValue(zoneId, out var loop))
            schedule.SetLoop(loop.Lists);
        // A move off the list the schedule left is recorded as a switch.
        schedule.MovedOffLeftList += (zone, from, to) => _switches.RecordSwitch(zone, from, to);
    }

    /// <summary>
    /// Where a zone's return should go: when the zone kept a position on
    /// another list that is in its loop, back to that list with the loop's
    /// shuffle; otherwise the requested list.
    /// </summary>
    private (Guid PlaylistId, ShuffleRule Shuffle) ReturnListOf(Guid zoneId, Guid playlistId, ShuffleRule shuffle)
    {
        // Example: a play of A while _resumeAt holds list B goes to B, with the loop's shuffle,
        // only when B is in the zone's loop; otherwise it goes to A. The entry stays for
        // ResumeAndPlayAsync to take.
        if (_resumeAt.TryGetValue(zoneId, out var resume) && resume.Playlist != playlistId)
        {
            var list = _loops.GetValueOrDefault(zoneId)?.Lists.FirstOrDefault(l => l.PlaylistId == resume.Playlist);
            if (list != null)
                return (list.PlaylistId, list.Shuffle);
        }

        return (playlistId, shuffle);
    }

    // ── Device change (profile reconfiguration) ────────────────────────

    /// <summary>
    /// Switches a zone's audio output at runtime, driven by the chosen
    /// profile's audio_device/audio_output. An AGC or output change is applied
    /// in place, a device change with the same speaker count moves the mixer,
    /// and anything else rebuilds the zone through the play path.
    /// </summary>
    public async Task ReconfigureZoneAudioAsync(Guid zoneId, string? newDeviceName, string? newAudioOutput, CancellationToken ct = default)
    {
        // Load the new AGC preset from the database.
        string? newAgcPreset;
        using (var scope = _scopeFactory.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            var zone = await db.CachedZones.FindAsync(zoneId);
            newAgcPreset = zone?.AgcPreset;
        }

        if (!_initialized) return;

        int newDeviceIndex = _soundDevices.GetDeviceIndex(newDeviceName, fallbackToDefault: false);
        int newSpeakerCount = _soundDevices.GetSpeakerCount(newDeviceIndex);
        string newLabel = ZoneDeviceSwitch.Label(newDeviceName);

        ZoneContext ctx;
        lock (_lock)
        {
            // A zone without a mixer has nothing to reconfigure; the next play reads the saved
            // configuration from the database.
            if (!_zones.TryGetValue(zoneId, out ctx!) || ctx.MasterMixer == 0)
            {
                _logger.LogInformation("[BASS] Zone {Zone}: No active playback - config saved for next play", Short(zoneId));
                return;
            }
        }

        // Apply AGC change in-place — no rebuild needed (FX only, titles keep playing)
        if (ctx.AgcPreset != newAgcPreset)
        {
            lock (_lock)
            {
                int fxDamp = ctx.FxDampHandle, fxComp = ctx.FxCompressorHandle;
                // ApplyAGC removes the old effects through these handles before adding new ones.
                ApplyAGC(ctx.MasterMixer, newAgcPreset, ref fxDamp, ref fxComp);
                ctx.FxDampHandle = fxDamp;
                ctx.FxCompressorHandle = fxComp;
                ctx.AgcPreset = newAgcPreset;
            }
            _logger.LogInformation("[BASS] Zone {Zone}: AGC changed to {Preset}", Short(zoneId), newAgcPreset ?? "Hard");
        }

        ZoneDeviceChange action = ZoneDeviceSwitch.Plan(
            ctx.DeviceIndex, ctx.SpeakerCount, ctx.AudioOutput,
            newDeviceIndex, newSpeakerCount, newAudioOutput);
        if (action == ZoneDeviceChange.None) return;

        if (action == ZoneDeviceChange.Output)
        {
            // Same BASS device, same speaker count: only the channel matrix changes.
            var matrix = BuildOutputMatrix(ctx.SpeakerCount, newAudioOutput);
            lock (_lock)
            {
                ctx.AudioOutput = newAudioOutput;
                ctx.OutputMatrix = matrix;
                ctx.Schedule?.UpdateMatrix(matrix);
                ctx.Announcement?.UpdateMatrix(matrix);
            }
            _logger.LogInformation("[BASS] Zone {Zone}: Output changed to {Output} (matrix updated)", Short(zoneId), newAudioOutput);
            return;
        }
        else if (action == ZoneDeviceChange.Device)
        {
            // Same speaker count, different BASS device: moving the existing
            // mixer via BASS_ChannelSetDevice keeps the schedule and the
            // zone's announcement alive.
            var matrix = BuildOutputMatrix(newSpeakerCount, newAudioOutput);
            var failed = BASSError.BASS_OK;
            lock (_lock)
            {
                // BASS keeps its error code per thread. The code is therefore read right after the
                // refused move, inside the same lock, before any other BASS call can replace it.
                var moved = Bass.BASS_ChannelSetDevice(ctx.MasterMixer, newDeviceIndex);
                action = ZoneDeviceSwitch.AfterMove(moved);
                if (moved)
                {
                    ctx.DeviceIndex = newDeviceIndex;
                    ctx.SpeakerCount = newSpeakerCount;
                    ctx.AudioOutput = newAudioOutput;
                    ctx.OutputMatrix = matrix;
                    ctx.Schedule?.UpdateMatrix(matrix);
                    ctx.Announcement?.UpdateMatrix(matrix);
                }
                else
                {
                    failed = Bass.BASS_ErrorGetCode();
                }
            }

            if (action == ZoneDeviceChange.Device)
            {
                _logger.LogInformation("[BASS] Zone {Zone}: Device changed to '{Dev}' (same speaker count, SetDevice)",
                    Short(zoneId), newLabel);
                return;
            }

            _logger.LogWarning("[BASS] Zone {Zone}: device '{Dev}' refused the mixer ({Error}) - zone not moved, rebuilding through the play path",
                Short(zoneId), newLabel, failed);
        }
        else if (newDeviceIndex == -1)
        {
            // The profile names a device that is not in the device list; the
            // rebuild below goes through the play path, which holds the zone
            // until the device is there.
            _logger.LogWarning("[BASS] Zone {Zone}: device '{Dev}' is not in the device list - no fallback to another device, rebuilding through the play path",
                Short(zoneId), newLabel);
        }

        (Guid Playlist, int Volume, ShuffleRule Shuffle)? pending;
        CancellationToken rebuild;
        lock (_lock)
        {
            // The zone is rebuilt with what it was playing.
            pending = ZoneOutputHealth.RebuildPlay(null, PlayingOf(ctx));

            // Unlike ReleaseForReturn, the mixer is stopped and freed, since its device is still
            // alive.
            DestroyZone(ctx);
            _zones.Remove(zoneId);

            // The rebuild token is registered before the lock is released, so a stop issued before
            // the play below can still cancel it.
            rebuild = pending != null ? _rebuilds.Begin(zoneId) : default;
        }

        // SpeakerCount still holds the old value; DestroyZone does not reset it.
        _logger.LogInformation("[BASS] Zone {Zone}: Device changed to '{Dev}' ({OldSp}→{NewSp} speakers) - rebuilding, next track",
            Short(zoneId), newLabel, ctx.SpeakerCount, newSpeakerCount);

        if (pending is { } play)
        {
            try
            {
                // Goes through the deferring surface when one is routed.
                await _deferredPlays.PlayPlaylistAsync(zoneId, play.Playlist, play.Volume, play.Shuffle, rebuild);
            }
            finally
            {
                lock (_lock) _rebuilds.End(zoneId, rebuild);
            }
        }
    }

    private static (Guid PlaylistId, int Volume, ShuffleRule Shuffle)? PlayingOf(ZoneContext ctx)
    {
        // The live schedule.
        var sched = ctx.Schedule;
        // Null for a stub or a zone that plays nothing, so such a zone is not replayed after a
        // rebuild.
        return sched != null ? (sched.PlaylistId, sched.Volume, sched.Shuffle) : null;
    }





    private ZoneContext? EnsureZone(Guid zoneId, int deviceIndex, int speakerCount, string? audioOutput, string? agcPreset = null)
    {
        if (_zones.TryGetValue(zoneId, out var existing))
        {
            // A differing AGC preset alone does not rebuild; ReconfigureZoneAudioAsync applies it
            // in place.
            if (existing.DeviceIndex == deviceIndex && existing.AudioOutput == audioOutput)
                return existing;
            // Device or output changed — destroy and rebuild
            DestroyZone(existing);
            _zones.Remove(zoneId);
        }

        // When selection fails, any previous context was already removed above.
        if (!_soundDevices.SelectDevice(deviceIndex))
        {
            _logger.LogWarning("[BASS] Zone {Zone}: device {Idx} is not open - no mixer built", Short(zoneId), deviceIndex);
            return null;
        }

        // BASS_MIXER_NONSTOP keeps the mixer producing silence with no sources. It stays active on
        // its device between tracks and announcements.
        int mixer = BassMix.BASS_Mixer_StreamCreate(44100, speakerCount, BASSFlag.BASS_MIXER_NONSTOP);
        if (mixer == 0)
        {
            _logger.LogError("[BASS] Zone {Zone}: Master mixer failed: {Error}", Short(zoneId), Bass.BASS_ErrorGetCode());
            // A context with MasterMixer 0 is stored, so callers see a zone without a mixer
            // instead of building one again on every call.
            var deadCtx = new ZoneContext { ZoneId = zoneId, DeviceIndex = deviceIndex, AudioOutput = audioOutput };
            _zones[zoneId] = deadCtx;
            return deadCtx;
        }

        Bass.BASS_ChannelSetDevice(mixer, deviceIndex);

        // Apply AGC (audio normalization)
        int fxDamp = 0, fxComp = 0;
        // The effects are in place before the mixer starts, so the first samples are already
        // levelled.
        ApplyAGC(mixer, agcPreset, ref fxDamp, ref fxComp);

        Bass.BASS_ChannelPlay(mixer, false);

        var matrix = BuildOutputMatrix(speakerCount, audioOutput);
        var ctx = new ZoneContext
        {
            ZoneId = zoneId, DeviceIndex = deviceIndex, SpeakerCount = speakerCount,
            AudioOutput = audioOutput, AgcPreset = agcPreset, MasterMixer = mixer,
            OutputMatrix = matrix, FxDampHandle = fxDamp, FxCompressorHandle = fxComp
        };
        _zones[zoneId] = ctx;
        _logger.LogInformation("[BASS] Zone {Zone}: Master mixer - device={Idx}, speakers={Sp}, output={Out}",
            Short(zoneId), deviceIndex, speakerCount, audioOutput ?? "Stereo");
        return ctx;
    }

    private void DestroyZone(ZoneContext ctx)
    {
        // Sources are released before the effects are removed and the mixer is freed.
        ctx.Schedule?.Dispose();
        ctx.Schedule = null;
        ReleaseFadingOut(ctx);
        ctx.Announcement?.Dispose();
        ctx.Announcement = null;
        // Properties cannot be passed by ref, so the handles go through locals and are written
        // back.
        int fxDamp = ctx.FxDampHandle, fxComp = ctx.FxCompressorHandle;
        RemoveAGC(ctx.MasterMixer, ref fxDamp, ref fxComp);
        ctx.FxDampHandle = fxDamp;
        ctx.FxCompressorHandle = fxComp;

        if (ctx.MasterMixer != 0)
        {
            Bass.BASS_ChannelStop(ctx.MasterMixer);
            Bass.BASS_StreamFree(ctx.MasterMixer);
            ctx.MasterMixer = 0;
        }
        ctx.FxDampHandle = 0;
        ctx.FxCompressorHandle = 0;
    }

    /// <summary>
    /// Like DestroyZone but does NOT stop or free the master mixer and does not
    /// remove its effects. Used when the zone's device is dead; the schedule,
    /// the fading music and the announcement are still released.
    /// </summary>
    private void DestroyZoneSafe(ZoneContext ctx)
    {
        ctx.Schedule?.Dispose();
        ctx.Schedule = null;
        ReleaseFadingOut(ctx);
        ctx.Announcement?.Dispose();
        ctx.Announcement = null;
        ctx.MasterMixer = 0;
        ctx.FxDampHandle = 0;
        ctx.FxCompressorHandle = 0;
    }

    /// <summary>
    /// Build a per-speaker-per-input matrix for the mixer's SetMatrix call.
    /// Returns M[speakerCount, 2] where each entry is 0.0 (don't feed) or
    /// 1.0 (full amplitude). Stereo (or unset) feeds left and right to the
    /// first two speakers; a single named output feeds both inputs to that
    /// speaker only; "Front" and unknown outputs feed the first two speakers.
    /// </summary>
    internal static float[,] BuildOutputMatrix(int speakerCount, string? audioOutput)
    {
        // Stereo (or unset): left and right to the first two speakers.
        if (string.IsNullOrEmpty(audioOutput) || audioOutput.Equals("Stereo", StringComparison.OrdinalIgnoreCase))
        {
            var matrix = new float[speakerCount, 2];
            if (speakerCount >= 2)
            {
                matrix[0, 0] = 1.0f; // left → speaker 0 at full
                matrix[1, 1] = 1.0f; // right → speaker 1 at full
            }
            return matrix;
        }

        var singleOutput = new float[speakerCount, 2];
        // Example: 6 speakers with "rear left" gives 4, so both inputs feed speaker 4. With 4
        // speakers it gives 2.
        int chIndex = GetOutputChannelIndex(speakerCount, audioOutput);

        if (chIndex == -1)
        {
            // Unknown output channel: no match — stereo spread
            var stereo = new float[speakerCount, 2];
            if (speakerCount >= 2)
            {
                stereo[0, 0] = 1.0f;
                stereo[1, 1] = 1.0f;
            }
            return stereo;
        }

        if (chIndex == -2)
        {
            // "Front": left and right to the two front speakers
            if (speakerCount >= 2)
            {
                singleOutput[0, 0] = 1.0f;
                singleOutput[1, 1] = 1.0f;
            }
            // Rear/side speakers silent — true front-only mode
            return singleOutput;
        }

        // Single channel (left, right, front left, rear right, center, subwoofer, ...):
        // feed both inputs to that speaker only.
        singleOutput[chIndex, 0] = 1.0f;
        singleOutput[chIndex, 1] = 1.0f;
        return singleOutput;
    }

    /// <summary>
    /// Maps a named output to a device speaker-channel index. Returns -1 for
    /// unknown names or speakers the device does not have, -2 for "front".
    /// </summary>
    private static int GetOutputChannelIndex(int speakerCount, string audioOutput)
    {
        // Lower-cased so names match regardless of case.
        switch (audioOutput.ToLowerInvariant())
        {
            case "left":        return speakerCount >= 2 ? 0 : -1;
            case "right":       return speakerCount >= 2 ? 1 : -1;
            case "front left":  return speakerCount >= 4 ? 0 : -1;
            case "front right": return speakerCount >= 4 ? 1 : -1;
            case "front":       return speakerCount >= 4 ? -2 : -1;
            case "rear left":   return speakerCount >= 6 ? 4 : (speakerCount >= 4 ? 2 : -1);
            case "rear right":  return speakerCount >= 6 ? 5 : (speakerCount >= 4 ? 3 : -1);
            case "center":      return speakerCount >= 6 ? 2 : -1;
            case "subwoofer":   return speakerCount >= 6 ? 3 : -1;
            case "lfe":         return speakerCount >= 6 ? 3 : -1;
            case "side left":   return speakerCount >= 8 ? 6 : -1;
            case "side right":  return speakerCount >= 8 ? 7 : -1;
            default:            return -1;
        }
    }

    // ── AGC (audio normalization) ──────────────────────────────────────

    private async Task<(string? DeviceName, string? AudioOutput, string? AgcPreset, int FadeDuration)> GetZoneAudioConfigAsync(Guid zoneId)
    {
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        var zone = await db.CachedZones.FindAsync(zoneId);
        // A missing zone yields null device, output and preset, and a fade of 3.
        return (zone?.AudioDevice, zone?.AudioOutput, zone?.AgcPreset, zone?.FadeDuration ?? 3);
    }

    private void ApplyAGC(int mixer, string? preset, ref int fxDamp, ref int fxComp)
    {
        // Remove existing FX
        RemoveAGC(mixer, ref fxDamp, ref fxComp);

        // Null and unknown names fall back to the hard preset; "none" leaves the mixer without
        // effects once the old ones are removed.
        string p = (preset ?? "Hard").ToLowerInvariant();
        if (p == "none") return;

        var damp = new BASS_BFX_DAMP();
        var comp = new BASS_BFX_COMPRESSOR2();

        switch (p)
        {
            case "soft":
                damp.Preset_Soft();
                comp.Preset_Soft();
                break;
            case "medium":
                damp.Preset_Medium();
                comp.Preset_Medium();
                break;
            case "hard":
                damp.Preset_Hard();
                comp.Preset_Hard();
                break;
            case "commercial":
                damp.Preset_Hard();
                comp.Preset_Hard2();
                break;
            default:
                damp.Preset_Hard();
                comp.Preset_Hard();
                break;
        }

        // In BASS a higher priority runs first, so the compressor (2) processes the signal before
        // the damp (1).
        fxDamp = Bass.BASS_ChannelSetFX(mixer, BASSFXType.BASS_FX_BFX_DAMP, 1);
        fxComp = Bass.BASS_ChannelSetFX(mixer, BASSFXType.BASS_FX_BFX_COMPRESSOR2, 2);

        // A zero handle means the effect was not added. Its parameters are skipped, and RemoveAGC
        // later skips it as well.
        if (fxDamp != 0) Bass.BASS_FXSetParameters(fxDamp, damp);
        if (fxComp != 0) Bass.BASS_FXSetParameters(fxComp, comp);
        _logger.LogDebug("[BASS] AGC applied: {Preset} (damp={D}, comp={C})", p, fxDamp, fxComp);
    }

    private static void RemoveAGC(int mixer, ref int fxDamp, ref int fxComp)
    {
        // With no mixer nothing is removed, but the handles are still zeroed.
        if (fxDamp != 0 && mixer != 0) Bass.BASS_ChannelRemoveFX(mixer, fxDamp);
        if (fxComp != 0 && mixer != 0) Bass.BASS_ChannelRemoveFX(mixer, fxComp);
        fxDamp = 0;
        fxComp = 0;
    }

    /// <summary>
    /// Marks the end of the playing track as a playlist switch when the new
    /// play moves the zone to another list.
    /// </summary>
    private IDisposable? ExpectSwitchEnd(Guid zoneId, SchedulePlayer? playing, Guid playlistId)
    {
        // Null when nothing plays or the play stays on the same list; the caller disposes what it
        // gets.
        if (playing == null || !PlaylistSwitchBook.MovesToAnotherList(playing.HasTrack, playing.PlaylistId, playlistId))
            return null;

        return _endIntents?.Expect(zoneId, "playlist_switch", null);
    }

    /// <summary>The lists being played, read by the switch book.</summary>
    private IReadOnlyCollection<Guid> PlayingPlaylistIds()
    {
        lock (_lock)
            return _zones.Values.Select(ctx => ctx.Schedule).Where(s => s is { HasTrack: true })
                .Select(s => s!.PlaylistId).Distinct().ToList();
    }

    /// <summary>
    /// How many playable tracks the list has, or null when the zone plays
    /// nothing or plays that list already. Loaded outside the lock.
    /// </summary>
    private async Task<int?> PlayableIfAnotherPlaysAsync(Guid zoneId, Guid playlistId)
    {
        lock (_lock)
        {
            // The count is loaded outside the lock since it awaits the database.
            if (!_zones.TryGetValue(zoneId, out var held)
                || held.Schedule is not { HasTrack: true } playing
                || playing.PlaylistId == playlistId)
                return null;
        }

        return (await SchedulePlayer.LoadPlayableTracksAsync(_scopeFactory, playlistId)).Count;
    }

    /// <summary>
    /// Keeps a zone on its playing list while the requested list has no
    /// playable track yet, or takes a wait back when the request returns to
    /// the playing list. True when the request is answered that way.
    /// </summary>
    private bool AnswersFromWait(Guid zoneId, ZoneContext held, Guid playlistId, int volume, ShuffleRule shuffle, int? targetPlayable, long landingsSeen)
    {
        var schedule = held.Schedule;
        if (schedule == null) return false;

        if (schedule.HasTrack && schedule.PlaylistId == playlistId && _switches.Drop(zoneId))
        {
            schedule.SetVolume(volume);
            _logger.LogInformation("[BASS] Zone {Zone}: block back on the playing playlist - no longer waiting for another", Short(zoneId));
            return true;
        }

        // Without a count of the target's playable tracks the zone is not held.
        if (targetPlayable is not { } target || !PlaylistSwitchBook.HoldsOldList(schedule.HasTrack, schedule.PlaylistId, playlistId, target))
            return false;

        // The zone keeps its playing list, with the new volume, until the target list gains a
        // playable track.
        _switches.Hold(zoneId, schedule.PlaylistId, playlistId, shuffle);
        schedule.SetVolume(volume);
        _logger.LogInformation("[BASS] Zone {Zone}: playlist {New} has no playable track yet - {Old} plays on until its first track lands",
            Short(zoneId), Short(playlistId), Short(schedule.PlaylistId));

        // A landing after landingsSeen was read, during the playable-count load, means
        // targetPlayable may be stale. The waiting zones are then re-checked on the thread pool so
        // the hold just taken is not left waiting.
        if (_switches.LandedSince(landingsSeen))
            _ = Task.Run(() => MoveWaitingZonesLoggedAsync(playlistId, CancellationToken.None));
        return true;
    }

    private async Task MoveWaitingZonesLoggedAsync(Guid playlistId, CancellationToken ct)
    {
        // The fire-and-forget call logs its own failures, so none goes unobserved.
        try { await MoveWaitingZonesAsync(playlistId, ct); }
        catch (Exception ex) { _logger.LogWarning(ex, "[BASS] Waiting zones could not move to playlist {Playlist}", Short(playlistId)); }
    }

    /// <summary>
    /// Moves the zones waiting for this playlist onto it once it has playable
    /// tracks. Runs after a live refresh, when the playlist's tracks are known again.
    /// </summary>
    private async Task MoveWaitingZonesAsync(Guid playlistId, CancellationToken ct)
    {
        // Returns before the database load when no zone waits.
        if (_switches.WaitingFor(playlistId).Count == 0) return;

        var tracks = await SchedulePlayer.LoadPlayableTracksAsync(_scopeFactory, playlistId, ct);
        // Still no playable track: the zones keep waiting.
        if (tracks.Count == 0) return;

        // Re-read after the await, since the waiting set may have changed.
        foreach (var waiting in _switches.WaitingFor(playlistId))
        {
            int volume;
            lock (_lock)
            {
                // Only a zone that is playing and audible moves; a zone whose
                // output is gone comes back through the rebuild path on its own.
                if (!_zones.TryGetValue(waiting.ZoneId, out var held)
                    || held.Schedule is not { } schedule
                    || held.IsPaused || HasNoOutput(waiting.ZoneId, held))
                    continue;

                // Read under the lock; the play itself runs outside it because it awaits.
                volume = schedule.Volume;
            }

            _logger.LogInformation("[BASS] Zone {Zone}: first track of playlist {New} landed - moving to it",
                Short(waiting.ZoneId), Short(playlistId));
            // A failed move is logged and the remaining zones still move.
            try { await _deferredPlays.PlayPlaylistAsync(waiting.ZoneId, playlistId, volume, waiting.Shuffle, ct); }
            catch (Exception ex) { _logger.LogWarning(ex, "[BASS] Zone {Zone}: moving to playlist {New} failed", Short(waiting.ZoneId), Short(playlistId)); }
        }
    }

    // ── Playback control ───────────────────────────────────────────────

    public async Task PlayPlaylistAsync(Guid zoneId, Guid playlistId, int volume,
        ShuffleRule shuffle, CancellationToken ct = default)
    {
        if (!_initialized) return;

        int deviceIndex;
        int speakerCount;
        string? deviceName;
        string? audioOutput;
        string? agcPreset;
        int fadeDuration;
        (deviceName, audioOutput, agcPreset, fadeDuration) = await GetZoneAudioConfigAsync(zoneId);

        deviceIndex = _soundDevices.GetDeviceIndex(deviceName, fallbackToDefault: false);
        // A device that does not open is treated like one that is absent.
        if (deviceIndex == -1 || !_soundDevices.SelectDevice(deviceIndex))
        {
            _logger.LogWarning("[BASS] Zone {Zone}: configured device '{Device}' not present or not open - pausing zone (will resume when plugged in)",
                Short(zoneId), deviceName ?? "(unset)");
            lock (_lock)
            {
                if (!_rebuilds.Admit(zoneId, ct)) return;
                WaitForDevice(zoneId, deviceName, audioOutput, agcPreset, (playlistId, volume, shuffle));
            }
            DeviceLost?.Invoke(zoneId, -1, deviceName!);
            return;
        }
        speakerCount = _soundDevices.GetSpeakerCount(deviceIndex);

        // Read before the playable count is loaded, so a landing during that load shows up in
        // AnswersFromWait.
        long landingsSeen = _switches.Landings();
        int? targetPlayable = await PlayableIfAnotherPlaysAsync(zoneId, playlistId);

        IDisposable? intent = null;
        ZoneContext ctx;
        SchedulePlayer schedule;
        bool questioned;
        Guid? questionedTrack;
        lock (_lock)
        {
            // Checked again after the awaits above; a stop that cancelled the rebuild in the
            // meantime must not be followed by a play.
            if (!_rebuilds.Admit(zoneId, ct)) return;
            if (_zones.TryGetValue(zoneId, out ctx!) && ctx.MasterMixer != 0)
            {
                if (HasNoOutput(zoneId, ctx))
                {
                    // No output to play to. Creating a new schedule here would be
                    // overwritten by the rebuild once real playback resumes.
                    ctx.PendingPlay = (playlistId, volume, shuffle);
                    _logger.LogDebug("[BASS] Zone {Zone}: no output - play request kept for the return", Short(zoneId));
                    return;
                }

                // A play of the same list whose tracks are unplayable would only
                // rebuild the zone for nothing; only a play of a different list
                // ends that state.
                if (ctx.Schedule is { TracksUnplayable: true } held && held.PlaylistId == playlistId)
                {
                    _logger.LogDebug("[BASS] Zone {Zone}: tracks unplayable - same playlist not retried", Short(zoneId));
                    return;
                }

                // A track change into this playlist is already under way: keep
                // it and only take the volume.
                if (ctx.Schedule is { } preparing && preparing.IsChangingTrackIn(playlistId))
                {
                    preparing.SetVolume(volume);
                    _logger.LogDebug("[BASS] Zone {Zone}: track change under way - same playlist not rebuilt", Short(zoneId));
                    return;
                }

                // A request for a list that has no playable track yet keeps the
                // playing list until it has one.
                if (AnswersFromWait(zoneId, ctx, playlistId, volume, shuffle, targetPlayable, landingsSeen))
                    return;
            }

            // When the device or output changed, EnsureZone disposes the old schedule, so nothing
            // is retired below.
            var newCtx = EnsureZone(zoneId, deviceIndex, speakerCount, audioOutput, agcPreset);
            if (newCtx == null)
            {
                WaitForDevice(zoneId, deviceName, audioOutput, agcPreset, (playlistId, volume, shuffle));
                return;
            }
            ctx = newCtx;
            if (IsOutputLost(ctx))
            {
                // The mixer already exists but its device just went away.
                ctx.PendingPlay = (playlistId, volume, shuffle);
                _logger.LogInformation("[BASS] Zone {Zone}: device {Idx} has no output - play request kept for the return",
                    Short(zoneId), deviceIndex);
                return;
            }
            ctx.RequestedDeviceName = deviceName;
            // The zone plays now, so the kept request and the held mark are cleared.
            ctx.PendingPlay = null;
            _devicePausedZones.Remove(zoneId);
            var pending = _switches.Pending(zoneId);
            // A pending switch to this list is answered once its first track plays.
            questioned = pending?.ToPlaylistId == playlistId;
            // Read before the new schedule replaces the current one.
            questionedTrack = questioned ? ctx.Schedule?.CurrentTrack?.Id : null;
            // Any wait is dropped, since this play answers it.
            _switches.Drop(zoneId);
            // Taken on the outgoing schedule, before it is retired and replaced.
            intent = ExpectSwitchEnd(zoneId, ctx.Schedule, playlistId);
            // The outgoing music fades out over the requested change's fade
            // instead of ending abruptly.
            bool heldOverFade = ctx.Schedule?.Retire(fadeDuration, RequestedChangeFade.FadeOut) ?? false;
            // A schedule still fading from an earlier stop is released before the new one takes
            // the slot.
            ReleaseFadingOut(ctx);
            // The Schedule setter copies the zone's IsPaused onto the new schedule.
            schedule = ctx.Schedule = new SchedulePlayer(zoneId, _scopeFactory, _logger);
            schedule.TrackStarted += (z, t) => TrackStarted?.Invoke(z, t);
            schedule.TrackEnded += (z, t) => TrackEnded?.Invoke(z, t);
            JoinLoop(zoneId, schedule);

            if (!schedule.AttachToMaster(ctx.MasterMixer, deviceIndex, ctx.OutputMatrix))
            {
                _logger.LogError("[BASS] Zone {Zone}: Schedule player attach failed", Short(zoneId));
                intent?.Dispose();
                return;
            }

            // A duck that ended without a restore (zone rebuilt mid-duck) must
            // survive the rebuild at its duck level.
            StartDuckedIfDucked(zoneId, schedule);
            // The new schedule waits out the fade of the outgoing music before it starts.
            if (heldOverFade)
                schedule.HoldStart(playlistId, Task.Delay(RequestedChangeFade.FadeOut));
        }

        bool started = false;
        try
        {
            started = await ResumeAndPlayAsync(
                zoneId, playlistId, volume, shuffle,
                ctx, schedule, deviceName, deviceIndex, audioOutput, speakerCount, fadeDuration);
        }
        finally
        {
            // A hold that began is ended when the play did not start.
            if (!started) schedule.EndHold();
            intent?.Dispose();
        }

        // A switch is recorded only once the new list has a track playing.
        if (started && questioned && schedule.HasTrack)
        {
            var arrived = schedule.CurrentTrack?.Id;
            _switches.RecordSwitch(zoneId, questionedTrack, arrived);
            _logger.LogInformation("[BASS] Zone {Zone}: moved to playlist {Playlist} ({From} -> {To})",
                Short(zoneId), Short(playlistId), questionedTrack is { } q ? Short(q) : "-", arrived is { } a ? Short(a) : "-");
        }
    }

    private async Task<bool> ResumeAndPlayAsync(
        Guid zoneId, Guid playlistId, int volume, ShuffleRule shuffle,
        ZoneContext ctx, SchedulePlayer schedule, string? deviceName, int deviceIndex, string? audioOutput, int speakerCount, int fadeDuration)
    {
        Guid? resumeTrackId;

        lock (_lock)
        {
            (playlistId, shuffle) = ReturnListOf(zoneId, playlistId, shuffle);
        }

        // Resume from where playback left off for this playlist.
        resumeTrackId = null;
        using (var scope = _scopeFactory.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            // Positions are stored per zone and playlist.
            var position = await db.PlaybackPositions.FindAsync(zoneId, playlistId);
            resumeTrackId = position?.LastTrackId;
        }

        // The track the zone was in the middle of when its output left, and
        // where it was in it, when it was on the same list.
        (Guid Track, int Position)? resume = null;
        bool shuffleChanged = false;
        lock (_lock)
        {
            // Another play replaced this schedule during the database read. Returning false makes
            // the caller end this schedule's hold.
            if (!ReferenceEquals(ctx.Schedule, schedule)) return false;

            // The kept position is always removed, even when it belongs to another list. With kept
            // (B, track T, 95) and a play of B, the zone resumes T at 95 s. A play of A drops it,
            // so B later starts fresh.
            if (_resumeAt.Remove(zoneId, out var kept) && kept.Playlist == playlistId)
            {
                resume = (kept.Track, kept.Position);
                // The schedule is told when the shuffle rule changed since the
                // position was kept.
                shuffleChanged = kept.Shuffle != shuffle;
            }
        }

        _logger.LogInformation("[BASS] Zone {Zone}: Playing - device={Dev}({Idx}), output={Out}, speakers={Sp}, resume={Resume}",
            Short(zoneId), deviceName ?? "Default", deviceIndex, audioOutput ?? "Stereo", speakerCount,
            resume is { } r ? $"{Short(r.Track)}@{r.Position}s" : resumeTrackId.HasValue ? Short(resumeTrackId.Value) : "none");

        await schedule.PlayAsync(playlistId, volume, shuffle, resumeTrackId, fadeDuration, resume, shuffleChanged);
        return true;
    }

    public Task StartNewRoundAsync(Guid zoneId, ShuffleRule shuffle, bool cutTrack,
        CancellationToken ct = default)
    {
        // The lock only finds the schedule; the round runs outside it, so
        // commands and position polls are not held back for its whole length.
        SchedulePlayer? schedule;
        lock (_lock)
        {
            // The schedule is captured under the lock; the round runs on the thread pool.
            schedule = _zones.TryGetValue(zoneId, out var ctx) && ctx.MasterMixer != 0 && !HasNoOutput(zoneId, ctx)
                ? ctx.Schedule
                : null;
        }

        return schedule != null
            ? Task.Run(() => schedule.StartNewRoundAsync(shuffle, cutTrack))
            : Task.CompletedTask;
    }

    public Task StopZoneAsync(Guid zoneId, CancellationToken ct = default)
    {
        lock (_lock)
        {
            if (_zones.TryGetValue(zoneId, out var ctx))
            {
                DestroyZone(ctx);
                _zones.Remove(zoneId);
            }
            // Also clear the device-pause flag — stop means the zone is fully idle.
            _devicePausedZones.Remove(zoneId);
            _resumeAt.Remove(zoneId);
            _rebuilds.Cancel(zoneId);
            _switches.Drop(zoneId);
            _loops.Remove(zoneId);
        }
        _logger.LogInformation("[BASS] Zone {Zone}: Stopped", Short(zoneId));
        return Task.CompletedTask;
    }

    public Task StopMusicAsync(Guid zoneId, CancellationToken ct = default)
    {
        lock (_lock)
        {
            if (_zones.TryGetValue(zoneId, out var ctx))
            {
                // Only an audible zone has anything to fade out. A device-paused
                // zone claims no output, and one mid-rebuild has no mixer to
                // fade — fading there would strand the rebuild's own schedule.
                bool hasOutput = !ctx.IsPaused && !HasNoOutput(zoneId, ctx);
                var schedule = ctx.Schedule;
                int fadeOutSec = schedule?.FadeDurationSec ?? 0;
                // Only a schedule in an audible zone can fade.
                bool faded = hasOutput
                    && schedule != null
                    && schedule.Retire(fadeOutSec, null);

                if (faded)
                    // Leaves its slot in the zone; the drop task frees the old
                    // schedule once the fade has played out, or the zone does.
                    ctx.Schedule = null;

                switch (BlockEndMusic.Stop(hasOutput, faded, ctx.Announcement != null || ctx.FadingOut != null))
                {
                    case BlockEndStop.KeepMixer:
                        // The mixer stays for the announcement or the fading music.
                        ctx.Schedule?.Dispose();
                        ctx.Schedule = null;
                        ctx.PendingPlay = null;
                        break;

                    case BlockEndStop.FadeOut:
                        ctx.PendingPlay = null;
                        ReleaseFadingOut(ctx);
                        ctx.FadingOut = schedule;
                        // Fire-and-forget; the delayed release checks FadingOut again before
                        // acting.
                        _ = DropWhenFadedAsync(zoneId, ctx, schedule!, fadeOutSec);
                        break;

                    default:
                        DestroyZone(ctx);
                        _zones.Remove(zoneId);
                        break;
                }
            }
            // Cleared whether or not the zone existed, so a stop leaves no hold, resume, rebuild,
            // wait or loop behind.
            _devicePausedZones.Remove(zoneId);
            _resumeAt.Remove(zoneId);
            _rebuilds.Cancel(zoneId);
            _switches.Drop(zoneId);
            _loops.Remove(zoneId);
        }
        _logger.LogInformation("[BASS] Zone {Zone}: Music stopped", Short(zoneId));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Example: a 5 s fade waits 5 s plus the requested change's fade plus 3 s.
    /// </summary>
    private async Task DropWhenFadedAsync(Guid zoneId, ZoneContext ctx, SchedulePlayer fading, int fadeDurationSec)
    {
        // Waits for the fade, the requested change's fade and a margin.
        await Task.Delay(TimeSpan.FromSeconds(fadeDurationSec) + RequestedChangeFade.FadeOut + TimeSpan.FromSeconds(3));

        lock (_lock)
        {
            // A later play or stop may have released it already.
            if (_zones.TryGetValue(zoneId, out var current) && ctx.FadingOut == fading)
            {
                // Released only if no later play or stop has already replaced the fading schedule.
                fading.ReleaseRetired();
                ctx.FadingOut = null;
                if (!fading.HasTrack && ctx.Schedule == null && ctx.Announcement == null && HoldsOnlyAnnouncement(ctx))
                {
                    DestroyZone(ctx);
                    _zones.Remove(zoneId);
                }
            }
        }
    }

    private static void ReleaseFadingOut(ZoneContext ctx)
    {
        ctx.FadingOut?.ReleaseRetired();
        ctx.FadingOut = null;
    }

    public Task PauseZoneAsync(Guid zoneId, CancellationToken ct = default)
    {
        lock (_lock)
        {
            if (!_zones.TryGetValue(zoneId, out var ctx)) return Task.CompletedTask;

            // An announcement has its own lifecycle - the music stays paused
            // for its duration, and manual pause/resume should not interfere.
            if (HoldsOnlyAnnouncement(ctx)) return Task.CompletedTask;

            // A held zone has no mixer to pause; only the intent is stored for the return.
            if (_devicePausedZones.Contains(zoneId))
            {
                // No real mixer to pause — just remember the user's intent so
                // the zone resumes when the device returns.
                ctx.PausedBeforeLoss = true;
            }
            else if (ctx.MasterMixer != 0)
            {
                Bass.BASS_ChannelPause(ctx.MasterMixer);
                ctx.IsPaused = true;
            }
        }
        return Task.CompletedTask;
    }

    public Task ResumeZoneAsync(Guid zoneId, CancellationToken ct = default)
    {
        lock (_lock)
        {
            if (!_zones.TryGetValue(zoneId, out var ctx)) return Task.CompletedTask;

            if (_devicePausedZones.Contains(zoneId))
            {
                // Can't resume audio until the device returns.
                // The DeviceLost/Restored events drive the flip via the health monitor.
                ctx.PausedBeforeLoss = false;
            }
            else if (IsOutputLost(ctx))
            {
                // Mixer exists but its output is gone — resuming the playback
                // position would just play into a severed sink. Desired state
                // only; the zone plays again once the device returns.
                ctx.IsPaused = false;
            }
            else if (ctx.MasterMixer != 0)
            {
                Bass.BASS_ChannelPlay(ctx.MasterMixer, false);
                ctx.IsPaused = false;
            }
        }
        return Task.CompletedTask;
    }

    public Task SetVolumeAsync(Guid zoneId, int volume, CancellationToken ct = default)
    {
        lock (_lock)
        {
            if (_zones.TryGetValue(zoneId, out var ctx))
                ctx.Schedule?.SetVolume(volume);
        }
        return Task.CompletedTask;
    }

    /// <summary>Skip to the next track.</summary>
    public Task<TrackChangeResult> SkipAsync(Guid zoneId, CancellationToken ct = default)
        => StepAsync(zoneId, TrackStep.Next);

    /// <summary>Back to the track played before the current one.</summary>
    public Task<TrackChangeResult> PreviousAsync(Guid zoneId, CancellationToken ct = default)
        => StepAsync(zoneId, TrackStep.Previous);

    /// <summary>
    /// With no schedule or no output the step is refused as NoMusic.
    /// </summary>
    private Task<TrackChangeResult> StepAsync(Guid zoneId, TrackStep step)
    {
        // The lock only finds the schedule; the step runs outside it, on the
        // thread pool, like a round.
        SchedulePlayer? schedule;
        lock (_lock)
        {
            schedule = _zones.TryGetValue(zoneId, out var ctx) && ctx.MasterMixer != 0 && !HasNoOutput(zoneId, ctx)
                ? ctx.Schedule
                : null;
        }

        return schedule != null
            ? Task.Run(() => schedule.Step(step))
            : Task.FromResult(TrackChangeResult.Refused(TrackChangeOutcome.NoMusic, step));
    }

    public Task StopAllAsync(CancellationToken ct = default)
    {
        lock (_lock)
        {
            foreach (var ctx in _zones.Values)
                DestroyZone(ctx);
            _zones.Clear();
            _devicePausedZones.Clear();
            _resumeAt.Clear();
            _rebuilds.CancelAll();
            _switches.Clear();
            _loops.Clear();
        }
        _logger.LogInformation("[BASS] All zones stopped (standby)");
        return Task.CompletedTask;
    }

    /// <summary>
    /// Refreshes any active SchedulePlayer whose current playlist matches the given ID.
    /// Called after tracks are moved into a playlist via the REST API so the player
    /// picks up the new tracks without restarting playback.
    /// </summary>
    public async Task RefreshTracksForPlaylistAsync(Guid playlistId, CancellationToken ct = default)
    {
        List<SchedulePlayer> affected;
        lock (_lock)
        {
            // Idle schedules without a track whose loop includes this list are refreshed too.
            affected = _zones.Values
                .Select(ctx => ctx.Schedule)
                .Where(s => s != null && (s.PlaylistId == playlistId || (!s.HasTrack && s.Loops(playlistId))))
                .Select(s => s!)
                .ToList();
        }

        // Refreshed outside the lock; one failure does not stop the others.
        foreach (var schedule in affected)
        {
            try { await schedule.RefreshTracksAsync(playlistId); }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "[BASS] Live track refresh failed for playlist {Playlist}", Short(playlistId));
            }
        }

        // Zones waiting for this list may move to it now.
        _switches.NoteLanding();
        await MoveWaitingZonesLoggedAsync(playlistId, ct);
    }
}
