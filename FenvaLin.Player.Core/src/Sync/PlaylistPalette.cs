namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// A stable palette assigning one accent colour per playlist, shared by every
/// widget that picks playlists - the timeline and the editor's playlist selector.
/// Colours are assigned by sorting the playlist ids, so the same location gets
/// the same mapping on every device and restart, with no signalling needed.
/// With more playlists than colours the palette wraps - an accepted rarity.
/// </summary>
public static class PlaylistPalette
{
    /// <summary>
    /// The colour a block or playlist gets that belongs to no known playlist: a
    /// block whose playlist is not in the synced lookup, or none at all.
    /// </summary>
    public const string Unknown = "#888888";

    /// <summary>
    /// The key a playlist is mapped under: the playlist id, or the block id for
    /// an unlinked block (it is its own group). One definition for both halves -
    /// <see cref="Assign"/> keys it, the reader looks it up.
    /// </summary>
    public static Guid KeyOf(Guid playlistId, Guid blockId)
        => playlistId == Guid.Empty ? blockId : playlistId;

    /// <summary>
    /// The palette's colours in their one canonical order; keys cycle through
    /// them in sort order.
    /// </summary>
    public static readonly IReadOnlyList<string> Colors =
    [
        "#FE5000", "#8B5CF6", "#10B981", "#3B82F6",
        "#F59E0B", "#EC4899", "#06B6D4", "#84CC16",
    ];

    /// <summary>
    /// The palette for the given keys, keyed by key: one colour per distinct
    /// key, assigned in sort order so every device maps a key to the same
    /// colour without signalling. The shared core of the callers' own mappings.
    /// </summary>
    public static Dictionary<Guid, string> Assign(IEnumerable<Guid> keys)
        => keys.Distinct().Order()
               .Select((key, i) => (key, i))
               .ToDictionary(x => x.key, x => Colors[x.i % Colors.Count]);

    /// <summary>
    /// This device's palette keyed by <see cref="KeyOf"/>: the colours are
    /// assigned by key, so the same key gets the same colour on every
    /// device of a location. Blocks from every weekday; a missing or empty
    /// sync state yields the empty mapping.
    /// </summary>
    public static Dictionary<Guid, string> Of(SyncState? sync)
        => Assign(((IEnumerable<List<ScheduleBlockDto>>?)sync?.Schedules?.Values ?? [])
            .Where(blocks => blocks is not null)
            .SelectMany(blocks => blocks!)
            .Select(b => KeyOf(b.PlaylistId, b.Id)));

    /// <summary>
    /// The block tint for a playlist colour: the same hue at ~22 % opacity,
    /// written as 8-digit hex (<c>#AARRGGBB</c>) by taking the colour's RGB
    /// digits and prepending the alpha byte (0x38 = ~22 %). For the
    /// eight fixed <see cref="Colors"/> and <see cref="Unknown"/>.
    /// </summary>
    public static string Tint(string color) => "#38" + color[1..];

    /// <summary>
    /// The block's border colour for a playlist colour: ~60 % opacity, the
    /// same RGB digits with an 0x99 alpha byte.
    /// </summary>
    public static string Edge(string color) => "#99" + color[1..];
}
