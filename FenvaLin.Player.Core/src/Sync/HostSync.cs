/*
 * Turns MQTT signals and remote commands into sync work for the player host, run one piece at a
 * time. HostSyncSignals subscribes to the MQTT service and the command handler, and passes most
 * signals to HostSyncRunner. The runner lets one body run at a time behind a single semaphore, and
 * runs it through the pairing teardown. Each body in HostSyncBodies and HostZoneSync opens a DI
 * scope and gets an ISyncService through IHostSyncSurface. It pulls data, reports it with Applied,
 * then signals the download queues and the schedule engine. DirectHostSyncSurface is a surface
 * whose only work is resolving that service.
 */
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Core.Scheduling;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Holds no sync logic of its own: it maps each incoming signal to a labelled runner call, and that
/// label is what the runner hands to the pairing teardown.
/// </summary>
public sealed class HostSyncSignals
{
    private readonly IMqttService _mqtt;
    private readonly MqttCommandHandler _commands;
    private readonly HostSyncRunner _runner;
    private readonly HostSyncBodies _bodies;
    private readonly HostZoneSync _zones;
    private readonly HostDataReset _dataReset;
    private readonly SoundDeviceReporter _soundDevices;
    /// <summary>
    /// Optional; when absent, timezone pushes are ignored.
    /// </summary>
    private readonly LocationClock? _locationClock;
    /// <summary>
    /// Optional; when absent, control-policy pushes are dropped and the pending flush on check-in
    /// is skipped.
    /// </summary>
    private readonly ControlSyncService? _controlSync;

    public HostSyncSignals(
        IMqttService mqtt,
        MqttCommandHandler commands,
        HostSyncRunner runner,
        HostSyncBodies bodies,
        HostZoneSync zones,
        HostDataReset dataReset,
        SoundDeviceReporter soundDevices,
        LocationClock? locationClock = null,
        ControlSyncService? controlSync = null)
    {
        _mqtt = mqtt;
        _commands = commands;
        _runner = runner;
        _bodies = bodies;
        _zones = zones;
        _dataReset = dataReset;
        _soundDevices = soundDevices;
        _locationClock = locationClock;
        _controlSync = controlSync;
    }

    /// <summary>
    /// Attaches handlers without checking for earlier ones, so it must be called once; a second
    /// call would queue every signal twice.
    /// </summary>
    public void Bind()
    {
        // Zone-scoped pushes carry the zone id, so only that zone's schedule is pulled and
        // rebuilt.
        _mqtt.ScheduleUpdateReceived += (_, args) =>
            _runner.Run("schedule sync", () => _bodies.SyncScheduleAsync(args.ZoneId));

        _mqtt.AnnouncementUpdateReceived += (_, args) =>
            _runner.Run("announcement sync", () => _bodies.SyncAnnouncementsAsync(args.ZoneId));

        _mqtt.HoursUpdateReceived += (_, _) =>
            _runner.Run("hours sync", _bodies.SyncHoursAsync);

        _mqtt.PrayerTimesUpdateReceived += (_, _) =>
            _runner.Run("prayer times sync", _bodies.SyncPrayerTimesAsync);

        _mqtt.NamesUpdateReceived += (_, _) =>
            _runner.Run("names sync", _bodies.SyncNamesAsync);

        // Applying the config and confirming the list share one runner slot, so no other sync body
        // can run between them.
        _mqtt.ZoneConfigReceived += (_, args) =>
            _runner.Run("zone config change", async () =>
            {
                await _zones.ApplyConfigAsync(args.Zones);
                await _zones.ConfirmListAsync();
            });

        _mqtt.ZoneDeletedReceived += (_, args) =>
            _runner.Run("zone delete", async () =>
            {
                await _zones.RemoveAsync(args.ZoneId);
                await _zones.ConfirmListAsync();
            });

        // Applied inline on the MQTT event rather than through the runner, so it neither waits for
        // nor blocks a running sync.
        _mqtt.TimeZoneUpdateReceived += (_, args) =>
            _locationClock?.Apply(args.TimeZone, "mqtt timezone");

        _mqtt.ControlPolicyReceived += (_, args) =>
        {
            // Checked before queueing so no runner slot is spent when control sync is not
            // configured.
            if (_controlSync is null) return;
            _runner.Run("control policy", () => _controlSync.ApplyPushedPolicyAsync(
                args.Policy, args.PublishedAt, "mqtt control-policy"));
        };

        // These use RunAsync, so the command handler gets a task that completes after the body has
        // run under the gate, carrying the body's bool result.
        _commands.RefreshScheduleRequested +=
            () => _runner.RunAsync("refresh_schedule command", _bodies.FullSyncAndRebuildAsync);
        _commands.DataResetRequested += kind =>
            _runner.RunAsync($"data reset ({kind})", () => _dataReset.RunAsync(kind));
        // Sound card refresh bypasses the runner, so it can overlap a running sync.
        _commands.RefreshSoundCardsRequested += _soundDevices.RefreshAsync;

        _soundDevices.WatchOutput();
    }

