namespace FenvaLin.Player.Desktop.Services;

/// <summary>
/// What <see cref="SingleInstanceGuard.Acquire"/> made of this launch: the instance that runs,
/// or a launch whose request the running instance took.
/// </summary>
public enum SingleInstanceOutcome
{
    Primary,
    HandedOff,
}
