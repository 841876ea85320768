namespace FenvaLin.Player.Core.Data.Entities;

/// <summary>
/// Persisted shuffled play order for one zone playing one playlist, so each
/// zone and each playlist within it has its own order: reshuffling one
/// playlist doesn't disturb anything else.
/// </summary>
public class ShuffledTrackOrder
{
    /// <summary>
    /// One row per track: a zone and playlist's order is every row sharing both ids, read by
    /// SortOrder.
    /// </summary>
    public Guid ZoneId { get; set; }
    public Guid PlaylistId { get; set; }
    public Guid TrackId { get; set; }

    /// <summary>Contiguous from 0. A different count than the current
    /// playlist membership means the set changed (track added/removed) and
    /// the whole order is stale - discard it and reshuffle.</summary>
    public int SortOrder { get; set; }
}
