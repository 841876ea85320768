namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// The "next group to play" marks.
/// </summary>
public enum InTurnMark
{
    /// <summary>No marking.</summary>
    None,

    /// <summary>The group on air right now.</summary>
    Playing,

    /// <summary>Next to play.</summary>
    InTurn
}
