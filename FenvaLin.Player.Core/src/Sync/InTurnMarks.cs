namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// The in-turn marks of a zone's schedule blocks. <c>loop</c> is the
/// zone's playlists in rotation order. Only a zone with more than one
/// playlist in its loop gets marks: for each playlist covering now, its
/// earliest block is marked as playing now when it is the playlist that
/// plays, otherwise as waiting its turn.
/// </summary>
public static class InTurnMarks
{
    public readonly record struct Block(Guid PlaylistId, bool CoversNow, int StartMinute);

    public static IReadOnlyList<InTurnMark> Of(
        IReadOnlyList<Block> blocks, Guid? playing, IReadOnlyList<Guid> loop)
    {
        // Unmarked slots keep the default InTurnMark value, and the result always has one entry
        // per block, in input order.
        var turns = new InTurnMark[blocks.Count];
        if (loop == null || loop.Count <= 1) return turns; // single-rule: continuous play, no discipline

        // Blocks covering now whose playlist is in the loop, earliest first;
        // each playlist marks only its first such block.
        var current = new HashSet<Guid>();
        // OrderBy is stable, so blocks with the same StartMinute keep their input order. When
        // playing is null, every marked block becomes InTurn.
        foreach (var i in Enumerable.Range(0, blocks.Count)
                     .Where(i => blocks[i].CoversNow && loop.Contains(blocks[i].PlaylistId))
                     .OrderBy(i => blocks[i].StartMinute))
            if (current.Add(blocks[i].PlaylistId))
                turns[i] = blocks[i].PlaylistId == playing
                    ? InTurnMark.Playing
                    : InTurnMark.InTurn;
        return turns;
    }
}
