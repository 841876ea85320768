/*
 * Event data with a location identifier and a time-zone string that may be null.
 */
namespace FenvaLin.Player.Core.Mqtt;

public class MqttTimeZoneEventArgs : EventArgs
{
    public Guid LocationId { get; init; }
    public string? TimeZone { get; init; }
}
