namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// What moving to another output device involves — read out of the one rule
/// <see cref="BassAudioEngine"/> follows: a move <b>keeps the track playing</b>,
/// because what the user is listening for is the track, not where it lands.
/// </summary>
internal static class ZoneDeviceSwitch
{
    public const int NoDevice = -1;

    /// <summary>
    /// What has changed between two setups, and so what starting it involves.
    /// </summary>
    /// <remarks>
    /// No device at all is a rebuild. The same device with another output is
    /// an output change only; another device with the same speaker setup is a
    /// device move, and one with a different speaker setup is a rebuild.
    /// </remarks>
    public static ZoneDeviceChange Plan(
        int currentDevice,
        int currentSpeakers,
        string? currentOutput,
        int newDevice,
        int newSpeakers,
        string? newOutput)
    {
        // With no target device there is nothing to move onto, whatever the current setup.
        if (newDevice == NoDevice)
        {
            return ZoneDeviceChange.Rebuild;
        }

        if (currentDevice == newDevice)
        {
            // The outputs are compared with string equality, so two nulls mean no change.
            return currentOutput == newOutput ? ZoneDeviceChange.None : ZoneDeviceChange.Output;
        }

        // Speaker setups matter only across devices. A mismatch cannot carry the stream over, so
        // it is a rebuild.
        return currentSpeakers != newSpeakers ? ZoneDeviceChange.Rebuild : ZoneDeviceChange.Device;
    }

    /// <summary>
    /// A move that did not happen leaves rebuilding onto the new device.
    /// </summary>
    public static ZoneDeviceChange AfterMove(bool moved)
    {
        return moved ? ZoneDeviceChange.Device : ZoneDeviceChange.Rebuild;
    }

    /// <summary>The device's name as a tablet asks for it; an absent device is the default one.</summary>
    public static string? Label(string? deviceName)
    {
        // Null and empty names both read as the default device.
        return string.IsNullOrEmpty(deviceName) ? "Default" : deviceName;
    }
}
