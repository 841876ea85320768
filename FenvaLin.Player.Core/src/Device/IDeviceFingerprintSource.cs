namespace FenvaLin.Player.Core.Device;

/// <summary>
/// The machine's board- or machine-bound fingerprint. Reading it fails on some operating
/// systems and architectures; a failing reader contributes an absence rather than failing
/// the whole identity. One implementation per operating system.
/// </summary>
public interface IDeviceFingerprintSource
{
    /// <summary>
    /// The machine's durable identifier, or absent when this platform provides none. Must
    /// never throw.
    /// </summary>
    string? Read();
}
