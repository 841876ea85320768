namespace FenvaLin.Player.Core.Data.Entities;

/// <summary>
/// One entry in the player's durable message queue. Every inbound MQTT
/// envelope is stored before it is processed, so a crash mid-handling
/// replays the message on startup instead of losing it.
/// </summary>
public class InboxMessage
{
    /// <summary>
    /// Has no initializer, so a new message carries 0 until a value is assigned.
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// Receiving player. Storage can outlive the pairing, so a new player on
    /// the same box never drains its predecessor's unprocessed inbox.
    /// </summary>
    public Guid PlayerId { get; set; }

    /// <summary>Whether the envelope was a retained snapshot.</summary>
    public bool Retained { get; set; }

    /// <summary>MQTT topic the envelope was published on.</summary>
    public string Topic { get; set; } = string.Empty;

    /// <summary>Full envelope JSON, type and all, so a drain needs no topic mapping.</summary>
    public string Payload { get; set; } = string.Empty;

    /// <summary>
    /// Envelope <c>commandId</c>, when the envelope carries one.
    /// </summary>
    public Guid? CommandId { get; set; }

    /// <summary>Envelope <c>type</c>.</summary>
    public string? Kind { get; set; }

    /// <summary>Envelope <c>tenantId</c>, kept for logging and triage.</summary>
    public Guid? ScopeId { get; set; }

    /// <summary>
    /// Has no default, so the caller must stamp it; left unset it stays DateTime.MinValue.
    /// </summary>
    public DateTime ReceivedAt { get; set; }

    /// <summary>
    /// Null while unprocessed; stamped when the envelope's handler returns
    /// without throwing.
    /// </summary>
    public DateTime? ProcessedAt { get; set; }
}
