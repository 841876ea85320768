namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// How the resolver reads the announcements assigned to a zone's schedule for
/// now. <see cref="Next"/> accompanies the <see cref="AnnouncementState.Scheduled"/>
/// verdict - the instant after the current round. <see cref="StartDate"/>
/// accompanies the <see cref="AnnouncementState.NotStarted"/> verdict - the calendar date the next due round
/// falls on.
/// </summary>
public sealed record AnnouncementOutlook(
    AnnouncementState State,
    DateTimeOffset? Next = null,
    DateOnly? StartDate = null);
