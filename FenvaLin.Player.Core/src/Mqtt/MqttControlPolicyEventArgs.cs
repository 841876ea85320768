using FenvaLin.Player.Core.Control;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Zustellung der Steuer-Policy von der Plattform.
///
/// PublishedAt: Zeitstempel der Veroeffentlichung, mitgeliefert von der
/// Plattform.
/// </summary>
public class MqttControlPolicyEventArgs : EventArgs
{
    /// <summary>
    /// Policy must always be set; PublishedAt stays null when not supplied.
    /// </summary>
    public required ControlPolicy Policy { get; init; }
    public DateTimeOffset? PublishedAt { get; init; }
}
