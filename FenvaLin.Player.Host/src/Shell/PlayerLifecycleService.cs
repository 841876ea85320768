/*
 * Runs the player from boot to shutdown. StartAsync checks pairing, opens a pairing generation and
 * wires event handlers once. It then loads the cache, runs a startup check-in and plays cached
 * zones. Next it authenticates: with an answer it connects, syncs and starts playback and the
 * check-in loop; without one it keeps the loop and starts auth recovery, which later re-enters the
 * same online path under the recorded generation. After each awaited stage it re-checks the
 * generation and the disposed flag under _lifecycleLock, and takes the start back if an unpair or
 * shutdown got there first. ShutdownAsync disposes, waits briefly for the loop, then stops the
 * play log and checks out in parallel.
 */
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Host.Shell;

/// <summary>
/// Dispose only sets the disposed flag and disposes the check-in loop and auth recovery;
/// ShutdownAsync adds the bounded loop wait, the play-log stop and the checkout.
/// </summary>
public sealed class PlayerLifecycleService : IDeviceControlActions, IDisposable
{
    // How long shutdown waits for the check-in loop to come to rest before the process exits.
    // Shutdown proceeds regardless once this runs out.
    private static readonly TimeSpan CheckinLoopStopWait = TimeSpan.FromMilliseconds(500);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IMqttService _mqtt;
    private readonly MqttCommandHandler _commandHandler;
    private readonly IScheduleEngine _scheduleEngine;
    private readonly IAudioEngine _audio;
    private readonly MusicDownloadManager _musicDl;
    private readonly AnnouncementDownloadManager _announceDl;
    private readonly SoundDeviceReporter _soundDevices;
    private readonly ILogger<PlayerLifecycleService> _logger;
    private readonly LocationClock? _locationClock;
    private readonly ControlSyncService? _controlSync;
    private readonly LocalControlService? _localControl;
    private readonly PeriodicCheckinService _checkinLoop;

    /// <summary>
    /// Set only inside EnsureCheckinLoopRunning under the lock and never cleared, so the loop is
    /// started at most once per instance.
    /// </summary>
    private bool _checkinLoopStarted;

    /// <summary>
    /// StartAsync can run more than once, so this keeps WireEvents from subscribing every handler a
    /// second time.
    /// </summary>
    private bool _wired;

    /// <summary>
    /// Written under _lifecycleLock in Dispose; the generation checks read it with Volatile.Read,
    /// so a start racing a shutdown sees it.
    /// </summary>
    private volatile bool _disposed;

    private readonly MqttAuthRecovery _authRecovery;

    /// <summary>
    /// The generation handed to auth recovery by the offline start; CompleteOnlineFromRecoveryAsync
    /// reads it under the lock, so a recovery landing after an unpair fails every IsCurrent check.
    /// </summary>
    private int _recoveryGeneration;

    // Set once an online start succeeds: from then on every reconnect queues a fresh sync and
    // rebuild, since the cached state can diverge from the server while offline.
    private volatile bool _resyncOnReconnect;

    // One lock for lifecycle open state, start/stop outcome, recovery target, and reconnect flag.
    private readonly object _lifecycleLock = new();

    // Private pairing-boundary adapters and host-owned sync/playback/pairing workflows.
    private readonly PairingGate _pairing;
    private readonly HostSyncRunner _syncRunner;
    private readonly HostSyncBodies _syncBodies;
    private readonly HostSyncSignals _syncSignals;
    private readonly HostPlayback _playback;
    private readonly HostPairingSignals _pairingSignals;
    private readonly PairingTeardown _teardown;
    private readonly PlayLogRecorder? _playLog;
    /// <summary>
    /// Incremented with Interlocked by the connection-state handler each time a reconnect resync is
    /// queued; read through ReconnectSyncsQueued.
    /// </summary>
    private int _reconnectSyncsQueued;

    /// <summary>
    /// Raised once pairing has ended, so the console can move back to its pairing page.
    /// </summary>
    public event Action? UnpairRequested;

