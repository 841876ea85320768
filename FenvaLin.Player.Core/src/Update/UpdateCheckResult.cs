namespace FenvaLin.Player.Core.Update;

/// <summary>
/// A newer version a provider found: its notes, publish date and package size when known, and
/// where to fetch the package when the provider does not fetch it itself.
/// </summary>
public sealed record UpdateCheckResult(
    string Version,
    string? ReleaseNotes,
    DateTimeOffset? PublishedAt,
    long? PackageSize,
    string? PackageUrl);
