using System.Linq;
using FenvaLin.Player.Core;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Host.Shell;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace FenvaLin.Player.Host.Schedule;

/// <summary>
/// The <see cref="IScheduleEngine"/> implementation. One tick loop, one cycle,
/// level-triggered: every pass re-derives what every zone should be doing from
/// the active schedule and drives the audio engine toward it. Runtime schedule
/// changes (full sync, setup upload) call
/// <see cref="RebuildAllAsync"/>/<see cref="RebuildScheduleForZoneAsync"/> and
/// take effect on the next pass; nothing tears the loop down.
///
/// Each pass:
/// <list type="number">
/// <item>working hours -> outside them, with zones playing, every zone stops;</item>
/// <item>for each zone: resolve the heard block
/// (<see cref="ScheduleResolver.HeardBlocks"/>: plays or silences per
/// priority), decide the zone's actions and apply them to the engine;</item>
/// <item>announcements with an interval fire on their own interval cadence,
/// gated to working hours.</item>
/// </list>
/// </summary>
public class ReconcilingScheduleEngine : IScheduleEngine, IAsyncDisposable
{
    // How far away to schedule a "no future hit" announcement recheck. Bounds
    // timer drift and covers an interval change while waiting.
    private static readonly TimeSpan AnnouncementRecheck = TimeSpan.FromHours(1);

    // The reconcile cadence. The cost of a pass on a schedule that has not
    // changed is reads plus null/equality checks, so a fast tick is cheap.
    private static readonly TimeSpan TickInterval = TimeSpan.FromSeconds(3);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IAudioEngine _audio;
    private readonly PlayerEventBus _bus;
    private readonly ILogger<ReconcilingScheduleEngine> _logger;
    private readonly TimeProvider _clock;
    private readonly ZoneStateStore _zoneStates;
    private readonly ZoneActionApplier _applier;
    private readonly AnnouncementPlayback _announcementPlayback;
    private readonly AnnouncementMissLog? _missed;
    private Task _announcementPlays = Task.CompletedTask;

    // Rebuilds, full syncs, and ticks all reconcile; they must not interleave.
    private readonly SemaphoreSlim _gate = new(1, 1);
    private CancellationTokenSource? _cts;
    private Task? _tickLoopTask;
    private volatile bool _isStandby;
    private bool _stopped;
    // Cancelled as the engine stops, so an announcement playing past the tick
    // loop ends with it.
    private readonly EngineStopSignal _stop = new();

    // Standby already applied to the audio engine; cleared on leaving standby
    // or a full rebuild so the standby stop is applied again when due.
    private volatile bool _standbyStopApplied;
    // What was last requested per zone: playlist ids admitted by the audio
    // engine. RebuildScheduleForZoneAsync drops the affected zone so the next
    // pass applies fresh.
    private readonly Dictionary<Guid, Guid> _requestedPlaylists = [];
    private readonly Dictionary<Guid, DateTimeOffset> _announcementNextFire = [];
    // Tracks which prayers have been ducked and when their volume is restored.
    private readonly PrayerDuckTracker _prayers = new();

    public bool IsStandby => _isStandby;

    public ReconcilingScheduleEngine(
        IServiceScopeFactory scopeFactory,
        IAudioEngine audio,
        PlayerEventBus bus,
        ILogger<ReconcilingScheduleEngine> logger,
        TimeProvider? clock = null,
        ZoneStateStore? zoneStates = null,
        PlayLogRecorder? playLog = null,
        AnnouncementMissLog? missed = null)
    {
        _scopeFactory = scopeFactory;
        _audio = audio;
        _bus = bus;
        _logger = logger;
        _clock = clock ?? TimeProvider.System;
        _zoneStates = zoneStates ?? new ZoneStateStore(_clock, null, NullLogger<ZoneStateStore>.Instance);
        _missed = missed;
        _applier = new ZoneActionApplier(audio, logger);
        _announcementPlayback = new AnnouncementPlayback(scopeFactory, audio, _zoneStates, logger,
            playLog is null ? null : playLog.ReportWritten, missed);
        _zoneStates.Changed += OnZoneStateChanged;
    }

