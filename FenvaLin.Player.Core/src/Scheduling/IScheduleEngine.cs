/*
 * The Rebuild methods regenerate the stored timeline rows from server data, either per zone or per
 * kind of data. ResolveCurrentStateAsync then reads the present moment against those rows.
 */
namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Two-phase design: (A) expand the server config into the ScheduleOccurrence
/// timeline; (B) resolve "what is active now?" against that timeline.
/// </summary>
public interface IScheduleEngine
{
    Task RebuildAllAsync(CancellationToken ct = default);
    Task RebuildScheduleForZoneAsync(Guid zoneId, CancellationToken ct = default);
    Task RebuildAnnouncementsAsync(CancellationToken ct = default);

    /// <summary>
    /// Rebuilds the working-hours rows.
    /// </summary>
    Task RebuildWorkingHoursAsync(CancellationToken ct = default);

    /// <summary>Rebuilds the prayer-time rows.</summary>
    Task RebuildPrayerTimesAsync(CancellationToken ct = default);

    /// <summary>
    /// Reads what the last rebuild stored, so new data needs a rebuild before this call.
    /// </summary>
    Task ResolveCurrentStateAsync(CancellationToken ct = default);
    Task StopAsync(CancellationToken ct = default);

    bool IsStandby { get; }
}
