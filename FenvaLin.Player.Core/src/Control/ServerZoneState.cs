/*
 * Holds a zone's paused, volume, mute and announcement-mute values, optionally stamped per field.
 */
namespace FenvaLin.Player.Core.Control;

public sealed record ServerZoneState(bool Paused,
        int Volume,
        bool Muted,
        bool AnnouncementsMuted,
        ZoneStateStamps? ChangedAt = null);
