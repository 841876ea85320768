using FenvaLin.Player.Core.Scheduling;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Boots the host's standing playback. Every lifecycle path calls this once the server is up, so a start is
/// always the same: the audio engine's start, the schedule engine's rebuild, then the device health monitor.
/// </summary>
public sealed class HostPlayback
{
    private readonly IScheduleEngine _scheduleEngine;
    private readonly IAudioEngine _audio;
    private readonly ILogger _logger;

    public HostPlayback(IScheduleEngine scheduleEngine, IAudioEngine audio, ILogger logger)
    {
        _scheduleEngine = scheduleEngine;
        _audio = audio;
        _logger = logger;
    }

    public async Task StartAsync(CancellationToken ct = default)
    {
        // Any failure here, cancellation included, is logged rather than rethrown, so the host
        // keeps running without music.
        try
        {
            // The engine ignores plays until it has opened its devices.
            await _audio.InitializeAsync(ct);
            await _scheduleEngine.RebuildAllAsync(ct);
            _logger.LogInformation("Schedule engine kicked - first reconcile complete, tick loop running");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Schedule engine kick failed - music will not start");
        }

        // This runs in its own try block so the device monitor still starts after a failed or
        // cancelled schedule rebuild.
        try
        {
            _audio.StartDeviceHealthMonitor();
            _logger.LogInformation("Device health monitor started (3s polling for USB unplug/replug)");
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Device health monitor start failed - disconnect detection disabled");
        }
    }
}
