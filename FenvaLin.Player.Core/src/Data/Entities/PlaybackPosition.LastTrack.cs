namespace FenvaLin.Player.Core.Data.Entities;

/// <summary>
/// Where a zone's engine stands: the playlist it's playing and the track it
/// last started. Saved whenever a track begins, so a crash or power pull
/// resumes within a few seconds instead of restarting the whole playlist and
/// repeating whatever it had already played.
/// </summary>
public class PlaybackPosition
{
    public Guid ZoneId { get; set; }
    public Guid PlaylistId { get; set; }

    /// <summary>The track that was playing. Resume is deterministic (play order is a
    /// stable sort), so this one id is enough to know what's next.</summary>
    public Guid LastTrackId { get; set; }

    /// <summary>
    /// Stamped in UTC at construction; a record reused for the next track keeps the old time unless
    /// it is set again.
    /// </summary>
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
