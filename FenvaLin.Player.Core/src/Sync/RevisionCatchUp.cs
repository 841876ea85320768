using FenvaLin.Player.Core.Delivery;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// The targeted syncs a catch-up can run: one per sync kind, zone-scoped kinds per zone.
/// </summary>
public sealed record CatchUpActions(
    Func<Guid, Task> Schedule,
    Func<Guid, Task> Announcements,
    Func<Task> Hours,
    Func<Task> PrayerTimes,
    Func<Task<bool>> Status,
    Func<Task> ZoneList);

/// <summary>
/// Re-syncs what the device is behind on: for each (kind, scope) the cloud holds a newer
/// revision of, the one sync that fetches that kind. The zone list goes first, since the
/// zone-scoped kinds depend on it; a location-wide kind runs once however many scopes name it.
/// One sync's failure is logged and the rest still run.
/// </summary>
public static class RevisionCatchUp
{
    public static async Task RunAsync(
        IReadOnlyList<SyncRevisionEntry> behind, CatchUpActions actions, ILogger logger)
    {
        var kinds = behind.Select(e => e.Kind).ToHashSet(StringComparer.Ordinal);
        logger.LogInformation("Revision catch-up: behind on {Kinds}", string.Join(", ", kinds.Order()));

        if (kinds.Contains(SyncKinds.Zones)) await StepAsync(SyncKinds.Zones, null, actions.ZoneList, logger);
        if (kinds.Contains(SyncKinds.TimeZone))
            await StepAsync(SyncKinds.TimeZone, null, async () =>
            {
                if (!await actions.Status()) logger.LogWarning("Revision catch-up: status did not reach the server");
            }, logger);
        if (kinds.Contains(SyncKinds.Hours)) await StepAsync(SyncKinds.Hours, null, actions.Hours, logger);
        if (kinds.Contains(SyncKinds.PrayerTimes)) await StepAsync(SyncKinds.PrayerTimes, null, actions.PrayerTimes, logger);

        foreach (var entry in behind.DistinctBy(e => (e.Kind, e.ScopeId)))
        {
            switch (entry.Kind)
            {
                case SyncKinds.Schedule:
                    await StepAsync(entry.Kind, entry.ScopeId, () => actions.Schedule(entry.ScopeId), logger);
                    break;
                case SyncKinds.Announcement:
                    await StepAsync(entry.Kind, entry.ScopeId, () => actions.Announcements(entry.ScopeId), logger);
                    break;
                case SyncKinds.Zones or SyncKinds.TimeZone or SyncKinds.Hours or SyncKinds.PrayerTimes:
                    break;
                default:
                    logger.LogDebug("Revision catch-up: no sync for kind {Kind}", entry.Kind);
                    break;
            }
        }
    }

    private static async Task StepAsync(string kind, Guid? scope, Func<Task> sync, ILogger logger)
    {
        try
        {
            await sync();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Revision catch-up: {Kind} sync failed (scope {Scope})", kind, scope);
        }
    }
}
