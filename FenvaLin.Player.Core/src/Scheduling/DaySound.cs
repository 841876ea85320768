using System;
using System.Collections.Generic;
using System.Linq;
using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// One stretch of a zone's day, every minute of which hears the same
/// blocks, with the same working hours covering it. Built once per block
/// set and working hours, then read at a minute by the player and the
/// block timeline alike, so the two can never tell different things of
/// the same minute.
///
/// Boundaries come only from the blocks and the working hours, so a
/// minute's segment is the same one whichever moment inside it asks
/// first. <paramref name="Heard"/> is in play order, exactly what the
/// resolver gives.
/// </summary>
public sealed record DaySoundSegment(
    int StartMinute, int EndMinute,
    IReadOnlyList<CachedScheduleBlock> Heard, IReadOnlyList<CachedScheduleBlock> Covering, bool IsOpen)
{
    /// <summary>Sound is playing: open, and some block is heard.</summary>
    public bool IsPlaying => IsOpen && Heard.Count > 0;

    /// <summary>
    /// No sound, but blocks would be cutting in: the zone is shut, so
    /// what hushed them is the working hours. This is when the timeline
    /// shows the blocks the working hours turned off.
    /// </summary>
    public bool IsOutOfHours => !IsOpen && Covering.Count > 0;

    /// <summary>
    /// No sound and no block running: what separates the blocks inside
    /// working hours, a between-block gap rather than the working hours' hush.
    /// </summary>
    public bool IsSilentGap => IsOpen && Covering.Count == 0;

    /// <summary>
    /// Sound is playing and more than one block is heard at the same time.
    /// </summary>
    public bool IsInTurn => IsPlaying && Heard.Count > 1;

    /// <summary>
    /// The heard block of the same playlist that sounds in place of this
    /// one here, or none. Only a covering block that is neither heard
    /// itself nor hushed by priority gets one.
    /// </summary>
    public CachedScheduleBlock? SamePlaylistAs(CachedScheduleBlock block) =>
        Covering.Contains(block) && !Heard.Contains(block) && !IsSilencedByPriority(block)
            ? Heard.FirstOrDefault(h => h.PlaylistId == block.PlaylistId)
            : null;

    /// <summary>
    /// A block the priority window has hushed: it covers this stretch,
    /// has no priority itself, and a priority block is heard instead.
    /// </summary>
    public bool IsSilencedByPriority(CachedScheduleBlock block) =>
        Covering.Contains(block) && !block.HasPriority && Heard.Any(h => h.HasPriority);

    /// <summary>
    /// Whether this minute of sound is for the block: sound is on, and
    /// the block is heard itself or through a heard block of its playlist.
    /// </summary>
    public bool Sounds(CachedScheduleBlock block) =>
        IsPlaying && (Heard.Contains(block) || SamePlaylistAs(block) != null);

    /// <summary>
    /// The priority blocks on the air, the moment the timeline marks.
    /// </summary>
    public IEnumerable<CachedScheduleBlock> PriorityHeard => Heard.Where(h => h.HasPriority);
}

/// <summary>
/// Segments the day the resolver decides for a zone: every cut is an
/// edge of a block's interval or of the working hours, and each stretch
/// between cuts is resolved once. The blocks column and the timeline read
/// the same segment for a minute, and because a day's segmentation
/// depends only on the blocks and the working hours, a minute's segment
/// is the same one now as an hour from now.
/// </summary>
public static class DaySound
{
    /// <summary>
    /// Filters the blocks to this zone's active ones, cuts the day at every block and working-hours
    /// edge, and returns the segments in order from minute 0 to 1440, with no gaps or overlaps.
    /// </summary>
    public static IReadOnlyList<DaySoundSegment> For(
        IEnumerable<CachedScheduleBlock> blocks, Guid zoneId, string? workingHoursJson,
        DateOnly day, TimeZoneInfo zone)
    {
        var zoneBlocks = blocks.Where(b => b.ZoneId == zoneId && b.IsActive).ToList();
        // There are always at least two cuts, 0 and 1440. With no blocks and no working hours, the
        // day is one segment.
        var cuts = Cuts(zoneBlocks, workingHoursJson, day);

        var segments = new List<DaySoundSegment>();
        for (var i = 0; i < cuts.Count - 1; i++)
        {
            // Only the segment's first minute is resolved. Nothing changes between two cuts, so
            // that minute speaks for the whole stretch.
            var instant = DailyWindow.ToInstant(day.ToDateTime(TimeOnly.MinValue).AddMinutes(cuts[i]), zone);
            var heard = ScheduleResolver.HeardBlocks(zoneBlocks, zoneId, instant, zone);
            var covering = ScheduleResolver.CoveringBlocks(zoneBlocks, zoneId, instant, zone);
            var open = ScheduleResolver.IsWithinWorkingHours(workingHoursJson, instant, zone);

            // Back to back intervals the scheduler cannot tell apart,
            // one block ending as another takes up, close as one.
            var last = segments.LastOrDefault();
            // SequenceEqual is order-sensitive, so the same blocks in a different play order start
            // a new segment. A cut that changes none of open, heard or covering is merged away.
            if (last is not null && last.IsOpen == open
                && last.Heard.SequenceEqual(heard) && last.Covering.SequenceEqual(covering))
                segments[^1] = last with { EndMinute = cuts[i + 1] };
            else
                segments.Add(new DaySoundSegment(cuts[i], cuts[i + 1], heard, covering, open));
        }
        // Consecutive segments always differ in openness, heard blocks or covering blocks.
        return segments;
    }

    /// <summary>
    /// The minutes a day's sound changes, both edges of every block
    /// part's interval and both edges of the working hours. Two intervals
    /// between the same cuts hold the same blocks, so the intervals
    /// between the cuts are the zone's natural stretches.
    /// </summary>
    private static List<int> Cuts(
        List<CachedScheduleBlock> blocks, string? workingHoursJson, DateOnly day)
    {
        // Both edges of the day too, so a segment never runs past it.
        var cuts = new SortedSet<int> { 0, 1440 };

        // Only the parts of each block that fall on this day add cuts. The sorted set drops
        // repeated edges, for example two blocks both starting at 480.
        foreach (var block in blocks)
            foreach (var part in ScheduleResolver.BlockPartsOn(
                block.StartTime, block.EndTime, block.DaysActive, block.DateFrom, block.DateUntil, day))
                AddPart(cuts, part);

        // With no working hours, only block edges cut the day.
        if (!string.IsNullOrEmpty(workingHoursJson))
        {
            // If the JSON parses to nothing, the working hours add no cuts and the day is cut by
            // blocks alone.
            var week = WorkingHoursParser.Parse(workingHoursJson);
            if (week is not null)
                foreach (var (dow, open, close) in week)
                {
                    var hours = new DailyWindow(open, close);
                    // The predicate ties each entry to its weekday, so only the parts of that
                    // weekday's hours that land on this day are cut.
                    foreach (var part in hours.PartsOn(day, d => d.DayOfWeek == dow))
                        AddPart(cuts, part);
                }
        }

        // SortedSet enumerates in ascending order, and For relies on that to pair each cut with
        // the next one.
        return cuts.ToList();
    }

    private static void AddPart(SortedSet<int> cuts, DailyWindow.DayPart part)
    {
        cuts.Add(part.StartMinute);
        cuts.Add(part.EndMinute);
    }
}
