using System.Diagnostics.CodeAnalysis;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// Zone control outputs ready for player.
/// Null on optional fields means "not set" (no local override).
/// </summary>
[SuppressMessage("Design", "CA1034:Nested types should not be visible",
    Justification = "Player state for a zone. One concept: the player state")]
public sealed record ZoneControlState(
        bool Paused,
        int? Volume,
        bool Muted,
        bool AnnouncementsMuted)
{
    /// <summary>
    /// No local overrides: playing, unmuted, and Volume null so MusicVolume falls back to the zone
    /// volume.
    /// </summary>
    public static readonly ZoneControlState Default
        = new(Paused: false, Volume: null, Muted: false, AnnouncementsMuted: false);

    /// <summary>
    /// Muted wins over any volume. Otherwise the local Volume applies, else zoneVolume: Volume 25
    /// gives 25, null with zoneVolume 40 gives 40.
    /// </summary>
    public int MusicVolume(int zoneVolume)
        => Muted ? 0 : Volume ?? zoneVolume;
}
