using System.Text.Json.Serialization;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// One line of the device's activity log.
/// </summary>
public sealed record DeviceEvent(
    Guid Id,
    ActivityEventType Type,
    DateTimeOffset At,
    DateTimeOffset? EndedAt = null,
    string? Name = null,
    string? ZoneName = null,
    Guid? ZoneId = null,
    int Number = 0,
    Guid? AnnouncementId = null)
{
    /// <summary>True for the episode types that open and close.</summary>
    [JsonIgnore]
    public bool IsProblem => IsProblemType(Type);

    /// <summary>
    /// True while an episode has fallen and not yet risen.
    /// </summary>
    [JsonIgnore]
    public bool IsOpen => IsProblem && EndedAt is null;

    /// <summary>
    /// Only these five types open and close. Every other type is a point event, so IsOpen stays
    /// false even with EndedAt unset.
    /// </summary>
    public static bool IsProblemType(ActivityEventType type) =>
        type is ActivityEventType.ConnectionLost or ActivityEventType.AudioDeviceLost or
            ActivityEventType.SyncFailed or ActivityEventType.DownloadsFailed or
            ActivityEventType.PlaybackBlocked;
}
