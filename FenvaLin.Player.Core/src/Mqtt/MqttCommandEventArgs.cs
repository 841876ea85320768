/*
 * Event payload for a command: Action must be set at creation, while all other properties are
 * optional and settable only during initialization.
 */
namespace FenvaLin.Player.Core.Mqtt;

public class MqttCommandEventArgs : EventArgs
{
    public required string Action { get; init; }
    public Dictionary<string, object?>? Params { get; init; }
    public Guid CommandId { get; init; }
    public bool IsRetained { get; init; }
    public Guid PlayerId { get; init; }
    public DateTimeOffset? SentAt { get; init; }
    public long? InboxId { get; init; }
}
