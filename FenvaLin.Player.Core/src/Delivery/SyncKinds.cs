namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// The sync kinds revisions are tracked by. The signal router files them under these names, the
/// sync records its outcomes under them, and the cloud lists its revisions with them.
/// </summary>
public static class SyncKinds
{
    public const string Schedule = "schedule";
    public const string Announcement = "announcement";
    public const string Hours = "hours";
    public const string PrayerTimes = "prayer_times";
    public const string TimeZone = "timezone";
    public const string Zones = "zones";

    /// <summary>Every tracked kind, in the order the device lists them.</summary>
    internal static readonly string[] All = [Schedule, Announcement, Zones, Hours, PrayerTimes, TimeZone];

    /// <summary>
    /// The device's spelling of a kind the cloud sent, in any case and with hyphens or
    /// underscores; null for a kind this device does not track.
    /// </summary>
    public static string? Canonical(string? kind)
    {
        if (string.IsNullOrWhiteSpace(kind))
        {
            return null;
        }

        var normalized = kind.Trim().ToLowerInvariant().Replace('-', '_');
        return Array.IndexOf(All, normalized) >= 0 ? normalized : null;
    }

    /// <summary>Whether the kind's scope is a zone rather than the location.</summary>
    public static bool IsZoneScoped(string kind) => kind is Schedule or Announcement;
}
