namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The crossfade's two stages: the stream being faded out of the start of the
/// switch until its handoff is over, and whether there is one at all.
/// </summary>
/// <remarks>
/// Plain data behind a mailbox, owned outright by one device. The audible
/// build of the switch and both cleanups run on the worker that owns the
/// BASS handles; this only says what they are supposed to be closing and
/// whether the command queued behind them finds what it asked for.
/// </remarks>
internal sealed class TrackTransition
{
    /// <summary>
    /// The first stage is ongoing — the play command has taken the stream out
    /// of the way and a second one is being brought in to replace it.
    /// </summary>
    public bool IsOpen { get; private set; }

    /// <summary>
    /// The stream being faded out — off the device, but still alive for the
    /// effects attached to its time to wind down.
    /// </summary>
    public int Outgoing { get; private set; }

    /// <summary>
    /// The track <see cref="Outgoing"/> was playing — where Stop and the play
    /// command need to know whether a stream is really on its way out.
    /// </summary>
    public Guid? OutgoingTrack { get; private set; }

    /// <summary>Whether <see cref="IsOpen"/>'s stage fades rather than cuts off.</summary>
    public bool FadesOut { get; private set; }

    /// <summary>
    /// Take the play command's side of the switch. False when one is already
    /// underway — its result is the answer.
    /// </summary>
    public bool TryOpen()
    {
        // A second opener is refused while a switch is open. The one already under way gives the
        // answer.
        if (IsOpen)
        {
            return false;
        }

        IsOpen = true;
        // The device's own commands never fade the old stream. Only a requested switch with
        // crossfade sets this.
        FadesOut = false;
        return true;
    }

    /// <summary>
    /// Take a switch from the tablet's side, and serialise against an
    /// in-flight handoff the same way the device's own commands do.
    /// </summary>
    public bool TryOpenRequested(int currentStream, bool crossfade, out TrackChangeOutcome refusal)
    {
        // Busy wins over stopped: a stream still fading out blocks a new switch even with nothing
        // playing.
        refusal = IsOpen || Outgoing != 0
            ? TrackChangeOutcome.Busy
            : currentStream == 0 ? TrackChangeOutcome.NoMusic : TrackChangeOutcome.Changed;
        if (refusal != TrackChangeOutcome.Changed)
        {
            return false;
        }

        IsOpen = true;
        FadesOut = crossfade;
        return true;
    }

    /// <summary>
    /// Whether what the player is playing must be taken out of the way —
    /// never a switch onto what it is already playing.
    /// </summary>
    public bool FadesOutFor(Guid? playing, Guid next)
    {
        // Nothing playing, or a switch onto the same track, never fades out.
        return FadesOut && playing is { } id && id != next;
    }

    /// <summary>
    /// Hand the stream that was playing over to be faded out.
    /// </summary>
    /// <returns>The stream that was being faded out before, left going.</returns>
    public int HandOver(int stream, Guid? track = null)
    {
        // The previous outgoing stream is handed back so the caller can close it. Clearing
        // FadesOut means a second handover in the same switch does not fade again.
        var left = Outgoing;
        Outgoing = stream;
        OutgoingTrack = track;
        FadesOut = false;
        return left;
    }

    /// <summary>Whether <paramref name="stream"/> is the stage still being closed.</summary>
    public bool Release(int stream)
    {
        // Zero never matches, and a stale stream id cannot clear the newer outgoing stream.
        if (stream == 0 || stream != Outgoing)
        {
            return false;
        }

        Outgoing = 0;
        OutgoingTrack = null;
        return true;
    }

    /// <summary>The switch is over.</summary>
    public void Close()
    {
        IsOpen = false;
        FadesOut = false;
    }

    /// <summary>Forget everything, for the shutdown in case an effect outlived its stream.</summary>
    /// <returns>The stage that was still going, never released.</returns>
    public int Reset()
    {
        Close();
        // The returned stream was never released and is still the caller's to free.
        var left = Outgoing;
        Outgoing = 0;
        OutgoingTrack = null;

        return left;
    }

    /// <summary>
    /// Whether an answer could be in store — somewhere to answer from, or a
    /// command already moved to what it promises.
    /// </summary>
    public bool HasTrack(int currentStream)
    {
        return currentStream != 0 || IsOpen;
    }

    /// <summary>
    /// Whether a switch is under way onto the track the request names.
    /// </summary>
    public bool Serves(Guid playing, Guid requested)
    {
        return IsOpen && playing == requested;
    }
}
