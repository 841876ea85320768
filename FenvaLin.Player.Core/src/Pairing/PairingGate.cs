namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// Whether the device is still inside its pairing window. While the gate is open,
/// <see cref="PairedScheduleEngine"/> lets the CMS's schedule calls through; once it has
/// ended, they are skipped.
/// </summary>
/// <remarks>
/// Plain state: a generation every accepted attempt owns, and a flag for whether the
/// window is still open. Ending the window bumps the generation, so an attempt that
/// started before it is stale by generation, not by happening to be slow.
///
/// Every change is made under the lock: the generation and the flag are read on other
/// threads.
/// </remarks>
public sealed class PairingGate
{
    private readonly object _lock = new();
    /// <summary>
    /// The gate starts open at generation 0.
    /// </summary>
    private int _generation;
    private bool _open = true;

    public int Generation
    {
        get { lock (_lock) return _generation; }
    }

    public bool IsOpen
    {
        get { lock (_lock) return _open; }
    }

    /// <summary>
    /// Once End has run, this answers false even for the generation that was current before it.
    /// </summary>
    public bool IsCurrent(int generation)
    {
        lock (_lock) return _open && generation == _generation;
    }

    /// <summary>
    /// Only the current generation can reopen the gate. A generation taken before End is one behind
    /// and gets false.
    /// </summary>
    public bool TryOpen(int generation)
    {
        lock (_lock)
        {
            if (generation != _generation)
                return false;

            _open = true;
            return true;
        }
    }

    public void End()
    {
        lock (_lock)
        {
            // The bump and the close share one lock, so no reader sees the new generation
            // alongside the old flag.
            _generation++;
            _open = false;
        }
    }
}
