/*
 * Event data carrying only the identifier of a deleted location.
 */
namespace FenvaLin.Player.Core.Mqtt;

public class MqttLocationDeletedEventArgs : EventArgs
{
    public Guid LocationId { get; init; }
}
