/*
 * RegisterDeviceAsync obtains a code to show, CheckPairingStatusAsync asks whether the server has
 * attached a scope, and PairingCompleted fires once when it has. LifecycleStates supplies the
 * status strings that the host reports along the whole startup path.
 */
namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// Exchange a device id for a pairing code, then watch for the server attaching its
/// scope.
/// </summary>
public interface IPairingService
{
    /// <summary>
    /// Registers the device and takes the code it is given.
    /// </summary>
    Task<PairingInfo?> RegisterDeviceAsync(CancellationToken ct = default);

    /// <summary>Checks whether the device has been paired yet.</summary>
    Task<PairingStatusResult?> CheckPairingStatusAsync(CancellationToken ct = default);

    /// <summary>Whether the device is already paired.</summary>
    Task<bool> IsPairedAsync();

    /// <summary>Fires once when pairing completes.</summary>
    event EventHandler<PairingCompletedEventArgs>? PairingCompleted;
}

/// <summary>
/// The lifecycle strings the host reports, one vocabulary:
/// <c>starting → pairing → registering → waiting-for-code → paired → authenticating → connecting-mqtt → online</c>,
/// with <c>mqtt-down</c> for a connection loss after auth, <c>unpaired</c> for a
/// check-in that earned an unpair, and <c>auth-failed</c> for a stored identity the
/// server refuses.
/// </summary>
public static class LifecycleStates
{
    /// <summary>
    /// The values are lower-case and hyphenated, and the normal path runs from Starting to Online
    /// in the order they are declared.
    /// </summary>
    public const string Starting = "starting";
    public const string Pairing = "pairing";
    public const string Registering = "registering";
    public const string WaitingForCode = "waiting-for-code";
    public const string Paired = "paired";
    public const string Authenticating = "authenticating";
    public const string ConnectingMqtt = "connecting-mqtt";
    public const string Online = "online";
    /// <summary>
    /// These three are off the normal path: each is reported in place of a step in the sequence.
    /// </summary>
    public const string MqttDown = "mqtt-down";
    public const string Unpaired = "unpaired";
    public const string AuthFailed = "auth-failed";
}
