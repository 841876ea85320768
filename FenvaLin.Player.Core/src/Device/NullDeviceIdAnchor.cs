namespace FenvaLin.Player.Core.Device;

/// <summary>
/// The anchor for a platform that has none: nothing is read and writes are dropped, so the
/// database and the backup file carry the device id alone.
/// </summary>
public sealed class NullDeviceIdAnchor : IDeviceIdAnchor
{
    public string? Read() => null;

    public void Write(string deviceId)
    {
    }
}
