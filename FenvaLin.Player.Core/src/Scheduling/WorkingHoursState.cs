namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Working hours, as one decision read from a zone's hours rows and its local minute.
/// </summary>
public enum WorkingHoursState
{
    /// <summary>Inside a managed day's open-to-close window - play normally.</summary>
    Open,

    /// <summary>Today is a managed day but not yet within hours.</summary>
    NotOpenYet,

    /// <summary>Today is past its closing time.</summary>
    ClosedForToday,

    /// <summary>Today is closed.</summary>
    ClosedToday,

    /// <summary>No managed day is open.</summary>
    ClosedAllWeek,

    /// <summary>No hours at all - play normally.</summary>
    NoLimit,

    /// <summary>Rows exist but the state could not be determined.</summary>
    Unreadable
}
