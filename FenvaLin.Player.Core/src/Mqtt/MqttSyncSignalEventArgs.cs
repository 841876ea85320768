/*
 * Event data pairing a zone identifier with a signal type that is an empty string unless set.
 */
namespace FenvaLin.Player.Core.Mqtt;

public class MqttSyncSignalEventArgs : EventArgs
{
    public Guid ZoneId { get; init; }
    public string SignalType { get; init; } = string.Empty;
}
