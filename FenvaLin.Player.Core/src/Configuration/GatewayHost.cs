namespace FenvaLin.Player.Core.Configuration;

/// <summary>The <c>host[:port]</c> part of a gateway URL, for display.</summary>
public static class GatewayHost
{
    /// <summary>The host, with the port when it is not the scheme's default; null when the URL has none.</summary>
    public static string? TryGet(string? url) =>
        Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var uri) && !string.IsNullOrEmpty(uri.Host)
            ? uri.Authority
            : null;
}
