namespace FenvaLin.Player.Core.Control;

/// <summary>
/// What a Music App control action came out as.
/// </summary>
public enum ControlActionOutcome
{
    /// <summary>Applied here.</summary>
    Applied,
    /// <summary>The control path is turned off.</summary>
    ControlDisabled,
    /// <summary>PIN wrong on this device.</summary>
    PinRejected,
    /// <summary>The supplied PIN failed validation.</summary>
    InvalidPin,
    /// <summary>The service was unreachable.</summary>
    Offline,
    /// <summary>The request was refused.</summary>
    Refused,
    /// <summary>The device is not paired, so there is nothing to act on.</summary>
    NotPaired,
}

/// <summary>
/// Outcome of one control call to the service.
/// </summary>
public enum ControlCallOutcome
{
    /// <summary>Accepted.</summary>
    Ok,
    /// <summary>Conflict.</summary>
    Conflict,
    /// <summary>Refused.</summary>
    Refused,
    /// <summary>Forbidden: the device may not make this call (HTTP 403).</summary>
    Forbidden,
    /// <summary>The service is unavailable or the request itself failed.</summary>
    Unavailable,
}

/// <summary>
/// Which data reset: refresh re-reads the configuration; full wipes the
/// local data and starts from empty state.
/// </summary>
public enum DataResetKind
{
    /// <summary>
    /// Refresh is the zero value, so a default DataResetKind never asks for the full wipe.
    /// </summary>
    Refresh,
    Full,
}

/// <summary>
/// What a data reset came out as.
/// </summary>
public enum DataResetOutcome
{
    /// <summary>The reset completed.</summary>
    Done,
    /// <summary>The service could not be reached.</summary>
    Offline,
    /// <summary>A step failed.</summary>
    StepFailed,
}

/// <summary>
/// Which device-confirmation gate was raised over the overlay, if any.
/// </summary>
public enum DeviceConfirmKind
{
    /// <summary>
    /// None is the zero value: by default no confirmation gate is raised.
    /// </summary>
    None,
    LowerMode,
    Unpair,
    Refresh,
    FullReset,
}

/// <summary>
/// Result of a PIN check.
/// </summary>
public enum PinCheckOutcome
{
    /// <summary>
    /// Accepted is the zero value, so an unassigned PinCheckOutcome reads as accepted.
    /// </summary>
    Accepted,
    Wrong,
    Locked,
}

/// <summary>
/// How a PIN form operates.
/// </summary>
public enum PinFormMode
{
    /// <summary>
    /// None is the zero value, meaning no PIN form is in use.
    /// </summary>
    None,
    Set,
    Change,
    Remove,
}

/// <summary>
/// One entry in the scrolling queue list: the running track (Current),
/// what played before it (Past) and what follows (Next).
/// </summary>
public enum QueueLineKind
{
    Past,
    Current,
    Next,
}
