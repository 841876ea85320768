namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// What the latest-delivery answer said about a carried revision versus what is now
/// cached, so a reconcile happens only on a real change instead of every reconnect.
/// <see cref="Unchanged"/> is also the reading when there was no prior stamp and the
/// answer shows none.
/// </summary>
public enum RevisionChange
{
    /// <summary>The same revision (or the same absence of one).</summary>
    Unchanged,

    /// <summary>A newer usable revision - absent before, or a higher number now.</summary>
    Advanced,

    /// <summary>A higher number that arrived without a file - the revision this cache is missing.</summary>
    NewFailure
}
