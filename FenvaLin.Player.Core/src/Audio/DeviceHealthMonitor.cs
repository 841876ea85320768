using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Audio;

/// <summary>Which zone the lost output belonged to, and what to do with it.</summary>
/// <param name="ZoneId">Zone whose output device was lost.</param>
/// <param name="DeviceIndex">BASS device index the zone held.</param>
/// <param name="DeviceName">Resolved device name, when known.</param>
internal readonly record struct ZoneOutput(Guid ZoneId, int DeviceIndex, string? DeviceName);

/// <summary>What a zone should be brought back onto.</summary>
internal readonly record struct PlayRequest(Guid PlaylistId, int Volume, ShuffleRule Shuffle);

/// <summary>A zone that was deferred until its device is present.</summary>
internal readonly record struct WaitingStub(Guid ZoneId, PlayRequest Play);

/// <summary>One tick's work: the decisions the monitor acts on.</summary>
internal sealed record OutputScan(
    IReadOnlyList<ZoneOutput> ToHold,
    IReadOnlyList<ZoneOutput> ToReturn,
    IReadOnlyList<WaitingStub> ToReplay);

/// <summary>A restored device: what to rebuild and which token to rebuild it under.</summary>
internal sealed record OutputReturn(
    PlayRequest? Rebuild,
    CancellationToken Token,
    bool WasPaused);

/// <summary>A deferred zone taken out of waiting, with the playback to start.</summary>
internal sealed record StubRelease(
    string? RequestedName,
    int DeviceIndex,
    bool Plays,
    CancellationToken Token);

/// <summary>
/// Reacts to output devices changing while the service is running.
///
/// The decisions live on <see cref="IZoneOutputControl"/>. This class only turns its
/// answers into calls: hold, rebuild, start - and the events out.
/// </summary>
internal sealed class DeviceHealthMonitor : IDisposable
{
    private readonly IZoneOutputControl _outputs;
    private readonly ILogger _logger;
    private System.Timers.Timer? _timer;

    /// <summary>
    /// The interval is also written into the start log message, so keep the two in step.
    /// </summary>
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(3);

    public DeviceHealthMonitor(IZoneOutputControl outputs, ILogger logger)
    {
        _outputs = outputs;
        _logger = logger;
    }

    public void Start()
    {
        // Calling Start twice is harmless. Stop clears the timer, so a later Start builds a new
        // one.
        if (_timer is not null) return;

        _timer = new System.Timers.Timer(Interval.TotalMilliseconds);
        // Elapsed fires on a thread-pool thread and AutoReset repeats it. A tick that runs past
        // the interval can overlap the next one.
        _timer.Elapsed += (_, _) => Tick();
        _timer.AutoReset = true;
        _timer.Start();
        _logger.LogInformation("[BASS] Device health monitor started (3s interval)");
    }

    public void Stop()
    {
        _timer?.Stop();
        _timer?.Dispose();
        _timer = null;
        _logger.LogInformation("[BASS] Device health monitor stopped");
    }

    public void Dispose() => Stop();

    internal void Tick()
    {
        // Any failure is logged and the tick ends. The timer keeps running, so the next tick tries
        // again.
        try
        {
            // A zone waiting on a device needs the device list refreshed to find it.
            if (_outputs.HasStubWaitingForDevice())
                _outputs.RefreshDeviceList();

            OutputScan scan = _outputs.ScanOutputs();

            // Holds are applied first, then returns, then deferred starts, all from the same scan.
            foreach (ZoneOutput zone in scan.ToHold)
                Hold(zone);

            foreach (ZoneOutput zone in scan.ToReturn)
                Return(zone);

            foreach (WaitingStub stub in scan.ToReplay)
                Replay(stub);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[BASS] Device health check failed");
        }
    }

    /// <summary>The output is gone: the zone is held and the loss is reported.</summary>
    private void Hold(ZoneOutput zone)
    {
        _logger.LogWarning(
            "[BASS] Device LOST: index={Idx} name='{Name}' - pausing zone {Zone}",
            zone.DeviceIndex, zone.DeviceName ?? "unknown", Short(zone.ZoneId));

        _outputs.HoldForLostOutput(zone.ZoneId);
        _outputs.RaiseDeviceLost(zone.ZoneId, zone.DeviceIndex, zone.DeviceName);
    }

