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
        ActivityEventType.Song => ActivityKind.Music,
        ActivityEventType.Announcement => ActivityKind.System,
        ActivityEventType.Quiet => ActivityKind.System,
        ActivityEventType.Jingle => ActivityKind.Music,
        ActivityEventType.PlaybackStopped => ActivityKind.System,
        ActivityEventType.PlaybackStarted => ActivityKind.System,
        ActivityEventType.Upgraded => ActivityKind.Sync,
        ActivityEventType.DownloadStarted => ActivityKind.Sync,
        ActivityEventType.SyncOk => ActivityKind.Sync,
        ActivityEventType.SyncFailing => ActivityKind.Sync,
        ActivityEventType.MassError => ActivityKind.Sync,
        ActivityEventType.SyncRunStarted => ActivityKind.System,
        ActivityEventType.SyncRunFinished => ActivityKind.System,
        ActivityEventType.SyncRunFailed => ActivityKind.System,
        ActivityEventType.Recovered => ActivityKind.Warning,
        ActivityEventType.Power => ActivityKind.Warning,
        _ => DeviceEvent.IsProblemType(Type) ? ActivityKind.Warning : ActivityKind.None,
    };

    /// <summary>Problem family — rows with a start and an optional end.</summary>
    public bool IsProblem => DeviceEvent.IsProblemType(Type);

    /// <summary>True for a problem row that has not ended yet.</summary>
    public bool IsOpen => IsProblem && EndedAt is null;
}
