namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The result of a skip, previous or goto: how the change turned out, which way
/// the step went, and the tracks it left and landed on.
/// </summary>
/// <param name="Outcome">How the change turned out.</param>
/// <param name="Step">The kind of step taken.</param>
/// <param name="FromTrackId">The track the change left, if any.</param>
/// <param name="ToTrackId">The track the change landed on, if any.</param>
public sealed record TrackChangeResult(
    TrackChangeOutcome Outcome,
    TrackStep Step,
    Guid? FromTrackId = null,
    Guid? ToTrackId = null)
{
    /// <summary>
    /// Whether the change went through: the outcome is Changed or Restarted.
    /// </summary>
    public bool Moved => Outcome is TrackChangeOutcome.Changed or TrackChangeOutcome.Restarted;

    /// <summary>
    /// A change that did not move, with no track ids.
    /// </summary>
    /// <param name="why">Why the change was refused.</param>
    /// <param name="step">What the caller asked for.</param>
    public static TrackChangeResult Refused(TrackChangeOutcome why, TrackStep step) =>
        new(why, step);
}
