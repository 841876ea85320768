using System.Threading;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The zone rebuilds that are pending, each with its cancellation, so a newer rebuild of a zone can
/// replace an older one.
/// </summary>
internal sealed class ZoneRebuilds
{
    private readonly Dictionary<Guid, CancellationTokenSource> _pending = new();

    /// <summary>Cancels the zone's rebuild and hands back the one that replaces it.</summary>
    public CancellationToken Begin(Guid zoneId)
    {
        // Cancelling first lets the older rebuild's token see that it was replaced. Overwriting
        // alone would drop its source uncancelled.
        Cancel(zoneId);
        var pending = new CancellationTokenSource();
        _pending[zoneId] = pending;
        return pending.Token;
    }

    /// <summary>Whether a rebuild of the zone is pending.</summary>
    public bool IsPending(Guid zoneId) => _pending.ContainsKey(zoneId);

    /// <summary>
    /// Whether <paramref name="play"/>'s rebuild may go ahead — not once it is cancelled. The zone's
    /// pending entry is taken out, and cancelled when it belongs to another rebuild.
    /// </summary>
    public bool Admit(Guid zoneId, CancellationToken play)
    {
        if (play.IsCancellationRequested) return false;
        // Once admitted, the zone no longer reads as pending. An entry with another token is
        // cancelled, so only this rebuild goes ahead.
        if (_pending.Remove(zoneId, out var pending) && pending.Token != play) pending.Cancel();
        return true;
    }

    /// <summary>Puts a finished rebuild's entry back out — unless a newer one has replaced it.</summary>
    public void End(Guid zoneId, CancellationToken rebuild)
    {
        // Tokens are compared, so an older rebuild that ends leaves a newer entry in place.
        if (_pending.TryGetValue(zoneId, out var pending) && pending.Token == rebuild) _pending.Remove(zoneId);
    }

    /// <summary>Cancels a pending rebuild, if one is.</summary>
    public void Cancel(Guid zoneId)
    {
        if (_pending.Remove(zoneId, out var pending)) pending.Cancel();
    }

    /// <summary>Cancels every pending rebuild.</summary>
    public void CancelAll()
    {
        foreach (var pending in _pending.Values) pending.Cancel();
        _pending.Clear();
    }
}
