using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Configuration;

public sealed partial class GatewayAddressResolver
{
    /// <summary>
    /// The registered device's stored gateway wins; a registered device whose stored gateway is
    /// unusable falls back to the seed (<see cref="GatewayAddressSource.CorruptLatchFallback"/>);
    /// without a registered device the seed applies. Each change of the outcome is logged once.
    /// </summary>
    public GatewayAddress Resolve()
    {
        var device = ReadDevice();
        GatewayAddress resolved;
        if (device?.PlayerId is not null)
        {
            resolved = GatewaySeedValidation.TryParse(device.GatewayUrl, out var bound)
                ? new GatewayAddress(bound, GatewayAddressSource.RegisteredDeviceLatch)
                : new GatewayAddress(Seed(), GatewayAddressSource.CorruptLatchFallback);
        }
        else
        {
            resolved = new GatewayAddress(Seed(), GatewayAddressSource.ConfigurationSeed);
        }

        LogOnChange(resolved, device?.GatewayUrl);
        return resolved;
    }

    /// <summary>The configured seed; start-up has already checked it.</summary>
    private Uri Seed()
    {
        var seed = _config.Value.GatewayUrl;
        GatewaySeedValidation.EnsureValid(seed);
        GatewaySeedValidation.TryParse(seed, out var address);
        return address;
    }

    private void LogOnChange(GatewayAddress resolved, string? storedUrl)
    {
        var key = $"{resolved.Source}|{resolved.Address}";
        if (key == _lastLogged)
            return;
        _lastLogged = key;

        if (resolved.Source == GatewayAddressSource.CorruptLatchFallback)
            _logger.LogWarning(
                "Stored gateway address {Stored} of the registered device is unusable - using the configured seed {Address}",
                storedUrl, resolved.Address);
        else
            _logger.LogInformation("Gateway {Address} ({Source})", resolved.Address, resolved.Source);
    }
}
