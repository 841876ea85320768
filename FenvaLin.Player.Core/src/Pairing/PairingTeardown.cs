using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// Shared teardown of the local pairing: every path that leaves the pairing runs the same
/// steps here. A single <see cref="PairingGate"/> - closed when the pairing ends and
/// checked before a waiting handler acts - stops later steps from undoing the teardown.
/// </summary>
public sealed class PairingTeardown
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IScheduleEngine _scheduleEngine;
    private readonly IAudioEngine _audio;
    private readonly IMqttService _mqtt;
    private readonly MusicDownloadManager _musicDownloads;
    private readonly AnnouncementDownloadManager _announcementDownloads;
    private readonly Action _stopAuthRecovery;
    private readonly ILogger _logger;
    private readonly ControlSyncService? _controlSync;
    private readonly PinLockout? _pinLockout;
    private readonly DeviceEventLog? _deviceEvents;
    /// <summary>
    /// The optional services may be absent; the clear steps then do nothing for them.
    /// </summary>
    private readonly DeviceNames? _deviceNames;

    public PairingTeardown(
        IServiceScopeFactory scopeFactory,
        IScheduleEngine scheduleEngine,
        IAudioEngine audio,
        IMqttService mqtt,
        MusicDownloadManager musicDownloads,
        AnnouncementDownloadManager announcementDownloads,
        Action stopAuthRecovery,
        ILogger logger,
        ControlSyncService? controlSync = null,
        PinLockout? pinLockout = null,
        DeviceEventLog? deviceEvents = null,
        DeviceNames? deviceNames = null)
    {
        _scopeFactory = scopeFactory;
        _scheduleEngine = scheduleEngine;
        _audio = audio;
        _mqtt = mqtt;
        _musicDownloads = musicDownloads;
        _announcementDownloads = announcementDownloads;
        _stopAuthRecovery = stopAuthRecovery;
        _logger = logger;
        _controlSync = controlSync;
        _pinLockout = pinLockout;
        _deviceEvents = deviceEvents;
        _deviceNames = deviceNames;
        // Gate is only assigned here, so every RunWhilePairedAsync call on this instance checks
        // the gate that RunAsync ends.
        Gate = new PairingGate();
    }

    /// <summary>The pairing this teardown belongs to - closed by <see cref="RunAsync"/>.</summary>
    public PairingGate Gate { get; }

    /// <summary>
    /// Leave the current pairing: close the gate, stop auth recovery and playback, disconnect
    /// MQTT, clear the stored pairing and everything that belonged to it.
    /// </summary>
    public async Task RunAsync(string reason)
    {
        // Closed before any stop runs, so a handler that starts during teardown skips, and one
        // already running takes back what it did.
        Gate.End();
        // Every step is isolated: a failure is logged and the remaining steps still run, so
        // RunAsync does not stop partway.
        Step("auth recovery stop", _stopAuthRecovery);
        await StopPlaybackAsync();
        await StepAsync("mqtt disconnect", _mqtt.DisconnectAsync);
        await StepAsync("pairing clear", ClearPairingAsync);
        await ClearPairedStateAsync(reason);

        _logger.LogInformation("Local pairing reset ({Reason})", reason);
    }

    /// <summary>
    /// Run <paramref name="body"/> only while the pairing is open. <paramref name="body"/>
    /// returns whether the caller should keep waiting.
    /// </summary>
    public async Task<bool> RunWhilePairedAsync(string label, Func<Task<bool>> body)
    {
        // Once the pairing has ended, the body does not run at all.
        if (!Gate.IsOpen)
        {
            _logger.LogInformation("{Label} skipped: the pairing ended while it waited", label);
            return false;
        }

        var keepWaiting = false;
        try
        {
            // A throwing body is logged and counts as "stop waiting".
            keepWaiting = await body();
        }
        catch (Exception e)
        {
            _logger.LogError(e, "{Label} handler failed", label);
        }

        // The pairing may have ended while the body ran: take back what it left behind.
        if (!Gate.IsOpen)
        {
            await TakeBackAsync(label);
            // A closed gate overrides the body's answer, so waiting always stops once the pairing
            // has ended.
            return false;
        }

        return keepWaiting;
    }

    /// <summary>
    /// Clear the state that belongs to a pairing: control state, PIN lockout, device events
    /// and the local catalog.
    /// </summary>
    private async Task ClearPairedStateAsync(string reason)
    {
        Step("control state clear", () => _controlSync?.Clear());
        Step("pin lockout clear", () => _pinLockout?.Clear());
        Step("device events clear", () => _deviceEvents?.Clear());
        await ClearCatalogAsync(reason);
    }

    /// <summary>
    /// Repeats only the playback and paired-state steps. The gate, auth recovery, MQTT and stored
    /// pairing are left untouched.
    /// </summary>
    public async Task TakeBackAsync(string stage)
    {
        _logger.LogWarning("Pairing ended during {Stage} - taking back what it left", stage);
        await StopPlaybackAsync();
        // The "Overtaken: " prefix marks these wipes in the catalog log apart from a direct
        // teardown.
        await ClearPairedStateAsync("Overtaken: " + stage);
    }

    /// <summary>
    /// Stop the schedule engine, all audio and the audio device health monitor.
    /// </summary>
    private async Task StopPlaybackAsync()
    {
        await StepAsync("schedule engine stop", () => _scheduleEngine.StopAsync());
        await StepAsync("audio stop", () => _audio.StopAllAsync());
        Step("device health monitor stop", _audio.StopDeviceHealthMonitor);
    }

    /// <summary>
    /// Empty the local content catalog: device names, cached rows, sync state and the
    /// download queues' rebuild signals.
    /// </summary>
    public async Task ClearCatalogAsync(string reason, CancellationToken ct = default)
    {
        Step("device names clear", () => _deviceNames?.Clear());

        await StepAsync("catalog wipe", async () =>
        {
            // Each step opens its own scope and context, so the wipe does not share tracked
            // entities with a caller's context.
            using var scope = _scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
            // RemoveRange over the set loads every row and deletes them one by one on save. The
            // row count logged below includes all tables.
            db.CachedZones.RemoveRange(db.CachedZones);
            db.CachedScheduleBlocks.RemoveRange(db.CachedScheduleBlocks);
            db.CachedAnnouncements.RemoveRange(db.CachedAnnouncements);
            db.CachedTracks.RemoveRange(db.CachedTracks);
            db.CachedPlaylistTracks.RemoveRange(db.CachedPlaylistTracks);
            db.CachedAnnouncementTracks.RemoveRange(db.CachedAnnouncementTracks);
            db.CachedPrayerTimes.RemoveRange(db.CachedPrayerTimes);

            var rows = await db.SaveChangesAsync(ct);
            // Only logged when something was deleted, so repeated teardowns of an empty catalog
            // stay quiet.
            if (rows > 0)
            {
                _logger.LogWarning("Local catalog wiped: {Rows} row(s) ({Reason})", rows, reason);
            }
        });

        await StepAsync("sync state clear", async () =>
        {
            using var scope = _scopeFactory.CreateScope();
            var sync = scope.ServiceProvider.GetRequiredService<ISyncService>();
            sync.State.Zones.Clear();
            sync.State.Schedules.Clear();
            sync.State.Announcements.Clear();
            sync.State.PlaylistTracks.Clear();
            sync.State.AnnouncementTracks.Clear();
            sync.State.LastSyncTimestamps.Clear();
            sync.State.WorkingHoursJson = null;
            sync.State.TotalTrackSizeBytes = 0;
            await sync.ResetTrackingAsync(ct);
        });

        // Signalled last, so any queue rebuild reads the emptied catalog and sync state.
        Step("music queue signal", _musicDownloads.SignalQueueRebuild);
        Step("announcement queue signal", _announcementDownloads.SignalQueueRebuild);
    }

    /// <summary>
    /// Clear the device's stored backend pairing.
    /// </summary>
    private async Task ClearPairingAsync()
    {
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        var config = await db.GetConfigAsync(track: true);
        // No config row means there is no pairing to clear.
        if (config is null) return;

        config.ClearPairing();
        await db.SaveChangesAsync();
    }

    /// <summary>
    /// Swallows and logs, so one failing step never aborts the teardown.
    /// </summary>
    void Step(string name, Action step)
    {
        try { step(); }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Pairing teardown: {Step} failed (continuing)", name);
        }
    }

    async Task StepAsync(string name, Func<Task> step)
    {
        try { await step(); }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Pairing teardown: {Step} failed (continuing)", name);
        }
    }
}
