namespace FenvaLin.Player.Desktop.Services;

using FenvaLin.Player.Core.Pairing;

/// <summary>
/// The message and exit code for a launch that handed off to an instance that is already
/// running. A <c>--reset-pairing</c> request cannot be carried out by the running instance,
/// so that launch reports the reset as not applied.
/// </summary>
internal readonly record struct HandOffExit(string? Message, int ExitCode)
{
    /// <summary>
    /// The reset did not run here, so the process must not report success.
    /// </summary>
    public const int ResetNotAppliedExitCode = 1;

    private static readonly string ResetNotAppliedMessage =
        "--reset-pairing was NOT applied: FenvaLin Player is already running. Quit it completely " +
        "from the tray icon menu (closing the window is not enough), then run this command again.";

    /// <summary>
    /// Only a handed-off launch that asked for a pairing reset gets the message and exit code 1.
    /// Every other case, including Primary, yields default: a null message and exit code 0.
    /// </summary>
    public static HandOffExit For(SingleInstanceOutcome outcome, IReadOnlyList<string> args) =>
        outcome is SingleInstanceOutcome.HandedOff
                   && LocalPairingReset.IsRequested(args)
            ? new HandOffExit(ResetNotAppliedMessage, ResetNotAppliedExitCode)
            : default;
}
