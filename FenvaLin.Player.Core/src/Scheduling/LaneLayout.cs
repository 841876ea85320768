using System;
using System.Collections.Generic;
using System.Linq;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Greedy interval packing into lanes: the kind of overlap graph these
/// intervals form is an interval graph, so taking the first lane that
/// nothing is running through uses the fewest lanes the intervals can
/// take. Ordered by start, ties broken by day then id.
/// </summary>
public static class LaneLayout
{
    /// <summary>
    /// The parts in lane order, each with its lane. <paramref name="part"/>
    /// gives each item's part of the day and <paramref name="id"/> the last
    /// tie-break; each part takes the first lane that is free by its start.
    /// </summary>
    public static List<(T Item, int Lane)> Assign<T>(
        IEnumerable<T> items, Func<T, DailyWindow.DayPart> part, Func<T, Guid> id)
    {
        // ends[i] holds the end minute of the last part placed in lane i.
        var ends = new List<int>();
        var assigned = new List<(T Item, int Lane)>();
        // The greedy fewest-lanes result needs the parts taken in start order. The day and id
        // tie-breaks keep the lanes stable from one call to the next.
        var ordered = items
            .OrderBy(x => part(x).StartMinute)
            .ThenBy(x => part(x).StartDay)
            .ThenBy(id);

        foreach (var item in ordered)
        {
            var p = part(item);
            // Touching parts share a lane: a part ending at 600 leaves its lane free for one
            // starting at 600. The lowest free lane wins.
            var lane = ends.FindIndex(end => end <= p.StartMinute);
            if (lane < 0)
            {
                lane = ends.Count;
                // This is a placeholder that the next line overwrites.
                ends.Add(0);
            }
            ends[lane] = p.EndMinute;
            assigned.Add((item, lane));
        }
        return assigned;
    }
}
