/*
 * Row with a long Id recording a Stage and optional Reason for a player's kind, scope and
 * revision, optionally tied to a command.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class DeliveryReport
{
    public long Id { get; set; }

    public Guid PlayerId { get; set; }
    public Guid? CommandId { get; set; }
    public string? Kind { get; set; }
    public Guid ScopeId { get; set; }
    public long Revision { get; set; }

    public string Stage { get; set; } = "";
    public string? Reason { get; set; }
    public DateTime CreatedAt { get; set; }
}
