/*
 * Event data that carries a single zone identifier and nothing more.
 */
namespace FenvaLin.Player.Core.Mqtt;

public class MqttScheduleEventArgs : EventArgs
{
    public Guid ZoneId { get; init; }
}
