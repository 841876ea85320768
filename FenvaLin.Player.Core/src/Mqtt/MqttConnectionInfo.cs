/*
 * Connection details as a positional record; an omitted ExpiresAtUtc stays null and an omitted
 * MqttTls defaults to true.
 */
namespace FenvaLin.Player.Core.Mqtt;

public record MqttConnectionInfo(
    Guid PlayerId,
    string Jwt,
    string MqttHost,
    int MqttPort,
    Guid OrganizationId,
    List<Guid> ZoneIds,
    DateTime? ExpiresAtUtc = null,
    bool MqttTls = true
);
