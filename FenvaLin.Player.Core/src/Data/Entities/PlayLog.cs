/*
 * Record of one track play in a zone, with organization, optional playlist, track name, artist and
 * duration; Uploaded starts false and, like PlayedAt, is indexed in the context.
 */
using System.ComponentModel.DataAnnotations;

namespace FenvaLin.Player.Core.Data.Entities;

public class PlayLog
{
    [Key]
    public Guid Id { get; set; }
    public Guid OrganizationId { get; set; }
    public Guid TrackId { get; set; }
    public Guid ZoneId { get; set; }
    public Guid? PlaylistId { get; set; }
    public string Vendor { get; set; } = string.Empty;
    public string TrackName { get; set; } = string.Empty;
    public string Artist { get; set; } = string.Empty;

    public DateTime PlayedAt { get; set; }
    public int DurationSeconds { get; set; }
    public bool Uploaded { get; set; } = false;
}
