using System.Linq;
using FenvaLin.Player.Core.Clock;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Names and colors for a zone's playlist lists, resolved from the SYNCED schedule.
/// A list's look is resolved from the zone block it runs under, so the name and the palette
/// color always come from the same block.
/// </summary>
public static class ZoneListNames
{
    /// <summary>
    /// The blocks one zone's resolved schedule holds. A zone the schedule does not name gets an
    /// empty list, not null.
    /// </summary>
    public static IReadOnlyList<ScheduleBlockDto> ZoneBlocks(SyncState sync, Guid zoneId)
    {
        // A null state, null map, unknown zone or null entry all give an empty list.
        return sync?.Schedules is { } schedules && schedules.TryGetValue(zoneId, out var own) && own is not null
            ? own
            : [];
    }

    /// <summary>
    /// The block a list runs under at <paramref name="now"/>: the zone's blocks over that list,
    /// ordered by their ranking at that instant. Null when no block names the list.
    /// </summary>
    public static ScheduleBlockDto? BlockOf(
        IEnumerable<ScheduleBlockDto> zoneBlocks,
        Guid playlistId,
        DateTimeOffset now,
        TimeZoneInfo zone)
    {
        // The highest score wins. OrderByDescending is stable, so among equal scores the earliest
        // block listed wins.
        return zoneBlocks
            .Where(b => b.PlaylistId == playlistId)
            .OrderByDescending(ActiveZoneBlock.WithTieBreak(now, zone).Score)
            .FirstOrDefault();
    }

    /// <summary>
    /// The title a list is shown under: its block's <see cref="ScheduleBlockDto.Label"/>, else
    /// its <see cref="ScheduleBlockDto.PlaylistName"/>, else <paramref name="fallback"/>.
    /// </summary>
    public static string NameOf(ScheduleBlockDto block, string fallback) =>
        !string.IsNullOrEmpty(block.Label) ? block.Label : block.PlaylistName ?? fallback;

    /// <summary>
    /// A reader from list id to its name and palette color. The instant and time zone are
    /// taken from <paramref name="clock"/> once, when the reader is built.
    /// Null when no synced zone block names the list at that instant.
    /// </summary>
    public static Func<Guid, ZoneListLook?> For(SyncState sync, Guid zoneId, TimeProvider clock, string fallback)
    {
        // Palette, blocks, instant and time zone are read once, so every call of the returned
        // reader ranks against the same moment even as the clock moves on.
        var colors = PlaylistPalette.Of(sync);
        var blocks = ZoneBlocks(sync, zoneId);
        var now = clock.GetUtcNow();
        var zone = clock.LocalTimeZone;
        return id =>
        {
            var block = BlockOf(blocks, id, now, zone);
            // The color key joins playlist and block ids, so one list under two blocks can take
            // two colors; a key missing from the palette gives grey.
            return block is null
                ? null
                : new ZoneListLook(
                    NameOf(block, fallback),
                    colors.TryGetValue(PlaylistPalette.KeyOf(block.PlaylistId, block.Id), out var color)
                        ? color
                        : "#888888");
        };
    }
}

/// <summary>
/// One list's name and look, resolved from one zone block so the two can never disagree.
/// </summary>
public sealed record ZoneListLook(string Name, string Color);
