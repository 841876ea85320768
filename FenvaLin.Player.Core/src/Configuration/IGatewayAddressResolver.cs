namespace FenvaLin.Player.Core.Configuration;

/// <summary>Resolves the gateway address the device talks to.</summary>
public interface IGatewayAddressResolver
{
    /// <summary>
    /// Resolves synchronously and takes no cancellation token.
    /// </summary>
    GatewayAddress Resolve();
}
