using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;

namespace FenvaLin.Player.Core.Clock;

/// <summary>
/// Ranks a zone's blocks at one instant: a block whose occurrence covers the instant outranks
/// one that does not, and among the covering ones a priority block outranks the rest. The tie
/// break follows the play order: of two covering blocks the one that started earlier ranks
/// higher, of two idle ones the one that starts sooner.
/// </summary>
public sealed class ActiveZoneBlock
{
    private readonly DateTimeOffset _now;
    private readonly TimeZoneInfo _zone;

    private ActiveZoneBlock(DateTimeOffset now, TimeZoneInfo zone)
    {
        _now = now;
        _zone = zone;
    }

    /// <summary>The ranking at <paramref name="now"/> in <paramref name="zone"/>, tie break included.</summary>
    public static ActiveZoneBlock WithTieBreak(DateTimeOffset now, TimeZoneInfo zone) => new(now, zone);

    /// <summary>
    /// The block's score; higher ranks first. Rank is 2 for a covering priority block, 1 for
    /// another covering block and 0 for the rest; an inactive block or one whose times do not
    /// parse scores lowest.
    /// </summary>
    public (int Rank, long TieBreak) Score(ScheduleBlockDto block)
    {
        if (!block.IsActive || ScheduleResolver.BlockWindow(block.StartTime, block.EndTime) is not { } window)
            return (-1, long.MinValue);

        bool StartsOn(DateOnly d) => ScheduleResolver.StartsOn(d, block.DaysActive, block.DateFrom, block.DateUntil);

        if (window.CoveringStartDay(_now, _zone, StartsOn) is { } day)
            return (block.HasPriority ? 2 : 1, -window.OccurrenceOn(day, _zone).Start.UtcTicks);

        return window.NextStart(_now, _zone, StartsOn) is { } next
            ? (0, -next.UtcTicks)
            : (0, long.MinValue);
    }
}
