namespace FenvaLin.Player.Core.Device;

/// <summary>
/// A durable writable anchor that outlives a filesystem reset - an NVRAM variable on a
/// reset-protected kiosk, another boot volume on a multi-boot box.
/// </summary>
public interface IDeviceIdAnchor
{
    /// <summary>The anchored id, or absent when nothing is there or the read failed.</summary>
    string? Read();

    /// <summary>
    /// Stores the device id so that a later install on the same machine recovers
    /// the same id. May throw: the caller persists the id first and treats the anchor write
    /// as best effort.
    /// </summary>
    void Write(string deviceId);
}