    /// <summary>
    /// Chains to the internal constructor with a null recovery delay.
    /// </summary>
    public PlayerLifecycleService(
        IServiceScopeFactory scopeFactory,
        IMqttService mqtt,
        MqttCommandHandler commandHandler,
        IScheduleEngine scheduleEngine,
        IAudioEngine audio,
        MusicDownloadManager musicDl,
        AnnouncementDownloadManager announceDl,
        ISoundDeviceService soundDevices,
        PeriodicCheckinService checkinLoop,
        ILogger<PlayerLifecycleService> logger,
        LocationClock? locationClock = null,
        ControlSyncService? controlSync = null,
        ZoneStateStore? zoneStates = null,
        LocalControlService? localControl = null,
        PinLockout? pinLockout = null,
        DeviceEventLog? deviceEvents = null,
        PlayLogRecorder? playLog = null,
        DeviceNames? deviceNames = null)
        : this(scopeFactory, mqtt, commandHandler, scheduleEngine, audio, musicDl, announceDl,
               soundDevices, checkinLoop,
               logger, null, locationClock, controlSync, zoneStates, localControl,
               pinLockout, deviceEvents, playLog, deviceNames)
    {
    }

    /// <param name="recoveryDelay">The delay the authentication recovery waits between attempts.</param>
    internal PlayerLifecycleService(
        IServiceScopeFactory scopeFactory,
        IMqttService mqtt,
        MqttCommandHandler commandHandler,
        IScheduleEngine scheduleEngine,
        IAudioEngine audio,
        MusicDownloadManager musicDl,
        AnnouncementDownloadManager announceDl,
        ISoundDeviceService soundDevices,
        PeriodicCheckinService checkinLoop,
        ILogger<PlayerLifecycleService> logger,
        Func<TimeSpan, CancellationToken, Task>? recoveryDelay,
        LocationClock? locationClock = null,
        ControlSyncService? controlSync = null,
        ZoneStateStore? zoneStates = null,
        LocalControlService? localControl = null,
        PinLockout? pinLockout = null,
        DeviceEventLog? deviceEvents = null,
        PlayLogRecorder? playLog = null,
        DeviceNames? deviceNames = null)
    {
        _playLog = playLog;
        _locationClock = locationClock;
        _controlSync = controlSync;
        _localControl = localControl;
        _scopeFactory = scopeFactory;
        _mqtt = mqtt;
        _commandHandler = commandHandler;
        _audio = audio;
        _musicDl = musicDl;
        _announceDl = announceDl;
        // Wraps the injected sound-device service; the online start reports present devices
        // through it without waiting.
        _soundDevices = new SoundDeviceReporter(scopeFactory, soundDevices, logger);
        _logger = logger;
        // The stop lambda reads _authRecovery only when invoked, so it works even though the field
        // is assigned a few lines below, provided teardown does not call it during construction.
        _teardown = new PairingTeardown(
            scopeFactory,
            scheduleEngine,
            audio,
            mqtt,
            musicDl,
            announceDl,
            () => _authRecovery.Stop(),
            logger,
            controlSync,
            pinLockout,
            deviceEvents,
            deviceNames);
        // Teardown owns the gate, and every collaborator built below shares this same instance, so
        // ending pairing closes it for all of them.
        _pairing = _teardown.Gate;
        // When recovery obtains a connection it calls back into CompleteOnlineFromRecoveryAsync,
        // which continues the same online start the boot path uses.
        _authRecovery = new MqttAuthRecovery(
            scopeFactory,
            mqtt,
            logger,
            _pairing,
            recoveryDelay,
            CompleteOnlineFromRecoveryAsync);
        // The field holds the pairing-gated wrapper, and each collaborator below receives the
        // wrapper rather than the raw engine.
        _scheduleEngine = new PairedScheduleEngine(scheduleEngine, _pairing, logger);

        // One sync surface instance is shared by the runner, zone sync, sync bodies and data
        // reset.
        IHostSyncSurface syncSurface = DirectHostSyncSurface.Instance;
        _syncRunner = new HostSyncRunner(_teardown, syncSurface);
        HostZoneSync zoneSync = new(
            scopeFactory,
            syncSurface,
            _scheduleEngine,
            musicDl,
            announceDl,
            audio,
            logger,
            controlSync,
            zoneStates);
        _syncBodies = new HostSyncBodies(
            scopeFactory,
            syncSurface,
            _pairing,
            _scheduleEngine,
            musicDl,
            announceDl,
            zoneSync,
            audio,
            logger,
            controlSync);
        _syncSignals = new HostSyncSignals(
            mqtt,
            commandHandler,
            _syncRunner,
            _syncBodies,
            zoneSync,
            new HostDataReset(scopeFactory, syncSurface, _scheduleEngine, audio, musicDl, announceDl, logger, controlSync),
            _soundDevices,
            locationClock,
            controlSync);
        _playback = new HostPlayback(_scheduleEngine, audio, logger);
        // Pairing signals receive EndPairingAsync, so an unpair they detect runs the full reset
        // and raises UnpairRequested.
        _pairingSignals = new HostPairingSignals(
            scopeFactory,
            mqtt,
            commandHandler,
            _syncSignals,
            EndPairingAsync,
            logger);

        _checkinLoop = checkinLoop;
        // Before each round the loop asks CheckinRoundWantedAsync, which skips the round once
        // pairing is closed or the device reports it is no longer paired.
        _checkinLoop.RoundGate = CheckinRoundWantedAsync;
        _checkinLoop.CheckinCompleted += _pairingSignals.OnPeriodicCheckinAsync;
    }

