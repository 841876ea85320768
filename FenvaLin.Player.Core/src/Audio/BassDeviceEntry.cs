namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// One slot of the platform's audio device list
/// - The three flags are the platform's own answer for the device in this slot.
/// </summary>
internal sealed record BassDeviceEntry(string Name, string Driver, bool IsEnabled, bool IsDefault, bool IsLoopback);
