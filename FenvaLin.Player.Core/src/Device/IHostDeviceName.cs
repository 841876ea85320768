/*
 * A platform-neutral seam, with each operating system supplying its own hostname reader.
 */
namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Host hostname, used to auto-name the device at pairing. Platform-specific
/// implementations are registered per OS; core holds only this seam.
/// </summary>
public interface IHostDeviceName
{
    string Read();
}
