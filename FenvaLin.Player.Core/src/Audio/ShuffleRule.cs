namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// When a playlist's shuffle order is regenerated.
/// </summary>
public readonly record struct ShuffleRule(bool OnLoad, bool OnEnd)
{
    /// <summary>
    /// Never reshuffles, neither on load nor at the playlist's end.
    /// </summary>
    public static readonly ShuffleRule None = new(false, false);

    public override string ToString() => $"onLoad={OnLoad},onEnd={OnEnd}";
}
