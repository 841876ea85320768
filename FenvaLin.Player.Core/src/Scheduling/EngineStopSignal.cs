using System.Threading;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Hands engine loops the frontends' stop callback: stopping a zone
/// cancels every wait in its loop, a frame period or a window edge, so
/// the frontend stops the zone before it takes down whatever it plays
/// through, and nothing of the old timeline plays on after.
///
/// One signal serves the whole engine: <see cref="Renew"/> starts a
/// fresh source once the loops have come back from the cancellation, a
/// zone's Start or its engine's warm-up, so a loop that wakes into its
/// next iteration, another zone starting, or a quick stop-and-start
/// never sees a cancelled token. Cancel and Renew come from the
/// frontends, on the side with the engine's consumption.
/// </summary>
public sealed class EngineStopSignal
{
    /// <summary>
    /// The field is volatile so that a Token read on another thread sees the source that Renew
    /// swapped in.
    /// </summary>
    private volatile CancellationTokenSource _source = new();

    /// <summary>
    /// A token taken before Cancel stays cancelled, so a loop must read Token again after Renew.
    /// </summary>
    public CancellationToken Token => _source.Token;

    public void Cancel() => _source.Cancel();

    public void Renew()
    {
        // The source is replaced only once it has been cancelled, so tokens already handed out
        // stay live.
        if (_source.IsCancellationRequested) _source = new();
    }
}
