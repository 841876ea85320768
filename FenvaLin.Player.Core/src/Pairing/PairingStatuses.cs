namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// Canonical device pairing-status wire values - the backend sends these strings.
/// </summary>
public static class PairingStatuses
{
    public const string Paired = "Paired";
    public const string Unpaired = "Unpaired";
    public const string Suspended = "Suspended";

    /// <summary>
    /// Ordinal and case-insensitive, so "paired" matches too. Null is never paired.
    /// </summary>
    public static bool IsPaired(string? status) =>
        string.Equals(status, Paired, StringComparison.OrdinalIgnoreCase);
}
