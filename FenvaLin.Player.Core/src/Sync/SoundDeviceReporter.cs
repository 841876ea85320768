using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Enumerates the host's sound cards and reports them to the server
/// (idempotent POST). The report changes only when the hardware changes - so
/// it runs after start and again on demand (refresh command, output change).
/// </summary>
public sealed class SoundDeviceReporter(
    IServiceScopeFactory scopeFactory,
    ISoundDeviceService soundDevices,
    ILogger logger)
{
    /// <summary>
    /// Reads the device list and reports it. Scoped work (the scoped check-in
    /// service) runs in its own scope.
    /// </summary>
    private async Task<bool> ReportAsync()
    {
        try
        {
            var devices = soundDevices.GetSoundDevices();

            // An empty enumeration is never posted; the report returns false instead.
            if (devices.Count == 0)
            {
                logger.LogWarning("No sound devices detected - nothing to report");
                return false;
            }

            // A fresh scope per report, disposed after the post, so the scoped check-in service is
            // not held by this reporter.
            using var scope = scopeFactory.CreateScope();
            var checkin = scope.ServiceProvider.GetRequiredService<IDeviceCheckinService>();
            var reported = await checkin.ReportSoundDevicesAsync(devices);
            logger.LogInformation("Reported {Count} sound device(s) to backend (success={Ok})",
                devices.Count, reported);
            return reported;
        }
        catch (Exception ex)
        {
            // Non-critical - the player itself functions without it.
            logger.LogWarning("Failed to report sound devices: {Message}", ex.Message);
            // Every exception, cancellation included, ends here as false.
            return false;
        }
    }

    /// <summary>
    /// Startup report: compares the names of the devices present with the
    /// enabled devices that were enumerated. When they differ - a card was
    /// added or removed while the device was off - the enumeration cache is
    /// dropped so a fresh enumeration runs first.
    /// </summary>
    public async Task<bool> ReportPresentAsync()
    {
        try
        {
            var present = soundDevices.ReadAvailableDeviceNames();
            var enabled = soundDevices.GetSoundDevices()
                .Where(d => d.IsEnabled).Select(d => d.Name);
            // An empty present list gives nothing to compare, so the cache is kept. SequenceEqual
            // is order-sensitive: the same cards in another order also force a fresh enumeration.
            if (present.Count > 0 && !enabled.SequenceEqual(present))
            {
                logger.LogInformation("Sound device list changed while offline, enumerating again");
                soundDevices.InvalidateCache();
            }
        }
        catch (Exception ex)
        {
            // A failed comparison does not block the report.
            logger.LogWarning("Failed to compare sound devices with the present: {Message}", ex.Message);
        }

        return await ReportAsync();
    }

    /// <summary>
    /// Subscribes to the output changes and re-reads and reports the device
    /// list on each one, so the server's list does not lag until the next
    /// check-in. The work runs in the background.
    /// </summary>
    public void WatchOutput()
    {
        soundDevices.OutputChanged += OnOutputChanged;
    }

    private void OnOutputChanged()
    {
        logger.LogInformation("Media output changed, reading the sound devices again");
        // The task is discarded. RefreshAsync catches its own exceptions, so its outcome only
        // shows in the log.
        _ = Task.Run(RefreshAsync);
    }

    /// <summary>
    /// Re-reads the device list (MQTT <c>::refresh</c> command: a sound card
    /// was added or removed) and reports it. The refresh path drops the
    /// enumeration cache (<see cref="ISoundDeviceService.InvalidateCache"/>) - a
    /// new card needs a FRESH enumeration.
    /// </summary>
    public async Task<bool> RefreshAsync()
    {
        logger.LogInformation("Refreshing sound devices (MQTT command)...");

        try
        {
            // Drop the enumeration cache so a card connected since startup is
            // actually seen on refresh.
            if (!soundDevices.InvalidateCache())
            {
                logger.LogWarning("Refresh sound cards failed: the device list could not be read");
                return false;
            }

            // Read here only for the count in the log. ReportAsync reads the list again.
            var devices = soundDevices.GetSoundDevices();
            logger.LogInformation("Re-enumerated {Count} sound device(s)", devices.Count);

            return await ReportAsync();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Refresh sound cards failed");
            return false;
        }
    }
}
