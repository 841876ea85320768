using System;
using System.Collections.Generic;
using System.Linq;
using FenvaLin.Player.Core.Sync;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// One lane-packed part of a block for the 24-hour timeline: the lane the
/// packing gives it, and which stretches of it the day resolver does not
/// hear. What the timeline draws on each lane comes from the day's sound
/// segments, so a lane reads what is heard.
/// </summary>
public sealed record TimelineLanePart(
    ScheduleBlockDto Block, DailyWindow.DayPart Part, int Lane,
    IReadOnlyList<(int Start, int End)> NotHeard, bool IsAllNotHeard)
{
    /// <summary>Where on the part each unheard span sits, in percent.</summary>
    public IEnumerable<(double Left, double Width)> NotHeardPercent()
    {
        // The Max guards a zero-length part against division by zero. For example, part 480–600
        // with unheard span 540–570 gives left 50 and width 25.
        double width = Math.Max(1, Part.EndMinute - Part.StartMinute);
        return NotHeard.Select(r => (
            (r.Start - Part.StartMinute) / width * 100,
            (r.End - r.Start) / width * 100));
    }
}

/// <summary>
/// Packs a zone's blocks onto lanes and works out what each lane hears:
/// the unheard minutes are read off the day's sound segments, the same
/// per-minute rules the player's playback uses. Working hours are left
/// out, so only the blocks themselves decide what is heard.
/// </summary>
public static class TimelineLanes
{
    /// <summary>
    /// Every block a part refers to must be in all, or the dictionary lookup below throws.
    /// </summary>
    public static List<TimelineLanePart> Of(
        Guid zoneId, IEnumerable<ScheduleBlockDto> all,
        IEnumerable<(ScheduleBlockDto Block, DailyWindow.DayPart Part)> parts,
        DateOnly today, TimeZoneInfo zone)
    {
        // The minute's decision wants the blocks as the player keeps them.
        var cached = all.DistinctBy(b => b.Id).Select(b =>
        {
            // Setting ZoneId to the requested zone makes DaySound.For's zone filter keep every
            // block given.
            var c = b.ToCached(); c.ZoneId = zoneId; return c;
        }).ToDictionary(b => b.Id);

        // With no working-hours JSON, no working-hours edges cut the day.
        IReadOnlyList<DaySoundSegment> segments =
            DaySound.For(cached.Values, zoneId, null, today, zone);

        return LaneLayout.Assign(parts, x => x.Part, x => x.Block.Id)
            .Select(x =>
            {
                var (block, part) = x.Item1;
                var b = cached[block.Id];
                var notHeard = new List<(int, int)>();
                var sounds = false;
                // Only segments that overlap the part and cover its block count toward its heard
                // and unheard minutes.
                foreach (var seg in segments.Where(s =>
                    s.StartMinute < part.EndMinute && s.EndMinute > part.StartMinute
                    && s.Covering.Contains(b)))
                {
                    // A single sounding segment is enough for the part to count as heard.
                    if (seg.Sounds(b)) sounds = true;
                    else
                    {
                        // Each segment is clipped to the part, so spans never reach outside it.
                        var (start, end) = (Math.Max(seg.StartMinute, part.StartMinute),
                            Math.Min(seg.EndMinute, part.EndMinute));
                        // Segments arrive in ascending order, so touching unheard spans join. For
                        // example, 500–540 and 540–600 become 500–600.
                        if (notHeard.Count > 0 && notHeard[^1].Item2 == start)
                            notHeard[^1] = (notHeard[^1].Item1, end);
                        else
                            notHeard.Add((start, end));
                    }
                }
                // A part that no covering segment reaches has no unheard spans, so it is not
                // marked all-unheard.
                return new TimelineLanePart(block, part, x.Item2,
                    notHeard, !sounds && notHeard.Count > 0);
            })
            .ToList();
    }
}
