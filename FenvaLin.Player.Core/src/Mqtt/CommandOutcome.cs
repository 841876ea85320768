namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// The terminal answer of one command: applied, or failed with the reason shown against it in
/// the delivery report.
/// </summary>
public sealed record CommandOutcome(bool Applied, string? Reason)
{
    /// <summary>The command was carried out.</summary>
    public static CommandOutcome Done { get; } = new(true, null);

    /// <summary>The command could not be carried out, for the given reason.</summary>
    public static CommandOutcome Failed(string reason) => new(false, reason);
}