    /// <summary>
    /// Queues a catch-up sync for a fresh MQTT connection and returns at once; playback starts only
    /// if that sync returns true.
    /// </summary>
    public void OnLinkUp(Func<Task> startPlayback) =>
        _runner.Run("mqtt connect sync", async () =>
        {
            if (!await _bodies.SyncAfterConnectAsync())
            {
                return;
            }

            // The finally sends the present-devices report even when starting playback throws.
            try
            {
                await startPlayback();
            }
            finally
            {
                await _soundDevices.ReportPresentAsync();
            }
        });

    /// <summary>
    /// Flushes pending control changes, then queues zone fallback and revision catch-up as two
    /// separate runner slots that run one at a time, in whatever order they take the gate.
    /// </summary>
    public void OnCheckinPaired()
    {
        if (_controlSync?.HasPending == true) _controlSync.RequestFlush();

        _runner.Run("check-in zone fallback", _zones.DropMissingFromLocationAsync);
        _runner.Run("check-in revision catch-up", _bodies.CatchUpRevisionsAsync);
    }

    /// <summary>
    /// Reports Offline without touching the gate. Otherwise it waits its turn, with ct honoured
    /// only while waiting, and maps the body's result: true to Done, false to StepFailed.
    /// </summary>
    public async Task<DataResetOutcome> ResetDataAsync(DataResetKind kind, CancellationToken ct = default)
    {
        if (!_mqtt.IsConnected)
        {
            return DataResetOutcome.Offline;
        }

        var applied = await _runner.RunAsync($"data reset ({kind})", () => _dataReset.RunAsync(kind), ct);
        return applied ? DataResetOutcome.Done : DataResetOutcome.StepFailed;
    }
}

/// <summary>
/// Runs every sync body behind one semaphore with count 1. The gate is not reentrant: a body that
/// awaits RunAsync or EnterAsync on this runner waits forever, while calling Run from a body only
/// queues work.
/// </summary>
public sealed class HostSyncRunner
{
    private readonly PairingTeardown _teardown;
    private readonly IHostSyncSurface _surface;

    private readonly SemaphoreSlim _gate = new(1, 1);

    public HostSyncRunner(PairingTeardown teardown, IHostSyncSurface surface)
    {
        _teardown = teardown;
        _surface = surface;
    }

    /// <summary>
    /// True when neither a body nor an EnterAsync holder has the gate.
    /// </summary>
    public bool IsIdle => _gate.CurrentCount == 1;

    /// <summary>
    /// Lets outside code hold the same gate. Each successful EnterAsync needs exactly one Exit, and
    /// an extra Exit throws because the maximum count is 1.
    /// </summary>
    public Task EnterAsync(CancellationToken ct = default) => _gate.WaitAsync(ct);

