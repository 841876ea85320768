/*
 * Received command message with an int Id; the context makes CommandId unique, so one row per
 * command, and indexes the nullable ProcessedAt.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class InboxMessage
{
    public int Id { get; set; }
    public Guid CommandId { get; set; }
    public string ObjectType { get; set; } = null!;
    public string ImageName { get; set; } = null!;
    public string Content { get; set; } = null!;
    public DateTime ReceivedAt { get; set; }
    public DateTime? ProcessedAt { get; set; }
}
