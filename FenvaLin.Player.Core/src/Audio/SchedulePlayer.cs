using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Plays a playlist as an ordered track sequence on a zone's sub-mixer.
/// Thin orchestrator: orders tracks (TrackQueue), decides fades (RequestedChangeFade),
/// owns the current transition and does BASS + DB work.
/// Concurrency: every reader of the shared current-turn state holds _lock via
/// EnterScope; the BASS callbacks hand their work off the native callback thread.
/// </summary>
public partial class SchedulePlayer : IDisposable
{
    /// <summary>
    /// Zero while detached, after Dispose, and once a retirement has taken the mixer over;
    /// StartCurrentTrack reads zero as playback being over.
    /// </summary>
    private int _subMixer;                          // this zone's mixer, owned here

    // ── Current-turn state (all guarded by _lock) ──
    private readonly Lock _lock = new(); // ALL BASS callbacks acquire this; any blocking wait MUST happen after the scope closes
    private TrackQueue _queue = new(); // every reader holds _lock (EnterScope)
    private readonly LoopQueues _loop = new(); // same lock: each loop list's saved queue and rule
    private int _currentDecode;                              // 0 == none
    private Guid? _playing;                                  // track in _currentDecode (activity attribution)
    private int _volume = 100;
    private bool _isDucked;
    private volatile bool _paused;                  // zone paused: nothing is heard, so nothing crossfades
    private bool _disposed;
    private int _currentEndSync;                     // End sync for the current track, cleared on teardown
    private int _currentFadeOutSync;                 // Fade-out-position sync for the current track, cleared on teardown
    private int _fadeDurationSec = 3;                 // live duration, read at each fade/fade-out consumer
    private Task? _leadIn;                            // zone fade-in window: playback starts once it has elapsed (null if none)
    private int _startAtSec;                          // resume position (seconds from track start) for the next track start; 0 = from the beginning

    private readonly Guid _zoneId;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger _logger;
    private readonly SYNCPROC _onTrackEndProc;
    private readonly SYNCPROC _onFadeOutProc;
    private readonly SYNCPROC _onFadingOutTrackEndProc;
    private readonly TrackTransition _transition = new();   // one change at a time

    private Guid _playlistId; // every reader holds _lock (EnterScope)
    private readonly ShuffleOrderStore _savedOrder;
    private readonly TrackFailureBudget _failures = new();
    private (int Outgoing, int Decode, int Mixer) _retired;  // streams a retirement hands over to ReleaseRetired once the fade is over
    private (bool, LoopNext?) _lookAhead;                    // the loop successor once read (Item1 false while reading)
    private int _lookAheads;                                 // generation of the look-ahead readings
    private Guid? _leftList;                                 // the list a loop advance left while it was no longer in the rotation

    /// <summary>Silence tail added after a fade-out before its streams are freed.</summary>
    private const double FadeOutTailSec = 0.5;

    /// <summary>
    /// Arguments are the zone and the track. Raised from StartDecode once the stream is on the
    /// mixer with its syncs set, outside _lock and on whichever thread started the track.
    /// </summary>
    public event Action<Guid, Guid>? TrackStarted;
    /// <summary>
    /// Raised only for a track that ended by itself, before the next one starts; a user step leaves
    /// it silent.
    /// </summary>
    public event Action<Guid, Guid>? TrackEnded;
    public event Action<Guid, Guid?, Guid?>? MovedOffLeftList;

    public int SubMixer => _subMixer;
    public Guid PlaylistId => _playlistId;
    public ShuffleRule Shuffle => _queue.Rule;
    public int Volume => _volume;
    // The playlist can start none of its tracks - display only.
    public bool TracksUnplayable => _failures.IsExhausted;
    public bool IsDucked => _isDucked;
    /// <summary>
    /// Only future fades are affected: a fade already sliding runs to its end.
    /// </summary>
    public bool Paused { set => _paused = value; }
    private bool Crossfades => CrossfadesRequested(_fadeDurationSec, _paused);

    /// <summary>
    /// Whether a fade is requested at all: a duration (0 lets nothing fade) and a zone
    /// that is not paused (nothing is heard either way). Whether a fade can actually
    /// step in the change being opened is the further <c>TrackTransition.TryOpenRequested</c>.
    /// </summary>
    internal static bool CrossfadesRequested(int fadeDurationSec, bool paused)
        => fadeDurationSec > 0 && !paused;

    // ── Synced playback position ──
    public CachedTrack? CurrentTrack => _queue.Current;
    public int TrackIndex => _queue.Index;
    public int TotalTracks => _queue.Count;
    public ZoneTrackOrder Order
    {
        get
        {
            // The look-ahead is read under the same lock as the queue, so the queue order and the
            // next list come from one consistent moment.
            using var _ = _lock.EnterScope();
            // The loop successor rides along: it is already computed (the look-ahead),
            // so the order the operator sees is the order that will play.
            return _queue.Order(IsPlayableFile) with { NextList = LoopNextLocked };
        }
    }

    /// <summary>An existing, non-zero file: the predicate Order filters with.</summary>
    private static bool IsPlayableFile(CachedTrack track)
        => !TrackFileRepair.IsUnusable(TrackFileRepair.LengthOf(track.LocalPath));

    public bool HasTrack
    {
        get
        {
            using var _ = _lock.EnterScope();
            // An outgoing crossfade stream counts here as well as the current decode, as
            // TrackTransition decides.
            return _transition.HasTrack(_currentDecode);
        }
    }

    /// <summary>
    /// Whether an open change on this zone is serving the given playlist while the
    /// zone's own playlist is another one.
    /// </summary>
    public bool IsChangingTrackIn(Guid playlistId)
    {
        using var _ = _lock.EnterScope();
        return _transition.Serves(_playlistId, playlistId);
    }

    public SchedulePlayer(Guid zoneId, IServiceScopeFactory scopeFactory, ILogger logger)
    {
        _zoneId = zoneId;
        _scopeFactory = scopeFactory;
        _logger = logger;
        // Each zone gets its own store, so saved orders are kept per zone and playlist.
        _savedOrder = new ShuffleOrderStore(zoneId, scopeFactory, logger);

        // Hold references so GC cannot collect the callbacks while BASS still references them.
        _onTrackEndProc = OnTrackEndCallback;
        _onFadeOutProc = OnFadeOutCallback;
        _onFadingOutTrackEndProc = OnFadingOutTrackEndCallback;
    }

    /// <summary>
    /// Releases the mixer and any stream this zone still owns. Every freeing path moves
    /// its handle out of the shared field under _lock, so exactly one of them frees each stream.
    /// </summary>
    public void Dispose()
    {
        int outgoing;
        using (_lock.EnterScope())
        {
            _disposed = true; // any still-scheduled free becomes a no-op
            // Reset hands back the outgoing crossfade stream, if any. It is freed only after the
            // scope closes, as the _lock rule requires for blocking work.
            outgoing = _transition.Reset();
        }

        FreeStream(outgoing);
        // This takes the current handle under _lock itself, so a concurrent StartDecode or
        // callback cannot free the same stream twice.
        CleanupCurrentDecode();

        // The sub-mixer leaves the master mixer before it is freed.
        if (_subMixer != 0)
        {
            BassMix.BASS_Mixer_ChannelRemove(_subMixer);
            Bass.BASS_StreamFree(_subMixer);
            _subMixer = 0;
        }
    }

    /// <summary>The playing track's fade length - the horizon a retirement fades the music out over.</summary>
    public int FadeDurationSec => _fadeDurationSec;

    /// <summary>
    /// How long a retired playlist's music - fade plus the silence tail - is still out there:
    /// until this elapses, <see cref="ReleaseRetired"/> has not freed it.
    /// </summary>
    public static TimeSpan RetiredFadeOut(int fadeDurationSec)
        => TimeSpan.FromSeconds(fadeDurationSec + FadeOutTailSec);

