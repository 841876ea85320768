namespace FenvaLin.Player.Core.Configuration;

/// <summary>
/// Checks the configured gateway seed at start-up: the player has no built-in gateway, so an
/// absent or malformed one stops start-up with a message that says what to set.
/// </summary>
public static class GatewaySeedValidation
{
    public static void EnsureValid(string? gatewayUrl)
    {
        if (string.IsNullOrWhiteSpace(gatewayUrl))
            throw new InvalidOperationException(
                "No gateway configured: set Player:GatewayUrl (appsettings.json) or FENVALIN_Player__GatewayUrl.");

        if (!TryParse(gatewayUrl, out _))
            throw new InvalidOperationException(
                $"The configured gateway '{gatewayUrl}' is not an absolute http or https URL: fix Player:GatewayUrl " +
                "(appsettings.json) or FENVALIN_Player__GatewayUrl.");
    }

    /// <summary>An absolute http or https URL, or false.</summary>
    internal static bool TryParse(string? url, out Uri address)
    {
        if (Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var parsed)
            && (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps)
            && !string.IsNullOrEmpty(parsed.Host))
        {
            address = parsed;
            return true;
        }

        address = null!;
        return false;
    }
}
