namespace FenvaLin.Player.Core.Configuration;

/// <summary>Where the resolved gateway address came from.</summary>
public enum GatewayAddressSource
{
    /// <summary>
    /// RegisteredDeviceLatch is the zero value, so an unset source reads as it.
    /// </summary>
    RegisteredDeviceLatch,
    ConfigurationSeed,
    CorruptLatchFallback,
}
