/*
 * Logging labels for sync triggers: one per kind of data, plus cache hydration and completion.
 */
namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Names why a server sync ran - for logging only.
/// </summary>
public static class SyncReason
{
    /// <summary>
    /// Plain lower-case, hyphenated strings; they steer nothing, so adding one changes only log
    /// output.
    /// </summary>
    public const string CacheHydrated = "cache-hydrated";
    public const string Schedule = "schedule";
    public const string Announcements = "announcements";
    public const string Hours = "hours";
    public const string PrayerTimes = "prayer-times";
    public const string Zones = "zones";

    /// <summary>
    /// A sync pass completed.
    /// </summary>
    public const string SyncCompleted = "sync-completed";
}
