namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Counts tracks that failed to load in a row: each one is skipped, and the fifth
/// in a row exhausts the budget. A track that loads and plays resets the count.
/// </summary>
internal sealed class TrackFailureBudget
{
    public const int Limit = 5;

    private int _consecutive;

    /// <summary>Whether the limit of failures in a row has been reached.</summary>
    public bool IsExhausted => _consecutive >= Limit;

    /// <summary>A track loaded and started to play.</summary>
    public void Reset() => _consecutive = 0;

    /// <summary>One more track failed to load; skip on while the budget holds.</summary>
    /// <returns><c>false</c> when this was the fifth in a row — give up.</returns>
    public bool RecordFailure()
    {
        // The count rises before the check, so the fifth failure itself returns false. Every later
        // call also returns false until Reset.
        _consecutive++;
        return !IsExhausted;
    }
}