    /// <summary>
    /// Container factory: activates the engine with the location clock as its
    /// time source.
    /// </summary>
    public static ReconcilingScheduleEngine Create(IServiceProvider sp) =>
        ActivatorUtilities.CreateInstance<ReconcilingScheduleEngine>(
            sp, sp.GetRequiredService<LocationClock>());

    private void OnZoneStateChanged(Guid zoneId)
    {
        // No pass has ever run, or the loop is gone (stopped, disposed): the
        // live audio state is unknown, and the next rebuild/tick resolves
        // everything anyway. Nothing to reconcile toward.
        if (_tickLoopTask is not { IsCompleted: false }) return;
        // Never let the caller await the whole reconcile.
        _ = Task.Run(ReconcileNowAsync);
    }

    private async Task ReconcileNowAsync()
    {
        try
        {
            await ReconcileAsync(CancellationToken.None, wait: true);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "ReconcilingScheduleEngine: reconcile after a zone state change failed");
        }
    }

    public async Task RebuildAllAsync(CancellationToken ct = default)
    {
        _logger.LogInformation("ReconcilingScheduleEngine: full rebuild requested");
        // Reset inside the gate so an in-flight pass cannot re-fill the caches
        // with the old schedule after the reset.
        await _gate.WaitAsync(ct);
        try
        {
            ClearCaches();
            // Clearing the stopped flag and renewing the stop signal is what lets an engine that
            // was stopped run again. No other path resets them.
            _stopped = false;
            _stop.Renew();
            EnsureTickLoopRunning();
        }
        finally { _gate.Release(); }
        // Runs after the gate is released. If a tick grabs the gate first, this call returns
        // without a pass, but that tick already sees the cleared caches.
        await ReconcileAsync(ct);
    }

    // The next pass re-applies every zone's state (reads; writes only where
    // something actually changed).
    public async Task RebuildScheduleForZoneAsync(Guid zoneId, CancellationToken ct = default)
    {
        _logger.LogDebug("ReconcilingScheduleEngine: zone {ZoneId} schedule invalidated", zoneId.ToString()[..8]);
        // Forgetting the zone also disables the unplayable-tracks skip for it, so the next pass
        // requests its playlist again.
        await _gate.WaitAsync(ct);
        try { _requestedPlaylists.Remove(zoneId); }
        finally { _gate.Release(); }
        await ReconcileAsync(ct, startTickLoop: true);
    }

    // An announcement change can move the fire cadence (interval). Forget the
    // memoized fire times so the next pass recomputes them.
    public async Task RebuildAnnouncementsAsync(CancellationToken ct = default)
    {
        _logger.LogDebug("ReconcilingScheduleEngine: announcements invalidated");
        // Cleared entries come back through the first-sight path, which memoizes without firing.
        await _gate.WaitAsync(ct);
        try { _announcementNextFire.Clear(); }
        finally { _gate.Release(); }
        await ReconcileAsync(ct, startTickLoop: true);
    }

    // A working-hours change moves both the standby edge and every announcement's
    // gate.
    public async Task RebuildWorkingHoursAsync(CancellationToken ct = default)
    {
        _logger.LogDebug("ReconcilingScheduleEngine: working hours invalidated");
        await ReconcileAsync(ct, startTickLoop: true);
    }

    // New prayer times or adhan settings: today's prayers are decided afresh on the next pass.
    // The restores already owed are kept, so a duck in progress still gets its volume back.
    public async Task RebuildPrayerTimesAsync(CancellationToken ct = default)
    {
        if (!PlayerFeatures.PrayerTimesEnabled)
        {
            _logger.LogDebug("ReconcilingScheduleEngine: prayer times feature disabled, rebuild ignored");
            return;
        }
        _logger.LogDebug("ReconcilingScheduleEngine: prayer times invalidated");
        await _gate.WaitAsync(ct);
        try { _prayers.ForgetFired(); }
        finally { _gate.Release(); }
        await ReconcileAsync(ct, startTickLoop: true);
    }

    public async Task ResolveCurrentStateAsync(CancellationToken ct = default)
    {
        // By the time this returns the engine is reconciled: a zone with no
        // covering block is silent, regardless of stale standby/cache state.
        await ReconcileAsync(ct, wait: true, startTickLoop: true);
    }

    public async Task StopAsync(CancellationToken ct = default)
    {
        _logger.LogInformation("ReconcilingScheduleEngine: stopping tick loop");
        // Cancelled before waiting for the gate so the loop can wind down while this call queues.
        // The source may already be disposed by a concurrent EndTickLoopAsync.
        try { _cts?.Cancel(); } catch (ObjectDisposedException) { }
        _stop.Cancel();
        // Holding the gate means no pass mutates anything after this returns
        // (the cancelled token ends the loop, but an in-flight pass still holds
        // the gate until it notices).
        await _gate.WaitAsync(ct);
        try
        {
            _stopped = true;
            // Cancelled again under the gate: a full rebuild that took the gate in between may
            // have renewed the signal.
            _stop.Cancel();
            await EndTickLoopAsync();
        }
        finally { _gate.Release(); }
    }

    // Ends the tick loop without releasing _gate - the caller holds it (StopAsync
    // keeps holding it until the stopped state is durable).
    internal async Task EndTickLoopAsync()
    {
        _cts?.Cancel();
        if (_tickLoopTask is not null)
        {
            // Awaiting the loop while holding the gate cannot deadlock. A tick that wakes now
            // tries the gate with a zero timeout and returns at once.
            try { await _tickLoopTask; } catch (OperationCanceledException) { }
        }
        // Cancel the token's source first, then dispose it once the loop is
        // gone and nobody can still be holding it.
        _cts?.Dispose();
        _cts = null;
        _tickLoopTask = null;
    }

    // Stop under the gate, then release the gate object too.
    public async ValueTask DisposeAsync()
    {
        // Unsubscribed first, so no zone change schedules a reconcile while the engine is
        // stopping.
        _zoneStates.Changed -= OnZoneStateChanged;
        await StopAsync();
        _gate.Dispose();
    }

    private void ClearCaches()
    {
        _requestedPlaylists.Clear();
        _announcementNextFire.Clear();
        _prayers.Reset();
        _standbyStopApplied = false;
    }

    // The prayer tick. Takes the prayers due now from the tracker and ducks
    // every active zone for them, then restores volume for the prayers whose
    // window has ended.
    private async Task ReconcilePrayersAsync(
        ScheduleSourceReader source, DeviceConfig? config, DateTime now, CancellationToken ct)
    {
        var day = await source.PrayerForTodayAsync(now, ct);
        // With no cached day nothing new is ducked, but restores below still run, so a prayer
        // already ducked gets its volume back.
        var due = day is null
            ? Array.Empty<PrayerDuckTracker.Duck>()
            : _prayers.TakeDue(
                now, DateOnly.FromDateTime(now), ParsePrayers(day), config!.AdhanPauseBefore, config!.AdhanResumeAfter);

        foreach (var duck in due)
        {
            _logger.LogInformation(
                "PRAYER: {Prayer} ({Time:HH:mm}) - ducking volume (resume at {Resume:HH:mm})",
                duck.Name, duck.PrayerTime, duck.RestoreAt);
            _bus.RaisePrayerStarted(duck.Name, config!.AdhanResumeAfter);
            // Duck every active zone.
            var zoneIds = await source.ActiveZoneIdsAsync(ct);
            foreach (var zoneId in zoneIds)
                await _audio.DuckVolumeAsync(zoneId, 0, 1000, ct);
        }

        var dueRestores = _prayers.TakeRestores(now);
        if (dueRestores.Count > 0)
        {
            var zoneIds = await source.ActiveZoneIdsAsync(ct);
            foreach (var name in dueRestores)
            {
                _logger.LogInformation("Prayer {Key}: restoring volume", name);
                foreach (var zoneId in zoneIds)
                    await _audio.RestoreVolumeAsync(zoneId, 1000, ct);
                _bus.RaisePrayerEnded();
            }
        }
    }

    private static System.Collections.Generic.IEnumerable<(string Name, TimeOnly Time)> ParsePrayers(
        CachedPrayerTime day)
    {
        foreach (var (name, local) in new (string, string)[]
        {
            ("Fajr", day.Fajr), ("Dhuhr", day.Dhuhr),
            ("Asr", day.Asr), ("Maghrib", day.Maghrib),
            ("Isha", day.Isha),
        })
        {
            // Empty or unparsable times are skipped rather than failing the pass; the other
            // prayers of the day still count.
            if (!string.IsNullOrEmpty(local) && TimeOnly.TryParse(local, out var time))
                yield return (name, time);
        }
    }

    private void EnsureTickLoopRunning()
    {
        // Idempotent: a running loop is kept, so repeated rebuild calls never start a second loop.
        if (_tickLoopTask is { IsCompleted: false })
            return;

        // Only reached once the previous loop has completed, so nothing still waits on the old
        // source.
        _cts?.Dispose();
        _cts = new CancellationTokenSource();
        _tickLoopTask = TickLoopAsync(_cts.Token);
        _logger.LogInformation(
            "ReconcilingScheduleEngine: tick loop started ({Interval}s interval)",
            (int)TickInterval.TotalSeconds);
    }

    // A PeriodicTimer driven by the injected clock, so wakeups follow that
    // clock rather than polling it.
    private async Task TickLoopAsync(CancellationToken ct)
    {
        using var timer = new PeriodicTimer(TickInterval, _clock);
        try
        {
            // The first pass comes one interval after start. Ticks that fall due while a pass is
            // running collapse into one wakeup.
            while (await timer.WaitForNextTickAsync(ct))
            {
                try
                {
                    await ReconcileAsync(ct);
                }
                catch (OperationCanceledException) { throw; }
                catch (Exception e)
                {
                    // A failed pass is logged, never fatal to the loop.
                    _logger.LogError(e, "ReconcilingScheduleEngine tick failed - will retry next interval");
                }
            }
        }
        catch (OperationCanceledException) { }
    }

    private async Task ReconcileAsync(CancellationToken ct, bool wait = false, bool startTickLoop = false)
    {
        // Ticks try the gate with a zero timeout: if another pass holds it, this call returns
        // without a pass, because the running pass already reconciles. Only callers that pass wait
        // (zone state changes, the test seam) queue behind it.
        if (wait) await _gate.WaitAsync(ct); else if (!await _gate.WaitAsync(0, ct)) return; try
        {
            // A stop that raced an in-flight reconcile must win.
            if (_stopped)
            {
                _logger.LogDebug("ReconcilingScheduleEngine: stopped - left to the next " +
                    "full rebuild");
                return;
            }
            if (startTickLoop) EnsureTickLoopRunning();

            using var source = ScheduleSourceReader.Open(_scopeFactory);
            var config = await source.ConfigAsync(ct);
            var now = _clock.GetUtcNow();
            var timeZone = _clock.LocalTimeZone;

            _isStandby = !ScheduleResolver.IsWithinWorkingHours(config?.CachedWorkingHoursJson, now, timeZone);
            if (_isStandby)
            {
                // The stop is applied once per standby stretch, not on every 3 s tick.
                if (!_standbyStopApplied)
                {
                    _logger.LogInformation(
                        "ReconcilingScheduleEngine: outside working hours - stopping all zones");
                    // StopAllAsync, not StopZoneAsync per remembered playlist:
                    // the requested-playlist memory is exactly what cannot be
                    // trusted at this point (overnight suspend, cleared cache
                    // after a full sync) and would leave zones playing.
                    await _audio.StopAllAsync(ct);
                    _requestedPlaylists.Clear();
                    _standbyStopApplied = true;
                }

                // Announcements are still walked in standby so their fire times advance and misses
                // get recorded. Zones and prayers are not reconciled.
                await ReconcileAnnouncementsAsync(source, config?.CachedWorkingHoursJson, now, timeZone, ct);
                return;
            }

            // Inside working hours again: re-arm the stop for the next standby edge.
            _standbyStopApplied = false;
            await ReconcileZonesAsync(source, now, timeZone, ct);
            await ReconcileAnnouncementsAsync(source, config?.CachedWorkingHoursJson, now, timeZone, ct);
            // Prayer ducking only runs inside working hours. Prayer times are location wall-clock
            // times, so the pass compares them with the location's local time.
            await ReconcilePrayersAsync(source, config, TimeZoneInfo.ConvertTime(now, timeZone).DateTime, ct);
        }
        finally { _gate.Release(); }
    }

    // Test seam: one pass, waiting for the gate.
    internal Task ReconcileOnceAsync() =>
        ReconcileAsync(CancellationToken.None, wait: true);

    private async Task ReconcileZonesAsync(ScheduleSourceReader source, DateTimeOffset now, TimeZoneInfo timeZone, CancellationToken ct)
    {
        var zones = await source.ZonesAsync(ct);

        // A zone can leave the config with its playback still rolling - no other
        // command stops it. Stop what is left before the new schedule applies.
        var liveIds = zones.Select(z => z.Id).ToHashSet();
        // Only zones with a remembered playlist are considered, so a removed zone that was never
        // requested is not stopped here. ToList lets entries be removed while iterating.
        foreach (var removed in _requestedPlaylists.Keys.Where(id => !liveIds.Contains(id)).ToList())
        {
            _logger.LogInformation("Zone {Zone}: removed from config - stopping playback",
                removed.ToString()[..8]);
            try
            {
                await _audio.StopZoneAsync(removed, ct);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Stop zone failed for {Zone}", removed);
            }
            // Removed even when the stop throws, so a failing stop is not retried on every pass.
            _requestedPlaylists.Remove(removed);
        }

        // Placed after the removed-zone stops, so a config that drops its last zone still stops
        // the leftovers.
        if (zones.Count == 0) return;

        var allBlocks = await source.ActiveBlocksAsync(ct: ct);

        foreach (var zone in zones)
        {
            try
            {
                // One zone's failure is logged and the other zones still reconcile.
                await ApplyZoneStateAsync(zone, allBlocks, now, timeZone, ct);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Zone {ZoneId} reconcile failed", zone.Id.ToString()[..8]);
            }
        }
    }

    // Applies one zone's heard block. Does not change zone/zone.IsActive in the DB.
    private async Task ApplyZoneStateAsync(
        CachedZone zone, List<CachedScheduleBlock> allBlocks, DateTimeOffset now, TimeZoneInfo timeZone, CancellationToken ct)
    {
        var heard = ScheduleResolver.HeardBlocks(allBlocks, zone.Id, now, timeZone);
        var covering = ScheduleResolver.CoveringBlocks(allBlocks, zone.Id, now, timeZone);
        var target = ZoneTarget.LoopOf(heard, covering);
        // Control state is read per pass: a zone control change lands within the
        // 3 s tick (or immediately, via the changed event).
        var control = _zoneStates.Get(zone.Id);
        var musicVolume = control.MusicVolume(zone.Volume);
        var sound = ZoneSoundReader.ReadZoneSound(_audio, zone.Id);
        var actions = ZoneDecision.Decide(new ZoneSituation(zone.IsActive, target, musicVolume, control.Paused, sound));
        // The scheduler wants the playlist that was already requested, but the
        // zone's tracks are unplayable: don't request it again.
        if (actions.Play is { } play && _audio.IsZoneTracksUnplayable(zone.Id)
            && _requestedPlaylists.TryGetValue(zone.Id, out var requested)
            && requested == play.PlaylistId)
        {
            actions = actions with { Play = null };
        }

        await _applier.ApplyAsync(zone.Id, actions, sound, ct);

        // Requested means what the audio engine admitted, and not while
        // blanked: a blank clears the memory so the wake start always fires.
        if (!zone.IsActive || target is null || sound.NoOutput)
            _requestedPlaylists.Remove(zone.Id);
        else
            _requestedPlaylists[zone.Id] = target.PlaylistId;
    }

    // Walks active announcements: fires any whose next fire passed, then asks the
    // scheduler when each is due again. Per-announcement faults are contained.
    //
    // A due fire starts on a worker and is not awaited here, so a playback never
    // holds the gate. Only the next-fire memoization stays on the gate.
    private async Task ReconcileAnnouncementsAsync(
        ScheduleSourceReader source, string? workingHoursJson, DateTimeOffset now, TimeZoneInfo timeZone,
        CancellationToken ct)
    {
        var anns = await source.ActiveAnnouncementsAsync(ct);

        foreach (var ann in anns)
        {
            try
            {
                ReconcileAnnouncement(ann, workingHoursJson, now, timeZone, ct);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Announcement {AnnId} '{Name}' reconcile failed",
                    ann.Id.ToString()[..8], ann.Name);
            }
        }
    }

    private void ReconcileAnnouncement(
        CachedAnnouncement ann, string? workingHoursJson, DateTimeOffset now, TimeZoneInfo timeZone,
        CancellationToken ct)
    {
        // Only interval-triggered announcements fire on a timer.
        if (ann.IntervalMinutes is not > 0) return;

        if (!_announcementNextFire.TryGetValue(ann.Id, out var fireAt))
        {
            // The first time an announcement is seen, its next fire is only memoized and it never
            // plays on that pass. After a cache clear (rebuild, announcement change), an instant
            // already in the past is therefore not played.
            _announcementNextFire[ann.Id] = NextFire(ann, now, timeZone);
            _logger.LogDebug("Announcement '{Name}': next fire at {NextFire:HH:mm:ss}",
                ann.Name, TimeZoneInfo.ConvertTime(_announcementNextFire[ann.Id], timeZone));
            return;
        }

        if (now < fireAt) return;

        // A missed fire is never retried, so it is recorded as a miss. Memoizing
        // the next fire first keeps the same instant from being reported again.
        _announcementNextFire[ann.Id] = NextFire(ann, now, timeZone);

        // One plan decides both outcomes: the miss fires exactly when no plan
        // would start.
        if (!AnnouncementPlan.TickPlays(ann, workingHoursJson, fireAt, now, timeZone))
        {
            // Consulted only when the tick does not play. A fire that is neither played nor missed
            // by the plan leaves no record.
            if (AnnouncementPlan.TickMissed(ann, workingHoursJson, fireAt, now, timeZone))
                _missed?.Report(ActivityEventType.AnnouncementLate, announcement: ann, at: fireAt);
            return;
        }

        // The stop token is read here, before Task.Run, so the play watches the signal that was
        // current when it was scheduled.
        var stopped = _stop.Token;
        // Chained with WhenAll so that AnnouncementPlaysAsync covers every play started, not just
        // the last one.
        _announcementPlays = Task.WhenAll(_announcementPlays,
            Task.Run(() => PlayAnnouncementAsync(ann, ct, stopped), ct));
    }

    internal Task AnnouncementPlaysAsync() => _announcementPlays;

    // No future fire: recheck in an hour.
    private static DateTimeOffset NextFire(CachedAnnouncement ann, DateTimeOffset now, TimeZoneInfo timeZone) =>
        ScheduleResolver.NextAnnouncementFire(ann, now, timeZone) ?? now + AnnouncementRecheck;

    private Task PlayAnnouncementAsync(
        CachedAnnouncement ann, CancellationToken ct, CancellationToken stopped)
    {
        var bus = _bus;
        return _announcementPlayback.PlayAsync(ann,
            playing => bus.RaiseAnnouncementStarted(playing.Name),
            bus.RaiseAnnouncementEnded, ct, stopped);
    }
}
