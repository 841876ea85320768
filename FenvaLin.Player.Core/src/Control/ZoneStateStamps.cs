/*
 * Holds an optional instant for each of a zone's paused, volume, mute and announcement-mute
 * fields, and travels with ServerZoneState as its ChangedAt value.
 */
using System.Diagnostics.CodeAnalysis;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// Per-command instants for the zone's current state.
/// </summary>
[SuppressMessage("Design", "CA1034:Nested types should not be visible",
    Justification = "Per-field commit stamps travel as one value with ServerZoneState. One concept.")]
public sealed record ZoneStateStamps(
        DateTimeOffset? Paused,
        DateTimeOffset? Volume,
        DateTimeOffset? Muted,
        DateTimeOffset? AnnouncementsMuted)
{
    /// <summary>
    /// A shared instance with every stamp null.
    /// </summary>
    public static readonly ZoneStateStamps None = new(Paused: null, Volume: null, Muted: null,
        AnnouncementsMuted: null);
}
