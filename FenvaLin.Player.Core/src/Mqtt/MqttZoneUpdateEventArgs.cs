/*
 * Event data pairing a zone identifier with an event type that is an empty string unless set.
 */
namespace FenvaLin.Player.Core.Mqtt;

public class MqttZoneUpdateEventArgs : EventArgs
{
    public Guid ZoneId { get; init; }
    public string EventType { get; init; } = string.Empty;
}
