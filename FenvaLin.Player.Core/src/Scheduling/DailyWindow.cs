namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// A recurring daily occurrence: <paramref name="Start"/>–<paramref name="End"/>
/// wall-clock times, instantiated once per day an activation decides.
/// Past midnight when <c>End</c> is the next-day sentinel or precedes
/// <c>Start</c> — the occurrence for day D then runs into D+1 until
/// <c>End</c> (an after-midnight stretch of D's own occurrence belongs to D).
/// </summary>
/// <remarks>
/// <para>
/// The wall-clock math for recurring windows lives here once: where an
/// occurrence begins/ends, which day a wall-clock "now" belongs to,
/// and when the next boundary is.
/// </para>
/// <para>
/// DST resolution: ambiguous local times take the later offset, and a
/// spring-forward gap is walked forward to the first wall-clock that
/// exists.
/// </para>
/// </remarks>
public readonly record struct DailyWindow(TimeOnly Start, TimeOnly End)
{
    /// <summary>
    /// True when <see cref="End"/> is the next-day sentinel or wraps
    /// past <see cref="Start"/> — the occurrence extends into the
    /// next day.
    /// </summary>
    public bool EndsNextDay => ScheduleTime.IsEndOfDay(End) || End < Start;

    /// <summary>
    /// The instant interval a day's occurrence covers: Start on
    /// <paramref name="day"/>'s wall clock, to <see cref="End"/> on
    /// the end day (<paramref name="day"/>+1 past midnight). The shared
    /// occurrence math behind the boundary scans and NextStart.
    /// </summary>
    public (DateTimeOffset Start, DateTimeOffset End) OccurrenceOn(DateOnly day, TimeZoneInfo zone)
    {
        // A sentinel End is also placed on the next day.
        DateOnly endDay = EndsNextDay ? day.AddDays(1) : day;
        // Both ends go through ToInstant, so a DST gap can move Start forward and leave the
        // interval empty or inverted; the scans below test for that.
        return (ToInstant(day.ToDateTime(Start), zone),
            ToInstant(endDay.ToDateTime(End), zone));
    }

    /// <summary>
    /// The local day whose occurrence (per <see cref="OccurrenceOn"/>)
    /// currently covers <paramref name="now"/> AND passes
    /// <paramref name="startsOn"/> — checking today's occurrence
    /// first, then yesterday's (its past-midnight tail); null outside
    /// both.
    /// </summary>
    public DateOnly? CoveringStartDay(
        DateTimeOffset now, TimeZoneInfo zone, Func<DateOnly, bool> startsOn)
    {
        DateOnly today = LocalDate(now, zone);
        // An occurrence ends no later than the day after it starts, so only today's and
        // yesterday's can cover now.
        foreach (DateOnly day in new[] { today, today.AddDays(-1) })
        {
            if (!startsOn(day))
            {
                continue;
            }

            (DateTimeOffset occurrenceStart, DateTimeOffset occurrenceEnd) = OccurrenceOn(day, zone);
            // Half-open: at exactly the End instant the occurrence no longer covers now.
            if (now >= occurrenceStart && now < occurrenceEnd)
            {
                return day;
            }
        }

        return null;
    }

    /// <summary>
    /// The earliest occurrence gridline — Start + k·<paramref
    /// name="interval"/> for k ≥ 0 — strictly after
    /// <paramref name="after"/> that is instantiable (its day passes
    /// <paramref name="startsOn"/>) and still inside that occurrence's
    /// window; null past the horizon or for a non-positive interval.
    /// Strict > makes re-asking where the last tick settled return the
    /// NEXT line.
    /// </summary>
    public DateTimeOffset? NextTick(
        DateTimeOffset after, TimeSpan interval, TimeZoneInfo zone,
        Func<DateOnly, bool> startsOn, int horizonDays = 8)
    {
        // Also keeps the Ticks division below from dividing by zero.
        if (interval <= TimeSpan.Zero)
        {
            return null;
        }

        DateOnly first = LocalDate(after, zone);
        // Yesterday first: a past-midnight occurrence's tail can still
        // hold gridlines ahead of `after`.
        for (DateOnly day = first.AddDays(-1); day <= first.AddDays(horizonDays); day = day.AddDays(1))
        {
            if (!startsOn(day))
            {
                continue;
            }

            (DateTimeOffset occurrenceStart, DateTimeOffset occurrenceEnd) = OccurrenceOn(day, zone);
            // An occurrence that ended at or before `after` can hold no later gridline.
            if (occurrenceEnd <= after)
            {
                continue;
            }

            // k = floor((after - start) / interval) + 1; an occurrence
            // that hasn't begun lands on its Start. Ticks-exact
            // TimeSpan division — no double drift.
            DateTimeOffset next = occurrenceStart > after
                ? occurrenceStart
                : occurrenceStart
                  + TimeSpan.FromTicks(
                      interval.Ticks * ((after - occurrenceStart).Ticks / interval.Ticks + 1));
            // Gridlines step in elapsed time from the Start instant, keeping their spacing across
            // a clock change. Start 09:00, interval 15 min, after 09:30 gives k = 2 + 1, so 09:45;
            // a line at or past End moves on to the next day.
            if (next < occurrenceEnd)
            {
                return next;
            }
        }

        return null;
    }

    /// <summary>
    /// The Start instant of the earliest instantiable, non-empty
    /// occurrence strictly after <paramref name="after"/>; null past
    /// the horizon.
    /// </summary>
    public DateTimeOffset? NextStart(
        DateTimeOffset after, TimeZoneInfo zone,
        Func<DateOnly, bool> startsOn, int horizonDays = 8)
    {
        DateOnly first = LocalDate(after, zone);
        for (DateOnly day = first; day <= first.AddDays(horizonDays); day = day.AddDays(1))
        {
            if (!startsOn(day))
            {
                continue;
            }

            (DateTimeOffset occurrenceStart, DateTimeOffset occurrenceEnd) = OccurrenceOn(day, zone);
            // Empty or inverted occurrences, such as Start == End without wraparound or one shrunk
            // by a DST gap, have no start to report.
            if (occurrenceStart < occurrenceEnd && occurrenceStart > after)
            {
                return occurrenceStart;
            }
        }

        return null;
    }

    /// <summary>
    /// The earliest occurrence Start/End strictly after
    /// <paramref name="after"/> that passes <paramref name="startsOn"/>
    /// across a one-day lookback (covering an in-progress past-midnight
    /// occurrence) through
    /// <paramref name="horizonDays"/>; null if none (a window every
    /// day excludes).
    /// </summary>
    public DateTimeOffset? NextBoundary(
        DateTimeOffset after, TimeZoneInfo zone,
        Func<DateOnly, bool> startsOn, int horizonDays = 8)
    {
        DateTimeOffset? best = null;
        DateOnly from = LocalDate(after, zone);
        // The scan covers horizonDays + 2 days, yesterday included, and keeps the earliest
        // candidate over the whole range.
        for (DateOnly day = from.AddDays(-1); day <= from.AddDays(horizonDays); day = day.AddDays(1))
        {
            if (!startsOn(day))
            {
                continue;
            }

            (DateTimeOffset occurrenceStart, DateTimeOffset occurrenceEnd) = OccurrenceOn(day, zone);
            if (occurrenceStart >= occurrenceEnd)
            {
                // Zero-length occurrence (Start == End, no wraparound)
                // can't change local state — skip it.
                continue;
            }

            foreach (DateTimeOffset candidate in new[] { occurrenceStart, occurrenceEnd })
            {
                // > (strictly): a boundary landing exactly at `after`
                // was just acted on, so the next pass moves past it.
                if (candidate <= after)
                {
                    continue;
                }

                // Only a strictly earlier candidate replaces best.
                if (best is not null && candidate >= best)
                {
                    continue;
                }

                best = candidate;
            }
        }

        return best;
    }

    /// <summary>
    /// A wall-clock time in zone <paramref name="zone"/> mapped to
    /// its instant: ambiguous takes the later offset, invalid walks
    /// forward to the first real wall-clock.
    /// </summary>
    public static DateTimeOffset ToInstant(DateTime wall, TimeZoneInfo zone)
    {
        // With Unspecified kind, the zone methods read the value as wall-clock time in zone, and
        // the DateTimeOffset constructor accepts any offset, where a Utc or Local kind could be
        // rejected.
        wall = DateTime.SpecifyKind(wall, DateTimeKind.Unspecified);

        // Spring-forward gap: walk forward to the first real
        // wall-clock; ambiguous → later offset.
        while (zone.IsInvalidTime(wall))
        {
            // One-minute steps: 02:30 inside a 02:00–03:00 gap becomes 03:00, and seconds carry
            // over unchanged.
            wall = wall.AddMinutes(1);
        }

        TimeSpan offset = zone.IsAmbiguousTime(wall)
            ? zone.GetAmbiguousTimeOffsets(wall).Max()
            : zone.GetUtcOffset(wall);

        return new DateTimeOffset(wall, offset);
    }

    /// <summary>The local calendar day the instant falls on in zone <paramref name="zone"/>.</summary>
    private static DateOnly LocalDate(DateTimeOffset instant, TimeZoneInfo zone) =>
        DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(instant, zone).DateTime);

    /// <summary>
    /// One per-day part of an occurrence: the day it belongs to and its
    /// minute range from that day's midnight.
    /// </summary>
    public readonly record struct DayPart(DateOnly StartDay, int StartMinute, int EndMinute);

    /// <summary>
    /// Iterates the per-day occurrence parts that touch
    /// <paramref name="day"/>: for a wrapping window whose End is not
    /// the end-of-day sentinel, the past-midnight tail of yesterday's
    /// occurrence (0 to End, tagged with yesterday); then day's own
    /// occurrence from Start, capped at the day's end when it wraps.
    /// A non-wrapping window with End at or before Start yields nothing
    /// for the day.
    /// </summary>
    /// <remarks>
    /// <c>startsOn</c> is the decider's schedule-day membership test
    /// (week × weekdays mask): each part only instantiates when ITS
    /// occurrence day is part of the schedule.
    /// </remarks>
    public IEnumerable<DayPart> PartsOn(DateOnly day, Func<DateOnly, bool> startsOn)
    {
        // Seconds are dropped; minutes count from the day's midnight.
        int startMinutes = Start.Hour * 60 + Start.Minute;
        int endMinutes = ScheduleTime.EndMinutes(End);
        DateOnly yesterday = day.AddDays(-1);
        // A sentinel End leaves no tail past midnight. The tail is gated by yesterday's
        // membership, so 22:00–02:00 yields (D-1, 0, 120) and (D, 1320, 1440) when both days are
        // active.
        if (EndsNextDay && !ScheduleTime.IsEndOfDay(End) && startsOn(yesterday))
        {
            yield return new DayPart(yesterday, 0, endMinutes);
        }

        // A wrapping occurrence's own part is capped at end-of-day;
        // its after-midnight stretch is tomorrow's tail part.
        if ((EndsNextDay || endMinutes > startMinutes) && startsOn(day))
        {
            // 1440 is the minutes in a day, capping a wrapping occurrence at midnight.
            yield return new DayPart(
                day, startMinutes, EndsNextDay ? 1440 : endMinutes);
        }
    }
}