    /// <summary>
    /// Lets this playlist's music fade out and stop on its own. Unlike <see cref="Dispose"/> nothing
    /// is freed right away: the streams are handed over to <see cref="ReleaseRetired"/> once the fade
    /// is over. Returns false - and the player is disposed the ordinary way - when there is nothing
    /// to retire: a paused zone, or a player holding no stream.
    /// </summary>
    public bool Retire(int fadeDurationSec, TimeSpan? over = null)
    {
        // With no explicit span, the fade runs over the fade duration: 3 s gives 3000 ms below.
        var fadeOut = over ?? TimeSpan.FromSeconds(fadeDurationSec);
        int mixer;
        bool retiring;
        using (_lock.EnterScope())
        {
            if (_disposed) return false;
            // A paused zone, a zero duration or no playing track has nothing audible to fade, so
            // those cases fall through to an immediate Dispose.
            retiring = _subMixer != 0 && RetiresWithFade(fadeDurationSec, _paused, _transition.HasTrack(_currentDecode));
            mixer = _subMixer;

            if (retiring)
            {
                _disposed = true; // a track end or callback still in flight must not touch what is left
                _retired = (_transition.Reset(), TakeCurrentDecode(), mixer); // ReleaseRetired frees these when the fade is over
                // With the field at zero, StartCurrentTrack, the volume calls and a later Dispose
                // all leave the fading mixer alone.
                _subMixer = 0;
            }
        }

        // _disposed is still false here, so Dispose runs its full teardown.
        if (!retiring) { Dispose(); return false; }

        // The slide runs on the sub-mixer, so the playing track and any outgoing crossfade track
        // fade together.
        Bass.BASS_ChannelSlideAttribute(mixer, BASSAttribute.BASS_ATTRIB_VOL, 0f, (int)fadeOut.TotalMilliseconds);
        _logger.LogInformation("[Schedule] Zone {Zone}: Music retired - fading it out over {Fade}s", Short(_zoneId), fadeOut.TotalSeconds);

        _ = Task.Run(async () =>
        {
            try
            {
                // The silence tail is added, so a 3 s fade frees the streams after 3.5 s.
                await Task.Delay(fadeOut + TimeSpan.FromSeconds(FadeOutTailSec));
                // This is false when an earlier ReleaseRetired call has already taken the streams.
                if (ReleaseRetired()) _logger.LogDebug("[Schedule] Zone {Zone}: Retired music faded out and freed", Short(_zoneId));
            }
            catch (Exception ex) { _logger.LogError(ex, "[Schedule] Zone {Zone}: Error freeing the retired music", Short(_zoneId)); }
        });

        return true;
    }

    /// <summary>
    /// Frees the streams a retirement left behind once the fade ended: the outgoing crossfade
    /// stream, the playing track and the sub-mixer. False when nothing was left to free.
    /// </summary>
    public bool ReleaseRetired()
    {
        (int Outgoing, int Decode, int Mixer) held;
        using (_lock.EnterScope())
        {
            // The fields are swapped out under the lock, so only one caller ever gets a non-zero
            // set to free.
            held = _retired;
            _retired = default;
        }

        // All zeros means nothing was retired, or the streams were already released.
        if (held is (0, 0, 0)) return false;
        // The tracks are freed before the mixer they sit on.
        FreeStream(held.Outgoing);
        FreeStream(held.Decode);
        FreeStream(held.Mixer);
        return true;
    }

    /// <summary>
    /// The zone's fade-in window - the playlist it is opening, and the lead-in as task - told while
    /// nothing is playing yet. Opens a change on that behalf.
    /// </summary>
    public void HoldStart(Guid playlistId, Task leadIn)
    {
        using var _ = _lock.EnterScope();
        if (_disposed) return;
        _playlistId = playlistId;
        _leadIn = leadIn; // playback awaits this so the zone fade-in runs first
        _transition.TryOpen(); // the start is a change in its own right
    }

    /// <summary>
    /// Ends the wait of a fade-in window that never started: the change the hold opened is
    /// closed when nothing is playing.
    /// </summary>
    public void EndHold()
    {
        using var _ = _lock.EnterScope();
        // Once StartDecode has set _currentDecode it has already closed the change, so this only
        // ends a hold under which nothing started.
        if (_leadIn != null && _currentDecode == 0) _transition.Close();
    }

    /// <summary>
    /// Whether retiring a playlist's music leaves it fading on its own: a track must be playing,
    /// and the zone must not be paused with a fade duration set.
    /// </summary>
    internal static bool RetiresWithFade(int fadeDurationSec, bool paused, bool hasTrack)
        => hasTrack && CrossfadesRequested(fadeDurationSec, paused);

    /// <summary>The 8-char id prefix the [Schedule] log lines are tagged with.</summary>
    private static string Short(Guid id) => id.ToString()[..8];

    // ── Loop state (one lock: _lock) ─────────────────────────────────────
    /// <summary>The loop successor of the current list through the look-ahead, Reading while
    /// it is still being read, or none with fewer than two loop lists. Caller holds _lock.</summary>
    private LoopNext? LoopNextLocked => _loop.Rotation.Lists.Count >= 2
        ? (_lookAhead.Item1 ? _lookAhead.Item2 : LoopNext.Reading)
        : null;

