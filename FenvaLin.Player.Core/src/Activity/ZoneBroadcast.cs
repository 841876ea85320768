namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// One contiguous play span, from <paramref name="Start"/> to <paramref name="End"/>.
/// </summary>
public sealed record BroadcastSpan(DateTimeOffset Start, DateTimeOffset End);

/// <summary>
/// Summary of one zone's broadcast: played seconds, track and announcement
/// counts, the play spans and, optionally, when the zone was first seen.
/// </summary>
public sealed record ZoneBroadcast(
    Guid ZoneId,
    string ZoneName,
    int PlayedSeconds,
    int TrackCount,
    int AnnouncementCount,
    IReadOnlyList<BroadcastSpan> Spans,
    DateTimeOffset? FirstSeenAt = null);
