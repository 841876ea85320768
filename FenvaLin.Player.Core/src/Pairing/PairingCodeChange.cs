namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// What one input does to the pairing-code lifecycle.
/// </summary>
public enum PairingCodeChange
{
    /// <summary>A registration request is observably in the air.</summary>
    AttemptStarted,

    /// <summary>The request came back empty and no code survives it.</summary>
    AttemptEnded,

    /// <summary>A registration succeeded; pairing may still be incomplete.</summary>
    CodeArrived,

    /// <summary>A request could not be answered at all - transport failure or HTTP 429.</summary>
    RequestFailed,

    /// <summary>The waiting cycle fired.</summary>
    Tick,

    /// <summary>The displayed code is being renewed.</summary>
    Renewing,

    /// <summary>The displayed code has expired.</summary>
    Expired,

    /// <summary>A scope attached and the device is adopting it.</summary>
    Paired
}
