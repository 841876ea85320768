namespace FenvaLin.Player.Core.Control;

/// <summary>
/// Record of a not-yet-tick-applied local control write for one zone.
/// </summary>
public sealed record PendingZoneWrite(Guid ZoneId, PendingField<bool>? Paused,
        PendingField<int>? Volume,
        PendingField<bool>? Muted,
        PendingField<bool>? AnnouncementsMuted);

/// <summary>
/// Each field carries its own ChangedAt, so one write's fields are timed separately.
/// </summary>
public sealed record PendingField<T>(T Value, DateTimeOffset ChangedAt);
