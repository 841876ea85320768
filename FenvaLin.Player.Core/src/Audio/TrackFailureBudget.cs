namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Per-player budget over a run of track-start failures: a missing or undecodable
/// file is skipped, and once the limit is reached nothing more is tried until the
/// budget is reset.
/// </summary>
internal sealed class TrackFailureBudget
{
    /// <summary>
    /// The number of failed starts in a row before the player stops trying.
    /// </summary>
    internal const int Limit = 5;

    private int _failures;

    public bool IsExhausted { get; private set; }

    public void RecordFailure()
    {
        // Once reached, the limit holds until Reset is called.
        if (++_failures >= Limit) IsExhausted = true;
    }

    /// <summary>A started track ends the failure series.</summary>
    public void Reset()
    {
        _failures = 0;
        IsExhausted = false;
    }
}