    /// <summary>Reads the loop successor early, so <see cref="LoopNextLocked"/> (and the
    /// Order report) can answer without reading on the advance path. Each reading gets a
    /// new generation (<see cref="_lookAheads"/>); a reading that a newer one, or a dispose,
    /// has overtaken is dropped. The load runs outside the _lock.</summary>
    private void LookAhead()
    {
        ListRotation rotation;
        Guid current;
        int reading;
        using (_lock.EnterScope())
        {
            if (_disposed) return;
            // Order reports Reading from here until the new reading lands.
            _lookAhead = (false, null);
            // The generation is bumped even when fewer than two lists remain, so an older reading
            // still in flight is dropped.
            reading = ++_lookAheads;
            if (_loop.Rotation.Lists.Count < 2) return;
            // The copy lets Choose load tracks without holding _lock.
            rotation = _loop.Rotation.Copy();
            current = _playlistId;
        }

        // Loads and peeks over a copy, fed back under the _lock only if nothing
        // moved - a failed reading is a no-op.
        _ = Task.Run(() =>
        {
            try
            {
                // LoadNow blocks on a DB read, so this runs on the pool and off the lock.
                var (nextList, nextTracks) = rotation.Choose(current, LoadNow);
                using (_lock.EnterScope())
                {
                    if (_disposed || reading != _lookAheads) return;
                    // Peek runs against the live loop store, under the lock, with the tracks read
                    // from the copy.
                    _lookAhead = (true, _loop.Peek(current, nextList, nextTracks));
                }
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "[Schedule] Zone {Zone}: Loop look-ahead could not be read", Short(_zoneId));
            }
        });
    }

    /// <summary>The zone's loop lists with their per-list rule, or empty without loops.</summary>
    public IReadOnlyList<LoopList> Loop
    {
        get
        {
            using var _ = _lock.EnterScope();
            return _loop.Rotation.Lists;
        }
    }

    /// <summary>Whether the playlist is one of the zone's loop lists.</summary>
    public bool Loops(Guid playlistId)
    {
        using var _ = _lock.EnterScope();
        return _loop.Rotation.Contains(playlistId);
    }

    /// <summary>
    /// Replaces the rotation, then reads the loop successor anew.
    /// </summary>
    public void SetLoop(IReadOnlyList<LoopList> lists)
    {
        using (_lock.EnterScope())
        {
            if (_disposed) return;
            _loop.Rotation.Set(lists);
        }

        // This runs after the scope closes: LookAhead takes _lock itself and starts its load off
        // it.
        LookAhead();
    }

    /// <summary>
    /// The round in progress ran off its end, and the zone has another playlist: switches
    /// to it. False without loops, or when the rotation stays on the current list. A list
    /// read failure keeps the playing list going.
    /// </summary>
    private bool MoveToNextList()
    {
        ListRotation rotation;
        Guid current;
        lock (_lock)
        {
            // With no loop lists, the caller advances within the current list.
            if (_disposed || _loop.Rotation.Lists.Count == 0) return false;
            rotation = _loop.Rotation.Copy();
            current = _playlistId;
        }

        // The rotation decides which list plays now; its tracks are read at that moment.
        (Guid? to, List<CachedTrack> tracks) chosen;
        // Choose reads the chosen list's tracks from the DB, blocking. It runs on the copy and
        // outside _lock.
        try { chosen = rotation.Choose(current, LoadNow); }
        catch (Exception ex)
        {
            // The read fails, not the rotation's bookkeeping - the playing list goes on,
            // and the failure must not kill the advance path under it.
            _logger.LogWarning(ex, "[Schedule] Zone {Zone}: Loop lists could not be read - the playing list goes on", Short(_zoneId));
            return false;
        }

        var to = chosen.to;
        // No switch happens here; the caller steps through the current list instead.
        if (to is null || to == current) return false;

        // The chosen list's rule comes from the same consistent copy as its tracks.
        var rule = rotation.RuleOf(to.Value) ?? ShuffleRule.None;

        IReadOnlyDictionary<Guid, int>? saved = null;
        Guid? lastTrack = null;
        bool cachedLoaded;
        using (_lock.EnterScope())
        {
            var cached = _loop.Of(to.Value);
            // A list entered before keeps its queue in the loop store. The saved order and resume
            // track are read only when there is no such queue.
            cachedLoaded = cached is { Count: > 0 };
        }
        if (!cachedLoaded)
        {
            // DB reads outside the lock: the saved order, and the resume track.
            saved = (rule.OnLoad || rule.OnEnd)
                ? Task.Run(() => _savedOrder.LoadSavedAsync(to.Value)).GetAwaiter().GetResult()
                : null;
            lastTrack = Task.Run(() => LastTrackOfAsync(to.Value)).GetAwaiter().GetResult();
        }
        bool persist;
        TrackQueue entered;
        using (_lock.EnterScope())
        {
            if (_disposed) return true; // the finishing advance will not restart any track
            // The list being left is stored with its position, so re-entering it continues the
            // round.
            _loop.Keep(current, _queue); // the finished round waits for its re-entry
            (entered, persist) = _loop.Enter(to.Value, chosen.tracks, rule, saved, lastTrack);
            _queue = entered;
            _playlistId = to.Value;
            // The list being left is remembered only when the rotation no longer contains it.
            _leftList = !rotation.Contains(current) ? current : null;
        }

        _logger.LogInformation("[Schedule] Zone {Zone}: Loop - next track from playlist {Playlist} ({Idx}/{Total})", Short(_zoneId), Short(to.Value), entered.Index + 1, entered.Count);
        // This is not awaited: the advance goes on while the order is written.
        if (persist) _savedOrder.PersistAsync(to.Value, entered);
        return true;
    }

    /// <summary>
    /// A change went through after a loop advance left a list that is no longer in the rotation:
    /// the move off that list is reported once, with the track it left and the one it started.
    /// </summary>
    private void NoteMoveOffLeftList(Guid? from, Guid? now)
    {
        Guid? left;
        using (_lock.EnterScope())
        {
            left = _leftList;
            _leftList = null;
        }

        if (left != null) MovedOffLeftList?.Invoke(_zoneId, from, now);
    }

    /// <summary>
    /// The saved position this zone's loop starts at: the list last sounding (any loop
    /// list with a Position row), or the first list when none has one yet. Nothing
    /// when loops are off.
    /// </summary>
    private async Task<(Guid List, ShuffleRule Rule, Guid? AfterTrack)?> LoopStartAsync()
    {
        ListRotation rotation;
        lock (_lock)
        {
            // Null here means loops are off, and the requested playlist starts.
            if (_loop.Rotation.Lists.Count == 0) return null;
            rotation = _loop.Rotation.Copy();
        }

        var ids = rotation.Lists.Select(l => l.PlaylistId).ToList();
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        var positions = await db.PlaybackPositions
            .Where(p => p.ZoneId == _zoneId && ids.Contains(p.PlaylistId)).ToListAsync();
        // The row updated most recently names the list last sounding; it is null when no loop list
        // has a row yet.
        var sounding = positions.OrderByDescending(p => p.UpdatedAt).FirstOrDefault()?.PlaylistId;

        // The list to start with must play: a list now empty (its files gone) is passed
        // over in rotation order.
        Dictionary<Guid, List<CachedTrack>> loaded = new();
        // The first list with at least one playable track wins. Its saved LastTrackId becomes the
        // resume track.
        foreach (var id in rotation.After(sounding))
            if ((loaded[id] = await LoadPlaylistTracksAsync(id)).Count > 0)
                return (id, rotation.RuleOf(id) ?? ShuffleRule.None,
                    positions.FirstOrDefault(p => p.PlaylistId == id)?.LastTrackId);

        return null; // nothing sounds: the requested list starts
    }

    /// <summary>
    /// <see cref="LoopStartAsync"/> with its failures logged: a broken resume read must not
    /// kill the requested list's start.
    /// </summary>
    private async Task<(Guid List, ShuffleRule Rule, Guid? AfterTrack)?> LoopStartLoggedAsync()
    {
        try { return await LoopStartAsync(); }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[Schedule] Zone {Zone}: Loop start could not be read - the requested list starts", Short(_zoneId));
            return null;
        }
    }

    /// <summary>Synchronous read for the advance path.</summary>
    private List<CachedTrack> LoadNow(Guid playlistId)
        => Task.Run(() => LoadPlaylistTracksAsync(playlistId)).GetAwaiter().GetResult();

    /// <summary>The saved resume track of a loop list.</summary>
    private async Task<Guid?> LastTrackOfAsync(Guid playlistId)
    {
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        // The key values go in the order of PlaybackPosition's composite key: zone first, then
        // playlist.
        return (await db.PlaybackPositions.FindAsync([_zoneId, playlistId]))?.LastTrackId;
    }

    public Task RefreshTracksAsync(Guid playlistId)
    {
        lock (_lock) // swapping and re-reading are one unit. INVARIANT: no await under the _lock
        {
            // A playlist other than the zone's own is adopted only as an idle loop list. Anything
            // else is ignored.
            if (playlistId != _playlistId)
            {
                // Adopted only while nothing plays: not disposed, a listed loop list,
                // an empty queue and no track.
                if (_disposed || !_loop.Rotation.Contains(playlistId) || _queue.Count > 0 || _transition.HasTrack(_currentDecode))
                    return Task.CompletedTask;

                _loop.Keep(_playlistId, _queue); // its queue waits in the loop store (empty when nothing sounded yet)
                // A list entered before resumes its kept queue; otherwise it gets a fresh, empty
                // one.
                _queue = _loop.Of(playlistId) ?? new();
                // The rotation's rule for the list overrides whatever rule the kept queue carried.
                _queue.Rule = _loop.Rotation.RuleOf(playlistId) ?? ShuffleRule.None;
                _playlistId = playlistId;
            }
        }

        // The reload runs after the lock is released and reads the _playlistId that was just set.
        return RefreshTracksAsync();
    }

    /// <summary>
    /// The playlist's shuffle settings changed while it plays: a new round under the new rule.
    /// With <paramref name="cutTrack"/> and an open change the new round starts at its first
    /// track right away; otherwise the playing track stays first. The order is saved afterwards
    /// when the rule keeps a device order.
    /// </summary>
    public async Task StartNewRoundAsync(ShuffleRule rule, bool cutTrack)
    {
        // Guid.Empty means no playlist was ever started, so there is nothing to reorder.
        if (_playlistId == Guid.Empty) return;

        List<CachedTrack>? catalog = null;
        // On failure the catalog stays null and NewRound works from the last snapshot.
        try { catalog = await LoadPlaylistTracksAsync(_playlistId); }
        catch (Exception ex)
        {
            // Re-read fails: the last catalog snapshot is used for the settings switch now.
            _logger.LogWarning(ex, "[Schedule] Zone {Zone}: Track list read failed for the new round (the last one is used)", Short(_zoneId));
        }

        bool cut;
        using (_lock.EnterScope())
        {
            if (_disposed) return;
            // A cut needs both the request and an accepted change. Accepting opens the change that
            // the finally block below closes.
            cut = OpensCut(cutTrack, _transition, _currentDecode, Crossfades);
            // Without a cut, the playing track stays first and keeps playing, so no track change
            // is needed.
            _queue.NewRound(rule, catalog, keepCurrent: !cut);
            _logger.LogInformation("[Schedule] Zone {Zone}: Shuffle rule changed - new round ({Rule}, {Mode}), {Total} tracks", Short(_zoneId), rule, cut ? "cut to its first track" : "the playing track first", _queue.Count);
        }

        if (cut)
        {
            // This starts the new round's first track. GiveUpSlot fades the playing track out
            // first when the transition asks for it.
            try { PlayCurrentTrack(); }
            catch (Exception ex) { _logger.LogError(ex, "[Schedule] Zone {Zone}: CRASH starting the new round", Short(_zoneId)); }
            finally { using (_lock.EnterScope()) _transition.Close(); }
        }

        bool deviceOrder;
        // Only a rule that keeps a device order is persisted; a disposed player writes nothing.
        using (_lock.EnterScope()) deviceOrder = !_disposed && _queue.DeviceOrder;
        if (deviceOrder) await _savedOrder.PersistAsync(_playlistId, _queue);
    }

    /// <summary>
    /// Whether a new round may open its change: the zone asked for a cut and the transition
    /// accepts a requested change.
    /// </summary>
    internal static bool OpensCut(bool cutTrack, TrackTransition transition, int currentStream, bool crossfade)
        => cutTrack && transition.TryOpenRequested(currentStream, crossfade, out _);

    private void OnFadeOutCallback(int handle, int channel, int data, IntPtr user)
    {
        // This position sync fires a fade length before the end, on the mixer thread (MIXTIME).
        // Only the handover happens here; loading the next track goes to a Task.
        try
        {
            CachedTrack? endedTrack;
            int oldStream, released;
            lock (_lock)
            {
                // A stream already handed over can still fire its sync; only the current decode
                // starts a crossfade.
                if (_currentDecode == 0 || channel != _currentDecode) return;
                if (_fadeDurationSec <= 0) return; // crossfade disabled: the End callback loads the next track after the hard cut
                if (!_transition.TryOpen()) return; // another change reaches first

                _logger.LogInformation("[Schedule] Zone {Zone}: Crossfade - fade-out started", Short(_zoneId));
                // This slides the track's own volume to 0. Since the sync sits at length minus the
                // fade, a 3 s fade reaches silence at the track's end.
                Bass.BASS_ChannelSlideAttribute(_currentDecode, BASSAttribute.BASS_ATTRIB_VOL, 0f, _fadeDurationSec * 1000);
                endedTrack = CurrentTrack; // advance/count rules need the fading-out track's identity, not the next one
                var playing = _playing;
                // The slot is emptied so that StartDecode can fill it with the next track while
                // this one keeps playing as outgoing.
                oldStream = TakeCurrentDecode();
                // HandOver returns any stream it held before, or 0, for freeing.
                released = _transition.HandOver(oldStream, playing);
            }

            FreeStreamLater(released); // a previously handed-over stream goes
            // The stream's original End sync still calls OnTrackEndCallback, which ignores it
            // because the channel is no longer current. This sync frees it instead.
            BassMix.BASS_Mixer_ChannelSetSync(oldStream, BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_END, 0, _onFadingOutTrackEndProc, IntPtr.Zero);

            // Load next track - its fade-in overlaps while the old one finishes
            _ = Task.Run(() => ChangeTrack(endedTrack));
        }
        catch (Exception ex) { _logger.LogError(ex, "[Schedule] Zone {Zone}: CRASH in OnFadeOutCallback", Short(_zoneId)); }
    }

    /// <summary>
    /// Hands the playing track over to the transition so it fades out before <paramref name="next"/>
    /// starts. True when a track is fading out; otherwise the current decode is cleaned up and the
    /// next track starts right away.
    /// </summary>
    private bool GiveUpSlot(CachedTrack next)
    {
        int outgoing = 0;
        int released = 0;
        using (_lock.EnterScope())
        {
            // Whether anything fades depends on TrackTransition for the playing and the next
            // track. A disposed player or an empty slot never fades.
            if (!_disposed && _currentDecode != 0 && _transition.FadesOutFor(_playing, next.Id))
            {
                var playing = _playing;
                outgoing = TakeCurrentDecode();
                released = _transition.HandOver(outgoing, playing);
            }
        }

        // Nothing is fading out, so the current stream is freed at once: a hard cut.
        if (outgoing == 0)
        {
            CleanupCurrentDecode();
            return false;
        }

        FreeStreamLater(released);
        Bass.BASS_ChannelSlideAttribute(outgoing, BASSAttribute.BASS_ATTRIB_VOL, 0f, RequestedChangeFade.FadeOutMs);
        // The position sits the fade plus the tail past the current read position. With a 2 s
        // FadeOut it lands 2.5 s of audio ahead.
        long silentAt = Bass.BASS_ChannelGetPosition(outgoing)
            + Bass.BASS_ChannelSeconds2Bytes(outgoing, RequestedChangeFade.FadeOut.TotalSeconds + FadeOutTailSec);
        // Two syncs cover a track that ends before reaching silentAt. Whichever fires first frees
        // the stream, and Release turns the second into a no-op.
        BassMix.BASS_Mixer_ChannelSetSync(outgoing, BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_POS, silentAt, _onFadingOutTrackEndProc, IntPtr.Zero);
        BassMix.BASS_Mixer_ChannelSetSync(outgoing, BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_END, 0, _onFadingOutTrackEndProc, IntPtr.Zero);
        _logger.LogInformation("[Schedule] Zone {Zone}: Requested change - fading the playing track out, the next starts once it is silent", Short(_zoneId));
        return true;
    }

    /// <summary>
    /// Waits out the fade-out <see cref="GiveUpSlot"/> started; false when the player was
    /// disposed meanwhile.
    /// </summary>
    private bool WaitFadeOut(TimeSpan fadeOut)
    {
        // This blocks the calling thread for the whole fade, outside _lock.
        Thread.Sleep(fadeOut);
        using var _ = _lock.EnterScope();
        return !_disposed && _subMixer != 0; // disposed meanwhile: nothing may open after it
    }

    /// <summary>
    /// The fading-out track reached its end (or its silent position): its stream is freed,
    /// and when the playing track has left the playlist meanwhile, the zone moves on.
    /// </summary>
    private void OnFadingOutTrackEndCallback(int handle, int channel, int data, IntPtr user)
    {
        try
        {
            bool moveOn;
            lock (_lock)
            {
                // Release is false when this channel is not the held outgoing stream: the second
                // of two syncs, or a stream already reset away.
                if (!_transition.Release(channel)) return;
                moveOn = MovesOnAfterFadeOut(_disposed, _queue.CurrentLeaving);
            }

            _logger.LogInformation("[Schedule] Zone {Zone}: Crossfade - old track done, scheduling cleanup", Short(_zoneId));
            // Freeing is deferred to a Task; the mixer callback returns at once.
            FreeStreamLater(channel);

            // The playing track left the playlist during the crossfade: move on to the next one.
            if (moveOn)
            {
                // Step starts a track and may wait out a fade, so it runs on the pool and not on
                // the mixer thread.
                _ = Task.Run(() =>
                {
                    var outcome = Step(TrackStep.Next);
                    _logger.LogInformation("[Schedule] Zone {Zone}: Playing track left the playlist during a crossfade - moving on: {Outcome}", Short(_zoneId), outcome.Outcome);
                });
            }
        }
        catch (Exception ex) { _logger.LogError(ex, "[Schedule] Zone {Zone}: CRASH in OnFadingOutTrackEndCallback", Short(_zoneId)); }
    }

    /// <summary>Whether the playing track left the playlist (nothing is disposed).</summary>
    internal static bool MovesOnAfterFadeOut(bool disposed, bool currentLeaving)
        => !disposed & currentLeaving;

    /// <summary>
    /// Frees an outgoing fade stream off-thread after a short grace: the mixer has
    /// usually dropped its channel already by then.
    /// </summary>
    private void FreeStreamLater(int stream)
    {
        if (stream == 0) return;
        _ = Task.Run(() =>
        {
            try
            {
                // The 200 ms grace lets the mixer drop the channel before it is freed.
                Thread.Sleep(200);
                FreeStream(stream);
                _logger.LogDebug("[Schedule] Zone {Zone}: Crossfade - old stream freed", Short(_zoneId));
            }
            catch (Exception ex) { _logger.LogError(ex, "[Schedule] Zone {Zone}: Error freeing old stream", Short(_zoneId)); }
        });
    }

    private void OnTrackEndCallback(int handle, int channel, int data, IntPtr user)
    {
        try
        {
            CachedTrack? endedTrack;
            lock (_lock)
            {
                // With a crossfade the old track's own End fires after its fade completes.
                // If a new track is already active on a different channel, this is stale.
                if (channel != _currentDecode)
                {
                    _logger.LogDebug("[Schedule] Zone {Zone}: END sync for non-current channel {Ch} - ignoring (crossfade handled)", Short(_zoneId), channel);
                    return;
                }
                // The change stays open until ChangeTrack closes it in its finally block.
                if (!_transition.TryOpen()) return; // another change reaches first

                // The ended track is captured before the advance moves the queue on.
                endedTrack = CurrentTrack;
            }

            // SYNC_MIXTIME callback must return quickly: file I/O and decode on a Task.
            _ = Task.Run(() => ChangeTrack(endedTrack));
        }
        catch (Exception ex) { _logger.LogError(ex, "[Schedule] Zone {Zone}: CRASH in OnTrackEndCallback", Short(_zoneId)); }
    }

    /// <summary>
    /// Steps the queue forward or back and starts the resulting track. Reports the outcome,
    /// the track it left and, when a track changed or restarted, the track it started.
    /// Always closes the open change.
    /// </summary>
    private TrackChangeResult ChangeTrack(CachedTrack? endedTrack, TrackStep step = TrackStep.Next)
    {
        // Declared outside the try, so the catch can still report the leaving track.
        Guid? from = null;
        try
        {
            // The current track BEFORE any queue step names the leaving track.
            lock (_lock)
                from = CurrentTrack?.Id;

            Action? undoStep = null;
            if (step == TrackStep.Next) AdvanceTrack();
            else
            {
                lock (_lock) { if (!_disposed) _queue.Back(); }
                // If a backward step lands on an unplayable track, PlayCurrentTrack skips it with
                // this: the skip keeps moving backward past it instead of forward.
                undoStep = () => { lock (_lock) { if (!_disposed && from != null) _queue.PassOverBack(from.Value); } };
            }

            // The event is raised after the queue step and before the next track starts.
            if (endedTrack != null) TrackEnded?.Invoke(_zoneId, endedTrack.Id);
            var started = PlayCurrentTrack(undoStep);
            bool halted;
            Guid? now;
            lock (_lock) { halted = _disposed; now = CurrentTrack?.Id; }
            var outcome = OutcomeOf(started, from, now, halted);
            // Only a real change can move off a left list; a restart or a failure stays where it
            // was.
            if (outcome == TrackChangeOutcome.Changed) NoteMoveOffLeftList(from, now);
            // Natural track ends are logged by their callbacks; only requested steps are logged
            // here.
            if (endedTrack == null) _logger.LogInformation("[Schedule] Zone {Zone}: track {Step} requested - {Outcome}", Short(_zoneId), step, outcome);
            return new(outcome, step,
                FromTrackId: from,
                ToTrackId: outcome is TrackChangeOutcome.Changed or TrackChangeOutcome.Restarted ? now : null);
        }
        catch (Exception ex)
        {
            // An exception escaping here would kill the process; log it and report the failure.
            _logger.LogError(ex, "[Schedule] Zone {Zone}: CRASH in ChangeTrack", Short(_zoneId));
            return new(TrackChangeOutcome.Failed, step, FromTrackId: from, ToTrackId: null);
        }
        finally { lock (_lock) _transition.Close(); }
    }

    /// <summary>
    /// What the play path just did, against the track the change left and the track it
    /// started: NoMusic when disposed, Failed when nothing started, Restarted when the same
    /// track started again, else Changed.
    /// </summary>
    internal static TrackChangeOutcome OutcomeOf(TrackStart started, Guid? from, Guid? now, bool disposed)
        => disposed ? TrackChangeOutcome.NoMusic
        : started != TrackStart.Started ? TrackChangeOutcome.Failed
        : from.HasValue && from == now ? TrackChangeOutcome.Restarted
        : TrackChangeOutcome.Changed;

    /// <summary>
    /// Moves to the next track: to the next loop list when the rotation switches, otherwise
    /// the track list is re-read and adopted, and the queue advances.
    /// </summary>
    private void AdvanceTrack()
    {
        // A loop switch has already installed the next list's queue, so there is nothing to
        // advance here.
        if (MoveToNextList()) return;

        // Re-read off the lock
        List<CachedTrack>? refreshed = null;
        Dictionary<Guid, int>? deviceOrder = null;
        try
        {
            var tracks = Task.Run(() => LoadPlaylistTracksAsync(_playlistId))
                .GetAwaiter().GetResult();
            // The saved order is only needed when the round starts off it (empty queue).
            if (_queue.Count == 0 && (_queue.Rule.OnLoad || _queue.Rule.OnEnd))
            {
                deviceOrder = Task.Run(() => _savedOrder.LoadMapAsync(_playlistId))
                    .GetAwaiter().GetResult();
            }
            refreshed = tracks;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[Schedule] Zone {Zone}: Track list refresh failed (continuing with current snapshot)", Short(_zoneId));
        }

        bool reorder = false;
        lock (_lock)
        {
            if (_disposed) return;

            // The size before adopting is kept only for the log line.
            var keptCount = _queue.Kept.Count;
            // With force: false the queue keeps its position and only takes in the changed list.
            if (refreshed != null && _queue.Adopt(refreshed, deviceOrder, force: false))
            {
                _logger.LogInformation("[Schedule] Zone {Zone}: Track list {Change} {Old} → {New}", Short(_zoneId), DescribeListChange(keptCount, _queue.Kept.Count), keptCount, _queue.Kept.Count);
                // A changed list is persisted when the rule keeps a device order.
                reorder = _queue.DeviceOrder;
            }

            switch (_queue.Advance())
            {
                case TrackQueue.Step.Empty: return; // an empty list has no order to save
                case TrackQueue.Step.Reshuffled:
                    reorder = true; // the saved order must carry the re-shuffle
                    _logger.LogInformation("[Schedule] Zone {Zone}: Playlist loop - re-shuffled harmonically", Short(_zoneId));
                    break;
            }
        }

        // This is not awaited, so the advance does not wait on the DB write.
        if (reorder) _savedOrder.PersistAsync(_playlistId, _queue);
    }

    private void CleanupCurrentDecode()
    {
        int handle;
        using (_lock.EnterScope())
        {
            handle = TakeCurrentDecode();
        }
        FreeStream(handle);
    }

    /// <summary>
    /// Takes ownership of the current decode handle and clears the activity attribution
    /// and both sync handles. MUST be called under _lock. Callers decide when to free the
    /// returned handle. Returns 0 when there is nothing to release.
    /// </summary>
    private int TakeCurrentDecode()
    {
        var handle = _currentDecode;
        _currentDecode = 0;
        _playing = null;
        _currentEndSync = 0;
        _currentFadeOutSync = 0;
        return handle;
    }

    /// <summary>
    /// Removes a stream from its mixer and frees it, with no grace period.
    /// </summary>
    private static void FreeStream(int stream)
    {
        if (stream == 0) return;
        // The stream leaves the mixer before it is freed.
        BassMix.BASS_Mixer_ChannelRemove(stream);
        Bass.BASS_StreamFree(stream);
    }

    /// <summary>
    /// Reloads this zone's track list from the database and adopts it into the active queue.
    /// Called when the playlist's tracks changed while it plays. An exhausted player with
    /// tracks again wakes up; a current track that left the list is skipped while it plays;
    /// an empty playlist that got tracks starts playback.
    /// </summary>
    public async Task RefreshTracksAsync()
    {
        // Guid.Empty means nothing was ever started, so there is nothing to refresh.
        if (_playlistId == Guid.Empty) return;

        try
        {
            var refreshed = await LoadPlaylistTracksAsync(_playlistId);

            Dictionary<Guid, int>? deviceOrder = (_queue.Rule.OnLoad || _queue.Rule.OnEnd)
                ? await _savedOrder.LoadMapAsync(_playlistId)
                : null;

            bool reorder = false;
            bool startPlayback = false;
            bool skipCurrent = false;

            lock (_lock)
            {
                // A spent failure budget is lifted by a refresh with tracks on an attached zone.
                bool wake = RetriesOnRefresh(_failures.IsExhausted, refreshed.Count, _subMixer != 0);

                var keptCount = _queue.Kept.Count;
                // A wake is passed as restart. False means the list is unchanged, so nothing below
                // applies.
                if (!_queue.Adopt(refreshed, deviceOrder, wake))
                    return;
                reorder = _queue.DeviceOrder;
                // Example: the list goes from 0 to 4 tracks on an attached zone with no stream, so
                // playback starts.
                startPlayback = StartsOnGrowth(keptCount, _queue.Count, _subMixer != 0, _transition.HasTrack(_currentDecode));

                // The queue goes back to the start of its round before the first track plays.
                if (startPlayback) _queue.Restart();

                // A wake takes precedence: the leaving track is dropped rather than skipped, and
                // playback restarts.
                if (wake)
                {
                    _failures.Reset();
                    _queue.DropLeaving();
                    startPlayback = true;
                }
                else if (_queue.CurrentLeaving)
                {
                    // A playing track that left the list is skipped; with nothing playing it is dropped.
                    skipCurrent = SkipsDroppedTrack(_subMixer != 0, _transition.HasTrack(_currentDecode));
                    if (!skipCurrent) _queue.DropLeaving();
                }
                _logger.LogInformation("[Schedule] Zone {Zone}: Track list {Change} {Old} → {New} (live refresh)", Short(_zoneId), DescribeListChange(keptCount, _queue.Kept.Count), keptCount, _queue.Kept.Count);
            }

            // Step runs outside _lock. It is refused when the transition does not accept a
            // requested change.
            if (skipCurrent)
            {
                var outcome = Step(TrackStep.Next);
                _logger.LogInformation("[Schedule] Zone {Zone}: Playing track left the playlist - moving on: {Outcome}", Short(_zoneId), outcome.Outcome);
            }

            if (reorder) await _savedOrder.PersistAsync(_playlistId, _queue);

            if (startPlayback)
            {
                _logger.LogInformation("[Schedule] Zone {Zone}: Tracks arrived for an empty playlist - starting playback", Short(_zoneId));
                // A ducked zone keeps its duck level until Restore.
                if (!_isDucked) Bass.BASS_ChannelSetAttribute(_subMixer, BASSAttribute.BASS_ATTRIB_VOL, _volume / 100f);
                PlayCurrentTrack();
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[Schedule] Zone {Zone}: Live track refresh failed", Short(_zoneId));
        }
    }

    /// <summary>
    /// Whether a refresh starts playback of its own: the list had nothing and the tracks
    /// are in, while the zone is attached with nothing playing.
    /// </summary>
    internal static bool StartsOnGrowth(int oldCount, int newCount, bool attached, bool hasStream)
        => oldCount == 0 && newCount > 0 && attached && !hasStream;

    /// <summary>
    /// Whether a non-empty refresh of an exhausted, attached player brings it back.
    /// An empty refresh never wakes it.
    /// </summary>
    internal static bool RetriesOnRefresh(bool exhausted, int newCount, bool attached)
        => exhausted && newCount > 0 && attached;

    /// <summary>
    /// Whether a current track that left the refreshed list earns a skip: only when the
    /// zone is attached and a track is playing.
    /// </summary>
    internal static bool SkipsDroppedTrack(bool attached, bool hasTrack)
        => attached && hasTrack;

    /// <summary>The listed change of a refresh, named as it happened: grew, shrank, same size.</summary>
    internal static string DescribeListChange(int oldCount, int newCount)
        => newCount > oldCount ? "grew" : newCount < oldCount ? "shrank" : "same size";

    /// <summary>The playlist's downloaded, existing tracks in set order.</summary>
    private Task<List<CachedTrack>> LoadPlaylistTracksAsync(Guid playlistId)
        => LoadPlayableTracksAsync(_scopeFactory, playlistId);

    /// <summary>
    /// One scope per call, every file checked for existence: the playlist's downloaded
    /// tracks in set order.
    /// </summary>
    internal static async Task<List<CachedTrack>> LoadPlayableTracksAsync(IServiceScopeFactory scopeFactory, Guid playlistId, CancellationToken ct = default)
    {
        // Each call gets its own scope and DbContext, so concurrent loads never share a context.
        using var scope = scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();

        // Only downloaded tracks with a path are queried, in the playlist's SortOrder.
        var tracks = await db.CachedPlaylistTracks
            .Where(pt => pt.PlaylistId == playlistId)
            .OrderBy(pt => pt.SortOrder)
            .Include(pt => pt.Track)
            .Select(pt => pt.Track)
            .Where(t => t.DownloadStatus == DownloadStatus.Downloaded && t.LocalPath != null)
            .ToListAsync(ct);

        // Keep only tracks that exist on disk: files may disappear between sync cycles.
        return tracks.Where(t => File.Exists(t.LocalPath)).ToList();
    }

    /// <returns>What the start amounted to: <see cref="TrackStart.Unplayable"/> when no track could come up
    /// before the failure budget was spent, <see cref="TrackStart.Halted"/> when none ran at all -
    /// teardown, nothing to play.</returns>
    private TrackStart PlayCurrentTrack(Action? passOver = null)
    {
        // An exhausted budget stays exhausted until a refresh that wakes the player resets it.
        if (_failures.IsExhausted) return TrackStart.Unplayable;

        // A failed track is marked for re-download and stepped over - with the change's
        // own step when one is given, else the ordinary advance.
        var started = StartWithinBudget(_failures, StartCurrentTrack, () =>
        {
            _startAtSec = 0; // a deviating advance must not start at some earlier resume position
            var track = CurrentTrack;
            if (track != null) TrackFileRepair.MarkForRedownloadAsync(_scopeFactory, track.Id, _logger); // fire-and-forget: no DB await on the decode path
            (passOver ?? AdvanceTrack)();
        });

        // The warning is logged once per failing start, after the budget has been spent.
        if (started == TrackStart.Unplayable)
            _logger.LogWarning("[Schedule] Zone {Zone}: {Limit} tracks in a row could not be played - stopped until new content or a new block", Short(_zoneId), TrackFailureBudget.Limit);

        return started;
    }

    /// <summary>
    /// Starts the current track, skipping failures one at a time until something plays or
    /// the budget is spent. A start that comes through resets the budget.
    /// </summary>
    internal static TrackStart StartWithinBudget(TrackFailureBudget budget, Func<TrackStart> startCurrent, Action skip)
    {
        // The skip runs before the failure is counted. With Limit 5, five unplayable starts in a
        // row skip five tracks and then stop.
        while (!budget.IsExhausted)
        {
            var started = startCurrent();
            // Only a real start resets the budget. Halted returns without touching it.
            if (started == TrackStart.Started) budget.Reset();
            if (started != TrackStart.Unplayable) return started;
            skip();
            budget.RecordFailure();
        }
        return TrackStart.Unplayable;
    }

    /// <summary>
    /// Starts the current track: a missing or empty file is unplayable; otherwise the
    /// playing track fades out first when the transition asks for it.
    /// </summary>
    private TrackStart StartCurrentTrack()
    {
        if (_subMixer == 0)
            return TrackStart.Halted; // playback over while a track was still awaited

        var track = CurrentTrack;
        if (track == null)
        {
            // With no current track, any stream still held is freed, and nothing is started.
            CleanupCurrentDecode();
            return TrackStart.Halted;
        }

        // An empty file is unusable the same as a missing one.
        if (TrackFileRepair.IsUnusable(TrackFileRepair.LengthOf(track.LocalPath)))
        {
            _logger.LogWarning("[Schedule] Zone {Zone}: File missing or empty: {Title}", Short(_zoneId), track.Title);
            // Missing and empty files count as failures, so the budget skips past them.
            return TrackStart.Unplayable;
        }

        // The outgoing track fades out first; only then is the next one started.
        return RequestedChangeFade.StartAfter(GiveUpSlot(track), WaitFadeOut, () => StartDecode(track));
    }

    /// <summary>
    /// The decode-and-mix half of starting a track: the stream goes up, attaches to
    /// the zone's mixer, gets its fades and syncs, and is reported as started.
    /// </summary>
    private TrackStart StartDecode(CachedTrack track)
    {
        // A mixer source must be a decoding stream. Float samples match the float mixing chain.
        var newStream = Bass.BASS_StreamCreateFile(track.LocalPath, 0, 0,
            BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);

        if (newStream == 0)
        {
            _logger.LogWarning("[Schedule] Zone {Zone}: Cannot decode '{Title}': {Error}", Short(_zoneId), track.Title, Bass.BASS_ErrorGetCode());
            return TrackStart.Unplayable;
        }

        // Apply resume position if set
        if (_startAtSec > 0)
        {
            // The position is set before the stream joins the mixer, so the start of the file is
            // never read out.
            Bass.BASS_ChannelSetPosition(newStream, Bass.BASS_ChannelSeconds2Bytes(newStream, _startAtSec));
            // The offset is used once; later starts play from the beginning.
            _startAtSec = 0;
        }

        if (!BassMix.BASS_Mixer_StreamAddChannel(_subMixer, newStream, BASSFlag.BASS_DEFAULT))
        {
            _logger.LogError("[Schedule] Zone {Zone}: Failed to add track to mixer: {Error}", Short(_zoneId), Bass.BASS_ErrorGetCode());
            // The stream never reached the mixer, so freeing it is enough.
            Bass.BASS_StreamFree(newStream);
            return TrackStart.Halted;
        }

        bool disposedInFlight;
        lock (_lock)
        {
            disposedInFlight = _disposed;
            if (!disposedInFlight)
            {
                _currentDecode = newStream;
                _playing = track.Id;
                _transition.Close(); // the change this stream serves is done
            }
        }
        if (disposedInFlight)
        {
            // The stream was already added to the mixer, so it is removed there first.
            BassMix.BASS_Mixer_ChannelRemove(newStream);
            Bass.BASS_StreamFree(newStream);
            return TrackStart.Halted;
        }

        if (_fadeDurationSec > 0)
        {
            // Fade in
            float targetVol = _volume / 100f;
            // The volume starts at 0 so the fade-in begins in silence.
            Bass.BASS_ChannelSetAttribute(newStream, BASSAttribute.BASS_ATTRIB_VOL, 0f);
            Bass.BASS_ChannelSlideAttribute(newStream, BASSAttribute.BASS_ATTRIB_VOL, targetVol, _fadeDurationSec * 1000);

            // Schedule fade-out so next track starts before this one ends.
            // MIXTIME: the mixer reads ahead of the play position — firing on
            // play-head elapsed time would be audible early.
            long length = Bass.BASS_ChannelGetLength(newStream);
            double totalSec = Bass.BASS_ChannelBytes2Seconds(newStream, length);
            // Example: a 200 s track with a 3 s fade gets its fade-out sync at 197 s.
            double fadeOutAtSec = totalSec - _fadeDurationSec;
            // The fade-out sync is set only when the track is longer than twice the fade. A 5 s
            // track with a 3 s fade gives 2 s, which is not enough, so its End sync ends it with a
            // hard cut.
            if (fadeOutAtSec > _fadeDurationSec)
            {
                long pos = Bass.BASS_ChannelSeconds2Bytes(newStream, fadeOutAtSec);
                _currentFadeOutSync = BassMix.BASS_Mixer_ChannelSetSync(newStream,
                    BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_POS, pos, _onFadeOutProc, IntPtr.Zero);
            }
        }
        else
        {
            // Crossfading off: hard cut, End sync loads the next track
            Bass.BASS_ChannelSetAttribute(newStream, BASSAttribute.BASS_ATTRIB_VOL, _volume / 100f);
        }

        // The End sync is set in every case. It is the only advance when no fade-out sync was set.
        _currentEndSync = BassMix.BASS_Mixer_ChannelSetSync(newStream,
            BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_END, 0, _onTrackEndProc, IntPtr.Zero);

        _logger.LogInformation("[Schedule] Zone {Zone}: ▶ {Title} - {Artist} [{Index}/{Total}]", Short(_zoneId), track.Title, track.Artist, _queue.Index + 1, _queue.Count);

        // The look-ahead is read again after every start, since the current list may have changed.
        LookAhead();

        // Report the started track: a schedule window's end is measured against it.
        TrackStarted?.Invoke(_zoneId, track.Id);

        return TrackStart.Started;
    }

    /// <summary>
    /// Creates the schedule player's 44100 Hz / 2-channel sub-mixer and adds it as a source on the
    /// zone's master mixer - returns false when the sub-mixer cannot be created or cannot attach.
    /// Null outputMatrix = no explicit mapping.
    /// </summary>
    public bool AttachToMaster(int masterMixer, int deviceIndex, float[,]? outputMatrix)
    {
        if (masterMixer == 0) return false;

        _subMixer = CreateSubMixer(masterMixer, deviceIndex, outputMatrix, _logger, "Schedule", _zoneId);
        return _subMixer != 0;
    }

    /// <summary>
    /// The sub-mixer a zone's player feeds into its master mixer (the announcement player's too):
    /// its handle, or 0 when it cannot be created or cannot attach.
    /// </summary>
    internal static int CreateSubMixer(int masterMixer, int deviceIndex, float[,]? outputMatrix, ILogger logger, string tag, Guid zoneId)
    {
        // Mixer creation is device-bound: the current device must be the one the sub-mixer lives on.
        Bass.BASS_SetDevice(deviceIndex);
        // A decoding stream is needed to feed the master mixer. NONSTOP keeps it producing silence
        // between tracks instead of stalling.
        var subMixer = BassMix.BASS_Mixer_StreamCreate(44100, 2, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_MIXER_NONSTOP);
        if (subMixer == 0)
        {
            logger.LogError("[{Tag}] Zone {Zone}: Sub-mixer create failed: {Error}", tag, Short(zoneId), Bass.BASS_ErrorGetCode());
            return 0;
        }

        // The MATRIX flag is required for the later BASS_Mixer_ChannelSetMatrix calls to apply.
        if (!BassMix.BASS_Mixer_StreamAddChannel(masterMixer, subMixer, BASSFlag.BASS_MIXER_MATRIX))
        {
            logger.LogError("[{Tag}] Zone {Zone}: Failed to add to master: {Error}", tag, Short(zoneId), Bass.BASS_ErrorGetCode());
            Bass.BASS_StreamFree(subMixer);
            return 0;
        }

        if (outputMatrix is not null)
        {
            BassMix.BASS_Mixer_ChannelSetMatrix(subMixer, outputMatrix);
        }
        
        return subMixer;
    }

    /// <summary>
    /// Reapplies this zone's output mapping. Null leaves the current mapping as it is.
    /// </summary>
    public void UpdateMatrix(float[,]? matrix)
    {
        if (_subMixer == 0) return;
        if (matrix is not null)
            BassMix.BASS_Mixer_ChannelSetMatrix(_subMixer, matrix);
    }

    /// <summary>
    /// Starts playback of the given playlist. If <paramref name="resumeAfterTrackId"/> is set,
    /// playback resumes on the successor of that track instead of starting from the first.
    /// When the first track did not start, the open change is closed.
    /// </summary>
    public async Task PlayAsync(Guid playlistId, int volume, ShuffleRule shuffle, Guid? resumeAfterTrackId = null, int fadeDurationSec = 3, (Guid Track, int AtSec)? resumeAt = null, bool newRound = false)
    {
        // Halted is the default, so an exception in PlayFirstAsync still closes the change in the
        // finally block.
        var started = TrackStart.Halted;
        try { started = await PlayFirstAsync(playlistId, volume, shuffle, resumeAfterTrackId, fadeDurationSec, resumeAt, newRound); }
        finally
        {
            if (started != TrackStart.Started)
                using (_lock.EnterScope()) _transition.Close();
        }
    }

    private async Task<TrackStart> PlayFirstAsync(Guid playlistId, int volume, ShuffleRule shuffle, Guid? resumeAfterTrackId, int fadeDurationSec, (Guid Track, int AtSec)? resumeAt, bool newRound)
    {
        // Loop start: without a resume position, a zone with loop lists starts on the loop's
        // saved list (or its first playable one) instead of the requested playlist.
        if (resumeAt is null && await LoopStartLoggedAsync() is { } start)
        {
            if (start.List != playlistId)
                _logger.LogInformation("[Schedule] Zone {Zone}: Loop starts with playlist {Playlist}", Short(_zoneId), Short(start.List));
            (playlistId, shuffle, resumeAfterTrackId) = start;
        }

        _playlistId = playlistId;
        _volume = volume;
        _queue.Rule = shuffle;
        _fadeDurationSec = fadeDurationSec;

        _queue.Load(await LoadPlaylistTracksAsync(playlistId));

        // With nothing downloaded, the caller's finally block closes the change the hold opened.
        if (_queue.Count == 0)
        {
            _logger.LogWarning("[Schedule] Zone {Zone}: No downloaded tracks for playlist {Playlist}", Short(_zoneId), Short(playlistId));
            return TrackStart.Halted;
        }

        Dictionary<Guid, int>? deviceOrder = (shuffle.OnLoad || shuffle.OnEnd)
            ? await _savedOrder.LoadSavedAsync(playlistId)
            : null;

        // Arrange the round from the saved order and the resume track.
        var (arrangement, resumed) = _queue.Arrange(deviceOrder, resumeAfterTrackId);
        switch (arrangement)
        {
            case TrackQueue.Arrangement.Saved:
                // On Saved, deviceOrder is non-null, since the arrangement came from it.
                _logger.LogInformation("[Schedule] Zone {Zone}: Applied persisted shuffle order ({Saved} saved, {Current} current tracks)", Short(_zoneId), deviceOrder!.Count, _queue.Count);
                if (resumed) _logger.LogInformation("[Schedule] Zone {Zone}: Resuming at {Idx}/{Total} (persisted shuffle order)", Short(_zoneId), _queue.Index + 1, _queue.Count);
                break;
            case TrackQueue.Arrangement.FreshShuffle:
                await _savedOrder.PersistAsync(playlistId, _queue); // fresh shuffle, save it for resume
                _logger.LogInformation("[Schedule] Zone {Zone}: Fresh harmonic shuffle - {Count} tracks", Short(_zoneId), _queue.Count);
                break;
            case TrackQueue.Arrangement.Merged:
                await _savedOrder.PersistAsync(playlistId, _queue);
                _logger.LogInformation("[Schedule] Zone {Zone}: Content changed while the zone did not play - the rest re-ordered from the resume track, going on at {Idx}/{Total}", Short(_zoneId), _queue.Index + 1, _queue.Count);
                break;
            case TrackQueue.Arrangement.Reshuffled:
                await _savedOrder.PersistAsync(playlistId, _queue); // a freshly shuffled order is saved, like any other
                _logger.LogInformation("[Schedule] Zone {Zone}: Resumed past the last track - re-shuffled harmonically ({Count} tracks)", Short(_zoneId), _queue.Count);
                break;
            case TrackQueue.Arrangement.Catalog:
                if (resumed) _logger.LogInformation("[Schedule] Zone {Zone}: Resuming at {Idx}/{Total}", Short(_zoneId), _queue.Index + 1, _queue.Count);
                break;
        }

        // Off-air resume: the resume position maps into this round after the round was arranged as usual.
        if (resumeAt is { } at)
        {
            // Only a non-null result sets a start offset.
            if (_queue.ContinueAt(at.Track, at.AtSec) is { } atSec)
            {
                _startAtSec = atSec;
                _logger.LogInformation("[Schedule] Zone {Zone}: Continuing {Idx}/{Total} at {Pos}s (output returned)", Short(_zoneId), _queue.Index + 1, _queue.Count, _startAtSec);
                if (newRound)
                {
                    // The shuffle rule changed off the air: a new round, the continued track first.
                    _queue.NewRound(shuffle, catalog: null, keepCurrent: true);
                    if (_queue.DeviceOrder) await _savedOrder.PersistAsync(playlistId, _queue);
                    _logger.LogInformation("[Schedule] Zone {Zone}: Shuffle rule changed while the output was gone - new round ({Rule}), the continued track first", Short(_zoneId), shuffle);
                }
            }
        }

        Task? leadIn;
        using (_lock.EnterScope())
        {
            // The lead-in is read under _lock because HoldStart sets it there.
            leadIn = _leadIn;
        }

        // The first track starts only after the zone fade-in window has elapsed.
        return await RequestedChangeFade.StartAfterAsync(leadIn, () =>
        {
            // A dispose during the lead-in stops the start.
            using (_lock.EnterScope()) { if (_disposed) return TrackStart.Halted; }
            if (!_isDucked)
                Bass.BASS_ChannelSetAttribute(_subMixer, BASSAttribute.BASS_ATTRIB_VOL, volume / 100f);
            return PlayCurrentTrack();
        });
    }

    // ── Volume & ducking ─────────────────────────────────────────────
    /// <summary>Sets the user volume. While ducked this only records the target — the next restore slides to it.</summary>
    public void SetVolume(int volume)
    {
        _volume = volume;
        // While ducked, only the target is recorded; Restore slides to it.
        if (!_isDucked && _subMixer != 0)
        {
            Bass.BASS_ChannelSetAttribute(_subMixer,
                BASSAttribute.BASS_ATTRIB_VOL, volume / 100f);
        }
    }

    /// <summary>Slides the zone down to the duck volume.</summary>
    public void Duck(int duckVolume, int fadeDurationMs = 500)
    {
        if (_subMixer == 0) return;
        // The flag is set first, so SetVolume stops touching the mixer mid-slide.
        _isDucked = true;
        SlideTo(duckVolume, fadeDurationMs);
        _logger.LogInformation("[Schedule] Zone {Zone}: Ducking to {Vol}%", Short(_zoneId), duckVolume);
    }

    /// <summary>Slides the zone to a volume. A non-positive duration jumps instead of sliding.</summary>
    private void SlideTo(int volume, int fadeDurationMs)
    {
        if (fadeDurationMs <= 0)
        {
            // The zero-length slide replaces any slide still running before the value is set.
            Bass.BASS_ChannelSlideAttribute(_subMixer,
                BASSAttribute.BASS_ATTRIB_VOL, volume / 100f, 0);
            Bass.BASS_ChannelSetAttribute(_subMixer, BASSAttribute.BASS_ATTRIB_VOL, volume / 100f);
            return;
        }
        Bass.BASS_ChannelSlideAttribute(_subMixer,
            BASSAttribute.BASS_ATTRIB_VOL, volume / 100f, fadeDurationMs);
    }

    /// <summary>
    /// Sets up ducking BEFORE playback begins — used when the zone already starts inside an
    /// interruption window.
    /// </summary>
    public void StartDucked(int duckVolume)
    {
        if (_subMixer == 0) return;
        // The duck level is set at once, without a slide, since nothing is heard yet.
        _isDucked = true;
        Bass.BASS_ChannelSetAttribute(_subMixer,
            BASSAttribute.BASS_ATTRIB_VOL, duckVolume / 100f);
        _logger.LogInformation("[Schedule] Zone {Zone}: Starting ducked at {Vol}%", Short(_zoneId), duckVolume);
    }

    /// <param name="fadeDurationMs">Ducking restore fade.</param>
    public void Restore(int fadeDurationMs = 500)
    {
        // Without a duck in force there is nothing to restore.
        if (_subMixer == 0 || !_isDucked) return;
        _isDucked = false;
        // The slide targets the latest _volume, including any value set while ducked.
        SlideTo(_volume, fadeDurationMs);
        _logger.LogInformation("[Schedule] Zone {Zone}: Restoring volume", Short(_zoneId));
    }

    /// <summary>
    /// A user-requested step forward or back. Refused when disposed or when the transition
    /// does not accept a requested change.
    /// </summary>
    public TrackChangeResult Step(TrackStep step)
    {
        lock (_lock) // the open and its arbitration settle as one unit
        {
            if (_disposed)
                return TrackChangeResult.Refused(TrackChangeOutcome.NoMusic, step);
            // A refusal reports why, and no change is opened.
            if (!_transition.TryOpenRequested(_currentDecode, Crossfades, out var refused))
                return TrackChangeResult.Refused(refused, step);
        }
        // ChangeTrack runs outside the lock and closes the opened change in its finally block.
        return ChangeTrack(null, step);
    }

    /// <summary>
    /// Current playback position of the active track, in seconds.
    /// </summary>
    public (int PositionSec, int DurationSec) GetPosition()
    {
        lock (_lock)
        {
            var stream = _currentDecode;
            if (stream == 0) return (0, 0);

            // Only a source that is playing or paused on the mixer has a position worth reporting.
            var active = BassMix.BASS_Mixer_ChannelIsActive(stream);
            if (active is not (BASSActive.BASS_ACTIVE_PLAYING or BASSActive.BASS_ACTIVE_PAUSED))
                return (0, 0);

            // This is the mixer's position for the source, that is, what is being heard.
            var posBytes = BassMix.BASS_Mixer_ChannelGetPosition(stream);
            if (posBytes < 0) return (0, 0);
            // Truncated to whole seconds: 12.9 s reports as 12.
            var posSec = (int)Bass.BASS_ChannelBytes2Seconds(stream, posBytes);

            var lengthBytes = Bass.BASS_ChannelGetLength(stream);
            var durationSec = (int)Bass.BASS_ChannelBytes2Seconds(stream, lengthBytes);

            return (posSec, durationSec);
        }
    }

    /// <summary>The crossfade's outgoing track, while it still plays. Null without a crossfade
    /// and once the fade ends.</summary>
    public OutgoingTrack? GetOutgoing()
    {
        lock (_lock)
        {
            var stream = _transition.Outgoing;
            // Both the stream and the track identity are needed; without either there is no
            // outgoing track.
            if (stream == 0 || _transition.OutgoingTrack is not { } id) return null;

            var active = BassMix.BASS_Mixer_ChannelIsActive(stream);
            if (active is not (BASSActive.BASS_ACTIVE_PLAYING or BASSActive.BASS_ACTIVE_PAUSED)) return null;

            var posBytes = BassMix.BASS_Mixer_ChannelGetPosition(stream);
            return posBytes < 0 ? null : new(id, (int)Bass.BASS_ChannelBytes2Seconds(stream, posBytes));
        }
    }

    /// <summary>How PlayCurrentTrack ended: settled silence versus a settled stream.</summary>
    internal enum TrackStart
    {
        /// <summary>The current track is playing on the zone's mixer.</summary>
        Started,

        /// <summary>No track could be started and the failure budget is spent.</summary>
        Unplayable,

        /// <summary>Nothing was playing and nothing could start — teardown, an empty
        /// queue. Settled, but not exhausted.</summary>
        Halted,
    }
}
