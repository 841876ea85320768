using FenvaLin.Player.Core.Activity;

namespace FenvaLin.Player.Host.DeviceHealth;

/// <summary>
/// Raw activity-feed entity: one event on the device's feed — a played
/// track, an announcement delivery (<see cref="AnnouncementId"/> set) or a
/// device event such as a problem start with its optional end.
/// </summary>
public sealed record ActivityFeedEvent(
    DateTimeOffset Timestamp,
    ActivityEventType Type,
    string? Name = null,
    string? Artist = null,
    string? ZoneName = null,
    int Number = 0,
    DateTimeOffset? EndedAt = null,
    Guid? AnnouncementId = null,
    Guid? ZoneId = null)
{
    /// <summary>Presentation kind for monochrome spine/icon: Music | Sync | Warning | System | None.</summary>
    public ActivityKind Kind => Type switch
    {
        ActivityEventType.TrackPlayed => ActivityKind.Music,
        ActivityEventType.AnnouncementPlayed => ActivityKind.System,
        // A miss the device caused is a warning; one the zone's own settings caused is not.
        ActivityEventType.AnnouncementNoFile => ActivityKind.Warning,
        ActivityEventType.AnnouncementFailed => ActivityKind.Warning,
        ActivityEventType.AnnouncementLate => ActivityKind.Warning,
        ActivityEventType.AnnouncementZoneMuted => ActivityKind.System,
        ActivityEventType.AnnouncementZonePaused => ActivityKind.System,
        ActivityEventType.ScheduleSync => ActivityKind.Sync,
        ActivityEventType.AnnouncementsSync => ActivityKind.Sync,
        ActivityEventType.HoursSync => ActivityKind.Sync,
        ActivityEventType.PrayerSync => ActivityKind.Sync,
        ActivityEventType.AppStarted => ActivityKind.System,
        ActivityEventType.ZonePaused => ActivityKind.System,
        ActivityEventType.ZoneResumed => ActivityKind.System,
        ActivityEventType.PrayerStarted => ActivityKind.System,
        ActivityEventType.PrayerEnded => ActivityKind.System,
        _ => DeviceEvent.IsProblemType(Type) ? ActivityKind.Warning : ActivityKind.None,
    };

    /// <summary>Problem family — rows with a start and an optional end.</summary>
    public bool IsProblem => DeviceEvent.IsProblemType(Type);

    /// <summary>True for a problem row that has not ended yet.</summary>
    public bool IsOpen => IsProblem && EndedAt is null;
}
