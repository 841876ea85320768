/*
 * Produces the MqttConnectionInfo that IMqttService.ConnectAsync takes.
 */
namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Seam over the authenticated REST call that obtains MQTT connection info. Returns
/// null if the pairing/auth sequence produced nothing usable.
/// </summary>
public interface IMqttCredentialSource
{
    /// <summary>
    /// Called for fresh details; null means there is nothing usable to connect with.
    /// </summary>
    Task<MqttConnectionInfo?> RefreshAsync(CancellationToken ct = default);
}