    /// <summary>
    /// The output is back. The zone is rebuilt rather than resumed. The rebuild is a task
    /// of its own: the tick must not sit on a track starting.
    /// </summary>
    private void Return(ZoneOutput zone)
    {
        _logger.LogInformation(
            "[BASS] Device RESTORED: index={Idx} name='{Name}' - rebuilding zone {Zone}",
            zone.DeviceIndex, zone.DeviceName ?? "unknown", Short(zone.ZoneId));

        OutputReturn? restored = _outputs.ReleaseForReturn(zone.ZoneId);
        // Null means there is nothing to release for this zone. The method returns without raising
        // a restore event.
        if (restored is null) return;

        // This branch only logs. A rebuild still follows if the release supplied one.
        if (restored.WasPaused)
        {
            _logger.LogInformation(
                "[BASS] Zone {Zone}: paused at the return - not rebuilt, resumes where it stopped",
                Short(zone.ZoneId));
        }

        if (restored.Rebuild is { } current)
            ScheduleRebuild(zone.ZoneId, current, restored.Token);

        // This event is raised without waiting for the scheduled rebuild, so listeners may hear of
        // the restore before the zone plays again.
        _outputs.RaiseDeviceRestored(zone.ZoneId, zone.DeviceIndex, zone.DeviceName);
    }

    private void ScheduleRebuild(Guid zoneId, PlayRequest play, CancellationToken token)
    {
        // The rebuild runs as an unobserved task, so its failures are caught and logged inside it.
        // The tick returns without waiting for it.
        _ = Task.Run(async () =>
        {
            try
            {
                await _outputs.RunRebuildAsync(zoneId, token, async () =>
                {
                    // By the time the lock came free, the zone may be doing something else.
                    if (_outputs.PlayingPlaylistOf(zoneId) == play.PlaylistId)
                        return;

                    await _outputs.DeferredPlays.PlayPlaylistAsync(
                        zoneId, play.PlaylistId, play.Volume, play.Shuffle, token);

                    _logger.LogInformation(
                        "[BASS] Zone {Zone}: Rebuilt after device restore", Short(zoneId));
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "[BASS] Zone {Zone}: Rebuild failed after device restore", Short(zoneId));
            }
        });
    }

    /// <summary>
    /// A deferred zone's device is back: playback begins now, unless the zone is not to
    /// play, in which case only the restore is reported.
    /// </summary>
    private void Replay(WaitingStub stub)
    {
        StubRelease? released = _outputs.ReleaseStub(stub.ZoneId);
        // Null means there is nothing to release for this zone. No event is raised.
        if (released is null) return;

        if (!released.Plays)
        {
            _logger.LogInformation(
                "[BASS] Zone {Zone}: device '{Name}' is now present - paused, not started",
                Short(stub.ZoneId), released.RequestedName ?? "?");
            // A zone that is not to play has nothing to wait for, so its restore is reported at
            // once.
            _outputs.RaiseDeviceRestored(stub.ZoneId, released.DeviceIndex, released.RequestedName);
            return;
        }

        _logger.LogInformation(
            "[BASS] Zone {Zone}: device '{Name}' is now present - starting playback (deferred from startup)",
            Short(stub.ZoneId), released.RequestedName ?? "?");

        PlayRequest play = stub.Play;
        _ = Task.Run(async () =>
        {
            try
            {
                await _outputs.RunRebuildAsync(stub.ZoneId, released.Token, async () =>
                {
                    await _outputs.DeferredPlays.PlayPlaylistAsync(
                        stub.ZoneId, play.PlaylistId, play.Volume, play.Shuffle, released.Token);
                    // The restore is reported only after playback has started. If the start
                    // throws, no restore event is raised for this zone.
                    _outputs.RaiseDeviceRestored(stub.ZoneId, released.DeviceIndex,
                        released.RequestedName);
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,
                    "[BASS] Zone {Zone}: deferred playback start failed", Short(stub.ZoneId));
            }
        });
    }

    /// <summary>
    /// This is the first eight hex digits of the default GUID format, the group before the first
    /// hyphen.
    /// </summary>
    private static string Short(Guid id) => id.ToString()[..8];
}
