using Microsoft.Extensions.Configuration;

namespace FenvaLin.Player.Core.Configuration;

/// <summary>
/// Tells the pairing screen which gateway is in use when that is worth saying: whenever it is not
/// the gateway the app shipped with, or the stored one is corrupt. On the shipped gateway it
/// says nothing.
/// </summary>
public sealed class GatewayMarker
{
    private const string GatewayKey = "Player:GatewayUrl";

    private readonly IGatewayAddressResolver _resolver;
    private readonly string? _shippedHost;

    public GatewayMarker(IGatewayAddressResolver resolver, string? shippedUrl)
    {
        _resolver = resolver;
        _shippedHost = GatewayHost.TryGet(shippedUrl);
    }

    /// <summary>
    /// The gateway URL the shipped settings files name, ignoring environment overrides; null
    /// when none names one.
    /// </summary>
    public static string? ReadShippedUrl(IConfiguration config)
    {
        if (config is not IConfigurationRoot root)
            return null;

        string? shipped = null;
        // Later providers win, as they do in the configuration itself.
        foreach (var provider in root.Providers)
        {
            if (provider is FileConfigurationProvider && provider.TryGet(GatewayKey, out var value)
                && !string.IsNullOrWhiteSpace(value))
                shipped = value;
        }

        return shipped;
    }

    /// <summary>The gateway in use, or null when it is the shipped one and nothing is amiss.</summary>
    public GatewayMark? Read()
    {
        var address = _resolver.Resolve();
        var host = address.Address.Authority;
        if (address.Source != GatewayAddressSource.CorruptLatchFallback
            && string.Equals(host, _shippedHost, StringComparison.OrdinalIgnoreCase))
            return null;

        return new GatewayMark(host, address.Source);
    }
}
