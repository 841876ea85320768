namespace FenvaLin.Player.Core.Device;

/// <summary>
/// The machine's host name as the operating system reports it.
/// </summary>
public sealed class MachineHostDeviceName : IHostDeviceName
{
    public string Read() => Environment.MachineName;
}
