namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// A playlist a zone loops, with the shuffle rule it loops under.
/// </summary>
public sealed record LoopList(Guid PlaylistId, ShuffleRule Shuffle);
