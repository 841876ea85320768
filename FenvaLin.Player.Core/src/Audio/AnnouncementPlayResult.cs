namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Outcome of playing an announcement: when it started, how many seconds were played and its full duration.
/// </summary>
public sealed record AnnouncementPlayResult(DateTimeOffset StartedAt, int PlayedSeconds, int DurationSeconds);
