/*
 * Event data carrying zone configurations; Zones starts as an empty list, so it is not null when
 * left unset.
 */
namespace FenvaLin.Player.Core.Mqtt;

public class MqttZoneConfigEventArgs : EventArgs
{
    public List<ZoneConfigItem> Zones { get; init; } = new();
}

/// <summary>
/// Omitted arguments mean an active zone with no device, output, preset or state and a fade
/// duration of 3.
/// </summary>
public record ZoneConfigItem(
    Guid Id,
    string Name,
    int Volume,
    bool IsActive = true,
    string? AudioDevice = null,
    string? AudioOutput = null,
    string? AgcPreset = null,
    int FadeDuration = 3,
    Control.ServerZoneState? State = null
);
