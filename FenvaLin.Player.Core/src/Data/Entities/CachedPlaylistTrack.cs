/*
 * Links a playlist to a cached track; the pair is the key.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class CachedPlaylistTrack
{
    public Guid PlaylistId { get; set; }
    public Guid TrackId { get; set; }
    public int SortOrder { get; set; }
    public CachedTrack Track { get; set; } = null!;
}
