namespace FenvaLin.Player.Core.Control;

/// <summary>The answer of one device control call.</summary>
public sealed record ControlCallResult<T>(ControlCallOutcome Outcome, T? Data = default, string? ErrorCode = null)
{
    /// <summary>
    /// Data may still be null when the outcome is Ok, so callers check it as well.
    /// </summary>
    public bool IsOk => Outcome == ControlCallOutcome.Ok;
}

/// <summary>Which answers the server gave to a batch of track-change reports.</summary>
public sealed record TrackChangeAnswer(IReadOnlyList<Guid> Accepted, IReadOnlyList<Guid> Rejected);
