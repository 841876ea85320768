/*
 * Per player, kind and scope row holding the applied revision and an optional failed one.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class AppliedRevision
{
    public Guid PlayerId { get; set; }
    public string Kind { get; set; } = "";
    public Guid ScopeId { get; set; }
    public long Revision { get; set; }
    public DateTime UpdatedAt { get; set; }

    public long? FailedRevision { get; set; }
}