    public void Exit() => _gate.Release();

    /// <summary>
    /// Fire-and-forget: the body is adapted to return true, and the returned task is discarded, so
    /// the caller never waits for it or sees its outcome.
    /// </summary>
    public void Run(string label, Func<Task> body) => _ = Task.Run(() => RunAsync(label, async () =>
    {
        await body();
        return true;
    }));

    public async Task<bool> RunAsync(string label, Func<Task<bool>> body, CancellationToken ct = default)
    {
        await _gate.WaitAsync(ct);
        try
        {
            var applied = await _teardown.RunWhilePairedAsync(label, body);
            // Checked after the body has run: if pairing is closed at that point, the surface is
            // told to forget.
            if (!_teardown.Gate.IsOpen)
            {
                _surface.Forget();
            }

            return applied;
        }
        finally
        {
            // Released in finally so a throwing body does not leave the gate taken.
            _gate.Release();
        }
    }
}

/// <summary>
/// Each public method is one sync body meant to run under the runner, and each opens its own DI
/// scope, so scoped services are fresh for every run.
/// </summary>
public sealed class HostSyncBodies
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHostSyncSurface _surface;
    private readonly PairingGate _pairing;
    private readonly IScheduleEngine _scheduleEngine;
    private readonly MusicDownloadManager _musicDownloads;
    private readonly AnnouncementDownloadManager _announcementDownloads;
    private readonly HostZoneSync _zones;
    private readonly IAudioEngine _audio;
    private readonly ILogger _logger;
    private readonly ControlSyncService? _controlSync;

    public HostSyncBodies(
        IServiceScopeFactory scopeFactory,
        IHostSyncSurface surface,
        PairingGate pairing,
        IScheduleEngine scheduleEngine,
        MusicDownloadManager musicDownloads,
        AnnouncementDownloadManager announcementDownloads,
        HostZoneSync zones,
        IAudioEngine audio,
        ILogger logger,
        ControlSyncService? controlSync = null)
    {
        _scopeFactory = scopeFactory;
        _surface = surface;
        _pairing = pairing;
        _scheduleEngine = scheduleEngine;
        _musicDownloads = musicDownloads;
        _announcementDownloads = announcementDownloads;
        _zones = zones;
        _audio = audio;
        _logger = logger;
        _controlSync = controlSync;
    }

    /// <summary>
    /// Returns the SyncAllAsync result, but the playlist refresh, queue signals and full rebuild
    /// happen whether or not that sync succeeded.
    /// </summary>
    public async Task<bool> FullSyncAndRebuildAsync()
    {
        _logger.LogInformation("Full sync + rebuild");
        using var scope = _scopeFactory.CreateScope();
        var sync = _surface.Open(scope);
        var synced = await sync.SyncAllAsync();
        _surface.Applied(sync);

        // Flattens every zone's schedule blocks, so each playlist used in any zone is refreshed
        // once.
        await RefreshPlayingListsAsync(sync.State.Schedules.Values.SelectMany(b => b));

        _musicDownloads.SignalQueueRebuild();
        _announcementDownloads.SignalQueueRebuild();
        await _scheduleEngine.RebuildAllAsync();
        return synced;
    }

    /// <summary>
    /// The SyncAllAsync result is not checked here; only the pairing state after the sync decides
    /// what this returns.
    /// </summary>
    public async Task<bool> SyncAfterConnectAsync()
    {
        _logger.LogInformation("MQTT connected - full sync to catch signals missed while disconnected");
        using var scope = _scopeFactory.CreateScope();
        var sync = _surface.Open(scope);
        await sync.SyncAllAsync();
        _surface.Applied(sync);

        // If pairing is closed after the sync, it stops before reconciling or touching audio;
        // false tells OnLinkUp not to start playback.
        if (!_pairing.IsOpen)
        {
            return false;
        }

        if (_controlSync is not null)
            await _controlSync.ReconcileAsync();

        await RefreshPlayingListsAsync(sync.State.Schedules.Values.SelectMany(b => b));

        _musicDownloads.SignalQueueRebuild();
        _announcementDownloads.SignalQueueRebuild();
        return true;
    }

    public async Task SyncScheduleAsync(Guid zoneId)
    {
        _logger.LogInformation("Schedule sync for zone {ZoneId}", zoneId);
        using var scope = _scopeFactory.CreateScope();
        var sync = _surface.Open(scope);
        await sync.SyncScheduleAsync(zoneId);
        _surface.Applied(sync);
        // A zone missing from the synced schedules yields an empty list, so no playlist is
        // refreshed, yet the music queue and that zone's schedule are still rebuilt.
        await RefreshPlayingListsAsync(sync.State.Schedules.GetValueOrDefault(zoneId) ?? []);

        _musicDownloads.SignalQueueRebuild();
        await _scheduleEngine.RebuildScheduleForZoneAsync(zoneId);
    }

    /// <summary>
    /// Refreshes live tracks once per distinct playlist: blocks on playlists A, A and B give two
    /// calls. A failing playlist is logged and skipped so the others still refresh.
    /// </summary>
    private async Task RefreshPlayingListsAsync(IEnumerable<ScheduleBlockDto> blocks)
    {
        foreach (var playlistId in blocks.Select(b => b.PlaylistId).Distinct().ToList())
        {
            try
            {
                await _audio.RefreshTracksForPlaylistAsync(playlistId);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Live track refresh failed for playlist {Playlist}", playlistId);
            }
        }
    }

    public async Task SyncAnnouncementsAsync(Guid zoneId)
    {
        _logger.LogInformation("Announcement sync for zone {ZoneId}", zoneId);
        using var scope = _scopeFactory.CreateScope();
        var sync = _surface.Open(scope);
        await sync.SyncAnnouncementsAsync(zoneId);
        _surface.Applied(sync);

        // Only the announcement queue is signalled; music downloads are left alone.
        _announcementDownloads.SignalQueueRebuild();
        await _scheduleEngine.RebuildAnnouncementsAsync();
    }

    public async Task SyncHoursAsync()
    {
        _logger.LogInformation("Working hours sync");
        using var scope = _scopeFactory.CreateScope();
        var sync = _surface.Open(scope);
        await sync.SyncHoursAsync();
        _surface.Applied(sync);

        // Hours are rebuilt before the current state is resolved, so the resolution sees the new
        // hours.
        await _scheduleEngine.RebuildWorkingHoursAsync();
        await _scheduleEngine.ResolveCurrentStateAsync();
    }

    public async Task SyncPrayerTimesAsync()
    {
        _logger.LogInformation("Prayer times sync");
        using var scope = _scopeFactory.CreateScope();
        var sync = _surface.Open(scope);
        await sync.SyncPrayerTimesAsync();
        _surface.Applied(sync);

        await _scheduleEngine.RebuildPrayerTimesAsync();
    }

    /// <summary>
    /// Refreshes status only; unlike the other bodies it neither calls Applied nor rebuilds
    /// anything.
    /// </summary>
    public async Task SyncNamesAsync()
    {
        using var scope = _scopeFactory.CreateScope();
        var sync = _surface.Open(scope);
        await sync.SyncStatusAsync();
    }

    /// <summary>
    /// Asks the delivery tracker which revisions are behind and replays only those syncs. It
    /// returns quietly when no tracker is registered or nothing is behind.
    /// </summary>
    public async Task CatchUpRevisionsAsync()
    {
        using var scope = _scopeFactory.CreateScope();
        var tracker = scope.ServiceProvider.GetService<DeliveryTracker>();
        if (tracker is null)
        {
            return;
        }

        var behind = await tracker.BehindAsync();
        if (behind.Count == 0)
        {
            return;
        }

        // The status action reuses this method's scope, which is still alive because RunAsync is
        // awaited before the scope is disposed; the other actions open their own scopes.
        await RevisionCatchUp.RunAsync(behind, new CatchUpActions(
            SyncScheduleAsync,
            SyncAnnouncementsAsync,
            SyncHoursAsync,
            SyncPrayerTimesAsync,
            () => _surface.Open(scope).SyncStatusAsync(),
            _zones.RefreshListAsync), _logger);
    }
}

