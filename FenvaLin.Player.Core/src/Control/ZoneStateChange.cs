namespace FenvaLin.Player.Core.Control;

/// <summary>
/// "no change" is different from null.
/// Paused true: pause, false: play, null: no change.
/// Volume int: change, null: no change.
/// </summary>
public sealed record ZoneStateChange(
        bool? Paused = null,
        int? Volume = null,
        bool? Muted = null,
        bool? AnnouncementsMuted = null);
