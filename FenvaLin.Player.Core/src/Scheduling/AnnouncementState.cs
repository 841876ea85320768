/*
 * Scheduling verdicts for one announcement: Scheduled first, then the reasons it has nothing to
 * fire.
 */
namespace FenvaLin.Player.Core.Scheduling;

public enum AnnouncementState
{
    Scheduled,
    Expired,
    NoInterval,
    NotStarted,
    OutOfHours,

    /// <summary>Its per-day quota is spent; resumes at the day roll.</summary>
    NoTicksLeft,

    /// <summary>No firing falls inside the window.</summary>
    NoOccurrence
}
