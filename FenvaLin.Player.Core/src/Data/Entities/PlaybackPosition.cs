/*
 * Resume point per zone and playlist, which together form the key: the current track index, the
 * shuffle-on-end flag and three timestamps.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class PlaybackPosition
{
    public Guid ZoneId { get; set; }
    public Guid PlaylistId { get; set; }
    public int CurrentTrackIndex { get; set; }
    public bool ShuffleOnEnd { get; set; }

    public DateTime PlayingUpdatedAt { get; set; }
    public DateTime LastTrackAt { get; set; } = DateTime.UtcNow;
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
