namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// Where requesting a pairing code stands, with expiry as a state rather than a
/// countdown.
/// </summary>
public enum PairingCodeStage
{
    /// <summary>
    /// A registration request is in the air and no code is showing - the first one, or one
    /// answered empty and being tried again.
    /// </summary>
    Requesting,

    /// <summary>A code is showing and the countdown is live.</summary>
    Ready,

    /// <summary>The displayed code's waiting window has closed; a registration is in flight.</summary>
    Renewing,

    /// <summary>No code to show.</summary>
    Unavailable,

    /// <summary>The countdown has closed - re-registering for a fresh code.</summary>
    Expired,

    /// <summary>Pairing completed - host leaves pairing for the authenticating path.</summary>
    Paired
}