    /// <summary>
    /// Read-only surfaces for tests and diagnostics. Mutable startup state stays under
    /// <c>_lifecycleLock</c>.
    /// </summary>
    internal MqttAuthRecovery AuthRecovery => _authRecovery;

    /// <summary>
    /// All three conditions are read under one lock, so the answer reflects a single moment.
    /// </summary>
    internal bool CheckinLoopRunning
    {
        get
        {
            lock (_lifecycleLock)
            {
                return _checkinLoopStarted && !_disposed && _pairing.IsOpen;
            }
        }
    }

    internal bool SyncGateIdle => _syncRunner.IsIdle;

    internal int ReconnectSyncsQueued => Volatile.Read(ref _reconnectSyncsQueued);

    /// <summary>
    /// Setting the flag under the lock means any start stage checking inside the lock afterwards
    /// sees the shutdown; playback and MQTT are left as they are.
    /// </summary>
    public void Dispose()
    {
        lock (_lifecycleLock)
        {
            _disposed = true;
        }

        _checkinLoop.Dispose();
        _authRecovery.Dispose();
    }

    /// <summary>
    /// Brings the player up: skips everything when the device is not paired, otherwise opens
    /// pairing, plays from the cache, and goes online once authentication answers. Without an
    /// answer the check-in loop keeps running and the authentication recovery keeps retrying.
    /// </summary>
    public async Task<bool> StartAsync(CancellationToken ct = default)
    {
        // Boot enters the sync runner first; the matching Exit sits in the finally, so every
        // return path releases it.
        await _syncRunner.EnterAsync(ct);
        try
        {
            // Read before any await, so every later check compares against the pairing state this
            // start began under.
            int generation = _pairing.Generation;
            using IServiceScope scope = _scopeFactory.CreateScope();
            IPairingService pairing = scope.ServiceProvider.GetRequiredService<IPairingService>();
            if (!await pairing.IsPairedAsync())
            {
                _logger.LogInformation("PlayerLifecycleService: not paired, skipping MQTT bring-up");
                // An unpaired boot clears the cached catalog and returns false without opening
                // pairing or wiring events.
                await _teardown.ClearCatalogAsync("Boot: not paired", ct);
                return false;
            }

            if (!_pairing.TryOpen(generation))
            {
                return false;
            }

            WireEvents();

            // Stays false if hydration throws, so no cached playback starts, but authentication is
            // still attempted.
            bool cacheHoldsZones = false;
            try
            {
                ISyncService sync = scope.ServiceProvider.GetRequiredService<ISyncService>();
                await sync.LoadCachedAsync(ct);
                cacheHoldsZones = sync.State.Zones.Count > 0;
                _logger.LogInformation(
                    "Cold-start cache hydration: {Zones} zones, {Schedules} zones-with-schedules, {Anns} announcements",
                    sync.State.Zones.Count,
                    sync.State.Schedules.Count,
                    sync.State.Announcements.Count);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Cold-start cache hydration failed (continuing)");
            }

            // If the startup check-in reports an administrator unpair, the full reset runs and the
            // start reports false.
            if (await _pairingSignals.StartupCheckinEndsPairingAsync(ct))
            {
                await EndPairingAsync("Unpaired by administrator (startup check-in)");
                return false;
            }

            if (cacheHoldsZones)
            {
                // Checked both before and after cached playback starts, so playback begun just as
                // an unpair lands is stopped again.
                if (!IsCurrent(generation, ct))
                {
                    return false;
                }

                await _playback.StartAsync(ct);
                if (!IsCurrent(generation, ct))
                {
                    await UndoStartAfterUnpairAsync("cached playback");
                    return false;
                }
            }

            PlayerAuthService auth = scope.ServiceProvider.GetRequiredService<PlayerAuthService>();
            MqttConnectionInfo? connection;
            try
            {
                connection = await auth.AuthenticateAsync(ct);
            }
            catch (Exception ex) when (!ct.IsCancellationRequested)
            {
                _logger.LogError(ex, "Authentication threw - handled as no answer");
                connection = null;
            }

            // The offline path returns false even though cached playback may already be running.
            if (connection is null)
            {
                _logger.LogWarning(
                    "Authentication returned null - playback goes on from the cache; auth recovery keeps retrying, check-in loop kept running for pairing reconciliation");
                if (!EnsureCheckinLoopRunning(generation, ct))
                {
                    await UndoStartAfterUnpairAsync("offline start");
                    return false;
                }

                // Started only after the check-in loop is confirmed, so an overtaken offline start
                // launches no recovery.
                StartAuthRecovery(generation);
                return false;
            }

            if (!await CompleteOnlineStartAsync(connection, generation, ct))
            {
                return false;
            }

            // An earlier offline start may have left recovery running; a successful online start
            // stops it.
            _authRecovery.Stop();
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "PlayerLifecycleService.StartAsync failed");
            return false;
        }
        finally
        {
            _syncRunner.Exit();
        }
    }

    /// <summary>
    /// Stops the periodic check-in loop, awaited, for a graceful shutdown, then stops the play log
    /// and checks the device out.
    /// </summary>
    /// <remarks>
    /// Checkout comes after the stop: a round in flight must land before the device's status
    /// flips to offline. Failing the check-out changes nothing; the backend's check-in timeout is
    /// the same signal, just slower.
    /// </remarks>
    public async Task ShutdownAsync()
    {
        // Disposing first makes any start still in flight fail its generation checks before the
        // loop stop is awaited.
        Dispose();
        await WaitForCheckinLoopAsync();
        // Both tasks catch and log their own failures, so WhenAll completes without throwing; the
        // play-log stop runs on the thread pool beside the checkout.
        await Task.WhenAll(
            Task.Run(StopPlayLogAsync),
            CheckoutOnShutdownAsync());
    }

    private async Task WaitForCheckinLoopAsync()
    {
        using CancellationTokenSource wait = new(CheckinLoopStopWait);
        try
        {
            // The token cancels after CheckinLoopStopWait; a timeout surfaces as an exception,
            // which is logged at debug level only.
            await _checkinLoop.StopAsync(wait.Token);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Check-in loop stop on shutdown failed");
        }
    }

    private async Task StopPlayLogAsync()
    {
        if (_playLog is null)
        {
            return;
        }

        try
        {
            // Uses no token, so the stop is not cut short during shutdown.
            await _playLog.StopAsync(CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Play log stop on shutdown failed - the playing track leaves no row");
        }
    }

    private async Task CheckoutOnShutdownAsync()
    {
        try
        {
            using IServiceScope scope = _scopeFactory.CreateScope();
            IDeviceCheckinService checkin = scope.ServiceProvider.GetRequiredService<IDeviceCheckinService>();
            await checkin.CheckoutAsync(default);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(
                ex,
                "Check-out on shutdown failed - the backend's check-in timeout will mark the player offline");
        }
    }

    private void WireEvents()
    {
        if (_wired)
        {
            return;
        }

        _wired = true;

        // The handler is an async lambda on an event, so its exceptions are caught here rather
        // than escaping to the MQTT event raiser.
        _mqtt.CommandReceived += async (_, cmd) =>
        {
            try
            {
                await _commandHandler.HandleCommandAsync(cmd);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "MQTT command handler threw for {Action}", cmd.Action);
            }
        };

        _pairingSignals.Bind();

        _mqtt.ConnectionStateChanged += (_, connected) =>
        {
            // Ignores disconnects, and also connects before the first successful online start,
            // since only that start sets _resyncOnReconnect.
            if (!connected || !_resyncOnReconnect)
            {
                return;
            }

            Interlocked.Increment(ref _reconnectSyncsQueued);
            _syncSignals.OnLinkUp(() => _scheduleEngine.RebuildAllAsync(default));
        };

        _syncSignals.Bind();

        if (_locationClock is not null)
        {
            // Time-zone changes rebuild only announcements, routed through the sync runner like
            // the other sync work.
            _locationClock.Changed += () =>
                _syncRunner.Run(
                    "time zone change",
                    () => _scheduleEngine.RebuildAnnouncementsAsync(default));
        }
    }

    private async Task<bool> CompleteOnlineStartAsync(
        MqttConnectionInfo connection,
        int generation,
        CancellationToken ct)
    {
        // Connects before marking online; if the generation was overtaken meanwhile, the undo path
        // disconnects again.
        await _mqtt.ConnectAsync(connection, ct);
        if (!TryMarkOnline(generation, ct))
        {
            await UndoStartAfterUnpairAsync("mqtt connect");
            return false;
        }

        _logger.LogInformation("MQTT connected - manager dashboard should now show device online");

        // A failed sync is logged and skipped, and the download queues are then not signalled;
        // reconcile and playback still run on cached data.
        try
        {
            using IServiceScope syncScope = _scopeFactory.CreateScope();
            ISyncService sync = syncScope.ServiceProvider.GetRequiredService<ISyncService>();
            await sync.SyncAllAsync(ct);
            _logger.LogInformation(
                "Initial sync complete: {Zones} zones, {Schedules} zones-with-schedules, {Anns} announcements, {Tracks} tracks",
                sync.State.Zones.Count,
                sync.State.Schedules.Count,
                sync.State.Announcements.Count,
                sync.State.PlaylistTracks.Values.Where(v => v is not null).Sum(v => v.Count));

            _musicDl.SignalQueueRebuild();
            _announceDl.SignalQueueRebuild();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Initial SyncAllAsync failed (continuing on cached data)");
        }

        if (_controlSync is not null)
        {
            // Runs whether or not the initial sync succeeded.
            await _controlSync.ReconcileAsync();
        }
        if (!IsCurrent(generation, ct))
        {
            await UndoStartAfterUnpairAsync("initial sync");
            return false;
        }

        await _playback.StartAsync(ct);

        if (!EnsureCheckinLoopRunning(generation, ct))
        {
            await UndoStartAfterUnpairAsync("playback start");
            return false;
        }
        // Fire-and-forget: start does not wait for the device report.
        _ = _soundDevices.ReportPresentAsync();
        return true;
    }

    /// <summary>
    /// Combines pairing generation, cancellation and disposal under the lock, so the result matches
    /// what the lock-held writers last set.
    /// </summary>
    private bool IsCurrent(int generation, CancellationToken ct)
    {
        lock (_lifecycleLock)
        {
            return _pairing.IsCurrent(generation)
                   && !ct.IsCancellationRequested
                   && !Volatile.Read(ref _disposed);
        }
    }

    /// <summary>
    /// Setting _resyncOnReconnect in the same lock as the check means it cannot be set after
    /// ResetToPairingAsync cleared it under that lock.
    /// </summary>
    private bool TryMarkOnline(int generation, CancellationToken ct)
    {
        lock (_lifecycleLock)
        {
            if (!_pairing.IsCurrent(generation)
                || ct.IsCancellationRequested
                || Volatile.Read(ref _disposed))
            {
                return false;
            }

            _resyncOnReconnect = true;
            return true;
        }
    }

    /// <summary>
    /// Always disconnects MQTT. With pairing closed, teardown takes the start back; otherwise the
    /// cause was shutdown or cancellation while still paired, so only scheduling and audio stop.
    /// </summary>
    private async Task UndoStartAfterUnpairAsync(string stage)
    {
        _logger.LogWarning(
            "Start overtaken by an unpair or shutdown ({Stage}) - taking it back",
            stage);

        try
        {
            await _mqtt.DisconnectAsync();
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "MQTT disconnect after overtaken start failed");
        }

        if (!_pairing.IsOpen)
        {
            await _teardown.TakeBackAsync(stage);
            return;
        }
        try
        {
            await _scheduleEngine.StopAsync(default);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Schedule engine stop after overtaken start failed");
        }

        try
        {
            await _audio.StopAllAsync(default);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Audio stop-all after overtaken start failed");
        }
    }

    /// <summary>
    /// Same online completion as boot, but the generation comes from what StartAuthRecovery
    /// recorded, not from the caller.
    /// </summary>
    private async Task<bool> CompleteOnlineFromRecoveryAsync(
        MqttConnectionInfo connection,
        CancellationToken ct)
    {
        await _syncRunner.EnterAsync(ct);
        try
        {
            int generation;
            lock (_lifecycleLock)
            {
                generation = _recoveryGeneration;
            }

            return await CompleteOnlineStartAsync(
                connection,
                generation,
                ct);
        }
        finally
        {
            _syncRunner.Exit();
        }
    }

    /// <summary>
    /// Records the generation the authentication recovery resumes under, then starts it. A
    /// disposed service starts nothing.
    /// </summary>
    private void StartAuthRecovery(int generation)
    {
        lock (_lifecycleLock)
        {
            if (Volatile.Read(ref _disposed))
            {
                return;
            }
            // Recorded before Start, so a recovery completing immediately already reads the right
            // generation.
            _recoveryGeneration = generation;
            _authRecovery.Start(generation);
        }
    }

    /// <summary>
    /// The one point every start passes through: whichever attempt gets here first starts
    /// the loop, including the recovery attempt, which calls this with its own current generation.
    /// The lock holds across the check AND the start, so a start that lost to an unpair or a
    /// shutdown cannot launch the loop.
    /// </summary>
    private bool EnsureCheckinLoopRunning(int generation, CancellationToken ct)
    {
        lock (_lifecycleLock)
        {
            if (!_pairing.IsCurrent(generation) || ct.IsCancellationRequested || Volatile.Read(ref _disposed))
            {
                return false;
            }

            // The first caller to pass the checks starts the loop; later callers, including
            // recovery, just return true.
            if (!_checkinLoopStarted)
            {
                _checkinLoopStarted = true;
                // The loop runs on its own; it never takes this caller's token.
                _ = _checkinLoop.StartAsync(CancellationToken.None);
            }

            return true;
        }
    }

    /// <summary>
    /// A closed gate answers without creating a scope or asking the pairing service.
    /// </summary>
    private async Task<bool> CheckinRoundWantedAsync(CancellationToken ct)
    {
        if (!_pairing.IsOpen)
        {
            return false;
        }

        using IServiceScope scope = _scopeFactory.CreateScope();
        IPairingService pairing = scope.ServiceProvider.GetRequiredService<IPairingService>();
        return await pairing.IsPairedAsync();
    }

    /// <summary>
    /// The reset completes before the event fires, so the console moves to pairing only after
    /// teardown has run.
    /// </summary>
    private async Task EndPairingAsync(string reason)
    {
        await ResetToPairingAsync(reason);
        UnpairRequested?.Invoke();
    }

    /// <summary>
    /// Closing the gate and clearing the resync flag share one lock hold, so no start check sees
    /// one change without the other; teardown runs after the lock is released.
    /// </summary>
    private async Task ResetToPairingAsync(string reason)
    {
        lock (_lifecycleLock)
        {
            _pairing.End();
            _resyncOnReconnect = false;
        }

        await _teardown.RunAsync(reason);
    }

    /// <summary>
    /// Unpairs at the device's own request: the shared <see cref="LocalControlService"/> pipeline
    /// runs the same reset an administrator's unpair runs, and on success the console is told to
    /// move back to its pairing page.
    /// </summary>
    public async Task<ControlActionOutcome> UnpairFromDeviceAsync(CancellationToken ct = default)
    {
        // Without a local control service there is nothing to run, and the answer is NotPaired.
        if (_localControl is null)
        {
            return ControlActionOutcome.NotPaired;
        }

        // The local control pipeline decides whether the reset runs; UnpairRequested is raised
        // only when it reports Applied.
        ControlActionOutcome outcome = await _localControl.UnpairFromDeviceAsync(
            () => ResetToPairingAsync("Unpaired from the device"),
            ct);
        if (outcome == ControlActionOutcome.Applied)
        {
            UnpairRequested?.Invoke();
        }

        return outcome;
    }

    /// <summary>
    /// Data resets are delegated to the sync signals, which hold the data-reset workflow built in
    /// the constructor.
    /// </summary>
    public Task<DataResetOutcome> ResetDataAsync(DataResetKind kind, CancellationToken ct = default)
        => _syncSignals.ResetDataAsync(kind, ct);

    public void RequestSync()
    {
        // Queues a full sync and rebuild on the sync runner and returns without waiting for it.
        _syncRunner.Run("manual sync", _syncBodies.FullSyncAndRebuildAsync);
    }
}
