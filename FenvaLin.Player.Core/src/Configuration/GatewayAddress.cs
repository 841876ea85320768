namespace FenvaLin.Player.Core.Configuration;

/// <summary>
/// The gateway the device talks to, with where the address came from.
/// </summary>
public readonly record struct GatewayAddress(Uri Address, GatewayAddressSource Source)
{
    /// <summary>The address is the one bound to the registered device.</summary>
    public bool IsBound => Source == GatewayAddressSource.RegisteredDeviceLatch;
}
