namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// The end-of-day sentinel of a stored time range. An end of <c>00:00</c> is read as
/// <c>24:00</c>, the midnight that closes the day, never as the midnight that opens it; a
/// start of <c>00:00</c> is the plain start of the day.
/// </summary>
public static class ScheduleTime
{
    /// <summary>True when <paramref name="end"/> is the <c>24:00</c> sentinel.</summary>
    public static bool IsEndOfDay(TimeOnly end) => end == TimeOnly.MinValue;

    /// <summary>
    /// An end time in minutes from the day's midnight, seconds dropped: 1440 for the sentinel,
    /// so 08:00 to 00:00 spans 480 to 1440.
    /// </summary>
    public static int EndMinutes(TimeOnly end) => IsEndOfDay(end) ? 1440 : end.Hour * 60 + end.Minute;
}
