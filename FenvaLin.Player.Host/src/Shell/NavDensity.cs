namespace FenvaLin.Player.Host.Shell;

/// <summary>
/// Three-step density mode for the System tab's header chrome:
/// <see cref="Full"/>, <see cref="Tight"/> and <see cref="Bare"/>.
/// </summary>
public enum NavDensity { Full, Tight, Bare }
