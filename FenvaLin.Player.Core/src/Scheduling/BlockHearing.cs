using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Localization;
using static FenvaLin.Player.Localization.PlayerScope.Player_ScheduleScope;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// What another block's segments say about hearing a block. The wording is the
/// Schedule section's strings; this class chooses between them.
/// </summary>
public static class BlockHearing
{
    /// <summary>The name to show for a block: its label, else its playlist, else a fallback.</summary>
    public static string NameOf(CachedScheduleBlock b,
        FenvaLin.Player.Localization.ILocalizationService loc)
    {
        return !string.IsNullOrEmpty(b.Label) ? b.Label : b.PlaylistName
            ?? loc.Current.Player.Schedule.Schedule.BlockFallback;
    }

    /// <summary>
    /// The seven days, Monday to Sunday, of the week that contains today, each with its segments
    /// for the zone.
    /// </summary>
    public static List<(DayOfWeek Day, IReadOnlyList<DaySoundSegment> Segments)> Week(
        IEnumerable<CachedScheduleBlock> blocks, Guid zoneId, string? workingHoursJson,
        DateOnly today, TimeZoneInfo zone)
    {
        // Materialised once because DaySound.For reads the blocks seven times.
        var all = blocks.ToList();
        // Days back to Monday: Sunday (0) gives 6, Wednesday (3) gives 2.
        var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        return Enumerable.Range(0, 7).Select(monday.AddDays)
            .Select(day => (day.DayOfWeek,
                DaySound.For(all, zoneId, workingHoursJson, day, zone))).ToList();
    }

    /// <summary>
    /// What is being heard at a moment on the selected day. Nothing in a pause or a
    /// gap; nothing at all when the working hours are off the air then.
    /// </summary>
    public static IReadOnlyList<CachedScheduleBlock> InLoopAt(
        IReadOnlyList<DaySoundSegment> day, int minute)
    {
        // Segments are half-open, so a minute equal to EndMinute belongs to the next segment; no
        // segment means nothing heard.
        var seg = day.FirstOrDefault(x => minute >= x.StartMinute && minute < x.EndMinute);
        return seg is { IsPlaying: true } ? seg.Heard : [];
    }

    /// <summary>
    /// What the week adds to hearing a block. A sentence may group several plays, but
    /// only when each of them truly names the same combination: <see cref="Stretches"/>
    /// splits a run on the sounds present as well as the days they cover.
    /// </summary>
    public static List<ScheduleHearLine> Lines(CachedScheduleBlock block,
        IEnumerable<(DayOfWeek, IReadOnlyList<DaySoundSegment>)> week,
        FenvaLin.Player.Localization.ILocalizationService loc)
    {
        var s = loc.Current.Player.Schedule.Schedule;
        var inTurn = new Stretches();
        var sharedPlaylist = new Stretches();
        var notHeard = new Stretches();
        var heardMinutes = 0;
        foreach (var (day, list) in week)
        {
            foreach (var sg in list.Where(x => x.IsOpen && x.Covering.Contains(block)))
            {
                // Heard here: every other heard block shares the turn, and a block heard alone
                // adds minutes but no line.
                if (sg.Heard.Contains(block))
                {
                    heardMinutes += sg.EndMinute - sg.StartMinute;
                    var with = sg.Heard.Where(h => h != block).ToList();
                    if (with.Count > 0)
                        inTurn.Add(with, day, sg);
                    continue;
                }

                // Not heard itself, but a heard block plays the same playlist, so the music still
                // counts as heard.
                var same = sg.SamePlaylistAs(block);
                if (same != null)
                {
                    heardMinutes += sg.EndMinute - sg.StartMinute;
                    sharedPlaylist.Add([same], day, sg);
                }
                else if (sg.IsSilencedByPriority(block))
                {
                    notHeard.Add(sg.PriorityHeard.ToList(), day, sg);
                }
            }
        }

        // "Never" needs both no heard minute all week and at least one priority silence; with
        // neither, the result is empty.
        if (heardMinutes == 0 && notHeard.Count > 0)
        {
            // One block can silence several runs, so it is listed once.
            var blockers = notHeard.Who.SelectMany(w => w).Distinct().ToList();
            return [new ScheduleHearLine(ScheduleHearKind.Never,
                PriorityText(loc, s.HearNeverFormat, s.HearNeverManyFormat,
                    null, blockers))];
        }

        var result = new List<ScheduleHearLine>();

        foreach (var (who, parts) in inTurn.Groups())
        {
            // A soft block simply yields sound to an in-turn block; calling that "all"
            // would say it is heard here too. Only in-turn blocks are guaranteed a turn.
            var prioritySuffix = block.HasPriority && who.All(w => w.HasPriority)
                ? (who.Count == 1 ? s.HearBothPriority : s.HearAllPriority) : "";
            result.Add(new ScheduleHearLine(ScheduleHearKind.InTurn,
                string.Format(s.HearInTurnFormat,
                    JoinNames(loc, who.Select(b => NameOf(b, loc))),
                    prioritySuffix, PartsText(loc, parts))));
        }
        foreach (var (who, parts) in sharedPlaylist.Groups())
            result.Add(new ScheduleHearLine(ScheduleHearKind.SamePlaylist, string.Format(
                s.HearSamePlaylistFormat, NameOf(who[0], loc), PartsText(loc, parts))));
        foreach (var (who, parts) in notHeard.Groups())
            result.Add(new ScheduleHearLine(ScheduleHearKind.NotHeard, PriorityText(loc,
                s.HearNotHeardFormat, s.HearNotHeardManyFormat, PartsText(loc, parts), who)));
        return result;
    }

