namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// One zone's share of a table's looping output: the lists the zone loops, with what each repeats,
/// and the other members of the table that cover it.
/// </summary>
/// <remarks>
/// The record's own equality compares the two sequences by reference; <see cref="SameAs"/> compares
/// them by value.
/// </remarks>
public sealed record ZoneLoop(IReadOnlyList<LoopList> Lists, IReadOnlyList<Guid> Covering)
{
    /// <summary>No lists and no covering members.</summary>
    public static readonly ZoneLoop Empty = new([], []);

    /// <summary>Same zone loop by value — both sequences alike, whatever a reference says of them.</summary>
    public bool SameAs(ZoneLoop other) =>
        Lists.SequenceEqual(other.Lists) && Covering.SequenceEqual(other.Covering);
}
