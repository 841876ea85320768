namespace FenvaLin.Player.Core.Device;

/// <summary>
/// This player's identity: its device id, durable across restarts for the life of
/// the install. Shared by pairing, MQTT, and every REST header.
/// </summary>
public interface IDeviceIdentity
{
    /// <summary>
    /// Returns the device id, creating and persisting one on first use.
    /// </summary>
    Task<string> GetDeviceIdAsync();

    /// <summary>
    /// Replaces the active id after the server refused it as another install's, and returns
    /// the fresh one to pair under.
    /// </summary>
    Task<string?> ResetClonedIdentityAsync(string rejectedDeviceId, CancellationToken ct = default);

    /// <summary>Operating system name, e.g. windows/osx/linux.</summary>
    string GetOsName();

    /// <summary>Operating system version string.</summary>
    string GetOsVersion();

    /// <summary>Coarse hardware description (CPU and RAM).</summary>
    string GetHardwareInfo();
}
