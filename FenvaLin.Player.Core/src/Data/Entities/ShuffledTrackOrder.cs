/*
 * Each track's shuffled SortOrder, keyed by zone, playlist and track.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class ShuffledTrackOrder
{
    public Guid ZoneId { get; set; }
    public Guid PlaylistId { get; set; }
    public Guid TrackId { get; set; }
    public int SortOrder { get; set; }
}