    public static string PriorityText(FenvaLin.Player.Localization.ILocalizationService loc,
        string one, string many, string? ranges, IReadOnlyCollection<CachedScheduleBlock> who)
    {
        var names = JoinNames(loc, who.Select(b => NameOf(b, loc)));
        var pattern = who.Count > 1 ? many : one;
        // Without ranges the pattern gets the names as {0}; with ranges, ranges are {0} and names
        // {1}.
        return ranges is null ? string.Format(pattern, names) : string.Format(pattern, ranges, names);
    }

    /// <summary>Names spoken as one list; two names are not joined with a comma.</summary>
    public static string JoinNames(FenvaLin.Player.Localization.ILocalizationService loc,
        IEnumerable<string> names)
    {
        // Equal names print once. ["A","B","C"] gives "A, B" + NamesAnd + "C"; one name stays as
        // is; none gives "".
        var list = names.Distinct().ToList();
        return list.Count > 1
            ? string.Join(", ", list.Take(list.Count - 1))
                + loc.Current.Player.Schedule.Schedule.NamesAnd + list[^1]
            : string.Join("", list);
    }

    private static string PartsText(FenvaLin.Player.Localization.ILocalizationService loc,
        List<(int Start, int End, List<DayOfWeek> Days)> parts) =>
        string.Join("; ", parts.Select(p => CalendarWords.Days(loc, p.Days) + " "
            + TimeRangeText.OfMinutes(loc.Current.Player.Schedule.Schedule, p.Start, p.End)));

    /// <summary>Consecutive segments that name the same sounds and days join into one run.</summary>
    private sealed class Stretches
    {
        private readonly List<(List<CachedScheduleBlock> Who, DayOfWeek Day, int Start, int End)> _items = [];
        public int Count => _items.Count;
        public IEnumerable<List<CachedScheduleBlock>> Who =>
            _items.Select(i => i.Who);

        public void Add(List<CachedScheduleBlock> who, DayOfWeek day, DaySoundSegment segment)
        {
            var last = _items.Count > 0 ? _items[^1] : default;
            // Only the last run can grow, so a day's segments must arrive in time order. Mon
            // 60–120 then Mon 120–180 with the same sounds become Mon 60–180.
            if (_items.Count > 0 && last.Day == day && last.End == segment.StartMinute
                && Same(last.Who, who))
            {
                _items[^1] = last with { End = segment.EndMinute };
                return;
            }
            _items.Add((who, day, segment.StartMinute, segment.EndMinute));
        }

        /// <summary>Runs grouped by the sounds they name; each time range lists the days it falls on.</summary>
        public IEnumerable<(List<CachedScheduleBlock> Who, List<(int Start, int End, List<DayOfWeek> Days)> Parts)> Groups()
        {
            var groups = new List<(List<CachedScheduleBlock> Who, List<(int Start, int End, List<DayOfWeek> Days)> Parts)>();
            foreach (var item in _items)
            {
                // Parts is a shared list, so adding to group.Parts updates the stored group even
                // though the tuple is a copy.
                var group = groups.FirstOrDefault(g => Same(g.Who, item.Who));
                if (group.Who is null)
                {
                    group = (item.Who, []);
                    groups.Add(group);
                }

                // Runs with the same start and end join into one part. Mon 540–600 and Tue 540–600
                // give one part for [Mon, Tue].
                var part = group.Parts.FindIndex(p => p.Start == item.Start && p.End == item.End);
                if (part < 0)
                    group.Parts.Add((item.Start, item.End, [item.Day]));
                else if (!group.Parts[part].Days.Contains(item.Day))
                    group.Parts[part].Days.Add(item.Day);
            }

            return groups;
        }

        /// <summary>
        /// Compares as sets: order does not matter.
        /// </summary>
        private static bool Same(List<CachedScheduleBlock> a, List<CachedScheduleBlock> b) =>
            a.Count == b.Count && a.All(b.Contains);

    }
}
