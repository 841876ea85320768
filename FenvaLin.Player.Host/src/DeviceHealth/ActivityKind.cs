namespace FenvaLin.Player.Host.DeviceHealth;

/// <summary>
/// Activity feed row classification for chrome color rhythm.
/// </summary>
public enum ActivityKind
{
    /// <summary>
    /// Fallback for event types that are neither mapped nor problems.
    /// </summary>
    None,
    Music,
    Sync,
    Warning,
    System,
    Success,
}
