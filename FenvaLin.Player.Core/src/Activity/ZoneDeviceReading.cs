using FenvaLin.Player.Core.Audio;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// Building blocks of the zone-device rows: the system's sound-device list
/// read and one zone's resolved audio state against it.
/// </summary>
internal static class ZoneDeviceReading
{
    /// <summary>
    /// The system's selectable sound devices — the set a zone's saved name
    /// is checked against. The "default" aliases ride along only when a real
    /// device was read. Null on a throw.
    /// </summary>
    public static IReadOnlyList<string>? ReadDevices(ISoundDeviceService sounds, ILogger logger)
    {
        try
        {
            var real = sounds.ReadAvailableDeviceNames();
            // Aliases are added only beside real devices, so an empty system list stays empty and
            // Of reports Unknown.
            var aliases = real.Count > 0 ? sounds.ReadDefaultAliases() : [];
            return aliases.Count == 0 ? real : [.. real, .. aliases];
        }
        catch (Exception ex)
        {
            // Null rather than an empty list; Of turns both into Unknown, never DeviceMissing.
            logger.LogDebug(ex, "Sound device list could not be read");
            return null;
        }
    }

    /// <summary>
    /// One zone's resolved audio state: a resident zone answers from the
    /// engine, otherwise the saved device name is checked against the device
    /// list (null or empty = unknown).
    /// </summary>
    public static ZoneAudioState Of(
        IAudioEngine audio, Guid zoneId, string? device, IReadOnlyList<string>? devices)
    {
        // A resident zone's engine state wins over the device list.
        if (audio.IsZoneResident(zoneId))
        {
            return audio.IsZoneDeviceDisconnected(zoneId)
                ? ZoneAudioState.DeviceMissing
                : ZoneAudioState.Ready;
        }
        if (devices is null or [])
            return ZoneAudioState.Unknown;
        // A blank saved name counts as Ready. Names match case-insensitively.
        var missing = !string.IsNullOrWhiteSpace(device)
                      && !devices.Any(d => d.Equals(device, StringComparison.OrdinalIgnoreCase));
        return missing ? ZoneAudioState.DeviceMissing : ZoneAudioState.Ready;
    }
}
