using FenvaLin.Player.Core.Audio;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Presence and reconcile signaling. Sound-device reporting rides the same port.
/// </summary>
public interface IDeviceCheckinService
{
    /// <summary>Checks in, stamps the result, and returns what the server asked for.</summary>
    Task<CheckinResult?> CheckinAsync(CancellationToken ct = default);

    /// <summary>Orderly disconnect on shutdown, so the following check-in is not a cold boot.</summary>
    Task<bool> CheckoutAsync(CancellationToken ct = default);

    /// <summary>Pushes the sound adapters already enumerated.</summary>
    Task<bool> ReportSoundDevicesAsync(IReadOnlyList<SoundDeviceInfo> devices, CancellationToken ct = default);
}
