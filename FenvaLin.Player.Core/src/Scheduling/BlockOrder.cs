/*
 * Cached blocks and transfer records are put in one order: first by CalendarWords.FirstDayIndex of
 * DaysActive, then by start time within that.
 */
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Sync;

namespace FenvaLin.Player.Core.Scheduling;

public static class BlockOrder
{
    public static IOrderedEnumerable<CachedScheduleBlock> Sort(
        IEnumerable<CachedScheduleBlock> blocks) =>
        Sort(blocks, b => b.DaysActive, b => b.StartTime);

    public static IOrderedEnumerable<ScheduleBlockDto> Sort(
        IEnumerable<ScheduleBlockDto> blocks) =>
        Sort(blocks, b => b.DaysActive, b => b.StartTime);

    /// <summary>
    /// A start time that does not parse sorts as TimeOnly.MinValue, ahead of that day's other
    /// blocks. Ties keep their input order, because OrderBy is stable.
    /// </summary>
    private static IOrderedEnumerable<T> Sort<T>(
        IEnumerable<T> blocks, Func<T, int> daysActive, Func<T, string> startTime) =>
        blocks.OrderBy(b => CalendarWords.FirstDayIndex(daysActive(b)))
            .ThenBy(b => TimeOnly.TryParse(startTime(b),
                System.Globalization.CultureInfo.InvariantCulture, out var t) ? t : TimeOnly.MinValue);
}