/// <summary>
/// Applies server zone changes: it reconciles the local zone set, persists cached zones, resyncs,
/// rebuilds schedules and reconfigures each zone's audio.
/// </summary>
public sealed class HostZoneSync
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHostSyncSurface _surface;
    private readonly IScheduleEngine _scheduleEngine;
    private readonly MusicDownloadManager _musicDownloads;
    private readonly AnnouncementDownloadManager _announcementDownloads;
    private readonly IAudioEngine _audio;
    private readonly ILogger _logger;
    private readonly ControlSyncService? _controlSync;
    private readonly ZoneStateStore? _zoneStates;

    public HostZoneSync(
        IServiceScopeFactory scopeFactory,
        IHostSyncSurface surface,
        IScheduleEngine scheduleEngine,
        MusicDownloadManager musicDownloads,
        AnnouncementDownloadManager announcementDownloads,
        IAudioEngine audio,
        ILogger logger,
        ControlSyncService? controlSync = null,
        ZoneStateStore? zoneStates = null)
    {
        _scopeFactory = scopeFactory;
        _surface = surface;
        _scheduleEngine = scheduleEngine;
        _musicDownloads = musicDownloads;
        _announcementDownloads = announcementDownloads;
        _audio = audio;
        _logger = logger;
        _controlSync = controlSync;
        _zoneStates = zoneStates;
    }

    public async Task ApplyConfigAsync(IReadOnlyList<ZoneConfigItem> zones)
    {
        _logger.LogInformation("Zone config changed: {Count} zone(s)", zones.Count);
        using var scope = _scopeFactory.CreateScope();
        // Without a stored config the push is ignored entirely.
        if (await scope.ServiceProvider.GetRequiredService<PlayerDbContext>().GetConfigAsync() is null)
        {
            return;
        }

        // Zones with no state are left out. A repeated zone id makes ToDictionary throw before
        // anything has been changed.
        var states = zones.Where(z => z.State is not null).ToDictionary(z => z.Id, z => z.State!);

        var reconciler = scope.ServiceProvider.GetRequiredService<LocationZoneReconciler>();
        // When only zone state differs, the states are applied and the full resync is skipped.
        if (await reconciler.IsStateOnlyChangeAsync(zones))
        {
            _controlSync?.ApplyServerZoneStates(states);
            _logger.LogInformation("Zone list unchanged - zone state applied, no sync");
            return;
        }

        await reconciler.ReplaceAsync(zones.Select(z => z.Id).ToList());
        _controlSync?.ApplyServerZoneStates(states);

        var sync = _surface.Open(scope);
        // UpdatedAt is stamped with the local UTC time of this apply.
        List<CachedZone> live = [.. zones.Select(z => new CachedZone
        {
            Id = z.Id,
            Name = z.Name,
            Volume = z.Volume,
            IsActive = z.IsActive,
            AudioDevice = z.AudioDevice,
            AudioOutput = z.AudioOutput,
            AgcPreset = z.AgcPreset,
            FadeDuration = z.FadeDuration,
            UpdatedAt = DateTime.UtcNow,
        })];
        await sync.PersistZonesAsync(live);
        // The surface is told about the new list before the full sync runs against it.
        _surface.ZoneListChanged();
        await sync.SyncAllAsync();
        _surface.Applied(sync);

        _musicDownloads.SignalQueueRebuild();
        _announcementDownloads.SignalQueueRebuild();
        await _scheduleEngine.RebuildAllAsync();

        // Audio is reconfigured only after the rebuild: each zone gets its device and output
        // first, then its music volume.
        foreach (var z in zones)
        {
            await _audio.ReconfigureZoneAudioAsync(z.Id, z.AudioDevice, z.AudioOutput);
            await _audio.SetVolumeAsync(z.Id, MusicVolumeOf(z.Id, z.Volume));
        }
    }

    /// <summary>
    /// Removes one zone through the reconciler, then runs the same full resync as a location drop.
    /// </summary>
    public async Task RemoveAsync(Guid zoneId)
    {
        _logger.LogWarning("Zone deleted signal for zone {Zone}", zoneId);
        using var scope = _scopeFactory.CreateScope();
        await scope.ServiceProvider.GetRequiredService<LocationZoneReconciler>().RemoveAsync(zoneId);
        await ResyncAfterDropAsync(scope);
    }

    public async Task DropMissingFromLocationAsync()
    {
        using var scope = _scopeFactory.CreateScope();
        var removed = await scope.ServiceProvider.GetRequiredService<LocationZoneReconciler>()
            .DropZonesMissingFromLocationAsync();
        // If no zone was dropped, no resync is done.
        if (removed.Count == 0)
        {
            return;
        }

        await ResyncAfterDropAsync(scope);
    }

    /// <summary>
    /// Rechecks the zone list only when a delivery tracker is registered and the status sync
    /// returns true. The reconciler gets ApplyConfigAsync as its apply step, which then runs within
    /// the caller's runner slot.
    /// </summary>
    public async Task ConfirmListAsync()
    {
        using var scope = _scopeFactory.CreateScope();
        if (scope.ServiceProvider.GetService<DeliveryTracker>() is null)
        {
            return;
        }

        if (!await _surface.Open(scope).SyncStatusAsync())
        {
            return;
        }

        await scope.ServiceProvider.GetRequiredService<LocationZoneReconciler>()
            .RefreshZoneListAsync(ApplyConfigAsync);
    }

    /// <summary>
    /// Same list refresh without the tracker and status checks; it returns the reconciler's result,
    /// which revision catch-up uses.
    /// </summary>
    public async Task<bool> RefreshListAsync()
    {
        using var scope = _scopeFactory.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<LocationZoneReconciler>()
            .RefreshZoneListAsync(ApplyConfigAsync);
    }

    /// <summary>
    /// Shared tail of zone removal and location drops: a full sync in the caller's scope, both
    /// queue signals and a full rebuild, with no audio reconfiguration.
    /// </summary>
    private async Task ResyncAfterDropAsync(IServiceScope scope)
    {
        var sync = _surface.Open(scope);
        await sync.SyncAllAsync();
        _surface.Applied(sync);

        _musicDownloads.SignalQueueRebuild();
        _announcementDownloads.SignalQueueRebuild();
        await _scheduleEngine.RebuildAllAsync();
    }

    /// <summary>
    /// Derives the music volume from the stored zone state; with no state store, the zone volume
    /// passes through unchanged.
    /// </summary>
    private int MusicVolumeOf(Guid zoneId, int zoneVolume) =>
        _zoneStates?.Get(zoneId).MusicVolume(zoneVolume) ?? zoneVolume;
}

/// <summary>
/// Open resolves ISyncService from the given scope, so the service lives only as long as that
/// scope; the notification hooks do nothing.
/// </summary>
public sealed class DirectHostSyncSurface : IHostSyncSurface
{
    /// <summary>
    /// Single shared instance; the private constructor blocks other instances.
    /// </summary>
    public static DirectHostSyncSurface Instance { get; } = new();

    private DirectHostSyncSurface() { }

    public ISyncService Open(IServiceScope scope) => scope.ServiceProvider.GetRequiredService<ISyncService>();

    public void Applied(ISyncService sync) { }

    public void Forget() { }

    public void ZoneListChanged() { }
}
